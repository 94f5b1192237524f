// Stand-in for Telerik UI for WPF data and export helpers (Telerik.Windows.Data.RadObservableCollection and
// Telerik.Windows.Media.Imaging.ExportExtensions.ExportToImage).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Data
{
    /// <summary>An observable collection.</summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        public RadObservableCollection() { }
        public RadObservableCollection(IEnumerable<T> collection) : base(collection) { }
    }
}

namespace Telerik.Windows.Media.Imaging
{
    /// <summary>Writes an element as an image.</summary>
    public static class ExportExtensions
    {
        /// <summary>Renders <paramref name="element"/> at its current size and writes it with <paramref name="encoder"/>.</summary>
        public static void ExportToImage(this FrameworkElement element, Stream stream, BitmapEncoder encoder)
        {
            int width = System.Math.Max(1, (int)System.Math.Ceiling(element.ActualWidth));
            int height = System.Math.Max(1, (int)System.Math.Ceiling(element.ActualHeight));
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
            }

            bitmap.Render(visual);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
