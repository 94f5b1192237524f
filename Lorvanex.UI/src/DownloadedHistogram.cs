/*
 * Counts integer samples into bins 0 to MaxBinIndex and keeps views of those counts for display.
 * AddRangeValues appends samples, recounts every bin from all raw data, trims the result to the
 * span of non-empty bins, updates the peak and raises OnValuesChanged.
 * UpdateManuallyAdjustedHistogramValues swaps in a caller-chosen bin range instead.
 * MainHistogramValues is pointed at whichever view was built last and shares its contents, and
 * MaxBinIndex must be set before samples arrive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lorvanex.UI
{
    public class DownloadedHistogram
    {
        public DownloadedHistogram(string name)
        {
            this.Title = name;
            this.RawData = new List<int>();
            this.MaxValue = 0;
            this.MaxValueBin = 0;
            this.MaxBinIndex = 0;

            this.HistogramValues = new ObservableCollection<HistogramData>();
            this.AutoAdjustedHistogramValues = new ObservableCollection<HistogramData>();
            this.ManuallyAdjustedHistogramValues = new ObservableCollection<HistogramData>();

            this.MainHistogramValues = new ObservableCollection<HistogramData>();
        }

        public string Title { get; set; }
        public List<int> RawData { get; set; }
        public ObservableCollection<HistogramData> HistogramValues { get; set; }
        public ObservableCollection<HistogramData> AutoAdjustedHistogramValues { get; set; }
        public ObservableCollection<HistogramData> ManuallyAdjustedHistogramValues { get; set; }
        public ObservableCollection<HistogramData> MainHistogramValues { get; set; }
        public double MaxValue { get; set; }
        public double MaxValueBin { get; set; }
        public double MaxBinIndex { get; set; }

        /// <summary>
        /// Each bin is compared with the previous peak, so MaxValue only rises across calls until
        /// Clear resets it. MaxValueBin is the first bin that reached the peak.
        /// </summary>
        public void AddRangeValues(List<int> points)
        {
            this.RawData.AddRange(points);
            this.AddPointsToHistogramValues();

            //atlast update maxvalue
            if (HistogramValues.Count > 0)
            {
                foreach (var item in HistogramValues)
                {
                    if (item.Value > MaxValue)
                    {
                        MaxValue = item.Value;
                        MaxValueBin = item.BinIndex;
                    }
                }
            }

            this.OnValuesChanged?.Invoke(this, new EventArgs());
        }

        void AddPointsToHistogramValues()
        {
            HistogramValues.Clear();

            // Samples outside 0 to MaxBinIndex stay in RawData but are counted nowhere. For
            // example, MaxBinIndex 3 with RawData [1, 1, 3, 5] gives counts 0, 2, 0, 1.
            for (var i = 0; i < MaxBinIndex + 1; i++)
            {
                var itemCount = 0;

                foreach (var item in this.RawData)
                {
                    if (item == i)
                    {
                        itemCount++;
                    }
                }

                this.HistogramValues.Add(new HistogramData(i, itemCount));
            }

            UpdateAdjustedHistogramValue();
        }

        internal void UpdateAdjustedHistogramValue()
        {
            if (HistogramValues.Count <= 0)
            {
                return;
            }

            AutoAdjustedHistogramValues.Clear();
            // Main may already reference the manual view, so this empties that collection as well.
            MainHistogramValues.Clear();

            // start becomes the first non-empty bin and end the last. For counts 0, 2, 0, 1 that
            // is bins 1 to 3, keeping the empty bin in between. If every bin is empty, start stays
            // -1 and the view stays empty.
            var start = -1;
            var end = HistogramValues.Count;

            for (var i = 0; i < HistogramValues.Count; i++)
            {
                if (start == -1 && HistogramValues[i].Value > 0)
                {
                    start = i;
                }

                if (start != -1 && HistogramValues[i].Value > 0)
                {
                    end = i;
                }
            }

            if (start != -1)
            {
                for (var i = start; i <= end; i++)
                {
                    AutoAdjustedHistogramValues.Add(HistogramValues[i]);
                }
            }

            this.MainHistogramValues = AutoAdjustedHistogramValues;
        }

        internal void UpdateManuallyAdjustedHistogramValues(double minimum, double maximum)
        {
            // Bounds are clamped to 0 to MaxBinIndex and then truncated, so 1.7 to 3.9 shows bins
            // 1, 2 and 3.
            if (minimum < 0)
            {
                minimum = 0;
            }

            if (maximum > MaxBinIndex)
            {
                maximum = MaxBinIndex;
            }

            ManuallyAdjustedHistogramValues.Clear();
            MainHistogramValues.Clear();

            for (var i = (int)minimum; i <= (int)maximum && i < HistogramValues.Count; i++)
            {
                ManuallyAdjustedHistogramValues.Add(HistogramValues[i]);
            }

            MainHistogramValues = ManuallyAdjustedHistogramValues;

            this.OnValuesChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Resets only the raw samples, the counts and the peak; the adjusted views and MaxValueBin
        /// keep their contents.
        /// </summary>
        public void Clear()
        {
            this.MaxValue = 0;
            this.RawData.Clear();
            this.HistogramValues.Clear();

            this.OnValuesChanged?.Invoke(this, new EventArgs());
        }

        public delegate void ValuesChangedHandler(object sender, EventArgs e);
        public event ValuesChangedHandler OnValuesChanged;
    }
}
