/*
 * Hosts a calibration wizard in which a communication check, an upload of flowmeter data, three
 * test stages and a final save unlock one another in order. Each long step runs on its own
 * BackgroundWorker. The worker's result decides which step buttons SetEnableStatusOfControls turns
 * on next. The Calbox object carries the shared state between steps: sensor type, cable length,
 * port, whether communication works, and the parsed flowmeter parameters. Show must be called
 * before any step, because it supplies the logger, and the Loaded handler resolves the parent
 * view. The third stage reads the calibration registers, writes them to two output folders and
 * verifies both files against the device.
 */
namespace Lorvanex.UI;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Threading;
using Lorvanex.Utils;
using Microsoft.Win32;
using Telerik.Windows.Controls;

/// <summary>
///     Interaction logic for Calibration.xaml
/// </summary>
public partial class Calibration
{
    /// <summary>
    /// Holds the user inputs, the port and the communication flag that every handler reads to
    /// decide which step buttons may be enabled.
    /// </summary>
    public CalibrationCalBox Calbox = new CalibrationCalBox();
    private readonly BackgroundWorker bgwQualityCheck = new BackgroundWorker();
    private readonly BackgroundWorker bgwUploadDataFromFgm = new BackgroundWorker();
    private readonly BackgroundWorker bgwFirstStage = new BackgroundWorker();
    private readonly BackgroundWorker bgwSecondStage = new BackgroundWorker();
    private readonly BackgroundWorker bgwThirdStage = new BackgroundWorker();
    private string path1 = FileHelper.AssemblyDirectory + "\\_Logs\\";
    private string path2 = FileHelper.AssemblyDirectory + "\\_Logs\\";

    public Calibration()
    {
        this.InitializeComponent();
        this.rhbManual.Content = "Quickstart guide";
        this.lTitle.Content = "Calibration";
        this.lTitle.FontWeight = System.Windows.FontWeights.Bold;
        this.lCableLength.Content = "FGM 160 Cable Length (metres)";
        this.lSensorType.Content = "Transducer version";
        this.lCalboxComport.Content = "Calbox COM port";
        this.rhbComCheck.Content = "Check communication";
        this.bComCheck.Content = "Check communication";
        this.rhbUploadDataFromFGM.Content = "Upload data from flowmeter";
        this.bUploadDataFromFGM.Content = "Upload data from flowmeter";
        this.rhbFirstStage.Content = "Run first stage";
        this.bFirstStage.Content = "Initialization and Stabilization";
        this.rhbSecondStage.Content = "Run second stage";
        this.bSecondStage.Content = "Cable Loop back Test";
        this.rhbThirdStage.Content = "Run third stage";
        this.bThirdStage.Content = "Transducer Test";
        this.rhbSaveResults.Content = "Save results";
        this.bSaveResults.Content = "Save results";
        this.cbSensorType.ItemsSource = Enum.GetValues(typeof(CalibrationCalBox.SensorType)).Cast<CalibrationCalBox.SensorType>();
        this.SetEnableStatusOfControls(false, false, false, false, false, false);
        this.bgwQualityCheck.DoWork += this.bgwQualityCheck_DoWork;
        this.bgwQualityCheck.RunWorkerCompleted += this.bgwQualityCheck_RunWorkerCompleted;
        this.bgwUploadDataFromFgm.DoWork += this.bgwUploadDataFromFgm_DoWork;
        this.bgwUploadDataFromFgm.RunWorkerCompleted += this.bgwUploadDataFromFgm_RunWorkerCompleted;
        this.bgwFirstStage.DoWork += this.bgwFirstStage_DoWork;
        this.bgwFirstStage.RunWorkerCompleted += this.bgwFirstStage_RunWorkerCompleted;
        this.bgwSecondStage.DoWork += this.bgwSecondStage_DoWork;
        this.bgwSecondStage.RunWorkerCompleted += this.bgwSecondStage_RunWorkerCompleted;
        this.bgwThirdStage.DoWork += this.bgwThirdStage_DoWork;
        this.bgwThirdStage.RunWorkerCompleted += this.bgwThirdStage_RunWorkerCompleted;
    }

    /// <summary>
    /// Found in UserControl_Loaded by walking up the visual tree; handlers use it to recolour the
    /// launching button and to reach the output folders.
    /// </summary>
    private CalibrationBoxZeroCalibration parent;
    /// <summary>
    /// The button passed to Show; the parent colours it white whenever a setting changes or a step
    /// starts, and green only after the third stage succeeds.
    /// </summary>
    private RadButton assignedButton;
    private Logger logger;
    /// <summary>
    /// Filled by the third stage as "name;value;address" lines and written out again by the Save
    /// results step.
    /// </summary>
    private string[] calibrationAndOtherCalboxData;
    /// <summary>
    /// Carries the outcome of ReadFGMDataFromFile, run on the UI thread, into the upload worker,
    /// which chains further reads onto it and resets it to false afterwards.
    /// </summary>
    private bool result;

    /// <summary>
    /// Must run before any step handler that uses the logger; it also passes the logger on to
    /// Calbox so that device calls log to the same place.
    /// </summary>
    internal void Show(object sender, Logger logger)
    {
        this.Visibility = Visibility.Visible;
        this.assignedButton = (RadButton)sender;
        this.logger = logger;
        logger.LogLine($"******{this.assignedButton.Content} showed*****");
        this.Calbox.logger = logger;
    }

    private void cbSensorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The combo holds boxed SensorType values, so the cast stores the enum's integer value.
        this.Calbox.sensorType = (int)((RadComboBox)sender).SelectedItem;
        this.logger.LogLine($"Selected type of sensor: {((RadComboBox)sender).SelectedItem} ({this.Calbox.sensorType})");

        // Uploading needs both the user inputs and a passed communication check, while the check
        // itself needs only a port whose name contains "COM". Changing the sensor type therefore
        // never enables a later stage; it sends the user back to the upload step.
        bool isUserChoiceCompleted = this.Calbox.AreUserInputsChosen();
        bool isComCompleted = this.Calbox.calBoxComPort.PortName.Contains("COM");
        bool isCommWorking = this.Calbox.isComPortWorking;
        if (isUserChoiceCompleted && isCommWorking)
        {
            this.SetEnableStatusOfControls(isComCompleted, true, false, false, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(isComCompleted, false, false, false, false, false);
        }
    }

    /// <summary>
    /// Each flag drives a pair of controls, the "rhb" button and the "b" button for the same step,
    /// so both always share one enabled state. The six flags follow the step order: communication
    /// check, upload, first, second and third stage, and save.
    /// </summary>
    private void SetEnableStatusOfControls(bool rhbComCheckStatus, bool rhbUploadDataFromFgmStatus, bool rhbFirstStageStatus, bool rhbSecondStageStatus, bool rhbThirdStageStatus, bool rhbSaveResultsStatus)
    {
        this.rhbComCheck.IsEnabled = rhbComCheckStatus;
        this.rhbUploadDataFromFGM.IsEnabled = rhbUploadDataFromFgmStatus;
        this.rhbFirstStage.IsEnabled = rhbFirstStageStatus;
        this.rhbSecondStage.IsEnabled = rhbSecondStageStatus;
        this.rhbThirdStage.IsEnabled = rhbThirdStageStatus;
        this.rhbSaveResults.IsEnabled = rhbSaveResultsStatus;

        this.bComCheck.IsEnabled = rhbComCheckStatus;
        this.bUploadDataFromFGM.IsEnabled = rhbUploadDataFromFgmStatus;
        this.bFirstStage.IsEnabled = rhbFirstStageStatus;
        this.bSecondStage.IsEnabled = rhbSecondStageStatus;
        this.bThirdStage.IsEnabled = rhbThirdStageStatus;
        this.bSaveResults.IsEnabled = rhbSaveResultsStatus;
    }

    /// <summary>
    /// Each toggle receives the negation of its argument, and a null argument stays null. This
    /// matches the convention used elsewhere: unchecked means passed, checked means failed and null
    /// means running.
    /// </summary>
    private void SetStatusOfToggleButtons(bool? tbUploadDataFromFgmStatus, bool? tbFirstStageStatus, bool? tbSecondStageStatus, bool? tbThirdStageStatus, bool? tbSaveResultsStatus)
    {
        this.tbComCheck.IsChecked = !tbUploadDataFromFgmStatus;
        this.tbFirstStage.IsChecked = !tbFirstStageStatus;
        this.tbSecondStage.IsChecked = !tbSecondStageStatus;
        this.tbThirdStage.IsChecked = !tbThirdStageStatus;
        this.tbSaveResults.IsChecked = !tbSaveResultsStatus;
    }

    private void nudCableLength_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
    {
        // Value changes can fire before Show has supplied the logger, for example while the
        // initial value is being applied, so those early events are ignored.
        if (this.logger == null)
        {
            return;
        }

        this.Calbox.cableLength = (float)((RadNumericUpDown)sender).Value.Value;
        this.logger.LogLine($"Selected cable length: {this.Calbox.cableLength}");
        // Any change to a setting clears the green "completed" colour, because earlier calibration
        // results no longer match the inputs.
        this.parent.ChangeButtonColor(this.assignedButton, "white");

        bool isUserChoiceCompleted = this.Calbox.AreUserInputsChosen();
        bool isComCompleted = this.Calbox.calBoxComPort.PortName.Contains("COM");
        bool isCommWorking = this.Calbox.isComPortWorking;

        if (isUserChoiceCompleted && isCommWorking)
        {
            this.SetEnableStatusOfControls(isComCompleted, true, false, false, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(isComCompleted, false, false, false, false, false);
        }
    }

    private void cboPort_DropDownOpened(object sender, EventArgs e)
    {
        // This counter is local and starts at zero on every call, so the check below always passes
        // and the first port is selected each time the list opens.
        int num_of_opens = 0;

        ((RadComboBox)sender).Items.Clear();

        // The list is rebuilt on every open, so ports plugged in after the view appeared still
        // show up.
        foreach (string string_port_name in SerialPort.GetPortNames())
        {
            ((RadComboBox)sender).Items.Add( string_port_name);
        }

        if (num_of_opens < 1)
        {
            ((RadComboBox)sender).SelectedIndex = (((RadComboBox)sender).Items.Count > 0) ? 0 : -1;
        }
    }

    private void cboPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        string string_selected_port_name = (string)((RadComboBox)sender).SelectedItem;
        // A null selection, for example while the list is empty, leaves the port previously set on
        // Calbox unchanged.
        if (string_selected_port_name != null)
        {
            this.Calbox.SetPortName(string_selected_port_name);
        }

        this.parent.ChangeButtonColor(this.assignedButton, "white");

        bool isUserChoiceCompleted = this.Calbox.AreUserInputsChosen();
        bool isComCompleted = this.Calbox.calBoxComPort.PortName.Contains("COM");
        bool isCommWorking = this.Calbox.isComPortWorking;

        if (isUserChoiceCompleted && isCommWorking)
        {
            this.SetEnableStatusOfControls(isComCompleted, true, false, false, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(isComCompleted, false, false, false, false, false);
        }
    }

    private void rhbComCheck_Click(object sender, RoutedEventArgs e)
    {
        this.logger.LogLine("Com check started");
        // Null puts the toggle into its "in progress" state; the completion handler later sets it
        // to false on success or true on failure.
        this.tbComCheck.IsChecked = null;
        // All steps stay disabled while the check runs, so no other serial operation can start
        // alongside it.
        this.SetEnableStatusOfControls(false, false, false, false, false, false);
        this.parent.ChangeButtonColor(this.assignedButton, "white");
        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Is laptop connected to FlareCal?", "FlareCal connection", System.Windows.Forms.MessageBoxButtons.YesNo);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            this.logger.LogLine("User confirmed that laptop is connected to FlareCal");
            this.bgwQualityCheck.RunWorkerAsync();
        }
        else
        {
            this.logger.LogLine("User did NOT confirm that laptop is connected to FlareCal");
            // Declining re-enables only the check button; all later steps stay locked.
            this.SetEnableStatusOfControls(true, false, false, false, false, false);
        }
    }

    private void bgwQualityCheck_DoWork(object sender, DoWorkEventArgs e)
    {
        // DoWork runs off the UI thread, so the control changes are queued to the dispatcher
        // rather than made directly.
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.tbComCheck.Visibility = Visibility.Hidden;
        this.pbQualityCheck.Visibility = Visibility.Visible;
        this.pbQualityCheck.IsIndeterminate = true;
    }));
        bool result, resultReadingQuality;
        string log;
        // Only the boolean return is kept; the reading-quality flag and the log text produced by
        // the check are discarded.
        result = FGM160Funcs.IsCommunicationQualityOk(this.logger, this.Calbox.calBoxComPort, out resultReadingQuality, out log, 5, 0.75, "iChirp_T", 1024);
        e.Result = result;
    }

    private void bgwQualityCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // RunWorkerCompleted is raised on the UI thread, because the worker was started from a
        // click handler, so this BeginInvoke only queues the update.
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.pbQualityCheck.Visibility = Visibility.Hidden;
        this.tbComCheck.Visibility = Visibility.Visible;
        this.pbQualityCheck.IsIndeterminate = false;
        // The short-circuit matters: reading e.Result when e.Error is set rethrows the worker's
        // exception, so Result is read only when no error occurred.
        this.tbComCheck.IsChecked = e.Error != null || (bool)e.Result == false;
    }));

        if (e.Error == null && (bool)e.Result)
        {
            // Other handlers read this flag to decide whether the upload step may be enabled.
            this.Calbox.isComPortWorking = true;
        }
        else
        {
            this.Calbox.isComPortWorking = false;
        }

        if (this.Calbox.AreUserInputsChosen() && this.Calbox.isComPortWorking)
        {
            // The communication check button stays enabled whatever the outcome, so the check can
            // be repeated.
            this.SetEnableStatusOfControls(true, true, false, false, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(true, false, false, false, false, false);
        }

        this.logger.LogLine("Com check finished");
    }

    private void rhbUploadDataFromFGM_Click(object sender, RoutedEventArgs e)
    {
        // A second click while the worker is still running is ignored, because RunWorkerAsync
        // would throw on a busy worker.
        if (this.bgwUploadDataFromFgm.IsBusy)
        {
            return;
        }

        this.logger.LogLine("Upload data from FGM started");
        this.tbUploadDataToFgm.IsChecked = null;
        this.parent.ChangeButtonColor(this.assignedButton, "white");
        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Is the laptop connected and transducers installed on to the FlareCal?", "FlareCal connection", System.Windows.Forms.MessageBoxButtons.YesNo);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            this.logger.LogLine("User confirmed that the laptop connected and transducers installed on to the FlareCal");
            // Reading the flowmeter file happens here on the UI thread, before the worker starts,
            // because it may show a message box and a file dialog.
            this.result = this.ReadFGMDataFromFile();
            this.bgwUploadDataFromFgm.RunWorkerAsync();
        }
        else
        {
            this.logger.LogLine("User did NOT confirm that the laptop connected and transducers installed on to the FlareCal");
        }
    }

    private void bgwUploadDataFromFgm_DoWork(object sender, DoWorkEventArgs e)
    {
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.tbUploadDataToFgm.Visibility = Visibility.Hidden;
        this.pbUploadDataToFgm.Visibility = Visibility.Visible;
        this.pbUploadDataToFgm.IsIndeterminate = true;
    }));
        // Each read runs only if everything before it succeeded, because && short-circuits. The
        // three parameter readers return true whenever they do not throw, so a missing parameters
        // file surfaces as e.Error in the completion handler.
        this.result = this.result && this.ReadMonitoringDataFromFile();
        this.result = this.result && this.ReadRegistersLimitsFromFile();
        this.result = this.result && this.ReadCableDelaysFromFile();
        // The final step sends the collected values to the calbox; the argument false is passed
        // through unchanged.
        this.result = this.result && this.Calbox.TransferValuesFromFgmToCalbox(false);
        DelayAction(
          5000,
          new Action(() =>
    {
        this.tbUploadDataToFgm.IsChecked = this.result == false;
    }));
        e.Result = this.result;
        // Resetting here means the next upload starts again from a fresh flowmeter-file read.
        this.result = false;
    }

    private void bgwUploadDataFromFgm_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Order matters: e.Result is only unboxed when no exception was captured.
        bool isResultOk = e.Error == null && (bool)e.Result;

        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.pbUploadDataToFgm.Visibility = Visibility.Hidden;
        this.tbUploadDataToFgm.Visibility = Visibility.Visible;

        this.pbUploadDataToFgm.IsIndeterminate = false;
        this.tbUploadDataToFgm.IsChecked = isResultOk == false;
    }));

        // The non-short-circuit & still calls AreUserInputsChosen when the upload failed; the
        // result is the same as with &&.
        if (this.Calbox.AreUserInputsChosen() & isResultOk)
        {
            // The upload button's own enabled state follows isResultOk. After a failure it stays
            // disabled until a new communication check or a settings change turns it back on.
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, isResultOk, true, false, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, isResultOk, false, false, false, false);
        }

        this.logger.LogLine("Upload data from FGM finished");
    }

    private bool ReadMonitoringDataFromFile()
    {
        logger.LogLine("Try to read monitoring parameters from file");
        // The three readers each load the same parameters file from the executable's folder and
        // hand the whole text to a different Calbox parser. A missing file throws and is not
        // caught here.
        string content = File.ReadAllText(FileHelper.AssemblyDirectory + "\\calboxParameters.calboxpars");
        Calbox.GetMonitoringParametersFromText(content);
        return true;
    }

    private bool ReadRegistersLimitsFromFile()
    {
        logger.LogLine("Try to read limits parameters from file");
        string content = File.ReadAllText(FileHelper.AssemblyDirectory + "\\calboxParameters.calboxpars");
        Calbox.GetLimitsParametersFromText(content);
        return true;
    }

    private bool ReadCableDelaysFromFile()
    {
        logger.LogLine("Try to read cable delays from file");
        string content = File.ReadAllText(FileHelper.AssemblyDirectory + "\\calboxParameters.calboxpars");
        Calbox.GetCableDelaysFromText(content);
        return true;
    }

    /// <summary>
    /// Looks for flowmeter values in the "before" subfolder of the parent's temporary output folder
    /// and, if none are found, lets the user pick a file. It succeeds only when the parser returns
    /// at least one parameter.
    /// </summary>
    private bool ReadFGMDataFromFile()
    {
        bool wasSuccessful = false;
        logger.LogLine("Try to read FGM data from file");
        string path = parent.outputFolderTemp;
        // Appended with no separator, so the result is a proper subfolder only if outputFolderTemp
        // already ends with a path separator.
        path += "before";
        string[] fileFromFgm = Array.Empty<string>();
        if (Directory.Exists(path))
        {
            fileFromFgm = Directory.GetFiles(path, "*.calval");
        }

        if (fileFromFgm.Length > 0)
        {
            // Only the first .calval file returned is used; any other files in the folder are
            // ignored.
            logger.LogLine("File was found: " + fileFromFgm[0]);
            string content = File.ReadAllText(fileFromFgm[0]);
            Calbox.parametersFromFgm = Calbox.GetFgmParametersFromText(content);
            if (Calbox.parametersFromFgm.Count > 0)
            {
                wasSuccessful = true;
            }
        }
        else
        {
            logger.LogLine("File with values from FGM not found");
            MessageBoxResult result = MessageBox.Show("File with values from FGM not found. Please choose the file.");
            string initialPath = FileHelper.AssemblyDirectory + "\\_Logs";
            // The filter has an empty description, so the dialog shows only the "*.calval"
            // pattern. Cancelling leaves wasSuccessful false and the upload fails.
            System.Windows.Forms.OpenFileDialog opd = new System.Windows.Forms.OpenFileDialog { InitialDirectory = initialPath, Filter = "|*.calval", DefaultExt = "calval" };
            if (opd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                logger.LogLine("User chose file with values from FGM manually: " + opd.FileName);
                string content = File.ReadAllText(opd.FileName);
                Calbox.parametersFromFgm = Calbox.GetFgmParametersFromText(content);
                if (Calbox.parametersFromFgm.Count > 0)
                {
                    wasSuccessful = true;
                }
            }
        }

        return wasSuccessful;
    }

    private void rhbFirstStage_Click(object sender, RoutedEventArgs e)
    {
        if (this.bgwFirstStage.IsBusy)
        {
            return;
        }

        this.logger.LogLine("Initialization and Stabilization started");
        this.tbFirstStage.IsChecked = null;
        this.parent.ChangeButtonColor(this.assignedButton, "white");
        // The first stage asks for no confirmation, unlike the other stages, and starts the worker
        // at once.
        this.bgwFirstStage.RunWorkerAsync();
    }

    private void bgwFirstStage_DoWork(object sender, DoWorkEventArgs e)
    {
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.tbFirstStage.Visibility = Visibility.Hidden;
        this.pbFirstStage.Visibility = Visibility.Visible;
        this.pbFirstStage.IsIndeterminate = true;
    }));

        bool result = false;
        // The three first-stage calls run in sequence, and each runs only if the one before it
        // returned true: the clock update with the current local time, then the password update,
        // then the stability check.
        result = this.Calbox.UpdateRTCValues(DateTime.Now);
        if (result)
        {
            result = result && this.Calbox.UpdatePasswordValue();
        }

        if (result)
        {
            result = result && this.Calbox.IsEnvStable();
        }

        e.Result = result;
    }

    private void bgwFirstStage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        bool isResultOk = e.Error == null && (bool)e.Result;

        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.pbFirstStage.Visibility = Visibility.Hidden;
        this.tbFirstStage.Visibility = Visibility.Visible;

        this.pbFirstStage.IsIndeterminate = false;
        this.tbFirstStage.IsChecked = isResultOk == false;
    }));

        if (this.Calbox.AreUserInputsChosen() & isResultOk)
        {
            // Success unlocks the second stage; the first stage stays enabled either way so it can
            // be repeated.
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, true, false, false);
        }
        else
        {
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, false, false, false);
        }

        if (isResultOk)
        {
            MessageBox.Show("Initialization and Stabilization: successful");
        }
        else
        {
            MessageBox.Show("Initialization and Stabilization: unsuccessful");
        }

        this.logger.LogLine("Initialization and Stabilization stage finished");
    }

    private void rhbSecondStage_Click(object sender, RoutedEventArgs e)
    {
        if (this.bgwSecondStage.IsBusy)
        {
            return;
        }

        this.logger.LogLine("Cable Loop back Test stage started");
        this.tbSecondStage.IsChecked = null;
        this.parent.ChangeButtonColor(this.assignedButton, "white");
        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Are cables from sensor UP to cable test UP and sensor DN to cable test DN connected?", "FlareCal connection", System.Windows.Forms.MessageBoxButtons.YesNo);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            this.logger.LogLine("User confirmed that cables from sensor UP to cable test UP and sensor DN to cable test DN are connected");
            this.bgwSecondStage.RunWorkerAsync();
        }
        else
        {
            this.logger.LogLine("User did NOT confirm that cables from sensor UP to cable test UP and sensor DN to cable test DN are connected");
        }
    }

    private void bgwSecondStage_DoWork(object sender, DoWorkEventArgs e)
    {
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.tbSecondStage.Visibility = Visibility.Hidden;
        this.pbSecondStage.Visibility = Visibility.Visible;
        this.pbSecondStage.IsIndeterminate = true;
    }));

        bool result = true;
        bool readingQuality;
        string log;

        // The stage is two writes to iTest_Num, first 22 and then 24. Each write counts only
        // through its readingQuality out value, and each is followed by isTestFinished on the same
        // register with 0. Any false skips every later step.
        FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 22 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
        result &= readingQuality;
        result = result && this.Calbox.isTestFinished("iTest_Num", 0);
        if (result)
        {
            FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 24 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
            result &= readingQuality;
        }

        if (result)
        {
            result = result && this.Calbox.isTestFinished("iTest_Num", 0);
        }

        e.Result = result;
    }

    private void bgwSecondStage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        bool isResultOk = e.Error == null && (bool)e.Result;

        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.pbSecondStage.Visibility = Visibility.Hidden;
        this.tbSecondStage.Visibility = Visibility.Visible;
        this.pbSecondStage.IsIndeterminate = false;
        this.tbSecondStage.IsChecked = isResultOk == false;
    }));

        if (this.Calbox.AreUserInputsChosen() & isResultOk)
        {
            // Passing the loop-back test unlocks the third stage; on failure it stays locked and
            // the second stage remains available to rerun.
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, true, true, false);
        }
        else
        {
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, true, false, false);
        }

        if (isResultOk)
        {
            MessageBox.Show("Cable Loop back Test: successful");
        }
        else
        {
            MessageBox.Show("Cable Loop back Test: unsuccessful");
        }

        this.logger.LogLine("Cable Loop back Test stage finished");
    }

    private void rhbThirdStage_Click(object sender, RoutedEventArgs e)
    {
        if (this.bgwThirdStage.IsBusy)
        {
            return;
        }

        this.logger.LogLine("Transducer Test stage started");
        this.tbThirdStage.IsChecked = null;
        this.parent.ChangeButtonColor(this.assignedButton, "white");
        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Are cables from sensor UP to UP transducer and sensor DN to DN transducer connected?", "FlareCal connection", System.Windows.Forms.MessageBoxButtons.YesNo);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            this.logger.LogLine("User confirmed that cables from sensor UP to UP transducer and sensor DN to DN transducer are connected");
            this.bgwThirdStage.RunWorkerAsync();
        }
        else
        {
            this.logger.LogLine("User did NOT confirm that cables from sensor UP to UP transducer and sensor DN to DN transducer are connected");
        }
    }

    private void bgwThirdStage_DoWork(object sender, DoWorkEventArgs e)
    {
        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.tbThirdStage.Visibility = Visibility.Hidden;
        this.pbThirdStage.Visibility = Visibility.Visible;
        this.pbThirdStage.IsIndeterminate = true;
    }));

        bool result = true;
        bool readingQuality;
        string log;

        // Four test values, 1, 5, 2 and 6, are written to iTest_Num in that order, using the same
        // write-then-isTestFinished pattern as the second stage. The first failure skips all
        // remaining writes and the download.
        FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 1 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
        result &= readingQuality;
        result = result && this.Calbox.isTestFinished("iTest_Num", 0);

        if (result)
        {
            FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 5 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
            result &= readingQuality;
        }

        if (result)
        {
            result = result && this.Calbox.isTestFinished("iTest_Num", 0);
        }

        if (result)
        {
            FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 2 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
            result &= readingQuality;
        }

        if (result)
        {
            result = result && this.Calbox.isTestFinished("iTest_Num", 0);
        }

        if (result)
        {
            FGM160Funcs.WriteAndCheckRegisters("iTest_Num", 1, new float[] { 6 }, this.logger, out readingQuality, out log, CommsManager.InstanceCalBox, 10, 250);
            result &= readingQuality;
        }

        if (result)
        {
            result = result && this.Calbox.isTestFinished("iTest_Num", 0);
        }

        if (result)
        {
            // Allows up to 20 read attempts. The download writes result directly through its out
            // parameter, so a failed read or save fails the stage.
            this.DownloadCalibrationResultsAndEnvData(this.parent.outputFolder, this.parent.outputFolderTemp, 20, this.logger, out result, out log);
        }
        else
        {
            MessageBox.Show("Calibration unsuccessful, please do Cable Loop back Test and Transducer Test again");
            this.Dispatcher.BeginInvoke(
                                        new Action(() =>
        {
            // Marking the second stage as failed tells the user that both tests must be repeated.
            this.tbSecondStage.IsChecked = true;
        }));
        }

        e.Result = result;
    }

    /// <summary>
    /// Stops the live-data fetch flag, opens the calbox port and reads the calibration registers,
    /// retrying up to numberOfTries times. It then saves the same data under one file name in each
    /// output folder and verifies both files against a fresh register read. The port is closed at
    /// the end, whether or not the earlier steps succeeded.
    /// </summary>
    private void DownloadCalibrationResultsAndEnvData(string outputPath1, string outputPath2, int numberOfTries, Logger logger, out bool wasSuccessful, out string logText)
    {
        logText = "";
        wasSuccessful = true;
        logText += "*****Download calibration results*****";
        logger.LogLine("*****Download calibration results*****");

        MainWindow._MainWindow.arc.FetchLiveData = false;
        FGM160Funcs.TrytoOpenCOMPort(logger, CommsManager.InstanceCalBox, out bool wasPortOpened, out string logTextFromFunc);
        wasSuccessful = wasSuccessful & wasPortOpened;
        logText = logText + logTextFromFunc;

        // The name uses the "hh" 12-hour clock plus "tt" for the AM/PM designator, so a reading at
        // 2:05:09 PM gives a time part of "020509PM". Each name takes its own DateTime.Now
        // reading.
        string fname1 = string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.calresult", "calibValues", DateTime.Now);
        string fname2 = string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.calresult", "calibValues", DateTime.Now);
        if (wasSuccessful)
        {
            fname1 = outputPath1 + fname1;
            fname2 = outputPath2 + fname2;

            _ = DateTime.Now;
            bool wasReadOk = false;
            int numOfTry = 0;

            // A do-while loop, so at least one read is made even if numberOfTries is zero or less.
            do
            {
                logText += string.Format("Try to read calbox values, attempt {0}/{1}", numOfTry + 1, numberOfTries);
                logger.LogLine(string.Format("Try to calbox values, attempt {0}/{1}", numOfTry + 1, numberOfTries));
                this.calibrationAndOtherCalboxData = this.ReadCalibrationAndOtherCalboxData(out wasReadOk);
                numOfTry++;
            }
            while (!wasReadOk && (numOfTry < numberOfTries));

            if (wasReadOk)
            {
                logText += "calibration data read";
                logger.LogLine("calibration data read");
            }
            else
            {
                logText += "calibration data NOT read";
                logger.LogLine("calibration data NOT read");
            }

            wasSuccessful = wasSuccessful & wasReadOk;
            this.SaveCalibrationDataToFile(this.calibrationAndOtherCalboxData, fname1, logger, out wasReadOk, out logTextFromFunc);
            this.SaveCalibrationDataToFile(this.calibrationAndOtherCalboxData, fname2, logger, out wasReadOk, out logTextFromFunc);
            wasSuccessful = wasSuccessful & wasReadOk;
        }

        if (wasSuccessful)
        {
            // Both saved files must pass the register comparison; the second file is checked only
            // if the first one passes.
            wasSuccessful = wasSuccessful && IsCalboxDataFileCorrect(fname1, logger, out logTextFromFunc) && IsCalboxDataFileCorrect(fname2, logger, out logTextFromFunc);
        }

        logText += logTextFromFunc;

        if (wasSuccessful)
        {
            logText += "*****Download calibration results PASSED *****";
        }
        else
        {
            logText += "*****Download calibration results FAILED *****";
        }

        CommsManager.InstanceCalBox.ClosePort(true);
    }

    /// <summary>
    /// Reads one register from the calbox, then finds the same register in a saved
    /// "name;value;address" file, and reports whether the two values agree according to
    /// FGM160Funcs.areEqual with 99.8f.
    /// </summary>
    private static bool IsCalboxDataFileCorrect(string outputPath, Logger logger, out string logText, string registerToCheck = "iD_UP_CH_Xdcr")
    {
        bool wasReadOk;
        string oCommand;
        int expectedNoOfBytes;
        // The two start values differ: f1 is float.MaxValue and f2 is float.MinValue. If no file
        // line names the register, the comparison runs against float.MinValue instead of a value
        // from the file.
        float f1 = float.MaxValue;
        float f2 = float.MinValue;
        int numberOfReadTries;
        string stringRegisterToCheck = registerToCheck;
        logText = "Verification of system values file\n";
        logger.LogLine("Verification of system values file");

        // try to read data from Calbox
        numberOfReadTries = 0;
        do
        {
            oCommand = CommsManager.InstanceCalBox.GetModbuxCmdPfx(registerToCheck, 3, 1, 1);
            // The reply is expected to hold 9 bytes: three leading bytes, one four-byte float and
            // two trailing bytes. That is why the value is read from offset 3.
            expectedNoOfBytes = 3 + 1 * 4 + 2;
            CommsManager.InstanceCalBox.WriteRead(oCommand, expectedNoOfBytes, out byte[] readingResult);
            if (readingResult.Length >= expectedNoOfBytes)
            {
                f1 = BitConverter.ToSingle(readingResult, 3);
                logText += $"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was read correctly from Calbox. Value: {f1}\n";
                logger.LogLine($"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was read correctly from Calbox. Value: {f1}");
                wasReadOk = true;
            }
            else
            {
                wasReadOk = false;
            }

            // The one-second pause also follows a successful read, so even the best case spends a
            // second here. Ten failed attempts take about ten seconds.
            Thread.Sleep(1000);
            numberOfReadTries++;
        }
        while (!wasReadOk && (numberOfReadTries < 10));
        if (!wasReadOk)
        {
            // failed 10 times reading from CalBox, exit
            logText += $"Register {registerToCheck} was NOT read correctly.\n";
            logger.LogLine($"Register {registerToCheck} was NOT read correctly.");
            return false;
        }

        // try to read from created file
        try
        {
            // Splitting on both '\r' and '\n' and dropping empty entries turns CRLF line endings
            // into clean lines with no blank entries between them.
            string[] fileFromFgm1 = File.ReadAllText(outputPath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string stringValue in fileFromFgm1)
            {
                wasReadOk = false;
                // The match is by substring, so the first line that contains the register name
                // anywhere is taken.
                if (stringValue.Contains(stringRegisterToCheck))
                {
                    // Field 1 is the value in the "name;value;address" format written by
                    // ReadCalibrationAndOtherCalboxData. A line with no ';' throws
                    // IndexOutOfRangeException, which the catch turns into false. A value that
                    // cannot be parsed sets f2 to 0.
                    float.TryParse(stringValue.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[1], out f2);
                    wasReadOk = true;
                    logText += $"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was read correctly from file. Value: {f2}\n";
                    logger.LogLine($"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was read correctly from file. Value: {f2}");
                    break;
                }
            }

            if (!wasReadOk)
            {
                logText += $"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was NOT read correctly from file. Value: {f2}\n";
                logger.LogLine($"Register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} was NOT read correctly from file. Value: {f2}");
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            logger.LogLine(ex.Message);
            return false;
        }

        // These lines only log; dividing floats by zero yields infinity or NaN rather than
        // throwing.
        logger.LogLine($"For dev: equals result: {f1.Equals(f2)}");
        logger.LogLine($"For dev: == result: {f1 == f2}");
        logger.LogLine($"For dev: f1-f2 result: {f1 - f2}");
        logger.LogLine($"For dev: f1/f2 result: {f1 / f2}");

        if (FGM160Funcs.areEqual(logger, f1, f2, 99.8f))
        {
            logText += $"Value of register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} is the same in file and in Calbox: f1==f2\n";
            logger.LogLine($"Value of register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} is the same in file and in Calbox: f1==f2");
            wasReadOk = true;
        }
        else
        {
            logText += $"Value of register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} is NOT the same in file and in Calbox: f1!=f2\n";
            logger.LogLine($"Value of register {CommsManager.InstanceCalBox.Cmd.ModbusCmd[registerToCheck]} is NOT the same in file and in Calbox: f1!=f2");
            wasReadOk = false;
        }

        return wasReadOk;
    }

    /// <summary>
    /// Writes one line per array element; a null element becomes an empty line. File.CreateText
    /// overwrites an existing file. Any exception, including a null array, is caught and reported
    /// through wasSuccessful = false.
    /// </summary>
    private void SaveCalibrationDataToFile(string[] calibrationData, string fname, Logger logger, out bool wasSuccessful, out string logText)
    {
        bool result = false;
        logText = "";
        logText += "Try to save calibration data";
        logger.LogLine("Try to save calibration data");

        try
        {
            using (StreamWriter outputFile = File.CreateText(fname))
            {
                for (int loop = 0; loop < calibrationData.Length; loop++)
                {
                    outputFile.WriteLine(calibrationData[loop]);
                    logger.LogLine(calibrationData[loop]);
                }

                outputFile.Close();
            }

            logText += "Calibration data is saved";
            logger.LogLine("Calibration data is saved: " + fname);
            result = true;
        }
        catch (Exception ex)
        {
            logText += "Calibration data is NOT saved";
            logText += ex.Message;
            logger.LogLine("Calibration data is NOT saved");
            logger.LogLine(ex.Message);
            result = false;
        }

        wasSuccessful = result;
    }

    /// <summary>
    /// Reads two blocks of 22 consecutive float registers, one starting at iPressure and one at
    /// iRTC_Year. It returns up to 44 "name;value;address" lines, with the register name found by
    /// reverse lookup of the address.
    /// </summary>
    private string[] ReadCalibrationAndOtherCalboxData(out bool wasSuccessful)
    {
        int address;
        bool wasRead;
        string oCommand;
        int expectedNoOfBytes;
        float value;
        byte[] readingResult;
        int numberOfRegisters = 22;
        int table1LastElementNumber = 0;
        // The array holds 44 slots. If the first block fails, table1LastElementNumber stays 0, so
        // the second block overwrites slots 0 to 21 and slots 22 to 43 remain null.
        string[] tempCalibrationData = new string[numberOfRegisters * 2];

        // read calbox registers from iPressure
        oCommand = CommsManager.InstanceCalBox.GetModbuxCmdPfx("iPressure", 3, numberOfRegisters, 1);
        // Three leading bytes, 22 floats of four bytes and two trailing bytes give 22 * 4 + 5 =
        // 93. Float k therefore starts at byte 3 + 4k, and the last float starts at byte 87.
        expectedNoOfBytes = (numberOfRegisters * 4) + 5;
        CommsManager.InstanceCalBox.WriteRead(oCommand, expectedNoOfBytes, out readingResult);
        // If the name is missing, TryGetValue leaves address at 0, and the lines are labelled from
        // address 0 upward.
        CommsManager.InstanceCalBox.Cmd.ModbusCmd.TryGetValue("iPressure", out address);
        if (readingResult.Length >= expectedNoOfBytes)
        {
            for (int loopCommands = 0; loopCommands < numberOfRegisters; loopCommands++)
            {
                value = BitConverter.ToSingle(readingResult, 3 + (loopCommands * 4));
                // Each float is assumed to take one address step. An address with no entry in
                // ModbusCmd yields a null key, which the interpolated string prints as an empty
                // name.
                string registerName = CommsManager.InstanceCalBox.Cmd.ModbusCmd.FirstOrDefault(x => x.Value == address).Key;
                int registerAddress = address++;
                tempCalibrationData[loopCommands] = $"{registerName};{value};{registerAddress}";
                table1LastElementNumber++;
            }

            wasRead = true;
        }
        else
        {
            wasRead = false;
        }

        wasSuccessful = wasRead;

        // read calbox registers from iRTC_Year
        oCommand = CommsManager.InstanceCalBox.GetModbuxCmdPfx("iRTC_Year", 3, numberOfRegisters, 1);
        expectedNoOfBytes = (numberOfRegisters * 4) + 5;
        CommsManager.InstanceCalBox.WriteRead(oCommand, expectedNoOfBytes, out readingResult);
        CommsManager.InstanceCalBox.Cmd.ModbusCmd.TryGetValue("iRTC_Year", out address);
        if (readingResult.Length >= expectedNoOfBytes)
        {
            for (int loopCommands = 0; loopCommands < numberOfRegisters; loopCommands++)
            {
                value = BitConverter.ToSingle(readingResult, 3 + (loopCommands * 4));
                string registerName = CommsManager.InstanceCalBox.Cmd.ModbusCmd.FirstOrDefault(x => x.Value == address).Key;
                int registerAddress = address++;
                tempCalibrationData[loopCommands + table1LastElementNumber] = $"{registerName};{value};{registerAddress}";
            }

            wasRead = true;
        }
        else
        {
            wasRead = false;
        }

        // Both blocks must be read for success, but the array is returned either way and may still
        // contain null slots.
        wasSuccessful = wasSuccessful && wasRead;

        return tempCalibrationData;
    }

    private void bgwThirdStage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        bool isResultOk = e.Error == null && (bool)e.Result;

        this.Dispatcher.BeginInvoke(
                                    new Action(() =>
    {
        this.pbThirdStage.Visibility = Visibility.Hidden;
        this.tbThirdStage.Visibility = Visibility.Visible;

        this.pbThirdStage.IsIndeterminate = false;
        this.tbThirdStage.IsChecked = isResultOk == false;
        if (!isResultOk)
        {
            // A failed third stage also marks the second stage as failed, which matches the
            // message shown by the worker.
            this.tbSecondStage.IsChecked = isResultOk == false;
        }
    }));

        if (this.Calbox.AreUserInputsChosen() & isResultOk)
        {
            // Only a passed third stage enables Save results; after a failure the third stage
            // itself is locked until the second stage passes again.
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, true, true, true);
        }
        else
        {
            this.SetEnableStatusOfControls(this.Calbox.isComPortWorking, true, true, true, false, false);
        }

        if (isResultOk)
        {
            MessageBox.Show("Transducer Test: successful");
            MessageBox.Show("Safe Area work completed, disconnect from FlareCal and reconnect to FGM160 and reinsert transducers in the line");
            this.parent.ChangeButtonColor(this.assignedButton, "green");
            // The parent's upload button is enabled or disabled by the outcome of the third stage
            // alone.
            this.parent.bUploadCalibrationValues.IsEnabled = true;
        }
        else
        {
            MessageBox.Show("Transducer Test: unsuccessful");
            this.parent.bUploadCalibrationValues.IsEnabled = false;
        }

        this.logger.LogLine("Transducer Test stage finished");
    }

    private void rhbSaveResults_Click(object sender, RoutedEventArgs e)
    {
        this.tbSaveResults.IsChecked = null;
        string initialPath = FileHelper.AssemblyDirectory + "\\_Logs";
        System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog { InitialDirectory = initialPath, Filter = "|*.calresult", DefaultExt = "calresult" };
        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            string fileName = sfd.FileName;
            // Saves whatever the last third-stage run left in calibrationAndOtherCalboxData; a
            // null array makes the save report failure.
            this.SaveCalibrationDataToFile(this.calibrationAndOtherCalboxData, fileName, this.logger, out bool isResultOk, out string logText);
            // The toggle stays in its null "running" state for 1.5 seconds before showing the
            // outcome.
            DelayAction(
              1500,
              new Action(() =>
            {
                this.tbSaveResults.IsChecked = isResultOk == false;
            }));
        }
    }

    /// <summary>
    /// Runs the action once, about millisecond ms later, on the dispatcher of the calling thread;
    /// the timer stops itself right after the first tick. For example, 1500 fires one callback
    /// after roughly 1.5 s.
    /// </summary>
    public static void DelayAction(int millisecond, Action action)
    {
        var timer = new DispatcherTimer();
        timer.Tick += delegate
        {
            action.Invoke();
            timer.Stop();
        };
        timer.Interval = TimeSpan.FromMilliseconds(millisecond);
        timer.Start();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        if (this.parent == null)
        {
            // The control is expected to sit inside a Grid inside a ScrollViewer whose parent is
            // the calibration view. The "as" cast gives null for any other parent type, and
            // handlers that use parent would then throw.
            this.parent = ((ScrollViewer)((Grid)this.Parent).Parent).Parent as CalibrationBoxZeroCalibration;
        }
    }

    private void rhbManual_Click(object sender, RoutedEventArgs e)
    {
        // The PDF path is built from the executing assembly's folder, and the file opens in the
        // shell's default viewer for .pdf files; the troubleshooting buttons below follow the same
        // pattern.
        string manualFullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + $"\\Views\\CalibrationBox\\Manuals\\Quickstart_calibration.pdf";

        Process.Start(new ProcessStartInfo(manualFullPath) { UseShellExecute = true });

        string manualNameFull = Path.GetFileName(manualFullPath);
        this.logger.LogLine("Quickstart guide " + manualNameFull + " opened");
    }

    private void bInfoComCheck_Click(object sender, RoutedEventArgs e)
    {
    }

    private void bInfoUploadDataFromFGM_Click(object sender, RoutedEventArgs e)
    {
    }

    private void bInfoFirstStage_Click(object sender, RoutedEventArgs e)
    {
        string manualFullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + $"\\Views\\CalibrationBox\\Manuals\\FirstStageTroubleshoot.pdf";

        Process.Start(new ProcessStartInfo(manualFullPath) { UseShellExecute = true });

        string manualNameFull = Path.GetFileName(manualFullPath);
        this.logger.LogLine("Manual " + manualNameFull + " opened");
    }

    private void bInfoSecondStage_Click(object sender, RoutedEventArgs e)
    {
        string manualFullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + $"\\Views\\CalibrationBox\\Manuals\\SecondStageTroubleshoot.pdf";

        Process.Start(new ProcessStartInfo(manualFullPath) { UseShellExecute = true });

        string manualNameFull = Path.GetFileName(manualFullPath);
        this.logger.LogLine("Manual " + manualNameFull + " opened");
    }

    private void bInfoThirdStage_Click(object sender, RoutedEventArgs e)
    {
        string manualFullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + $"\\Views\\CalibrationBox\\Manuals\\ThirdStageTroubleshoot.pdf";

        Process.Start(new ProcessStartInfo(manualFullPath) { UseShellExecute = true });

        string manualNameFull = Path.GetFileName(manualFullPath);
        this.logger.LogLine("Manual " + manualNameFull + " opened");
    }
}
