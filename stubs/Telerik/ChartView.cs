// Stand-in for Telerik UI for WPF RadChartView (Telerik.Windows.Controls.ChartView, Telerik.Charting and
// Telerik.Windows.Controls.Legend): a renderer stand-in. The chart, axes and series hold what the XAML and code
// give them and draw nothing; the chart lists one legend item per series that has legend settings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;

namespace Telerik.Windows.Controls
{
    /// <summary>A chart with a horizontal and a vertical axis; its content is the series.</summary>
    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public PresenterCollection<CartesianSeries> Series { get; } = new PresenterCollection<CartesianSeries>();
        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();
        public LegendItemCollection LegendItems { get; } = new LegendItemCollection();

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            foreach (CartesianSeries series in this.Series)
            {
                if (series.LegendSettings is SeriesLegendSettings settings)
                {
                    this.LegendItems.Add(new LegendItem { Title = settings.Title });
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>The chart's series collection.</summary>
    public class PresenterCollection<T> : ObservableCollection<T> { }

    /// <summary>Base of the chart axes.</summary>
    public abstract class Axis : Control { }

    /// <summary>Base of the axes of a cartesian chart.</summary>
    public abstract class CartesianAxis : Axis { }

    /// <summary>An axis of categories.</summary>
    public class CategoricalAxis : CartesianAxis { }

    /// <summary>An axis of numbers.</summary>
    public abstract class NumericalAxis : CartesianAxis
    {
        /// <summary>The shown range; the stand-in draws nothing, so it stays as it is and never changes.</summary>
        public ValueRange<double> ActualRange { get; }

#pragma warning disable CS0067 // never raised: the range never changes
        public event EventHandler<NumericalRangeChangedEventArgs> ActualRangeChanged;
#pragma warning restore CS0067
    }

    /// <summary>A linear numeric axis.</summary>
    public class LinearAxis : NumericalAxis { }

    /// <summary>Base of the chart series.</summary>
    public abstract class ChartSeries : Control
    {
        public ChartRenderOptions RenderOptions { get; set; }
        public ChartLegendSettings LegendSettings { get; set; }
    }

    /// <summary>Base of the series of a cartesian chart.</summary>
    public abstract class CartesianSeries : ChartSeries { }

    /// <summary>A line series.</summary>
    public class LineSeries : CartesianSeries
    {
        public double StrokeThickness { get; set; }
    }

    /// <summary>A bar series.</summary>
    public class BarSeries : CartesianSeries { }

    /// <summary>A series of x/y points.</summary>
    public class ScatterPointSeries : CartesianSeries { }

    /// <summary>A series of x/y points joined by lines.</summary>
    public class ScatterLineSeries : ScatterPointSeries
    {
        public Brush Stroke { get; set; }
    }

    /// <summary>How the default visuals are drawn.</summary>
    public enum DefaultVisualsRenderMode { Separate, Batch }

    /// <summary>Base of the series render options.</summary>
    public abstract class ChartRenderOptions
    {
        public DefaultVisualsRenderMode DefaultVisualsRenderMode { get; set; }
    }

    /// <summary>Drawing into a bitmap.</summary>
    public class BitmapRenderOptions : ChartRenderOptions { }

    /// <summary>Drawing with Direct2D.</summary>
    public class Direct2DRenderOptions : ChartRenderOptions
    {
        public SharpDX.Direct2D1.AntialiasMode AntialiasMode { get; set; }

        /// <summary>The stand-in has no Direct2D device, so callers take the bitmap path.</summary>
        public static bool IsHardwareDeviceAvailable()
        {
            return false;
        }
    }

    /// <summary>Base of the legend settings of a series.</summary>
    public abstract class ChartLegendSettings { }

    /// <summary>Legend settings of a series: its title.</summary>
    public class SeriesLegendSettings : ChartLegendSettings
    {
        public string Title { get; set; }
    }

    /// <summary>Markup extension behind <c>{telerik:SeriesLegendSettings Title=...}</c>.</summary>
    public class SeriesLegendSettingsExtension : MarkupExtension
    {
        public string Title { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new SeriesLegendSettings { Title = this.Title };
        }
    }

    /// <summary>Base of the chart behaviors.</summary>
    public abstract class ChartBehavior : DependencyObject { }

    /// <summary>The chart's behaviors.</summary>
    public class ChartBehaviorCollection : Collection<ChartBehavior> { }

    /// <summary>Which directions pan and zoom act in.</summary>
    public enum ChartPanZoomMode { None, Horizontal, Vertical, Both }

    /// <summary>Pan and zoom of the chart (held, not acted on).</summary>
    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        public ChartPanZoomMode ZoomMode { get; set; }
        public ChartPanZoomMode PanMode { get; set; }
        public List<ChartKeyCombination> DragToZoomKeyCombinations { get; } = new List<ChartKeyCombination>();
        public List<ChartKeyCombination> DragToPanKeyCombinations { get; } = new List<ChartKeyCombination>();
    }

    /// <summary>Keys and mouse buttons that start a drag.</summary>
    public class ChartKeyCombination
    {
        public List<Key> Keys { get; } = new List<Key>();
        public List<MouseButton> MouseButtons { get; } = new List<MouseButton>();
    }
}

namespace Telerik.Charting
{
    /// <summary>A point with an x and a y value.</summary>
    public class ScatterDataPoint
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
    }

    /// <summary>A range from <see cref="Minimum"/> to <see cref="Maximum"/>.</summary>
    public struct ValueRange<T> where T : IComparable<T>
    {
        public T Minimum { get; set; }
        public T Maximum { get; set; }
    }

    /// <summary>Event data of <see cref="NumericalAxis.ActualRangeChanged"/>.</summary>
    public class NumericalRangeChangedEventArgs : EventArgs { }
}

namespace Telerik.Windows.Controls.Legend
{
    /// <summary>The items of a legend.</summary>
    public class LegendItemCollection : ObservableCollection<LegendItem> { }

    /// <summary>One legend entry: a title and a marker colour.</summary>
    public class LegendItem : INotifyPropertyChanged
    {
        private Brush markerFill;

        public string Title { get; set; }

        public Brush MarkerFill
        {
            get { return this.markerFill; }
            set
            {
                this.markerFill = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.MarkerFill)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
