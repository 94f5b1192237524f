using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorvanex.UI
{
    /// <summary>
    /// This class represents the configuration for all controls that manage the variables displayed in live graph charts.
    /// </summary>
    public partial class VariableControlNew : UserControl
    {
        #region Events

        /// <summary>
        /// Occurs when the selected variable changes.
        /// </summary>
        public event EventHandler VariableChanged;

        /// <summary>
        /// Occurs when the color of the line displaying a variable changes.
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Occurs when the visibility of a line displaying a variable changes.
        /// </summary>
        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Occurs when the Y-axis minimum limit is changed by the user.
        /// </summary>
        public event EventHandler YMinChanged;

        /// <summary>
        /// Occurs when the Y-axis maximum limit is changed by the user.
        /// </summary>
        public event EventHandler YMaxChanged;

        /// <summary>
        /// Occurs when the Y-axis automatic adjustment is enabled by the user. 
        /// </summary>
        public event EventHandler YAxisAuto;
        #endregion

        #region Private members
        /// <summary>
        /// Shared by every instance, so each new control takes the next palette colour; the eighth
        /// control gets Purple and the ninth wraps back to Red.
        /// </summary>
        private static int _index = 0;
        #endregion

        public VariableControlNew()
        {
            InitializeComponent();
            VarChooser.SelectedIndex = 0;

            ObservableCollection<Color> colors = new ObservableCollection<Color>() { Colors.Red, Colors.Orange, Colors.Black, Colors.DeepPink, Colors.DarkGreen, Colors.Brown, Colors.DarkBlue, Colors.Purple };
            ColorChooser.MainPaletteItemsSource = colors;
            // The post-increment means the first control ever created gets index 0; the modulo
            // keeps the index inside the eight-colour palette.
            ColorChooser.SelectedItem = colors[_index++ % colors.Count];

            // The handler is detached while the toggle is set, so the initial auto state does not
            // raise YAxisAuto before any subscriber can attach.
            YAutoEnable.Checked -= YAutoEnable_Checked;
            YAutoEnable.IsChecked = true;
            // Reattached so later user clicks raise YAxisAuto again.
            YAutoEnable.Checked += YAutoEnable_Checked;
        }

        #region Private properties
        private VariableControlNewVM ViewModel
        {
            get { return (VariableControlNewVM)DataContext; }
        }
        #endregion

        #region Internal methods
        private void VarChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VariableChanged != null)
                VariableChanged(this, e);
        }

        private void ColorChooser_SelectedColorChanged(object sender, EventArgs e)
        {
            if (ColorChanged != null)
                ColorChanged(this, e);
        }

        private void YAutoEnable_Checked(object sender, RoutedEventArgs e)
        {
            YMinVal.IsEnabled = false;
            YMaxVal.IsEnabled = false;
            // Raised without a null check, so a subscriber must be attached before the user checks
            // Auto.
            YAxisAuto(this, e);
        }

        private void YAutoEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            YMinVal.IsEnabled = true;
            YMaxVal.IsEnabled = true;
        }

        /// <summary>
        /// Both states raise the same event; subscribers must read HideEnable to learn whether the
        /// line is hidden or shown.
        /// </summary>
        private void HideEnable_Checked(object sender, RoutedEventArgs e)
        {
            VisibilityChanged(this, e);
        }

        private void HideEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            VisibilityChanged(this, e);
        }

        private void YMinVal_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the typed limit; other keys just edit the text box.
            if (e.Key.Equals(Key.Return))
                YMinChanged(this, e);
        }

        private void YMaxVal_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
                YMaxChanged(this, e);
        }
        #endregion
    }
}
