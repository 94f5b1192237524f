/*
 * Runs two separate checks on a connected device, the calculation program check and a timed
 * totalizers check, each on its own BackgroundWorker started from its own Start button. Each
 * worker opens the COM port, backs up unit and alarm registers and writes fixed values into them
 * (Preprocedure), reads the CC parameters and computes them, runs its stage through FGM160Funcs,
 * and then calls Postprocedure to restore the backups, turn CC off and re-enable the buttons. Both
 * stages share the backup fields, the pass flags and the parent reference, so the click handlers
 * disable both Start buttons until a run ends. Completion handlers colour the stage's button, and
 * colour the button passed to Show green only when both pass flags are true. A one-second timer
 * drives the countdown shown during the totalizers check.
 */
using Lorvanex.Utils;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    public partial class CalcCheck : UserControl
    {
        private string log;
        /// <summary>
        /// Set once in UserControl_Loaded and used by both completion handlers to recolour buttons,
        /// so a stage must not complete before the control has loaded.
        /// </summary>
        private CalibrationBoxZeroCalibration parent;
        private System.ComponentModel.BackgroundWorker bgwFirstStage = new System.ComponentModel.BackgroundWorker();
        private System.ComponentModel.BackgroundWorker bgwSecondStage = new System.ComponentModel.BackgroundWorker();
        private System.ComponentModel.BackgroundWorker bgwBothStages = new System.ComponentModel.BackgroundWorker();
        /// <summary>
        /// The button that opened this control; it turns green only when both stages have passed,
        /// otherwise red.
        /// </summary>
        private Telerik.Windows.Controls.RadButton assignedButton;
        private Logger logger;
        private System.Timers.Timer timer;
        private DateTime startTime;
        /// <summary>
        /// Each flag keeps its value across runs, so passing stage one and later stage two turns
        /// the assigned button green from stage two's completion handler.
        /// </summary>
        private bool isFirstStagePassed;
        private bool isSecondStagePassed;
        /// <summary>
        /// Register values read in Preprocedure and written back in Postprocedure; they stay null
        /// until a Preprocedure has read them.
        /// </summary>
        private float[] units;
        private float[] alarm1;
        private float[] alarm2;
        private double interval = 1000;//ms
        /// <summary>
        /// One value serves as the countdown length, the progress bar maximum in minutes, and the
        /// duration passed to TotalizersCheck.
        /// </summary>
        private int timeOfTotalizersCheckMinutes = 60;


        public CalcCheck()
        {
            InitializeComponent();

            rhbManual.Content = "Quickstart guide";

            lTitle.Content = "Calculation Check";
            lTitle.FontWeight = FontWeights.Bold;

            bStart.Content = "Start";

            lFirstStage.Content = "Calculation Program Check";
            bStartFirstStage.Content = "Start";

            lSecondStage.Content = "Totalizers Check";
            bStartSecondStage.Content = "Start";
            tbSecondStage.Text = "";

            bgwFirstStage.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwFirstStage_DoWork);
            bgwFirstStage.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwFirstStage_RunWorkerCompleted);
            bgwFirstStage.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwFirstStage_ProgressChanged);
            bgwFirstStage.WorkerReportsProgress = true;

            bgwSecondStage.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwSecondStage_DoWork);
            bgwSecondStage.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwSecondStage_RunWorkerCompleted);
            bgwSecondStage.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwSecondStage_ProgressChanged);
            bgwSecondStage.WorkerReportsProgress = true;

            bgwBothStages.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwBothStages_DoWork);
            bgwBothStages.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwBothStages_RunWorkerCompleted);
            bgwBothStages.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwBothStages_ProgressChanged);
            bgwBothStages.WorkerReportsProgress = true;

            // System.Timers.Timer raises Elapsed on a pool thread, and with AutoReset it fires
            // every interval until the second stage's completion handler stops it.
            timer = new System.Timers.Timer(interval);
            timer.Stop();
            timer.Elapsed += OnTimedEvent;
            timer.AutoReset = true;
            timer.Enabled = false;
            // Only a placeholder; the second stage sets the real start before it enables the
            // timer, so OnTimedEvent never runs against this value.
            startTime = DateTime.MinValue;
        }

        /// <summary>
        /// The cast throws if sender is not a RadButton, and the logger given here is the one every
        /// later method writes to.
        /// </summary>
        internal void Show(object sender, Logger logger)
        {
            this.Visibility = Visibility.Visible;

            assignedButton = (RadButton)sender;

            this.logger = logger;
            this.logger.LogLine(String.Format("******{0} showed*****", assignedButton.Content), true);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (parent == null)
            {
                // Walks up the visual tree (Grid, then ScrollViewer, then UserControl); the hard
                // casts throw if the layout differs, and the final as gives null when the host is
                // of another type.
                parent = (((UserControl)((((Grid)this.Parent).Parent) as ScrollViewer).Parent)) as CalibrationBoxZeroCalibration;
            }
        }

        /// <summary>
        /// Runs off the UI thread, so every control update is posted through the Dispatcher.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            var timeElapsed = DateTime.UtcNow - startTime;
            // For example, 15 minutes after startTime this gives 60 − 15 = 45 minutes, shown as
            // "Time left: 00:45:00" with the bar at 15 of a maximum of 60.
            var timeLeft = TimeSpan.FromMinutes(timeOfTotalizersCheckMinutes) - timeElapsed;

            if (timeLeft.TotalMilliseconds > 0)
            {
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        tbSecondStage.Text = @"Time left: " + timeLeft.ToString(@"hh\:mm\:ss");
                        pbSecondStage.Value = timeElapsed.TotalMinutes;
                    }
                    ));
            }

            else
            {
                // Once the countdown reaches zero, TotalizersCheck may still be running, so the
                // bar switches to indeterminate and shows "Wait..." until the completion handler
                // sets "Finished".
                Dispatcher.BeginInvoke(
                    new Action(() =>
                {
                    tbSecondStage.Text = @"Wait...";
                    pbSecondStage.Value = pbSecondStage.Maximum;
                    pbSecondStage.IsIndeterminate = true;
                }
                ));
            }
        }

        /// <summary>
        /// Backs up seven unit registers and then sets all of them to 1. It then backs up six and
        /// four alarm-limit registers and writes fixed limits to them. Each write is given a count
        /// that matches its array length.
        /// </summary>
        private void Preprocedure(Logger logger, out bool bTemp, out string sTemp)
        {
            bTemp = false;
            sTemp = "";
            logger.LogLine("Preprocedure start", true);

            logger.LogLine("Read and save units for backup", true);
            units = FGM160Funcs.ReadRegisterValues("cbVelocityUnit", 7, logger, out bTemp, out sTemp);
            float[] unitCCValues = new float[7] { 1f, 1f, 1f, 1f, 1f, 1f, 1f };
            logger.LogLine("Set correct units for CC", true);
            FGM160Funcs.WriteAndCheckRegisters("cbVelocityUnit", 7, unitCCValues, logger, out bTemp, out sTemp, CommsManager.Instance);

            logger.LogLine("Read and save alarm limits for backup", true);
            alarm1 = FGM160Funcs.ReadRegisterValues("tbalarmsfvmax", 6, logger, out bTemp, out sTemp);
            alarm2 = FGM160Funcs.ReadRegisterValues("tbalarmspressmax", 4, logger, out bTemp, out sTemp);
            logger.LogLine("Set correct alarm limits for CC", true);
            float[] alarm1CC = new float[] { 100, 0, 600, 250, 70, 70 };
            FGM160Funcs.WriteAndCheckRegisters("tbalarmsfvmax", 6, alarm1CC, logger, out bTemp, out sTemp, CommsManager.Instance);
            float[] alarm2CC = new float[] { 21, 0, 400, 200 };
            FGM160Funcs.WriteAndCheckRegisters("tbalarmspressmax", 4, alarm2CC, logger, out bTemp, out sTemp, CommsManager.Instance);
            logger.LogLine("Preprocedure end", true);

            Thread.Sleep(2000);
        }

        /// <summary>
        /// Both workers call this even when an earlier step failed, so the device is returned to
        /// its backed-up values and CC is turned off. A null check skips restoring any backup that
        /// was never read.
        /// </summary>
        private void Postprocedure(Logger logger, out bool bTemp, out string sTemp)
        {
            bTemp = false;
            sTemp = "";
            logger.LogLine("Postprocedure start", true);

            logger.LogLine("Set units from backup", true);
            if (units != null)
            {
                FGM160Funcs.WriteAndCheckRegisters("cbVelocityUnit", 7, units, logger, out bTemp, out sTemp, CommsManager.Instance);
            }
            logger.LogLine("Set alarm limits from backup", true);
            if (alarm1 != null)
            {
                FGM160Funcs.WriteAndCheckRegisters("tbalarmsfvmax", 6, alarm1, logger, out bTemp, out sTemp, CommsManager.Instance);
            }
            if (alarm2 != null)
            {
                FGM160Funcs.WriteAndCheckRegisters("tbalarmspressmax", 4, alarm2, logger, out bTemp, out sTemp, CommsManager.Instance);
            }
            logger.LogLine("Turn off CC", true);
            FGM160Funcs.WriteAndCheckRegisters("cbxCCenabled", 1, new float[] { 0 }, logger, out bTemp, out sTemp, CommsManager.Instance);

            // Runs on the worker thread, so re-enabling the buttons has to go through the
            // Dispatcher. Until this point the buttons stay disabled, and neither stage can be
            // started twice at once.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                bStartFirstStage.IsEnabled = true;
                bStartSecondStage.IsEnabled = true;
            }));

            logger.LogLine("Postprocedure end", true);
        }

        /// <summary>
        /// Each step runs only while every earlier step has succeeded, and continueChecking gathers
        /// each bTemp with &amp;=. The bar's maximum of 8 is the range that DoFirstStage fills
        /// through SetFirstStageProgressBarValue.
        /// </summary>
        private void bgwFirstStage_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            logger.LogLine("*****Calculation Check*****", true);
            isFirstStagePassed = false;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbFirstStage.Minimum = 0;
                pbFirstStage.Maximum = 8;
                pbFirstStage.IsIndeterminate = true;
            }));
            bool bTemp;
            string sTemp;

            FGM160Funcs.TrytoOpenCOMPort(logger,CommsManager.Instance, out bTemp, out sTemp);
            bool continueChecking = bTemp;

            if (continueChecking)
            {
                Preprocedure(logger, out bTemp, out sTemp);
            }
            continueChecking &= bTemp;
            FGM160Funcs.CcFgmParameters FgmPar = new FGM160Funcs.CcFgmParameters();
            if (continueChecking)
            {
                // The bar stays indeterminate while the device is being read, then switches to
                // determinate so DoFirstStage can report its steps on it.
                FgmPar = FGM160Funcs.GetCCParametersFromFgm(logger, out bTemp, out sTemp);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    pbFirstStage.Minimum = 0;
                    pbFirstStage.Maximum = 8;
                    pbFirstStage.IsIndeterminate = false;
                }));

                logger.LogLine("Calculate CC parameters", true);
                FgmPar.cc();
            }
            continueChecking &= bTemp;
            if (continueChecking)
            {
                // Receives this control so it can move pbFirstStage through
                // SetFirstStageProgressBarValue.
                FGM160Funcs.DoFirstStage(FgmPar, this, logger, out bTemp, out sTemp);
                Thread.Sleep(2000);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    pbFirstStage.IsIndeterminate = true;
                }));
            }
            continueChecking &= bTemp;

            // Called outside the continueChecking guard so the restore runs whatever happened
            // before, and its bTemp also counts toward the result.
            Postprocedure(logger, out bTemp, out sTemp);

            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbFirstStage.IsIndeterminate = false;
            }));

            continueChecking &= bTemp;
            e.Result = continueChecking;
        }

        private void bgwFirstStage_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // e.Result is set to a bool in DoWork. A DoWork that threw counts as failed, as its
            // e.Result cannot be read.
            isFirstStagePassed = e.Error == null && (bool)e.Result;
            string logColor;
            if (isFirstStagePassed)
            {
                logColor = "green";
                logger.LogLine("*****Calculation Check Passed*****", true);
            }
            else
            {
                logColor = "red";
                logger.LogLine("*****Calculation Check Failed*****", true);
            }
            parent.ChangeButtonColor(bStartFirstStage, logColor);

            // Stage two's flag may come from an earlier run, or may still be false if stage two
            // has never run.
            if (isFirstStagePassed && isSecondStagePassed)
            {
                logColor = "green";
            }
            else
            {
                logColor = "red";
            }
            parent.ChangeButtonColor(assignedButton, logColor);
        }

        private void bgwFirstStage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// Uses the same chain of continueChecking steps as the first stage, with
        /// SetAndCheckCalcCheckParameters and a timed TotalizersCheck in place of DoFirstStage.
        /// </summary>
        private void bgwSecondStage_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            isSecondStagePassed = false;

            logger.LogLine("*****Totalizers Check*****", true);
            bool bTemp;
            string sTemp;

            FGM160Funcs.TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            bool continueChecking = bTemp;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbSecondStage.IsIndeterminate = true;
            }));
            if (continueChecking)
            {
                Preprocedure(logger, out bTemp, out sTemp);
            }
            continueChecking &= bTemp;
            FGM160Funcs.CcFgmParameters FgmPar = new FGM160Funcs.CcFgmParameters();
            if (continueChecking)
            {
                FgmPar = FGM160Funcs.GetCCParametersFromFgm(logger, out bTemp, out sTemp);

                logger.LogLine("Calculate CC parameters", true);
                FgmPar.cc();
            }
            continueChecking &= bTemp;
            if (continueChecking)
            {
                FGM160Funcs.SetAndCheckCalcCheckParameters(FgmPar, logger, out bTemp, out sTemp);
            }
            continueChecking &= bTemp;
            if (continueChecking)
            {
                // Set on the worker thread before the timer starts on the UI thread, so the first
                // Elapsed tick already sees this start time.
                startTime = DateTime.UtcNow;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    pbSecondStage.IsIndeterminate = false;
                    pbSecondStage.Value = 0;
                    pbSecondStage.Minimum = 0;
                    pbSecondStage.Maximum = timeOfTotalizersCheckMinutes;
                    timer.Enabled = true;
                    timer.Start();
                }));
                // Blocks this worker for the whole check while the timer updates the countdown on
                // its own.
                FGM160Funcs.TotalizersCheck(FgmPar, timeOfTotalizersCheckMinutes, logger, out bTemp, out sTemp);
                continueChecking &= bTemp;
            }
            Postprocedure(logger, out bTemp, out sTemp);

            continueChecking &= bTemp;
            e.Result = continueChecking;
        }

        private void bgwSecondStage_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // If DoWork threw, e.Error is set and the check counts as failed without reading
            // e.Result.
            isSecondStagePassed = e.Error == null && (bool)e.Result;
            string logColor;
            if (isSecondStagePassed)
            {
                logColor = "green";
                logger.LogLine("*****Totalizers Check Passed*****", true);
            }
            else
            {
                logColor = "red";
                logger.LogLine("*****Totalizers Check Failed*****", true);
            }
            parent.ChangeButtonColor(bStartSecondStage, logColor);

            if (isFirstStagePassed && isSecondStagePassed)
            {
                logColor = "green";
            }
            else
            {
                logColor = "red";
            }
            parent.ChangeButtonColor(assignedButton, logColor);

            // Whether the stage passed or failed, this stops the countdown timer, fills the bar
            // and shows "Finished", so no timer ticks carry over into the next run.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbSecondStage.IsIndeterminate = false;
                pbSecondStage.Minimum = 0;
                pbSecondStage.Maximum = timeOfTotalizersCheckMinutes;
                pbSecondStage.Value = pbSecondStage.Maximum;
                timer.Enabled = false;
                timer.Stop();
                tbSecondStage.Text = "Finished";
            }));
        }

        private void bgwSecondStage_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }


        private void bgwBothStages_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

        }

        private void bgwBothStages_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

        }

        private void bgwBothStages_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }


        /// <summary>
        /// Disabling both buttons keeps the two workers from running together over the shared
        /// backup fields; RunWorkerAsync would also throw if this worker were still busy.
        /// </summary>
        private void bStartFirstStage_Click(object sender, RoutedEventArgs e)
        {
            bStartFirstStage.IsEnabled = false;
            bStartSecondStage.IsEnabled = false;
            pbFirstStage.Value = 0;
            pbFirstStage.IsIndeterminate = true;
            bgwFirstStage.RunWorkerAsync();
        }

        /// <summary>
        /// Can be called from the worker thread; the value is posted to the UI thread rather than
        /// set directly.
        /// </summary>
        internal void SetFirstStageProgressBarValue(int v)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                pbFirstStage.Value = v;
            }));
        }

        private void bStartSecondStage_Click(object sender, RoutedEventArgs e)
        {
            bStartFirstStage.IsEnabled = false;
            bStartSecondStage.IsEnabled = false;
            pbSecondStage.IsIndeterminate = true;
            tbSecondStage.Text = "";
            bgwSecondStage.RunWorkerAsync();
        }

        private void rhbManual_Click(object sender, RoutedEventArgs e)
        {
            // Builds the path from the folder of the executing assembly, so the PDF has to be
            // deployed under Views\CalibrationBox\Manuals next to it.
            string manualPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Views\CalibrationBox\Manuals\" + "Quickstart_calcCheck.pdf";
            // UseShellExecute opens the PDF with the system's default handler. If the file cannot
            // be opened, Process.Start throws and the log line below is not written.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(manualPath) { UseShellExecute = true });
            string fileName = Path.GetFileName(manualPath);
            logger.LogLine("Quickstart guide " + fileName + " opened", true);
        }
    }
}
