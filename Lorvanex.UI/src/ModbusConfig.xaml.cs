/*
 * Handles edits on a Modbus settings panel by sending each new value to the connected device and
 * then reading it back, so the shared view state on MainWindow._MainWindow.arc shows what the
 * device holds. Key and drop-down handlers take the value already bound into arc and route it to
 * one of two paths. WriteDCSconfiguration handles the packed register of slave address, byte
 * order, spacing, size and mode. WriteDCSframeFormat handles Txdelay, termination, parity, data
 * bits and stop bits. Both paths read the device, change one field, write, pause and read again on
 * a BackgroundWorker. Baud rate and the service-port address and termination have their own
 * write-then-verify paths. Refresh fills arc from a block of device registers, and ClearView
 * resets arc to blank values.
 */
using Lorvanex.UI.v2.Utils;
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for ModbusConfig.xaml
    /// </summary>
    public partial class ModbusConfig : UserControl
    {
        public ModbusConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Return only passes the sender and the name "cbBaseAddress" to MainWindow.UserKeyDown; no
        /// write to the device happens in this control.
        /// </summary>
        private void tbBaseAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MainWindow._MainWindow.UserKeyDown(sender, "cbBaseAddress");
            }
        }

        /// <summary>
        /// The address is parsed from the bound arc.DCSSlaveAddress string, not from the TextBox
        /// text. A value that is not an Int32, such as "" or "abc", shows a message and nothing is
        /// written.
        /// </summary>
        private void tbSlaveAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int result;
                if (Int32.TryParse(MainWindow._MainWindow.arc.DCSSlaveAddress, out result))
                { 
                    WriteDCSconfiguration(sender, "slave", result);
                }
                else
                {
                    MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage1);
                }
            }
        }

        /// <summary>
        /// Txdelay must parse as a short; "40000" or "" returns silently without writing or telling
        /// the user.
        /// </summary>
        private void tbTxEnableDelay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                short result;
                if (!short.TryParse(MainWindow._MainWindow.arc.DCSTxEnableDelay, out result))
                {
                    return;
                }
                WriteDCSframeFormat("Txdelay", result);
            }
        }

        private void tbServicePortSlaveAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteServicePortConfiguration();
            }
        }

        /// <summary>
        /// The bound baud-rate string is sent as-is. The worker writes it, waits one second, then
        /// reads it back through Verify. The result is accepted only if the read-back is an integer
        /// from 1200 to 115200. Example: "9600" is stored back into arc.DCSBaudRate, while "230400"
        /// or a non-numeric reply shows a message and leaves the combo cleared. Demo mode skips all
        /// of this.
        /// </summary>
        private void cbBaudRate_DropDownClosed(object sender, EventArgs e)
        {
            if (!MainWindow._MainWindow.arc.IsDemoMode)
            {
                // str is read before the selection reset below, so the value sent does not depend
                // on what that reset does to the bound property.
                string str = MainWindow._MainWindow.arc.DCSBaudRate;
                // Queued on the dispatcher, so the combo goes blank after this handler returns and
                // stays blank until a valid read-back is stored.
                this.Dispatcher.BeginInvoke(new Action(() => (sender as RadComboBox).SelectedIndex = -1));
                string cmd = CommsManager.Instance.GetModbuxCmdPfx("cbBaudRate", ModbusCommand.WriteSingleRegister, ScaledFloatType.dcs_comm, str);
                using (var bw = new BackgroundWorker ())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        try
                        {
                            byte[] readData;
                            CommsManager.Instance.WriteRead(cmd, COMMCMD.LEN_08, out readData);
                            // Gives the device a second before the read-back; without it Verify
                            // could return the old setting.
                            Thread.Sleep(1000);
                            string value = CommsManager.Instance.Verify("cbBaudRate", ModbusCommand.ReadHoldingRegisters, ScaledFloatType.dcs_comm, str);
                            if (!int.TryParse(value, out int i) || (i > 115200) || (i < 1200))
                            {
                                // This runs on the worker thread, so the control change has to go
                                // through the Dispatcher.
                                Dispatcher.BeginInvoke(new Action(() => (sender as RadComboBox).SelectedIndex = -1));
                                MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage2);
                                return;
                            }
                            MainWindow._MainWindow.arc.DCSBaudRate = value;
                        }
                        catch (Exception e1)
                        {
                            // Any exception from the write or verify is swallowed, and
                            // arc.DCSBaudRate keeps whatever it held before.
                            e1.ToString();
                        }
                    };

                    // The using block ends as soon as the work is queued, so the handler returns
                    // before the device answers.
                    bw.RunWorkerAsync();
                }

            }
        }

        /// <summary>
        /// Return reuses the drop-down path, with the same demo-mode check and the same verify
        /// step.
        /// </summary>
        private void cbBaudRate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                cbBaudRate_DropDownClosed((sender as RadComboBox), e);
            }
        }

        /// <summary>
        /// The chosen parity is kept in p, then the bound field is blanked to -1.
        /// WriteDCSframeFormat fills it again from the device after its read-back, or leaves it at
        /// -1 if the read fails.
        /// </summary>
        private void cbParity_DropDownClosed(object sender, EventArgs e)
        {
            int p = MainWindow._MainWindow.arc.DCSParity;
            MainWindow._MainWindow.arc.DCSParity = -1;
            WriteDCSframeFormat("parity", p);
        }

        /// <summary>
        /// Unlike the drop-down path, Return sends the current parity without blanking the field
        /// first.
        /// </summary>
        private void cbParity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteDCSframeFormat("parity", MainWindow._MainWindow.arc.DCSParity);
            }
        }

        /// <summary>
        /// Each register-layout handler passes the combo and the value bound in arc.
        /// WriteDCSconfiguration clears the combo at once and changes only the named field of the
        /// packed register.
        /// </summary>
        private void cbRegisterSize_DropDownClosed(object sender, EventArgs e)
        {
            WriteDCSconfiguration((sender as RadComboBox), "size", MainWindow._MainWindow.arc.DCSRegisterSize);
        }

        private void cbRegisterSize_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteDCSconfiguration((sender as RadComboBox), "size", MainWindow._MainWindow.arc.DCSRegisterSize);
            }
        }

        private void cbByteOrdering_DropDownClosed(object sender, EventArgs e)
        {
            WriteDCSconfiguration((sender as RadComboBox), "order", MainWindow._MainWindow.arc.DCSByteOrdering);
        }

        private void cbByteOrdering_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteDCSconfiguration((sender as RadComboBox), "order", MainWindow._MainWindow.arc.DCSByteOrdering);
            }
        }

        private void cbRegisterSpacing_DropDownClosed(object sender, EventArgs e)
        {
            WriteDCSconfiguration((sender as RadComboBox), "spacing", MainWindow._MainWindow.arc.DCSRegisterSpacing);
        }

        private void cbRegisterSpacing_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteDCSconfiguration((sender as RadComboBox), "spacing", MainWindow._MainWindow.arc.DCSRegisterSpacing);
            }
        }

        private void cbModbusMode_DropDownClosed(object sender, EventArgs e)
        {
            WriteDCSconfiguration((sender as RadComboBox), "mode", MainWindow._MainWindow.arc.DCSModbusMode);
        }

        private void cbModbusMode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WriteDCSconfiguration((sender as RadComboBox), "mode", MainWindow._MainWindow.arc.DCSModbusMode);
            }
        }

        /// <summary>
        /// Sends the service-port slave address packed with fixed layout flags into one register,
        /// then verifies it by reading back. Nothing is sent in demo mode.
        /// </summary>
        private void WriteServicePortConfiguration()
        {
            if (MainWindow._MainWindow.arc.IsDemoMode)
            {
                return;
            }
            try
            {
                // Strips every non-digit, so "12a" becomes "12". Regex.Replace throws on a null
                // input; the empty catch then leaves the field unchanged, and the parse below
                // fails on null.
                MainWindow._MainWindow.arc.ServicePortSlaveAddress = Regex.Replace(MainWindow._MainWindow.arc.ServicePortSlaveAddress, "[^0-9]", "");
            }
            catch
            {
            }
            string sslave = MainWindow._MainWindow.arc.ServicePortSlaveAddress;
            // A value that does not parse as Int16, including the empty string the digit filter
            // above leaves when the box held no digits, leaves the field as it is and sends nothing.
            short parsedSlave;
            if (!Int16.TryParse(sslave, out parsedSlave))
            {
                return;
            }

            // The field stays blank while the worker runs and is filled again only if verification
            // succeeds.
            MainWindow._MainWindow.arc.ServicePortSlaveAddress = "";
            // The service-port register packs the address into bits 8-15 and fixed layout flags
            // below it. Example: address 5 gives 5<<8 = 1280, plus order 16 and mode 1 gives 1297.
            int slave = parsedSlave << 8;
            int order = 16;
            int spacing = 0;
            int size = 0;
            int mode = 1;

            // Example: address 5 gives 1280 + 16 + 0 + 0 + 1 = 1297. The float copy is what is
            // both sent and compared.
            int value = slave + order + spacing + size + mode;
            float fValue = value;
            using (var bw = new BackgroundWorker())
            {
                bw.DoWork += (ss ,ee) =>
                {
                    string cmd = CommsManager.Instance.GetModbuxCmdPfx("tbServicePortSlaveAddress", ModbusCommand.WriteSingleRegister, ScaledFloatType.dcs_comm, fValue);
                    byte[] readData;
                    CommsManager.Instance.WriteRead(cmd, COMMCMD.LEN_08, out readData);

                    // arc.slaveId is switched to the new address before Verify runs. If the
                    // read-back text differs from fValue in invariant form (for example "1297"),
                    // the saved old id is put back and the field is left blank.
                    string slaveId = MainWindow._MainWindow.arc.slaveId;
                    MainWindow._MainWindow.arc.slaveId = sslave;
                    if (CommsManager.Instance.Verify("tbServicePortSlaveAddress", ModbusCommand.ReadHoldingRegisters, ScaledFloatType.dcs_comm, fValue.ToString(CultureInfo.InvariantCulture)) != fValue.ToString(CultureInfo.InvariantCulture))
                    {
                        MainWindow._MainWindow.arc.slaveId = slaveId;
                        MainWindow._MainWindow.arc.ServicePortSlaveAddress = "";
                        return;
                    }
                    // On success the field shows the address after the digit filter, for example
                    // "12" for input "12a".
                    MainWindow._MainWindow.arc.ServicePortSlaveAddress = sslave;
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The write runs on the UI thread with the bound arc.cbxModbus value, not on a worker, and
        /// there is no demo-mode check in this handler.
        /// </summary>
        private void tbModbusEnabled_Click(object sender, RoutedEventArgs e)
        {
            CommsManager.Instance.WriteOutputEnable("M1", MainWindow._MainWindow.arc.cbxModbus);
        }

        /// <summary>
        /// A null state counts as false and is converted to 0 or 1. The field is then blanked so
        /// that WriteDCSframeFormat can set it from the device's reply.
        /// </summary>
        private void tbTerminationEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow._MainWindow.arc.DCSTerminationEnabled == null)
            {
                MainWindow._MainWindow.arc.DCSTerminationEnabled = false;
            }
            int value = Convert.ToInt16(MainWindow._MainWindow.arc.DCSTerminationEnabled, CultureInfo.InvariantCulture);
            MainWindow._MainWindow.arc.DCSTerminationEnabled = null;
            WriteDCSframeFormat("termination", value);
        }

        /// <summary>
        /// Null counts as false. The chosen value is captured, then the field is blanked. The
        /// worker writes it, waits two seconds and reads it back. A read result of -1 leaves the
        /// field null. Any other result shows as true when non-zero and false when zero. If the
        /// write returns false, the field stays null.
        /// </summary>
        private void tbServicePortTerminationEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow._MainWindow.arc.ServicePortTerminationEnabled == null)
            {
                MainWindow._MainWindow.arc.ServicePortTerminationEnabled = false;
            }
            bool? value = MainWindow._MainWindow.arc.ServicePortTerminationEnabled;
            MainWindow._MainWindow.arc.ServicePortTerminationEnabled = null;
            using (var bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    float fValue = Convert.ToSingle(value);

                    if (!CommsManager.Instance.WriteServicePortFrameFormat("termination", value))
                    {
                        return;
                    }
                    Thread.Sleep(2000);
                    int result = CommsManager.Instance.ReadServicePortFrameFormat("termination");
                    if (result == -1)
                    {
                        MainWindow._MainWindow.arc.ServicePortTerminationEnabled = null;
                        return;
                    }
                    MainWindow._MainWindow.arc.ServicePortTerminationEnabled = Convert.ToBoolean(result);
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Does a read-modify-write of the packed register addressed as "tbDCSportconfig". It reads
        /// the register, unpacks its five fields and replaces only the one named by parameter. It
        /// then writes all five, waits and reads again, and copies every field from that second
        /// read into arc. Fields the user did not touch therefore also update to the device's
        /// values. Nothing runs in demo mode.
        /// </summary>
        private void WriteDCSconfiguration(object sender, string parameter, int value)
        {
            if (!MainWindow._MainWindow.arc.IsDemoMode)
            {
                // This part runs on the calling UI thread, so the sender is cleared directly
                // before any device traffic.
                if (sender is RadComboBox)
                {
                    (sender as RadComboBox).SelectedIndex = -1;
                }
                else if (sender is TextBox)
                {
                    (sender as TextBox).Text = "";
                }
                using (var bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        // A result of -1 means the read failed; the sender is cleared again and
                        // nothing is written.
                        int r = CommsManager.Instance.ReadDCSConfiguration("tbDCSportconfig");
                        if (r == -1)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (sender is RadComboBox)
                                {
                                    (sender as RadComboBox).SelectedIndex = -1;
                                }
                                else if (sender is TextBox)
                                {
                                    (sender as TextBox).Text = "";
                                }
                            }));
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage4);
                            return;
                        }
                        // The unpacked values keep the device's current settings for every field
                        // except the one replaced below.
                        CommsManager.Instance.DecryptDCSConfigurationValue(r, out Int32 slave, out Int32 order, out Int32 spacing, out Int32 size, out Int32 mode);
                        switch (parameter)
                        {
                            case "slave":
                                slave = value;
                                break;
                            case "order":
                                order = value;
                                break;
                            case "spacing":
                                spacing = value;
                                break;
                            case "size":
                                size = value;
                                break;
                            case "mode":
                                mode = value;
                                break;
                            // An unknown parameter name shows a message and returns before any
                            // write, so the device is untouched.
                            default:
                                MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage3 + " - " + parameter);
                                return;
                        }
                        // A failed write shows a message and skips the read-back, so the control
                        // stays cleared.
                        if (!CommsManager.Instance.WriteDCSConfiguration(slave, order, spacing, size, mode, "tbDCSportconfig"))
                        {
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage4);
                            return;
                        }
                        // Pause before the read-back so the device reports the value just written.
                        Thread.Sleep(1000);
                        r = CommsManager.Instance.ReadDCSConfiguration("tbDCSportconfig");
                        if (r == -1)
                        {
                            Dispatcher.BeginInvoke(new Action(() => {
                                if (sender is RadComboBox)
                                {
                                    (sender as RadComboBox).SelectedIndex = -1;
                                }
                                else if (sender is TextBox)
                                {
                                    (sender as TextBox).Text = "";
                                }
                            }));
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage4);
                            return; 
                        }
                        CommsManager.Instance.DecryptDCSConfigurationValue(r, out slave, out order, out spacing, out size, out mode);
                        // DCSSlaveAddress is a string property, so the integer is converted here.
                        MainWindow._MainWindow.arc.DCSSlaveAddress = slave.ToString();
                        MainWindow._MainWindow.arc.DCSByteOrdering = order;
                        MainWindow._MainWindow.arc.DCSRegisterSpacing = spacing;
                        MainWindow._MainWindow.arc.DCSRegisterSize = size;
                        MainWindow._MainWindow.arc.DCSModbusMode = mode;
                        // A mode change also sets the frame's data field: mode 0 writes data 0 and
                        // mode 1 writes data 1. Any other mode leaves the frame alone. This starts
                        // a second worker from inside this one.
                        if (parameter == "mode")
                        {
                            if (mode == 0)
                            {
                                WriteDCSframeFormat("data", 0);
                            }
                            else if (mode == 1)
                            {
                                WriteDCSframeFormat("data", 1);
                            }
                        }
                    };
                    bw.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Follows the same read-modify-write-verify pattern as WriteDCSconfiguration, on the
        /// frame-format register addressed as "cbParity". If either read returns -1, only the arc
        /// field named by setting is blanked before the message, and the others keep their values.
        /// Nothing runs in demo mode.
        /// </summary>
        private void WriteDCSframeFormat(string setting, int value)
        {
            if (!MainWindow._MainWindow.arc.IsDemoMode)
            {
                using (var bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        int frameFormat = CommsManager.Instance.ReadDCSFrameFormat("cbParity");

                        if (frameFormat == -1)
                        {
                            switch (setting)
                            {
                                case "parity":
                                    MainWindow._MainWindow.arc.DCSParity = -1;
                                    break;
                                case "termination":
                                    MainWindow._MainWindow.arc.DCSTerminationEnabled = null;
                                    break;
                                case "Txdelay":
                                    MainWindow._MainWindow.arc.DCSTxEnableDelay = "";
                                    break;
                                case "data":
                                    MainWindow._MainWindow.arc.DCSDataBits = -1;
                                    break;
                                case "stop":
                                    MainWindow._MainWindow.arc.DCSStopBits = -1;
                                    break;
                            }
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage6);
                            return;
                        }
                        // The current device values fill all five locals, so only the named
                        // setting changes in what is written.
                        CommsManager.Instance.DecryptDCSFrameFormat(frameFormat, out int Txdelay, out int termination, out int parity, out int data, out int stop);
                        switch (setting)
                        {
                            case "Txdelay":
                                Txdelay = value;
                                break;
                            case "termination":
                                termination = value;
                                break;
                            case "parity":
                                parity = value;
                                break;
                            case "data":
                                data = value;
                                break;
                            case "stop":
                                stop = value;
                                break;
                            default:
                                // Here the method shows a message and then continues, writing back
                                // the five values as they were read.
                                MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage5 + " - " + setting);
                                break;
                        }

                        // Parity drives the stop bits whatever setting was requested. Parity 0
                        // forces stop 1, and parity 1 or 2 forces stop 0. Example: asking for stop
                        // 0 while parity is 0 still writes stop 1. Other parity values keep stop
                        // as it is.
                        if (parity == 0)
                        {
                            stop = 1;
                        }
                        else if ((parity == 1) || (parity == 2))
                        {
                            stop = 0;
                        }

                        if (!CommsManager.Instance.WriteDCSFrameFormat(Txdelay, termination, parity, data, stop, "cbParity"))
                        {
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage4);
                            return;
                        }
                        // A longer two-second pause than the configuration path before the frame
                        // is read back.
                        Thread.Sleep(2000);

                        frameFormat = CommsManager.Instance.ReadDCSFrameFormat("cbParity");
                        if (frameFormat == -1)
                        {
                            switch (setting)
                            {
                                case "parity":
                                    MainWindow._MainWindow.arc.DCSParity = -1;
                                    break;
                                case "termination":
                                    MainWindow._MainWindow.arc.DCSTerminationEnabled = null;
                                    break;
                                case "Txdelay":
                                    MainWindow._MainWindow.arc.DCSTxEnableDelay = "";
                                    break;
                                case "data":
                                    MainWindow._MainWindow.arc.DCSDataBits = -1;
                                    break;
                                case "stop":
                                    MainWindow._MainWindow.arc.DCSStopBits = -1;
                                    break;
                            }
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.ModbusConfigMessage6);
                            return;
                        }
                        // Every frame field in arc is replaced from the second read. Termination
                        // shows as true for any non-zero value.
                        CommsManager.Instance.DecryptDCSFrameFormat(frameFormat, out Txdelay, out termination, out parity, out data, out stop);
                        MainWindow._MainWindow.arc.DCSParity = parity;
                        MainWindow._MainWindow.arc.DCSTerminationEnabled = Convert.ToBoolean(termination);
                        MainWindow._MainWindow.arc.DCSTxEnableDelay = Txdelay.ToString();
                        MainWindow._MainWindow.arc.DCSDataBits = data;
                        MainWindow._MainWindow.arc.DCSStopBits = stop;
                    };

                    bw.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Sets every field this panel shows to its blank form: -1 for the combo indexes, "" for
        /// text, and null for the tri-state and checkbox values. cbBaudRate's selection is also
        /// reset directly, alongside its bound string.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.DCSSlaveAddress = "";
            MainWindow._MainWindow.arc.DCSByteOrdering = -1;
            MainWindow._MainWindow.arc.DCSRegisterSpacing = -1;
            MainWindow._MainWindow.arc.DCSRegisterSize = -1;
            MainWindow._MainWindow.arc.DCSModbusMode = -1;
            MainWindow._MainWindow.arc.DCSParity = -1;
            MainWindow._MainWindow.arc.DCSDataBits = -1;
            MainWindow._MainWindow.arc.DCSStopBits = -1;
            MainWindow._MainWindow.arc.DCSTxEnableDelay = "";
            MainWindow._MainWindow.arc.DCSTerminationEnabled = null;
            MainWindow._MainWindow.arc.DCSBaudRate = "";
            cbBaudRate.SelectedIndex = -1;
            MainWindow._MainWindow.arc.DCSBaseAddress = "";
            MainWindow._MainWindow.arc.ServicePortSlaveAddress = "";
            MainWindow._MainWindow.arc.ServicePortTerminationEnabled = null;
            MainWindow._MainWindow.arc.cbxModbus = null;
        }

        /// <summary>
        /// With true, the device reads run on a BackgroundWorker and this call returns at once.
        /// With false, they run on the caller's thread and block until done.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (var bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) => { Refresh(); };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Sets the busy indicators, then does every read between AnalyzeComStart and
        /// AnalyzeComEnd. The value returned by the start call is passed back to the end call, and
        /// the indicators are cleared last.
        /// </summary>
        private void Refresh()
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);

            int sem = CommsManager.Instance.AnalyzeComStart();

            // first simple tbModbusEnabled
            string cmd = CommsManager.Instance.GetModbuxCmdPfx("cbxoutputenable", ModbusCommand.ReadHoldingRegisters, ScaledFloatType.dcs_comm, -1);
            byte[] readData;
            // The length check comes before BitConverter.ToSingle, which needs four bytes from
            // offset 3. A short reply skips the output-enable refresh instead of throwing.
            CommsManager.Instance.WriteRead(cmd, ModbuxReadCmds.ReadByte9, out readData);
            if (readData.Length >= ModbuxReadCmds.ReadByte9)
            {
                float outputEnables = BitConverter.ToSingle(readData, 3);
                RefreshFunc.RefreshOutputEnable(outputEnables);
            }

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbServicePortSlaveAddress", ModbusCommand.ReadHoldingRegisters, ScaledFloatType.dcs_config, -1);
            // Reads one 41-byte block and takes several 4-byte floats from it at fixed offsets 3,
            // 11, 15, 23, 27 and 31. The check requires the whole block, so a short reply leaves
            // every field below unchanged.
            CommsManager.Instance.WriteRead(cmd, 41, out readData);
            if (readData.Length >= 41)
            {
                float f = BitConverter.ToSingle(readData, 3);
                // Reverses the packing in WriteServicePortConfiguration by keeping bits 8 to 15.
                // Example: 1297 is 0x511, and masking and shifting gives 5.
                Int32 i = (Int32)f;
                i = (i & 0x0000FF00) >> 8;
                MainWindow._MainWindow.arc.ServicePortSlaveAddress = i.ToString();

                f = BitConverter.ToSingle(readData, 11);
                // The numbers passed with each float are handed on unchanged to RefreshFunc, which
                // decides which arc field each value fills.
                RefreshFunc.RefreshModbusParameters(5062, f);

                f = BitConverter.ToSingle(readData, 15);
                RefreshFunc.RefreshModbusParameters(5063, f);

                f = BitConverter.ToSingle(readData, 23);
                // Baud rate is formatted with the current culture, while the base address below
                // uses the invariant culture.
                MainWindow._MainWindow.arc.DCSBaudRate = f.ToString();

                f = BitConverter.ToSingle(readData, 27);
                RefreshFunc.RefreshModbusParameters(5066, f);

                f = BitConverter.ToSingle(readData, 31);
                MainWindow._MainWindow.arc.DCSBaseAddress = f.ToString(CultureInfo.InvariantCulture);
            }

            // Ends the exchange using the same value returned by AnalyzeComStart, then turns off
            // the busy indicators.
            CommsManager.Instance.AnalyzeComEnd(sem);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }
    }
}
