/*
 * Runs the login screen. SetupScreen fills the user list and restores the port and slave id from
 * the stored status record. The login buttons check the credentials and connection fields, then a
 * BackgroundWorker opens the serial port, checks the meter serial number against the license and
 * saves the port and slave id. RunWorkerCompleted then either switches to the dashboard or closes
 * the port. The without-license path opens the port itself and installs a one-month Basic license
 * and user. All state is shared through MainWindow._MainWindow.arc and CommsManager.Instance.
 */
using Lorvanex.UI.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for LoginForm.xaml
    /// </summary>
    public partial class LoginForm : UserControl
    {
        /// <summary>
        /// Set by the worker's DoWork and read by RunWorkerCompleted. Any early return in DoWork
        /// leaves it false, so the completion handler closes the port instead of opening the
        /// dashboard.
        /// </summary>
        private bool _loginResult;

        public LoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With withLicence false, the user list is skipped and the without-license login is
        /// attempted at once, using whatever port and slave id are already set.
        /// </summary>
        public void SetupScreen(bool withLicence = true)
        {
            lLoginStatus.Content = "";

            txtPassword.Password = "";

            // An exception here, such as one from a missing license, is swallowed and the button
            // keeps its current visibility.
            try
            {
                if (MainWindow._MainWindow.arc.License.AccessLevel >= License.AccessLevels.Internal)
                {
                    btnLoginWithoutRefresh.Visibility = Visibility.Visible;
                }
                else
                {
                    btnLoginWithoutRefresh.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception)
            {
            }

            DataLayer dataLayer = new DataLayer();
            // Status row Id 1 is the one loginAction writes after a successful port login. Its
            // port number becomes a name, so a stored 3 gives "COM3".
            StatusData status = dataLayer.FetchStatusData(1);
            if (status != null)
            {
                MainWindow._MainWindow.arc.slaveId = status.SlaveId.ToString();
                MainWindow._MainWindow.arc.ComPort = string.Format("COM{0}", status.CommPort);
            }

            DataContext = MainWindow._MainWindow.arc;

            if (withLicence)
            {
                var users = Users.ListOfUsers();
                // Walks backwards so that RemoveAt does not shift entries not yet checked. Users
                // whose access level ranks above the license's level are dropped, compared by
                // their enum values.
                for (int index = users.Count - 1; index >= 0; index--)
                {
                    if ((int) users[index].AccessLevel > (int) MainWindow._MainWindow.arc.License.AccessLevel)
                    {
                        users.RemoveAt(index);
                    }
                }

                // When no user remains, one must be created; CreateNewUser shuts the application
                // down if that dialog is not confirmed. The list is then reloaded without the
                // access-level filter.
                if (users.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.LoginFormMessage1);
                    CreateNewUser();
                    users = Users.ListOfUsers();
                }

                txtUserName.Items.Clear();
                foreach (var user in users)
                {
                    txtUserName.Items.Add(user.Username);
                }
                txtUserName.SelectedIndex = (0);
            }
            else
            {
                btnWithoutLicence_Click(null, null);
            }

            // Applied only when neither the stored status row nor earlier state has supplied a
            // slave id.
            const string defaultSlaveId = "1";
            if (string.IsNullOrEmpty(MainWindow._MainWindow.arc.slaveId))
            {
                MainWindow._MainWindow.arc.slaveId = defaultSlaveId;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            loginAction();
        }

        private void btnLoginWithoutRefresh_Click(object sender, RoutedEventArgs e)
        {
            loginAction(false);
        }

        /// <summary>
        /// withRefresh chooses whether the meter type is read from the device or set to FGM260. It
        /// is also passed through e.Result to pick the dashboard mode.
        /// </summary>
        private void loginAction(bool withRefresh = true)
        {
            if (!AreCredentialsCorrect()) 
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage5);
                return;
            }

            // A valid Internal license with no COM port selected may continue without a port once
            // the user confirms. Every other case must have a slave id, a port name and at least
            // one listed port.
            if ((string.IsNullOrEmpty(CommsManager.Instance.PortName) || !CommsManager.Instance.PortName.Contains("COM"))
                && MainWindow._MainWindow.arc.License.IsValid && MainWindow._MainWindow.arc.License.AccessLevel == License.AccessLevels.Internal)
            {
                var result = MessageBox.Show(Properties.Resources.LoginFormMessage18, Properties.Resources.LoginFormMessage19, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.No)
                    return;

                // This flag makes the worker skip opening the port, the serial check and saving
                // the status row.
                MainWindow._MainWindow.arc.UseTheSystemWithoutComPort = true;
            } else
            {
                if (string.IsNullOrEmpty(slaveID.Text))
                {
                    MessageBox.Show(Properties.Resources.LoginFormMessage2);
                    return;
                }
                if (string.IsNullOrEmpty(CommsManager.Instance.PortName))
                {
                    MessageBox.Show(Properties.Resources.LoginFormMessage3);
                    return;
                }
                if (cboPort.Items.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.LoginFormMessage4);
                    return;
                }
            }


            
            // RunWorkerCompleted clears this indicator on every outcome, including errors.
            MainWindow._MainWindow.radBusyIndicator.IsBusy = (true);

            using (BackgroundWorker worker = new BackgroundWorker())
            {
                // Runs off the UI thread. The order is open port, check serial numbers, set meter
                // type, save status; each step needs the port from the step before. An early
                // return leaves e.Result unset.
                worker.DoWork += (ss, ee) =>
                {
                    if (!MainWindow._MainWindow.arc.UseTheSystemWithoutComPort)
                    {
                        if (!CommsManager.Instance.OpenPort())
                        {
                            MessageBox.Show(Properties.Resources.LoginFormMessage17);
                            _loginResult = false;
                            return;
                        }
                        if (!CheckTheSerialNumbers())
                        {
                            _loginResult = false;
                            return;
                        }

                        if (withRefresh)
                        {
                            MainWindow._MainWindow.arc.MeterType = CommsManager.Instance.FetchSystemType();
                        }
                        else
                        {
                            MainWindow._MainWindow.arc.MeterType = DeviceModel.FGM260;
                        }

                        // Saves the connection as status row Id 1, which SetupScreen reads next
                        // time; "COM3" is stored as 3. A non-numeric slave id makes Convert throw,
                        // and that exception reaches RunWorkerCompleted as e.Error.
                        StatusData status = new StatusData
                        {
                            Id = 1,
                            SlaveId = Convert.ToInt32(MainWindow._MainWindow.arc.slaveId, CultureInfo.InvariantCulture),
                            CommPort = Convert.ToInt32(MainWindow._MainWindow.arc.ComPort.Replace("COM", ""), CultureInfo.InvariantCulture),
                        };
                        DataLayer dataLayer = new DataLayer();
                        dataLayer.InsertStatusData(status);
                    }
                    // An invalid license still completes the login, but the user is lowered to
                    // Basic.
                    if (!MainWindow._MainWindow.arc.License.IsValid)
                    {
                        MessageBox.Show(Properties.Resources.LoginFormMessage7);
                        MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel = License.AccessLevels.Basic;
                    }
                    _loginResult = true;
                    ee.Result = withRefresh;
                };
                worker.RunWorkerCompleted += RunWorkerCompleted;

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// A health check needs a valid license, matching credentials and a user level of Operator,
        /// Service or Internal. The level test reads LoggedOnUserDetails, which
        /// AreCredentialsCorrect has just set to the chosen user.
        /// </summary>
        private void btnHealthCheck_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow._MainWindow.arc.License.IsValid)
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage7);
                MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel = License.AccessLevels.Basic;
                return;
            }
            if (!AreCredentialsCorrect())
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage5);
                return;
            }
            if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel != License.AccessLevels.Operator
                && MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel != License.AccessLevels.Service
                && MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel != License.AccessLevels.Internal)
            {
                MessageBox.Show("Chosen user has too low access level.");
                return;
            }

            // Live data fetching is stopped before the health check screen takes over.
            MainWindow._MainWindow.arc.FetchLiveData = (false);
            MainWindow._MainWindow.HideScreens();
            MainWindow._MainWindow.SetScreenTitle("Health check");
            MainWindow._MainWindow.HealthCheckUserControl.Visibility = (Visibility.Visible);
            MainWindow._MainWindow.HealthCheckUserControl.SetupScreen();
        }


        /// <summary>
        /// Runs back on the UI thread and re-enables the buttons in every case. e.Result is read
        /// only when there is no error, because reading it after an exception in DoWork throws.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
            txtPassword.Password = ("");
            btnLogin.IsEnabled = (true);
            btnWithoutLicence.IsEnabled = (true);
            btnUploadLicence.IsEnabled = (true);
            MainWindow._MainWindow.radBusyIndicator.IsBusy = (false);
            if (e.Error == null && _loginResult)
            {
                var withRefresh = (bool)e.Result;
                MainWindow._MainWindow.ChangeToDashboardScreen(withRefresh);
            }
            else
            {
                // Any failure or error closes the port so that the next attempt can open it again.
                CommsManager.Instance.ClosePort();
            }

        }

        /// <summary>
        /// Hashes the typed password and compares it, together with the typed name, against each
        /// stored user. The first match becomes the logged-on user. No match, or any exception,
        /// returns false.
        /// </summary>
        private bool AreCredentialsCorrect()
        {
            try
            {
                var users = Users.ListOfUsers();
                foreach (var user in users)
                {
                    var hashedPassword = Users.PasswordHash(txtPassword.Password);

                    if (user.Username.Equals(txtUserName.Text) && user.Password.Equals(hashedPassword))
                    {
                        MainWindow._MainWindow.arc.LoggedOnUserDetails = user;
                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Called from the worker thread. When the license lists "9999-9999", the meter is not
        /// queried at all.
        /// </summary>
        private bool CheckTheSerialNumbers()
        {
            if (MainWindow._MainWindow.arc.License.SerialNumbers.Contains("9999-9999"))
            {
                return true;
            }

            MainWindow._MainWindow.arc.SerialNo = CommsManager.Instance.FetchSerialNumber("1000");
            
            if (string.IsNullOrEmpty(MainWindow._MainWindow.arc.SerialNo))
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage9);
                return false;
            }

            // New meter without serialnumber programmed yet
            if (MainWindow._MainWindow.arc.SerialNo.Equals("0000-0000") || MainWindow._MainWindow.arc.SerialNo.Equals("2006-0065"))
            {

                var done = false;
                // The dialog must run on the UI thread, so it is queued there while this worker
                // thread polls done every 100 ms. After the dialog closes, the serial number is
                // read again.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DefineNewSerialNumberWindow window = new DefineNewSerialNumberWindow();
                    window.ShowDialog();
                    window.Close();
                    done = true;
                }));

                while (!done)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // Re-check new serialnumber
                MainWindow._MainWindow.arc.SerialNo = CommsManager.Instance.FetchSerialNumber("1000");
            }

            // Login continues only if the meter's serial number, possibly just programmed, appears
            // in the license list. Otherwise two messages are shown and false is returned.
            if (MainWindow._MainWindow.arc.License.SerialNumbers.Contains(MainWindow._MainWindow.arc.SerialNo))
            {
                return true;
            }

            MessageBox.Show(Properties.Resources.LoginFormMessage6);
            MessageBox.Show(Properties.Resources.LoginFormMessage11);
            
            return false;
        }

        /// <summary>
        /// The dialog only offers access levels up to the license level. Any result other than
        /// true, such as cancelling or closing it, shuts the whole application down.
        /// </summary>
        private void CreateNewUser()
        {
            AddNewUser addNewUser = new AddNewUser(MainWindow._MainWindow.arc.License.AccessLevel);
            var result = addNewUser.ShowDialog();
            addNewUser.Close();
            if (result == true)
                return;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Fills the port list, then selects the stored port, for example "COM3", when one is
        /// known.
        /// </summary>
        private void cboPort_Loaded(object sender, RoutedEventArgs e)
        {
            CommsManager.Instance.SetPortNameValues(cboPort);
            if (cboPort != null && !string.IsNullOrEmpty(MainWindow._MainWindow.arc.ComPort))
            {
                cboPort.SelectedItem = MainWindow._MainWindow.arc.ComPort;
            }
        }



        /// <summary>
        /// Keeps arc.ComPort and CommsManager's port name in step; loginAction and
        /// btnWithoutLicence_Click check the latter.
        /// </summary>
        private void cboPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow._MainWindow.arc.ComPort = (string)cboPort.SelectedItem;

            CommsManager.Instance.PortName = (string) cboPort.SelectedItem;
        }

        /// <summary>
        /// Sends a command built from "1000", 3 and 1 and expects a 9-byte reply. A shorter reply
        /// returns false.
        /// </summary>
        private bool TrySetSlaveAddress()
        {
            string newAddr = CommsManager.Instance.GetModbuxCmdManual("1000", 3, 1);
            byte[] bytes;

            CommsManager.Instance.WriteRead(newAddr, 9, out bytes);

            if (bytes.Length < 9)
                return false;

            return true;
        }

        /// <summary>
        /// Makes up to two attempts, 50 ms apart, and returns true on the first success.
        /// </summary>
        private bool TrySetBaudRateAndSlaveAddress()
        {
            var cnt = 0;
            var maxcnt = 2;
            do
            {
                if (TrySetSlaveAddress())
                    return true;

                Thread.Sleep(50);
                cnt++;
            } while (cnt < maxcnt);

            return false;
        }

        #region btnWithoutLicence_Click
        /// <summary>
        /// This path runs on the UI thread and checks no credentials and no serial number. Once the
        /// port opens and the meter type is read, it installs a Basic license valid from yesterday
        /// to one month ahead, with no serial list, and a matching Basic user.
        /// </summary>
        private void btnWithoutLicence_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(slaveID.Text))
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage13);
                return;
            }
            if (cboPort.Items.Count == 0)
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage14);
                return;
            }
            if (CommsManager.Instance.PortName == string.Empty)
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage15);
                return;
            }

            if (!CommsManager.Instance.OpenPort())
            {
                MessageBox.Show(Properties.Resources.LoginFormMessage15);
                return;
            }
            MainWindow._MainWindow.arc.MeterType = CommsManager.Instance.FetchSystemType();

            MainWindow._MainWindow.arc.License = new License
            {
                Customer = "Basic User",
                StartDate = DateTime.Now.AddDays(-1),
                EndDate = DateTime.Now.AddMonths(1),
                AccessLevel = License.AccessLevels.Basic,
                SerialNumbers = null
            };
            MainWindow._MainWindow.arc.LoggedOnUserDetails = new UserDetails
            {
                Username = "Basic User",
                Password = "n/a",
                AccessLevel = License.AccessLevels.Basic
            };

            MainWindow._MainWindow.ChangeToDashboardScreen();
        }
        #endregion

        /// <summary>
        /// Opens the graphs and live-data screen.
        /// </summary>
        private void lblPasswordReminder_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            MainWindow._MainWindow.HideScreens();
            MainWindow._MainWindow.SetScreenTitle(Properties.Resources.MainWindowGraphsandLiveData);
            MainWindow._MainWindow.GraphWindowUserControlNew.Visibility = (Visibility.Visible);
        }

        private void btnUploadLicence_Click(object sender, RoutedEventArgs e)
        {
            Login._LoginScreen.ChangeToProvideLicenceScreen();
        }

        private void btnTemp_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stops live data fetching, then shows the zero-calibration screen and calls its
        /// SetupScreen.
        /// </summary>
        private void btnTemp_Click_1(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.HideScreens();
            MainWindow._MainWindow.SetScreenTitle(Properties.Resources.MainWindowZeroCalBox);
            MainWindow._MainWindow.arc.FetchLiveData = false;
            MainWindow._MainWindow.CalibrationBoxZeroCalibrationUserControl.Visibility = Visibility.Visible;
            MainWindow._MainWindow.CalibrationBoxZeroCalibrationUserControl.SetupScreen();
        }
    }
}
