/*
 * Main window of a WPF tool that reads and writes meter registers. The constructor prepares the
 * folders, the database, the theme and the culture, then opens on the login screen and watches the
 * licence two ways: a periodic timer re-checks it, and a watcher reacts to deleted *.lic files; a
 * failed check or a deletion logs the user off. One Arc object, held in the arc field and reached
 * by other code through the static _MainWindow, is both the DataContext and the shared state for
 * every screen; log-off and demo mode replace it and rebind. Menu clicks go through radMenu_Click,
 * which hides every screen and shows one, while SetMenuVisibility unlocks menu tiers by access
 * level. Value edits go to background workers that send a write through CommsManager, read the
 * register back and report the verified value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Lorvanex.Utils;

namespace Lorvanex.UI
{
    public partial class MainWindow : IDisposable
    {
        /// <summary>
        /// Static handle to the single window instance, set in the constructor, so user controls
        /// and this class's own methods can reach arc and sibling controls; it is assigned before
        /// DisableTheMenu runs because that method reads _MainWindow.arc.
        /// </summary>
        public static MainWindow _MainWindow;

        /// <summary>
        /// Tolerance for comparing a float read back from the meter with the value written, used by
        /// the dropdown writers: a difference above 0.0001 counts as a failed write.
        /// </summary>
        public static float Epsilon => 0.0001f;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which is
        /// why OnTimedEvent marshals LogOff through the Dispatcher.
        /// </summary>
        private System.Timers.Timer _licenceCheckTimer;

        private readonly LicenseHelper _licenseHelper = new LicenseHelper();

        /// <summary>
        /// Watches the assembly folder for *.lic files; created in WatchLicenceFile and released in
        /// Dispose.
        /// </summary>
        private FileSystemWatcher _watcher;

        public readonly VosCalculator Voscalc;

        /// <summary>
        /// Shared application state and the window's DataContext; log-off and demo mode replace it
        /// with a new instance, so a reference held elsewhere to an earlier instance stops
        /// reflecting the window.
        /// </summary>
        public Arc arc;

        public int IfailedPacketsCounter;

        public int IpacketsCounter;


        /// <summary>
        /// Gatekeeper for register refreshes: its CanRefresh flag decides whether
        /// RefreshCurrentView and RefreshData start, and both set IsRefreshing before starting.
        /// </summary>
        private readonly RefreshFunc rf;

        public SelectRegisters SelectRegistersModal;

        /// <summary>
        /// The whole constructor sits in one try: any exception not caught by the inner folder
        /// blocks shows a message, writes an event-log entry and ends the process, so the window
        /// never opens half-built.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // Ensure our Logs directory exists
                try
                {
                    // Each folder block has its own try so that a failure to create one folder
                    // only shows a message and startup carries on.
                    string path = FileHelper.AssemblyDirectory + "\\_Logs\\";

                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Properties.Resources.Error + ": " + ex.Message);
                }

                try
                {
                    string path = FileHelper.AssemblyDirectory + "\\Temp\\";

                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Properties.Resources.Error + ": " + ex.Message);
                }


                // The database check runs before any UI is built, so the screens created by
                // InitializeComponent can rely on it.
                DataLayer dl = new DataLayer();
                dl.CheckTheDatabaseExists();

                // The theme and palette are set before InitializeComponent so controls created
                // from the XAML pick them up; each colour is given as red, green and blue
                // components from 0 to 255.
                StyleManager.ApplicationTheme = new MaterialTheme();
                MaterialPalette.Palette.PrimaryColor = Color.FromRgb(71, 170, 66);
                MaterialPalette.Palette.PrimaryNormalColor = Color.FromRgb(71, 170, 66);
                MaterialPalette.Palette.PrimaryHoverColor = Color.FromRgb(60, 142, 55);
                MaterialPalette.Palette.PrimaryPressedColor = Color.FromRgb(42, 102, 39);
                MaterialPalette.Palette.PrimaryFocusColor = Color.FromRgb(82, 196, 76);
                MaterialPalette.Palette.AccentNormalColor = Color.FromRgb(245, 245, 245);
                MaterialPalette.Palette.AccentHoverColor = Color.FromRgb(60, 142, 55);
                MaterialPalette.Palette.AccentPressedColor = Color.FromRgb(42, 102, 39);


                // Culture must be applied before InitializeComponent so resource lookups made
                // while the XAML loads use the chosen language; the combo box selection can only
                // happen after it, because cbLanguageChoice exists only once the XAML is loaded.
                CheckForPreferredLanguage();
                InitializeComponent();

                Closed += MainWindow_Closed;
                SelectPreferredLanguage();

                // Must come before DisableTheMenu, HideScreens and SetupScreen calls, which reach
                // the window through _MainWindow.
                _MainWindow = this;
                tgbtnStopComms.Visibility = Visibility.Hidden;
                arc = new Arc();
                DataContext = arc;
                // Starts with every screen hidden and the menu locked; SetMenuVisibility unlocks
                // it later, once a user has logged in.
                DisableTheMenu();
                HideScreens();
                SelectRegistersModal = new SelectRegisters();

                Voscalc = new VosCalculator(3);

                rf = new RefreshFunc();

                // Initial state for the loader and the four progress bars, each ranging from 0 to
                // 100 and starting at 0.
                arc.LoaderVisibility = "Collapsed";
                arc.bRefreshAllRegisterContent = Properties.Resources.MainWindowRefreshAll;
                arc.pbRefreshValue = 0;
                arc.pbRefreshMinimum = 0;
                arc.pbRefreshMaximum = 100;
                arc.pbZeroCalibrationValue = 0;
                arc.pbZeroCalibrationMinimum = 0;
                arc.pbZeroCalibrationMaximum = 100;
                arc.pbZeroSettingsValue = 0;
                arc.pbZeroSettingsMinimum = 0;
                arc.pbZeroSettingsMaximum = 100;
                arc.pbUploadRegistersValuesFromFileValue = 0;
                arc.pbUploadRegistersValuesFromFileMinimum = 0;
                arc.pbUploadRegistersValuesFromFileMaximum = 100;
                AnalogueOutputUserControl.SetupScreen();
                OtherOutputsUserControl.SetupScreen();
                AboutUserControl.SetupScreen();

                // The licence is checked before the login screen is set up, so the login screen
                // can reflect the licence state.
                _licenseHelper.CheckForArchivedLicence();
                _licenseHelper.CheckLicenceFile(Thread.CurrentThread.CurrentCulture);

                LoginUserControl.SetupScreen();
                SetScreenTitle(Properties.Resources.LogIn);
                LoginUserControl.Visibility = Visibility.Visible;

                // Both licence guards start last, after the UI exists, because their handlers call
                // LogOff, which touches controls.
                WatchLicenceFile();
                _licenceCheckTimer = new System.Timers.Timer();
                _licenceCheckTimer.Elapsed += OnTimedEvent;
                _licenceCheckTimer.Interval = 43200000; //every 12 hours
                _licenceCheckTimer.Enabled = true;

                try
                {
                    string path = FileHelper.AssemblyDirectory + "\\_Logs\\";

                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Properties.Resources.Error + ": " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Outer failure path: besides the message box, the error and stack trace go to the
                // Windows Application event log as an Information entry with event ID 101 and
                // category 1, then the process exits with code -1.
                MessageBox.Show(Properties.Resources.Error + ": " + ex.Message);
                using (EventLog eventLog = new EventLog("Application"))
                {
                    eventLog.Source = "UFM Manager";
                    eventLog.WriteEntry("Error: " + ex.Message + " - StackTrace: " + ex.StackTrace, EventLogEntryType.Information, 101, 1);
                }

                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Stops the licence timer and detaches and disposes the file watcher, so neither can call
        /// LogOff after teardown.
        /// </summary>
        public void Dispose()
        {
            _licenceCheckTimer.Enabled = false;
            _licenceCheckTimer = null;
            _watcher.Deleted -= OnDeleted;
            _watcher.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread; if the periodic licence re-check fails, LogOff is run
        /// synchronously on the UI thread through Dispatcher.Invoke, since it replaces DataContext
        /// and changes controls.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (!_licenseHelper.CheckLicenceFile(Thread.CurrentThread.CurrentCulture))
            {
                Dispatcher.Invoke(() => LogOff());
            }
        }

        /// <summary>
        /// Only deletions are subscribed; creating or changing a .lic file raises nothing here. The
        /// path ends with a backslash so the watcher looks at the assembly folder itself.
        /// </summary>
        private void WatchLicenceFile()
        {
            string assemblyDirectory = FileHelper.AssemblyDirectory + "\\";
            _watcher = new FileSystemWatcher
            {
                Path = assemblyDirectory,
                Filter = "*.lic",
            };

            _watcher.Deleted += OnDeleted;
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// FileSystemWatcher raises events on a background thread, so the log-off is marshalled to
        /// the UI thread; removing any *.lic file in the folder triggers it.
        /// </summary>
        private void OnDeleted(object source, FileSystemEventArgs e)
        {
            Dispatcher.Invoke(() => LogOff());
        }

        /// <summary>
        /// Ctrl+F5 is tested first so it reloads all registers rather than only the current view; a
        /// plain F5 refreshes the visible screen. The modifier test is a bit mask, so Ctrl+Shift+F5
        /// also counts as Ctrl+F5. Both keys do nothing in demo mode.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && !_MainWindow.arc.IsDemoMode)
            {
                RefreshData();
            }
            else if (e.Key == Key.F5 && !_MainWindow.arc.IsDemoMode)
            {
                bRefreshCurrentView_Click(sender, e);
            }
        }

        /// <summary>
        ///     Refresh the values shown currently in the window
        /// </summary>
        public void RefreshCurrentView()
        {
            // When a refresh is allowed, the busy indicator is shown and only the visible screen
            // is cleared before rf reloads it; otherwise the user gets a message and nothing
            // changes.
            if (rf.CanRefresh)
            {
                _MainWindow.radBusyIndicator.IsBusy = true;
                rf.IsRefreshing = true;
                ClearCurrentView();
                rf.RefreshCurrentView();
            }
            else
            {
                MessageBox.Show(Properties.Resources.MainWindowMessage1);
            }
        }

        // As a default, don't show dashboard
        public void RefreshData(bool showDashboard = false)
        {
            // Refreshes every register: the dashboard and transit-time polling timers are paused
            // around the reload so their polling does not run during it, and any exception raised
            // while stopping or restarting them is discarded so the refresh still proceeds.
            if (rf.CanRefresh)
            {
                // Switch off the polling of the transit times while refreshing registers
                try
                {
                    _MainWindow.DashboardUserControl._dashboardRefreshTimer.Stop();
                    _MainWindow.TransitTimeMeasurementUserControl._transitTimeRefreshTimer.Stop();
                }
                catch (Exception Ex)
                {
                }

                rf.IsRefreshing = true;
                // The refresh button's text becomes the Stop label while the reload runs.
                arc.bRefreshAllRegisterContent = Properties.Resources.MainWindowStop;
                // Every screen is blanked before the reload, so stale values do not stay on screen
                // while new ones arrive.
                ClearAllTab();
                rf.RefreshAllRegisters(showDashboard);
                RefreshTheDataContext();

                // And switch polling on again when we're finished
                try
                {
                    _MainWindow.DashboardUserControl._dashboardRefreshTimer.Start();
                    _MainWindow.TransitTimeMeasurementUserControl._transitTimeRefreshTimer.Start();
                }
                catch (Exception Ex)
                {
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.MainWindowMessage1);
            }
        }

        public void RefreshTheDataContext()
        {
        }

        /// <summary>
        /// Raised from base.OnClosed in the OnClosed override below, so the serial port is closed
        /// before Application.Shutdown runs.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            if (CommsManager.Instance.IsComPortOpen())
            {
                CommsManager.Instance.ClosePort(true);
            }
        }


        /// <summary>
        /// Locks every feature item except About and sets up the log item: with a user logged on it
        /// reads Log off but is disabled, and with no user it reads Log in and is enabled.
        /// SetMenuVisibility re-enables items afterwards by access level.
        /// </summary>
        private void DisableTheMenu()
        {
            menuHeaderMeterInformation.IsEnabled = false;
            menuHeaderMeterConfiguration.IsEnabled = false;
            menuHeaderServiceAndTroubleshooting.IsEnabled = false;
            menuDashboard.IsEnabled = false;
            menu10DayTotalizers.IsEnabled = false;
            menuGraphsAndLiveData.IsEnabled = false;
            menuConfigurationSummary.IsEnabled = false;
            menuDataLogging.IsEnabled = false;
            menuSystemConfiguration.IsEnabled = false;
            menuInputConfiguration.IsEnabled = false;
            menuModbusConfiguration.IsEnabled = false;
            menuAnalogueOutputs.IsEnabled = false;
            menuOtherOutputs.IsEnabled = false;
            menuFlowmeterAlarms.IsEnabled = false;

            menuCalculationCheck.IsEnabled = false;
            menuTransitTimes.IsEnabled = false;
            menuUltrasoundSetup.IsEnabled = false;
            menuTransducerSetup.IsEnabled = false;
            menuEnhancedDensityMode.IsEnabled = false;
            menuZeroPointCalibration.IsEnabled = false;
            menuRegisterEditor.IsEnabled = false;
            menuFirmwareUpdate.IsEnabled = false;
            menuAveragingCalibration.IsEnabled = false;
            menuInputCurrentLoopCalibration.IsEnabled = false;
            menuOutputCurrentLoopCalibration.IsEnabled = false;
            menuMechanicalSetup.IsEnabled = false;
            menuDualPathConfiguration.IsEnabled = false;
            menuFlarePhaseConfiguration.IsEnabled = false;

            menuDemoMode.IsEnabled = false;
            menuSaveSystemState.IsEnabled = false;
            menuAbout.IsEnabled = true;

            if (_MainWindow.arc.LoggedOnUserDetails != null)
            {
                menuLogOff.Header = Properties.Resources.LogOff;
                menuLogOff.IsEnabled = false;
            }
            else
            {
                menuLogOff.Header = Properties.Resources.LogIn;
                menuLogOff.IsEnabled = true;
            }
        }

        /// <summary>
        /// Hides the title and every screen; each navigation path calls this first and then makes
        /// exactly one screen visible, which keeps at most one screen visible at a time.
        /// </summary>
        public void HideScreens()
        {
            ScreenTitle.Visibility = Visibility.Hidden;
            HealthCheckUserControl.Visibility = Visibility.Hidden;
            CalibrationBoxZeroCalibrationUserControl.Visibility = Visibility.Hidden;
            DashboardUserControl.Visibility = Visibility.Hidden;
            TenDayTotalizersUserControl.Visibility = Visibility.Hidden;
            GraphWindowUserControlNew.Visibility = Visibility.Hidden;
            ConfigurationSummaryControl.Visibility = Visibility.Hidden;
            SystemConfigUserControl.Visibility = Visibility.Hidden;
            MechanicalSetupUserControl.Visibility = Visibility.Hidden;
            InputConfigUserControl.Visibility = Visibility.Hidden;
            ModbusConfigUserControl.Visibility = Visibility.Hidden;
            AnalogueOutputUserControl.Visibility = Visibility.Hidden;
            OtherOutputsUserControl.Visibility = Visibility.Hidden;
            AlarmsUserControl.Visibility = Visibility.Hidden;
            DataLoggingUserControl.Visibility = Visibility.Hidden;

            CalculationCheckUserControl.Visibility = Visibility.Hidden;
            TransitTimeMeasurementUserControl.Visibility = Visibility.Hidden;
            UltrasoundSetupUserControl.Visibility = Visibility.Hidden;
            TransducerSetupUserControl.Visibility = Visibility.Hidden;
            EnhancedDensityModeUserControl.Visibility = Visibility.Hidden;
            AveragingMultirangeCalibrationUserControl.Visibility = Visibility.Hidden;
            InputCurrentLoopCalibrationUserControl.Visibility = Visibility.Hidden;
            OutputCurrentLoopCalibrationUserControl.Visibility = Visibility.Hidden;
            ZeroCalibrationUserControl.Visibility = Visibility.Hidden;
            RegisterEditorUserControl.Visibility = Visibility.Hidden;
            FirmwareUpdateUserControl.Visibility = Visibility.Hidden;
            DualSetupUserControl.Visibility = Visibility.Hidden;
            FlarePhaseUserControl.Visibility = Visibility.Hidden;
            UartMonitorUserControl.Visibility = Visibility.Hidden;

            SupportUserControl.Visibility = Visibility.Hidden;
            AboutUserControl.Visibility = Visibility.Hidden;
            LoginUserControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Setting a title also makes it visible again, since HideScreens hides it.
        /// </summary>
        public void SetScreenTitle(string title)
        {
            ScreenTitle.Content = title;
            ScreenTitle.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Post-login entry point: the screens are reset and the menu is re-locked before the
        /// optional full refresh, and SetMenuVisibility runs last. It expects
        /// arc.LoggedOnUserDetails to be set, because SetMenuVisibility reads its AccessLevel
        /// without a null check.
        /// </summary>
        public void ChangeToDashboardScreen(bool doRefresh = true)
        {
            HideScreens();
            DisableTheMenu();
            ClearAllTab();
            // The full reload is skipped when the system runs without a COM port or the caller
            // passes doRefresh false.
            if (!_MainWindow.arc.UseTheSystemWithoutComPort && doRefresh)
            {
                RefreshData(true);
            }
            SetScreenTitle(Properties.Resources.MainWindowDashboard);
            AboutUserControl.SetupScreen();

            // The comms toggle mirrors the current port state.
            tgbtnStopComms.IsChecked = arc.IsComPortOpen;
            SetMenuVisibility();
        }


        /// <summary>
        /// Tiered unlock: a level of 0, Operator, Service or Internal gets the base items;
        /// Operator, Service and Internal also get the configuration items; Service and Internal
        /// also get the service, demo and flare items. Any other level leaves the menu as
        /// DisableTheMenu set it, with the service header and flare item collapsed. For example, an
        /// Operator gets the first two tiers, but the service header stays collapsed.
        /// </summary>
        private void SetMenuVisibility()
        {
            menuHeaderServiceAndTroubleshooting.Visibility = Visibility.Collapsed;
            menuFlarePhaseConfiguration.Visibility = Visibility.Collapsed;

            if (_MainWindow.arc.LoggedOnUserDetails.AccessLevel == 0 ||
                _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Operator ||
                _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Service ||
                _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
            {
                menuHeaderMeterInformation.IsEnabled = true;
                menuHeaderMeterConfiguration.IsEnabled = true;
                menuHeaderServiceAndTroubleshooting.IsEnabled = true;
                menuHeaderCalibrations.IsEnabled = true;
                menuDashboard.IsEnabled = true;
                menu10DayTotalizers.IsEnabled = true;
                menuDataLogging.IsEnabled = true;
                menuSystemConfiguration.IsEnabled = true;
                menuLogOff.IsEnabled = true;
                menuAbout.IsEnabled = true;
                bRefreshCurrentView.Visibility = Visibility.Visible;
                if (_MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Operator ||
                    _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Service ||
                    _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
                {
                    menuGraphsAndLiveData.IsEnabled = true;
                    menuConfigurationSummary.IsEnabled = true;
                    menuInputConfiguration.IsEnabled = true;
                    menuModbusConfiguration.IsEnabled = true;
                    menuAnalogueOutputs.IsEnabled = true;
                    menuOtherOutputs.IsEnabled = true;
                    menuFlowmeterAlarms.IsEnabled = true;
                    menuSaveSystemState.IsEnabled = true;
                    menuSaveSystemState.Visibility = Visibility.Visible;
                    if (_MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Service ||
                        _MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
                    {
                        menuHeaderServiceAndTroubleshooting.Visibility = Visibility.Visible;
                        menuCalculationCheck.IsEnabled = true;
                        menuTransitTimes.IsEnabled = true;
                        menuUltrasoundSetup.IsEnabled = true;
                        menuTransducerSetup.IsEnabled = true;
                        menuEnhancedDensityMode.IsEnabled = true;
                        menuZeroPointCalibration.IsEnabled = true;
                        menuFirmwareUpdate.IsEnabled = true;
                        menuInputCurrentLoopCalibration.IsEnabled = true;
                        menuOutputCurrentLoopCalibration.IsEnabled = true;
                        // The current-loop calibration items are enabled but collapsed, so they
                        // remain hidden from every access level.
                        menuInputCurrentLoopCalibration.Visibility = Visibility.Collapsed;
                        menuOutputCurrentLoopCalibration.Visibility = Visibility.Collapsed;

                        menuRegisterEditor.IsEnabled = true;
                        menuMechanicalSetup.IsEnabled = true;
                        // Dual path is enabled for an FGM260 meter, or for any meter when the
                        // system runs without a COM port.
                        menuDualPathConfiguration.IsEnabled = _MainWindow.arc.MeterType == DeviceModel.FGM260;
                        if (_MainWindow.arc.MeterType != DeviceModel.FGM260 && _MainWindow.arc.UseTheSystemWithoutComPort)
                        {
                            menuDualPathConfiguration.IsEnabled = true;
                        }

                        tgbtnStopComms.Visibility = Visibility.Visible;

                        menuDemoMode.IsEnabled = true;
                        menuDemoMode.Visibility = Visibility.Visible;

                        menuFlarePhaseConfiguration.Visibility = Visibility.Visible;
                        menuFlarePhaseConfiguration.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the first visible screen in this order and returns; screens not listed here,
        /// such as Login, About or Graphs, leave nothing cleared. HideScreens keeps only one screen
        /// visible, so the order rarely matters.
        /// </summary>
        private void ClearCurrentView()
        {
            if (DashboardUserControl.Visibility == Visibility.Visible)
            {
                DashboardUserControl.ClearView();
                return;
            }

            if (TenDayTotalizersUserControl.Visibility == Visibility.Visible)
            {
                TenDayTotalizersUserControl.ClearView();
                return;
            }

            if (SystemConfigUserControl.Visibility == Visibility.Visible)
            {
                SystemConfigUserControl.ClearView();
                return;
            }

            if (InputConfigUserControl.Visibility == Visibility.Visible)
            {
                InputConfigUserControl.ClearView();
                return;
            }

            if (ModbusConfigUserControl.Visibility == Visibility.Visible)
            {
                ModbusConfigUserControl.ClearView();
                return;
            }

            if (AnalogueOutputUserControl.Visibility == Visibility.Visible)
            {
                AnalogueOutputUserControl.ClearView();
                return;
            }

            if (OtherOutputsUserControl.Visibility == Visibility.Visible)
            {
                OtherOutputsUserControl.ClearView();
                return;
            }

            if (AlarmsUserControl.Visibility == Visibility.Visible)
            {
                AlarmsUserControl.ClearView();
                return;
            }

            if (CalculationCheckUserControl.Visibility == Visibility.Visible)
            {
                CalculationCheckUserControl.ClearView();
                return;
            }

            if (TransitTimeMeasurementUserControl.Visibility == Visibility.Visible)
            {
                TransitTimeMeasurementUserControl.ClearView();
                return;
            }

            if (UltrasoundSetupUserControl.Visibility == Visibility.Visible)
            {
                UltrasoundSetupUserControl.ClearView();
                return;
            }

            if (TransducerSetupUserControl.Visibility == Visibility.Visible)
            {
                TransducerSetupUserControl.ClearView();
                return;
            }

            if (ZeroCalibrationUserControl.Visibility == Visibility.Visible)
            {
                ZeroCalibrationUserControl.ClearView();
                return;
            }

            if (FirmwareUpdateUserControl.Visibility == Visibility.Visible)
            {
                FirmwareUpdateUserControl.ClearView();
                return;
            }

            if (MechanicalSetupUserControl.Visibility == Visibility.Visible)
            {
                MechanicalSetupUserControl.ClearView();
                return;
            }

            if (DualSetupUserControl.Visibility == Visibility.Visible)
            {
                DualSetupUserControl.ClearView();
                return;
            }

            if (UartMonitorUserControl.Visibility == Visibility.Visible)
            {
                UartMonitorUserControl.ClearView();
                return;
            }
        }

        /// <summary>
        /// Manual refresh is ignored in demo mode, where there is no meter to read.
        /// </summary>
        private void bRefreshCurrentView_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.arc.IsDemoMode)
                return;

            RefreshCurrentView();
        }

        /// <summary>
        /// Navigates by the clicked item's XAML Name; names not listed are ignored. Live-data
        /// fetching is switched off before the switch, so only the Dashboard case, and the
        /// save-state case once it finishes, turn it back on.
        /// </summary>
        private void radMenu_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            RadMenuItem radmenuitem = sender as RadMenuItem;
            if (radmenuitem != null)
            {
                _MainWindow.arc.FetchLiveData = false;

                switch (radmenuitem.Name)
                {
                    case "menuDashboard":
                    {
                        HideScreens();

                        _MainWindow.arc.FetchLiveData = true;

                        SetScreenTitle(Properties.Resources.MainWindowDashboard);
                        DashboardUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menu10DayTotalizers":
                    {
                        HideScreens();

                        try
                        {
                            // The totalizers screen shrinks the window to at most the primary
                            // screen's height and width before it shows.
                            if (Height > SystemParameters.PrimaryScreenHeight) Height = SystemParameters.PrimaryScreenHeight;

                            if (Width > SystemParameters.PrimaryScreenWidth) Width = SystemParameters.PrimaryScreenWidth;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(Properties.Resources.Error + ": " + ex.Message + " - " + ex.StackTrace, Properties.Resources.Error);
                        }

                        SetScreenTitle(Properties.Resources.MainWindow10DayTotalizers);
                        TenDayTotalizersUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuGraphsAndLiveData":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowGraphsandLiveData);
                        GraphWindowUserControlNew.Visibility = Visibility.Visible;
                        // Graphs and configuration summary maximise the window when opened.
                        _MainWindow.WindowState = WindowState.Maximized;
                        break;
                    }

                    case "menuConfigurationSummary":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowConfigurationSummary);
                        ConfigurationSummaryControl.Visibility = Visibility.Visible;
                        _MainWindow.WindowState = WindowState.Maximized;
                        break;
                    }

                    case "menuDataLogging":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowDataLogging);
                        DataLoggingUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuSystemConfiguration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowSystemConfiguration);
                        SystemConfigUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuInputConfiguration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowInputConfiguration);
                        InputConfigUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuModbusConfiguration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowModbusConfiguration);
                        ModbusConfigUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuAnalogueOutputs":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowAnalogueOutputs);
                        AnalogueOutputUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuOtherOutputs":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowOtherOutputs);
                        OtherOutputsUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuFlowmeterAlarms":
                    {
                        HideScreens();
                        // The alarm registers have been read as soon as we went online
                        // So there is no need to update them again (as the Alarm screen doesn't actually have a refresh button)
                        SetScreenTitle(Properties.Resources.MainWindowFlowmeterAlarms);
                        AlarmsUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuCalculationCheck":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowCalculationCheck);
                        CalculationCheckUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuTransitTimes":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowTransitTimes);
                        TransitTimeMeasurementUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuUltrasoundSetup":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowUltrasoundSetup);
                        UltrasoundSetupUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuTransducerSetup":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowTransducerSetup);
                        TransducerSetupUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuEnhancedDensityMode":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowEnhancedDensityMode);
                        EnhancedDensityModeUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuZeroPointCalibration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowZeroPointCalibration);
                        ZeroCalibrationUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuRegisterEditor":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowRegisterEditor);
                        RegisterEditorUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuFirmwareUpdate":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowFirmwareUpdate);
                        FirmwareUpdateUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuAveragingCalibration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowAveragingCalibration);
                        AveragingMultirangeCalibrationUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuInputCurrentLoopCalibration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowInputCurrentLoopCalibration);
                        InputCurrentLoopCalibrationUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuOutputCurrentLoopCalibration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowOutputCurrentLoopCalibration);
                        OutputCurrentLoopCalibrationUserControl.Visibility = Visibility.Visible;

                        break;
                    }

                    case "menuMechanicalSetup":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowMechanicalSetup);
                        MechanicalSetupUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuDualPathConfiguration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowDualPathConfiguration);
                        DualSetupUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuFlarePhaseConfiguration":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowFlarePhaseConfiguration);
                        FlarePhaseUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuUartMonitor":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowUartMonitor);
                        UartMonitorUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuSupport":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowSupport);
                        SupportUserControl.Visibility = Visibility.Visible;
                        break;
                    }

                    case "menuLogOff":
                        {
                            HideScreens();
                            // The same menu item logs a user off or, when nobody is logged on,
                            // re-checks the licence and shows the login screen.
                            if (_MainWindow.arc.LoggedOnUserDetails != null)
                            {
                                LogOff();
                            }
                            else
                            {
                                SetScreenTitle(Properties.Resources.LogIn);
                                _licenseHelper.CheckForArchivedLicence();
                                _licenseHelper.CheckLicenceFile(Thread.CurrentThread.CurrentCulture);

                                LoginUserControl.SetupScreen();
                                SetScreenTitle(Properties.Resources.LogIn);
                                LoginUserControl.Visibility = Visibility.Visible;
                            }
                            break;
                        }

                    case "menuEngineeringLogin":
                        {
                            // Drops the current licence and user, then has the helper archive the
                            // licence before showing the login screen.
                            HideScreens();
                            arc.License = null;
                            arc.LoggedOnUserDetails = null;
                            _licenseHelper.ArchiveLicence();
                            LoginUserControl.SetupScreen();
                            SetScreenTitle(Properties.Resources.LogIn);
                            LoginUserControl.Visibility = Visibility.Visible;
                            break;
                        }

                       case "menuDemoMode":
                        {
                            HideScreens();
                            
                            // The dialog result is null when the dialog closes without a choice
                            // and false when it is declined; demo state loads only when it is
                            // true. The dashboard is shown whatever the outcome.
                            ChoosePermissionsLevel Cpl = new ChoosePermissionsLevel();
                            Cpl.ShowDialog();
                            if (Cpl.DialogResult.HasValue)
                            {
                                if (Cpl.DialogResult.Value) //Choose demo user permissions level
                                {
                                    arc.FetchLiveData = false;
                                    // The port is closed and the saved demo snapshot
                                    // Demo_System_State.ufm from the assembly folder replaces arc,
                                    // marked offline and in demo mode, and the window is rebound
                                    // to it.
                                    CommsManager.Instance.ClosePort(true);
                                    arc = arc.Deserialize(FileHelper.AssemblyDirectory + "\\Demo_System_State.ufm");
                                    arc.IsComPortOpen = false;
                                    arc.IsDemoMode = true;
                                    DataContext = null;
                                    DataContext = arc;
                                    CommsManager.Instance.ClosePort(true);
                                    tgbtnStopComms.IsEnabled = false;
                                    menuDemoMode.IsEnabled = false;
                                    menuDemoMode.Visibility = Visibility.Collapsed;
                                    menuSaveSystemState.IsEnabled = false;
                                    menuSaveSystemState.Visibility = Visibility.Collapsed;

                                    Title = Properties.Resources.Title + " - " + Properties.Resources.MainWindowMessage5;

                                    // A made-up user with Id 0 carries the permission level picked
                                    // in the dialog, so SetMenuVisibility can apply that tier.
                                    UserDetails _Ud = new UserDetails();
                                    _Ud.Id = 0;
                                    _Ud.Username = @"Demo User";
                                    _Ud.Password = @"n/a";
                                    _Ud.AccessLevel = Cpl.SelectedAccessLevel;
                                    arc.LoggedOnUserDetails = _Ud;
                                    DashboardUserControl.SetupScreen();
                                    SystemConfigUserControl.SetupScreen();
                                    AlarmsUserControl.SetupScreen();
                                    DisableTheMenu();
                                    SetMenuVisibility();
                                    // These repeat the hiding from above because SetMenuVisibility
                                    // re-enables the demo and save-state items for the Service and
                                    // Internal levels; they must stay after that call.
                                    menuDemoMode.IsEnabled = false;
                                    menuDemoMode.Visibility = Visibility.Collapsed;
                                    menuSaveSystemState.IsEnabled = false;
                                    menuSaveSystemState.Visibility = Visibility.Collapsed;
                                    // Dashboard polling starts against the demo data.
                                    _MainWindow.DashboardUserControl._dashboardRefreshTimer.Start();
                                }
                            }
                            Cpl.Close();

                            SetScreenTitle(Properties.Resources.MainWindowDashboard);
                            DashboardUserControl.Visibility = Visibility.Visible;

                            break;
                        }

                        case "menuSaveSystemState":
                        {
                            HideScreens();

                            // Snapshot name follows System_State_yyyy-MM-dd_HH-mm.ufm in the _Logs
                            // folder, to the minute, so two saves in the same minute produce the
                            // same path.
                            var path = string.Format("{0}\\_Logs\\System_State_{1:yyyy-MM-dd_HH-mm}.ufm", FileHelper.AssemblyDirectory, DateTime.Now);

                            // Live fetching is paused while the state is serialised and turned
                            // back on afterwards.
                            arc.FetchLiveData = false;
                            arc?.Serialize(path, arc);
                            arc.FetchLiveData = true;

                            MessageBox.Show(Properties.Resources.MainWindowMessage6 + ": " + path);
                            SetScreenTitle(Properties.Resources.MainWindowDashboard);
                            DashboardUserControl.Visibility = Visibility.Visible;
                            break;
                        }

                    case "menuAbout":
                    {
                        HideScreens();
                        SetScreenTitle(Properties.Resources.MainWindowAboutLorvanexUFMManager);
                        AboutUserControl.Visibility = Visibility.Visible;
                        AboutUserControl.SetupScreen();
                        break;
                    }

                    case "menuHealthCheck":
                    {
                        try
                        {
                            // The mode is read first, so a null License raises an exception out of
                            // this handler before any screen changes.
                            var hcode = arc.License.HealthCheckMode;
                        }
                        catch (Exception Ex)
                        {
                            throw;
                        }

                        // A mode other than Yes or No does nothing.
                        if (arc.License.HealthCheckMode == License.HealthCheckModes.Yes)
                        {

                            HideScreens();
                            SetScreenTitle(Properties.Resources.MainWindowHealthCheck);
                            // Health check stops live fetching and sets its own screen up after
                            // making it visible.
                            arc.FetchLiveData = false;
                            HealthCheckUserControl.Visibility = Visibility.Visible;
                            HealthCheckUserControl.SetupScreen();
                        }
                        else if (arc.License.HealthCheckMode == License.HealthCheckModes.No)
                        {
                            MessageBox.Show("Current license does not include this feature.");
                        }

                        break;
                    }

                    case "menuZeroCalBox":
                    {
                        try
                        {
                            // Same probe as the health-check case: a null License surfaces here
                            // before the screen is touched.
                            var hcode = arc.License.CalboxMode;
                        }
                        catch (Exception Ex)
                        {
                            throw;
                        }

                        // As with Health Check, a mode other than Yes or No does nothing.
                        if (arc.License.CalboxMode == License.CalboxModes.Yes)
                        {

                            HideScreens();
                            SetScreenTitle(Properties.Resources.MainWindowZeroCalBox);
                            arc.FetchLiveData = false;
                            CalibrationBoxZeroCalibrationUserControl.Visibility = Visibility.Visible;
                            CalibrationBoxZeroCalibrationUserControl.SetupScreen();

                        }
                        else if (arc.License.CalboxMode == License.CalboxModes.No)
                        {
                            MessageBox.Show("Current license does not include this feature.");
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets to a logged-out state: the title and comms toggle are restored, a fresh Arc is
        /// created and rebound, the port is closed and the menu is relocked. If the new Arc has no
        /// user details, DisableTheMenu turns the log item back into an enabled Log in. Called on
        /// the UI thread, including from the timer and watcher handlers through the Dispatcher.
        /// </summary>
        private void LogOff()
        {
            Title = Properties.Resources.Title ?? "";
            tgbtnStopComms.IsEnabled = true;
            arc = new Arc();
            DataContext = null;
            DataContext = arc;
            // The new Arc gets the HART variable list the start gave the first one.
            OtherOutputsUserControl.SetupScreen();
            CommsManager.Instance.ClosePort(true);
            DisableTheMenu();
            HideScreens();
            _licenseHelper.CheckForArchivedLicence();
            SetScreenTitle(Properties.Resources.LogIn);
            LoginUserControl.SetupScreen();
            LoginUserControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     A user has changed a value on this screen. If we are online, change the value on the meter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="registerName"></param>
        public void UserKeyDownTimeInput(object sender, string registerName)
        {
            // Time entry is converted to decimal hours before writing: "06:30" parses to 6.5 and
            // is sent as "6.5" in invariant culture, while a bare "6" parses as six days, giving
            // "144".
            arc.DiodeColor = "default";
            string input = ((TextBox)sender).Text;
            // The reset-time field is blanked before parsing. The catch also covers the call into
            // RecordKeyDown, so any exception from it shows the invalid-time message.
            arc.tb24hTotalizerResetTime = "";
            try
            {
                string resetTotalizerToTimeFn = Convert.ToString(TimeSpan.Parse(input).TotalHours, CultureInfo.InvariantCulture);
                RecordKeyDown(resetTotalizerToTimeFn, registerName);
            }
            catch (Exception Ex)
            {
                // Not a valid time
                MessageBox.Show(Properties.Resources.MainWindowMessage2);
            }
        }

        /// <summary>
        ///     A user has changed a value on this screen. If we are online, change the value on the meter.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="registerName"></param>
        public void UserKeyDown(object sender, string registerName)
        {
            arc.DiodeColor = "default";
            // The TextBox overload blanks the box during the write and then shows the value read
            // back.
            RecordKeyDown((TextBox)sender, registerName);
        }

        /// <summary>
        ///     A user has changed a value on this screen. If we are online, change the value on the meter.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="registerName"></param>
        public void UserKeyDown(string input, string registerName)
        {
            arc.DiodeColor = "default";
            RecordKeyDown(input, registerName);
        }

        /// <summary>
        ///     Record that the user has changed a value on the screen.
        ///     Try to write this value to the meter. This is asynchronous and it is possible for the method to exit before a write is
        ///     complete.
        ///     This is a compromise in responsiveness for the user - radio buttons change responsively but the user is not notified on failure to change register immediately.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="registerName"></param>
        private void RecordKeyDown(string input, string registerName)
        {
            // register has been changed so update the setting on the meter.
            if (_MainWindow.arc.IsDemoMode) return;
            string regValue = CommsManager.Instance.GetModbuxCmdPfx(registerName, 16, 1, input);

            using (BackgroundWorker getFirmwareDescriptionWorker = new BackgroundWorker())
            {
                getFirmwareDescriptionWorker.DoWork += (ss, ee) =>
                {
                    byte[] response;
                    CommsManager.Instance.WriteRead(regValue, 8, out response);

                    // read back the value.
                    string result = CommsManager.Instance.Verify(registerName, 3, 1, input);
                    // This Verify overload returns a string, and the literal "error" marks a
                    // failed read-back.
                    if (result == "error")
                    {
                        MessageBox.Show(Properties.Resources.CommsError);
                    }
                };
                getFirmwareDescriptionWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Text is captured here, on the UI thread, before the worker blanks the box, so the value
        /// sent is what the user typed.
        /// </summary>
        private void RecordKeyDown(TextBox sender, string registerName)
        {
            // register has been changed so update the setting on the meter.
            if (_MainWindow.arc.IsDemoMode) return;
            string input = sender.Text;
            string regValue = CommsManager.Instance.GetModbuxCmdPfx(registerName, 16, 1, input);

            using (BackgroundWorker getFirmwareDescriptionWorker = new BackgroundWorker())
            {
                getFirmwareDescriptionWorker.DoWork += (ss, ee) =>
                {
                    // The box is blanked through the Dispatcher because DoWork runs off the UI
                    // thread.
                    _MainWindow.Dispatcher.BeginInvoke(new Action(() => { sender.Text = string.Empty; }));
                    byte[] response;
                    CommsManager.Instance.WriteRead(regValue, 8, out response);

                    // read back the value.
                    Thread.Sleep(500);
                    string result = CommsManager.Instance.Verify(registerName, 3, 1, input);
                    // The read-back text, including "error", is written back into the same box, so
                    // it shows what the meter now holds.
                    _MainWindow.Dispatcher.BeginInvoke(new Action(() => { sender.Text = result; }));
                    if (result == "error")
                    {
                        MessageBox.Show(Properties.Resources.CommsError);
                    }
                };
                getFirmwareDescriptionWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        ///     Record that the user has changed a value on the screen. Try to write this value to the meter.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="registerName"></param>
        /// <param name="setOutput"></param>
        public void UserDropDownClosed(float input, string registerName, Action<float> setOutput)
        {
            // register has been changed so update the setting on the meter.
            if (_MainWindow.arc.IsDemoMode) return;
            string regValue = CommsManager.Instance.GetModbuxCmdPfx(registerName, 16, 1, input);

            using (BackgroundWorker getFirmwareDescriptionWorker = new BackgroundWorker())
            {
                getFirmwareDescriptionWorker.DoWork += (ss, ee) =>
                {
                    setOutput.Invoke(float.MinValue);
                    byte[] response;
                    CommsManager.Instance.WriteRead(regValue, 8, out response);

                    // read back the value.
                    Thread.Sleep(1000);
                    float result = CommsManager.Instance.Verify(registerName, 3, 1, input);
                    if (Math.Abs(result - input) > Epsilon)
                    {
                        setOutput.Invoke(float.MinValue);
                        MessageBox.Show(Properties.Resources.CommsError);
                    }
                    else
                    {
                        setOutput.Invoke(result);
                    }
                };
                getFirmwareDescriptionWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Synchronous version of UserDropDownClosed: it blocks the caller for the write, a
        /// one-second pause and the read-back, reports the outcome through isSuccess instead of a
        /// message box, and in demo mode returns with isSuccess false without calling setOutput.
        /// </summary>
        public void UartDropDownClosed(float input, string registerName, Action<float> setOutput, out bool isSuccess)
        {
            isSuccess = false;

            // register has been changed so update the setting on the meter.
            if (_MainWindow.arc.IsDemoMode) return;
            string regValue = CommsManager.Instance.GetModbuxCmdPfx(registerName, 16, 1, input);

            setOutput.Invoke(float.MinValue);
            byte[] response;
            CommsManager.Instance.WriteRead(regValue, 8, out response);

            // read back the value.
            Thread.Sleep(1000);
            float result = CommsManager.Instance.Verify(registerName, 3, 1, input);
            if (Math.Abs(result - input) > Epsilon)
            {
                setOutput.Invoke(float.MinValue);
                isSuccess = false;
            }
            else
            {
                setOutput.Invoke(result);
                isSuccess = true;
            }
        }

        /// <summary>
        /// null is sent to setOutput as the pending state before the write. The bool is converted
        /// to 1 or 0, with a null input also giving 0, and the read-back is compared exactly. On a
        /// mismatch, Convert.ToBoolean(null) yields false, so failure reports false; on a match,
        /// any non-zero read-back reports true.
        /// </summary>
        public void ToggleButtonClick(bool? input, string registerName, Action<bool?> setOutput)
        {
            // register has been changed so update the setting on the meter.
            if (_MainWindow.arc.IsDemoMode) return;
            setOutput.Invoke(null);
            float inputAsFloat = Convert.ToSingle(input, CultureInfo.InvariantCulture);
            string regValue = CommsManager.Instance.GetModbuxCmdPfx(registerName, 16, 1, inputAsFloat);

            using (BackgroundWorker getFirmwareDescriptionWorker = new BackgroundWorker())
            {
                getFirmwareDescriptionWorker.DoWork += (ss, ee) =>
                {
                    byte[] response;
                    CommsManager.Instance.WriteRead(regValue, 8, out response);

                    // read back the value.
                    Thread.Sleep(1000);
                    {
                        float output = CommsManager.Instance.Verify(registerName, 3, 1, inputAsFloat);
                        if (inputAsFloat != output)
                        {
                            setOutput.Invoke(Convert.ToBoolean(null));
                            MessageBox.Show(Properties.Resources.CommsError);
                        }
                        else
                        {
                            setOutput.Invoke(Convert.ToBoolean(output));
                        }
                    }
                };
                getFirmwareDescriptionWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Unpacks an alarm bit field into the Arc flags for channel one or two. BitConverter gives
        /// the int's bytes in machine order, and BitArray numbers bits from the lowest bit of the
        /// first byte, so on a little-endian machine bit n is (value &gt;&gt; n) &amp; 1. For
        /// example, 5 sets the first and third flags, and 256 sets only the ninth; bits above 8 are
        /// ignored.
        /// </summary>
        public void SetAlarmValues(int value, bool channelTwo)
        {
            BitArray barr = new BitArray(BitConverter.GetBytes(value));
            if (channelTwo)
            {
                _MainWindow.arc.MeasurementAlarm2 = barr[0];
                _MainWindow.arc.VelocityAlarm2 = barr[1];
                _MainWindow.arc.VOSAlarm2 = barr[2];
                _MainWindow.arc.DensAlarm2 = barr[3];
                _MainWindow.arc.PAlarm2 = barr[4];
                _MainWindow.arc.TAlarm2 = barr[5];
                _MainWindow.arc.GasCompAlarm2 = barr[6];
                _MainWindow.arc.QoSWarning2 = barr[7];
                _MainWindow.arc.QoSAlarm2 = barr[8];
            }
            else
            {
                _MainWindow.arc.MeasurementAlarm = barr[0];
                _MainWindow.arc.VelocityAlarm = barr[1];
                _MainWindow.arc.VOSAlarm = barr[2];
                _MainWindow.arc.DensAlarm = barr[3];
                _MainWindow.arc.PAlarm = barr[4];
                _MainWindow.arc.TAlarm = barr[5];
                _MainWindow.arc.GasCompAlarm = barr[6];
                _MainWindow.arc.QoSWarning = barr[7];
                _MainWindow.arc.QoSAlarm = barr[8];
            }
        }

        /// <summary>
        /// Unlike ClearCurrentView, this blanks every listed screen regardless of visibility; it is
        /// used before full reloads and when returning to the dashboard.
        /// </summary>
        private void ClearAllTab()
        {
            TenDayTotalizersUserControl.ClearView();
            AlarmsUserControl.ClearView();
            AnalogueOutputUserControl.ClearView();
            CalculationCheckUserControl.ClearView();
            DashboardUserControl.ClearView();
            FirmwareUpdateUserControl.ClearView();
            InputConfigUserControl.ClearView();
            MechanicalSetupUserControl.ClearView();
            ModbusConfigUserControl.ClearView();
            OtherOutputsUserControl.ClearView();
            UltrasoundSetupUserControl.ClearView();
            SystemConfigUserControl.ClearView();
            TransducerSetupUserControl.ClearView();
            TransitTimeMeasurementUserControl.ClearView();
            ZeroCalibrationUserControl.ClearView();
            DualSetupUserControl.ClearView();
            UartMonitorUserControl.ClearView();
        }

        /// <summary>
        /// The selected item is expected to be a KeyValuePair&lt;int, string&gt;; any other type
        /// becomes a default pair with a null Value and matches no case. Each label maps to the
        /// culture name stored on disk.
        /// </summary>
        private void cbLanguageChoice_DropDownClosed(object sender, EventArgs e)
        {
            if (cbLanguageChoice.SelectedItem == null) return;
            var langVal = (cbLanguageChoice.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Value;

            switch (langVal)
            {
                case "English":
                    SetLanguage("en");
                    break;
                case "Español":
                    SetLanguage("es");
                    break;
                case "Pусский":
                    SetLanguage("ru-RU");
                    break;
                case "Français":
                    SetLanguage("fr-FR");
                    break;
            }
        }

        /// <summary>
        /// No restart happens when the choice already matches the UI culture by full name or by
        /// two-letter code, so "en" under an "en-GB" UI culture returns early. Otherwise the choice
        /// is saved to currentCulture.info and the app relaunches itself from its own executable,
        /// then shuts down.
        /// </summary>
        private void SetLanguage(string language)
        {
            if (language.Equals(Thread.CurrentThread.CurrentUICulture.Name) ||
                language.Equals(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName))
                return;
            MessageBox.Show(Properties.Resources.MainWindowMessage4);
            File.WriteAllText(FileHelper.AssemblyDirectory + "\\currentCulture.info", language, Encoding.UTF8);
            Process.Start(Environment.ProcessPath);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Applies the saved culture to the current thread and, as the default, to new threads.
        /// Only the four known names are accepted, ignoring case; any other content, even "en"
        /// followed by a newline, deletes the file, so startup falls back to the system culture.
        /// </summary>
        private void CheckForPreferredLanguage()
        {
            string currentCultureFile = FileHelper.AssemblyDirectory + "\\currentCulture.info";
            if (!File.Exists(currentCultureFile)) return;
            string content = File.ReadAllText(currentCultureFile, Encoding.UTF8);


            if (content.Equals("en", StringComparison.InvariantCultureIgnoreCase) ||
                content.Equals("es", StringComparison.InvariantCultureIgnoreCase) ||
                content.Equals("ru-RU", StringComparison.InvariantCultureIgnoreCase) ||
                content.Equals("fr-FR", StringComparison.InvariantCultureIgnoreCase))
            {
                CultureInfo customCulture = new CultureInfo(content);
                CultureInfo.DefaultThreadCurrentCulture = customCulture;
                CultureInfo.DefaultThreadCurrentUICulture = customCulture;
                Thread.CurrentThread.CurrentUICulture = customCulture;
                Thread.CurrentThread.CurrentCulture = customCulture;
            }
            else
            {
                File.Delete(currentCultureFile);
            }
        }

        /// <summary>
        /// The match here is case-sensitive, so a file holding "EN" is applied as a culture by
        /// CheckForPreferredLanguage but leaves the combo box unselected. The indices assume the
        /// combo box lists the languages in this order.
        /// </summary>
        private void SelectPreferredLanguage()
        {
            string currentCultureFile = FileHelper.AssemblyDirectory + "\\currentCulture.info";
            if (!File.Exists(currentCultureFile)) return;
            var content = File.ReadAllText(currentCultureFile, Encoding.UTF8);
            switch (content)
            {
                case "en":
                    cbLanguageChoice.SelectedIndex = 0;
                    return;
                case "es":
                    cbLanguageChoice.SelectedIndex = 1;
                    return;
                case "ru-RU":
                    cbLanguageChoice.SelectedIndex = 2;
                    return;
                case "fr-FR":
                    cbLanguageChoice.SelectedIndex = 3;
                    return;
            }
        }

        /// <summary>
        /// Closing the main window ends the whole application, even when other windows are still
        /// open.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Branches on arc.IsComPortOpen as it stands when the click is handled: if true, the port
        /// is opened, all registers are refreshed and live fetching resumes; otherwise fetching
        /// stops before the port is closed.
        /// </summary>
        private void StopComms_OnClick(object sender, RoutedEventArgs e)
        {
            if (arc.IsComPortOpen)
            {
                CommsManager.Instance.OpenPort(true);
                RefreshData();
                arc.FetchLiveData = true;
            }
            else
            {
                arc.FetchLiveData = false;
                CommsManager.Instance.ClosePort(true);
            }
        }
    }
}
