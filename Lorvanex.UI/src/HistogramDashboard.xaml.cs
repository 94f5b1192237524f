/*
 * Code-behind for a user control that shows four histogram data sets, each in its own panel tied
 * to a bar series in the constructor. Toolbar handlers load a file picked through a Windows Forms
 * dialog, clear the data or download a signal, all through the view model held in DataContext, and
 * then make all four panels visible. Axis text boxes pass limits to the view model when Return is
 * pressed, and for the X axis this also recomputes the histogram values for the new range. The
 * auto-axis check boxes disable the text boxes and hand scaling back to the view model. Save
 * writes the chart grid to a chosen file, and a converter maps zero to full transparency and any
 * other number to full opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for HistogramDashboard.xaml
    /// </summary>
    public partial class HistogramDashboard : UserControl
    {
        /// <summary>
        /// Passed to the view model on download and used as the default file name when saving.
        /// </summary>
        public SignalHandler.SignalType SignalType = SignalHandler.SignalType.Histogram;

        #region Constructor
        public HistogramDashboard()
        {
            InitializeComponent();

            // Each panel gets the bar series of the same position from the XAML, so this must
            // follow InitializeComponent, which creates both panels and series.
            spFirstSet.AssignBarSeries(FirstDataSetBarSeries);
            spSecondSet.AssignBarSeries(SecondDataSetBarSeries);
            spThirdSet.AssignBarSeries(ThirdDataSetBarSeries);
            spFourthSet.AssignBarSeries(FourthDataSetBarSeries);
        }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// DataContext is cast on every access, so every handler relies on it already holding a
        /// HistogramGraphVM when the user interacts.
        /// </summary>
        private HistogramGraphVM ViewModel
        {
            get { return (HistogramGraphVM)this.DataContext; }
        }
        #endregion

        #region Public events
        /// <summary>
        /// Opens in the _Logs folder beside the assembly; if the dialog is cancelled, data and
        /// panels stay as they are.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            // Create loader with filter
            var loader = new System.Windows.Forms.OpenFileDialog
            {
                InitialDirectory = FileHelper.AssemblyDirectory + @"\_Logs",
                Filter = GraphParameters.SIGNAL_LOAD_FILTER
            };

            // Open file via loader
            if (loader.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Pass files to backed for processing
                ViewModel.LoadHistogram(loader.FileName, Dispatcher);
                spFirstSet.SetGraphVisibility(Visibility.Visible);
                spSecondSet.SetGraphVisibility(Visibility.Visible);
                spThirdSet.SetGraphVisibility(Visibility.Visible);
                spFourthSet.SetGraphVisibility(Visibility.Visible);
            }
        }
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearHistograms();
            spFirstSet.SetGraphVisibility(Visibility.Visible);
            spSecondSet.SetGraphVisibility(Visibility.Visible);
            spThirdSet.SetGraphVisibility(Visibility.Visible);
            spFourthSet.SetGraphVisibility(Visibility.Visible);
        }
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.DownloadSignal(SignalType, Dispatcher);
            spFirstSet.SetGraphVisibility(Visibility.Visible);
            spSecondSet.SetGraphVisibility(Visibility.Visible);
            spThirdSet.SetGraphVisibility(Visibility.Visible);
            spFourthSet.SetGraphVisibility(Visibility.Visible);
        }
        #endregion

        #region Axis handling
        #region Manual axis selection
        /// <summary>
        /// Limits are applied only on Return. After the text is passed on, the histogram is rebuilt
        /// from the view model's current X min and max, so a new minimum is paired with whatever
        /// maximum is already set.
        /// </summary>
        private void MinAxisXTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewModel.SetMinX(MinAxisXTextBox.Text);
                ViewModel.UpdateManuallyAdjustedHistogramValues(ViewModel.AxisXMinValue, ViewModel.AxisXMaxValue, Dispatcher);
            }
        }
        /// <summary>
        /// Unlike the X handlers, Return here only passes the text to the view model, with no
        /// histogram update.
        /// </summary>
        private void MinAxisYTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ViewModel.SetMinY(MinAxisYTextBox.Text);
        }
        private void MaxAxisXTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewModel.SetMaxX(MaxAxisXTextBox.Text);
                ViewModel.UpdateManuallyAdjustedHistogramValues(ViewModel.AxisXMinValue, ViewModel.AxisXMaxValue, Dispatcher);
            }
        }
        private void MaxAxisYTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ViewModel.SetMaxY(MaxAxisYTextBox.Text);
        }
        #endregion

        #region Automatic axis selection
        private void XAxis_ActualRangeChanged(object sender, NumericalRangeChangedEventArgs e)
        {
        }
        /// <summary>
        /// Reports the chart's actual Y range to the view model each time it changes, for example
        /// after automatic scaling.
        /// </summary>
        private void YAxis_ActualRangeChanged(object sender, NumericalRangeChangedEventArgs e)
        {
            ViewModel.UpdateYAxisDisplayedProperties(YAxis.ActualRange.Minimum, YAxis.ActualRange.Maximum);
        }
        #endregion

        #region Set Axis Mode
        /// <summary>
        /// Disabling the text boxes blocks manual entry while auto mode is on. Unchecking
        /// re-enables them but calls nothing on the view model.
        /// </summary>
        private void XAutoEnable_Checked(object sender, RoutedEventArgs e)
        {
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
            MinAxisYTextBox.IsEnabled = true;
            MaxAxisYTextBox.IsEnabled = true;
        }
        private void XAutoEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            MinAxisXTextBox.IsEnabled = true;
            MaxAxisXTextBox.IsEnabled = true;
        }
        #endregion
        #endregion

        #region Saving
        /// <summary>
        /// Uses the same _Logs folder as loading, and the suggested file name is the SignalType
        /// name, here "Histogram".
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string directory = FileHelper.AssemblyDirectory + @"\_Logs";

            // Create dialog
            var saver = new System.Windows.Forms.SaveFileDialog
            {
                InitialDirectory = directory,
                Filter = GraphParameters.SIGNAL_SAVE_FILTER,
                FileName = SignalType.ToString()
            };

            // Execute dialog, if click on OK, proceed with save and close
            if (saver.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The whole chartGrid element is handed over together with the chosen path.
                ViewModel.SaveSignal(chartGrid, saver.FileName);
            }
        }
        #endregion
    }

    #region Converters
    public class OpacityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Works on the value's text, so 0 or 0.0 gives 0.0 and 3 gives 1.0; text that is not a
            // number makes double.Parse throw.
            if (double.Parse(value.ToString()) == 0)
                return 0.0;
            else
                return 1.0;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion exists; converting back always throws.
            throw new NotSupportedException();
        }
    }
    #endregion
}
