using System.Windows;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for EnhancedDensityMode.xaml
    /// </summary>
    public partial class EnhancedDensityMode : UserControl
    {
        public EnhancedDensityMode()
        {
            InitializeComponent();
        }

        private void cbxEdmEnabled_Click(object sender, RoutedEventArgs e)
        {
            // The toggle is sent to the first system and, when the second system is shown, to the
            // second as well. Both share the single cbxEdmEnabled value, which the first call sets
            // to null, so the user's choice is taken before it.
            bool? edmEnabled = MainWindow._MainWindow.arc.cbxEdmEnabled;
            MainWindow._MainWindow.ToggleButtonClick(edmEnabled, "cbxedmenabled", x => MainWindow._MainWindow.arc.cbxEdmEnabled = x);
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                MainWindow._MainWindow.ToggleButtonClick(edmEnabled, "cbxedmenabled2", x => MainWindow._MainWindow.arc.cbxEdmEnabled = x);
        }
    }
}
