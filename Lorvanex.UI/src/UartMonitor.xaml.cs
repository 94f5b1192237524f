/*
 * Polls a serial device once per second while polling is on. It appends the received ASCII text to
 * its own text box and to a popup window's copy, writes it to a temp file, and also writes it to a
 * chosen log file when logging is on. One System.Timers.Timer drives the polling: ChangeStartStop
 * starts and stops it, and the Elapsed handler restarts it only while startStopButtonStatus is
 * still true, so a slow read delays the next tick instead of overlapping it. Commands that change
 * the printout selection run on a BackgroundWorker, pause polling, retry up to ten times with
 * half-second sleeps, and send UI changes through Dispatcher.BeginInvoke. Refresh reads float
 * values from the device into MainWindow._MainWindow.arc, which is also the popup's DataContext.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Timers;
using Lorvanex.Utils;
using System.Diagnostics;
using System.Collections;


namespace Lorvanex.UI
{
    // create a new UartMonitor control
    public partial class UartMonitor : UserControl
    {
        /// <summary>
        /// Popup that mirrors this control's display and buttons. It is created once with the
        /// control, so each label, enable and text change here is also applied to it.
        /// </summary>
        private readonly UartOutputWindow uartPopupWindow = new UartOutputWindow();
        /// <summary>
        /// Polling timer. AutoReset is true, but OnTimedEvent stops it on entry and restarts it at
        /// exit, so each one-second wait is counted from the end of the previous read.
        /// </summary>
        private System.Timers.Timer aTimer;
        /// <summary>
        /// True while polling is on. OnTimedEvent reads it to decide whether to restart the timer,
        /// and cbUartPrintout_DropDownClosed saves and restores it.
        /// </summary>
        private bool startStopButtonStatus;
        /// <summary>
        /// Scratch file. It is emptied at construction and receives every polled chunk, whether or
        /// not logging is on.
        /// </summary>
        private String tempFile;
        /// <summary>
        /// Starts under _Logs in the assembly directory and is replaced by the save dialog. Text is
        /// appended to it only while LogOnOff is true.
        /// </summary>
        private String logFile;

        /// <summary>
        /// Set by the logging toggle handlers and read on the timer's thread in OnTimedEvent.
        /// </summary>
        internal bool LogOnOff;

        public UartMonitor()
        {
            InitializeComponent();

            // SetTimer must run before ChangeStartStop, because ChangeStartStop calls aTimer.Stop.
            // ChangeStartStop(false) also sets both start/stop buttons to START polling.
            SetTimer();
            ChangeStartStop(false);

            // create temp directory
            tempFile = FileHelper.AssemblyDirectory + @"\Temp\uartPrintoutTemp.txt";
            logFile = FileHelper.AssemblyDirectory + @"\_Logs\uartPrintout.txt";
            lLogFileDirectory.Content = logFile;
            // The Temp folder must exist before File.Create.
            if (!System.IO.Directory.Exists(FileHelper.AssemblyDirectory + @"\Temp"))
            {
                System.IO.Directory.CreateDirectory(FileHelper.AssemblyDirectory + @"\Temp");
            }
            // File.Create truncates any existing file, and disposing the returned stream at once
            // releases it. Each new instance therefore starts with an empty temp file.
            File.Create(tempFile).Dispose();

            // adding content for buttons
            bStopUart.Content = "Stop UART";
            togLogDataToFile.Content = "Start logging";
            bChooseDirectory.Content = "Choose directory";
        }

        /// <summary>
        /// The timer is created disabled, so polling only begins through ChangeStartStop(true).
        /// </summary>
        private void SetTimer()
        {
            // Create a timer with a one second interval.
            aTimer = new System.Timers.Timer(1000);
            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the text boxes are updated through the Dispatcher while
        /// the file writes happen directly here.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            aTimer.Stop();
            // read data
            byte[] readBuffer = CommsManager.Instance.ReadData();
            // Encoding.ASCII turns bytes above 127 into '?'. The Replace turns "\n\r" pairs into
            // "\r\n" so the TextBox breaks lines normally; for example, "A\n\rB" becomes "A\r\nB".
            string text = Encoding.ASCII.GetString(readBuffer).Replace("\n\r", "\r\n");

            // display data
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tbUArtDisplay.AppendText(text);
                // update the new uart output window
                uartPopupWindow.tbUArtDisplay.AppendText(text);

                tbUArtDisplay.ScrollToEnd();
                // update the new uart output window
                uartPopupWindow.tbUArtDisplay.ScrollToEnd();
            }));

            // write data to file
            AddTextToFile(tempFile, text);

            if (LogOnOff)
            {
                // write data as log file
                AddTextToFile(logFile, text);
            }

            // continue looping
            if (startStopButtonStatus)
            {
                // If the user stopped polling during the read, startStopButtonStatus is false here
                // and the timer stays stopped.
                aTimer.Start();
            }
        }

        /// <summary>
        /// Opens the file in append mode and closes it on each call, so every chunk reaches the
        /// file before the next tick. The parameter hides the field of the same name and receives
        /// either path. Null text writes nothing.
        /// </summary>
        private void AddTextToFile(string tempFile, string text)
        {

            using (StreamWriter _streamWriter = new StreamWriter(tempFile, true))
            {
                _streamWriter.Write(text ?? "");
            }
        }

        // for using enter to save input into textbox instead of having to manually click the button to save
        public void tbussignalprocrawdata_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the Return key is forwarded. Each of these handlers passes
            // MainWindow.UserKeyDown a name that identifies its text box.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocrawdata");
            }
        }

        public void tbussignalprocprocdata_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocprocdata");
            }
        }
        public void tbussignalproctof_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tbussignalproctof");
            }
        }

        public void tb10211averaging_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "tb10211averaging");
            }
        }

        public void bClearUartDisplay_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the two displays. The temp file and log file keep their content.
            tbUArtDisplay.Clear();
            // clear the text in the individual window as well
            uartPopupWindow.tbUArtDisplay.Clear();
        }

        private void bOpenUartDisplayInNewWindow_Click(object sender, RoutedEventArgs e)
        {
            // Labels and the log path are copied each time the popup is opened, so it shows the
            // current logFile.
            uartPopupWindow.bStopUart.Content = "Stop UART";
            uartPopupWindow.togLogDataToFile.Content = "Start logging";
            uartPopupWindow.bChooseDirectory.Content = "Choose directory";
            uartPopupWindow.lLogFileDirectory.Content = logFile;

            uartPopupWindow.Show();
        }

        public void bStartStop_Click(object sender, RoutedEventArgs e)
        {
            ChangeStartStop(!startStopButtonStatus);
        }

        /// <summary>
        /// Writes writeToEndPoint (0) to UartPrintoutSelected and reads it back to verify. It
        /// retries up to max times on a BackgroundWorker, so the sleeps don't block the UI.
        /// </summary>
        public void bStopUart_Click(object sender, RoutedEventArgs e)
        {

            string ST = "UartPrintoutSelected";
            float writeToEndPoint = 0;

            // stop polling
            ChangeStartStop(false);

            // count also sets the number of dots after Wait: no dot on the first pass, one dot on
            // the second, and so on.
            int count = 0, max = 10;
            float readValue = -1;
            bool isSucess = false;

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += new DoWorkEventHandler(
                delegate (object ss, DoWorkEventArgs ee)
                {
                    do
                    {

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // stop polling
                            ChangeStartStop(false);
                            bStartStop.IsEnabled = false;
                            uartPopupWindow.bStartStop.IsEnabled = false;
                            bStopUart.IsEnabled = false;
                            uartPopupWindow.bStopUart.IsEnabled = false;
                            bStopUart.Content = "Wait" + new string('.', count);
                            uartPopupWindow.bStopUart.Content = "Wait" + new string('.', count);
                        }));


                        // Sends the write command and waits for an 8-byte reply. The reply bytes
                        // are not inspected; success is judged only by the read-back below.
                        string cmdHeader = CommsManager.Instance.GetModbuxCmdPfx(ST, 16, 1, writeToEndPoint);
                        byte[] readData;
                        int cmdLength = 8;
                        CommsManager.Instance.WriteRead(cmdHeader, cmdLength, out readData);

                        // The two 500 ms sleeps give the device time before and after the
                        // read-back. Ten failed passes therefore take at least ten seconds.
                        Thread.Sleep(500);
                        readValue = CommsManager.Instance.Verify(ST, 3, 1, writeToEndPoint);

                        Thread.Sleep(500);

                        // Verification is exact float equality with writeToEndPoint.
                        if (readValue == writeToEndPoint)
                        {
                            isSucess = true;
                        }
                        else
                        {
                            isSucess = false;
                        }

                        count++;

                    } while (!isSucess && count < max);


                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        // update data object
                        MainWindow._MainWindow.arc.UartPrintoutSelected = (int)readValue;

                        if (isSucess)
                        {

                            MessageBox.Show("Stop UART: successful");
                        }
                        else
                        {
                            MessageBox.Show("Stop UART: unsuccessful");
                        }

                        bStopUart.Content = "Stop UART";
                        uartPopupWindow.bStopUart.Content = "Stop UART";

                        // Buttons are re-enabled after either outcome. Polling stays off until the
                        // user starts it again.
                        bStartStop.IsEnabled = true;
                        uartPopupWindow.bStartStop.IsEnabled = true;
                        bStopUart.IsEnabled = true;
                        uartPopupWindow.bStopUart.IsEnabled = true;

                    }));
                });
                bw.RunWorkerAsync();
            }
        }

        // choose directory
        public void bChooseDirectory_Click(object sender, RoutedEventArgs e)
        {
            ChooseDirectoryForUartLog();
        }

        // ability to choose new directory for uart log file
        internal void ChooseDirectoryForUartLog()
        {
            String logFileDir;

            // A logFile shorter than three characters is treated as having no usable folder, so
            // the dialog falls back to _Logs.
            if (logFile.Length < 3)
            {
                logFileDir = FileHelper.AssemblyDirectory + @"\_Logs";
            }
            else
            {
                logFileDir = Path.GetDirectoryName(logFile);
            }


            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.InitialDirectory = logFileDir;
            saveFileDialog.Filter = "txt files (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "txt";
            // The suggested file name is the current selection. For example, 5 gives "5", and
            // DefaultExt makes it 5.txt.
            saveFileDialog.FileName = MainWindow._MainWindow.arc.UartPrintoutSelected.ToString();
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only OK changes logFile. Later ticks append to the new file; earlier log content
                // stays in the old one.
                logFile = saveFileDialog.FileName;
                lLogFileDirectory.Content = logFile;
                uartPopupWindow.lLogFileDirectory.Content = logFile;
            }
        }

        private void ChangeStartStop(bool input)
        {
            // Keeps both windows' start/stop labels in sync with the timer. It touches controls,
            // so callers on other threads reach it through the Dispatcher.
            startStopButtonStatus = input;

            if (startStopButtonStatus)
            {
                bStartStop.Content = "STOP polling";
                uartPopupWindow.bStartStop.Content = "STOP polling";
                aTimer.Start();
            }
            else
            {
                bStartStop.Content = "START polling";
                uartPopupWindow.bStartStop.Content = "START polling";
                aTimer.Stop();
            }
        }

        public void togLogDataToFile_Unchecked(object sender, RoutedEventArgs e)
        {
            togLogDataToFile.Content = "Start logging";
            uartPopupWindow.togLogDataToFile.Content = "Start logging";

            // Both toggles are set so the popup mirrors this control. On this control's toggle,
            // setting IsChecked to the value it already has raises no new event.
            LogOnOff = false;

            togLogDataToFile.IsChecked = false;
            uartPopupWindow.togLogDataToFile.IsChecked = false;
        }

        public void togLogDataToFile_Checked(object sender, RoutedEventArgs e)
        {
            togLogDataToFile.Content = "Stop logging";
            uartPopupWindow.togLogDataToFile.Content = "Stop logging";
            LogOnOff = true;

            togLogDataToFile.IsChecked = true;
            uartPopupWindow.togLogDataToFile.IsChecked = true;
        }

        // need to stop from spam clicking dropdown
        //only asks the endpoint to update the uartoutput value once per user input
        //previously it was asking for a user input for every value the user scrolled pass
        public void cbUartPrintout_DropDownClosed(object sender, EventArgs e)
        {
            bool isSuccess;
            int readValueFromUart = -1, selectedValue = -1;
            // The polling state is saved before it is stopped, so it can be restored when the
            // worker finishes.
            bool startStopButtonStatusTemp = startStopButtonStatus;
            int count = 0, max = 10;

            // stop polling
            ChangeStartStop(false);


            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += new DoWorkEventHandler(
                delegate (object ss, DoWorkEventArgs ee)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // In both windows, the combo box is disabled and hidden and a Wait label
                        // is shown in its place until the loop ends.
                        cbUartPrintout.IsEnabled = false;

                        //  use this for MIC panel:
                        cbUartPrintout.Visibility = Visibility.Hidden;
                        lUartPrintout.Visibility = Visibility.Visible;

                        bStartStop.IsEnabled = false;

                        lUartPrintout.Content = "Wait" + new string('.', count);

                        // update popup window
                        uartPopupWindow.cbUartPrintout.IsEnabled = false;

                        //  use this for MIC panel:
                        uartPopupWindow.cbUartPrintout.Visibility = Visibility.Hidden;
                        uartPopupWindow.lUartPrintout.Visibility = Visibility.Visible;

                        uartPopupWindow.bStartStop.IsEnabled = false;

                        uartPopupWindow.lUartPrintout.Content = "Wait" + new string('.', count);

                        selectedValue = (int)((Telerik.Windows.Controls.RadComboBox)sender).SelectedValue;
                    }));
                    // reset the uart printout
                    byte[] readBuffer = CommsManager.Instance.ReadData();

                    do
                    {
                        // Passes the current model value and a callback that stores the value it
                        // reports into arc. Success comes back through isSuccess.
                        MainWindow._MainWindow.UartDropDownClosed(MainWindow._MainWindow.arc.UartPrintoutSelected,
                                                                "UartPrintoutSelected", (x) =>
                                                                {
                                                                    MainWindow._MainWindow.arc.UartPrintoutSelected = (int)x;
                                                                }, out isSuccess);

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lUartPrintout.Content = "Wait" + new string('.', count);
                            uartPopupWindow.lUartPrintout.Content = "Wait" + new string('.', count);
                        }));

                        // check uart read is correct for registers used in the ADC
                        if (!isSuccess && selectedValue >= 20)
                        {
                            Thread.Sleep(500);
                            readBuffer = CommsManager.Instance.ReadData();
                            string outputData = Encoding.ASCII.GetString(readBuffer).Replace("\n\r", "\r\n");

                            int r = outputData.IndexOf("\r\n");
                            int s = outputData.Length;

                            // '\r\n' needs to be in the string and there are more characters after it
                            if (r > 3 && r + 3 < s)
                            {
                                int.TryParse(outputData.Substring(r + 2, 2), out readValueFromUart);

                                if (readValueFromUart == selectedValue)
                                {
                                    isSuccess = true;
                                }
                                else
                                {
                                    isSuccess = false;
                                }
                            }


                        }
                        count++;
                    } while (count < max && !isSuccess);

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cbUartPrintout.IsEnabled = true;
                        bStartStop.IsEnabled = true;

                        cbUartPrintout.Visibility = Visibility.Visible;
                        lUartPrintout.Visibility = Visibility.Hidden;

                        uartPopupWindow.cbUartPrintout.IsEnabled = true;
                        uartPopupWindow.bStartStop.IsEnabled = true;

                        uartPopupWindow.cbUartPrintout.Visibility = Visibility.Visible;
                        uartPopupWindow.lUartPrintout.Visibility = Visibility.Hidden;

                        // Restores the combo boxes in both windows and brings polling back to its
                        // saved state.
                        ChangeStartStop(startStopButtonStatusTemp);
                    }));


                    if (!isSuccess)
                    {
                        // Shown only after all max passes have run without success.
                        MessageBox.Show("Setting UART output is NOT successful");
                    }
                });
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on every visibility change. It points the popup back at MainWindow's
        /// UartMonitorUserControl and binds it to arc.
        /// </summary>
        private void bOpenUartDisplayInNewWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // give reference to popup window
            uartPopupWindow.mainControl = MainWindow._MainWindow.UartMonitorUserControl;

            // pass data to popup window
            uartPopupWindow.DataContext = MainWindow._MainWindow.arc;
        }

        public void ClearView()
        {
            // Resets the model fields to -1 and empty strings and stops polling. logFile keeps its
            // current path.
            MainWindow._MainWindow.arc.UartPrintoutSelected = -1;
            MainWindow._MainWindow.arc.Tbussignalprocrawdata = "";
            MainWindow._MainWindow.arc.Tbussignalprocprocdata = "";
            MainWindow._MainWindow.arc.Tbussignalproctof = "";
            MainWindow._MainWindow.arc.Tb10211averaging = "";
            lLogFileDirectory.Content = logFile;

            ChangeStartStop(false);
        }

        public void Refresh(bool withBackgroundWorker)
        {
            // With true, the reads run on a worker and this returns at once. With false, the
            // caller blocks until every reply has been handled.
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += new DoWorkEventHandler(
                                        delegate (object ss, DoWorkEventArgs ee)
                                        {
                                            Refresh();

                                        }
                                    );
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            float readValueF;
            string cmdHeader;
            byte[] outputData;

            // AnalyzeComStart's result is handed back to AnalyzeComEnd. IsBlinking and
            // TextInformation are switched on here and off after the reads.
            int analysisStart = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            {
                // Each read sends a header built from a name and two numbers. Expected lengths are
                // 9 for one float and 17 for three. A shorter reply leaves that model field
                // unchanged.
                cmdHeader = CommsManager.Instance.GetModbuxCmdPfx("UartPrintoutSelected", 3, 1, -1);
                CommsManager.Instance.WriteRead(cmdHeader, 9, out outputData);

                if (outputData.Length >= 9)
                {
                    // The float starts at byte 3. BitConverter uses the machine's byte order, and
                    // the cast to int drops any fraction.
                    readValueF = BitConverter.ToSingle(outputData, 3);
                    MainWindow._MainWindow.arc.UartPrintoutSelected = (int)readValueF;
                }

                cmdHeader = CommsManager.Instance.GetModbuxCmdPfx("tbussignalprocrawdata", 3, 3, -1);
                CommsManager.Instance.WriteRead(cmdHeader, 17, out outputData);

                if (outputData.Length >= 17)
                {
                    // The three floats sit at offsets 3, 7 and 11, four bytes apart. The invariant
                    // culture always uses a dot, for example 1.5f becomes "1.5".
                    readValueF = BitConverter.ToSingle(outputData, 3);
                    MainWindow._MainWindow.arc.Tbussignalprocrawdata = readValueF.ToString(CultureInfo.InvariantCulture);

                    readValueF = BitConverter.ToSingle(outputData, 7);
                    MainWindow._MainWindow.arc.Tbussignalprocprocdata = readValueF.ToString(CultureInfo.InvariantCulture);

                    readValueF = BitConverter.ToSingle(outputData, 11);
                    MainWindow._MainWindow.arc.Tbussignalproctof = readValueF.ToString(CultureInfo.InvariantCulture);

                }

                cmdHeader = CommsManager.Instance.GetModbuxCmdPfx("tb10211averaging", 3, 1, -1);
                CommsManager.Instance.WriteRead(cmdHeader, 9, out outputData);

                if (outputData.Length >= 9)
                {
                    readValueF = BitConverter.ToSingle(outputData, 3);
                    MainWindow._MainWindow.arc.Tb10211averaging = readValueF.ToString(CultureInfo.InvariantCulture);
                }
            }
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
            CommsManager.Instance.AnalyzeComEnd(analysisStart);
        }

        public void lLogFileDirectory_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Paths shorter than three characters are ignored. GetDirectoryName can return null,
            // for example for a root path, and then nothing opens.
            if (logFile.Length < 3)
            {
                return;
            }

            string path = Path.GetDirectoryName(logFile);
            if (path != null) System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
    /// <summary>
    /// Maps stored printout values to the values shown in the combo box. Both directions cast value
    /// to int, so a value that isn't a boxed int throws InvalidCastException.
    /// </summary>
    public class ComboBoxConverterUartPrintout : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // fpga ranges from 0-9, 20-38
            // program code adds in +11 to the 20-38s if they are 20-38: need to remove for GUI readability
            if ((int)value > 9)
                return (int)value - 11;

            return (int)value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // fpga ranges from 0-9, 20-38
            // program code adds in +11 to the 20-38s if they are 20-38
            if ((int)value > 9)
                return (int)value + 11;

            return (int)value;
        }
    }
}
