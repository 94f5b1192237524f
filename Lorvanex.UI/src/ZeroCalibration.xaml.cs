/*
 * Backs a WPF panel for zero-point calibration of one measuring channel or two: it reads
 * calibration, transducer, gain, flow and totalizer values from the device through CommsManager,
 * puts them on the shared MainWindow._MainWindow.arc object for display, logs them to a text file,
 * and writes settings back from a prepared file. Every device exchange follows one pattern: build
 * a command string, call WriteRead with the reply length expected, and decode 4-byte floats from
 * the reply only if it reached that length. Longer operations run on a BackgroundWorker and mark
 * their progress through IsBlinking and progress properties on the same shared object. Whether
 * channel 2 is read, logged or written is decided afresh each time from arc.System2Visible. Enter
 * in a settings box is handed to MainWindow.UserKeyDown together with the name of that setting.
 */
using Lorvanex.UI.Helpers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Lorvanex.UI
{
    public partial class ZeroCalibration : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Target folder for the download logs, below the assembly's directory and ending in a
        /// backslash. File.CreateText does not create directories, so this folder must already
        /// exist when a download runs, or the worker stops at the CreateText call.
        /// </summary>
        private readonly String logFileFolderPath = FileHelper.AssemblyDirectory + @"\_Logs\";

        public ZeroCalibration()
        {
            // Builds the controls declared in the XAML, such as tbVOS_calculated. It must run
            // before any handler touches them.
            this.InitializeComponent();
        }

        private void tbVOS_temperature_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the temperature box runs the same calculation as the button. The
            // KeyEventArgs is passed on as the RoutedEventArgs, which the click handler never
            // reads. Other keys are ignored.
            if (e.Key == Key.Return)
                bCalculateVOS_Click(sender, e);
        }
        /// <summary>
        /// Reads a full snapshot of channel 1, and of channel 2 when it is visible, stores every
        /// value on arc, writes a labelled, tab-aligned text log, and then opens the log. The reads
        /// run on a worker thread in a fixed order. A reply shorter than expected skips only its
        /// own group: those properties keep their previous values and their log lines are left out,
        /// while the later reads still run.
        /// </summary>
        private void bDownloadParameters_Click(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync returns at once, so the click handler ends while the reads continue
            // on a thread-pool thread.
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    // The progress maximum is one step for each read after the first: 5 for
                    // channel 1 alone, and 9 when channel 2 adds its four reads. IsBlinking stays
                    // on until the log has been dealt with.
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    MainWindow._MainWindow.arc.pbZeroCalibrationValue = 0;
                    MainWindow._MainWindow.arc.pbZeroCalibrationMinimum = 0;
                    MainWindow._MainWindow.arc.pbZeroCalibrationMaximum = 5;

                    if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                        MainWindow._MainWindow.arc.pbZeroCalibrationMaximum = 9;
                    else
                        MainWindow._MainWindow.arc.pbZeroCalibrationMaximum = 5;

                    // The name is the fixed label plus a timestamp with 12-hour time and an AM/PM
                    // marker. For example, a run at 3:05:09 in the afternoon ends in 030509PM.txt.
                    // Two runs within the same second give the same name, and CreateText then
                    // overwrites the earlier file.
                    string logfilename = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.txt", "zerobox calibration", DateTime.Now);
                    string filepath = logFileFolderPath;

                    filepath += logfilename;

                    using (StreamWriter logWriter = File.CreateText(filepath))
                    {
                        // The first log line records the start time in the same pattern as the
                        // file name.
                        logWriter.Write(string.Format("{0}\t\t\t\t{1:yyyyMMdd_hhmmsstt}\r\n", "Date:", DateTime.Now));

                        // Reply lengths follow 5 + 4 × count: three header bytes, of which byte 2
                        // holds the number of data bytes, then four bytes per float, then two
                        // trailing bytes. A count of 2 gives 3 + 8 + 2 = 13, with the floats at
                        // offsets 3 and 7.
                        string modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbpressure", 3, 2, -1); //pressure,temperature float
                        int expectedmsgsize = 13;
                        byte[] msg_rxBuff;
                        float value;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        // The length test decides everything that follows. A reply that is too
                        // short never reaches BitConverter, so there is no out-of-range read, but
                        // the pressure and temperature lines are then absent from the log.
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            // BitConverter reads the four bytes in the machine's own byte order,
                            // so WriteRead must deliver each float already in that order. Pressure
                            // keeps five decimals, and the units in the log come from arc, not
                            // from this reply.
                            value = BitConverter.ToSingle(msg_rxBuff, 3);
                            MainWindow._MainWindow.arc.Pressure = value.ToString("##0.00000");
                            logWriter.Write("Pressure[{1}]:\t\t\t{0}\r\n", MainWindow._MainWindow.arc.Pressure, MainWindow._MainWindow.arc.PressureUnit);
                            // Temperature is the second float of this two-float reply and keeps
                            // two decimals, e.g. 21.456 becomes "21.46".
                            value = BitConverter.ToSingle(msg_rxBuff, 7);
                            MainWindow._MainWindow.arc.Temperature = value.ToString("##0.00");
                            logWriter.Write("Temperature[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.Temperature, MainWindow._MainWindow.arc.TemperatureUnit);
                        }

                        modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb", 3, 1, -1); //calibration offset
                        expectedmsgsize = 9;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        // From this read on, each exchange advances the progress value whether or
                        // not its reply was long enough. The bar therefore reaches its maximum
                        // even when every read fails.
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            value = BitConverter.ToSingle(msg_rxBuff, 3);
                            // Settings values use the invariant culture, so they always show a
                            // point as decimal separator. Measured values such as pressure and
                            // flows go through custom format strings in the current culture.
                            MainWindow._MainWindow.arc.tbmwcfirstrangeb = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("Calibration offset[m/s]:\t{0}\r\n", MainWindow._MainWindow.arc.tbmwcfirstrangeb);
                        }

                        modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance", 3, 1, -1);
                        expectedmsgsize = 9;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            value = BitConverter.ToSingle(msg_rxBuff, 3);
                            // The theoretical distance is stored now but logged later, next to the
                            // measured distance, so both distances appear together in the settings
                            // group.
                            MainWindow._MainWindow.arc.TheoreticalTransducerDistance = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        // Reads 31 floats starting at the temperature register (129 = 5 + 4 × 31).
                        // Float k sits at offset 3 + 4k, so offsets 39, 43 and 47 are floats 9 to
                        // 11, and offsets 51, 55 and 59 are floats 12 to 14.
                        modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbtemperature", 3, 31, -1);
                        expectedmsgsize = 129;
                        float value2;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            expectedmsgsize = msg_rxBuff[2] + 5;
                            value = BitConverter.ToSingle(msg_rxBuff, 39);
                            value2 = BitConverter.ToSingle(msg_rxBuff, 51);
                            // Each total is built by GetTotalizerValue from two floats three
                            // positions apart: 9 with 12, 10 with 13, and 11 with 14.
                            MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(value, value2);
                            logWriter.Write("Total Standard Volume[{1}]:\t{0}\r\n", MainWindow._MainWindow.arc.TotalStandardVolume, MainWindow._MainWindow.arc.StandardVolumeUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 43);
                            value2 = BitConverter.ToSingle(msg_rxBuff, 55);
                            MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(value, value2);
                            logWriter.Write("Total Actual Volume[{1}]:\t{0}\r\n", MainWindow._MainWindow.arc.TotalVolume, MainWindow._MainWindow.arc.VolumeUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 47);
                            value2 = BitConverter.ToSingle(msg_rxBuff, 59);
                            MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(value, value2);
                            logWriter.Write("Total Mass[{1}]:\t\t\t{0}\r\n", MainWindow._MainWindow.arc.TotalMass, MainWindow._MainWindow.arc.MassUnit);
                        }

                        // Same 31-float length, but from a register given directly as "1000"
                        // instead of by setting name. Offsets 35 to 47 are floats 8 to 11, and
                        // offset 83 is float 20.
                        modbuxRegCmd = CommsManager.Instance.GetModbuxCmdManual("1000", 3, 31);
                        expectedmsgsize = 129;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            expectedmsgsize = msg_rxBuff[2] + 5;
                            value = BitConverter.ToSingle(msg_rxBuff, 35);
                            // The pattern "######0.00" always shows at least one integer digit and
                            // two decimals, e.g. 0.5 becomes "0.50". Flow velocity below uses
                            // three decimals.
                            MainWindow._MainWindow.arc.stdVolumeFlow = value.ToString("######0.00");
                            logWriter.Write("Std Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.stdVolumeFlow, MainWindow._MainWindow.arc.StandardVolumeFlowUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 39);
                            MainWindow._MainWindow.arc.actVolumeFlow = value.ToString("######0.00");
                            logWriter.Write("Act Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.actVolumeFlow, MainWindow._MainWindow.arc.VolumeFlowUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 43);
                            MainWindow._MainWindow.arc.massFlow = value.ToString("######0.00");
                            logWriter.Write("Mass Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.massFlow, MainWindow._MainWindow.arc.MassFlowUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 47);
                            MainWindow._MainWindow.arc.FlowVelocity = value.ToString("##0.000");
                            logWriter.Write("Flow Velocity[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.FlowVelocity, MainWindow._MainWindow.arc.FlowVelocityUnit);
                            value = BitConverter.ToSingle(msg_rxBuff, 83);
                            MainWindow._MainWindow.arc.VOS = value.ToString("##0.00");
                            logWriter.Write("Velocity of sound[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.VOS, MainWindow._MainWindow.arc.FlowVelocityUnit);
                        }

                        // Reads 25 floats starting at the measured transducer distance (105 = 5 +
                        // 4 × 25). Float 0 is that distance, float 14 (offset 59) the chirp
                        // amplitude, float 19 (offset 79) the CW amplitude, and floats 21 to 24
                        // (offsets 87 to 99) the four gain settings.
                        modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance", 3, 25, -1); //measured transducer distance + other settings
                        expectedmsgsize = 105;
                        CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                        if (msg_rxBuff.Length >= expectedmsgsize)
                        {
                            expectedmsgsize = msg_rxBuff[2] + 5;
                            value = BitConverter.ToSingle(msg_rxBuff, 3);
                            MainWindow._MainWindow.arc.MeasuredTransducerDistance = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("Measured transd. distance[m]:\t{0}\r\n", MainWindow._MainWindow.arc.MeasuredTransducerDistance);
                            logWriter.Write("Theo. transd. distance[m]:\t{0}\r\n", MainWindow._MainWindow.arc.TheoreticalTransducerDistance);
                            value = BitConverter.ToSingle(msg_rxBuff, 59);
                            MainWindow._MainWindow.arc.Tbuschirpamplitude = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("Chirp signal amplitude[V]:\t{0}\r\n", MainWindow._MainWindow.arc.Tbuschirpamplitude);
                            value = BitConverter.ToSingle(msg_rxBuff, 79);
                            MainWindow._MainWindow.arc.TbusCWamplitude = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("CW signal amplitude[V]:\t\t{0}\r\n", MainWindow._MainWindow.arc.TbusCWamplitude);
                            // The gain lines are indented with a tab under this heading, so the
                            // log groups the four gains visually.
                            logWriter.Write("Gain settings:\r\n");
                            value = BitConverter.ToSingle(msg_rxBuff, 87);
                            MainWindow._MainWindow.arc.tbgccwupstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("\tCW upstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgccwupstream);
                            value = BitConverter.ToSingle(msg_rxBuff, 91);
                            MainWindow._MainWindow.arc.tbgccwdownstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("\tCW downstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgccwdownstream);
                            value = BitConverter.ToSingle(msg_rxBuff, 95);
                            MainWindow._MainWindow.arc.tbgcchirpupstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("\tChirp upstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgcchirpupstream);
                            value = BitConverter.ToSingle(msg_rxBuff, 99);
                            MainWindow._MainWindow.arc.tbgcchirpdownstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            logWriter.Write("\tChirp downstream:\t{0}\r\n", MainWindow._MainWindow.arc.tbgcchirpdownstream);
                        }
                        // Channel 2 repeats the four channel-1 reads that follow the pressure
                        // read, using setting names that end in 2 and the register "2000" in place
                        // of "1000". Pressure, temperature and the totals are read only once. A
                        // Channel #2 heading separates this block in the log.
                        if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                        {
                            logWriter.Write("\r\nChannel #2:\r\n");
                            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb2", 3, 1, -1); //calibration offset
                            expectedmsgsize = 9;
                            CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                            MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                            if (msg_rxBuff.Length >= expectedmsgsize)
                            {
                                value = BitConverter.ToSingle(msg_rxBuff, 3);
                                MainWindow._MainWindow.arc.tbmwcfirstrangeb2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("Calibration offset[m/s]:\t{0}\r\n", MainWindow._MainWindow.arc.tbmwcfirstrangeb2);
                            }

                            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance2", 3, 1, -1);
                            expectedmsgsize = 9;
                            CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                            MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                            if (msg_rxBuff.Length >= expectedmsgsize)
                            {
                                value = BitConverter.ToSingle(msg_rxBuff, 3);
                                MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                            }

                            // Same layout as the "1000" block, so the offsets 35, 39, 43, 47 and
                            // 83 carry the same meaning for channel 2.
                            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdManual("2000", 3, 31);
                            expectedmsgsize = 129;
                            CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                            MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                            if (msg_rxBuff.Length >= expectedmsgsize)
                            {
                                expectedmsgsize = msg_rxBuff[2] + 5;
                                value = BitConverter.ToSingle(msg_rxBuff, 35);
                                MainWindow._MainWindow.arc.stdVolumeFlow2 = value.ToString("######0.00");
                                logWriter.Write("Std Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.stdVolumeFlow2, MainWindow._MainWindow.arc.StandardVolumeFlowUnit);
                                value = BitConverter.ToSingle(msg_rxBuff, 39);
                                MainWindow._MainWindow.arc.actVolumeFlow2 = value.ToString("######0.00");
                                logWriter.Write("Act Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.actVolumeFlow2, MainWindow._MainWindow.arc.VolumeFlowUnit);
                                value = BitConverter.ToSingle(msg_rxBuff, 43);
                                MainWindow._MainWindow.arc.massFlow2 = value.ToString("######0.00");
                                logWriter.Write("Mass Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.massFlow2, MainWindow._MainWindow.arc.MassFlowUnit);
                                value = BitConverter.ToSingle(msg_rxBuff, 47);
                                MainWindow._MainWindow.arc.FlowVelocity2 = value.ToString("##0.000");
                                logWriter.Write("Flow Velocity[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.FlowVelocity2, MainWindow._MainWindow.arc.FlowVelocityUnit);
                                value = BitConverter.ToSingle(msg_rxBuff, 83);
                                MainWindow._MainWindow.arc.VOS2 = value.ToString("##0.00");
                                logWriter.Write("Velocity of sound[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.VOS2, MainWindow._MainWindow.arc.FlowVelocityUnit);
                            }

                            // Same 25-float layout as channel 1, so the offsets 3, 59, 79 and 87
                            // to 99 match the channel-1 block.
                            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance2", 3, 25, -1); //measured transducer distance + other settings
                            expectedmsgsize = 105;
                            CommsManager.Instance.WriteRead(modbuxRegCmd, expectedmsgsize, out msg_rxBuff);
                            MainWindow._MainWindow.arc.pbZeroCalibrationValue++;
                            if (msg_rxBuff.Length >= expectedmsgsize)
                            {
                                expectedmsgsize = msg_rxBuff[2] + 5;
                                value = BitConverter.ToSingle(msg_rxBuff, 3);
                                MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("Measured transd. distance[m]:\t{0}\r\n", MainWindow._MainWindow.arc.MeasuredTransducerDistance2);
                                logWriter.Write("Theo. transd. distance[m]:\t{0}\r\n", MainWindow._MainWindow.arc.TheoreticalTransducerDistance2);
                                value = BitConverter.ToSingle(msg_rxBuff, 59);
                                MainWindow._MainWindow.arc.Tbuschirpamplitude2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("Chirp signal amplitude[V]:\t{0}\r\n", MainWindow._MainWindow.arc.Tbuschirpamplitude2);
                                value = BitConverter.ToSingle(msg_rxBuff, 79);
                                MainWindow._MainWindow.arc.TbusCWamplitude2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("CW signal amplitude[V]:\t\t{0}\r\n", MainWindow._MainWindow.arc.TbusCWamplitude2);
                                logWriter.Write("Gain settings:\r\n");
                                value = BitConverter.ToSingle(msg_rxBuff, 87);
                                MainWindow._MainWindow.arc.tbgccwupstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("\tCW upstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgccwupstream2);
                                value = BitConverter.ToSingle(msg_rxBuff, 91);
                                MainWindow._MainWindow.arc.tbgccwdownstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("\tCW downstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgccwdownstream2);
                                value = BitConverter.ToSingle(msg_rxBuff, 95);
                                MainWindow._MainWindow.arc.tbgcchirpupstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("\tChirp upstream:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbgcchirpupstream2);
                                value = BitConverter.ToSingle(msg_rxBuff, 99);
                                MainWindow._MainWindow.arc.tbgcchirpdownstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                logWriter.Write("\tChirp downstream:\t{0}\r\n", MainWindow._MainWindow.arc.tbgcchirpdownstream2);
                            }
                        }
                        // The writer is closed before the shell opens the file, so all text is on
                        // disk first. The enclosing using then has nothing left to release.
                        logWriter.Close();
                        MainWindow._MainWindow.arc.pbZeroCalibrationValue = 0;
                        // The progress value was reset just above. The file is opened through
                        // UseShellExecute, which lets the shell choose the program associated with
                        // .txt files, since a text file cannot be started directly. The message
                        // box blocks this worker thread until the user closes it, and only then is
                        // the log opened.
                        if (File.Exists(filepath))
                        {
                            MessageBox.Show(Properties.Resources.ZeroPointLabelMessage1);
                            Process.Start(new ProcessStartInfo(filepath) { UseShellExecute = true });
                        }
                        else
                            MessageBox.Show(Properties.Resources.DataLoggingMessage3);
                    }
                    // Cleared only after the message box has been dismissed and the log has been
                    // handed to the shell.
                    MainWindow._MainWindow.arc.IsBlinking = false;
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Writes a list of register values from a settings file to the device, checks each one by
        /// reading it back, and reports one status line per entry. The file is read and split on
        /// the UI thread. If it is missing or unreadable, the exception message is shown and
        /// nothing is written.
        /// </summary>
        private void bSetZeroPointParameters_Click(object sender, RoutedEventArgs e)
        {
            string fileContent;
            string fileName;
            // The file chosen depends on whether the second system is visible: "2" for two
            // systems, "1" for one.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                fileName = FileHelper.AssemblyDirectory + @"\zero_point_calibration2";
            else
                fileName = FileHelper.AssemblyDirectory + @"\zero_point_calibration1";
            try
            {
                // ReadAllText loads the whole file at once, so the worker below works only on the
                // split lines and never touches the file.
                fileContent = File.ReadAllText(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries drops the empty pieces
            // between them. Windows and Unix line endings therefore both give one entry per line,
            // and blank lines disappear. Lines made only of spaces survive the split and are
            // skipped in the loop.
            string[] LinesArray = fileContent.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    string checkVal;
                    int attempts = 0;
                    bool success;
                    // The summary starts with a resource text and an empty line. One status line
                    // per processed entry is added in file order.
                    string result = Properties.Resources.ZeroPointLabelMessage2 + "\r\n\r\n";
                    string strResult = "";
                    // The maximum counts every entry, including whitespace-only lines. Those lines
                    // are skipped without advancing the value, so the bar can stop short of full.
                    MainWindow._MainWindow.arc.pbZeroSettingsMaximum = LinesArray.Length;
                    MainWindow._MainWindow.arc.pbZeroSettingsValue = 0;
                    foreach (var itemLine in LinesArray)
                    {
                        if (!String.IsNullOrWhiteSpace(itemLine))
                        {
                            // Each line must hold at least three ';'-separated fields: register
                            // ID, value to write, and a description used only in the summary. With
                            // fewer fields the indexing throws inside the worker, and extra fields
                            // are ignored.
                            string[] itemSplit = itemLine.Split(';');
                            string registerID = itemSplit[0];
                            string registerVal = itemSplit[1];
                            string registerDesc = itemSplit[2];
                            MainWindow._MainWindow.arc.IsBlinking = true;
                            // Up to five attempts per register. Each attempt writes the value as
                            // one register with command 16, expecting an 8-byte reply, then reads
                            // it back through VerifyRawAddress with command 3. Any result other
                            // than "error" counts as success and forces attempts to 5, which ends
                            // the loop.
                            do
                            {
                                string modbuxRegCmd = CommsManager.Instance.GetModbuxCmdManual(registerID, 16, 1, registerVal);
                                byte[] msg_rxBuff;
                                // The write reply is not inspected; only the read-back decides
                                // success or failure.
                                CommsManager.Instance.WriteRead(modbuxRegCmd, 8, out msg_rxBuff);

                                checkVal = CommsManager.Instance.VerifyRawAddress(registerID, 3, 1, registerVal);
                                if (checkVal == "error")
                                {
                                    attempts++;
                                    success = false;
                                    strResult = "Error";
                                }
                                else
                                {
                                    // Worked case: two failed read-backs, then a good one, give
                                    // attempts 1 and 2, then success and status OK. Five failures
                                    // leave attempts at 5 and status Error, and the loop stops.
                                    attempts = 5;
                                    success = true;
                                    strResult = "OK";
                                }

                                // On success, the value read back from the device, not the text
                                // from the file, is shown in the matching channel-1 field.
                                // Registers not listed in this switch are still written and
                                // reported, but not displayed.
                                if (strResult == "OK")
                                {
                                    switch (registerID)
                                    {
                                        case "10024":
                                            MainWindow._MainWindow.arc.MeasuredTransducerDistance = checkVal;
                                            break;
                                        case "10038":
                                            MainWindow._MainWindow.arc.Tbuschirpamplitude = checkVal;
                                            break;
                                        case "10166":
                                            MainWindow._MainWindow.arc.tbmwcfirstrangeb = checkVal;
                                            break;
                                        case "10043":
                                            MainWindow._MainWindow.arc.TbusCWamplitude = checkVal;
                                            break;
                                        case "10045":
                                            MainWindow._MainWindow.arc.tbgccwupstream = checkVal;
                                            break;
                                        case "10046":
                                            MainWindow._MainWindow.arc.tbgccwdownstream = checkVal;
                                            break;
                                        case "10047":
                                            MainWindow._MainWindow.arc.tbgcchirpupstream = checkVal;
                                            break;
                                        case "10048":
                                            MainWindow._MainWindow.arc.tbgcchirpdownstream = checkVal;
                                            break;
                                        default: break;
                                    }
                                }
                            } while (success != true && attempts < 5);
                            result += registerDesc + " - status:" + strResult + "\r\n";
                            MainWindow._MainWindow.arc.pbZeroSettingsValue++;
                            // attempts is reset so that the next register gets its own five tries.
                            // IsBlinking is toggled once per register and switched on again at the
                            // next non-blank line.
                            attempts = 0;
                            MainWindow._MainWindow.arc.IsBlinking = false;
                        }
                    }
                    // The summary is shown from the worker thread. The progress value is reset
                    // only after the user closes it.
                    MessageBox.Show(result);
                    MainWindow._MainWindow.arc.pbZeroSettingsValue = 0;
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Reads the device temperature and its unit and fills the box used by the speed-of-sound
        /// calculator. The box shows "Loading" until the unit reply has been handled.
        /// </summary>
        private void bDownloadTemperature_Click(object sender, RoutedEventArgs e)
        {
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    string modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbtemperature", 3, 1, -1);
                    float value = 0;
                    MainWindow._MainWindow.arc.TemperatureVosCalculator = "Loading";
                    byte[] msg_rxBuff;
                    CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
                    // Two floats are read separately, so each reply is 9 bytes. If the temperature
                    // reply is too short, Temperature keeps its previous value, and the unit step
                    // below still uses it.
                    if (msg_rxBuff.Length >= 9)
                    {
                        value = BitConverter.ToSingle(msg_rxBuff, 3);
                        MainWindow._MainWindow.arc.Temperature = value.ToString("##0.00");
                    }

                    modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("cbTemperatureUnit", 3, 1, -1);
                    CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
                    if (msg_rxBuff.Length >= 9)
                    {
                        value = BitConverter.ToSingle(msg_rxBuff, 3);
                        // The unit code arrives as a float and is truncated to an int. Code 1
                        // copies the displayed temperature unchanged. Code 2 applies the
                        // Fahrenheit-to-Celsius formula: for example, 212 gives (5/9) × 180 =
                        // 100.00. Any other code leaves "Loading" in the box.
                        MainWindow._MainWindow.arc.TemperatureUnitValue = (int)value;
                        switch (MainWindow._MainWindow.arc.TemperatureUnitValue)
                        {
                            case 1:
                                MainWindow._MainWindow.arc.TemperatureVosCalculator = MainWindow._MainWindow.arc.Temperature;
                                break;
                            case 2:
                                // Temperature was formatted in the current culture, and
                                // Convert.ToSingle parses in the current culture too, so the
                                // decimal separator matches on the way back.
                                MainWindow._MainWindow.arc.TemperatureVosCalculator = ((5.0f / 9.0f) * (Convert.ToSingle(MainWindow._MainWindow.arc.Temperature) - 32)).ToString("##0.00");
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Only a failed unit read produces "Error". A failed temperature read
                        // alone does not.
                        MainWindow._MainWindow.arc.TemperatureVosCalculator = "Error";
                    }
                };
                bw.RunWorkerAsync();
            }
        }

        private void bCalculateVOS_Click(object sender, RoutedEventArgs e)
        {
            // An empty box, or text that does not parse, such as "Loading" or "Error", is told to
            // the user and nothing is calculated.
            try
            {
                // The box text goes through SetCorrectDecimalSeparator and is written back, so the
                // box shows exactly the text that is then parsed. RecalculateSpeedOfSound receives
                // that parsed temperature, and its result is shown with two decimals.
                string temperature = MainWindow._MainWindow.arc.TemperatureVosCalculator;
                temperature = CommsManager.Instance.SetCorrectDecimalSeparator(temperature);
                MainWindow._MainWindow.arc.TemperatureVosCalculator = temperature;
                tbVOS_calculated.Text = MainWindow._MainWindow.Voscalc.RecalculateSpeedOfSound(Convert.ToSingle(MainWindow._MainWindow.arc.TemperatureVosCalculator)).ToString("##0.00");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tbMeasuredTransducerDistance1_KeyDown(object sender, KeyEventArgs e)
        {
            // Each of these key handlers passes Enter, with its sender, to MainWindow.UserKeyDown
            // under a fixed setting name; other keys are ignored. Channel-2 names end in 2, and
            // several names are the same strings this class gives to GetModbuxCmdPfx.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbMeasuredTransducerDistance");
        }

        private void tbMeasuredTransducerDistance2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbMeasuredTransducerDistance2");
        }

        private void tbmwcfirstrangeb1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbmwcfirstrangeb");
        }

        /// <summary>
        /// Passes the channel-2 name tbmwcfirstrangeb2, matching its paired handler above.
        /// </summary>
        private void tbmwcfirstrangeb12_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbmwcfirstrangeb2");
        }

        private void tbuschirpamplitude_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpamplitude");
        }

        private void tbuschirpamplitude2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpamplitude2");
        }

        private void tbusCWamplitude_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbusCWamplitude");
        }

        private void tbusCWamplitude2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbusCWamplitude2");
        }

        private void tbussignalprocrawdata_KeyDown(object sender, KeyEventArgs e)
        {
            // No values arrive under this name alone. In Refresh these signal-processing values
            // are decoded from the 22-float block at offsets 51 to 59.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocrawdata");
        }

        private void tbussignalprocrawdata2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocrawdata2");
        }

        private void tbussignalprocprocdata_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocprocdata");
        }

        private void tbussignalprocprocdata2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocprocdata2");
        }

        private void tbussignalproctof_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalproctof");
        }

        private void tbussignalproctof2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalproctof2");
        }

        private void tbuschirpsamplerate_KeyDown(object sender, KeyEventArgs e)
        {
            // The sample rates are read in Refresh from offsets 83 and 87 of the 22-float block.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpsamplerate");
        }

        private void tbuschirpsamplerate2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpsamplerate2");
        }

        private void tbusCWsamplerate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbusCWsamplerate");
        }

        private void tbusCWsamplerate2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbusCWsamplerate2");
        }

        private void tbgccwupstream_KeyDown(object sender, KeyEventArgs e)
        {
            // The four gain handlers per channel match the four gain properties that Refresh and
            // the settings download both fill.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgccwupstream");
        }

        private void tbgccwdownstream_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgccwdownstream");
        }

        private void tbgcchirpupstream_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpupstream");
        }

        private void tbgcchirpdownstream_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpdownstream");
        }

        private void tbgccwupstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgccwupstream2");
        }

        private void tbgccwdownstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgccwdownstream2");
        }

        private void tbgcchirpupstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpupstream2");
        }

        private void tbgcchirpdownstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpdownstream2");
        }

        /// <summary>
        /// Blanks the calibration settings of both channels, whether or not channel 2 is visible.
        /// Pressure, temperature, flows, totals and velocity of sound set by the download are left
        /// as they are.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.MeasuredTransducerDistance = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance = "";
            MainWindow._MainWindow.arc.tbmwcfirstrangeb = "";
            MainWindow._MainWindow.arc.Tbuschirpamplitude = "";
            MainWindow._MainWindow.arc.TbusCWamplitude = "";
            MainWindow._MainWindow.arc.Tbussignalprocrawdata = "";
            MainWindow._MainWindow.arc.Tbussignalprocprocdata = "";
            MainWindow._MainWindow.arc.Tbussignalproctof = "";
            MainWindow._MainWindow.arc.Tbuschirpsamplerate = "";
            MainWindow._MainWindow.arc.TbusCWsamplerate = "";
            MainWindow._MainWindow.arc.tbgccwupstream = "";
            MainWindow._MainWindow.arc.tbgccwdownstream = "";
            MainWindow._MainWindow.arc.tbgcchirpupstream = "";
            MainWindow._MainWindow.arc.tbgcchirpdownstream = "";

            MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = "";
            MainWindow._MainWindow.arc.tbmwcfirstrangeb2 = "";
            MainWindow._MainWindow.arc.Tbuschirpamplitude2 = "";
            MainWindow._MainWindow.arc.TbusCWamplitude2 = "";
            MainWindow._MainWindow.arc.Tbussignalprocrawdata2 = "";
            MainWindow._MainWindow.arc.Tbussignalprocprocdata2 = "";
            MainWindow._MainWindow.arc.Tbussignalproctof2 = "";
            MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = "";
            MainWindow._MainWindow.arc.TbusCWsamplerate2 = "";
            MainWindow._MainWindow.arc.tbgccwupstream2 = "";
            MainWindow._MainWindow.arc.tbgccwdownstream2 = "";
            MainWindow._MainWindow.arc.tbgcchirpupstream2 = "";
            MainWindow._MainWindow.arc.tbgcchirpdownstream2 = "";
        }

        /// <summary>
        /// With true, the reads run on a BackgroundWorker and this method returns at once. With
        /// false, the caller's thread blocks until every reply has arrived, which on the UI thread
        /// freezes the window for that time.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        Refresh();
                    };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Reads the calibration settings of channel 1 and, when it is visible, of channel 2: three
        /// single-float reads per channel plus one 22-float block. TextInformation(1) and
        /// TextInformation(0) bracket the work. The count returned by AnalyzeComStart must be
        /// handed back to AnalyzeComEnd, so both pairs have to stay around all the reads.
        /// </summary>
        private void Refresh()
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            float value;

            // The start value is held until the end of the method and passed back unchanged.
            int comHealthMeter = CommsManager.Instance.AnalyzeComStart();

            string modbuxRegCmd;
            byte[] msg_rxBuff;
            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance", 3, 1, -1);
            CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
            // A short reply leaves the previous value on screen. The read that follows still runs.
            if (msg_rxBuff.Length >= 9)
            {
                value = BitConverter.ToSingle(msg_rxBuff, 3);
                MainWindow._MainWindow.arc.MeasuredTransducerDistance = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            // Each channel-2 read sits directly after its channel-1 counterpart and is skipped
            // entirely while channel 2 is hidden.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance2", 3, 1, -1);
                CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
                if (msg_rxBuff.Length >= 9)
                {
                    value = BitConverter.ToSingle(msg_rxBuff, 3);
                    MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance", 3, 1, -1); //theoretical transducer distance
            CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
            if (msg_rxBuff.Length >= 9)
            {
                value = BitConverter.ToSingle(msg_rxBuff, 3);
                MainWindow._MainWindow.arc.TheoreticalTransducerDistance = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance2", 3, 1, -1);
                CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
                if (msg_rxBuff.Length >= 9)
                {
                    value = BitConverter.ToSingle(msg_rxBuff, 3);
                    MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb", 3, 1, -1); //calibration offset
            CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
            if (msg_rxBuff.Length >= 9)
            {
                value = BitConverter.ToSingle(msg_rxBuff, 3);
                MainWindow._MainWindow.arc.tbmwcfirstrangeb = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb2", 3, 1, -1); //calibration offset
                CommsManager.Instance.WriteRead(modbuxRegCmd, 9, out msg_rxBuff);
                if (msg_rxBuff.Length >= 9)
                {
                    value = BitConverter.ToSingle(msg_rxBuff, 3);
                    MainWindow._MainWindow.arc.tbmwcfirstrangeb2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // Reads 22 floats starting at the chirp amplitude (93 = 5 + 4 × 22). The download's
            // 25-float block starting at the measured distance holds the same settings 14 floats
            // further on, so every offset here is 56 bytes smaller: CW upstream gain sits at 31
            // here and at 87 there.
            modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbuschirpamplitude", 3, 22, -1);
            CommsManager.Instance.WriteRead(modbuxRegCmd, 93, out msg_rxBuff);
            if (msg_rxBuff.Length >= 93)
            {
                value = BitConverter.ToSingle(msg_rxBuff, 3);
                MainWindow._MainWindow.arc.Tbuschirpamplitude = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 23);
                MainWindow._MainWindow.arc.TbusCWamplitude = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 31);
                MainWindow._MainWindow.arc.tbgccwupstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 35);
                MainWindow._MainWindow.arc.tbgccwdownstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 39);
                MainWindow._MainWindow.arc.tbgcchirpupstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 43);
                MainWindow._MainWindow.arc.tbgcchirpdownstream = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Offsets 51 to 59 are floats 12 to 14, and offsets 83 and 87 are floats 20 and
                // 21. The floats between them are not decoded.
                value = BitConverter.ToSingle(msg_rxBuff, 51);
                MainWindow._MainWindow.arc.Tbussignalprocrawdata = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 55);
                MainWindow._MainWindow.arc.Tbussignalprocprocdata = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 59);
                MainWindow._MainWindow.arc.Tbussignalproctof = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 83);
                MainWindow._MainWindow.arc.Tbuschirpsamplerate = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                value = BitConverter.ToSingle(msg_rxBuff, 87);
                MainWindow._MainWindow.arc.TbusCWsamplerate = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                // Channel 2 uses the same 22-float layout and offsets as channel 1.
                modbuxRegCmd = CommsManager.Instance.GetModbuxCmdPfx("tbuschirpamplitude2", 3, 22, -1);
                CommsManager.Instance.WriteRead(modbuxRegCmd, 93, out msg_rxBuff);
                if (msg_rxBuff.Length >= 93)
                {
                    value = BitConverter.ToSingle(msg_rxBuff, 3);
                    MainWindow._MainWindow.arc.Tbuschirpamplitude2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 23);
                    MainWindow._MainWindow.arc.TbusCWamplitude2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 31);
                    MainWindow._MainWindow.arc.tbgccwupstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 35);
                    MainWindow._MainWindow.arc.tbgccwdownstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 39);
                    MainWindow._MainWindow.arc.tbgcchirpupstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 43);
                    MainWindow._MainWindow.arc.tbgcchirpdownstream2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 51);
                    MainWindow._MainWindow.arc.Tbussignalprocrawdata2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 55);
                    MainWindow._MainWindow.arc.Tbussignalprocprocdata2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 59);
                    MainWindow._MainWindow.arc.Tbussignalproctof2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 83);
                    MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    value = BitConverter.ToSingle(msg_rxBuff, 87);
                    MainWindow._MainWindow.arc.TbusCWsamplerate2 = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // IsBlinking is cleared before the communication bracket is closed, so AnalyzeComEnd
            // still receives the count taken before the first read.
            MainWindow._MainWindow.arc.IsBlinking = false;

            CommsManager.Instance.TextInformation(0);
            CommsManager.Instance.AnalyzeComEnd(comHealthMeter);
        }
    }
}
