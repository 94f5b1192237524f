/*
 * A dialog that writes a two-part serial number to the device through CommsManager. OK or Enter
 * writes the first text box to address "3001" and the second to "3002". It then reads both back
 * and repeats the writes until both match, for at most three passes. Closing the window only hides
 * it, so the same instance can be shown again.
 */
using Lorvanex.UI.Helpers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
namespace Lorvanex.UI
{
  /// <summary>
  /// Interaction logic for DefineNewSerialNumberWindow.xaml
  /// </summary>
  public partial class DefineNewSerialNumberWindow : Window
  {
    #region Private Fields
    /// <summary>
    /// This field is readonly and set to false, so Window_Closing always turns a close into a hide.
    /// </summary>
    private readonly bool _availableToClose;
    #endregion

    public DefineNewSerialNumberWindow()
    {
      InitializeComponent();
      _availableToClose = false;
    }

    #region Event Handlers
    private void bCancel_Click(object sender, RoutedEventArgs e)
    {
      Hide();
    }

    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      byte[] readData;
      string _first_value = tbFirstNumberOfSerial.Text;
      string _second_value = tbSecondNumberOfSerial.Text;
      int count = 0;
      do
      {
        // 16 is the Modbus write-multiple-registers function code. The replies in readData are not
        // checked; success is judged only by the read-back in the loop condition.
        string modbusCommand = CommsManager.Instance.GetModbuxCmdManual("3001", 16, 1, _first_value);
        CommsManager.Instance.WriteRead(modbusCommand, COMMCMD.LEN_08, out readData);
        modbusCommand = CommsManager.Instance.GetModbuxCmdManual("3002", 16, 1, _second_value);
        CommsManager.Instance.WriteRead(modbusCommand, COMMCMD.LEN_08, out readData);
        count++;
      }
      // Function code 3 reads the addresses back. The loop stops once both values match or after
      // the third pass. The dialog is hidden either way, even if a mismatch remains.
      while (((CommsManager.Instance.VerifyRawAddress("3001", 3, 1, _first_value) != _first_value) ||
           (CommsManager.Instance.VerifyRawAddress("3002", 3, 1, _second_value) != _second_value)) &&
             (count < 3));
      Hide();
    }

    private void tbFirstNumberOfSerial_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        // KeyEventArgs derives from RoutedEventArgs, so it can be passed straight to the OK
        // handler.
        bOK_Click(sender, e);
      }
    }

    private void tbSecondNumberOfSerial_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        bOK_Click(sender, e);
      }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      if (!_availableToClose)
      {
        e.Cancel = true;
        Hide();
      }
    }
    #endregion
  }
}
