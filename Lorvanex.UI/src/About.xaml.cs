using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    // *****************************************************************************
    // Program version, the connected meter's firmware versions, serial number and type, and the
    // loaded licence and logged-on user
    // *****************************************************************************
    public partial class About : UserControl
    {
        // Constructor
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called at start-up, each time the dashboard is shown after a log-in or a refresh, and
        /// when the page is opened, so it shows the state of that moment.
        /// </summary>
        public void SetupScreen()
        {
            Arc arc = MainWindow._MainWindow.arc;

            tbProgramVersion.Text = Properties.Resources.Title + " " + Assembly.GetExecutingAssembly().GetName().Version;

            // Meter values are only meaningful while a meter (or the demo state) is connected.
            if (arc.IsComPortOpen || arc.IsDemoMode)
            {
                tbDspVersion.Text = VersionText(arc.DspVersion);
                tbIoVersion.Text = VersionText(arc.IoVersion);
                tbPtVersion.Text = VersionText(arc.PtVersion);
                tbSerialNo.Text = string.IsNullOrEmpty(arc.SerialNo) ? Properties.Resources.AboutMessage13 : arc.SerialNo;
                tbMeterType.Text = arc.MeterType.ToString();
            }
            else
            {
                tbDspVersion.Text = Properties.Resources.AboutMessage5;
                tbIoVersion.Text = Properties.Resources.AboutMessage5;
                tbPtVersion.Text = Properties.Resources.AboutMessage5;
                tbSerialNo.Text = Properties.Resources.AboutMessage5;
                tbMeterType.Text = Properties.Resources.AboutMessage5;
            }

            License license = arc.License;
            if (license == null)
            {
                tbLicence.Text = Properties.Resources.AboutMessage1;
                tbCustomer.Text = "";
                tbLicenceEndDate.Text = "";
                tbDaysRemaining.Text = "";
                tbAccessLevel.Text = "";
                tbLicensedSerialNumbers.Text = "";
            }
            else
            {
                string licenceText = license.IsValid ? Properties.Resources.AboutMessage2 : Properties.Resources.AboutMessage3;
                if (license.HealthCheckMode == License.HealthCheckModes.Yes)
                    licenceText += ", " + Properties.Resources.AboutMessage10;
                if (license.CalboxMode == License.CalboxModes.Yes)
                    licenceText += ", " + Properties.Resources.AboutMessage11;
                tbLicence.Text = licenceText;
                tbCustomer.Text = license.Customer;
                tbLicenceEndDate.Text = license.EndDate.ToString("d", CultureInfo.CurrentCulture);
                tbDaysRemaining.Text = license.DaysRemaining.ToString(CultureInfo.CurrentCulture);
                tbAccessLevel.Text = AccessLevelText(license.AccessLevel);
                // "9999-9999" licenses every meter (see LoginForm.CheckTheSerialNumbers).
                if (license.SerialNumbers == null)
                    tbLicensedSerialNumbers.Text = "";
                else if (Array.IndexOf(license.SerialNumbers, "9999-9999") >= 0)
                    tbLicensedSerialNumbers.Text = Properties.Resources.AboutMessage4;
                else
                    tbLicensedSerialNumbers.Text = string.Join(", ", license.SerialNumbers);
            }

            if (arc.LoggedOnUserDetails == null)
                tbLoggedOnUser.Text = "";
            else
                tbLoggedOnUser.Text = arc.LoggedOnUserDetails.DisplayText + (arc.IsDemoMode ? " - " + Properties.Resources.AboutMessage12 : "");
        }

        /// <summary>
        /// A version not read from the meter (NaN or not above 0) is shown as unknown.
        /// </summary>
        private static string VersionText(float version)
        {
            return (float.IsNaN(version) || version <= 0) ? Properties.Resources.AboutMessage13 : version.ToString(CultureInfo.InvariantCulture);
        }

        private static string AccessLevelText(License.AccessLevels accessLevel)
        {
            switch (accessLevel)
            {
                case License.AccessLevels.Basic: return Properties.Resources.AboutMessage6;
                case License.AccessLevels.Operator: return Properties.Resources.AboutMessage7;
                case License.AccessLevels.Service: return Properties.Resources.AboutMessage8;
                case License.AccessLevels.Internal: return Properties.Resources.AboutMessage9;
                default: return Properties.Resources.AboutMessage13;
            }
        }
    }
}
