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
        public void FetchesTheSerialNumber()
        {
            Open("COM71");
            Assert.Equal("2019-0123", link.FetchSerialNumber("1000"));
        }

        [Fact]
        public void DownloadedChirpSignalBecomesPoints()
        {
            // SignalHandler.DownlodSignal takes the slave id from the main window: its frame (the
            // project's RawFrames entry) and its parser run here on slave 1.
            var type = SignalHandler.SignalType.Chirp_CH1;
            var frames = (string[])typeof(SignalHandler).GetField("RawFrames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Open("COM71");
            byte[] bytes = link.ReadSignalBlock(Modbus.AddCRC("01" + frames[(int)type]), type);
            var parse = typeof(SignalHandler).GetMethod("ParseToIntLists", BindingFlags.NonPublic | BindingFlags.Static);
            var points = (List<int>[])parse.Invoke(null, new object[] { Encoding.ASCII.GetString(bytes) });

            // The text runs to the end mark, with the echo of the request left out.
            Assert.Contains(SignalHandler.endOfDownloadedSignal[type], Encoding.ASCII.GetString(bytes));
            List<int> up = points[SignalHandler.UPSTREAM];
            Assert.True(up.Count > 100 && up.Count - up.LastIndexOf(-20) < 5);
            Assert.True(up.Max() > 1000);
        }

        [Fact]
        public void FirmwarePagesAreEachAcceptedByTheMeter()
        {
            // The page exchange of UploadDSP.send_byte_data: each page written, the 9-byte reply
            // polled and checked.
            Open("COM71");
            byte[] image = Enumerable.Range(0, 500).Select(i => (byte)i).ToArray();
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
        }

        [Fact]
        public void ReplyWithABadCrcIsRefused()
        {
            Process sim = MeterSimFixture.Start("COM73", "--badcrc");
            try
            {
                Open("COM73");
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
