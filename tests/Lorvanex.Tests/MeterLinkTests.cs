using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    /// <summary>
    /// The stand-in meter and Zero Cal Box (stubs/MeterSim) on pseudo-terminals linked as ./COM71
    /// and ./COM72 in the working directory.
    /// </summary>
    public sealed class MeterSimFixture : IDisposable
    {
        private readonly Process meter = Start("COM71");
        private readonly Process calbox = Start("COM72", "--calbox");

        public static Process Start(string link, string option = "")
        {
            string dll = typeof(MeterSimFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "MeterSim").Value;
            File.Delete(link);
            var sim = Process.Start(new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", $"\"{dll}\" {link} {option}")
            {
                RedirectStandardOutput = true
            });
            for (int i = 0; i < 300 && new FileInfo(link).LinkTarget == null; i++)
                Thread.Sleep(100);
            return sim;
        }

        public static void Stop(Process sim, string link)
        {
            sim.Kill();
            sim.WaitForExit();
            File.Delete(link);
        }

        public void Dispose()
        {
            Stop(meter, "COM71");
            Stop(calbox, "COM72");
        }
    }

    // The meter link takes its slave id from the main window and shows its port state there, and
    // WPF does not load here. The Zero Cal Box link (slave 1) runs the same code without it, so it
    // talks to the stand-in meter (slave 1 too) in these tests.
    public class MeterLinkTests : IClassFixture<MeterSimFixture>, IDisposable
    {
        private static readonly CommsManager link = CommsManager.InstanceCalBox;

        public MeterLinkTests(MeterSimFixture sims)
        {
        }

        public void Dispose()
        {
            link.ClosePort();
        }

        private static void Open(string portName)
        {
            link.PortName = portName;
            Assert.True(link.OpenPort());
        }

        [Fact]
        public void ReadsTheDspVersionAsTheFullRefreshDoes()
        {
            Open("COM71");
            link.WriteRead(link.GetModbuxCmdManual("3003", 3, 1), 9, out byte[] reply);
            Assert.Equal(9, reply.Length);
            Assert.Equal(1.06f, BitConverter.ToSingle(reply, 3));
        }

        [Fact]
        public void CalBoxWriteIsVerifiedOnReadBack()
        {
            // As CalibrationCalBox.WriteCalboxRegister sets the password.
            Open("COM72");
            link.WriteRead(link.GetModbuxCmdPfx("iPassword", MODBUS_CMDS.WRITE, 1, 6135f, 1), 8, out byte[] echo);
            Assert.Equal(8, echo.Length);
            Assert.Equal(6135f, link.Verify("iPassword", 3, 1, 6135f));
            Assert.Equal("6135", link.VerifyRawAddress("7036", 3, 1, "6135"));
            Assert.Equal("error", link.VerifyRawAddress("7036", 3, 1, "6136"));
        }

        [Fact]
        public void FetchesTheSerialNumber()
        {
            Open("COM71");
            Assert.Equal("2019-0123", link.FetchSerialNumber("1000"));
        }

        [Fact]
        public void DownloadedChirpSignalBecomesPoints()
        {
            Open("COM71");
            byte[] bytes = link.ReadSignalBlock(Modbus.AddCRC("01 10 27 77 00 01 04 00 00 40 42"), SignalHandler.SignalType.Chirp_CH1);
            // Saved and loaded as the downloaded signal files are, after SignalHandler.DownlodSignal.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Encoding.ASCII.GetString(bytes).Replace("\n\r", "\r\n"));
            List<int>[] points = SignalHandler.LoadFromFile(file, out string text);
            File.Delete(file);

            Assert.StartsWith("0\t0\t128\t131\r\n", text);
            List<int> up = points[SignalHandler.UPSTREAM];
            Assert.True(up.Count > 100 && up.Count - up.LastIndexOf(-20) < 5);
            Assert.True(up.Max() > 1000);
        }

        [Fact]
        public void FirmwarePagesAreAcceptedAndTheNewVersionIsRead()
        {
            // The page exchange of UploadDSP.send_byte_data: each page written, the 9-byte reply
            // polled and checked; after the last page the meter reports the image's version. A
            // meter of its own, as the version changes.
            Process sim = MeterSimFixture.Start("COM74");
            try
            {
                Open("COM74");
                byte[] image = Encoding.ASCII.GetBytes("Version:1.07\0".PadRight(500, '.'));
                for (int page = 1; page <= 3; page++)
                {
                    byte[] frame = UploadDSP.GetPageFrame(1, 0x14, image, image.Length, page);
                    link.WriteByteArray(frame, frame.Length);
                    byte[] reply = new byte[0];
                    for (int k = 0; k < 3000 && reply.Length < 9; k += 20)
                    {
                        Thread.Sleep(20);
                        reply = reply.Concat(link.ReadData()).ToArray();
                    }
                    UploadDSP.IsResponseCorrect(frame, reply, out _, out bool accepted);
                    Assert.True(accepted);
                }
                Assert.Equal("1.07", link.VerifyRawAddress("3003", 3, 1, "1.07"));
            }
            finally
            {
                link.ClosePort();
                MeterSimFixture.Stop(sim, "COM74");
            }
        }

        [Fact]
        public void ReplyWithABadCrcIsRefused()
        {
            Process sim = MeterSimFixture.Start("COM73", "--badcrc");
            try
            {
                Open("COM73");
                // The DSP version read of the protocol notes; the reply comes, with a wrong CRC.
                link.WriteByteArray(new byte[] { 0x01, 0x03, 0x0B, 0xBB, 0x00, 0x01, 0xF6, 0x0B }, 8);
                Thread.Sleep(300);
                byte[] raw = link.ReadData();
                Assert.Equal(9, raw.Length);
                Assert.False(Modbus.IsCrcCorrect(raw));

                link.WriteRead(link.GetModbuxCmdManual("3003", 3, 1), 9, out byte[] reply);
                Assert.Empty(reply);
            }
            finally
            {
                link.ClosePort();
                MeterSimFixture.Stop(sim, "COM73");
            }
        }

        [Fact]
        public void PortThatDoesNotExistFailsCleanly()
        {
            link.PortName = "COM79";
            Assert.False(link.OpenPort());
            Assert.False(link.IsComPortOpen());
            link.WriteRead(link.GetModbuxCmdManual("3003", 3, 1), 9, out byte[] reply);
            Assert.Empty(reply);
        }
    }
}
