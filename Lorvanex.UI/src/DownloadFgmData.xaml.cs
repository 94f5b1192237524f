/*
 * Runs a four-stage download and test sequence on a BackgroundWorker: configuration, three sets of
 * signal tests, system and calbox values, then 15 minutes of data logging. Each stage shows
 * progress in its bar and reports pass or fail to a tri-state toggle. Show must run first, because
 * it supplies the logger and the assigned button. UserControl_Loaded must also have found the
 * parent window before Start is clicked. The worker thread changes the UI only through
 * Dispatcher.BeginInvoke or through ReportProgress with a ProgressChangedInfo payload, while a
 * timer animates the Start button. When the run ends, bgw_RunWorkerCompleted colours the assigned
 * button green or red and enables or disables the next step's button on the parent.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using Telerik.Windows.Controls;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for DownloadFgmData.xaml
    /// </summary>
    public partial class DownloadFgmData : UserControl
    {
        /// <summary>
        /// Both output folders start as the _Logs folder under the assembly directory.
        /// SetOutputFolder replaces each path only after its directory has been created, and every
        /// stage of bgw_DoWork writes to both.
        /// </summary>
        string path1 = FileHelper.AssemblyDirectory + "\\_Logs\\";
        string path2 = FileHelper.AssemblyDirectory + "\\_Logs\\";

        /// <summary>
        /// Stage flags are filled from out parameters in bgw_DoWork and combined into the worker
        /// result. Each one is assigned again during every run before it is read.
        /// </summary>
        bool isConfigDownloaded;

        bool areSignalsDownloaded;

        bool areSystemValuesDownloaded;
        bool areCalboxValuesDownloaded;

        /// <summary>
        /// Holds the result of the last LogData call of a run, then is narrowed by the file checks.
        /// </summary>
        bool isDataLogged = false;

        /// <summary>
        /// parent is found in UserControl_Loaded and assignedButton is set in Show. bStart_Click
        /// and bgw_RunWorkerCompleted dereference both, so both must be set before Start.
        /// </summary>
        CalibrationBoxZeroCalibration parent = null;
        RadButton assignedButton;

        /// <summary>
        /// One worker is reused for every run. RunWorkerAsync throws while the worker is still
        /// busy, so bStart stays disabled until bgw_RunWorkerCompleted.
        /// </summary>
        BackgroundWorker bgw = new BackgroundWorker();

        /// <summary>
        /// Ticks once a second on a thread-pool thread while a run is active. ellipsis keeps its
        /// dot count between ticks and across runs, since nothing resets it.
        /// </summary>
        System.Timers.Timer timerBStart = new System.Timers.Timer(1000);
        string ellipsis = "";  // for Start button display

        /// <summary>
        /// logger is null until Show supplies it, so every handler that logs needs Show first. log
        /// only grows, collecting text from every stage of every run.
        /// </summary>
        Logger logger;
        string log = "";


        public DownloadFgmData()
        {
            InitializeComponent();
            lTitle.FontWeight = FontWeights.Bold;
            rhbManual.Content = "Quickstart guide";
            lConfiguration.Content = "Configuration";
            lSignals.Content = "Signals";
            lDownloadSystemValues.Content = "System values";
            lLogData.Content = "Log data";
            lDownloadComplete.Content = "Download complete";
            bStart.Content = "Start";

            // set BW
            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            // Must be true; otherwise every ReportProgress call in bgw_DoWork throws
            // InvalidOperationException.
            bgw.WorkerReportsProgress = true;

            timerBStart.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
            // Stays off until bStart_Click starts it, and bgw_RunWorkerCompleted stops it.
            timerBStart.Enabled = false;
        }


        #region Button click

        // ELAPSED: Timer
        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The dot count cycles 1, 2, 3, 4, 5, then back to 1, because adding the sixth dot
            // makes the length 6, which triggers the reset.
            ellipsis += ".";
            if(ellipsis.Length > 5)
                ellipsis = ".";
            // Elapsed fires off the UI thread, so the button text has to be set through the
            // Dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                bStart.Content = "Wait" + ellipsis;
            }));
        }


        private void bStart_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while the control is hidden, that is, before Show has run.
            if (this.Visibility == Visibility.Visible)
            {
                // Log info
                logger.LogLine("START", isDevInfoVisible: true);

                // The first label reuses whatever dots were left from the previous run until the
                // timer's next tick.
                bStart.Content = "Wait" + ellipsis;
                timerBStart.Start();

                // Reset states
                tbConf.IsChecked = null;
                tbSignals.IsChecked = null;
                tbDownloadSystemValues.IsChecked = null;
                tbLogData.IsChecked = null;
                tbDownloadSystemValues.IsChecked = null;
                // Reset values
                pbConfiguration.Value = 0;
                pbSignals.Value = 0;
                pbDownloadSystemValues.Value = 0;
                pbLogData.Value = 0;
                // Disable START Button until all downloads complete
                bStart.IsEnabled = false;
                // Change default button color
                parent.ChangeButtonColor(assignedButton, "white");

                // Start active BW
                bgw.RunWorkerAsync();
            }
        }

        #endregion


        #region UserControl method

        // For manual show method 
        internal void Show(object sender, Logger logger)
        {
            // sender must be a RadButton or the cast below throws. Its content becomes the title,
            // and the logger kept here serves every later log call.
            this.Visibility = Visibility.Visible;
            assignedButton = (RadButton)sender;
            lTitle.Content = assignedButton.Content;
            this.logger = logger;
            this.logger.LogLine("******" + assignedButton.Content + " showed*****", isDevInfoVisible: true);
        }

        // LOADED: First load
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The guard means the tree walk runs only once, even if Loaded fires again when the
            // control is re-shown.
            if (parent == null)
            {
                // Expects a Grid inside a ScrollViewer inside CalibrationBoxZeroCalibration. A
                // different Grid or ScrollViewer nesting throws on the casts, while a different
                // outer type leaves parent null.
                parent = ((ScrollViewer)((Grid)this.Parent).Parent).Parent as CalibrationBoxZeroCalibration;
            }
        }

        // Create Folder
        public void SetOutputFolder(string folderPath1, string folderPath2,
             out string logText, out bool wasSuccessful)
        {
            // Directory.CreateDirectory creates missing intermediate folders and succeeds if the
            // folder already exists. The paths are updated one at a time, so if the second
            // creation throws, path1 already holds folderPath1 while path2 keeps its old value. On
            // failure, logText is replaced rather than appended and a message box appears.
            logText = "";
            try
            {
                System.IO.Directory.CreateDirectory(folderPath1);
                path1 = folderPath1;
                logText += "Folder " + folderPath1 + " created successfully.\n";
                logger.LogLine("Folder " + folderPath1 + " created successfully.", isDevInfoVisible: true);
                System.IO.Directory.CreateDirectory(folderPath2);
                path2 = folderPath2;
                logText += "Folder " + folderPath2 + " created successfully.\n";
                logger.LogLine("Folder " + folderPath2 + " created successfully.", isDevInfoVisible: true);
                wasSuccessful = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                logText = "Folder " + folderPath1 + " or " + folderPath2 + " created unsuccessfully.\n";
                logText += ex.Message + "\n";
                logger.LogLine("Folder " + folderPath1 + " or " + folderPath2 + " created unsuccessfully.", isDevInfoVisible: true);
                logger.LogLine(ex.Message, isDevInfoVisible: true);
                wasSuccessful = false;
            }
        }

        #endregion


        #region BackgroundWorker events

        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, where touching controls directly would throw. UI
            // changes are therefore queued with Dispatcher.BeginInvoke, which does not wait, or
            // sent through ReportProgress. Stages run strictly in order, and a failing stage does
            // not stop the later ones.
            bool wasSuccessful = false;
            string logText = "";

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbConfiguration.IsIndeterminate = true;
            }));
            // Fixed 5 s pause with the bar spinning before the config download starts.
            System.Threading.Thread.Sleep(5000);

            // Download config
            FGM160Funcs.DownloadConfig(path1, path2, 10, logger, out isConfigDownloaded, out logText);
            // Stop progress bar
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbConfiguration.IsIndeterminate = false;
            }));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // double.MaxValue lies beyond any Maximum, and the bar's range coercion clamps it.
                // The bar therefore shows full whether or not the download succeeded.
                pbConfiguration.Value = double.MaxValue;
            }));
            this.log += logText;
            // Update checkbox
            if (isConfigDownloaded)
            {
                // 1 reports success and 0 failure. bgw_ProgressChanged turns 1 into IsChecked
                // false and 0 into IsChecked true.
                bgw.ReportProgress(0, new ProgressChangedInfo("tbConf", 1));
            }
            else if (!isConfigDownloaded)
            {
                bgw.ReportProgress(0, new ProgressChangedInfo("tbConf", 0));
            }


            // Download signals 
            int numberOfSets = 3;
            // 3 sets of the three signal types give 9 steps, so Maximum becomes 9.
            int numberOfSignalsInSet = 3;
            // Starts true so that the &= below can only clear it. Once any test fails, it stays
            // false for the rest of the run.
            areSignalsDownloaded = true;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbSignals.IsIndeterminate = true;
            }));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbSignals.Minimum = 0;
            }));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbSignals.Maximum = numberOfSets * numberOfSignalsInSet;
            }));

            this.log += "*****Download Signals*****";
            logger.LogLine("*****Download Signals*****", isDevInfoVisible: true);
            // All three tests of a set run even if an earlier one failed, because the failure
            // check comes only after the whole set.
            for (int i = 0; i < numberOfSets; i++)
            {
                this.log += string.Format("Start to download set #{0}/{1}", (i + 1), numberOfSets);
                logger.LogLine(string.Format("Start to download set #{0}/{1}", (i + 1), numberOfSets), isDevInfoVisible: true);

                FGM160Funcs.SignalTest(SignalHandler.SignalType.Corr_CH1, path1, path2, logger,
                    out wasSuccessful, out logText);
                this.log += logText;
                areSignalsDownloaded &= wasSuccessful;
                // The bar value is the number of tests done: for set i = 1 the three reports are
                // 4, 5 and 6. The handler ignores the percentProgress argument and reads only
                // UserState.
                bgw.ReportProgress(i, new ProgressChangedInfo("pbSignals", i * numberOfSignalsInSet + 1));
                FGM160Funcs.SignalTest(SignalHandler.SignalType.Chirp_CH1, path1, path2, logger, 
                    out wasSuccessful, out logText);
                this.log += logText;
                areSignalsDownloaded &= wasSuccessful;
                bgw.ReportProgress(i, new ProgressChangedInfo("pbSignals", i * numberOfSignalsInSet + 2));
                FGM160Funcs.SignalTest(SignalHandler.SignalType.Cw_CH1, path1, path2, logger,
                    out wasSuccessful, out logText);
                this.log += logText;
                areSignalsDownloaded &= wasSuccessful;
                bgw.ReportProgress(i, new ProgressChangedInfo("pbSignals", i * numberOfSignalsInSet + 3));

                if (areSignalsDownloaded == false)
                {
                    // On failure the bar is filled to (3 - 1) * 3 + 3 = 9, the Maximum, and the
                    // remaining sets are skipped.
                    bgw.ReportProgress(i, new ProgressChangedInfo("pbSignals", (numberOfSets - 1) * numberOfSignalsInSet + 3));
                    break;
                }
            }

            if (areSignalsDownloaded)
            {
                this.log += "*****Download Signals PASSED*****\n";
                logger.LogLine("*****Download Signals PASSED*****", isDevInfoVisible: true);
                bgw.ReportProgress(0, new ProgressChangedInfo("tbSignals", 1));

            }
            else if (!areSignalsDownloaded)
            {
                bgw.ReportProgress(0, new ProgressChangedInfo("tbSignals", 0));
                this.log += "*****Download Signals FAILED*****\n";
                logger.LogLine("*****Download Signals FAILED*****", isDevInfoVisible: true);
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbDownloadSystemValues.IsIndeterminate = true;
            }));
            // Fixed 3 s pause with the bar spinning before the value downloads.
            System.Threading.Thread.Sleep(3000);

            FGM160Funcs.DownloadSystemValues(path1, path2, 20, logger, out areSystemValuesDownloaded, out logText);
            // Both calls write the same logText, so only the calbox call's text reaches log below.
            FGM160Funcs.DownloadCalboxValues(path1, path2, 20, logger, out areCalboxValuesDownloaded, out logText);
            // Stop progress bar
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbDownloadSystemValues.IsIndeterminate = false;
            }));
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbDownloadSystemValues.Value = double.MaxValue;
            }));
            this.log += logText;
            // Update checkbox
            if (areSystemValuesDownloaded && areCalboxValuesDownloaded)
            {
                bgw.ReportProgress(0, new ProgressChangedInfo("tbDownloadSystemValues", 1));
            }
            else
            {
                bgw.ReportProgress(0, new ProgressChangedInfo("tbDownloadSystemValues", 0));
            }

            // Log data

            // LOGGING FOR CAPACITY TEST
            // Change the number of Logging seconds (currently 900 sec = 15 min)
            double timeOfLoggingMinutes = 15;   // in minutes
            // A sample every 10 s for 15 minutes means 15 * 60 / 10 = 90 expected samples, which
            // are checked after the loop.
            int logFrequency = 10; // in seconds
            DateTime dtTestStart = DateTime.UtcNow;   // test start time
            // new DateTime() is DateTime.MinValue, so the first pass of the loop logs immediately.
            DateTime lastlogTime = new DateTime();

            // In the format, hh is the 12-hour clock and tt the AM/PM designator. DateTime.Now is
            // read separately for each name, so the two names can differ if a second boundary
            // falls between the reads.
            string logCsvFileName = path1 + string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Log", DateTime.Now);
            string logSensboxFileName = path2 + string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Log", DateTime.Now);
            // SetupLogging receives only the first file name.
            FGM160Funcs.SetupLogging(logCsvFileName, logger, out wasSuccessful, out logText);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbLogData.Minimum = 0;
                // Maximum is in milliseconds, 15 * 60 * 1000 = 900000, matching the elapsed
                // milliseconds reported with each sample.
                pbLogData.Maximum = timeOfLoggingMinutes * 60 * 1000;
            }));

            // The do-while body runs at least once, so LogData is always called and isDataLogged
            // is always assigned before the checks below.
            do
            {
                // The interval check uses local time while the loop duration uses UTC. With
                // "strictly greater than 10 s" and 100 ms sleeps, samples land roughly every 10.0
                // to 10.1 s.
                if (DateTime.Now - lastlogTime > TimeSpan.FromSeconds(logFrequency))
                {
                    lastlogTime = DateTime.Now;
                    // isDataLogged is overwritten on every call, so after the loop it reflects the
                    // last sample only.
                    FGM160Funcs.LogData(logCsvFileName, logSensboxFileName, logger, out isDataLogged, out logText);
                    // For example, 300 s in it reports 300000 of 900000, a third of the bar.
                    int elapsedTimeMilliseconds = (int)(DateTime.UtcNow - dtTestStart).TotalMilliseconds;
                    bgw.ReportProgress(0, new ProgressChangedInfo("pbLogData", elapsedTimeMilliseconds));
                    this.log += string.Format("{0:hhmmsstt} data logged\t", DateTime.Now);
                    logger.LogLine(string.Format("{0:hhmmsstt} data logged", DateTime.Now), isDevInfoVisible: true);
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
            while (DateTime.UtcNow - dtTestStart < TimeSpan.FromMinutes(timeOfLoggingMinutes));

            if (isDataLogged)
            {
                // Runs only if the last sample succeeded. Both files must pass
                // isDataLoggedCorrectly with 90 expected entries, passed as a double.
                isDataLogged = FGM160Funcs.isDataLoggedCorrectly(logCsvFileName, timeOfLoggingMinutes * 60 / logFrequency) 
                    && FGM160Funcs.isDataLoggedCorrectly(logSensboxFileName, timeOfLoggingMinutes * 60 / logFrequency);
            }
            if (isDataLogged)
            {
                this.log += "*****Log data PASSED*****\n";
                logger.LogLine("*****Log data PASSED*****", isDevInfoVisible: true);
                bgw.ReportProgress(0, new ProgressChangedInfo("tbLogData", 1));
            }
            else if (!isDataLogged)
            {
                this.log += "*****Log data FAILED*****\n";
                logger.LogLine("*****Log data FAILED*****", isDevInfoVisible: true);
                bgw.ReportProgress(0, new ProgressChangedInfo("tbLogData", 0));
            } 
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The bar is filled at the end whatever the result, since the final elapsed report
                // can fall just short of Maximum.
                pbLogData.Value = pbLogData.Maximum;
            }));
            // Non-short-circuit & over bools, true only if every stage passed.
            // bgw_RunWorkerCompleted reads it as e.Result.
            e.Result = isConfigDownloaded & areSignalsDownloaded & areSystemValuesDownloaded & areCalboxValuesDownloaded & isDataLogged;
        }


        /// <summary>
        /// Runs on the UI thread because the worker was started from a click handler, so controls
        /// are set directly here.
        /// </summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stop BStart
            timerBStart.Stop();
            bStart.Content = "Start";
            bStart.IsEnabled = true;

            // The control's own Name picks which next-step button on parent to enable or disable.
            // Any other name changes only the colour.
            string caseName = this.Name;
            string newButtonColor;

            // Result is a bool, set on the last line of bgw_DoWork; a DoWork that threw counts as
            // failed.
            if (e.Error == null && (bool)e.Result) 
            {
                newButtonColor = "green";
                if (caseName == "DownloadFgmData1UserControl")
                {
                    parent.bUpdateFirmware.IsEnabled = true;
                }
                else if (caseName == "DownloadFgmData2UserControl")
                {
                    parent.bCalibration.IsEnabled = true;
                    // Shown only when the second instance passes, and blocks until it is
                    // dismissed.
                    MessageBox.Show("Disconnect and move laptop and sensors to safe area and the FlareCal");
                }
                else if (caseName == "DownloadFgmData3UserControl")
                {
                    parent.bReport.IsEnabled = true;
                }

                logger.LogLine("*****Passed*****", isDevInfoVisible: true);
            }
            else
            {
                newButtonColor = "red";
                if (caseName == "DownloadFgmData1UserControl")
                {
                    parent.bUpdateFirmware.IsEnabled = false;
                }
                else if (caseName == "DownloadFgmData2UserControl")
                {
                    parent.bCalibration.IsEnabled = false;
                }
                else if (caseName == "DownloadFgmData3UserControl")
                {
                    parent.bReport.IsEnabled = false;
                }

                logger.LogLine("*****Failed*****", isDevInfoVisible: true);
            }
            parent.ChangeButtonColor(assignedButton, newButtonColor);

            logger.LogLine(assignedButton.Content + " end", isDevInfoVisible: true);
        }


        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. For the toggle keys, 0 sets IsChecked true, 1 sets false and
            // -1 sets null. DoWork sends only 0 and 1, and bStart_Click resets the toggles to null
            // directly. Bar keys copy the value into their bar, and unknown keys fall through with
            // no effect.
            string pbName = ((ProgressChangedInfo)e.UserState).pbName;
            int pbValue = ((ProgressChangedInfo)e.UserState).value;

            switch (pbName)
            {
                case "tbConf":
                    if (pbValue == 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbConf.IsChecked = true;
                        }));
                    }
                    if (pbValue == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbConf.IsChecked = false;
                        }));
                    }
                    if (pbValue == -1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbConf.IsChecked = null;
                        }));
                    }
                    break;
                case "tbSignals":
                    if (pbValue == 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbSignals.IsChecked = true;
                        }));
                    }
                    if (pbValue == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbSignals.IsChecked = false;
                        }));
                    }
                    if (pbValue == -1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbSignals.IsChecked = null;
                        }));
                    }
                    break;
                case "tbLogData":
                    if (pbValue == 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbLogData.IsChecked = true;
                        }));
                    }
                    if (pbValue == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbLogData.IsChecked = false;
                        }));
                    }
                    if (pbValue == -1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbLogData.IsChecked = null;
                        }));
                    }
                    break;
                case "tbDownloadSystemValues":
                    if (pbValue == 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbDownloadSystemValues.IsChecked = true;
                        }));
                    }
                    if (pbValue == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbDownloadSystemValues.IsChecked = false;
                        }));
                    }
                    if (pbValue == -1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tbDownloadSystemValues.IsChecked = null;
                        }));
                    }
                    break;
                case "pbSignals":
                    // The first signals report also stops the spinning that DoWork started on this
                    // bar.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pbSignals.IsIndeterminate = false;
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pbSignals.Value = pbValue;
                    }));
                    break;
                case "pbLogData":
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pbLogData.Value = pbValue;
                    }));
                    break;
            }        
        }

        #endregion


        #region Manual buttons

        private void rhbManual_Click(object sender, RoutedEventArgs e)
        {
            // The manual path is built relative to the assembly folder. UseShellExecute lets the
            // OS open the PDF with its associated program. If the file or the association is
            // missing, Process.Start throws and the log line below is skipped.
            string sourcePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Quickstart_downloadFgmData.pdf";
            Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });

            string quikstartName = Path.GetFileName(sourcePath);
            logger.LogLine("Quickstart guide " + quikstartName + " opened", isDevInfoVisible: true);
        }

        private void bInfoConfig_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as rhbManual_Click, with the configuration manual.
            string sourcePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\DownloadConfig.pdf";
            Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });

            string manualName = Path.GetFileName(sourcePath);
            logger.LogLine("Manual " + manualName + " opened", isDevInfoVisible: true);
        }

        private void bInfoSignals_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, with the signals manual.
            string sourcePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\DownloadSignals.pdf";
            Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });

            string manualName = Path.GetFileName(sourcePath);
            logger.LogLine("Manual " + manualName + " opened", isDevInfoVisible: true);
        }

        private void bDownloadSystemValues_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, with the system values manual.
            string sourcePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\DownloadSystemValues.pdf";
            Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });

            string manualName = Path.GetFileName(sourcePath);
            logger.LogLine("Manual " + manualName + " opened", isDevInfoVisible: true);
        }

        private void bLogData_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, with the log data manual.
            string sourcePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\LogData.pdf";
            Process.Start(new ProcessStartInfo(sourcePath) { UseShellExecute = true });

            string manualName = Path.GetFileName(sourcePath);
            logger.LogLine("Manual " + manualName + " opened", isDevInfoVisible: true);
        }

        #endregion

        /// <summary>
        /// Carried as UserState through ReportProgress. pbName must match a case in
        /// bgw_ProgressChanged, and the meaning of value depends on that key: a pass/fail code for
        /// toggles, a bar position for progress bars.
        /// </summary>
        public class ProgressChangedInfo
        {
            public string pbName;
            public int value;

            public ProgressChangedInfo(string pbName, int value)
            {
                this.pbName = pbName;
                this.value = value;
            }
        }
    }
}
