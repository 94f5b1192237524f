/*
 * A window for the firmware upload that cannot be closed until a 15-second countdown ends.
 * StartCountdownTimer starts a one-second System.Timers.Timer. Its Elapsed handler runs off the UI
 * thread, so button updates go through Dispatcher.BeginInvoke. At zero, the timer stops, the
 * button becomes an enabled "OK" and AvailableToClose is set. Clicking it then re-enables the
 * FirmwareUpdate buttons, refreshes MainWindow and closes the window.
 */
using Lorvanex.UI.Helpers;
using Lorvanex.UI.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
namespace Lorvanex.UI
{
  /// <summary>
  /// Interaction logic for FirmwareUploadWindow.xaml
  /// </summary>
  public partial class FirmwareUploadWindow : Window, IDisposable
  {
    #region Private Fields
    /// <summary>
    /// Seconds left. Each tick subtracts one, so the timer stops after 15 ticks.
    /// </summary>
    private float _countdownCounter = 15;
    private System.Timers.Timer _countdownTimer = new System.Timers.Timer();
    #endregion

    #region Public Fields
    public bool AvailableToClose;
    #endregion

    #region Public Constructors
    public FirmwareUploadWindow()
    {
      InitializeComponent();

      bFirmwareConfirmation.IsEnabled = false;
      // This text is shown before the first tick, with the count 15 between the two resource
      // messages.
      bFirmwareConfirmation.Content = Properties.Resources.FirmwareUploadMessage1 + " " + _countdownCounter.ToString(CultureInfo.CurrentCulture) + " " + Properties.Resources.FirmwareUploadMessage2 + ".";
    }
    #endregion

    #region Private Methods
    private void OnTimedEvent(System.Object source, ElapsedEventArgs e)
    {
      _countdownCounter--;
      if (_countdownCounter <= 0)
      {
        // This code stops the timer.
        _countdownTimer.Enabled = false;
        // Disabling the timer and unsubscribing from Elapsed stops further ticks from counting
        // below zero.
        _countdownTimer.Elapsed -= OnTimedEvent;
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          bFirmwareConfirmation.Content = "OK";
          bFirmwareConfirmation.IsEnabled = true;
        }));
        // The flag is set on the timer thread. The button stays disabled until the queued update
        // runs, so a click cannot act on it early.
        AvailableToClose = true;
      }
      else
      {
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          bFirmwareConfirmation.Content = Properties.Resources.FirmwareUploadMessage1 + " " + _countdownCounter.ToString(CultureInfo.CurrentCulture) + " " + Properties.Resources.FirmwareUploadMessage2 + ".";
        }));

        AvailableToClose = false;
      }
    }
    #endregion

    #region EventHandlers
    private void bFirmwareConfirmation_Click(object sender, RoutedEventArgs e)
    {
      if (AvailableToClose)
      {
        // The static instances are updated before Close, and Close succeeds here because
        // AvailableToClose is already true.
        FirmwareUpdate._FirmwareUpdate.EnableButtons(true);
        MainWindow._MainWindow.RefreshData(false);
        Close();
      }
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      if (!AvailableToClose)
      {
        // Every close is cancelled, including one from the title bar, until the countdown ends.
        e.Cancel = true;
      }
    }
    #endregion

    #region Public Methods
    public void StartCountdownTimer()
    {
      // Each call creates a new timer. The one created by the field initializer is never started.
      this._countdownTimer = new System.Timers.Timer();
      this._countdownTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
      this._countdownTimer.Interval = 1000;
      this._countdownTimer.Enabled = true;
    }

    public void Dispose()
    {
      this._countdownTimer.Enabled = false;
      this._countdownTimer = null;
    }
    #endregion
  }
}
