using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Pop-out window of the UART monitor. UartMonitor writes the printout and the control states
    /// into both itself and this window; every handler here forwards to the same handler of
    /// mainControl, which UartMonitor sets before the window is shown.
    /// </summary>
    public partial class UartOutputWindow : Window
    {
        public UartMonitor mainControl;

        public UartOutputWindow()
        {
            InitializeComponent();
        }

        private void cbUartPrintout_DropDownClosed(object sender, EventArgs e)
        {
            mainControl.cbUartPrintout_DropDownClosed(sender, e);
        }

        private void bStopUart_Click(object sender, RoutedEventArgs e)
        {
            mainControl.bStopUart_Click(sender, e);
        }

        private void bChooseDirectory_Click(object sender, RoutedEventArgs e)
        {
            mainControl.bChooseDirectory_Click(sender, e);
        }

        private void togLogDataToFile_Checked(object sender, RoutedEventArgs e)
        {
            mainControl.togLogDataToFile_Checked(sender, e);
        }

        private void togLogDataToFile_Unchecked(object sender, RoutedEventArgs e)
        {
            mainControl.togLogDataToFile_Unchecked(sender, e);
        }

        private void lLogFileDirectory_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            mainControl.lLogFileDirectory_MouseDoubleClick(sender, e);
        }

        private void bClearUartDisplay_Click(object sender, RoutedEventArgs e)
        {
            mainControl.bClearUartDisplay_Click(sender, e);
        }

        private void bStartStop_Click(object sender, RoutedEventArgs e)
        {
            mainControl.bStartStop_Click(sender, e);
        }

        /// <summary>
        /// UartMonitor creates this window once and shows it again on every "Open in new window",
        /// so closing only hides it.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
