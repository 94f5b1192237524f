/*
 * Plots two scatter-line series, upstream and downstream, on a chart and passes user actions to a
 * SignalGraphVM taken from DataContext. The constructor picks Direct2D or bitmap rendering for
 * both series and gives each its own fixed stroke brush. Load, download and clear hand the work to
 * the view model and then make both series visible again, with matching legend markers. Axis text
 * boxes send their text to the view model when Return is pressed, and changes to the chart's
 * actual axis range are reported back to it. A legend marker's fill follows its series'
 * visibility: the series colour when it is shown, transparent when it is hidden.
 */
using Lorvanex.Utils;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed.Model.Graphics;
using Telerik.Windows.Controls.ChartView;
using Telerik.Charting;
using Telerik.Windows.Controls;
using System.Windows.Media;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for SignalDashboard.xaml
    /// </summary>
    public partial class SignalDashboard : UserControl
    {
        /// <summary>
        /// Set by whoever hosts the control. Save_Click uses its name as the default file name, and
        /// Download_Click passes it to DownloadSignal.
        /// </summary>
        public SignalHandler.SignalType SignalType;

        /// <summary>
        /// The series strokes and the legend markers use these same two brush instances, so
        /// restoring a marker gives it exactly its series' colour.
        /// </summary>
        private SolidColorBrush UpstreamColor = new SolidColorBrush(Colors.Magenta), DownstreamColor = new SolidColorBrush(Colors.Navy);

        public SignalDashboard()
        {
            // Must run first, because it creates the series and legend fields that the rest of the
            // constructor uses.
            InitializeComponent();

            try
            {
                // With a hardware device, Direct2D renders with per-primitive antialiasing in
                // batch mode. Both series share one options instance.
                if (Direct2DRenderOptions.IsHardwareDeviceAvailable())
                {
                    var renderOptions = new Direct2DRenderOptions()
                    {
                        AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive,
                        DefaultVisualsRenderMode = DefaultVisualsRenderMode.Batch
                    };

                    DownstreamScatterLineSeries.RenderOptions = renderOptions;
                    UpstreamScatterLineSeries.RenderOptions = renderOptions;
                }
                else
                {
                    // Without a hardware device, bitmap rendering is used, also in batch mode.
                    var renderOptions = new BitmapRenderOptions()
                    {
                        DefaultVisualsRenderMode = DefaultVisualsRenderMode.Batch
                    };

                    DownstreamScatterLineSeries.RenderOptions = renderOptions;
                    UpstreamScatterLineSeries.RenderOptions = renderOptions;
                }
            }
            catch (Exception e)
            {
                // Any exception from the device check or from assigning the options is shown to
                // the user. Both series then fall back to default bitmap options, so the chart
                // still has a renderer.
                MessageBox.Show(e.Message);
                DownstreamScatterLineSeries.RenderOptions = new BitmapRenderOptions();
                UpstreamScatterLineSeries.RenderOptions = new BitmapRenderOptions();
            }

            // Applied after the try/catch, so the strokes are set whichever rendering path was
            // taken.
            UpstreamScatterLineSeries.Stroke = UpstreamColor;
            DownstreamScatterLineSeries.Stroke = DownstreamColor;
        }

        /// <summary>
        /// A hard cast: a DataContext of another type throws when the property is read, and a null
        /// DataContext makes every handler's call below fail.
        /// </summary>
        private SignalGraphVM ViewModel => (SignalGraphVM)DataContext;

        private void Load_Click(object sender, RoutedEventArgs e)
        {
            // Starts in the _Logs folder beside the assembly and uses the filter from
            // GraphParameters.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog
            {
                InitialDirectory = FileHelper.AssemblyDirectory + "\\_Logs",
                Filter = GraphParameters.SIGNAL_LOAD_FILTER
            };

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Runs only when the user confirms a file. The view model receives the chosen path
                // and this control's Dispatcher.
                ViewModel.LoadSignal(ofd.FileName, this.Dispatcher);

                // Undoes any hiding done by the legend double-click or the checkboxes. Legend item
                // 0 is upstream and item 1 is downstream, so the legend must have at least two
                // items or the indexing throws.
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                PlotLegend.Items[0].MarkerFill = UpstreamColor;
                PlotLegend.Items[1].MarkerFill = DownstreamColor;
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearSignals();

            // Clearing resets visibility and markers the same way loading does.
            UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
            DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
            PlotLegend.Items[0].MarkerFill = UpstreamColor;
            PlotLegend.Items[1].MarkerFill = DownstreamColor;
        }

        private void MinAxisXTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the text, and all other keys are ignored. Parsing and validating
            // the value is left to SetMinX, and the other three axis boxes work the same way.
            if (e.Key.Equals(Key.Return))
            {
                ViewModel.SetMinX(MinAxisXTextBox.Text);
            }
        }

        private void MinAxisYTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                ViewModel.SetMinY(MinAxisYTextBox.Text);
            }
        }

        private void MaxAxisXTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                ViewModel.SetMaxX(MaxAxisXTextBox.Text);
            }
        }

        private void MaxAxisYTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                ViewModel.SetMaxY(MaxAxisYTextBox.Text);
            }
        }

        private void XAxis_ActualRangeChanged(object sender, NumericalRangeChangedEventArgs e)
        {
            // Reads the range from XAxis itself rather than from the event args.
            ViewModel.UpdateXAxisDisplayedProperties(XAxis.ActualRange.Minimum, XAxis.ActualRange.Maximum);
        }

        private void YAxis_ActualRangeChanged(object sender, NumericalRangeChangedEventArgs e)
        {
            ViewModel.UpdateYAxisDisplayedProperties(YAxis.ActualRange.Minimum, YAxis.ActualRange.Maximum);
        }

        private void XAutoEnable_Checked(object sender, RoutedEventArgs e)
        {
            // While automatic range is on, the manual min and max boxes cannot be edited.
            MinAxisXTextBox.IsEnabled = false;
            MaxAxisXTextBox.IsEnabled = false;
            ViewModel.SetXAxisAutomatically();
        }

        private void YAutoEnable_Checked(object sender, RoutedEventArgs e)
        {
            MinAxisYTextBox.IsEnabled = false;
            MaxAxisYTextBox.IsEnabled = false;
            ViewModel.SetYAxisAutomatically();
        }

        private void YAutoEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking only re-enables the boxes. A manual value reaches the view model the next
            // time Return is pressed in one of them.
            MinAxisYTextBox.IsEnabled = true;
            MaxAxisYTextBox.IsEnabled = true;
        }

        private void XAutoEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            MinAxisXTextBox.IsEnabled = true;
            MaxAxisXTextBox.IsEnabled = true;
        }

        private void OffsetUp_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                // Sends the raw text, and only on Return. Any parsing happens in UpdateOffsetUp.
                ViewModel.UpdateOffsetUp(OffsetUpTextBox.Text);
            }
        }

        private void OffsetDn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                ViewModel.UpdateOffsetDn(OffsetDnTextBox.Text);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string initialDir = FileHelper.AssemblyDirectory + "\\_Logs";
            // The suggested file name is the SignalType name, for example the text of the enum
            // member currently assigned.
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog
            {
                InitialDirectory = initialDir,
                Filter = GraphParameters.SIGNAL_SAVE_FILTER,
                FileName = SignalType.ToString()
            };

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chart's container grid is passed along with the chosen path.
                ViewModel.SaveSignal(chartGrid, sfd.FileName);
            }
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            // The download is followed by the same visibility and legend reset as a load.
            ViewModel.DownloadSignal(SignalType, this.Dispatcher);

            UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
            DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
            PlotLegend.Items[0].MarkerFill = UpstreamColor;
            PlotLegend.Items[1].MarkerFill = DownstreamColor;
        }

        private void RadLegend_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Visibility UpstreamVisibility = UpstreamScatterLineSeries.Visibility;
            Visibility DwonstreamVisibility = DownstreamScatterLineSeries.Visibility;

            // Each double-click moves one step through a cycle. Both shown becomes downstream
            // only, downstream only becomes upstream only, and upstream only becomes both shown.
            // If both series are hidden, which the checkboxes allow, no branch matches and nothing
            // changes.
            if (UpstreamVisibility == Visibility.Visible && DwonstreamVisibility == Visibility.Visible)
            {
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Hidden;
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                // A transparent marker marks the upstream series as hidden in the legend.
                PlotLegend.Items[0].MarkerFill = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                PlotLegend.Items[1].MarkerFill = DownstreamColor;
            }
            else if (UpstreamVisibility != Visibility.Visible && DwonstreamVisibility == Visibility.Visible)
            {
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Hidden;
                PlotLegend.Items[0].MarkerFill = UpstreamColor;
                // Here the downstream marker goes transparent while upstream is shown again.
                PlotLegend.Items[1].MarkerFill = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            else if (UpstreamVisibility == Visibility.Visible && DwonstreamVisibility != Visibility.Visible)
            {
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                PlotLegend.Items[0].MarkerFill = UpstreamColor;
                PlotLegend.Items[1].MarkerFill = DownstreamColor;
            }
        }

        private void UpstreamVisibility_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception, such as an index out of range when the legend has fewer than two
                // items, is ignored. The three toggle handlers below do the same.
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                PlotLegend.Items[0].MarkerFill = UpstreamColor;
            }
            catch (Exception) { }

        }

        private void UpstreamVisibility_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hidden keeps the series' layout space while it is not drawn.
                UpstreamScatterLineSeries.Visibility = System.Windows.Visibility.Hidden;
                PlotLegend.Items[0].MarkerFill = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            catch (Exception) { }

        }

        private void DownstreamVisibility_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Visible;
                PlotLegend.Items[1].MarkerFill = DownstreamColor;
            }
            catch (Exception) { }

        }

        private void DownstreamVisibility_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the downstream series and clears its marker, mirroring the upstream
                // toggle.
                DownstreamScatterLineSeries.Visibility = System.Windows.Visibility.Hidden;
                PlotLegend.Items[1].MarkerFill = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            catch (Exception) { }

        }
    }
}
