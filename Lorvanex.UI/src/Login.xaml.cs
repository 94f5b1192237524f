/*
 * Chooses whether the login area shows the license-entry panel or the login form, and provides a
 * window for editing the device's identification text. The login control checks the license held
 * on the shared MainWindow._MainWindow.arc object and switches between two child panels. The
 * description window packs four text fields into a fixed 92-byte block and writes it as a Modbus
 * frame on a background worker. For internal users it also writes a two-part serial number. It
 * then reads the values back into the same shared object, which the window uses as its
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using static System.Threading.Thread;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {

        #region Private Properties
        /// <summary>
        /// Set by the constructor to the most recently created instance, so other code can reach
        /// the login screen without holding a reference.
        /// </summary>
        public static Login _LoginScreen;
        #endregion

        #region Constructor
        public Login()
        {
            InitializeComponent();

            _LoginScreen = this;
        }
        #endregion

        #region Login Screen Logic
        public void SetupScreen()
        {
            LoginProvideLicenseUserControl.Visibility = Visibility.Hidden;
            LoginFormUserControl.Visibility = Visibility.Hidden;

            //Check if Licencing is used.
            LicenseHelper licenseHelper = new LicenseHelper();
            // The result of this call is not used; the branch below reads the license from the
            // shared arc object instead.
            licenseHelper.CheckLicenceFile(CurrentThread.CurrentCulture, null);

            if (MainWindow._MainWindow.arc.License == null || !MainWindow._MainWindow.arc.License.IsValid)
            {
                LoginProvideLicenseUserControl.Visibility = Visibility.Visible;
            }
            else
            {
                // A valid license with 60 or fewer days left shows a warning before the form
                // opens. For example, 45 days shows the message with 45, while 61 days goes
                // straight to the form.
                if (MainWindow._MainWindow.arc.License != null && MainWindow._MainWindow.arc.License.IsValid && MainWindow._MainWindow.arc.License.DaysRemaining <= 60)
                {
                    MessageBox.Show(string.Format("{0} {1}", Properties.Resources.LoginMessage1, MainWindow._MainWindow.arc.License.DaysRemaining),
                        Properties.Resources.Title
                        );
                }

                ChangeToLoginFormScreen();
            }
        }
        /// <summary>
        /// withLicence is passed through to the form's own SetupScreen; the license panel is hidden
        /// so only one panel is visible.
        /// </summary>
        public void ChangeToLoginFormScreen(bool withLicence = true)
        {
            LoginFormUserControl.SetupScreen(withLicence);
            LoginProvideLicenseUserControl.Visibility = Visibility.Hidden;
            LoginFormUserControl.Visibility = Visibility.Visible;
        }

        public void ChangeToProvideLicenceScreen()
        {
            LoginProvideLicenseUserControl.Visibility = Visibility.Visible;
            LoginFormUserControl.Visibility = Visibility.Hidden;
        }
        #endregion
    }
    /// <summary>
    /// Interaction logic for SystemDescription.xaml
    /// </summary>
    public partial class SystemDescription : Window
    {
        public SystemDescription()
        {
            InitializeComponent();
            DataContext = MainWindow._MainWindow.arc;
            // The serial number field is shown only at the Internal access level, matching the
            // serial write and read in the background worker.
            if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
            {
                label111.Visibility = Visibility.Visible;
                txtSerialNumber.Visibility = Visibility.Visible;
            }
            else
            {
                label111.Visibility = Visibility.Collapsed;
                txtSerialNumber.Visibility = Visibility.Collapsed;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window when it was opened with ShowDialog.
            DialogResult = false;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            SaveSystemDescriptionParameters();
        }

        private void SaveSystemDescriptionParameters()
        {
            byte[] result;
            var installation = txtInstallation.Text;
            var tagNumber = txtTagNumber.Text;
            var company = txtCompany.Text;
            var description = txtDescription.Text;
            var serialNumber = txtSerialNumber.Text;

            int deviceID;

            try
            {
                // A slaveId that does not parse shows the message and rethrows, so no frame is
                // built or sent.
                deviceID = int.Parse(MainWindow._MainWindow.arc.slaveId);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw;
            }

            // Fixed layout: tag at bytes 0–19, company at 20–39, installation at 40–71 and
            // description at 72–91. Unused bytes stay zero.
            byte[] temp = new byte[92];

            // ASCII encoding turns characters outside ASCII into '?'.
            var tagNumberBytes = System.Text.Encoding.ASCII.GetBytes(tagNumber);

            var companyBytes = System.Text.Encoding.ASCII.GetBytes(company);

            var installationBytes = System.Text.Encoding.ASCII.GetBytes(installation);

            var descriptionBytes = System.Text.Encoding.ASCII.GetBytes(description);

            // Only writes past index 91 throw. A 25-character tag spills into bytes 20–24, which
            // the company loop overwrites only as far as the company text reaches. A 30-character
            // description throws after filling bytes 72–91; the message is shown and the write
            // still goes ahead.
            try
            {
                for (int i = 0; i < tagNumberBytes.Length; i++)
                    temp[i] = tagNumberBytes[i];
                for (int i = 0; i < companyBytes.Length; i++)
                    temp[i + 20] = companyBytes[i];
                for (int i = 0; i < installationBytes.Length; i++)
                    temp[i + 40] = installationBytes[i];
                for (int i = 0; i < descriptionBytes.Length; i++)
                    temp[i + 72] = descriptionBytes[i];
            }
            catch (IndexOutOfRangeException ex)
            {
                MessageBox.Show("Too long input." + ex.Message);
            }

            var output = new System.Text.StringBuilder();

            // Each byte becomes two uppercase hex digits, so the 92 bytes give a 184-character
            // string, with zero padding written as "00".
            foreach (var b in temp)
            {
                output.AppendFormat("{0:X2}", b);
            }
            string s = output.ToString();

            string modbusCMD = Modbus.GetWriteModbusFrameWithoutCRCAndValues(deviceID, 10000, 23);
            modbusCMD = modbusCMD + s;
            // The CRC is added last so that it covers both the frame prefix and the appended data.
            modbusCMD = Modbus.AddCRC(modbusCMD);

            using (System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker())
            {
                backgroundWorker.DoWork += (ss, ee) =>
                {
                    // DoWork runs off the UI thread, so the busy indicator and the disabled state
                    // are set through the Dispatcher.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MainWindow._MainWindow.radBusyIndicator.IsBusy = true;
                        IsEnabled = false;
                    }));

                    if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
                    {
                        var counter = 0;

                        // The serial write happens only when the text splits into exactly two
                        // parts, for example "1234-5678"; any other form is skipped without a
                        // message.
                        string[] str = serialNumber.Split('-');

                        if (str.Length == 2)
                        {
                            string s1, s2;
                            string serialNumberFirstPart = str[0];
                            string serialNumberSecondPart = str[1];


                            // Both halves are written and then read back, repeating until both
                            // match or three attempts have been made.
                            do // Try three times to write serial number.           
                            {
                                s1 = CommsManager.Instance.GetModbuxCmdManual("3001", 16, 1, serialNumberFirstPart);
                                CommsManager.Instance.WriteRead(s1, 8, out result);
                                s2 = CommsManager.Instance.GetModbuxCmdManual("3002", 16, 1, serialNumberSecondPart);
                                CommsManager.Instance.WriteRead(s2, 8, out result);

                                counter++;
                            } while (!(CommsManager.Instance.VerifyRawAddress("3001", 3, 1, serialNumberFirstPart) == serialNumberFirstPart
                               && CommsManager.Instance.VerifyRawAddress("3002", 3, 1, serialNumberSecondPart) == serialNumberSecondPart)
                               && counter < 3);
                        }
                    }

                    CommsManager.Instance.WriteRead(modbusCMD, 8, out result);

                    s = CommsManager.Instance.GetModbuxCmdPfx("tbTagNumber", 3, 23, -1);

                    // The fields are cleared first, so a short or failed reply leaves them empty
                    // rather than stale.
                    MainWindow._MainWindow.arc.TagNumber = "";
                    MainWindow._MainWindow.arc.Company = "";
                    MainWindow._MainWindow.arc.Installation = "";
                    MainWindow._MainWindow.arc.Description = "";

                    CommsManager.Instance.WriteRead(s, 97, out result);

                    // The read offsets 3, 23, 43 and 75 are the write offsets 0, 20, 40 and 72
                    // shifted by 3 bytes at the start of the reply.
                    if (result.Length >= 97)
                    {
                        MainWindow._MainWindow.arc.TagNumber = Helpers.RegisterValueConverter.GetFGMTagNumberFromArray(result, 3);
                        MainWindow._MainWindow.arc.Company = Helpers.RegisterValueConverter.GetCompanyFromArray(result, 23);
                        MainWindow._MainWindow.arc.Installation = Helpers.RegisterValueConverter.GetInstallationFromArray(result, 43);
                        MainWindow._MainWindow.arc.Description = Helpers.RegisterValueConverter.GetDescriptionFromArray(result, 75);
                    }

                    if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
                    {
                        MainWindow._MainWindow.arc.SerialNo = "";

                        s = CommsManager.Instance.GetModbuxCmdPfx("tbSerial", 3, 2, -1);

                        CommsManager.Instance.WriteRead(s, 13, out result);

                        if (result.Length >= 13)
                        {
                            MainWindow._MainWindow.arc.SerialNo = Helpers.RegisterValueConverter.GetFGMSerialNumberFromArray(result, 3);
                        }
                    }

                    // The window is re-enabled whether or not the reads returned enough bytes.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MainWindow._MainWindow.radBusyIndicator.IsBusy = false;
                        IsEnabled = true;
                    }));

                };

                // The work starts asynchronously, so SaveSystemDescriptionParameters returns
                // before any communication finishes.
                backgroundWorker.RunWorkerAsync();
            }
        }
    }
}
