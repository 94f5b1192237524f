/*
 * Installs a license, either from a chosen .lic file or from pasted Base64 text, by writing it to
 * currentLicense.lic in the application directory. It then offers to create a user and returns to
 * the login form in licensed mode. The without-license button returns to the login form in
 * license-free mode instead.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Lorvanex.UI.Properties;
using Forms = System.Windows.Forms;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for LoginProvideLicense.xaml
    /// </summary>
    public partial class LoginProvideLicense : UserControl
    {
        public LoginProvideLicense()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The chosen file is checked with the current culture before it is copied. The copy
        /// overwrites any existing license file. Any exception is shown as an error message.
        /// </summary>
        private void BtnUploadLicence_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new Forms.OpenFileDialog
                {
                    Title = Properties.Resources.LoginProvideLicense5,
                    DefaultExt = "txt",
                    Filter = "Licence files (*.lic)|*.lic",
                    Multiselect = false,
                    InitialDirectory = FileHelper.AssemblyDirectory + @"\_Logs"
                };

                // Get the selected file name
                if (dlg.ShowDialog() == Forms.DialogResult.OK)
                {
                    string licencePath = dlg.FileName;
                    // Check if valid licence.

                    var licenceHelper = new LicenseHelper();
                    if (licenceHelper.CheckLicenceFile(Thread.CurrentThread.CurrentCulture, licencePath))
                    {
                        File.Copy(licencePath, FileHelper.AssemblyDirectory + @"\currentLicense.lic", true);

                        CreateNewUser();

                        Login._LoginScreen.ChangeToLoginFormScreen(true);
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.LoginProvideLicense6);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.Error + ": " + ex.Message);
            }
        }

        private void BtnSubmitLicence_Click(object sender, RoutedEventArgs e)
        {
            var licenceHelper = new LicenseHelper();
            // The pasted text is decoded from Base64 and replaces the license file, then that file
            // is read back before any user is created.
            if (licenceHelper.CheckLicenceString(LicenceText.Text))
            {
                string license = licenceHelper.Base64Decode(LicenceText.Text);
                File.WriteAllText(FileHelper.AssemblyDirectory + @"\currentLicense.lic", license);
                licenceHelper.CheckLicenceFile(Thread.CurrentThread.CurrentCulture, null); // Read the licence

                CreateNewUser();

                Login._LoginScreen.ChangeToLoginFormScreen(true);
            }
            else
            {
                MessageBox.Show(Properties.Resources.LoginProvideLicense4);
            }
        }

        private void btnWithoutLicence_Click(object sender, RoutedEventArgs e)
        {
            Login._LoginScreen.ChangeToLoginFormScreen(false);
        }

        /// <summary>
        /// With no license loaded, a message is shown and no user is created. Otherwise, answering
        /// Yes opens AddNewUser limited to the license level. Declining or cancelling here does not
        /// close the application.
        /// </summary>
        private void CreateNewUser()
        {
            if (MainWindow._MainWindow.arc.License == null)
            {
                MessageBox.Show(Properties.Resources.LoginProvideLicense1);
                return;
            }

            var result = MessageBox.Show(Properties.Resources.LoginProvideLicense7, Properties.Resources.LoginProvideLicense8, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                AddNewUser addNewUser = new AddNewUser(MainWindow._MainWindow.arc.License.AccessLevel);
                addNewUser.ShowDialog();
                addNewUser.Close();
            }
        }
    }
}
