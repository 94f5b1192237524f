/*
 * Code-behind for a WPF user control that ties a checkbox to one Telerik chart bar series and
 * shows or hides that series when the box is checked or unchecked. Title, MaxValue and MaxValueBin
 * are string dependency properties, so XAML can bind them. AssignBarSeries supplies the series;
 * until it is called, toggling only changes the checkbox state and leaves the chart untouched.
 */
using System.Windows;
using System.Windows.Controls;
using Lorvanex.Utils;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Legend;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Controls.ChartView;

namespace Lorvanex.UI
{
	/// <summary>
    /// Interaction logic for HistogramStackPanel.xaml
    /// </summary>
	public partial class HistogramStackPanel : UserControl
	{
		/// <summary>
		/// All three properties default to an empty string and hold text, so callers must format
		/// any numeric value before assigning it.
		/// </summary>
		public static readonly DependencyProperty TitleProperty
		= DependencyProperty.Register("Title", typeof(string), typeof(HistogramStackPanel), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty MaxValueProperty
		= DependencyProperty.Register("MaxValue", typeof(string), typeof(HistogramStackPanel), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty MaxValueBinProperty
		= DependencyProperty.Register("MaxValueBin", typeof(string), typeof(HistogramStackPanel), new FrameworkPropertyMetadata(""));

		Telerik.Windows.Controls.ChartView.BarSeries assignedBarSeries;

        public HistogramStackPanel()
		{
			InitializeComponent();
		}

		public void AssignBarSeries(Telerik.Windows.Controls.ChartView.BarSeries barSeries)
		{
			assignedBarSeries = barSeries;
		}

		#region UI methods
		private void SetVisibility_Checked(object sender, RoutedEventArgs e)
        {
            SetGraphVisibility(Visibility.Visible);
        }

        private void SetVisibility_Unchecked(object sender, RoutedEventArgs e)
        {
            SetGraphVisibility(Visibility.Collapsed);
        }

        /// <summary>
        /// Applies the visibility to the series if one is assigned, then keeps the checkbox in
        /// step: Collapsed unchecks it and Visible checks it. Visibility.Hidden matches neither
        /// branch, so it hides the series while leaving the checkbox unchanged.
        /// </summary>
        internal void SetGraphVisibility(Visibility visibility)
        {
			if (assignedBarSeries != null) 
				assignedBarSeries.Visibility = visibility;
            if (visibility == Visibility.Collapsed)
				SetVisibility.IsChecked = false;
            else if (visibility == Visibility.Visible)
				SetVisibility.IsChecked = true;
        }

        /// <summary>
        /// Writes straight to the label's content; this is separate from the Title dependency
        /// property.
        /// </summary>
        internal void SetName(string name)
        {
            lSetName.Content = name;
        }

        /// <summary>
        /// WPF bindings call GetValue and SetValue directly, so any logic added inside these
        /// wrappers would not run when a value arrives through a binding.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

		public string MaxValue
		{
			get { return (string)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}

		public string MaxValueBin
		{
			get { return (string)GetValue(MaxValueBinProperty); }
			set { SetValue(MaxValueBinProperty, value); }
		}

		#endregion
	}
}
