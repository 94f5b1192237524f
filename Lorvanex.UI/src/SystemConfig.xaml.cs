/*
 * Lets the user view and change an instrument's system settings over the register link held by the
 * CommsManager singleton. Every shown value lives in properties of MainWindow._MainWindow.arc, not
 * in the controls. Refresh reads blocks of registers, decodes each 4-byte float from offset 3 of
 * the reply and stores it in arc, and ClearView sets those properties back to -1 or empty. Plain
 * fields and combo boxes are sent through MainWindow helpers. Date, time, totalizer and file
 * upload work runs on BackgroundWorker threads, and its longer sessions are bracketed by
 * AnalyzeComStart/AnalyzeComEnd with the returned id, with IsBlinking and TextInformation(1)/(0)
 * marking the activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for SystemConfig.xaml
    /// </summary>
    public partial class SystemConfig : UserControl
    {  
        public SystemConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides both register file buttons, so neither the file upload nor the file download is
        /// offered from this screen.
        /// </summary>
        public void SetupScreen()
        {
            bDownloadRegistersValuesFromFile.Visibility = System.Windows.Visibility.Hidden;
            bUploadRegistersValuesFromFile.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// On Return, parses text laid out like the display format "HH:mm:ss dd.MM.yyyy", writes it
        /// to the instrument and reads the clock back after 2 s, so the value shown is what the
        /// device holds. Each bad-input path shows its own resource message and returns before any
        /// device write.
        /// </summary>
        private void tbInstrumentDateTime_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Int32 year = 0;
                Int32 month = 0;
                Int32 day = 0;
                Int32 hour = 0;
                Int32 minute = 0;
                Int32 second = 0;

                string sDateTime = tbInstrumentDateTime.Text;
                // The box is emptied before parsing, so rejected input is not left in it.
                tbInstrumentDateTime.Text = "";

                string[] sDateTimeArray;
                string[] sDateArray;
                try
                {
                    // Any run of spaces separates the time from the date, and words after the date
                    // are ignored. With no date part, index 1 throws and the catch shows message
                    // 1. For "09:15:00" as part 0, the colon split gives hour 9, minute 15, second
                    // 0; part 1 splits on dots into day, month and year, in that order.
                    string[] arrayStringDateSpace = sDateTime.Split("    ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    sDateTimeArray = arrayStringDateSpace[0].Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    sDateArray = arrayStringDateSpace[1].Split(".".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.SystemConfigMessage1+"\r\n" + ex.Message);
                    return;
                }
                bool par, parM, parD, parHour, parMin, parSec;
                
                // Exactly three time fields are needed, so "09:15" gives two and shows message 2.
                // The flags are assigned only in these branches, and the else branches return, so
                // they are definitely assigned for the check below.
                if (sDateTimeArray.Length == 3)
                {
                    parHour = Int32.TryParse(sDateTimeArray[0], out hour);
                    parMin = Int32.TryParse(sDateTimeArray[1], out minute);
                    parSec = Int32.TryParse(sDateTimeArray[2], out second);
                }
                else 
                {
                    System.Windows.MessageBox.Show(Properties.Resources.SystemConfigMessage2);
                    return;
                }

                if (sDateArray.Length == 3)
                {
                    parD = Int32.TryParse(sDateArray[0], out day);
                    parM = Int32.TryParse(sDateArray[1], out month);
                    par = Int32.TryParse(sDateArray[2], out year);
                }
                else
                {
                    System.Windows.MessageBox.Show(Properties.Resources.SystemConfigMessage3);
                    return;
                }
                // All six fields must be integers, so "09:15:0a" fails here. Ranges such as month
                // 13 are not checked here and are left to the DateTime constructor, which runs on
                // the worker thread.
                if (par && parM && parD && parHour && parMin && parSec)
                {
                }
                else
                {    
                    System.Windows.MessageBox.Show(Properties.Resources.SystemConfigMessage4);
                    return;
                }
                // Device I/O runs on a pool thread, so the 2 s wait does not freeze the UI.
                // Leaving the using block right after RunWorkerAsync does not stop work that has
                // already started.
                using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
                {
                    backgroundWorker1.DoWork += (ss, ee) =>
                    {
                        DateTime dt = new DateTime(year, month, day, hour, minute, second);
                        // The write comes first, then the session opens and activity is signalled.
                        // The 2 s sleep gives the instrument time before its clock is read back.
                        CommsManager.Instance.WriteDateTime(dt, "tbInstrumentDateTime");
                        int anComUnitId = CommsManager.Instance.AnalyzeComStart();
                        MainWindow._MainWindow.arc.IsBlinking = true;
                        CommsManager.Instance.TextInformation(1);
                        System.Threading.Thread.Sleep(2000);
                        DateTime dtMeasured = CommsManager.Instance.ReadDateTime("tbInstrumentDateTime");
                        MainWindow._MainWindow.arc.InstrumentDateTime = dtMeasured.ToString("HH:mm:ss dd.MM.yyyy");
                        MainWindow._MainWindow.arc.IsBlinking = false;
                        CommsManager.Instance.TextInformation(0);
                        // Must get the same id that AnalyzeComStart returned above.
                        CommsManager.Instance.AnalyzeComEnd(anComUnitId);
                    };
                    backgroundWorker1.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Sends the chosen unit key under the register name "cbVelocityUnit". The bound value is
        /// set to -1 first, the same empty value ClearView uses, and only the callback puts a value
        /// back, cast from its float argument to int.
        /// </summary>
        private void cbVelocityUnit_DropDownClosed(object sender, EventArgs e)
        {
            if (cbVelocityUnit.SelectedItem == null)
                return;
            // The boxed item is unboxed through a nullable pair. An item of any other type gives
            // null, and so key 0.
            int iiVelocityUnit = (cbVelocityUnit.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.VelocityUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiVelocityUnit, "cbVelocityUnit", delegate (float x)
            {
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)x;
            });
        }
        /// <summary>
        /// Return commits the current selection the same way closing the drop-down does. Every
        /// combo box below has a KeyDown handler of this form.
        /// </summary>
        private void cbVelocityUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbVelocityUnit_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Same flow as the velocity unit for "cbVolumeUnit", then the standard temperature
        /// register is read again and shown.
        /// </summary>
        private void cbVolumeUnit_DropDownClosed(object sender, EventArgs e)
        {
            if (cbVolumeUnit.SelectedItem == null)
                return;
            int iiVolumeUnit = (cbVolumeUnit.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;

            MainWindow._MainWindow.arc.VolumeUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiVolumeUnit, "cbVolumeUnit", delegate (float x)
            {
                MainWindow._MainWindow.arc.VolumeUnitValue = (int)x;
            });
            using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
            {
                backgroundWorker1.DoWork += (ss, ee) =>
                {
                    // The 200 ms pause comes before the read. One float makes a 9-byte reply: 3
                    // header bytes + 4 data bytes + 2 trailing bytes, with the value at offset 3.
                    // A shorter reply leaves the old text. Unlike Refresh, ToString here uses the
                    // current culture, so a decimal comma can appear.
                    System.Threading.Thread.Sleep(200);
                    string cmd3 = CommsManager.Instance.GetModbuxCmdPfx("tbStdTemperature", 3, 1);
                    byte[] result3;
                    CommsManager.Instance.WriteRead(cmd3, 9, out result3);
                    if (result3.Length >= 9)
                    {
                        float f = BitConverter.ToSingle(result3, 3);
                        MainWindow._MainWindow.arc.tbStdTemperature = f.ToString();
                    }
                };
                backgroundWorker1.RunWorkerAsync();
            }

        }
        private void cbVolumeUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbVolumeUnit_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Repeats the volume unit flow for "cbVolumeFlow", including the delayed read-back of the
        /// standard temperature.
        /// </summary>
        private void cbVolumeFlow_DropDownClosed(object sender, EventArgs e)
        {
            if (cbVolumeFlow.SelectedItem == null)
                return;
            int iiVolumeFlow = (cbVolumeFlow.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.VolumeFlowUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiVolumeFlow, "cbVolumeFlow", delegate (float x)
            {
                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)x;

            });
            using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
            {
                backgroundWorker1.DoWork += (ss, ee) =>
                {
                    System.Threading.Thread.Sleep(200);
                    string cmd3 = CommsManager.Instance.GetModbuxCmdPfx("tbStdTemperature", 3, 1);
                    byte[] result3;
                    CommsManager.Instance.WriteRead(cmd3, 9, out result3);
                    if (result3.Length >= 9)
                    {
                        float f = BitConverter.ToSingle(result3, 3);
                        MainWindow._MainWindow.arc.tbStdTemperature = f.ToString();
                    }
                };
                backgroundWorker1.RunWorkerAsync();
            }

        }
        private void cbVolumeFlow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbVolumeFlow_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Same pattern as the velocity unit, for register name "cbMassUnit", with no extra
        /// read-back.
        /// </summary>
        private void cbMassUnit_DropDownClosed(object sender, EventArgs e)
        {
            if (cbMassUnit.SelectedItem == null)
                return;
            int iiMassUnit = (cbMassUnit.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.MassUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiMassUnit, "cbMassUnit", delegate (float x)
            {
                MainWindow._MainWindow.arc.MassUnitValue = (int)x;
            });
        }
        private void cbMassUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbMassUnit_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Same pattern for "cbMassFlow": -1 first, then the callback stores the result cast to
        /// int.
        /// </summary>
        private void cbMassFlow_DropDownClosed(object sender, EventArgs e)
        {
            if (cbMassFlow.SelectedItem == null)
                return;
            int iiMassFlow = (cbMassFlow.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.MassFlowUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiMassFlow, "cbMassFlow", delegate (float x)
            {
                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)x;
            });
        }
        private void cbMassFlow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbMassFlow_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Same pattern for "cbPressureUnit".
        /// </summary>
        private void cbPressureUnit_DropDownClosed(object sender, EventArgs e)
        {
            if (cbPressureUnit.SelectedItem == null)
                return;
            int iiPressureUnit = (cbPressureUnit.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.PressureUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiPressureUnit, "cbPressureUnit", delegate (float x)
            {
                MainWindow._MainWindow.arc.PressureUnitValue = (int)x;
            });
        }
        private void cbPressureUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbPressureUnit_DropDownClosed(sender, e);
        }
        /// <summary>
        /// Same pattern for "cbTemperatureUnit".
        /// </summary>
        private void cbTemperatureUnit_DropDownClosed(object sender, EventArgs e)
        {
            if (cbTemperatureUnit.SelectedItem == null)
                return;
            int iiTemperatureUnit = (cbTemperatureUnit.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.TemperatureUnitValue = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiTemperatureUnit, "cbTemperatureUnit", delegate (float x)
            {
                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)x;
            });
        }
        private void cbTemperatureUnit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbTemperatureUnit_DropDownClosed(sender, e);
        }

        /// <summary>
        /// Uses the register name "iSystemConfiguration" rather than the control's name. It then
        /// calls SelectRegistersModal.Setup after handing the new value to UserDropDownClosed.
        /// </summary>
        private void cbSystemConfiguration_DropDownClosed(object sender, EventArgs e)
        {
            if (cbSystemConfiguration.SelectedItem == null)
                return;
            int iiSystemConfiguration = (cbSystemConfiguration.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;
            MainWindow._MainWindow.arc.SystemConfiguration = -1;
            MainWindow._MainWindow.UserDropDownClosed(iiSystemConfiguration, "iSystemConfiguration", delegate (float x)
            {
                MainWindow._MainWindow.arc.SystemConfiguration = (int)x;
            });
            MainWindow._MainWindow.SelectRegistersModal.Setup();
        }
        private void cbSystemConfiguration_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbSystemConfiguration_DropDownClosed(sender, e);
        }


        /// <summary>
        /// Sends the PC clock to the instrument and reads the instrument clock back after 2 s, with
        /// the same session steps as typed entry.
        /// </summary>
        private void bSyncTime_Click(object sender, RoutedEventArgs e)
        {
            using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
            {
                backgroundWorker1.DoWork += (ss, ee) =>
                {
                    DateTime dt = DateTime.Now;
                    // The shown PC time and the value written come from one DateTime.Now reading,
                    // so both carry the same second.
                    MainWindow._MainWindow.arc.PCDateTime = dt.ToString("HH:mm:ss dd.MM.yyyy");

                    
                    CommsManager.Instance.WriteDateTime(dt, "tbInstrumentDateTime");
                    int anComUnitId = CommsManager.Instance.AnalyzeComStart();
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    CommsManager.Instance.TextInformation(1);
                    System.Threading.Thread.Sleep(2000);
                    DateTime dtMeasured = CommsManager.Instance.ReadDateTime("tbInstrumentDateTime");
                    MainWindow._MainWindow.arc.InstrumentDateTime = dtMeasured.ToString("HH:mm:ss dd.MM.yyyy");
                    MainWindow._MainWindow.arc.IsBlinking = false;
                    CommsManager.Instance.TextInformation(0);
                    CommsManager.Instance.AnalyzeComEnd(anComUnitId);
                };
                backgroundWorker1.RunWorkerAsync();
            }
        }

        /// <summary>
        /// On Return, turns the text into hours, writes the value to two registers, then reads the
        /// first one back to show it.
        /// </summary>
        private void tb24hTotalizerResetTime_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                double ddInput;
                TimeSpan timeSpan;
                // TimeSpan parsing accepts "h:mm", and a bare number is taken as hours. For
                // example, "6:30" gives TotalHours = 6.5 and "7" gives 7. Text that does not parse
                // sends 0 instead of being rejected.
                bool parsed = TimeSpan.TryParse(((TextBox)sender).Text, CultureInfo.InvariantCulture, out timeSpan);
                if (parsed)
                    ddInput = timeSpan.TotalHours;
                else
                    ddInput = 0;
                // TimeSpan takes a bare "7" as 7 days, which is 168 hours. This second parse
                // succeeds for plain numbers and replaces that with 7.
                if (double.TryParse(((TextBox)sender).Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double hours))
                    ddInput = hours;
                ((TextBox)sender).Text = "";
                using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
                {
                    backgroundWorker1.DoWork += (ss, ee) =>
                    {
                        byte[] result;
                        // The same value goes to both registers, formatted with the current
                        // culture, and each write expects an 8-byte reply.
                        string cmd = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour", 16, 1, ddInput.ToString());
                        CommsManager.Instance.WriteRead(cmd, 8, out result);
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour2", 16, 1, ddInput.ToString());
                        CommsManager.Instance.WriteRead(cmd, 8, out result);
                        // The session opens only after both writes, so it covers just the wait and
                        // the read-back.
                        int anComUnitId = CommsManager.Instance.AnalyzeComStart();
                        MainWindow._MainWindow.arc.IsBlinking = true;
                        CommsManager.Instance.TextInformation(1);

                        System.Threading.Thread.Sleep(1000);

                        // Only the first register is read back after 1 s. A short reply keeps
                        // the old display.
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("iAcc24hLogHour", 3, 1);
                        CommsManager.Instance.WriteRead(cmd, 9, out result);
                        if (result.Length >= 9)
                            MainWindow._MainWindow.arc.tb24hTotalizerResetTime = BitConverter.ToSingle(result, 3).ToString();



                        MainWindow._MainWindow.arc.IsBlinking = false;
                        CommsManager.Instance.TextInformation(0);
                        CommsManager.Instance.AnalyzeComEnd(anComUnitId);
                    };
                    backgroundWorker1.RunWorkerAsync();
                }

            }
        }




        /// <summary>
        /// Return hands the text box and its register name to MainWindow.UserKeyDown. The text box
        /// handlers below differ only in that name.
        /// </summary>
        private void tbCutOffVelocity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "iCutOffVelocity");
            }
        }
        private void tbCutOffVelocity2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "iCutOffVelocity2");
            }
        }
        private void tbStdTemperature_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbStdTemperature");
            }
        }
        private void tbStdPressure_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbStdPressure");
            }
        }
        private void tbViscosity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbViscosity");
            }
        }
        /// <summary>
        /// Names ending in 2 address the second system, which Refresh reads only when
        /// System2Visible is Visible.
        /// </summary>
        private void tbStdTemperature2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbStdTemperature2");
            }
        }
        private void tbStdPressure2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbStdPressure2");
            }
        }
        private void tbViscosity2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbViscosity2");
            }
        }



        /// <summary>
        /// Writes register values from a chosen .fgm text file. Leading lines whose first field is
        /// not an integer are treated as header and blanked. Each remaining non-blank line is sent
        /// as address and value, with up to three tries, and a report with one line per register is
        /// shown at the end.
        /// </summary>
        private void bUploadRegistersValuesFromFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog1.Filter = Properties.Resources.SystemConfigMessage5+" (*.fgm)|*.fgm;*.FGM";
            OpenFileDialog1.InitialDirectory = FileHelper.AssemblyDirectory + "\\_Logs";
            if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string sRawText = File.ReadAllText(OpenFileDialog1.FileName);
                // Splitting on both '\r' and '\n' with empty entries removed drops blank lines, so
                // CRLF and bare LF files give the same lines.
                string[] LinesArray = sRawText.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                bool finalNumb;
                int i = 0;
                try
                {
                    // Stops at the first line that starts with an integer. If none does, i runs
                    // past the end, the IndexOutOfRangeException lands in the catch, and the
                    // expected format is shown.
                    do
                    {
                        string[] temp = LinesArray[i].Replace('@', ';').Replace(',', ';').Split(';');

                        int num1;
                        finalNumb = Int32.TryParse(temp[0], out num1);
                        if (finalNumb == false)
                        {
                            LinesArray[i] = "";
                        }
                        i += 1;
                    } while (finalNumb == false);

                }
                catch (System.Exception)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.SystemConfigMessage6 + "\r\n" + "<register_address>;<register_value>\r\nExample:\r\n10024; 0.5; Measured TD distance[m]\r\n10038; 11; Chirp Amplitude[V]");
                    return;
                }

                // RunWorkerCompleted clears this busy flag, and it also runs when the worker
                // throws.
                MainWindow._MainWindow.radBusyIndicator.IsBusy = true;

                using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
                {
                    backgroundWorker1.DoWork += (ss, ee) =>
                    {
                        byte[] dummTelUnitConf;
                        string data;
                        // counter counts failed tries for the current register and is reset after
                        // each register.
                        int counter = 0;
                        string tempMess = Properties.Resources.SystemConfigMessage7 + "\r\n";

                        string status = "";
                        MainWindow._MainWindow.arc.pbUploadRegistersValuesFromFileMaximum = LinesArray.Length - i - 1;
                        MainWindow._MainWindow.arc.pbUploadRegistersValuesFromFileValue = 0;
                        bool parsedVerification;
                        foreach (string temp1 in LinesArray)
                        {
                            if (!(String.IsNullOrWhiteSpace(temp1)) & finalNumb)
                            {
                                // Fields after the second one, such as the label in the example
                                // format, are ignored. A line with one field throws at
                                // parArray[1], which ends the worker, and RunWorkerCompleted then
                                // shows the message and resets blinking and progress.
                                string[] parArray = temp1.Replace('@', ';').Replace(',', ';').Split(';'); 
                                string addr = parArray[0];
                                string data2send = parArray[1];

                                MainWindow._MainWindow.arc.IsBlinking = true;
                                do
                                {
                                    // The addresses that have a case below hold text spread over 5
                                    // or 8 registers. They are written by WriteLongString and
                                    // checked by VerifyLongString instead of a single-register
                                    // write.
                                    if (addr == "10000" || 
                                        addr == "10005" || 
                                        addr == "10010" || 
                                        addr == "10018" ||
                                        addr == "20000" || 
                                        addr == "20005" ||
                                        addr == "20010" || 
                                        addr == "20018")
                                    {
                                        switch (addr)
                                        {
                                            case "10000":
                                                CommsManager.Instance.WriteLongString(data2send, "tbTagNumber", 5);
                                                data = CommsManager.Instance.VerifyLongString("tbTagNumber", 3, 5, data2send);
                                                break;
                                            case "10005":
                                                CommsManager.Instance.WriteLongString(data2send, "tbCompany", 5);
                                                data = CommsManager.Instance.VerifyLongString("tbCompany", 3, 5, data2send);
                                                break;
                                            case "10010":
                                                CommsManager.Instance.WriteLongString(data2send, "tbInstallation", 8);
                                                data = CommsManager.Instance.VerifyLongString("tbInstallation", 3, 8, data2send);
                                                break;
                                            case "10018":
                                                CommsManager.Instance.WriteLongString(data2send, "tbDescription", 5);
                                                data = CommsManager.Instance.VerifyLongString("tbDescription", 3, 5, data2send);
                                                break;
                                            default:
                                                data = "error";
                                                break;
                                        }
                                    }
                                    else if (Int32.TryParse(addr, out int iiAdr))
                                    {
                                        string cmd4 = CommsManager.Instance.GetModbuxCmdManual(addr, 16, 1, data2send);
                                        CommsManager.Instance.WriteRead(cmd4, 8, out dummTelUnitConf);

                                        data = CommsManager.Instance.VerifyRawAddress(addr, 3, 1, data2send);
                                    }
                                    else
                                    {
                                        // A non-numeric address does no I/O. It is tried three
                                        // times and reported with value "Error".
                                        data = "error";
                                        data2send = "Error";
                                    }

                                    // Only the exact string "error" counts as a failure. Success
                                    // sets counter to 3 to leave the loop, so a register is tried
                                    // at most three times; error, error, OK is reported as OK.
                                    if (data == "error")
                                    {
                                        counter += 1;
                                        parsedVerification = false;
                                        status = "Error";
                                    }
                                    else
                                    {
                                        counter = 3;
                                        parsedVerification = true;
                                        status = "OK";
                                    }
                                } while (parsedVerification == false && counter < 3);

                                // Each register adds one report line and one progress step,
                                // whether it passed or not.
                                tempMess = tempMess + "Register #" + addr + "   Value: " + data2send + "   status: " + status + "\r\n";
                                MainWindow._MainWindow.arc.pbUploadRegistersValuesFromFileValue++;

                                counter = 0;
                                MainWindow._MainWindow.arc.IsBlinking = false;
                            }
                        }

                        // The full report appears in one message box after all lines, shown from
                        // the worker thread.
                        System.Windows.MessageBox.Show(tempMess);
                        MainWindow._MainWindow.arc.pbUploadRegistersValuesFromFileValue = 0;
                    };
                    backgroundWorker1.RunWorkerCompleted += RunWorkerCompleted;
                    backgroundWorker1.RunWorkerAsync();
                }

            }

        }

        private void bDownloadRegistersValuesFromFile_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.radBusyIndicator.IsBusy = true;

            using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
            {
                backgroundWorker1.DoWork += (ss, ee) =>
                {
                };
                backgroundWorker1.RunWorkerCompleted += RunWorkerCompleted;
                backgroundWorker1.RunWorkerAsync();
            }


        }
        /// <summary>
        /// Runs when a worker with this handler attached finishes. On error it also clears the
        /// blinking flag and the progress the worker may have left set.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainWindow._MainWindow.radBusyIndicator.IsBusy = false;
            if (e.Error != null)
            {
                MainWindow._MainWindow.arc.IsBlinking = false;
                MainWindow._MainWindow.arc.pbUploadRegistersValuesFromFileValue = 0;
                System.Windows.MessageBox.Show(e.Error.Message);
            }
        }

        /// <summary>
        /// Resets the combo-bound values to -1, the same value the drop-down handlers set while
        /// waiting, and the text values to empty, until Refresh fills them again.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.SystemConfiguration = -1;
            MainWindow._MainWindow.arc.InstrumentDateTime = "";
            MainWindow._MainWindow.arc.tb24hTotalizerResetTime = "";
            MainWindow._MainWindow.arc.VelocityUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeFlowUnitValue = -1;
            MainWindow._MainWindow.arc.MassUnitValue = -1;
            MainWindow._MainWindow.arc.MassFlowUnitValue = -1;
            MainWindow._MainWindow.arc.PressureUnitValue = -1;
            MainWindow._MainWindow.arc.TemperatureUnitValue = -1;
            MainWindow._MainWindow.arc.SerialNo = "";
            MainWindow._MainWindow.arc.PCDateTime = "";
            MainWindow._MainWindow.arc.tbStdTemperature = "";
            MainWindow._MainWindow.arc.tbStdPressure = "";
            MainWindow._MainWindow.arc.tbViscosity = "";
            MainWindow._MainWindow.arc.tbCutOffVelocity = "";
            MainWindow._MainWindow.arc.PipeInternalDia = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance = "";
            MainWindow._MainWindow.arc.tbStdTemperature2 = "";
            MainWindow._MainWindow.arc.tbStdPressure2 = "";
            MainWindow._MainWindow.arc.tbViscosity2 = "";
            MainWindow._MainWindow.arc.tbCutOffVelocity2 = "";
            MainWindow._MainWindow.arc.PipeInternalDia2 = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = "";
        }

        /// <summary>
        /// true runs the read on a pool thread. false runs it on the caller's thread, which stays
        /// blocked through every request in the sequence.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker backgroundWorker1 = new BackgroundWorker())
                {
                    backgroundWorker1.DoWork += (ss, ee) =>
                    {
                        Refresh();
                    };
                    backgroundWorker1.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Reads the instrument in fixed blocks inside one session. For n floats the expected reply
        /// length is 3 + 4·n + 2, so 5 gives 25, 6 gives 29, 7 gives 33 and 31 gives 129. Float k
        /// sits at offset 3 + 4·k. A block with a short reply is skipped, and its properties keep
        /// their old values.
        /// </summary>
        private void Refresh()
        {
            float ff;
            string cmd;
            byte[] result;
            int anComUnitId = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbSerial", 3, 5);
            CommsManager.Instance.WriteRead(cmd, 25, out result);
            if (result.Length >= 25)
            {
                // The serial number is decoded from the start of the block. The system
                // configuration is float 4, at offset 19 = 3 + 4·4.
                MainWindow._MainWindow.arc.SerialNo =  Helpers.RegisterValueConverter.GetFGMSerialNumberFromArray(result, 3) ;
                ff = BitConverter.ToSingle(result, 19);
                MainWindow._MainWindow.arc.SystemConfiguration = (int)ff;
            }
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbInstrumentDateTime", 3, 6);
            // Six floats give 29 bytes, in the order year, month, day, hour, minute, second.
            // Values outside DateTime ranges, such as zeros from a cleared clock, make the
            // constructor throw, and the old display is kept.
            CommsManager.Instance.WriteRead(cmd, 29, out result);
            if (result.Length >= 29)
            {
                float f1 = BitConverter.ToSingle(result, 3);
                float f2 = BitConverter.ToSingle(result, 7);
                float f3 = BitConverter.ToSingle(result, 11);
                float f4 = BitConverter.ToSingle(result, 15);
                float f5 = BitConverter.ToSingle(result, 19);
                float f6 = BitConverter.ToSingle(result, 23);
                try
                {
                    DateTime dt = new DateTime((int)f1, (int)f2, (int)f3, (int)f4, (int)f5, (int)f6);
                    MainWindow._MainWindow.arc.InstrumentDateTime = dt.ToString("HH:mm:ss dd.MM.yyyy");
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
            // PC time is taken after the instrument read, so the two clocks shown differ by
            // however long that read took.
            MainWindow._MainWindow.arc.PCDateTime = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy");

            // Seven consecutive unit codes, in the same order as the seven unit combo boxes, each
            // cast from float to int.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7);
            CommsManager.Instance.WriteRead(cmd, 33, out result);
            if (result.Length >= 33)
            {
                ff = BitConverter.ToSingle(result, 3);
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 7);
                MainWindow._MainWindow.arc.VolumeUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 11);
                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 15);
                MainWindow._MainWindow.arc.MassUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 19);
                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 23);
                MainWindow._MainWindow.arc.PressureUnitValue = (int)ff;
                ff = BitConverter.ToSingle(result, 27);
                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)ff;
            }

            // 31 floats, of which only floats 0, 15, 16 and 20 (offsets 3, 63, 67 and 83) are
            // shown. They use the invariant culture, so they always have a decimal dot.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("iCutOffVelocity", 3, 31);
            CommsManager.Instance.WriteRead(cmd, 129, out result);
            if (result.Length >= 129)
            {
                ff = BitConverter.ToSingle(result, 3);
                MainWindow._MainWindow.arc.tbCutOffVelocity = ff.ToString(CultureInfo.InvariantCulture);
                ff = BitConverter.ToSingle(result, 63);
                MainWindow._MainWindow.arc.tbStdTemperature = ff.ToString(CultureInfo.InvariantCulture);
                ff = BitConverter.ToSingle(result, 67);
                MainWindow._MainWindow.arc.tbStdPressure = ff.ToString(CultureInfo.InvariantCulture);
                ff = BitConverter.ToSingle(result, 83);
                MainWindow._MainWindow.arc.tb24hTotalizerResetTime = ff.ToString(CultureInfo.InvariantCulture);
            }
            // "0.000000##" keeps at least 6 and at most 8 decimals, so 1.5 shows as "1.500000".
            // Unlike the neighbouring fields, it follows the current culture.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbViscosity", 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out result);
            if (result.Length >= 9)
            {
                ff = BitConverter.ToSingle(result, 3);
                MainWindow._MainWindow.arc.tbViscosity = ff.ToString("0.000000##");
            }
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPipeInternalDiameter", 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out result);
            if (result.Length >= 9)
            {
                ff = BitConverter.ToSingle(result, 3);
                MainWindow._MainWindow.arc.PipeInternalDia = ff.ToString(CultureInfo.InvariantCulture);
            }
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance", 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out result);
            if (result.Length >= 9)
            {
                ff = BitConverter.ToSingle(result, 3);
                MainWindow._MainWindow.arc.TheoreticalTransducerDistance = ff.ToString(CultureInfo.InvariantCulture);
            }
            // Second-system values are read only while its panel is visible. Otherwise they keep
            // what they held, which is empty after ClearView.
            if (MainWindow._MainWindow.arc.System2Visible == System.Windows.Visibility.Visible)
            {
                // Same 31-float layout as the first system, but the field at offset 83 is not read
                // here.
                cmd = CommsManager.Instance.GetModbuxCmdPfx("iCutOffVelocity2", 3, 31);
                CommsManager.Instance.WriteRead(cmd, 129, out result);
                if (result.Length >= 129)
                {
                    ff = BitConverter.ToSingle(result, 3);
                    MainWindow._MainWindow.arc.tbCutOffVelocity2 = ff.ToString(CultureInfo.InvariantCulture);
                    ff = BitConverter.ToSingle(result, 63);
                    MainWindow._MainWindow.arc.tbStdTemperature2 = ff.ToString(CultureInfo.InvariantCulture);
                    ff = BitConverter.ToSingle(result, 67);
                    MainWindow._MainWindow.arc.tbStdPressure2 = ff.ToString(CultureInfo.InvariantCulture);
                }
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbViscosity2", 3, 1);
                CommsManager.Instance.WriteRead(cmd, 9, out result);
                if (result.Length >= 9)
                {
                    ff = BitConverter.ToSingle(result, 3);
                    MainWindow._MainWindow.arc.tbViscosity2 = ff.ToString("0.000000##");
                }
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPipeInternalDiameter2", 3, 1);
                CommsManager.Instance.WriteRead(cmd, 9, out result);
                if (result.Length >= 9)
                {
                    ff = BitConverter.ToSingle(result, 3);
                    MainWindow._MainWindow.arc.PipeInternalDia2 = ff.ToString(CultureInfo.InvariantCulture);
                }
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance2", 3, 1);
                CommsManager.Instance.WriteRead(cmd, 9, out result);
                if (result.Length >= 9)
                {
                    ff = BitConverter.ToSingle(result, 3);
                    MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = ff.ToString(CultureInfo.InvariantCulture);
                }
            }
            // Closes the session with the id from the start of Refresh and clears the activity
            // flags.
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
            CommsManager.Instance.AnalyzeComEnd(anComUnitId);

        }
    }
}
