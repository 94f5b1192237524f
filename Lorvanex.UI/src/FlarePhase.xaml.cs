using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for FlarePhase.xaml
    /// </summary>
    public partial class FlarePhase : UserControl
    {
        /// <summary>
        /// The flare phase configuration page has no logic of its own: no register, resource or
        /// caller names any content for it, so like Support it is an empty page.
        /// </summary>
        public FlarePhase()
        {
            InitializeComponent();
        }
    }
}
