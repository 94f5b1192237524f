/*
 * Exercises the firmware path of UploadDSP without a meter. A generated Intel HEX image is parsed
 * to bytes, written out and verified, then cut into page frames whose layout and payload are
 * checked. A made-up reply then shows how IsResponseCorrect matches a reply to its page. A second
 * test damages the HEX text and expects the parser to throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class UploadDSPTests
    {
        // An Intel HEX file of n bytes 0, 1, 2, ... in 16-byte records under a linear base of 0.
        private static string HexFile(int n, string name)
        {
            // Opens with a type 04 record setting the upper address to 0, as the helper's heading
            // says.
            var text = new StringBuilder(":020000040000FA\n");
            for (int a = 0; a < n; a += 16)
            {
                // Header: byte count (16, or 500 − 496 = 4 for the last record), address high and
                // low bytes, record type 0.
                var record = new List<byte> { (byte)Math.Min(16, n - a), (byte)(a >> 8), (byte)a, 0 };
                record.AddRange(Enumerable.Range(a, record[0]).Select(i => (byte)i));
                // Two's-complement checksum, so a record's bytes including it sum to 0 mod 256.
                record.Add((byte)-record.Sum(b => b));
                text.Append(':').Append(Convert.ToHexString(record.ToArray())).Append('\n');
            }
            // End-of-file record, which the truncation test removes.
            text.Append(":00000001FF\n");
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        [Fact]
        public void FirmwareFileIsSentAsNumberedPagesAndTheMeterEchoAcceptsOnlyItsPage()
        {
            string path = HexFile(500, "lorvanex_fw.ldr");
            UploadDSP.IntelHexToByte(path, out byte[] data, out int size);
            UploadDSP.write_bin_file(path, data, size);
            Assert.Equal(500, UploadDSP.VerifyBinFile(path));

            var frames = Enumerable.Range(1, 3).Select(page => UploadDSP.GetPageFrame(1, 0x14, data, size, page)).ToList();

            // 240 + 240 + 20 payload bytes; the last page is numbered 0xFFFF.
            Assert.Equal(new[] { 249, 249, 29 }, frames.Select(f => f.Length));
            // Page number sits big-endian in bytes 2 and 3.
            Assert.Equal(new[] { 0x0001, 0x0002, 0xFFFF }, frames.Select(f => f[2] << 8 | f[3]));
            Assert.All(frames, f => Assert.Equal(new byte[] { 1, 0x46, 0x14 }, new[] { f[0], f[1], f[6] }));
            // Payload lies between the 7-byte header and the 2-byte CRC: 7 + 240 + 2 = 249, 7 + 20
            // + 2 = 29.
            Assert.Equal(Enumerable.Range(0, 500).Select(i => (byte)i), frames.SelectMany(f => f.Skip(7).Take(f.Length - 9)));

            // A 9-byte reply: the frame's first 7 bytes plus their CRC.
            byte[] reply = frames[1].Take(7).Concat(Modbus.CRC16(frames[1], 7)).ToArray();
            UploadDSP.IsResponseCorrect(frames[1], reply, out _, out bool accepted);
            Assert.True(accepted);
            // Same reply against the last page fails because its page number differs.
            UploadDSP.IsResponseCorrect(frames[2], reply, out _, out accepted);
            Assert.False(accepted);
            // Flips a bit of the CRC's second byte.
            reply[8] ^= 1;
            UploadDSP.IsResponseCorrect(frames[1], reply, out _, out accepted);
            Assert.False(accepted);
        }

        [Fact]
        public void CorruptOrTruncatedFirmwareFileIsRefused()
        {
            string path = HexFile(500, "lorvanex_fw_corrupt.ldr");
            string[] lines = File.ReadAllLines(path);

            // One data digit changed, the checksum left as it was.
            File.WriteAllLines(path, lines.Select((l, i) => i == 3 ? l.Substring(0, 9) + (l[9] == '0' ? '1' : '0') + l.Substring(10) : l));
            Assert.Throws<InvalidDataException>(() => UploadDSP.IntelHexToByte(path, out _, out _));
            Assert.Equal(-1, UploadDSP.VerifyBinFile(path));

            // No end-of-file record.
            File.WriteAllLines(path, lines.Take(lines.Length - 1));
            Assert.Throws<InvalidDataException>(() => UploadDSP.IntelHexToByte(path, out _, out _));
        }
    }
}
