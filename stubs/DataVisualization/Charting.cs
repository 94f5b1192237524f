// Stand-in for System.Windows.Forms.DataVisualization.Charting (the WinForms chart): a plain chart that binds
// its series to a DataTable and saves them as lines on a white image of the chart's size. Axes, labels,
// shadows and fonts are held, not drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>Kind of a series.</summary>
    public enum SeriesChartType { Line }

    /// <summary>Line style.</summary>
    public enum ChartDashStyle { Solid }

    /// <summary>Image format of <see cref="Chart.SaveImage"/>.</summary>
    public enum ChartImageFormat { Png }

    /// <summary>An axis of a chart area.</summary>
    public class Axis { }

    /// <summary>The plotting area of a chart.</summary>
    public class ChartArea
    {
        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.White;
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
    }

    /// <summary>A data series, bound by column names to the chart's data source.</summary>
    public class Series
    {
        internal readonly List<PointF> Points = new List<PointF>();

        public string Name { get; set; }
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public int BorderWidth { get; set; } = 1;
        public Color ShadowColor { get; set; }
        public int ShadowOffset { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public Font Font { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Color LabelForeColor { get; set; }
    }

    /// <summary>A chart of the given size with its series and areas.</summary>
    public class Chart
    {
        public object DataSource { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Collection<Series> Series { get; } = new Collection<Series>();
        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();

        /// <summary>Reads each series' X and Y columns from the rows of <see cref="DataSource"/> (a DataTable).</summary>
        public void DataBind()
        {
            DataTable table = this.DataSource as DataTable;
            foreach (Series series in this.Series)
            {
                series.Points.Clear();
                if (table == null)
                {
                    continue;
                }

                foreach (DataRow row in table.Rows)
                {
                    series.Points.Add(new PointF(Convert.ToSingle(row[series.XValueMember]), Convert.ToSingle(row[series.YValueMembers])));
                }
            }
        }

        /// <summary>Writes a PNG of the chart's size with every bound series drawn as a line, scaled to fit.</summary>
        public void SaveImage(string imageFileName, ChartImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height)))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.Clear(this.ChartAreas.Count > 0 ? this.ChartAreas[0].BackColor : Color.White);
                List<PointF> all = this.Series.SelectMany(s => s.Points).ToList();
                if (all.Count > 1)
                {
                    float minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
                    float minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
                    float scaleX = (bitmap.Width - 1) / Math.Max(maxX - minX, 1f);
                    float scaleY = (bitmap.Height - 1) / Math.Max(maxY - minY, 1f);
                    foreach (Series series in this.Series.Where(s => s.Points.Count > 1))
                    {
                        PointF[] line = series.Points.Select(p => new PointF((p.X - minX) * scaleX, (bitmap.Height - 1) - ((p.Y - minY) * scaleY))).ToArray();
                        using (Pen pen = new Pen(series.Color, series.BorderWidth))
                        {
                            graphics.DrawLines(pen, line);
                        }
                    }
                }

                bitmap.Save(imageFileName, ImageFormat.Png);
            }
        }
    }
}
