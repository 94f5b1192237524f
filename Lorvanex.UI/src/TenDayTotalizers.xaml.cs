/*
 * Backs a panel that shows eleven daily accumulator rows and a 24-hour log hour. Each row holds
 * standard volume, actual volume, mass and start time. All values are read from a connected device
 * through CommsManager and stored as properties on the shared MainWindow._MainWindow.arc object.
 * RefreshTabValues does the reads in four fixed blocks, and Refresh chooses whether they run on a
 * worker thread or on the caller's thread. Pressing Return in the log-hour box writes the parsed
 * hours to two registers and reads the first one back. The save button runs a synchronous refresh
 * on a worker, writes the arc values to a semicolon-separated file under the _Logs folder and
 * opens it, while ClearView resets the same arc fields to -1 or empty text.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Diagnostics;
using Lorvanex.Utils;
using Lorvanex.UI.Helpers;
using System.Globalization;

namespace Lorvanex.UI
{
    public partial class TenDayTotalizers : UserControl
    {
        /// <summary>
        /// Folder for the saved CSV files: the executable's directory plus _Logs. File.CreateText
        /// does not create directories, so if this folder is missing the save throws, and that
        /// exception reaches the RunWorkerCompleted handler in bSave10dTotalizers_Click.
        /// </summary>
        readonly string logFileFolderPath = FileHelper.AssemblyDirectory + "\\_Logs\\";
        public TenDayTotalizers()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Acts only on Return; other keys pass through untouched. The box is cleared at once, and
        /// the shown reset time changes only when the device read-back at the end of the worker
        /// succeeds, so the display shows what the device returned rather than what was typed.
        /// </summary>
        private void tb24haccresettime_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var txt = ((TextBox)sender).Text;
                
                // Parsing uses the invariant culture, so "6:30" becomes 6.5 hours. A bare number
                // such as "6" is taken as a number of hours. Text that does not parse is sent
                // as 0.
                if (!TimeSpan.TryParse(txt, CultureInfo.InvariantCulture, out TimeSpan output))
                    output = new TimeSpan(0);
                double inputValue = output.TotalHours;
                // The double parse runs second so that a bare number overrides the TimeSpan
                // result; this matters because TimeSpan.TryParse reads "6" as six days, which is
                // 144 hours, and only this override turns it back into 6.
                if (double.TryParse(txt, NumberStyles.Float, CultureInfo.InvariantCulture, out double hours))
                    inputValue = hours;

                ((TextBox)sender).Text = "";
                // The DoWork delegate touches no control, only the captured inputValue,
                // CommsManager and the arc object, so the text is read and the box cleared on the
                // UI thread before the worker starts.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object s, DoWorkEventArgs args)
                    {
                        byte[] buffdata;
                        // Writes one value (count argument 1, function argument 16) and expects an
                        // 8-byte reply, which is not inspected. The same hours go to
                        // iAcc24hLogHour first and then to iAcc24hLogHour2.
                        string modbusCmdPrefix = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour", 16, 1, inputValue.ToString());
                        CommsManager.Instance.WriteRead(modbusCmdPrefix, 8, out buffdata);
                        // The second register receives the identical value; only the first one is
                        // read back below.
                        modbusCmdPrefix = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour2", 16, 1, inputValue.ToString());
                        CommsManager.Instance.WriteRead(modbusCmdPrefix, 8, out buffdata);
                       

                        // AnalyzeComStart is called after the two writes, so only the read-back
                        // falls inside this bracket; the returned index must be passed to
                        // AnalyzeComEnd at the end of the delegate.
                        int indexx = CommsManager.Instance.AnalyzeComStart();
                        MainWindow._MainWindow.arc.IsBlinking = true;
                        CommsManager.Instance.TextInformation(1);
                        // Blocks the worker thread, not the UI, for one second between the writes
                        // and the read-back.
                        System.Threading.Thread.Sleep(1000);
                       
                        // Reads a single 4-byte value: 3 leading bytes, 4 data bytes and 2
                        // trailing bytes make the 9 expected, and the float sits at offset 3.
                        modbusCmdPrefix = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour", 3, 1, -1);
                        CommsManager.Instance.WriteRead(modbusCmdPrefix, 9, out buffdata);

                        // On a shorter reply the displayed reset time keeps its previous text, but
                        // the blinking flag, the text information and the AnalyzeComEnd bracket
                        // are still closed below.
                        if (buffdata.Length >= 9)
                            MainWindow._MainWindow.arc.tb24hTotalizerResetTime = BitConverter.ToSingle(buffdata, 3).ToString();
                        MainWindow._MainWindow.arc.IsBlinking = false;
                        CommsManager.Instance.TextInformation(0);
                        CommsManager.Instance.AnalyzeComEnd(indexx);
                    };
                    bw.RunWorkerAsync();
                }
            }
        }
        /// <summary>
        /// The button is disabled here on the UI thread. Either path re-enables it: the BeginInvoke
        /// at the end of DoWork on success, or the RunWorkerCompleted handler when DoWork throws.
        /// </summary>
        private void bSave10dTotalizers_Click(object sender, RoutedEventArgs e)
        {

            ((Telerik.Windows.Controls.RadButton)sender).IsEnabled = false;
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += delegate (object ss, DoWorkEventArgs ee)
                {
                    // Refresh(false) runs RefreshTabValues synchronously on this worker thread, so
                    // all day fields on arc are read before any row is written. Passing true would
                    // start another worker and return at once, leaving the rows to be written from
                    // whatever arc held before.
                    Refresh(false);
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    byte[] buffdata;
                    // The name is the TenDayTotalizers1 resource followed by a timestamp with a
                    // 12-hour clock and an AM/PM designator; in an English culture, 2:05:09 PM
                    // gives a time part of 020509PM.
                    string sFileName = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.csv", Properties.Resources.TenDayTotalizers1, DateTime.Now);
                    var filePath = logFileFolderPath + sFileName;
                    using (StreamWriter sw = File.CreateText(filePath))
                    {
                        // The sep=; line tells spreadsheet programs that the delimiter is a
                        // semicolon. Every later row separates cells with ; and ends in CRLF.
                        var firstLine = "sep=;\r\n";
                        sw.Write(firstLine);
                        // Uses the same timestamp pattern as the file name, but DateTime.Now is
                        // read again, so the two can differ by a second.
                        sw.Write(string.Format("{0}:;{1:yyyyMMdd_hhmmsstt}\r\n",Properties.Resources.TenDayTotalizers2, DateTime.Now));
                        
                        // The serial number is also stored on arc, so saving updates the shared
                        // value as a side effect; the tag number below is handled the same way.
                        MainWindow._MainWindow.arc.SerialNo = CommsManager.Instance.FetchSerialNumber("1000");
                        sw.Write(Properties.Resources.TenDayTotalizers3+";" + MainWindow._MainWindow.arc.SerialNo + "\r\n");

                        // Reads five values: 25 bytes = 3 + 5×4 + 2. They are converted from
                        // offset 3 into the tag number text.
                        var modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("tbTagNumber", 3, 5, -1);
                        CommsManager.Instance.WriteRead(modbusCmdPfx, 25, out buffdata);
                        MainWindow._MainWindow.arc.TagNumber = RegisterValueConverter.GetFGMTagNumberFromArray(buffdata, 3);
                        sw.Write(Properties.Resources.TenDayTotalizers4 + ";" + MainWindow._MainWindow.arc.TagNumber + "\r\n");
                        //Totalizer Block
                        modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
                        // Six floats: 29 bytes = 3 + 24 + 2. The first three floats (offsets 3, 7,
                        // 11) pair with the last three (offsets 15, 19, 23) in the same order:
                        // standard volume, volume, mass. GetTotalizerValue merges each pair into
                        // one total.
                        CommsManager.Instance.WriteRead(modbusCmdPfx, 29, out buffdata);
                        // If the reply is short, the three total rows are left out of the file,
                        // but the header row and the eleven day rows below are still written.
                        if (buffdata.Length >= 29)
                        {
                            UInt32 unsignedInt = buffdata[2];
                            float mtupper = BitConverter.ToSingle(buffdata, 3);
                            float mtlower = BitConverter.ToSingle(buffdata, 15);
                            MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(mtupper, mtlower);
                            // ³ is turned into 3 in the volume unit text, so the header has no
                            // superscript character in a file that CreateText writes as UTF-8
                            // without a byte-order mark. The mass unit is written unchanged.
                            sw.Write(Properties.Resources.TenDayTotalizers5 + "[" + MainWindow._MainWindow.arc.StandardVolumeUnit.Replace("³", "3") + "];" + MainWindow._MainWindow.arc.TotalStandardVolume + "\r\n");

                            mtupper = BitConverter.ToSingle(buffdata, 7);
                            mtlower = BitConverter.ToSingle(buffdata, 19);
                            MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(mtupper, mtlower);
                            sw.Write(Properties.Resources.TenDayTotalizers6 + "[" + MainWindow._MainWindow.arc.VolumeUnit.Replace("³", "3") + "];" + MainWindow._MainWindow.arc.TotalVolume + "\r\n");

                            mtupper = BitConverter.ToSingle(buffdata, 11);
                            mtlower = BitConverter.ToSingle(buffdata, 23);
                            MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(mtupper, mtlower);
                            sw.Write(Properties.Resources.TenDayTotalizers7 + "[" + MainWindow._MainWindow.arc.MassUnit + "];" + MainWindow._MainWindow.arc.TotalMass + "\r\n");
                        }
                        // The header row starts with an empty cell so that its standard-volume,
                        // volume, mass and start-time columns sit above the values of the day
                        // rows, whose first cell is a label.
                        sw.Write(";"+Properties.Resources.TenDayTotalizers8 + " [" + MainWindow._MainWindow.arc.StandardVolumeUnit.Replace("³", "3") + "];"+ Properties.Resources.TenDayTotalizers9 + " [" + MainWindow._MainWindow.arc.VolumeUnit.Replace("³", "3") + "];"+ Properties.Resources.TenDayTotalizers10 + " [" + MainWindow._MainWindow.arc.MassUnit + "];"+Properties.Resources.TenDayTotalizers22+";\r\n");

                        // Eleven rows follow, indices 0 to 10. Each row has a label resource, then
                        // standard volume, actual volume, mass and start time as the strings
                        // RefreshTabValues left on arc. A field whose block read was short keeps
                        // its previous text, for example "" after ClearView.
                        sw.Write(Properties.Resources.TenDayTotalizers11 + ";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_0);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_0);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_0);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_0);
                        sw.Write(Properties.Resources.TenDayTotalizers12 + ";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_1);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_1);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_1);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_1);
                        sw.Write(Properties.Resources.TenDayTotalizers13 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_2);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_2);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_2);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_2);
                        sw.Write(Properties.Resources.TenDayTotalizers14 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_3);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_3);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_3);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_3);
                        sw.Write(Properties.Resources.TenDayTotalizers15 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_4);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_4);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_4);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_4);
                        sw.Write(Properties.Resources.TenDayTotalizers16 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_5);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_5);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_5);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_5);
                        sw.Write(Properties.Resources.TenDayTotalizers17 + ";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_6);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_6);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_6);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_6);
                        sw.Write(Properties.Resources.TenDayTotalizers18 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_7);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_7);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_7);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_7);
                        sw.Write(Properties.Resources.TenDayTotalizers19 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_8);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_8);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_8);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_8);
                        sw.Write(Properties.Resources.TenDayTotalizers20 + ";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_9);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_9);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_9);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_9);
                        sw.Write(Properties.Resources.TenDayTotalizers21 +";");
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hStdVol_10);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hActVol_10);
                        sw.Write("{0};", MainWindow._MainWindow.arc.Acc24hMass_10);
                        sw.Write("{0};\r\n", MainWindow._MainWindow.arc.Acc24hStartTime_10);
                        sw.Close();
                        
                    }
                    // The flag is cleared here on the worker; the button and the message boxes are
                    // touched only inside the Dispatcher call, so they run on the UI thread.
                    MainWindow._MainWindow.arc.IsBlinking = false;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ((Telerik.Windows.Controls.RadButton)sender).IsEnabled = true;
                        // Checks the path just written. The success message and the opening of the
                        // file happen only if it is there; otherwise the generic logging failure
                        // message is shown.
                        if (File.Exists(filePath))
                        {
                            MessageBox.Show(Properties.Resources.TenDayTotalizersMessage1);
                            // UseShellExecute = true makes the shell open the CSV with its
                            // associated program. Without it, on runtimes where the default is
                            // false, Process.Start would try to run the file itself.
                            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                        }
                        else
                            MessageBox.Show(Properties.Resources.DataLoggingMessage3);
                    }));
                };
                // Handles only failures. An exception in DoWork, from the device exchange or from
                // creating the file, skips the BeginInvoke above, so this handler clears the flag,
                // re-enables the button and shows the failure message. RunWorkerCompleted is
                // raised on the thread that called RunWorkerAsync, here the UI thread, so sender
                // can be used directly.
                bw.RunWorkerCompleted += delegate (object sc, RunWorkerCompletedEventArgs ce)
                {
                    if (ce.Error != null)
                    {
                        MainWindow._MainWindow.arc.IsBlinking = false;
                        ((Telerik.Windows.Controls.RadButton)sender).IsEnabled = true;
                        MessageBox.Show(Properties.Resources.DataLoggingMessage3);
                    }
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// With true, the reads run on a new worker and Refresh returns at once. With false, they
        /// run on the calling thread, which blocks until all four reads finish; the save handler,
        /// already on a worker, uses false.
        /// </summary>
        public void Refresh(bool isBackGroundWorkerNeeded)
        {
            if (isBackGroundWorkerNeeded)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate (object ss, DoWorkEventArgs ee)
                    {
                            RefreshTabValues();
                    };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                RefreshTabValues();
            }
        }

        /// <summary>
        /// Resets the seven unit codes to -1, and the log-hour text and all 44 day fields (11 rows
        /// × 4) to empty text. It sends nothing to the device and leaves the tag number, serial
        /// number and totals as they are.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.VelocityUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeFlowUnitValue = -1;

            MainWindow._MainWindow.arc.MassUnitValue = -1;
            MainWindow._MainWindow.arc.MassFlowUnitValue = -1;

            MainWindow._MainWindow.arc.PressureUnitValue = -1;
            MainWindow._MainWindow.arc.TemperatureUnitValue = -1;


            MainWindow._MainWindow.arc.tb24hTotalizerResetTime = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_0 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_0 = "";
            MainWindow._MainWindow.arc.Acc24hMass_0 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_0 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_1 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_1 = "";
            MainWindow._MainWindow.arc.Acc24hMass_1 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_1 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_2 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_2 = "";
            MainWindow._MainWindow.arc.Acc24hMass_2 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_2 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_3 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_3 = "";
            MainWindow._MainWindow.arc.Acc24hMass_3 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_3 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_4 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_4 = "";
            MainWindow._MainWindow.arc.Acc24hMass_4 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_4 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_5 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_5 = "";
            MainWindow._MainWindow.arc.Acc24hMass_5 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_5 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_6 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_6 = "";
            MainWindow._MainWindow.arc.Acc24hMass_6 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_6 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_7 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_7 = "";
            MainWindow._MainWindow.arc.Acc24hMass_7 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_7 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_8 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_8 = "";
            MainWindow._MainWindow.arc.Acc24hMass_8 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_8 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_9 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_9 = "";
            MainWindow._MainWindow.arc.Acc24hMass_9 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_9 = "";
            MainWindow._MainWindow.arc.Acc24hStdVol_10 = "";
            MainWindow._MainWindow.arc.Acc24hActVol_10 = "";
            MainWindow._MainWindow.arc.Acc24hMass_10 = "";
            MainWindow._MainWindow.arc.Acc24hStartTime_10 = "";
        }

        /// <summary>
        /// Performs four reads in fixed order, each guarded by a minimum reply length. A short
        /// reply leaves that block's arc fields as they were, and the later blocks still run.
        /// IsBlinking and TextInformation are switched on here but not off; the save handler clears
        /// IsBlinking itself after the file is written.
        /// </summary>
        private void RefreshTabValues()
        {
            byte[] buffdata, buffdata2;
            float mtupper = 0;
            float mtlower = 0;
            float iAcc24hStdVol = 0;
            float iAcc24hActVol = 0;
            float iAcc24hMass = 0;
            float iAcc24hStartTime = 0;
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            // The index returned here is passed to AnalyzeComEnd after Block 4.
            int indexx = CommsManager.Instance.AnalyzeComStart();

            #region Block 1
            // Reads seven floats starting at the velocity unit register: 33 bytes = 3 + 28 + 2.
            // Each float is cast to int, which truncates toward zero, so 3.0 gives 3 and 2.9 would
            // give 2.
            var modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7, -1);
            CommsManager.Instance.WriteRead(modbusCmdPfx, 33, out buffdata);
            if (buffdata.Length >= 33)
            {
                mtupper = BitConverter.ToSingle(buffdata, 3);
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 7);
                MainWindow._MainWindow.arc.VolumeUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 11);
                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 15);
                MainWindow._MainWindow.arc.MassUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 19);
                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 23);
                MainWindow._MainWindow.arc.PressureUnitValue = (int)mtupper;
                mtupper = BitConverter.ToSingle(buffdata, 27);
                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)mtupper;
            }
            #endregion Block 1

            #region Block 2
            // Days 0 to 5 come in one read of 24 floats: 101 bytes = 3 + 96 + 2. Day i occupies 16
            // bytes from offset 3 + 16i, holding standard volume, actual volume, mass and start
            // time; for example, day 5 starts at 83 and its start time sits at 95.
            modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hStdVol_0", 3, 24, -1);
            CommsManager.Instance.WriteRead(modbusCmdPfx, 101, out buffdata);
            if (buffdata.Length >= 101)
            {
                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 3);
                // "0.######" prints up to six decimals with no trailing zeros, using the current
                // culture's decimal separator, so 12.5f gives "12.5" and 3f gives "3".
                MainWindow._MainWindow.arc.Acc24hStdVol_0 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 7);
                MainWindow._MainWindow.arc.Acc24hActVol_0 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 11);
                MainWindow._MainWindow.arc.Acc24hMass_0 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 15);
                // Start times use the invariant culture, so their separator is always a dot (6.5
                // gives "6.5"), unlike the volume and mass fields.
                MainWindow._MainWindow.arc.Acc24hStartTime_0 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);
                
                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 19);
                MainWindow._MainWindow.arc.Acc24hStdVol_1 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 23);
                MainWindow._MainWindow.arc.Acc24hActVol_1 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 27);
                MainWindow._MainWindow.arc.Acc24hMass_1 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 31);
                MainWindow._MainWindow.arc.Acc24hStartTime_1 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 35);
                MainWindow._MainWindow.arc.Acc24hStdVol_2 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 39);
                MainWindow._MainWindow.arc.Acc24hActVol_2 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 43);
                MainWindow._MainWindow.arc.Acc24hMass_2 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 47);
                MainWindow._MainWindow.arc.Acc24hStartTime_2 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 51);
                MainWindow._MainWindow.arc.Acc24hStdVol_3 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 55);
                MainWindow._MainWindow.arc.Acc24hActVol_3 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 59);
                MainWindow._MainWindow.arc.Acc24hMass_3 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 63);
                MainWindow._MainWindow.arc.Acc24hStartTime_3 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 67);
                MainWindow._MainWindow.arc.Acc24hStdVol_4 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 71);
                MainWindow._MainWindow.arc.Acc24hActVol_4 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 75);
                MainWindow._MainWindow.arc.Acc24hMass_4 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 79);
                MainWindow._MainWindow.arc.Acc24hStartTime_4 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 83);
                MainWindow._MainWindow.arc.Acc24hStdVol_5 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata, 87);
                MainWindow._MainWindow.arc.Acc24hActVol_5 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata, 91);
                MainWindow._MainWindow.arc.Acc24hMass_5 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata, 95);
                MainWindow._MainWindow.arc.Acc24hStartTime_5 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

            }
            #endregion Block 2

            #region Block 3
            // Days 6 to 10 come in a second read of 20 floats: 85 bytes = 3 + 80 + 2. The same
            // 16-byte layout restarts at offset 3, so day 6 uses offsets 3–15 and day 10 uses
            // offsets 67–79.
            modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hStdVol_6", 3, 20, -1);
            CommsManager.Instance.WriteRead(modbusCmdPfx, 85, out buffdata2);
            if (buffdata2.Length >= 85)
            {
                iAcc24hStdVol = BitConverter.ToSingle(buffdata2, 3);
                MainWindow._MainWindow.arc.Acc24hStdVol_6 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata2, 7);
                MainWindow._MainWindow.arc.Acc24hActVol_6 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata2, 11);
                MainWindow._MainWindow.arc.Acc24hMass_6 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata2, 15);
                MainWindow._MainWindow.arc.Acc24hStartTime_6 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata2, 19);
                MainWindow._MainWindow.arc.Acc24hStdVol_7 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata2, 23);
                MainWindow._MainWindow.arc.Acc24hActVol_7 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata2, 27);
                MainWindow._MainWindow.arc.Acc24hMass_7 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata2, 31);
                MainWindow._MainWindow.arc.Acc24hStartTime_7 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata2, 35);
                MainWindow._MainWindow.arc.Acc24hStdVol_8 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata2, 39);
                MainWindow._MainWindow.arc.Acc24hActVol_8 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata2, 43);
                MainWindow._MainWindow.arc.Acc24hMass_8 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata2, 47);
                MainWindow._MainWindow.arc.Acc24hStartTime_8 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata2, 51);
                MainWindow._MainWindow.arc.Acc24hStdVol_9 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata2, 55);
                MainWindow._MainWindow.arc.Acc24hActVol_9 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata2, 59);
                MainWindow._MainWindow.arc.Acc24hMass_9 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata2, 63);
                MainWindow._MainWindow.arc.Acc24hStartTime_9 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);

                iAcc24hStdVol = BitConverter.ToSingle(buffdata2, 67);
                MainWindow._MainWindow.arc.Acc24hStdVol_10 = iAcc24hStdVol.ToString("0.######");
                iAcc24hActVol = BitConverter.ToSingle(buffdata2, 71);
                MainWindow._MainWindow.arc.Acc24hActVol_10 = iAcc24hActVol.ToString("0.######");
                iAcc24hMass = BitConverter.ToSingle(buffdata2, 75);
                MainWindow._MainWindow.arc.Acc24hMass_10 = iAcc24hMass.ToString("0.######");
                iAcc24hStartTime = BitConverter.ToSingle(buffdata2, 79);
                MainWindow._MainWindow.arc.Acc24hStartTime_10 = iAcc24hStartTime.ToString(CultureInfo.InvariantCulture);
            }
            #endregion Block 3

            #region Block 4
            // This is the same single-value read as the read-back in the log-hour handler. The
            // reused local iAcc24hStdVol holds the log hour here, not a volume.
            modbusCmdPfx = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour", 3, 1, -1);
            CommsManager.Instance.WriteRead(modbusCmdPfx, 9, out buffdata);
            if (buffdata.Length >= 9)
            {
                iAcc24hStdVol = BitConverter.ToSingle(buffdata, 3);
                MainWindow._MainWindow.arc.tb24hTotalizerResetTime = iAcc24hStdVol.ToString(CultureInfo.InvariantCulture);
            }

            #endregion Block 4
            // Closes the bracket opened with indexx once all four blocks have run.
            CommsManager.Instance.AnalyzeComEnd(indexx);
        }
    }
}
