using System.Collections.Generic;
using System.Linq;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class HistogramTests
    {
        [Fact]
        public void DownloadedSamplesAreCountedIntoBinsAndTrimmedToTheFilledSpan()
        {
            var histogram = new DownloadedHistogram("Chirp up") { MaxBinIndex = 4 };

            // 7 lies beyond the last bin and is not counted.
            histogram.AddRangeValues(new List<int> { 1, 1, 3, 7 });

            Assert.Equal(new[] { 0, 2, 0, 1, 0 }, histogram.HistogramValues.Select(b => b.Value));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, histogram.HistogramValues.Select(b => b.BinIndex));
            Assert.Equal(2, histogram.MaxValue);
            Assert.Equal(1, histogram.MaxValueBin);
            Assert.Equal(new[] { 1, 2, 3 }, histogram.MainHistogramValues.Select(b => b.BinIndex));

            // The range boxes may be set after Clear has emptied the bins.
            histogram.Clear();
            histogram.UpdateManuallyAdjustedHistogramValues(1, 3);
            Assert.Empty(histogram.MainHistogramValues);
        }
    }
}
