/*
 * Code-behind for a panel that reads and writes input settings on a connected device through
 * CommsManager, and mirrors them in MainWindow._MainWindow.arc, which holds the values the
 * controls show. Most handlers pass a control name, the current arc value and sometimes a setter
 * to MainWindow helpers when the user presses Enter, closes a drop-down or clicks. The HART combo
 * boxes run their own exchange on a BackgroundWorker: read the current value, pack four selections
 * into one number, write it, wait one second and read it back to compare. Refresh reads three
 * blocks of values from the device into arc, either on the calling thread or on a worker thread.
 * ClearView resets every arc property that Refresh sets, plus the four HART indices and the two CL
 * enables.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{

    public partial class InputConfig : UserControl
    {
        public InputConfig()
        {
            InitializeComponent();
        }

        #region _userEvents
        /// <summary>
        /// Hands UserDropDownClosed the bound pressure index, the control name and a setter that
        /// casts the result back to int, so the helper can store whatever value it settles on.
        /// </summary>
        private void cbPressureInputType_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.cbPressIndex, "cbPressureInputType", x => MainWindow._MainWindow.arc.cbPressIndex = (int)x);
        }

        /// <summary>
        /// Enter makes the same call as closing the list, so keyboard users can confirm a selection
        /// without opening the drop-down.
        /// </summary>
        private void cbPressureInputType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.cbPressIndex, "cbPressureInputType", x => MainWindow._MainWindow.arc.cbPressIndex = (int)x);
        }

        private void cbTemperatureInputType_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.cbTempIndex, "cbTemperatureInputType", x => MainWindow._MainWindow.arc.cbTempIndex = (int)x);
        }

        private void cbTemperatureInputType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.cbTempIndex, "cbTemperatureInputType", x => MainWindow._MainWindow.arc.cbTempIndex = (int)x);
        }

        /// <summary>
        /// Shared by all four HART combo boxes; the sender's Name decides which arc field receives
        /// the new index, and the other three fields keep their stored values.
        /// </summary>
        private void cbHARTInput_DropDownClosed(object sender, EventArgs e)
        {
            float f;
            // In demo mode nothing is sent, and the combo box keeps whatever the user picked.
            if (MainWindow._MainWindow.arc.IsDemoMode == true) { return; }
            float press = 0; float temp = 0; float var1 = 0; float var2 = 0; float x = 0;
            string senderName = ""; int senderValue = 0;
            // Name and SelectedIndex are copied on the UI thread into locals that the worker
            // lambda reads later.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                senderName = ((RadComboBox)sender).Name;
                senderValue = ((RadComboBox)sender).SelectedIndex;
            }));
            // This first request for "cbHARTconfig" is built before the worker starts; the same
            // cmd variable is reassigned at the write step.
            string cmd = CommsManager.Instance.GetModbuxCmdPfx("cbHARTconfig", 0x03, 0x01, -1);
            using (BackgroundWorker worker = new BackgroundWorker())
            {
                worker.DoWork += (ss, ee) =>
                {

                    // Clears the combo box selection while the exchange runs.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        ((RadComboBox)sender).SelectedIndex = -1;
                    }));

                    byte[] res;
                    CommsManager.Instance.WriteRead(cmd, 0x09, out res);
                    // A response shorter than nine bytes shows an error and ends the worker before
                    // anything is written, so arc stays unchanged.
                    if (res.Length < 0x09) { MessageBox.Show(Properties.Resources.InputConfigMessage1); return; }
                    // The first float in the response starts at byte offset 3.
                    f = BitConverter.ToSingle(res, 0x03);

                    // Shows the device's current value before the new selection is combined and
                    // written.
                    Lorvanex.UI.RefreshFunc.HARTInput(f);

                    switch (senderName)
                    {
                        case "cbHARTPressureInput": MainWindow._MainWindow.arc.HARTpressureInput = senderValue; break;
                        case "cbHARTTemperatureInput": MainWindow._MainWindow.arc.HARTtemperatureInput = senderValue; break;
                        case "cbHARTvar1": MainWindow._MainWindow.arc.HARTvar1 = senderValue; break;
                        case "cbHARTvar2": MainWindow._MainWindow.arc.HARTvar2 = senderValue; break;
                    }
                    // Each of the four indices selects one addend, and the addends are summed at
                    // x; for example, indices 1, 1, 1, 1 give 1024 + 16384 + 4 + 1 = 17413. An
                    // index outside 0–3, such as -1 after ClearView, leaves that addend at 0.
                    switch (MainWindow._MainWindow.arc.HARTpressureInput)
                    {
                        case 0x00: press = 2048; break;
                        case 0x01: press = 1024; break;
                        case 0x02: press = 3072; break;
                        case 0x03: press = 2080; break;
                    }
                    switch (MainWindow._MainWindow.arc.HARTtemperatureInput)
                    {
                        case 0x00: temp = 32768; break;
                        case 0x01: temp = 16384; break;
                        case 0x02: temp = 49152; break;
                        case 0x03: temp = 32896; break;
                    }
                    switch (MainWindow._MainWindow.arc.HARTvar1)
                    {
                        case 0x00: var1 = 0; break;
                        case 0x01: var1 = 4; break;
                        case 0x02: var1 = 8; break;
                        case 0x03: var1 = 12; break;
                    }
                    switch (MainWindow._MainWindow.arc.HARTvar2)
                    {
                        case 0x00: var2 = 0; break;
                        case 0x01: var2 = 1; break;
                        case 0x02: var2 = 2; break;
                        case 0x03: var2 = 3; break;
                    }

                    x = press + temp + var1 + var2;

                    // The same register name is used again, now with 0x10 and the packed value x
                    // as the payload.
                    cmd = CommsManager.Instance.GetModbuxCmdPfx("cbHARTconfig", 0x10, 0x01, x);

                    byte[] res1;
                    CommsManager.Instance.WriteRead(cmd, 0x08, out res1);
                    // Waits one second between the write and the read-back.
                    Thread.Sleep(1000);
                    // Verify is given the sum truncated to an int, and its result is compared with
                    // the same truncated sum below.
                    float y = CommsManager.Instance.Verify("cbHARTconfig", 0x03, 0x01, (float)(int)(press + temp + var1 + var2));
                    // On a mismatch the selection is cleared again and an error is shown. The arc
                    // index set above keeps the new value, and the display is not refreshed.
                    if ((int)y != (int)(press + temp + var1 + var2))
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            ((RadComboBox)sender).SelectedIndex = -1;
                        }));
                        MessageBox.Show(Properties.Resources.InputConfigMessage2);
                        return;
                    }
                    // On a match the display is refreshed with the value read back from the
                    // device, not with the value that was sent.
                    Lorvanex.UI.RefreshFunc.HARTInput(y);
                
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Passes the KeyEventArgs on as plain EventArgs, so Enter runs the whole HART
        /// read–write–verify sequence.
        /// </summary>
        private void cbHARTInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                cbHARTInput_DropDownClosed(sender, e);
        }


        /// <summary>
        /// The HART and Modbus pressure check boxes pass the same name, "iDCS_PressInputEnable";
        /// they differ only in which arc property is read and set. The two temperature check boxes
        /// below share "iDCS_TempInputEnable" the same way.
        /// </summary>
        private void cbxHARTPressureEnable_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxHARTPresssureInputenabled, "iDCS_PressInputEnable", x => MainWindow._MainWindow.arc.cbxHARTPresssureInputenabled = x);
        }

        private void cbxHARTTemperatureEnable_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxHARTTemperatureInputenabled, "iDCS_TempInputEnable", x => MainWindow._MainWindow.arc.cbxHARTTemperatureInputenabled = x);
        }

        private void cbxModbusPressureEnable_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxDCSPresssureInputenabled, "iDCS_PressInputEnable", x => MainWindow._MainWindow.arc.cbxDCSPresssureInputenabled = x);
        }

        private void cbxModbusTemperatureEnable_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxDCSTemperatureInputenabled, "iDCS_TempInputEnable", x => MainWindow._MainWindow.arc.cbxDCSTemperatureInputenabled = x);
        }

        /// <summary>
        /// Sends the current arc value straight to CommsManager with no setter, so any change to
        /// arc is left to the binding or to CommsManager.
        /// </summary>
        private void cbxCLPressureEnable_Click(object sender, RoutedEventArgs e)
        {
            CommsManager.Instance.WritePressureAndTemperatureCLOnOff("CLPressureEnable", MainWindow._MainWindow.arc.cbxCLPressureEnable);
        }

        private void cbxCLTemperatureEnable_Click(object sender, RoutedEventArgs e)
        {
            CommsManager.Instance.WritePressureAndTemperatureCLOnOff("CLTemperatureEnable", MainWindow._MainWindow.arc.cbxCLTemperatureEnable);
        }

        /// <summary>
        /// Each text box handler below acts only on Enter and passes the sender itself, so
        /// UserKeyDown can read the typed text from the control.
        /// </summary>
        private void tbPressureInputScale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbPressureInputScale");
        }

        private void tbPressureInputOffset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbPressureInputOffset");
        }

        private void tbPressureInputMinimumRange_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbPressureInputMinimumRange");
        }

        private void tbPressureInputMaximumRange_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbPressureInputMaximumRange");
        }

        private void tbTemperatureInputScale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbTemperatureInputScale");
        }

        private void tbTemperatureInputOffset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbTemperatureInputOffset");
        }

        private void tbTemperatureInputMinimumRange_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbTemperatureInputMinimumRange");
        }

        private void tbTemperatureInputMaximumRange_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbTemperatureInputMaximumRange");
        }

        private void tbPressureFallbackValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbPressureFallbackValue");
        }

        private void tbTemperatureFallbackValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbTemperatureFallbackValue");
        }
        #endregion

        #region _methods
        /// <summary>
        /// Index properties go to -1 (no selection), text values go to an empty string and the
        /// nullable check box values go to null. The two HART enable flags are not touched.
        /// </summary>
        public void ClearView() 
        {
            MainWindow._MainWindow.arc.cbPressIndex = -1;
            MainWindow._MainWindow.arc.cbTempIndex = -1;
            MainWindow._MainWindow.arc.PressureInputOffset = "";
            MainWindow._MainWindow.arc.PressureInputScale = "";
            MainWindow._MainWindow.arc.TemperatureInputOffset = "";
            MainWindow._MainWindow.arc.TemperatureInputScale = "";
            MainWindow._MainWindow.arc.PressureInputMinimumRange = "";
            MainWindow._MainWindow.arc.PressureInputMaximumRange = "";
            MainWindow._MainWindow.arc.TemperatureInputMinimumRange = "";
            MainWindow._MainWindow.arc.TemperatureInputMaximumRange = "";
            MainWindow._MainWindow.arc.HARTpressureInput = -1;
            MainWindow._MainWindow.arc.HARTtemperatureInput = -1;
            MainWindow._MainWindow.arc.HARTvar1 = -1;
            MainWindow._MainWindow.arc.HARTvar2 = -1;
            MainWindow._MainWindow.arc.PressureFallbackValue = "";
            MainWindow._MainWindow.arc.TemperatureFallbackValue = "";

            MainWindow._MainWindow.arc.cbxCLPressureEnable = null;
            MainWindow._MainWindow.arc.cbxCLTemperatureEnable = null;
            MainWindow._MainWindow.arc.cbxDCSPresssureInputenabled = null;
            MainWindow._MainWindow.arc.cbxDCSTemperatureInputenabled = null; 
        }

        /// <summary>
        /// With true, the device reads run on a BackgroundWorker thread and the caller returns at
        /// once. With false, they run on the caller's thread and block it until all three exchanges
        /// finish.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (ss, ee) => Refresh();
                    worker.RunWorkerAsync();
                }
            }
            else
                Refresh();
        }

        /// <summary>
        /// Runs three exchanges in sequence, and each block is parsed only if its response is long
        /// enough. There is no early return, so the closing calls after the last block run even
        /// when a response is short.
        /// </summary>
        private void Refresh()
        {
            float x;
            // The value from AnalyzeComStart is handed back to AnalyzeComEnd at the end, so these
            // two calls must stay paired.
            int ComStart = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);

            // A single request starting at "tbPressureInputOffset" returns 0x6d bytes. Each value
            // below is a four-byte float at a fixed byte offset, from 0x03 up to 0x67.
            string cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPressureInputOffset", 0x03, 0x1a, -1);
            byte[] res;
            CommsManager.Instance.WriteRead(cmd, 0x6d, out res);
            if (res.Length >= 0x69)
            {
                x = BitConverter.ToSingle(res, 0x03);
                MainWindow._MainWindow.arc.PressureInputOffset = x.ToString(CultureInfo.InvariantCulture);
                x = BitConverter.ToSingle(res, 0x07);
                MainWindow._MainWindow.arc.PressureInputScale = x.ToString(CultureInfo.InvariantCulture);


                x = BitConverter.ToSingle(res, 0x0b);
                MainWindow._MainWindow.arc.TemperatureInputOffset = x.ToString(CultureInfo.InvariantCulture);
                x = BitConverter.ToSingle(res, 0x0f);
                MainWindow._MainWindow.arc.TemperatureInputScale = x.ToString(CultureInfo.InvariantCulture);

                // The floats at 0x33 and 0x37 are not stored directly but go to the RefreshFunc
                // helpers, which update the CL and HART displays.
                x = BitConverter.ToSingle(res, 0x33);
                Lorvanex.UI.RefreshFunc.CLInput(x);

                x = BitConverter.ToSingle(res, 0x37);
                Lorvanex.UI.RefreshFunc.HARTInput(x);

                x = BitConverter.ToSingle(res, 0x47);
                // The stored float is truncated to an int index, so 2.0 becomes 2 and 1.9 would
                // become 1.
                MainWindow._MainWindow.arc.cbPressIndex = (int)x;

                x = BitConverter.ToSingle(res, 0x4b);
                MainWindow._MainWindow.arc.cbTempIndex = (int)x;

                x = BitConverter.ToSingle(res, 0x5b);
                MainWindow._MainWindow.arc.PressureInputMinimumRange = x.ToString(CultureInfo.InvariantCulture);

                x = BitConverter.ToSingle(res, 0x5f);
                MainWindow._MainWindow.arc.PressureInputMaximumRange = x.ToString(CultureInfo.InvariantCulture);

                x = BitConverter.ToSingle(res, 0x63);
                MainWindow._MainWindow.arc.TemperatureInputMinimumRange = x.ToString(CultureInfo.InvariantCulture);

                x = BitConverter.ToSingle(res, 0x67);
                MainWindow._MainWindow.arc.TemperatureInputMaximumRange = x.ToString(CultureInfo.InvariantCulture);
            }

            // Reads the fallback values. Temperature comes first, at offset 0x03, and pressure at
            // 0x0b, with four unused bytes between them.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbTemperatureFallbackValue", 0x03, 0x03, -1);
            CommsManager.Instance.WriteRead(cmd, 0x11, out res);
            if (res.Length >= 0x11)
            {
                x = BitConverter.ToSingle(res, 0x03);
                MainWindow._MainWindow.arc.TemperatureFallbackValue = x.ToString(CultureInfo.InvariantCulture);

                x = BitConverter.ToSingle(res, 0x0b);
                MainWindow._MainWindow.arc.PressureFallbackValue = x.ToString(CultureInfo.InvariantCulture);
            }

            // The two enable values come back as floats. Convert.ToBoolean maps 0 to false and any
            // other value to true, and the temperature flag comes before the pressure flag.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("iDCS_TempInputEnable", 0x03, 0x02, -1);
            CommsManager.Instance.WriteRead(cmd, 0x0d, out res);
            if (res.Length >= 0x0d)
            {
                x = BitConverter.ToSingle(res, 0x03);
                MainWindow._MainWindow.arc.cbxDCSTemperatureInputenabled = Convert.ToBoolean(x);

                x = BitConverter.ToSingle(res, 0x07);
                MainWindow._MainWindow.arc.cbxDCSPresssureInputenabled = Convert.ToBoolean(x);
            }
            // Turns off the blinking indicator and the status text only after all three reads, so
            // they stay on for the whole refresh.
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.AnalyzeComEnd(ComStart);
            CommsManager.Instance.TextInformation(0);
        }
        #endregion
    }
}
