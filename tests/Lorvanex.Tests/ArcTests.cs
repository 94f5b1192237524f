/*
 * Tests Arc's save-and-load round trip, the unit text it derives from unit codes along with the
 * change notices those raise, and loading of the demo files shipped beside the assembly. Each test
 * builds Arc directly; the round-trip test writes to a temp file and reads it back through a
 * second Arc.
 */
using System.Collections.Generic;
using System.IO;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    // Arc is built and saved here without WPF: its Visibility members are get-only and never read.
    public class ArcTests
    {
        [Fact]
        public void SavedStateLoadsBackWithTheSameValues()
        {
            var path = Path.GetTempFileName();
            // Values picked to stress the round trip: text with a newline, '=' and a backslash, a
            // null string, NaN, and a null nullable bool.
            var saved = new Arc
            {
                Company = "Line1\nLine2 = \\x",
                Density = null,
                AveragingSelected = 2,
                DspVersion = float.NaN,
                IoVersion = 1.0123f,
                SystemConfiguration = 4,
                cbxModbus = true,
                cbxHARTenabled = null,
                IsDemoMode = true,
                MeterType = DeviceModel.FGM260,
            };
            saved.Serialize(path, saved);

            // This Arc already holds non-null Density and cbxHARTenabled, so the null checks below
            // fail unless the saved nulls are read back.
            var loaded = new Arc { Density = "old", cbxHARTenabled = false }.Deserialize(path);
            File.Delete(path);

            Assert.Equal("Line1\nLine2 = \\x", loaded.Company);
            Assert.Null(loaded.Density);
            Assert.Equal(2f, loaded.AveragingSelected);
            Assert.True(float.IsNaN(loaded.DspVersion));
            Assert.Equal(1.0123f, loaded.IoVersion);
            Assert.Equal(4, loaded.SystemConfiguration);
            Assert.True(loaded.cbxModbus);
            Assert.Null(loaded.cbxHARTenabled);
            Assert.True(loaded.IsDemoMode);
            Assert.Equal(DeviceModel.FGM260, loaded.MeterType);
            // TransducerType and slaveId were never set, so these pin the values a loaded Arc
            // carries for them: -1 and "1".
            Assert.Equal(-1, loaded.TransducerType);
            Assert.Equal("1", loaded.slaveId);
        }

        [Fact]
        public void UnitCodeGivesItsTextAndMinusOneGivesNone()
        {
            var arc = new Arc();
            var raised = new List<string>();
            // Collects every property name raised, so the checks below can see which notices a
            // unit-code change fires.
            arc.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            Assert.Equal("", arc.FlowVelocityUnit);

            arc.VelocityUnitValue = 2;
            arc.VolumeUnitValue = 1;

            Assert.Equal("ft/s", arc.FlowVelocityUnit);
            Assert.Equal("m³", arc.VolumeUnit);
            // StandardVolumeUnit follows VolumeUnitValue too: code 1 gives "m³" and "Sm³".
            Assert.Equal("Sm³", arc.StandardVolumeUnit);
            Assert.Contains("FlowVelocityUnit", raised);
            Assert.Contains("StandardVolumeUnit", raised);
            arc.VelocityUnitValue = -1;
            Assert.Equal("", arc.FlowVelocityUnit);
        }

        [Fact]
        public void ShippedDemoFilesLoad()
        {
            var dir = Path.GetDirectoryName(typeof(Arc).Assembly.Location);
            var arc = new Arc().Deserialize(Path.Combine(dir, "Demo_System_State.ufm"));
            Assert.Equal(3, arc.SystemConfiguration);
            Assert.Equal("m/s", arc.FlowVelocityUnit);

            var rows = File.ReadAllLines(Path.Combine(dir, "DemoDashboardData.csv"));
            // Row 0 is skipped as the header; every other row must parse without throwing.
            for (int i = 1; i < rows.Length; i++) DemoDashboardData.FromCsv(rows[i]);
            Assert.True(rows.Length > 1);
        }
    }
}
