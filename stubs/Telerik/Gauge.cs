// Stand-in for Telerik UI for WPF RadGauge (Telerik.Windows.Controls.Gauge): a renderer stand-in whose scale,
// ranges and needle hold their values and draw nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>The scale of a half-circle gauge: its range, coloured bands and needles.</summary>
    public class SemicircleNorthScale : Control
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public ObservableCollection<GaugeRange> Ranges { get; } = new ObservableCollection<GaugeRange>();
        public ObservableCollection<Needle> Indicators { get; } = new ObservableCollection<Needle>();
    }

    /// <summary>A coloured band of the scale from <see cref="Min"/> to <see cref="Max"/>.</summary>
    public class GaugeRange : Control
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public double StartWidth { get; set; }
        public double EndWidth { get; set; }
    }

    /// <summary>A needle pointing at <see cref="Value"/>.</summary>
    public class Needle : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(Needle), new PropertyMetadata(0.0));

        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
    }
}
