// Stand-in for Telerik UI for WPF RadChartView (Telerik.Windows.Controls.ChartView, Telerik.Charting and
// Telerik.Windows.Controls.Legend): a renderer stand-in. The series take their points from ItemsSource through
// the member names of their value bindings, and the chart draws the shown series into its area, scaled to the
// range of their data: a line through the points of a line series, dots for a point series, bars for a bar
// series. The axes hold what the XAML gives them and draw nothing; the chart lists one legend item per series
// that has legend settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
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
    /// <summary>A chart with a horizontal and a vertical axis; its content is the series, which it draws.</summary>
    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.DarkOrange, Brushes.SeaGreen, Brushes.Crimson };

        public RadCartesianChart()
        {
            // The series are children of the chart, so they take its DataContext for their ItemsSource.
            this.Series.CollectionChanged += (sender, e) =>
            {
                foreach (CartesianSeries series in e.NewItems ?? new ArrayList())
                {
                    this.AddLogicalChild(series);
                    this.AddVisualChild(series);
                }
            };
        }

        public CartesianAxis HorizontalAxis { get; set; }
        public CartesianAxis VerticalAxis { get; set; }
        public PresenterCollection<CartesianSeries> Series { get; } = new PresenterCollection<CartesianSeries>();
        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();
        public LegendItemCollection LegendItems { get; } = new LegendItemCollection();

        protected override IEnumerator LogicalChildren => this.Series.GetEnumerator();

        protected override int VisualChildrenCount => this.Series.Count;

        protected override Visual GetVisualChild(int index) => this.Series[index];

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (CartesianSeries series in this.Series)
            {
                series.Measure(constraint);
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            foreach (CartesianSeries series in this.Series)
            {
                series.Arrange(new Rect(arrangeBounds));
            }
            return arrangeBounds;
        }

        /// <summary>
        /// Draws the visible series over a white area. Both axes span the points of all visible series (bars also
        /// span zero and half a category each side); a NaN value draws nothing and breaks a line.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect area = new Rect(this.RenderSize);
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), area);

            List<CartesianSeries> shown = this.Series.Where(s => s.Visibility == Visibility.Visible).ToList();
            Dictionary<CartesianSeries, List<Point>> data = shown.ToDictionary(s => s, s => s.DataPoints().ToList());
            List<Point> all = data.Values.SelectMany(p => p).Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y)).ToList();
            if (all.Count == 0 || area.Width <= 0 || area.Height <= 0)
            {
                return;
            }

            int barCount = shown.OfType<BarSeries>().Count();
            double bar = barCount > 0 ? 0.5 : 0;
            double xMin = all.Min(p => p.X) - bar, xMax = all.Max(p => p.X) + bar;
            double yMin = all.Min(p => p.Y), yMax = all.Max(p => p.Y);
            if (barCount > 0)
            {
                yMin = Math.Min(yMin, 0);
                yMax = Math.Max(yMax, 0);
            }
            if (xMax == xMin) { xMin -= 1; xMax += 1; }
            if (yMax == yMin) { yMin -= 1; yMax += 1; }
            Func<double, double> toX = x => (x - xMin) / (xMax - xMin) * area.Width;
            Func<double, double> toY = y => area.Height - (y - yMin) / (yMax - yMin) * area.Height;

            int barIndex = 0;
            foreach (CartesianSeries series in shown)
            {
                Brush brush = (series as ScatterLineSeries)?.Stroke ?? Palette[this.Series.IndexOf(series) % Palette.Length];
                List<Point> points = data[series].Select(p => new Point(toX(p.X), toY(p.Y))).ToList();
                if (series is BarSeries)
                {
                    // The bars of a category stand side by side in 80 % of its width.
                    double width = toX(xMin + 0.8) / barCount;
                    foreach (Point point in points.Where(p => !double.IsNaN(p.Y)))
                    {
                        double left = point.X - toX(xMin + 0.4) + barIndex * width;
                        drawingContext.DrawRectangle(brush, null, new Rect(new Point(left, point.Y), new Point(left + width, toY(0))));
                    }
                    barIndex++;
                }
                else if (series is LineSeries || series is ScatterLineSeries)
                {
                    StreamGeometry line = new StreamGeometry();
                    using (StreamGeometryContext context = line.Open())
                    {
                        bool begun = false;
                        foreach (Point point in points)
                        {
                            if (double.IsNaN(point.X) || double.IsNaN(point.Y)) { begun = false; }
                            else if (begun) { context.LineTo(point, true, false); }
                            else { context.BeginFigure(point, false, false); begun = true; }
                        }
                    }
                    double thickness = (series as LineSeries)?.StrokeThickness ?? 1;
                    drawingContext.DrawGeometry(null, new Pen(brush, thickness > 0 ? thickness : 1), line);
                }
                else
                {
                    foreach (Point point in points.Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y)))
                    {
                        drawingContext.DrawEllipse(brush, null, point, 3, 3);
                    }
                }
            }
        }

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
        /// <summary>The shown range; the stand-in's chart scales to its data without reporting it, so it never changes.</summary>
        public ValueRange<double> ActualRange { get; }

#pragma warning disable CS0067 // never raised: the range never changes
        public event EventHandler<NumericalRangeChangedEventArgs> ActualRangeChanged;
#pragma warning restore CS0067
    }

    /// <summary>A linear numeric axis.</summary>
    public class LinearAxis : NumericalAxis { }

    /// <summary>Base of the chart series: its items, and the chart redraws when they or its visibility change.</summary>
    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null, OnItemsSourceChanged));

        public ChartRenderOptions RenderOptions { get; set; }
        public ChartLegendSettings LegendSettings { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The value of the member <paramref name="name"/> of <paramref name="item"/> as a number: a date as its ticks,
        /// a number as itself, anything else (or a missing member) as <paramref name="index"/>.
        /// </summary>
        protected static double ValueOf(object item, string name, int index)
        {
            object value = name == null ? null : item?.GetType().GetProperty(name)?.GetValue(item);
            if (value is DateTime time) return time.Ticks;
            return value is IConvertible && !(value is string) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : index;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
            {
                this.OnItemsChanged(this, null);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartSeries series = (ChartSeries)d;
            if (e.OldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= series.OnItemsChanged;
            if (e.NewValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += series.OnItemsChanged;
            series.OnItemsChanged(series, null);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            (this.Parent as UIElement)?.InvalidateVisual();
        }
    }

    /// <summary>Base of the series of a cartesian chart.</summary>
    public abstract class CartesianSeries : ChartSeries
    {
        /// <summary>The items as x/y values, in their order.</summary>
        internal abstract IEnumerable<Point> DataPoints();

        /// <summary>The items as the values of the members <paramref name="x"/> and <paramref name="y"/>.</summary>
        protected IEnumerable<Point> DataPoints(string x, string y)
        {
            int index = 0;
            foreach (object item in this.ItemsSource ?? new ArrayList())
            {
                yield return new Point(ValueOf(item, x, index), ValueOf(item, y, 0));
                index++;
            }
        }
    }

    /// <summary>
    /// A series of values by category. The bindings name the item members (Telerik's
    /// PropertyNameDataPointBinding, which the XAML writes as a plain name).
    /// </summary>
    public abstract class CategoricalSeries : CartesianSeries
    {
        public string CategoryBinding { get; set; }
        public string ValueBinding { get; set; }

        internal override IEnumerable<Point> DataPoints() => this.DataPoints(this.CategoryBinding, this.ValueBinding);
    }

    /// <summary>A line series.</summary>
    public class LineSeries : CategoricalSeries
    {
        public double StrokeThickness { get; set; }
    }

    /// <summary>A bar series.</summary>
    public class BarSeries : CategoricalSeries { }

    /// <summary>A series of x/y points; the bindings name the item members, as on <see cref="CategoricalSeries"/>.</summary>
    public class ScatterPointSeries : CartesianSeries
    {
        public string XValueBinding { get; set; }
        public string YValueBinding { get; set; }

        internal override IEnumerable<Point> DataPoints() => this.DataPoints(this.XValueBinding, this.YValueBinding);
    }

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
