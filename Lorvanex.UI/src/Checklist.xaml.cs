/*
 * Drives a precalibration checklist panel with ten toggle switches (1–5 and 11–15) and their
 * comment boxes, hyperlinks that open PDF manuals stored beside the executable, a COM-port picker,
 * a background communication check and two save buttons. Show must run first, because it supplies
 * the logger and the button that opened the panel. The Loaded handler then finds the owning
 * CalibrationBoxZeroCalibration by walking up the parent chain. Each save writes switch states and
 * comments to the log as one text block, sets its saved flag, recolors both buttons and enables or
 * disables the parent's download button from those flags and the all-switches test. Switch clicks
 * turn three-state switches into two-state ones, and the chosen port feeds the shared CommsManager
 * that the communication check uses.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for Checklist.xaml
    /// </summary>
    public partial class Checklist : UserControl
    {
        /// <summary>
        /// Set by Show; every save and manual-opening handler logs through it, so they throw a null
        /// reference if Show was never called first.
        /// </summary>
        private Logger logger;
        /// <summary>
        /// Owning panel, found once in UserControl_Loaded; the save handlers and the folder dialog
        /// call into it, so they need Loaded to have run.
        /// </summary>
        private CalibrationBoxZeroCalibration parent;
        /// <summary>
        /// The button passed to Show as sender; the save handlers color it green or red to show the
        /// overall checklist state.
        /// </summary>
        private RadButton assignedButton;
        /// <summary>
        /// Runs the communication-quality check off the UI thread; its handlers are attached once
        /// in the constructor.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgwQualityCheck = new System.ComponentModel.BackgroundWorker();


        /// <summary>
        /// Each flag is set true by its own save handler and never cleared in this class;
        /// bSave1_Click needs both for green, bSave11_Click only its own.
        /// </summary>
        private bool wasDataSaved1 = false;
        private bool wasDataSaved11 = false;

        
        public Checklist()
        {
            InitializeComponent();

            // Texts are set here in code, and the save handlers copy lTitle*, lText1 and rhbText*
            // contents into the log, so editing these strings also changes the logged report,
            // including the line break inside lTitle1.
            this.lcomPort.Content = "COM port:";
            this.rhbManual.Content = "Quickstart guide";
            this.lTitle1.Content = "Precalibration\nchecks";
            this.lTitle1.FontWeight = System.Windows.FontWeights.Bold;
            this.rhbText1.Content = "Visual inspection";
            this.lText1.Content = "Visual inspection";
            this.lTitle2.Content = "Site inspection";
            this.lTitle2.FontWeight = System.Windows.FontWeights.Bold;
            
            this.rhbText2.Content = "Laptop Power Sufficient";
            this.lText2.Content = "Laptop Power Sufficient";

            this.rhbText3.Content = "RS485 connected";
            this.lText3.Content = "RS485 connected";

            this.rhbText4.Content = "Check communication";
            this.lText4.Content = "Check communication";
            this.bButton4.Content = "Check communication";

            this.rhbText5.Content = "Choose directory";
            this.lText5.Content = "Choose directory";
            this.bButton5.Content = "Choose directory";

            this.rhbText6.Content = "Cable check";
            this.lText6.Content = "Cable check";

            this.bSave1.Content = "Confirm and save";

            this.lTitle11.Content = "Connections";
            this.lTitle11.FontWeight = System.Windows.FontWeights.Bold;

            this.rhbText11.Content = "Sensors fitted to pipe";
            this.lText11.Content = "Sensors fitted to pipe";

            this.rhbText12.Content = "FGM 160 Powered on";
            this.lText12.Content = "FGM 160 Powered on";

            this.rhbText13.Content = "FGM 160 Inspected";
            this.lText13.Content = "FGM 160 Inspected";

            this.rhbText14.Content = "Cable Inspected";
            this.lText14.Content = "Cable Inspected";

            this.rhbText15.Content = "Cables connected securely";
            this.lText15.Content = "Cables connected securely";


            this.bSave11.Content = "Confirm and save";

            // Subscribed once here, so each RunWorkerAsync raises each handler a single time.
            bgwQualityCheck.DoWork += bgwQualityCheck_DoWork;
            bgwQualityCheck.RunWorkerCompleted += bgwQualityCheck_RunWorkerCompleted;


        }

        /// <summary>
        /// The cast throws if sender is not a RadButton; the button is kept so the saves can
        /// recolor it later.
        /// </summary>
        internal void Show(object sender, Logger logger)
        {
            this.Visibility = Visibility.Visible;
            this.assignedButton = (RadButton)sender;
            this.logger = logger;
            this.logger.LogLine("******Precalibration procedure showed*****", true);
        }

        /// <summary>
        /// True only when all ten switches are exactly true; a switch that is false or still null
        /// (undecided) makes it false. Example: nine switches on and switch 3 null gives false.
        /// </summary>
        private bool AreAllToogleButtonsAreChecked()
        {
            if (rtsbCheckbox1.IsChecked == true &&
                rtsbCheckbox2.IsChecked == true &&
                rtsbCheckbox3.IsChecked == true &&
                rtsbCheckbox4.IsChecked == true &&
                rtsbCheckbox5.IsChecked == true &&

                rtsbCheckbox11.IsChecked == true &&
                rtsbCheckbox12.IsChecked == true &&
                rtsbCheckbox13.IsChecked == true &&
                rtsbCheckbox14.IsChecked == true &&
                rtsbCheckbox15.IsChecked == true
                )
                return true;
            else
                return false;

        }

        /// <summary>
        /// Builds the report for the first group: the lTitle1 header with switch 1, then the
        /// lTitle2 header with switches 11–15, each as "label: state" followed by its comment line.
        /// A nullable IsChecked formats as True, False or nothing for null, e.g. "Visual
        /// inspection: True".
        /// </summary>
        private void bSave1_Click(object sender, RoutedEventArgs e)
        {
            string testText = "";
            testText += lTitle1.Content.ToString() + "\n";
            testText += String.Format("{0}: {1}\n", lText1.Content, rtsbCheckbox1.IsChecked);
            testText += "Comment: " + rwtbComment1.Text + "\n";
            testText += lTitle2.Content.ToString() + "\n";
            testText += String.Format("{0}: {1}\n", rhbText11.Content, rtsbCheckbox11.IsChecked);
            testText += "Comment: " + rwtbComment11.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText12.Content, rtsbCheckbox12.IsChecked);
            testText += "Comment: " + rwtbComment12.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText13.Content, rtsbCheckbox13.IsChecked);
            testText += "Comment: " + rwtbComment13.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText14.Content, rtsbCheckbox14.IsChecked);
            testText += "Comment: " + rwtbComment14.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText15.Content, rtsbCheckbox15.IsChecked);
            testText += "Comment: " + rwtbComment15.Text + "\n";


            logger.LogLine(testText, true);
            wasDataSaved1 = true;
            var needToCheck = AreAllToogleButtonsAreChecked();

            string color;
            // Green needs both save flags and all ten switches on. Example: pressing this before
            // bSave11 has ever been pressed gives red and disables the download button even with
            // every switch on.
            if (wasDataSaved1 && wasDataSaved11 && needToCheck == true)
            {
                color = "green";
                parent.bDownloadFgmData1.IsEnabled = true;
            }
            else
            {
                color = "red";
                parent.bDownloadFgmData1.IsEnabled = false;
            }
            // The pressed save button always turns green to mark it as saved; only assignedButton
            // carries the pass or fail color.
            this.parent.ChangeButtonColor((RadButton)sender, "green");
            this.parent.ChangeButtonColor(assignedButton, color);

        }

        /// <summary>
        /// Logs the same lines as bSave1_Click, plus the lTitle11 header with switches 2–5, so this
        /// one block covers all ten switches.
        /// </summary>
        private void bSave11_Click(object sender, RoutedEventArgs e)
        {
            string testText = "";
            testText += lTitle1.Content.ToString() + "\n";
            testText += String.Format("{0}: {1}\n", lText1.Content, rtsbCheckbox1.IsChecked);
            testText += "Comment: " + rwtbComment1.Text + "\n";

            testText += lTitle2.Content.ToString() + "\n";
            testText += String.Format("{0}: {1}\n", rhbText11.Content, rtsbCheckbox11.IsChecked);
            testText += "Comment: " + rwtbComment11.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText12.Content, rtsbCheckbox12.IsChecked);
            testText += "Comment: " + rwtbComment12.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText13.Content, rtsbCheckbox13.IsChecked);
            testText += "Comment: " + rwtbComment13.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText14.Content, rtsbCheckbox14.IsChecked);
            testText += "Comment: " + rwtbComment14.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText15.Content, rtsbCheckbox15.IsChecked);
            testText += "Comment: " + rwtbComment15.Text + "\n";

            testText += lTitle11.Content.ToString() + "\n";
            testText += String.Format("{0}: {1}\n", rhbText2.Content, rtsbCheckbox2.IsChecked);
            testText += "Comment: " + rwtbComment2.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText3.Content, rtsbCheckbox3.IsChecked);
            testText += "Comment: " + rwtbComment3.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText4.Content, rtsbCheckbox4.IsChecked);
            testText += "Comment: " + rwtbComment4.Text + "\n";
            testText += String.Format("{0}: {1}\n", rhbText5.Content, rtsbCheckbox5.IsChecked);
            testText += "Comment: " + rwtbComment5.Text + "\n";


            logger.LogLine(testText, true);
            wasDataSaved11 = true;
            var needToCheck = AreAllToogleButtonsAreChecked();
            
            string color;
            // Tests only this handler's own flag. Example: all ten switches on and this button
            // pressed once gives green and enables the download button even if bSave1 was never
            // pressed.
            if (wasDataSaved11 && needToCheck == true)
            {
                color = "green";
                parent.bDownloadFgmData1.IsEnabled = true;
            }
            else
            {
                color = "red";
                parent.bDownloadFgmData1.IsEnabled = false;
            }
            this.parent.ChangeButtonColor((RadButton)sender, "green");
            this.parent.ChangeButtonColor(assignedButton, color);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.parent == null)
            {
                // Expects a Grid inside a ScrollViewer; the two direct casts throw
                // InvalidCastException if either has another type, while the final "as" yields
                // null when the outer parent is not a CalibrationBoxZeroCalibration. The null
                // check limits the lookup to the first Loaded.
                this.parent = ((ScrollViewer)((Grid)this.Parent).Parent).Parent as CalibrationBoxZeroCalibration;
            }
        }

        private void rhbText1_Click(object sender, RoutedEventArgs e)
        {
            // The path starts from the folder of the running assembly, so the PDFs must sit under
            // Views\CalibrationBox\Manuals beside it. With UseShellExecute the file opens in the
            // default PDF viewer; if it cannot be opened, Process.Start throws and the log line is
            // skipped.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual1.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText2_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as rhbText1_Click, for Manual2.pdf.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual2.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText3_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual3.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if a check is still running, so the
        /// hyperlink, which stays clickable, starts none then; disabling bButton4 inside DoWork
        /// guards the button.
        /// </summary>
        private void rhbText4_Click(object sender, RoutedEventArgs e)
        {
            if (!bgwQualityCheck.IsBusy)
                bgwQualityCheck.RunWorkerAsync();
        }

        private void bgwQualityCheck_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // DoWork runs on a pool thread while the controls belong to the UI thread, so changes
            // go through the Dispatcher; BeginInvoke only queues them, so the check below may
            // start before the progress bar appears.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.pbQualityCheck.Visibility = Visibility.Visible;
                this.pbQualityCheck.IsIndeterminate = true;
                this.bButton4.IsEnabled = false;
            }));

            bool result;

            string maxErrorQualityIndex;
            bool wasCommunicationOk;

            // Uses the port held by CommsManager.Instance, set in cboPort_SelectionChanged. Only
            // the bool result is kept; the two out values are discarded and the remaining
            // arguments are passed as they stand.
            result = FGM160Funcs.IsCommunicationQualityOk(logger, CommsManager.Instance, 
                                                            out wasCommunicationOk, 
                                                            out maxErrorQualityIndex, 
                                                            10, 
                                                            0.85, 
                                                            "tbInstallationDate",
                                                            121212f);
            // An exception from the check is not lost: BackgroundWorker catches it and passes it
            // to RunWorkerCompleted as e.Error.
            e.Result = result;
        }

        private void bgwQualityCheck_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.pbQualityCheck.Visibility = Visibility.Hidden;
                this.pbQualityCheck.IsIndeterminate = false;
                // Result is read only when Error is null, because reading it after a failed run
                // throws; a failed check leaves switch 4 off. The button is re-enabled in the same
                // queued step, so a new check can start afterwards.
                this.rtsbCheckbox4.IsChecked = e.Error == null && (bool)e.Result;
                this.bButton4.IsEnabled = true;
            }));
        }

        private void rhbText5_Click(object sender, RoutedEventArgs e)
        {
            RadOpenFolderDialog openFolderDialog = new RadOpenFolderDialog();
            openFolderDialog.Owner = this;
            openFolderDialog.ShowDialog();
            openFolderDialog.Multiselect = false;
            openFolderDialog.RestoreDirectory = true;
            // Only a confirmed choice is used: the path becomes the parent's output folder and
            // switch 5 is turned on. Cancelling changes nothing, so switch 5 keeps its previous
            // state.
            if (openFolderDialog.DialogResult == true)
            {
                string selectedPath = openFolderDialog.FileName;
                this.parent.SetOutputFolder(selectedPath);
                this.rtsbCheckbox5.IsChecked = true;
            }
        }

        private void rhbText6_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as rhbText1_Click, for Manual6.pdf.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual6.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText11_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the second group, here Manual11.pdf; the handlers below follow it
            // for Manual12 to Manual16.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual11.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText12_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual12.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText13_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual13.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText14_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual14.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText15_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual15.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        private void rhbText16_Click(object sender, RoutedEventArgs e)
        {
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual16.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);
        }

        /// <summary>
        /// Recomputed on every change of a switch: bSave11 stays disabled while any of the ten
        /// switches is null. False counts as an answer, so switch 12 off still allows saving, while
        /// switch 12 null blocks it.
        /// </summary>
        private void rtsbCheckbox_Checked_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.rtsbCheckbox1.IsChecked == null ||
                this.rtsbCheckbox11.IsChecked == null ||
                this.rtsbCheckbox12.IsChecked == null ||
                this.rtsbCheckbox13.IsChecked == null ||
                this.rtsbCheckbox14.IsChecked == null ||
                this.rtsbCheckbox15.IsChecked == null ||
                this.rtsbCheckbox2.IsChecked == null ||
                this.rtsbCheckbox3.IsChecked == null ||
                this.rtsbCheckbox4.IsChecked == null ||
                this.rtsbCheckbox5.IsChecked == null)
            {
                this.bSave11.IsEnabled = false;
                return;
            }

            this.bSave11.IsEnabled = true;
        }

        /// <summary>
        /// Converts a switch still in three-state mode into a plain two-state switch on its click,
        /// mapping the value it sees: false becomes true, null becomes false, true stays true. Once
        /// IsThreeState is false all three tests fail, so later clicks are left to the normal
        /// toggle and this handler never returns a switch to null.
        /// </summary>
        private void rtsbCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (((RadToggleSwitchButton)sender).IsThreeState == true)
            {
                if (((RadToggleSwitchButton)sender).IsChecked == false)
                {
                    ((RadToggleSwitchButton)sender).IsChecked = true;
                    ((RadToggleSwitchButton)sender).IsThreeState = false;
                    // Each branch returns right after changing IsChecked and IsThreeState, so a
                    // switch handled by one branch is not re-tested by the later ones.
                    return;
                }
            }
            if (((RadToggleSwitchButton)sender).IsThreeState == true)
            {
                if (((RadToggleSwitchButton)sender).IsChecked == null)
                {
                    ((RadToggleSwitchButton)sender).IsChecked = false;
                    ((RadToggleSwitchButton)sender).IsThreeState = false;
                    return;
                }
            }
            if (((RadToggleSwitchButton)sender).IsThreeState == true)
            {
                if (((RadToggleSwitchButton)sender).IsChecked == true)
                {
                    ((RadToggleSwitchButton)sender).IsChecked = true;
                    ((RadToggleSwitchButton)sender).IsThreeState = false;
                    return;
                }
            }
        }

        private void cboPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Writes the selection to the main window setting and to the CommsManager together, so
            // both use the same port. The cast requires string items and yields null when the
            // selection is cleared.
            MainWindow._MainWindow.arc.ComPort = (string)this.cboPort.SelectedItem;
            CommsManager.Instance.PortName = (string)this.cboPort.SelectedItem;
        }

        private void cboPort_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the list first so that the saved port can be matched as an item; setting
            // SelectedItem then fires SelectionChanged, which writes the same name back to both
            // stores. An empty saved port leaves nothing selected.
            CommsManager.Instance.SetPortNameValues(cboPort);

            if (this.cboPort != null)
            {
                if (!string.IsNullOrEmpty(MainWindow._MainWindow.arc.ComPort))
                {
                    this.cboPort.SelectedItem = MainWindow._MainWindow.arc.ComPort;
                }
            }
        }

        private void rhbManual_Click(object sender, RoutedEventArgs e)
        {
            // Same path pattern as the manuals, but opens the quickstart PDF and logs it as a
            // quickstart guide.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Quickstart_checklist.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Quickstart guide " + fileName + " opened", true);
        }

        private void rhbText4Info_Click(object sender, RoutedEventArgs e)
        {
            // Info link for item 4, opening Manual4.pdf, while rhbText4_Click itself starts the
            // communication check.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual4.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);


        }

        private void rhbText5Info_Click(object sender, RoutedEventArgs e)
        {
            // Likewise for item 5: Manual5.pdf here, while rhbText5_Click opens the folder dialog.
            string manual = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Views\\CalibrationBox\\Manuals\\Manual5.pdf";
            Process.Start(new ProcessStartInfo(manual) { UseShellExecute = true });
            var fileName = System.IO.Path.GetFileName(manual);
            this.logger.LogLine("Manual " + fileName + " opened", true);

        }
    }
}
