using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    // The transfer test uses CommsManager.InstanceCalBox, which MeterLinkTests also uses, so this
    // collection runs after the parallel ones.
    [CollectionDefinition("Zero Cal Box link", DisableParallelization = true)]
    public class ZeroCalBoxLinkCollection
    {
    }

    [Collection("Zero Cal Box link")]
    public class CalBoxParameterTests
    {
        private static CalibrationCalBox NewCalbox()
        {
            return new CalibrationCalBox { logger = new Logger(Path.Combine(Path.GetTempPath(), "calbox-test-log.txt")) };
        }

        // The program ships calboxParameters.calboxpars beside itself; the calibration step reads
        // its limits and cable delays from there.
        [Fact]
        public void ShippedParametersGiveLimitsForEveryTransferredRegister()
        {
            var calbox = NewCalbox();
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "calboxParameters.calboxpars"));
            calbox.GetLimitsParametersFromText(text);
            calbox.GetCableDelaysFromText(text);
            calbox.GetMonitoringParametersFromText(text);

            // The registers the first download writes into the .calval file.
            string[] transferred = { "iChirp_f0", "iChirp_BW", "iChirp_dir", "iChirp_Ampl", "iChirp_T", "iCW_T", "iCW_f0", "iCW_Ampl", "iTransType" };
            Assert.Equal(transferred, calbox.limits.Select(l => l.name));
            var amplitude = calbox.limits.Single(l => l.name == "iCW_Ampl");
            Assert.Equal(0, amplitude.minValue);
            Assert.Equal(15, amplitude.maxValue);
            // A line with the name alone takes the wide default range.
            var frequency = calbox.limits.Single(l => l.name == "iChirp_f0");
            Assert.Equal(-99999, frequency.minValue);
            Assert.Equal(1, frequency.mode);
        }

        [Fact]
        public void OnlyTheMarkedBlockIsReadAndUnparsableLinesAreSkipped()
        {
            var calbox = NewCalbox();
            calbox.GetCableDelaysFromText("ChUpDelayValue;9\n@calboxCableDelays;start\nChUpDelayValue;1.5\nChDnDelayValue;x\nCwDnDelayValue;-2\n" +
                                          "@calboxCableDelays;end\n@calboxCableDelays;start\nCwUpDelayValue;7\n@calboxCableDelays;end\n");
            Assert.Equal(1.5f, calbox.chUpDelay);
            Assert.Equal(0f, calbox.chDnDelay);
            Assert.Equal(0f, calbox.cwUpDelay);
            Assert.Equal(-2f, calbox.cwDnDelay);
        }

        // The .calresult file of the calibration step is "name;value;address"; the upload step takes
        // the four transducer delays from it, and the .calval of the first download is "name;value".
        [Fact]
        public void CalibrationResultAndFgmValuesAreReadFromTheirFiles()
        {
            var calbox = NewCalbox();
            calbox.UpdateCalibrationValues(calbox.logger, "iPressure;1013;6010\r\niD_UP_CH_Xdcr;1.25;6021\r\niD_DN_CH_Xdcr;2.5;6022\r\n" +
                                                          "iD_UP_CW_Xdcr;-3;6023\r\niD_DN_CW_Xdcr;4;6024\r\n", out bool ok);
            Assert.True(ok);
            Assert.Equal(new[] { 1.25f, 2.5f, -3f, 4f }, new[] { calbox.dUpChXdcr, calbox.dDnChXdcr, calbox.dUpCwXdcr, calbox.dDnCwXdcr });

            var fgm = calbox.GetFgmParametersFromText("iChirp_f0;82\r\niChirp_dir;-1\r\nbroken line\r\niTransType;x\r\n");
            Assert.Equal(new[] { "iChirp_f0", "iChirp_dir" }, fgm.Select(p => p.name));
            Assert.Equal(-1f, fgm[1].value);
        }

        // A value from the meter outside its limits is not sent to the box as it is: mode 1 sends
        // the maximum and mode 0 the minimum; a value inside them goes unchanged.
        [Fact]
        public void ValueOutsideItsLimitsIsNotSentToTheBox()
        {
            Process sim = MeterSimFixture.Start("COM73", "--calbox");
            var calbox = NewCalbox();
            try
            {
                calbox.calBoxComPort.PortName = "COM73";
                calbox.GetLimitsParametersFromText("@calboxRegistersLimits;start\niCW_Ampl;0;15;1\niChirp_Ampl;0;15;0\niCW_f0;0;100;1\n@calboxRegistersLimits;end\n");
                calbox.parametersFromFgm = calbox.GetFgmParametersFromText("iCW_Ampl;20\niChirp_Ampl;-3\niCW_f0;68\n");

                Assert.True(calbox.TransferValuesFromFgmToCalbox());
                Assert.Equal(15f, calbox.calBoxComPort.Verify("iCW_Ampl", 3, 1, 0f));
                Assert.Equal(0f, calbox.calBoxComPort.Verify("iChirp_Ampl", 3, 1, 0f));
                Assert.Equal(68f, calbox.calBoxComPort.Verify("iCW_f0", 3, 1, 0f));
            }
            finally
            {
                calbox.calBoxComPort.ClosePort();
                MeterSimFixture.Stop(sim, "COM73");
            }
        }
    }
}
