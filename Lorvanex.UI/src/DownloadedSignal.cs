/*
 * Keeps one signal's integer samples and mirrors them into observable scatter-point collections
 * for Telerik charting. AddRangeValues appends samples, rebuilds the plotted points, recomputes
 * the statistics and raises OnValuesChanged. Refresh redraws with the current Offset, and Clear
 * resets all state, then notifies. UpdateCorrTopPoint works on its own correlation list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Charting;

namespace Lorvanex.UI
{
    public class DownloadedSignal
    {
        public DownloadedSignal(string name)
        {
            Title = name;
            Values = new List<int>();
            MaxValue = 0;
            MinValue = 0;
            Average = 0;
            CartesianValues = new ObservableCollection<ScatterDataPoint>();
            CorrelationPoints = new List<int>();
            Offset = 0;
            CorrTop = new ObservableCollection<ScatterDataPoint>();
        }

        public string Title { get; set; }
        public List<int> Values { get; set; }
        public ObservableCollection<ScatterDataPoint> CartesianValues { get; set; }
        public List<int> CorrelationPoints { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public double Average { get; set; }
        public int MaxCount { get; set; }
        public int Offset { get; set; }
        public ObservableCollection<ScatterDataPoint> CorrTop { get; set; }

        public void UpdateCorrTopPoint(List<int> points)
        {
            CorrelationPoints.AddRange(points);

            // CorrTop is rebuilt from the whole accumulated list each call, because new points are
            // appended rather than replacing the old ones.
            CorrTop.Clear();
            for (int i = 0; i < CorrelationPoints.Count; i++)
            {
                // A -10 entry marks the point before it. For example, [5, 8, -10, 3] yields a
                // single CorrTop point (1, 8).
                if (CorrelationPoints[i] == -10)
                {
                    CorrTop.Add(new ScatterDataPoint() { XValue = i - 1, YValue = CorrelationPoints[i - 1] });
                }
            }
        }

        public void AddRangeValues(List<int> points)
        {
            Values.AddRange(points);
            AddPointsToCartesianValues();

            // The guard is needed because LINQ Max, Min and Average throw on an empty sequence.
            if (Values.Count > 0)
            {
                MaxValue = Values.Max();
                MinValue = Values.Min();
                Average = Values.Average();
            }



            OnValuesChanged?.Invoke(this, new EventArgs());
        }
        void AddPointsToCartesianValues()
        {
            CartesianValues.Clear();
            // Offset places NaN-valued points ahead of the data to shift it along X. With Offset 2
            // and Values [4, 7], the points are (0, NaN), (1, NaN), (2, 4) and (3, 7).
            for (int i = 0; i < Offset; i++)
            {
                CartesianValues.Add(new ScatterDataPoint() { XValue = i, YValue = double.NaN });
            }
            for (int i = 0; i < Values.Count; i++)
            {
                CartesianValues.Add(new ScatterDataPoint() { XValue = i + Offset, YValue = Values[i] });
            }
        }

        public void Clear()
        {
            MaxValue = 0;
            MinValue = 0;
            Average = 0;
            Offset = 0;
            Values.Clear();
            CartesianValues.Clear();
            CorrelationPoints.Clear();
            CorrTop.Clear(); 
            OnValuesChanged?.Invoke(this, new EventArgs());
        }

        public void Refresh()
        {
            // This redraws after an Offset change without touching the stored statistics.
            AddPointsToCartesianValues();
            OnValuesChanged?.Invoke(this, new EventArgs());
        }

        #region Event Handling

        public delegate void ValuesChangedHandler(object sender, EventArgs e);
        public event ValuesChangedHandler OnValuesChanged;
        #endregion

    }
}
