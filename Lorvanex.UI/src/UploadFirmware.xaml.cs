/*
 * Runs a firmware update step for a device DSP and reports pass or fail by colouring the button
 * that opened it. Refresh runs one background worker that reads the DSP version register and
 * enables Start only when that version is below minDSPVersion. Start asks for an .ldr file and
 * runs a second worker that checks the file's version, checks communication quality, uploads,
 * copies the .ldr and .bin into two output folders, waits, reads the version back and verifies the
 * upload. Show must be called and Loaded must have run before any button is used, because they set
 * logger, assignedButton and parent.
 */
using Lorvanex.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for UploadFirmware.xaml
    /// </summary>
    public partial class UploadFirmware : UserControl
    {
        /// <summary>
        /// Reset to empty at the start of each worker run, then appended to by the upload worker's
        /// communication check and by the download-data handoff.
        /// </summary>
        private string log;
        /// <summary>
        /// Set by bStart_Click on the UI thread just before bgw starts, then read by bgw_DoWork on
        /// the worker thread.
        /// </summary>
        string path;
        /// <summary>
        /// bgw runs the upload sequence; bgw1 only reads the DSP version for Refresh.
        /// </summary>
        BackgroundWorker bgw = new BackgroundWorker();
        BackgroundWorker bgw1 = new BackgroundWorker();

        /// <summary>
        /// Carried as the UserState of a progress report so that bgw_ProgressChanged knows which
        /// bar to move and to what value.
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

        // Pridané minDSPVersion

        float minDSPVersion = 1.01f;

        /// <summary>
        /// Null until Show assigns it, so every handler that logs depends on Show having been
        /// called first.
        /// </summary>
        Logger logger;
        /// <summary>
        /// Found by walking up the visual tree in UserControl_Loaded; it supplies the output
        /// folders, the button colouring and the sibling controls.
        /// </summary>
        CalibrationBoxZeroCalibration parent;
        private Telerik.Windows.Controls.RadButton assignedButton;


        public UploadFirmware()
        {
            InitializeComponent();

            this.lTitle.Content = "Firmware update";
            this.lTitle.FontWeight = FontWeights.Bold;
            this.lFWVersionDesc.Content = "Firmware version: ";
            this.tbFWVersion.Text = "";
            this.bRefreshDSP.Content = "Refresh";
            this.bStart.Content = "Start";
            this.bDownloadFgmData2.Content = "   Download\nNew FGM160\n        Data";
            // Start stays disabled until a Refresh reads a version below the minimum.
            this.bStart.IsEnabled = false;
            this.bDownloadFgmData2.IsEnabled = false;

            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            // Must be true for ReportProgress to be allowed on bgw; bgw1 does not report progress.
            bgw.WorkerReportsProgress = true;

            bgw1.DoWork += new DoWorkEventHandler(bgw1_DoWork);
            bgw1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw1_RunWorkerCompleted);

        }


        private void bStart_Click(object sender, RoutedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                logger.LogLine("START", true);
                // Both buttons are disabled so neither worker is started twice, since
                // RunWorkerAsync on a busy worker throws InvalidOperationException.
                bStart.IsEnabled = false;
                bRefreshDSP.IsEnabled = false;
                // White marks the step as in progress until bgw_RunWorkerCompleted sets green or
                // red.
                parent.ChangeButtonColor(this.assignedButton, "white");

                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = Lorvanex.UI.Properties.Resources.FirmwareUpdateMessage4 + " (*.ldr)|*.ldr";
                dlg.InitialDirectory = FileHelper.AssemblyDirectory + "\\_Logs";
                dlg.RestoreDirectory = true;
                System.Windows.Forms.DialogResult result = dlg.ShowDialog();

                // On cancel, the buttons are re-enabled here; otherwise they stay disabled until
                // the worker completes.
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    bStart.IsEnabled = true;
                    bRefreshDSP.IsEnabled = true;
                    return;
                }
                path = dlg.FileName;

                bgw.RunWorkerAsync();
            }
        }

        public void SetProgressBarIsIndeterminate(bool input)
        {
            // Each setter queues its change on the UI dispatcher without waiting, so it can be
            // called from the worker thread, for example by Upload, which receives this control.
            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.IsIndeterminate = input; }));
        }
        public void SetProgressBarValue(double input)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.Value = input; }));
        }
        public void SetProgressBarMinimum(double input)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.Minimum = input; }));
        }
        public void SetProgressBarMaximum(double input)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.Maximum = input; }));
        }

        /// <summary>
        /// Each step is gated by the one before it: canProceed needs the file version, comsOk needs
        /// canProceed, and the upload result replaces canProceed. The copy and read-back steps run
        /// either way.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            log = "";
            bool passed;
            string log2;
            bool canProceed = false;
            bool comsOk = false;
            int pauseMsForUploadFinish = 1;

            #region loading firmware, check if ok 

            float newFwVersion = FGM160Funcs.GetFirmwareVersionNumberFromLdrFile(path, logger);

            // Example: a file at 1.00 with a minimum of 1.01 leaves canProceed and comsOk false,
            // so the upload is skipped and the final result is false.
            if (newFwVersion >= minDSPVersion)
            {
                canProceed = true;
            }
            else
            {
                // DefaultDesktopOnly lets the box appear from this worker thread without an owner
                // window, and the call blocks the worker until it is closed.
                System.Windows.MessageBox.Show(string.Format("Chosen FW({0}) does NOT fulfil requirements. Choose correct file", newFwVersion), " ", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }

            #endregion


            #region 21:12:15: FW: 20150805
            if (canProceed)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.IsIndeterminate = true; }));

                comsOk = FGM160Funcs.IsCommunicationQualityOk(logger, CommsManager.Instance, out passed, out log2, 10, 0.85, "tbInstallationDate", 121212);
                log += log2;
            }

            if (comsOk)
            {
                // passed from the upload overwrites canProceed, so a failed upload also fails the
                // final result.
                FGM160Funcs.Upload(path, this, logger, out passed, out log2, minDSPVersion);
                canProceed = passed;

                if (canProceed) // No wait time if failed 
                {
                    // 30000 ms is a 30 s wait before the version register is read, applied only
                    // after a successful upload.
                    pauseMsForUploadFinish = 30000;
                }
                else
                {
                    pauseMsForUploadFinish = 1;
                }
            }
            #endregion

            #region Copy logs, pauseMsForUploadFinish 

            logger.LogLine("Copy bin and ldr files to results folder.", true);

            // hh is a 12-hour clock with tt for AM/PM, so 9:05:07 in the evening gives a time part
            // of 090507PM_ after the date digits.
            string dateStr = String.Format("{0:yyyyMMdd_hhmmsstt_}", DateTime.Now);

            // The timestamp is prefixed to the chosen file name and ChangeExtension swaps its
            // extension, so fw.ldr becomes <outputFolder>\<stamp>fw.bin and <stamp>fw.ldr; the
            // Temp pair uses outputFolderTemp.
            string destNormalpathDataBin = Path.ChangeExtension(parent.outputFolder + "\\" + dateStr + System.IO.Path.GetFileName(path), ".bin");
            string destNormalpathDataLdr = Path.ChangeExtension(parent.outputFolder + "\\" + dateStr + System.IO.Path.GetFileName(path), ".ldr");

            string destAfterFWUploadpathDataBin = Path.ChangeExtension(parent.outputFolderTemp + "\\" + dateStr + System.IO.Path.GetFileName(path), ".bin");
            string destAfterFWUploadpathDataLdr = Path.ChangeExtension(parent.outputFolderTemp + "\\" + dateStr + System.IO.Path.GetFileName(path), ".ldr");
            try
            {
                if (path != null)
                {
                    // With overwrite false, an existing destination throws IOException; the catch
                    // below then skips the remaining copies. The .bin source is assumed to sit
                    // next to the .ldr with the same name.
                    File.Copy(path, destNormalpathDataLdr, false);
                    File.Copy(Path.ChangeExtension(path, ".bin"), destNormalpathDataBin, false);

                    File.Copy(path, destAfterFWUploadpathDataLdr, false);
                    File.Copy(Path.ChangeExtension(path, ".bin"), destAfterFWUploadpathDataBin, false);
                }
            }
            catch (Exception a)
            {
                logger.LogLine("It was not possible to copy bin and ldr files", true);
                logger.LogLine(a.Message, true);

            }

            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.IsIndeterminate = true; }));
            // Blocks only the worker thread while the indeterminate bar shows activity.
            Thread.Sleep(pauseMsForUploadFinish);

             
            #endregion

            #region TEST downloadig dsp version
            logger.LogLine("Read DSP version number from register", true);
            // Runs even when the upload was skipped, so the text box always shows the version
            // currently on the device.
            float version = FGM160Funcs.GetFirmwareVersionNumberFromRegister(logger, out passed, "iVersionAppCode_DSP");
            this.Dispatcher.BeginInvoke(new Action(() => { tbFWVersion.Text = string.Format("{0:0.0000}", version); }));
            logger.LogLine(String.Format("DSP version read from register({0})", version), true);
            #endregion

            // && short-circuits, so IsFwUploadedCorrectly is called only when communication and
            // upload both succeeded.
            bool finalRes = comsOk && canProceed && FGM160Funcs.IsFwUploadedCorrectly(destNormalpathDataBin, logger);
            e.Result = finalRes;

            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.IsIndeterminate = false; }));
            // ProgressBar coerces Value to Maximum, so double.MaxValue simply fills the bar.
            this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.Value = double.MaxValue; }));
            return;
        }

        /// <summary>
        /// Runs on the UI thread, so the controls are set directly here.
        /// </summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.bStart.Content = "Start";
            this.bStart.IsEnabled = true;
            bRefreshDSP.IsEnabled = true;
            string color;
            // e.Result is a bool whenever DoWork completes, because it assigns it on every path.
            // An exception in DoWork is checked first and counts as a failed step.
            if (e.Error == null && (bool)e.Result)
            {          
                color = "green";
                // Downloading the new data is offered only after a passing update.
                this.bDownloadFgmData2.IsEnabled = true;
                logger.LogLine("*****Passed*****", true);
            }
            else
            {              
                color = "red";                
                logger.LogLine("*****Failed*****", true);
            }

            logger.LogLine(String.Format("{0} end", this.assignedButton.Content), true);
            parent.ChangeButtonColor(this.assignedButton, color);
        }

        /// <summary>
        /// Zobrazí usercontrol
        /// sender = button -> aby sa zmenila jej farba na základe výsledku merania
        /// </summary>
        internal void Show(Object sender, Logger logger)
        {
            // sender must be the RadButton that opened this control; any other type throws
            // InvalidCastException in the cast below.
            this.Visibility = Visibility.Visible;

            this.assignedButton = (Telerik.Windows.Controls.RadButton)sender;
            this.logger = logger;

            this.logger.LogLine(String.Format("******{0} showed*****", this.assignedButton.Content), true);
        }


        /// <summary>
        /// Only reports addressed to pbFirmwareUpload move the bar; other names are ignored.
        /// </summary>
        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string pbName = ((ProgressChangedInfo)e.UserState).pbName;
            int pbValue = ((ProgressChangedInfo)e.UserState).value;

            if (pbName == "pbFirmwareUpload")
            {
                this.Dispatcher.BeginInvoke(new Action(() => { pbFirmwareUpload.Value = pbValue; }));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.parent == null)
            {
                // Requires this control to sit in a Grid inside a ScrollViewer whose parent is
                // CalibrationBoxZeroCalibration. The null check keeps the first result when Loaded
                // fires again.
                this.parent = ((this.Parent as Grid).Parent as ScrollViewer).Parent as CalibrationBoxZeroCalibration;
            }
        }

        private void bDownloadFgmData2_Click(object sender, RoutedEventArgs e)
        {
            // The download control takes over: the clicked download button is its assigned button,
            // and it shares this logger.
            this.Visibility = Visibility.Hidden;
            parent.DownloadFgmData2UserControl.Show(sender, logger);

            string log1;
            bool passed;
            // Both destinations get an afterFWUpload subfolder, matching the temp and normal
            // folders used for the file copies.
            parent.DownloadFgmData2UserControl.SetOutputFolder(parent.outputFolderTemp + "\\afterFWUpload\\", parent.outputFolder + "\\afterFWUpload\\", out log1, out passed);
            log += log1;
        }

        private void bRefreshDSP_Click(object sender, RoutedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                logger.LogLine("START", true);
                bRefreshDSP.IsEnabled = false;
                // bRefreshDSP is re-enabled in bgw1_RunWorkerCompleted on every path.
                bgw1.RunWorkerAsync();
            }
        }

        private bool ReadMinFWVersionFromFile()
        {
            logger.LogLine("Try to read DSP minimum version from file", true);
            // File.ReadAllText throws if the parameters file is missing; the method returns true
            // whenever parsing is reached.
            string text = File.ReadAllText(FileHelper.AssemblyDirectory + "\\calboxParameters.calboxpars");
            GetMinimumDSPVersionFromText(text);
            return true;
        }

        private void GetMinimumDSPVersionFromText(string text)
        {

            logger.LogLine("Try to minimum DSP FW version from text", true);

            // Splitting on both \r and \n with RemoveEmptyEntries handles either line ending and
            // drops blank lines.
            string[] strTextSplit = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            bool containsParam = false;
            foreach (var item in strTextSplit)
            {
                if (item.Contains("@calboxMinimumFWVersion;start"))
                {
                    containsParam = true;
                }

                else if (item.Contains("@calboxMinimumFWVersion;end"))
                {
                    containsParam = false;
                    // Lines after the end marker are never read.
                    return;
                }
                else if (containsParam)
                {
                    var a = item.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    float value;
                    // float.TryParse uses the current culture's decimal separator; lines that fail
                    // to parse leave the minimum unchanged.
                    if (a.Length >= 2 && float.TryParse(a[1], out value))
                    {
                        minDSPVersion = value;
                    }
                }
            }
            return;
        }

        private void bgw1_DoWork(object sender, DoWorkEventArgs e)
        {
            log = "";
            // Blanking the text box shows that a new read is in progress.
            this.Dispatcher.BeginInvoke(new Action(() => { tbFWVersion.Text = " "; }));

            bool passed;

            // new dsp version register
            e.Result = FGM160Funcs.GetFirmwareVersionNumberFromRegister(logger, out passed, "iVersionAppCode_DSP");

        }

        private void bgw1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked first because reading e.Result after an exception throws instead of
            // returning a value.
            if (e.Error != null)
            {
                logger.LogLine(e.Error.Message, true);
                bRefreshDSP.IsEnabled = true;
                return;
            }
            float f = (float)e.Result;
            this.tbFWVersion.Text = string.Format("{0:0.0000}", f);

            // Equality passes, so a register value of 1.01 against a minimum of 1.01 needs no
            // upload.
            if (f >= minDSPVersion)
            {
                logger.LogLine(String.Format("DSP version read from register({0}) fulfil minimum version requirement({1})", f, minDSPVersion), true);

                this.bStart.IsEnabled = false;

                string color = "green";

                MessageBox.Show(String.Format("DSP version read from register({0}) fulfil minimum version requirement({1}) - no need to upload new FW", f, minDSPVersion));
                MessageBox.Show("Disconnect and move laptop and sensors to safe area and the FlareCal");
                logger.LogLine(String.Format("{0} end", this.assignedButton.Content), true);
                parent.ChangeButtonColor(this.assignedButton, color);
                // Marks this step green and opens calibration on the parent without an upload.
                parent.bCalibration.IsEnabled = true;
            }
            else
            {
                logger.LogLine(String.Format("DSP version read from register({0}) does NOT fulfil minimum version requirement({1})", f, minDSPVersion), true);
                MessageBox.Show(String.Format("DSP version read from register({0}) does NOT fulfil minimum version requirement({1}) - need to upload new FW", f, minDSPVersion));
                // Start is enabled only on this branch, so an upload can begin only after a
                // Refresh has found an old version.
                this.bStart.IsEnabled = true;
            }
            bRefreshDSP.IsEnabled = true;

        }


    }
}
