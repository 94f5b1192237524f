using System;

namespace Lorvanex.UI
{
    /// <summary>
    /// Modbus RTU helpers. Frames travel as hex text (two digits a byte, spaces allowed) until
    /// CommsManager sends them. The CRC is CRC-16/MODBUS (polynomial 0xA001 reflected, start
    /// 0xFFFF) and goes on the wire low byte first.
    /// </summary>
    public static class Modbus
    {
        /// <summary>
        /// Appends the CRC to a hex frame. Spaces are dropped, so "01 03 0B BB 00 01" gives
        /// "01030BBB0001F60B".
        /// </summary>
        public static string AddCRC(string hexFrame)
        {
            byte[] frame = HexToBytes(hexFrame);
            byte[] crc = CRC16(frame, (byte)frame.Length);
            return hexFrame.Replace(" ", "") + crc[0].ToString("X2") + crc[1].ToString("X2");
        }

        /// <summary>
        /// CRC of the first length bytes, low byte at index 0 and high byte at index 1. The byte
        /// count limits a frame to 255 bytes, which holds the largest firmware page (249).
        /// </summary>
        public static byte[] CRC16(byte[] data, byte length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        /// <summary>
        /// Header of a function 16 write: slave, 0x10, start address, register count and byte
        /// count. Every register is 4 bytes, so 23 registers at 10000 from slave 1 give
        /// "0110271000175C"; the caller appends the values and then the CRC.
        /// </summary>
        public static string GetWriteModbusFrameWithoutCRCAndValues(int slave, int address, int count)
        {
            return string.Format("{0:X2}10{1:X4}{2:X4}{3:X2}", slave, address, count, count * 4);
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the bytes before them. Anything shorter than
        /// a slave byte, a function code and the CRC is false.
        /// </summary>
        public static bool IsCrcCorrect(byte[] frame)
        {
            if (frame == null || frame.Length < 4 || frame.Length > 257)
                return false;
            byte[] crc = CRC16(frame, (byte)(frame.Length - 2));
            return frame[frame.Length - 2] == crc[0] && frame[frame.Length - 1] == crc[1];
        }

        /// <summary>
        /// Hex text to bytes; spaces are ignored. Text that is not hex throws FormatException.
        /// </summary>
        internal static byte[] HexToBytes(string hex)
        {
            hex = hex.Replace(" ", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }
    }
}
