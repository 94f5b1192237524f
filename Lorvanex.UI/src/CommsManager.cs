using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// The serial Modbus RTU link to one device: Instance is the flow meter, InstanceCalBox the
    /// Zero Cal Box on a second port. Requests are hex text built from a register name (Cmd) or
    /// address. Every register is 4 bytes: numbers travel as little-endian float32 and text as 4
    /// ASCII characters a register. WriteRead holds ComPortLock for one exchange and gives back
    /// either a whole reply with a correct CRC or an empty array, never null.
    /// </summary>
    public class CommsManager
    {
        public static CommsManager Instance { get; } = new CommsManager(new ModbusCmds(DeviceModel.FGM160), -1);
        public static CommsManager InstanceCalBox { get; } = new CommsManager(new ModbusCmds("calbox"), 1);

        /// <summary>
        /// Passed to TextInformation as (int).
        /// </summary>
        public enum ExchangeMode
        {
            ExchangingFinish = 0,
            ExchangingStart = 1
        }

        public ModbusCmds Cmd { get; private set; }

        /// <summary>
        /// "COMn"; the screens refuse names without "COM". Takes effect at the next OpenPort.
        /// </summary>
        public string PortName { get; set; } = string.Empty;

        /// <summary>
        /// Held by every exchange, and by callers that need several exchanges in a row
        /// (AnalyzeComStart, the firmware upload).
        /// </summary>
        public object ComPortLock { get; } = new object();

        /// <summary>
        /// Per read, and the silence that ends a text download, in milliseconds.
        /// </summary>
        private const int ReadTimeout = 1000;
        private const int DownloadSilence = 3000;

        private readonly BitConv bitConv = new BitConv();
        private SerialPort port;

        /// <summary>
        /// The slave id of the device, or -1 for the meter, whose id is arc.slaveId and whose
        /// port state is shown in arc.IsComPortOpen.
        /// </summary>
        private readonly int deviceId;

        private CommsManager(ModbusCmds cmd, int deviceId)
        {
            Cmd = cmd;
            this.deviceId = deviceId;
        }

        /// <summary>
        /// Opens PortName at 38400 baud, 8 data bits, no parity and 2 stop bits, the meter's
        /// service-port defaults. A port that is already open counts as success. With showMessage
        /// a failure is also shown to the user.
        /// </summary>
        public bool OpenPort(bool showMessage = false)
        {
            string error = null;
            lock (ComPortLock)
            {
                if (!IsComPortOpen() && string.IsNullOrEmpty(PortName))
                {
                    error = Properties.Resources.CommsManager1;
                }
                else if (!IsComPortOpen())
                {
                    try
                    {
                        port = new SerialPort(PortName, 38400, Parity.None, 8, StopBits.Two);
                        port.ReadTimeout = ReadTimeout;
                        port.WriteTimeout = ReadTimeout;
                        port.Open();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        error = Properties.Resources.CommsManager3 + " " + PortName;
                    }
                    catch (IOException)
                    {
                        error = Properties.Resources.CommsManager2 + " " + PortName;
                    }
                    catch (Exception ex)
                    {
                        error = Properties.Resources.CommsManager4 + " " + ex.Message;
                    }
                    if (error != null)
                    {
                        port?.Dispose();
                        port = null;
                    }
                }
            }
            if (deviceId < 0)
            {
                ShowPortState(error == null);
            }
            if (error != null && showMessage)
            {
                ShowMessage(error);
            }
            return error == null;
        }

        /// <summary>
        /// Closes the port; with showMessage a failure is shown to the user.
        /// </summary>
        public void ClosePort(bool showMessage = false)
        {
            string error = null;
            lock (ComPortLock)
            {
                try
                {
                    port?.Close();
                }
                catch (Exception ex)
                {
                    error = Properties.Resources.CommsManager5 + " " + ex.Message;
                }
                port = null;
            }
            if (deviceId < 0)
            {
                ShowPortState(false);
            }
            if (error != null && showMessage)
            {
                ShowMessage(error);
            }
        }

        public bool IsComPortOpen()
        {
            return port != null && port.IsOpen;
        }

        /// <summary>
        /// Locks the port for a run of exchanges and returns the read timeout, which
        /// AnalyzeComEnd restores before it unlocks. Both must run on the same thread.
        /// </summary>
        public int AnalyzeComStart()
        {
            Monitor.Enter(ComPortLock);
            return port != null ? port.ReadTimeout : ReadTimeout;
        }

        public void AnalyzeComEnd(int oldTimeOut)
        {
            if (port != null)
            {
                port.ReadTimeout = oldTimeOut;
            }
            if (Monitor.IsEntered(ComPortLock))
            {
                Monitor.Exit(ComPortLock);
            }
        }

        /// <summary>
        /// Traces the exchange state: 1 (ExchangingStart) exchanging, 9 a logged sample, anything
        /// else idle.
        /// </summary>
        public void TextInformation(int state)
        {
            string text = state == (int)ExchangeMode.ExchangingStart ? Properties.Resources.CommsManager10
                : state == 9 ? Properties.Resources.CommsManager12 : Properties.Resources.CommsManager11;
            Trace.WriteLine(PortName + ": " + text);
        }

        /// <summary>
        /// A read of count registers from the register named regName (slave -1: the device's own
        /// id), e.g. ("iVersionAppCode_DSP", 3, 1) gives "01030BBB0001F60B" for slave 1.
        /// </summary>
        public string GetModbuxCmdPfx(string regName, int functionCode, int count, int slave = -1)
        {
            return Frame(slave, regName, functionCode, count, null);
        }

        /// <summary>
        /// A function 16 write of value to each of the count registers.
        /// </summary>
        public string GetModbuxCmdPfx(string regName, int functionCode, int count, float value, int slave = -1)
        {
            return Frame(slave, regName, functionCode, count, Data(count, new[] { bitConv.FloatToHex(value) }));
        }

        /// <summary>
        /// A function 16 write of numbers given as text, "." or "," as decimal separator. Several
        /// values are separated by ';'; the last one fills the remaining registers.
        /// </summary>
        public string GetModbuxCmdPfx(string regName, int functionCode, int count, string value)
        {
            return Frame(-1, regName, functionCode, count, Data(count, value.Split(';').Select(bitConv.StrToHex).ToArray()));
        }

        /// <summary>
        /// As GetModbuxCmdPfx; address is a register address such as "3001", or a register name.
        /// </summary>
        public string GetModbuxCmdManual(string address, int functionCode, int count)
        {
            return Frame(-1, address, functionCode, count, null);
        }

        public string GetModbuxCmdManual(string address, int functionCode, int count, string value)
        {
            return GetModbuxCmdPfx(address, functionCode, count, value);
        }

        public string GetModbuxCmdManual(string address, int functionCode, int count, float[] values)
        {
            return Frame(-1, address, functionCode, count, Data(count, values.Select(bitConv.FloatToHex).ToArray()));
        }

        /// <summary>
        /// Sends the hex frame cmd and waits for the reply. The reply's own header decides its
        /// length (function 3: byte count + 5; 16: 8; an exception: 5), else expectedLength. A reply
        /// from another slave or function, a short one or one with a wrong CRC is refused: the
        /// response is then empty.
        /// </summary>
        public void WriteRead(string cmd, int expectedLength, out byte[] response)
        {
            response = new byte[0];
            lock (ComPortLock)
            {
                if (!IsComPortOpen() || string.IsNullOrEmpty(cmd))
                {
                    return;
                }
                try
                {
                    byte[] request = Modbus.HexToBytes(cmd);
                    port.DiscardInBuffer();
                    port.Write(request, 0, request.Length);

                    byte[] reply = new byte[260];
                    int length = Math.Min(expectedLength, reply.Length), read = 0;
                    try
                    {
                        while (read < length)
                        {
                            read += port.Read(reply, read, length - read);
                            if (read >= 3)
                            {
                                length = reply[1] == 3 ? reply[2] + 5 : reply[1] == 0x10 || reply[1] == 6 ? 8 : (reply[1] & 0x80) != 0 ? 5 : length;
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    byte[] frame = reply.Take(length).ToArray();
                    if (read >= length && reply[0] == request[0] && (reply[1] & 0x7F) == request[1] && Modbus.IsCrcCorrect(frame))
                    {
                        response = frame;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(PortName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the register back and returns its value, or float.MinValue when there is no
        /// reply.
        /// </summary>
        public float Verify(string reg, int functionCode, int count, float value)
        {
            byte[] reply = ReadRegisters(reg, functionCode, count);
            return reply.Length > 0 ? BitConverter.ToSingle(reply, 3) : float.MinValue;
        }

        /// <summary>
        /// Reads the register back and returns value when it holds the number value stands for
        /// (so "0123" matches 123), else "error".
        /// </summary>
        public string Verify(string reg, int functionCode, int count, string value)
        {
            byte[] reply = ReadRegisters(reg, functionCode, count);
            return reply.Length > 0 && BitConverter.ToString(reply, 3, 4).Replace("-", "") == bitConv.StrToHex(value) ? value : "error";
        }

        public string VerifyRawAddress(string address, int functionCode, int count, string value)
        {
            return Verify(address, functionCode, count, value);
        }

        /// <summary>
        /// Reads count text registers back and returns their text when it equals value (cut to 4
        /// characters a register), else "error".
        /// </summary>
        public string VerifyLongString(string reg, int functionCode, int count, string value)
        {
            byte[] reply = ReadRegisters(reg, functionCode, count);
            string text = reply.Length > 0 ? Encoding.ASCII.GetString(reply, 3, count * 4).Replace("\0", "") : null;
            return text != null && text == (value.Length > count * 4 ? value.Substring(0, count * 4) : value) ? text : "error";
        }

        /// <summary>
        /// Writes value as ASCII into count registers, padded with NUL or cut to fit.
        /// </summary>
        public void WriteLongString(string value, string reg, int count)
        {
            byte[] text = new byte[count * 4];
            Encoding.ASCII.GetBytes(value, 0, Math.Min(value.Length, text.Length), text, 0);
            WriteRead(Frame(-1, reg, 16, count, BitConverter.ToString(text).Replace("-", "")), 8, out _);
        }

        /// <summary>
        /// The clock in six registers from reg: year, month, day, hour, minute, second. No reply
        /// or no valid date is told to the user and gives DateTime.MinValue.
        /// </summary>
        public DateTime ReadDateTime(string reg)
        {
            byte[] reply = ReadRegisters(reg, 3, 6);
            if (reply.Length > 0)
            {
                int[] v = Enumerable.Range(0, 6).Select(i => (int)BitConverter.ToSingle(reply, 3 + 4 * i)).ToArray();
                try
                {
                    return new DateTime(v[0], v[1], v[2], v[3], v[4], v[5]);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
            ShowMessage(Properties.Resources.CommsManager13);
            return DateTime.MinValue;
        }

        public void WriteDateTime(DateTime dateTime, string reg)
        {
            float[] values = { dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second };
            WriteRead(GetModbuxCmdManual(reg, 16, 6, values), 8, out _);
        }

        /// <summary>
        /// Sends the write that starts a text download and collects the text up to the end mark
        /// of the type (SignalHandler.endOfDownloadedSignal), or, for a type without one, until the
        /// meter is silent for DownloadSilence. The 8-byte echo of the write is left out.
        /// </summary>
        public byte[] ReadSignalBlock(string frameWithCrc, SignalHandler.SignalType type)
        {
            var data = new List<byte>();
            SignalHandler.endOfDownloadedSignal.TryGetValue(type, out string end);
            lock (ComPortLock)
            {
                if (!IsComPortOpen())
                {
                    return data.ToArray();
                }
                try
                {
                    byte[] request = Modbus.HexToBytes(frameWithCrc);
                    port.DiscardInBuffer();
                    port.Write(request, 0, request.Length);
                    var silence = Stopwatch.StartNew();
                    while (silence.ElapsedMilliseconds < DownloadSilence)
                    {
                        byte[] chunk = new byte[port.BytesToRead];
                        if (chunk.Length == 0)
                        {
                            Thread.Sleep(20);
                            continue;
                        }
                        data.AddRange(chunk.Take(port.Read(chunk, 0, chunk.Length)));
                        silence.Restart();
                        if (end != null && Encoding.ASCII.GetString(data.ToArray()).Contains(end))
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(PortName + ": " + ex.Message);
                }
            }
            if (data.Count >= 8 && data[1] == 0x10 && Modbus.IsCrcCorrect(data.Take(8).ToArray()))
            {
                data.RemoveRange(0, 8);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Whatever has arrived since the last read (UART printout, firmware page replies);
        /// empty when nothing has.
        /// </summary>
        public byte[] ReadData()
        {
            lock (ComPortLock)
            {
                try
                {
                    if (IsComPortOpen() && port.BytesToRead > 0)
                    {
                        byte[] data = new byte[port.BytesToRead];
                        return data.Take(port.Read(data, 0, data.Length)).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(PortName + ": " + ex.Message);
                }
            }
            return new byte[0];
        }

        /// <summary>
        /// Sends the first length bytes as they are (a firmware page); the reply is read with
        /// ReadData.
        /// </summary>
        public void WriteByteArray(byte[] data, int length)
        {
            lock (ComPortLock)
            {
                try
                {
                    if (IsComPortOpen())
                    {
                        port.DiscardInBuffer();
                        port.Write(data, 0, length);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(PortName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The serial number in the two registers from address, e.g. "2019-0123"; null without a
        /// reply.
        /// </summary>
        public string FetchSerialNumber(string address)
        {
            WriteRead(GetModbuxCmdManual(address, 3, 2), 13, out byte[] reply);
            return Helpers.RegisterValueConverter.GetFGMSerialNumberFromArray(reply, 3);
        }

        /// <summary>
        /// The meter model from the system configuration: dual path and double (3, 4, 13, 14)
        /// are FGM260, the single paths FGM160. Without a reply the user is told and FGM260, the
        /// model that shows everything, is taken. Cmd is rebuilt for the model.
        /// </summary>
        public DeviceModel FetchSystemType()
        {
            DeviceModel model = DeviceModel.FGM260;
            WriteRead(GetModbuxCmdPfx("iSystemConfiguration", 3, 1), 9, out byte[] reply);
            if (reply.Length >= 9)
            {
                int configuration = (int)BitConverter.ToSingle(reply, 3);
                model = configuration % 10 == 3 || configuration % 10 == 4 ? DeviceModel.FGM260 : DeviceModel.FGM160;
            }
            else
            {
                ShowMessage(Properties.Resources.CommsManager14);
            }
            Cmd = new ModbusCmds(model);
            return model;
        }

        /// <summary>
        /// Fills the combo with the machine's serial ports.
        /// </summary>
        public void SetPortNameValues(RadComboBox comboBox)
        {
            comboBox.ItemsSource = SerialPort.GetPortNames().OrderBy(n => n).ToList();
        }

        /// <summary>
        /// Rewrites either "." or "," to the current culture's decimal separator so both spellings
        /// parse. Under any other separator the text is left unchanged.
        /// </summary>
        public string SetCorrectDecimalSeparator(string text)
        {
            switch (Convert.ToString(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                case ",":
                    text = text.Replace(".", ",");
                    break;
                case ".":
                    text = text.Replace(",", ".");
                    break;
            }
            return text;
        }

        /// <summary>
        /// A DCS port configuration word (5063), or -1 without a reply.
        /// </summary>
        public int ReadDCSConfiguration(string reg)
        {
            return ReadWord(reg);
        }

        public bool WriteDCSConfiguration(int slave, int order, int spacing, int size, int mode, string reg)
        {
            return WriteWord(reg, (slave << 8) | (order << 4) | (spacing << 3) | (size << 2) | mode);
        }

        /// <summary>
        /// Configuration word bits: 8-15 slave address, 4-5 byte order, 3 register spacing, 2
        /// register size, 0-1 Modbus mode. The service-port word 5060 is packed the same way.
        /// </summary>
        public void DecryptDCSConfigurationValue(int value, out int slave, out int order, out int spacing, out int size, out int mode)
        {
            slave = (value >> 8) & 0xFF;
            order = (value >> 4) & 3;
            spacing = (value >> 3) & 1;
            size = (value >> 2) & 1;
            mode = value & 3;
        }

        /// <summary>
        /// A DCS frame format word (5066), or -1 without a reply.
        /// </summary>
        public int ReadDCSFrameFormat(string reg)
        {
            return ReadWord(reg);
        }

        public bool WriteDCSFrameFormat(int txDelay, int termination, int parity, int data, int stop, string reg)
        {
            return WriteWord(reg, (txDelay << 8) | (termination << 4) | (parity << 2) | (data << 1) | stop);
        }

        /// <summary>
        /// Frame format word bits: 8-15 Tx enable delay, 4 termination, 2-3 parity, 1 data bits, 0
        /// stop bits. The service-port word 5062 is packed the same way (0x1103: delay 0x11, no
        /// termination, no parity, 8 data bits, 2 stop bits).
        /// </summary>
        public void DecryptDCSFrameFormat(int value, out int txDelay, out int termination, out int parity, out int data, out int stop)
        {
            txDelay = (value >> 8) & 0xFF;
            termination = (value >> 4) & 1;
            parity = (value >> 2) & 3;
            data = (value >> 1) & 1;
            stop = value & 1;
        }

        /// <summary>
        /// The "termination" bit of the service-port frame word, or -1 without a reply.
        /// </summary>
        public int ReadServicePortFrameFormat(string setting)
        {
            int word = ReadWord("ServicePortModbusFrame");
            return word == -1 || setting != "termination" ? -1 : (word >> 4) & 1;
        }

        public bool WriteServicePortFrameFormat(string setting, bool? value)
        {
            int word = ReadWord("ServicePortModbusFrame");
            if (word == -1 || setting != "termination")
            {
                return false;
            }
            return WriteWord("ServicePortModbusFrame", value == true ? word | 0x10 : word & ~0x10);
        }

        /// <summary>
        /// Switches one output in the output enable word 5050: "p1" and "p2" pulse (bits 0, 1),
        /// "H1" HART (bit 8), "M1" Modbus (bit 9), "CL1".."CL6" the current loop outputs (bits
        /// 10-15). The screen then shows what the meter holds.
        /// </summary>
        public void WriteOutputEnable(string output, bool? enabled)
        {
            int bit = output == "p1" ? 0 : output == "p2" ? 1 : output == "H1" ? 8
                : output.StartsWith("CL") ? 9 + int.Parse(output.Substring(2)) : 9;
            WriteBit("cbxoutputenable", bit, enabled, Properties.Resources.CommsManager6, Properties.Resources.CommsManager7, RefreshFunc.RefreshOutputEnable);
        }

        /// <summary>
        /// Switches the current-loop pressure (bit 5) or temperature (bit 7) input in 4070.
        /// </summary>
        public void WritePressureAndTemperatureCLOnOff(string input, bool? enabled)
        {
            int bit = input == "CLPressureEnable" ? 5 : 7;
            WriteBit("CLInputEnable", bit, enabled, Properties.Resources.CommsManager8, Properties.Resources.CommsManager9, RefreshFunc.CLInput);
        }

        private void WriteBit(string reg, int bit, bool? on, string readError, string writeError, Action<float> show)
        {
            int word = ReadWord(reg);
            if (word == -1)
            {
                ShowMessage(readError);
                return;
            }
            word = on == true ? word | (1 << bit) : word & ~(1 << bit);
            WriteWord(reg, word);
            int readBack = ReadWord(reg);
            if (readBack != word)
            {
                ShowMessage(writeError);
            }
            if (readBack != -1)
            {
                show(readBack);
            }
        }

        private int ReadWord(string reg)
        {
            byte[] reply = ReadRegisters(reg, 3, 1);
            return reply.Length > 0 ? (int)BitConverter.ToSingle(reply, 3) : -1;
        }

        private bool WriteWord(string reg, int word)
        {
            WriteRead(GetModbuxCmdPfx(reg, 16, 1, (float)word), 8, out byte[] reply);
            return reply.Length >= 8 && reply[1] == 0x10;
        }

        /// <summary>
        /// The reply to a read of count registers, or empty.
        /// </summary>
        private byte[] ReadRegisters(string reg, int functionCode, int count)
        {
            WriteRead(GetModbuxCmdPfx(reg, functionCode, count), count * 4 + 5, out byte[] reply);
            return reply.Length >= count * 4 + 5 ? reply : new byte[0];
        }

        /// <summary>
        /// The request with CRC: a read (function 3) when data is null, else a function 16 write
        /// of the hex data. Empty when the register or the slave id is unknown.
        /// </summary>
        private string Frame(int slaveId, string register, int functionCode, int count, string data)
        {
            slaveId = slaveId >= 0 ? slaveId : deviceId >= 0 ? deviceId : MeterSlaveId();
            if (!int.TryParse(register, NumberStyles.None, CultureInfo.InvariantCulture, out int address)
                && !Cmd.ModbusCmd.TryGetValue(register, out address))
            {
                return string.Empty;
            }
            if (slaveId < 0)
            {
                return string.Empty;
            }
            return Modbus.AddCRC(data == null
                ? string.Format("{0:X2}{1:X2}{2:X4}{3:X4}", slaveId, functionCode, address, count)
                : Modbus.GetWriteModbusFrameWithoutCRCAndValues(slaveId, address, count) + data);
        }

        /// <summary>
        /// The hex of count registers; the last value fills the registers it does not reach.
        /// </summary>
        private static string Data(int count, string[] registers)
        {
            var data = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                data.Append(registers[Math.Min(i, registers.Length - 1)]);
            }
            return data.ToString();
        }

        // The three members below are the only ones that touch WPF. The link runs without it as
        // long as it is not the meter's and no message is due.
        private static int MeterSlaveId()
        {
            return int.TryParse(MainWindow._MainWindow.arc.slaveId, NumberStyles.None, CultureInfo.InvariantCulture, out int id) ? id : -1;
        }

        private static void ShowPortState(bool isOpen)
        {
            MainWindow._MainWindow.arc.IsComPortOpen = isOpen;
        }

        private static void ShowMessage(string text)
        {
            MessageBox.Show(text);
        }
    }
}
