using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for Support.xaml
    /// </summary>
    public partial class Support : UserControl
    {
        /// <summary>
        /// This support page has no logic of its own; its content comes entirely from the XAML.
        /// </summary>
        public Support()
        {
            InitializeComponent();
        }
    }
}
