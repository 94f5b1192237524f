using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for CalibrationBoxZeroCalibration.xaml: the Zero Cal Box procedure. Each
    /// button on the left shows its step alone and hands it the shared logger; the steps colour
    /// their button with the result and unlock the next step's button themselves.
    /// </summary>
    public partial class CalibrationBoxZeroCalibration : UserControl
    {
        /// <summary>
        /// The folder chosen in the checklist, ending with a separator. Every step saves its files
        /// here.
        /// </summary>
        public string outputFolder = FileHelper.AssemblyDirectory + "\\_Logs\\";

        /// <summary>
        /// The program's own copy of the session's files under Temp, ending with a separator. The
        /// calibration step looks here for the first download's .calval file.
        /// </summary>
        public string outputFolderTemp = FileHelper.AssemblyDirectory + "\\Temp\\";

        private Logger logger;
        private StateMemory stateMemory;
        private string stateFile = FileHelper.AssemblyDirectory + "\\Temp\\calboxStateMemory.txt";

        /// <summary>
        /// The last colour given to each button, read by the report.
        /// </summary>
        private Dictionary<RadButton, string> results = new Dictionary<RadButton, string>();

        public CalibrationBoxZeroCalibration()
        {
            InitializeComponent();

            bChecklist.Content = "Precalibration checklist";
            bDownloadFgmData1.Content = "Download FGM160 data";
            bUpdateFirmware.Content = "Firmware update";
            bCalibration.Content = "Calibration";
            bUploadCalibrationValues.Content = "Upload calibration values";
            bDownloadFgmData3.Content = "Download calibrated FGM160 data";
            bCalcCheck.Content = "Calculation check";
            bReport.Content = "Report";
        }

        /// <summary>
        /// The first call starts the procedure's log and state file, and takes back the output
        /// folders of the last session if its folder still exists. Later calls keep the procedure
        /// as it is.
        /// </summary>
        public void SetupScreen()
        {
            if (logger != null)
            {
                return;
            }

            logger = new Logger(FileHelper.AssemblyDirectory + string.Format("\\_Logs\\calbox log-{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now));
            stateMemory = new StateMemory(logger, FileHelper.AssemblyDirectory + "\\Temp\\");
            if (File.Exists(stateFile))
            {
                stateMemory.SetFilePath(stateFile);
                if (Directory.Exists(stateMemory.GetOutputFolderPath()))
                {
                    outputFolder = stateMemory.GetOutputFolderPath();
                    outputFolderTemp = stateMemory.GetTempFolderPath();
                    logger.ChangeLogFilePath(outputFolder.TrimEnd('\\'));
                }
            }
        }

        /// <summary>
        /// Called by the checklist with the chosen folder. The session gets a new temp folder, the
        /// log moves next to the results and both folders are saved in the state file.
        /// </summary>
        public void SetOutputFolder(string path)
        {
            outputFolder = path + "\\";
            outputFolderTemp = FileHelper.AssemblyDirectory + string.Format("\\Temp\\{0:yyyyMMdd_HHmmss}\\", DateTime.Now);
            Directory.CreateDirectory(outputFolderTemp);
            logger.ChangeLogFilePath(path);
            stateMemory.CreateFile(stateFile, outputFolderTemp, outputFolder);
        }

        /// <summary>
        /// "green" marks a passed step, "red" a failed one and "white" one started again.
        /// </summary>
        public void ChangeButtonColor(RadButton button, string color)
        {
            button.Background = (Brush)new BrushConverter().ConvertFromString(color);
            results[button] = color;
        }

        /// <summary>
        /// Hides every step, so the one shown next is the only one visible.
        /// </summary>
        private void HideSteps()
        {
            foreach (UIElement child in gSteps.Children)
            {
                if (child is UserControl)
                {
                    child.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void bChecklist_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            ChecklistUserControl.Show(sender, logger);
        }

        private void bDownloadFgmData1_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            DownloadFgmData1UserControl.Show(sender, logger);
            // The files go to "before" in both folders, as UploadFirmware does for the second
            // download with "afterFWUpload".
            DownloadFgmData1UserControl.SetOutputFolder(outputFolderTemp + "before\\", outputFolder + "before\\", out string logText, out bool wasSuccessful);
        }

        private void bUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            UploadFirmwareUserControl.Show(sender, logger);
        }

        private void bCalibration_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            CalibrationUserControl.Show(sender, logger);
        }

        private void bUploadCalibrationValues_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            UploadCalibrationValuesUserControl.Show(sender, logger);
        }

        private void bDownloadFgmData3_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            DownloadFgmData3UserControl.Show(sender, logger);
            DownloadFgmData3UserControl.SetOutputFolder(outputFolderTemp + "afterCalibration\\", outputFolder + "afterCalibration\\", out string logText, out bool wasSuccessful);
        }

        private void bCalcCheck_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            CalcCheckUserControl.Show(sender, logger);
        }

        /// <summary>
        /// Writes the procedure's summary into the output folder, each step's result and every file
        /// saved there (the log among them), and opens it.
        /// </summary>
        private void bReport_Click(object sender, RoutedEventArgs e)
        {
            HideSteps();
            string reportFile = outputFolder + string.Format("report-{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now);
            using (StreamWriter sw = File.CreateText(reportFile))
            {
                foreach (RadButton step in new RadButton[] { bChecklist, bDownloadFgmData1, bUpdateFirmware, UploadFirmwareUserControl.bDownloadFgmData2,
                    bCalibration, bUploadCalibrationValues, bDownloadFgmData3, bCalcCheck })
                {
                    results.TryGetValue(step, out string color);
                    // The button texts may hold line breaks, so they are joined into one line.
                    sw.WriteLine("{0}: {1}", string.Join(" ", step.Content.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)),
                        color == "green" ? "passed" : color == "red" ? "failed" : "not finished");
                }
                sw.WriteLine();
                foreach (string file in Directory.GetFiles(outputFolder, "*", SearchOption.AllDirectories))
                {
                    sw.WriteLine(file);
                }
            }
            logger.LogLine("Report saved: " + reportFile);
            ChangeButtonColor(bReport, "green");
            Process.Start(new ProcessStartInfo(reportFile) { UseShellExecute = true });
        }
    }
}
