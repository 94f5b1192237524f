/*
 * Polls a device over a serial Modbus link and copies the returned floating-point values, as
 * strings, into properties on the main window's shared arc object for display. A timer with a 30
 * ms interval calls OnTimedEvent. It skips the tick while the control is hidden, or when neither
 * demo mode nor an open port is available, and otherwise runs Refresh on a BackgroundWorker.
 * Refresh stops the timer, holds the port, sends four read requests in a fixed order and restarts
 * the timer when done, so ticks do not pile up during an exchange. ClearView blanks most of the
 * same properties.
 */
using System;
using System.Windows.Controls;
using System.Threading;
using System.Timers;
using System.IO.Ports;


namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for TransitTimeMeasurement.xaml
    /// </summary>
    public partial class TransitTimeMeasurement : UserControl
    {
        /// <summary>
        /// The constructor creates this timer but does not start it. Within this class only the end
        /// of Refresh starts it, so polling begins after a first Refresh call.
        /// </summary>
        public System.Timers.Timer _transitTimeRefreshTimer;
                
        public TransitTimeMeasurement()
        {
            InitializeComponent();

            // Refresh part
            _transitTimeRefreshTimer = new System.Timers.Timer();
            _transitTimeRefreshTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            // The interval is in milliseconds. Refresh stops the timer and starts it again at its
            // end, so this is the pause between the end of one exchange and the next tick, not a
            // fixed period.
            _transitTimeRefreshTimer.Interval = 30;
        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread, not the UI thread, so UI state
        /// is read through the Dispatcher and the work is handed to Refresh(true).
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // Visibility belongs to the UI thread, so it is read there through the Dispatcher.
            if (this.Dispatcher.Invoke(() => this.Visibility) != System.Windows.Visibility.Visible)
                return;
            // Demo mode allows polling with no open port. Outside demo mode, a closed port ends
            // the tick without sending any request.
            if (MainWindow._MainWindow.arc.IsDemoMode == false && MainWindow._MainWindow.arc.IsComPortOpen == false)
                return;
            Refresh(true);
        }

        /// <summary>
        /// Sets 26 display properties to empty strings. TbClPrs1, TbClTmp1 and VelocityUnitValue,
        /// which Refresh also writes, are left unchanged.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.Tbtofup = "";
            MainWindow._MainWindow.arc.Tbtofdn = "";
            MainWindow._MainWindow.arc.Tbtofdiff = "";
            MainWindow._MainWindow.arc.Tbacceptedtofupdn = "";
            MainWindow._MainWindow.arc.Tbacceptedtofup = "";
            MainWindow._MainWindow.arc.Tbacceptedtofdn = "";
            MainWindow._MainWindow.arc.Tbtxamplup = "";
            MainWindow._MainWindow.arc.Tbtxampldn = "";
            MainWindow._MainWindow.arc.Tbrxamplup = "";
            MainWindow._MainWindow.arc.Tbrxampldn = "";
            MainWindow._MainWindow.arc.Tbcorrlevelup = "";
            MainWindow._MainWindow.arc.Tbcorrleveldn = "";
            MainWindow._MainWindow.arc.TbCWphaseup = "";
            MainWindow._MainWindow.arc.TbCWphasedn = "";
            MainWindow._MainWindow.arc.Tbchirptofup = "";
            MainWindow._MainWindow.arc.Tbchirptofdn = "";
            MainWindow._MainWindow.arc.TbnoofCWperup = "";
            MainWindow._MainWindow.arc.TbnoofCWperdn = "";
            MainWindow._MainWindow.arc.FlowVelocity = "";
            MainWindow._MainWindow.arc.Tbflowveluncomp = "";
            MainWindow._MainWindow.arc.VOS = "";
            MainWindow._MainWindow.arc.Tbtofchirponlydiff = "";
            MainWindow._MainWindow.arc.TbCWphasediff = "";
            MainWindow._MainWindow.arc.TbnoofCWperdiff = "";
            MainWindow._MainWindow.arc.TbtofCWperioddiff = "";
            MainWindow._MainWindow.arc.Tbchirptofdiff = "";
        }

        /// <summary>
        /// With true, the exchange runs on a BackgroundWorker thread and this call returns at once.
        /// With false, it blocks the caller until all four requests finish.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker == true)
            {
                using (System.ComponentModel.BackgroundWorker bwAsync = new System.ComponentModel.BackgroundWorker())
                {
                    bwAsync.DoWork += (object ss, System.ComponentModel.DoWorkEventArgs ee) =>
                    {
                        Refresh();
                    };
                    bwAsync.RunWorkerAsync();
                }
            }
            else
                Refresh();
        }

        private void Refresh()
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation((int)CommsManager.ExchangeMode.ExchangingStart);

            MainWindow._MainWindow.arc.IsBlinking = false;
            // Stopping here keeps the timer from firing again while the serial exchange below is
            // in progress; the Start call at the end resumes it.
            _transitTimeRefreshTimer.Stop();

            float ValueFloat;
            byte[] ValueByte;

            // lock port, and store old timeout value
            int oldTimeOut = CommsManager.Instance.AnalyzeComStart();

            // Each expected reply length is five bytes plus four bytes for each value in the count
            // passed. Here 22 gives 5 + 22*4 = 93, and the later requests give 5 + 6*4 = 29, 5 +
            // 10*4 = 45 and 5 + 2*4 = 13.
            string Data = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", ModBusCmd_WriteRead.Read_03, 22, -1);
            CommsManager.Instance.WriteRead(Data, 93, out ValueByte);
            // A short reply skips the whole block, so these properties keep whatever they last
            // showed.
            if (ValueByte.Length >= 93)
            {
                // Values start at byte 3, after the three header bytes of a Modbus function-03
                // reply. Each float takes four bytes, so value n sits at 3 + 4*(n-1).
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 3);
                // The float is truncated toward zero, so 2.9 gives 2.
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)ValueFloat;

                // Offset 43 is value 11 (3 + 4*10). Values 2 to 10, bytes 7 to 42, are not read.
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 43);
                // Invariant culture keeps a dot as the decimal separator whatever the system
                // locale is.
                MainWindow._MainWindow.arc.Tbtofup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 47);
                MainWindow._MainWindow.arc.Tbtofdn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 51);
                MainWindow._MainWindow.arc.Tbtofdiff = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 55);
                MainWindow._MainWindow.arc.Tbacceptedtofupdn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 59);
                MainWindow._MainWindow.arc.Tbacceptedtofup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 63);
                MainWindow._MainWindow.arc.Tbacceptedtofdn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 67);
                MainWindow._MainWindow.arc.Tbtxamplup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 71);
                MainWindow._MainWindow.arc.Tbtxampldn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 75);
                MainWindow._MainWindow.arc.Tbrxamplup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 79);
                MainWindow._MainWindow.arc.Tbrxampldn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 83);
                MainWindow._MainWindow.arc.Tbcorrlevelup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The last read, at offset 87, uses bytes 87 to 90 of the 93 checked above.
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 87);
                MainWindow._MainWindow.arc.Tbcorrleveldn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            Data = CommsManager.Instance.GetModbuxCmdPfx("tbCWphaseup", ModBusCmd_WriteRead.Read_03, 6, -1);
            CommsManager.Instance.WriteRead(Data, 29, out ValueByte);
            if (ValueByte.Length >= 29)
            {
                // All six values of this reply are read, at offsets 3 to 23 in steps of four.
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 3);
                MainWindow._MainWindow.arc.TbCWphaseup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 7);
                MainWindow._MainWindow.arc.TbCWphasedn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 11);
                MainWindow._MainWindow.arc.Tbchirptofup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 15);
                MainWindow._MainWindow.arc.Tbchirptofdn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 19);
                MainWindow._MainWindow.arc.TbnoofCWperup = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 23);
                MainWindow._MainWindow.arc.TbnoofCWperdn = ValueFloat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
                        
            Data = CommsManager.Instance.GetModbuxCmdPfx("tbflowvelcomp", ModBusCmd_WriteRead.Read_03, 10, -1);
            CommsManager.Instance.WriteRead(Data, 45, out ValueByte);
            if (ValueByte.Length >= 45)
            {
                // Only values 1, 3 and 10 of the ten are used, at offsets 3, 11 and 39.
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 3);
                // These custom formats use the current culture. ##0.000 gives at least one integer
                // digit and three decimals, so 0.25 becomes 0.250 and 12.3456 becomes 12.346.
                MainWindow._MainWindow.arc.FlowVelocity = ValueFloat.ToString("##0.000");
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 11);
                MainWindow._MainWindow.arc.Tbflowveluncomp = ValueFloat.ToString("##0.000");
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 39);
                MainWindow._MainWindow.arc.VOS = ValueFloat.ToString("##0.00");
            }
            
            Data = CommsManager.Instance.GetModbuxCmdPfx("iCL_Prs1", ModBusCmd_WriteRead.Read_03, 2, -1);
            CommsManager.Instance.WriteRead(Data, 13, out ValueByte);
            if (ValueByte.Length >= 13)
            {
                // Both values of this two-value reply are read, at offsets 3 and 7.
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 3);
                MainWindow._MainWindow.arc.TbClPrs1 = ValueFloat.ToString("##0.000");
                ValueFloat = System.BitConverter.ToSingle(ValueByte, 7);
                MainWindow._MainWindow.arc.TbClTmp1 = ValueFloat.ToString("##0.000");
            }
            
            // Restores the timeout saved by AnalyzeComStart. It has to come after all four
            // requests, since they rely on the port being held.
            CommsManager.Instance.AnalyzeComEnd(oldTimeOut);

            MainWindow._MainWindow.arc.IsBlinking = false;
            // Reports the end of the exchange, pairing with the ExchangingStart report at the top
            // of Refresh.
            CommsManager.Instance.TextInformation((int)CommsManager.ExchangeMode.ExchangingFinish);
            // Restarting resets the countdown, so the next tick comes one interval after this
            // exchange ends.
            _transitTimeRefreshTimer.Start();
        }

        /// <summary>
        /// Disables the timer before dropping the reference so that it stops raising Elapsed.
        /// Refresh uses this field, so this call belongs after polling has stopped.
        /// </summary>
        public void Dispose()
        {
            _transitTimeRefreshTimer.Enabled = false;
            _transitTimeRefreshTimer = null;
        }
    }
}
