using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Lorvanex.UI.Properties;

namespace Lorvanex.UI
{
    /// <summary>
    /// Turns a firmware file in Intel HEX form (the DSP .ldr, the IO and PT .hex) into its binary
    /// image, writes the image beside the file as .bin and checks it, and sends it to the meter
    /// page by page with function 0x46. The static members serve FGM160Funcs, the instance
    /// members the FirmwareUpdate screen.
    /// </summary>
    public class UploadDSP
    {
        private const int pagelen = 240;
        private const int numberOfRetries = 10;
        private const int waitTime = 20;
        private const int timeout = 3000;  //ms

        /// <summary>
        /// The screen's progress bar. send_byte_data runs on a worker thread, so it is only
        /// touched through its Dispatcher.
        /// </summary>
        public ProgressBar pbStatus;

        private string _fpath;
        private byte[] _byteData = new byte[0];
        private int _byteDataSize;

        /// <summary>
        /// Reads the file into this instance. A file that cannot be read or converted is reported
        /// and leaves an empty image, which VerifyBinFile refuses and send_byte_data does not send.
        /// </summary>
        public void IntelHexToByte(string file)
        {
            _fpath = file;
            try
            {
                IntelHexToByte(file, out _byteData, out _byteDataSize);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                _byteData = new byte[0];
                _byteDataSize = 0;
            }
        }

        public void write_bin_file()
        {
            write_bin_file(_fpath, _byteData, _byteDataSize);
        }

        public int VerifyBinFile()
        {
            return VerifyBinFile(_fpath);
        }

        /// <summary>
        /// Sends the image under the port lock, one page per 0x46 frame. Each page is written up
        /// to numberOfRetries times until the meter accepts it; the reply is polled every waitTime
        /// ms for up to timeout ms per write. A page that is never accepted ends the upload. After
        /// a complete DSP upload the meter restarts, so FirmwareUploadWindow makes the user wait
        /// before the registers are read again.
        /// </summary>
        public void send_byte_data(short slaveId, int fwType, bool isDsp)
        {
            if (_byteDataSize == 0) return;
            int pagecount = (_byteDataSize + pagelen - 1) / pagelen;
            pbStatus.Dispatcher.BeginInvoke(new Action(() =>
            {
                pbStatus.Minimum = 0;
                pbStatus.Maximum = pagecount;
                pbStatus.Value = 0;
            }));

            lock (CommsManager.Instance.ComPortLock)
            {
                for (int pagenumber = 1; pagenumber <= pagecount; pagenumber++)
                {
                    byte[] cmdbytes = GetPageFrame(slaveId, fwType, _byteData, _byteDataSize, pagenumber);
                    bool pageaccepted = false;
                    for (int retryCount = 0; retryCount < numberOfRetries && !pageaccepted; retryCount++)
                    {
                        CommsManager.Instance.WriteByteArray(cmdbytes, cmdbytes.Length);
                        byte[] respData = new byte[0];
                        for (int k = 0; k < timeout && respData.Length < 9; k += waitTime)
                        {
                            Thread.Sleep(waitTime);
                            respData = respData.Concat(CommsManager.Instance.ReadData()).ToArray();
                        }
                        IsResponseCorrect(cmdbytes, respData, out _, out pageaccepted);
                    }

                    if (!pageaccepted)
                    {
                        MessageBox.Show($"{Resources.UploadDSP5} {pagenumber}");
                        return;
                    }

                    int page = pagenumber;
                    pbStatus.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pbStatus.Value = page;
                        FirmwareUpdate._FirmwareUpdate.BlockCount.Text = $"{Resources.UploadDSP4} {page} {Resources.UploadDSP6} {pagecount}";
                    }));
                }
            }

            if (isDsp)
            {
                // Invoke, not BeginInvoke: the caller enables the buttons only after this returns,
                // and the window itself enables them and refreshes once the countdown is over.
                pbStatus.Dispatcher.Invoke(new Action(() =>
                {
                    using (FirmwareUploadWindow firmwareUploadWindow = new FirmwareUploadWindow { Owner = MainWindow._MainWindow })
                    {
                        firmwareUploadWindow.StartCountdownTimer();
                        firmwareUploadWindow.ShowDialog();
                    }
                }));
            }
        }

        /// <summary>
        /// Converts Intel HEX records (data 00, end of file 01, segment 02 and linear 04 base
        /// addresses) into one image from the lowest to the highest address; gaps are filled with
        /// 0xFF. A line that is not a record, a wrong checksum or a file without data or without an
        /// end record throws InvalidDataException with the line number.
        /// </summary>
        public static void IntelHexToByte(string file, out byte[] data, out int size)
        {
            var records = new List<KeyValuePair<long, byte[]>>();
            long baseAddress = 0;
            bool endOfFile = false;
            int lineNumber = 0;

            foreach (string text in File.ReadLines(file))
            {
                lineNumber++;
                string line = text.Trim();
                if (line.Length == 0) continue;

                byte[] record = null;
                if (line[0] == ':' && line.Length % 2 == 1)
                {
                    try { record = Convert.FromHexString(line.Substring(1)); }
                    catch (FormatException) { }
                }
                if (record == null || record.Length < 5 || record.Length != record[0] + 5)
                    throw new InvalidDataException($"{Resources.UploadDSP1} {lineNumber}");
                if (record.Sum(b => b) % 256 != 0)
                    throw new InvalidDataException($"{Resources.UploadDSP2} {lineNumber}");

                switch (record[3])
                {
                    case 0x00:
                        records.Add(new KeyValuePair<long, byte[]>(baseAddress + (record[1] << 8 | record[2]), record.Skip(4).Take(record[0]).ToArray()));
                        break;
                    case 0x01:
                        endOfFile = true;
                        break;
                    case 0x02:
                        baseAddress = (long)(record[4] << 8 | record[5]) << 4;
                        break;
                    case 0x04:
                        baseAddress = (long)(record[4] << 8 | record[5]) << 16;
                        break;
                }
                if (endOfFile) break;
            }

            if (!endOfFile || records.Count == 0)
                throw new InvalidDataException(Resources.UploadDSP3);

            long start = records.Min(r => r.Key);
            size = (int)(records.Max(r => r.Key + r.Value.Length) - start);
            data = Enumerable.Repeat((byte)0xFF, size).ToArray();
            foreach (var r in records)
                Buffer.BlockCopy(r.Value, 0, data, (int)(r.Key - start), r.Value.Length);
        }

        /// <summary>
        /// Writes the first size bytes of data to the file's path with the extension .bin.
        /// </summary>
        public static void write_bin_file(string path, byte[] data, int size)
        {
            using (FileStream bin = File.Create(Path.ChangeExtension(path, ".bin")))
            {
                if (data != null) bin.Write(data, 0, size);
            }
        }

        /// <summary>
        /// Converts the firmware file again and compares the result with the .bin beside it.
        /// Returns the image size when they are equal, otherwise (or when either cannot be read)
        /// -1.
        /// </summary>
        public static int VerifyBinFile(string path)
        {
            try
            {
                IntelHexToByte(path, out byte[] data, out int size);
                return File.ReadAllBytes(Path.ChangeExtension(path, ".bin")).SequenceEqual(data) ? size : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// The frame of one page: slave, 0x46, page number (high, low; the last page is sent as
        /// 0xFFFF), payload length (high, low), software type, up to pagelen payload bytes, CRC
        /// (low byte first). Pages are numbered from 1.
        /// </summary>
        public static byte[] GetPageFrame(short slaveId, int fwType, byte[] data, int size, int pagenumber)
        {
            int offset = (pagenumber - 1) * pagelen;
            int length = Math.Min(pagelen, size - offset);
            bool lastPage = offset + length >= size;
            byte[] frame = new byte[length + 9];
            frame[0] = (byte)slaveId;
            frame[1] = 0x46;
            frame[2] = lastPage ? (byte)0xFF : (byte)(pagenumber / 256);
            frame[3] = lastPage ? (byte)0xFF : (byte)(pagenumber % 256);
            frame[4] = (byte)(length / 256);
            frame[5] = (byte)(length % 256);
            frame[6] = (byte)fwType;
            Buffer.BlockCopy(data, offset, frame, 7, length);
            byte[] crc16 = Modbus.CRC16(frame, (byte)(length + 7));
            frame[length + 7] = crc16[0];
            frame[length + 8] = crc16[1];
            return frame;
        }

        /// <summary>
        /// The meter answers a page with 9 bytes: the first 7 bytes of the request (slave, 0x46,
        /// page number, length, software type) and their CRC. The page counts as accepted when the
        /// reply is that long, its CRC is right, its function is 0x46 and it names the page sent.
        /// data is then the reply without the CRC, otherwise empty.
        /// </summary>
        public static void IsResponseCorrect(byte[] cmd, byte[] resp, out byte[] data, out bool accepted)
        {
            data = new byte[0];
            accepted = false;
            if (resp == null || resp.Length < 9) return;

            byte[] crc16 = Modbus.CRC16(resp, 7);
            if (crc16[0] != resp[7] || crc16[1] != resp[8] || resp[1] != 0x46 || resp[2] != cmd[2] || resp[3] != cmd[3])
                return;

            data = resp.Take(7).ToArray();
            accepted = true;
        }
    }
}
