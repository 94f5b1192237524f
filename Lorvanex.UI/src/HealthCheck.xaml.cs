using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for HealthCheck.xaml
    /// </summary>
    // *****************************************************************************
    // Health check of the connected meter, offered by licences with the health check mode: the
    // communication quality, the configuration, signal and system value downloads of the Zero
    // Cal Box step (DownloadFgmData), each passed or failed, with the files and a log written to
    // a folder of its own under _Logs.
    // *****************************************************************************
    public partial class HealthCheck : UserControl
    {
        string outputFolder;

        Logger logger;

        BackgroundWorker bgw = new BackgroundWorker();

        bool wasPortOpen;

        public HealthCheck()
        {
            InitializeComponent();
            lCommunication.Content = "Communication quality";
            lConfiguration.Content = "Configuration";
            lSignals.Content = "Signals";
            lSystemValues.Content = "System values";
            bStart.Content = "Start";

            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
        }

        /// <summary>
        /// Called each time the page is opened, from the menu or from the login form. The results
        /// of an earlier check are cleared. A check still running keeps its Start button disabled.
        /// </summary>
        public void SetupScreen()
        {
            if (bgw.IsBusy)
                return;

            tbCommunication.IsChecked = null;
            tbConf.IsChecked = null;
            tbSignals.IsChecked = null;
            tbSystemValues.IsChecked = null;
            lResult.Content = "";
            lOutputFolder.Content = "";
            tbLog.Text = "";
            bStart.IsEnabled = true;
        }

        private void bStart_Click(object sender, RoutedEventArgs e)
        {
            SetupScreen();

            // Every check writes to a new folder, named with its start time, with its own log.
            outputFolder = FileHelper.AssemblyDirectory + string.Format("\\_Logs\\HealthCheck-{0:yyyyMMdd_hhmmsstt}\\", DateTime.Now);
            try
            {
                Directory.CreateDirectory(outputFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            logger = new Logger(outputFolder + "log.txt");
            logger.LogLine("START");
            lOutputFolder.Content = outputFolder;

            // Disabled until all steps have run.
            bStart.IsEnabled = false;
            bStart.Content = "Wait...";
            wasPortOpen = CommsManager.Instance.IsComPortOpen();
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs every step even after a failed one, as DownloadFgmData does; the check passes only
        /// if all steps pass. Each download routine opens the port itself and closes it again;
        /// bgw_RunWorkerCompleted opens it again if it was open before the check.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            bool wasSuccessful;
            string logText;

            bool isCommunicationOk = FGM160Funcs.IsCommunicationQualityOk(logger, CommsManager.Instance, out wasSuccessful, out logText);
            ShowResult(tbCommunication, isCommunicationOk, logText);

            bool isConfigDownloaded;
            FGM160Funcs.DownloadConfig(outputFolder, outputFolder, 10, logger, out isConfigDownloaded, out logText);
            ShowResult(tbConf, isConfigDownloaded, logText);

            // One set of the three signals DownloadFgmData downloads.
            bool areSignalsDownloaded = true;
            string signalsLog = "";
            foreach (SignalHandler.SignalType signalType in new[] { SignalHandler.SignalType.Corr_CH1, SignalHandler.SignalType.Chirp_CH1, SignalHandler.SignalType.Cw_CH1 })
            {
                FGM160Funcs.SignalTest(signalType, outputFolder, outputFolder, logger, out wasSuccessful, out logText);
                areSignalsDownloaded &= wasSuccessful;
                signalsLog += logText;
            }
            ShowResult(tbSignals, areSignalsDownloaded, signalsLog);

            bool areSystemValuesDownloaded;
            FGM160Funcs.DownloadSystemValues(outputFolder, outputFolder, 20, logger, out areSystemValuesDownloaded, out logText);
            ShowResult(tbSystemValues, areSystemValuesDownloaded, logText);

            e.Result = isCommunicationOk & isConfigDownloaded & areSignalsDownloaded & areSystemValuesDownloaded;
        }

        /// <summary>
        /// Called on the worker thread, so the controls are set through the Dispatcher. The toggle
        /// is checked for a passed step and unchecked for a failed one.
        /// </summary>
        private void ShowResult(ToggleButton stepToggle, bool passed, string logText)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                stepToggle.IsChecked = passed;
                tbLog.AppendText(logText + "\n");
                tbLog.ScrollToEnd();
            }));
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bStart.Content = "Start";
            bStart.IsEnabled = true;
            if (wasPortOpen)
                CommsManager.Instance.OpenPort(true);

            // A step that threw leaves no result, which counts as failed.
            bool passed = e.Error == null && (bool)e.Result;
            lResult.Content = passed ? "Health check passed" : "Health check failed";
            if (e.Error != null)
            {
                tbLog.AppendText(e.Error.Message + "\n");
                logger.LogLine(e.Error.Message);
            }
            logger.LogLine(passed ? "*****Passed*****" : "*****Failed*****");
        }
    }
}
