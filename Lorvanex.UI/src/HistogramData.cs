namespace Lorvanex.UI
{
    /// <summary>
    /// One bar of a histogram: the bin number and how many samples fell into it.
    /// </summary>
    public class HistogramData
    {
        public HistogramData(int binIndex, int value)
        {
            this.BinIndex = binIndex;
            this.Value = value;
        }

        public int BinIndex { get; }
        public int Value { get; }
    }
}
