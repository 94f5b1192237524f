/*
 * Lets the user view and change a device's pulse, frequency and HART output settings from a WPF
 * user control, and keeps the shown values in the shared MainWindow._MainWindow.arc object. Combo
 * box and text box handlers fire when a drop-down closes or on the Return key. They pass a field
 * name, the current value and a store-back delegate to MainWindow's UserDropDownClosed or
 * UserKeyDown. Pulse mode and polarity changes go through WritePulseSettings instead: on a
 * background thread it reads one packed register, changes only the chosen bits, writes the
 * register, reads it back and copies the decoded result into arc. Refresh fills every field from
 * three block reads through CommsManager, ClearView blanks them, and OutputVariables builds the
 * name-and-number list behind the first HART variable choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Lorvanex.UI.Properties;
using Lorvanex.Utils;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for OtherOutputs.xaml
    /// </summary>
    // *****************************************************************************
    // Class holding variable for outputs
    // *****************************************************************************
    public partial class OtherOutputs : UserControl
    {
        // Constructor
        public OtherOutputs()
        {
            // Builds the controls declared in XAML, such as cbpulse1variable and cbpulse2variable,
            // which the handlers below read directly.
            InitializeComponent();
        }

        // *****************************************************************************
        // Event Handlers
        // *****************************************************************************
        // Pulse 1 mode
        private void cbpulse1mode_DropDownClosed(object sender, EventArgs e)
        {
            // The mode is read from arc at the moment the drop-down closes, so WritePulseSettings
            // sends whatever arc holds then; a value of -1 makes it do nothing.
            WritePulseSettings(sender as RadComboBox, "pulse1", MainWindow._MainWindow.arc.Pulse1_mode);
        }

        // Pulse 1 mode
        private void cbpulse1mode_KeyDown(object sender, KeyEventArgs e)
        {
            // Return gives keyboard users the same commit path as closing the drop-down; every
            // other key is ignored.
            if (e.Key == Key.Return)
                WritePulseSettings(sender as RadComboBox, "pulse1", MainWindow._MainWindow.arc.Pulse1_mode);
        }

        // Pulse 2 mode
        private void cbpulse2mode_DropDownClosed(object sender, EventArgs e)
        {
            WritePulseSettings(sender as RadComboBox, "pulse2", MainWindow._MainWindow.arc.Pulse2_mode);
        }

        // Pulse 2 mode
        private void cbpulse2mode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                WritePulseSettings(sender as RadComboBox, "pulse2", MainWindow._MainWindow.arc.Pulse2_mode);
        }

        // Pulse 1 variable
        private void cbpulse1variable_DropDownClosed(object sender, EventArgs e)
        {
            // The index is captured now so the delegate stores the index the user picked, even if
            // the combo's selection changes before the delegate runs.
            int chosenIndex = cbpulse1variable.SelectedIndex;
            if (cbpulse1variable.SelectedIndex >= 0)
            {

                // The value handed over as current is looked up with arc.cbPulse1Variable, the
                // previously stored choice, and not with the new selection.
                MainWindow._MainWindow.UserDropDownClosed(PulseVariables1[MainWindow._MainWindow.arc.cbPulse1Variable], "cbpulse1variable", delegate (float x) {
                    int param = (int)x;
                    // A negative result clears the stored choice to -1 and leaves PulseVariables1
                    // unchanged; otherwise the captured index becomes the choice and the truncated
                    // value is written into that slot of the array.
                    if (param < 0)
                    {
                        MainWindow._MainWindow.arc.cbPulse1Variable = -1;
                        return;
                    }
                    else
                    {
                        MainWindow._MainWindow.arc.cbPulse1Variable = chosenIndex;
                        PulseVariables1[MainWindow._MainWindow.arc.cbPulse1Variable] = param;
                    }
                });
            }
        }

        // Pulse 1 variable
        private void cbpulse1variable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (cbpulse1variable.SelectedIndex >= 0)
                    MainWindow._MainWindow.UserDropDownClosed(PulseVariables1[cbpulse1variable.SelectedIndex], "cbpulse1variable", delegate (float x)
                    {
                        // Dispatcher.Invoke reads SelectedIndex on the control's own thread, so
                        // the lookup works whichever thread runs the delegate. Unlike the
                        // DropDownClosed handler, this path never updates arc.cbPulse1Variable and
                        // stores x even when it is negative.
                        PulseVariables1[Dispatcher.Invoke(() => cbpulse1variable.SelectedIndex)] = (int)x;
                    });
            }
        }

        // Pulse 2 variable
        private void cbpulse2variable_DropDownClosed(object sender, EventArgs e)
        {
            // Same flow as the pulse 1 handler, but it uses PulseVariables2 and
            // arc.cbPulse2Variable.
            int chosenIndex = cbpulse2variable.SelectedIndex;
            if (cbpulse2variable.SelectedIndex >= 0)
                MainWindow._MainWindow.UserDropDownClosed(PulseVariables2[MainWindow._MainWindow.arc.cbPulse2Variable], "cbpulse2variable", delegate (float x) {
                    int param = (int)x;
                    if (param < 0)
                    {
                        MainWindow._MainWindow.arc.cbPulse2Variable = -1;
                        return;
                    }
                    else
                    {
                        MainWindow._MainWindow.arc.cbPulse2Variable = chosenIndex;
                        PulseVariables2[MainWindow._MainWindow.arc.cbPulse2Variable] = param;
                    }
                });
        }

        // Pulse 2 variable
        private void cbpulse2variable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (cbpulse2variable.SelectedIndex >= 0)
                    MainWindow._MainWindow.UserDropDownClosed(PulseVariables2[cbpulse2variable.SelectedIndex], "cbpulse2variable", delegate (float x)
                    {
                        // Same as the pulse 1 Return handler: the index is read through the
                        // dispatcher, and arc.cbPulse2Variable is left unchanged.
                        PulseVariables2[Dispatcher.Invoke(() => cbpulse2variable.SelectedIndex)] = (int)x;
                    });
            }
        }

        // Pulse 1 polarity
        private void cbpulse1polarity_DropDownClosed(object sender, EventArgs e)
        {
            // Polarity uses the same read-modify-write path as the pulse modes; here the value is
            // a bit, 0 or 1.
            WritePulseSettings(sender as RadComboBox, "polarity1", MainWindow._MainWindow.arc.cbPolarity1);
        }

        // Pulse 1 polarity
        private void cbpulse1polarity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                WritePulseSettings(sender as RadComboBox, "polarity1", MainWindow._MainWindow.arc.cbPolarity1);
        }

        // Pulse 2 polarity
        private void cbpulse2polarity_DropDownClosed(object sender, EventArgs e)
        {
            WritePulseSettings(sender as RadComboBox, "polarity2", MainWindow._MainWindow.arc.cbPolarity2);
        }

        // Pulse 2 polarity
        private void cbpulse2polarity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                WritePulseSettings(sender as RadComboBox, "polarity2", MainWindow._MainWindow.arc.cbPolarity2);
        }

        // HART variable
        private void cbHARTvariable1_DropDownClosed(object sender, EventArgs e)
        {
            // The delegate stores the float it is given straight into HART1_selected without
            // truncating it, whereas Refresh stores a truncated value.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART1_selected, "cbHARTvariable1", delegate (float x) { MainWindow._MainWindow.arc.HART1_selected = x; });
        }

        // HART variable
        private void cbHARTvariable2_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART2_selected, "cbHARTvariable2", delegate (float x) { MainWindow._MainWindow.arc.HART2_selected = x; });
        }

        // HART variable
        private void cbHARTvariable3_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART3_selected, "cbHARTvariable3", delegate (float x) { MainWindow._MainWindow.arc.HART3_selected = x; });
        }

        // HART variable
        private void cbHARTvariable4_DropDownClosed(object sender, EventArgs e)
        {
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART4_selected, "cbHARTvariable4", delegate (float x) { MainWindow._MainWindow.arc.HART4_selected = x; });
        }

        // HART variable
        private void cbHARTvariable1_KeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard counterpart of the drop-down handler above, sending the same value, name
            // and delegate.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART1_selected, "cbHARTvariable1", delegate (float x) { MainWindow._MainWindow.arc.HART1_selected = x; });
        }

        // HART variable
        private void cbHARTvariable2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART2_selected, "cbHARTvariable2", delegate (float x) { MainWindow._MainWindow.arc.HART2_selected = x; });
        }

        // HART variable
        private void cbHARTvariable3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART3_selected, "cbHARTvariable3", delegate (float x) { MainWindow._MainWindow.arc.HART3_selected = x; });
        }

        // HART variable
        private void cbHARTvariable4_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.HART4_selected, "cbHARTvariable4", delegate (float x) { MainWindow._MainWindow.arc.HART4_selected = x; });
        }

        // Write Pulse Settings
        private void WritePulseSettings(RadComboBox sender, string pulseSetting, int value)
        {
            // -1 is the "nothing selected" value that ClearView sets, so a blank combo never
            // reaches the device.
            if (value == -1)
                return;

            // In demo mode nothing is sent and arc is left as it is.
            if (!MainWindow._MainWindow.arc.IsDemoMode)
            {
                // The selection is cleared on the UI thread before the exchange starts. Only the
                // decoded readback at the end of the worker puts new values into arc.
                sender.SelectedIndex = -1;
                // A function 3 read of one value; a full reply is 3 header bytes, a 4-byte float
                // and two trailing bytes, which is the 9 bytes requested below.
                string s = CommsManager.Instance.GetModbuxCmdPfx("PulseSettings", 3, 1);
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate
                    {
                        // This runs on the worker thread. The UI-thread call that resets the
                        // selection in the failure branch below goes through
                        // Dispatcher.BeginInvoke for that reason.
                        byte[] r; CommsManager.Instance.WriteRead(s, 9, out r);
                        if (r.Length < 9)
                        {
                            Dispatcher.BeginInvoke((Action)(() => sender.SelectedIndex = -1));
                            MessageBox.Show(Properties.Resources.OtherOutputsMessage2); // unable to communicate with the device
                            return;
                        }
                        //current settings
                        var f1 = BitConverter.ToSingle(r, 3);
                        // The register holds a bit field sent as a float, and casting to short
                        // turns it back into bits. Pulse 1 mode uses bits 0x40 and 0x800, pulse 2
                        // mode uses 0x80 and 0x1000, polarity 1 uses bit 0 and polarity 2 uses bit
                        // 1.
                        short val = (short)f1;

                        //masks
                        int varp1 = val & 0x840;
                        // Masking keeps the device's current bits for each field, so only the one
                        // field named by pulseSetting changes in the value written back.
                        int varp2 = val & 0x1080;
                        int varpol1 = val & 0x01;
                        // Polarity 2 stays in bit 1 here, where the polarity2 case below also
                        // puts it.
                        int varpol2 = val & 0x02;

                        ////choose register, and write new value
                        switch (pulseSetting)
                        {
                            case "pulse1":
                                // Mode index 0, 1 or 2 maps to no bit, the low bit (0x40) or the
                                // high bit (0x800). Any other index falls to default and keeps the
                                // device's current pulse 1 bits.
                                switch (value)
                                {
                                    case 0: // step 1
                                        varp1 = 0;
                                        break;
                                    case 1: // step 2
                                        varp1 = 0x40;
                                        break;
                                    case 2: // step 3
                                        varp1 = 0x800;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case "pulse2":
                                switch (value)
                                {
                                    case 0: // step 1
                                        varp2 = 0;
                                        break;
                                    case 1: // step 2
                                        varp2 = 0x80;
                                        break;
                                    case 2: // step 3
                                        varp2 = 0x1000;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case "polarity1":
                                // The index is used as the bit itself, so 0 clears bit 0 and 1
                                // sets it.
                                varpol1 = value;
                                break;
                            case "polarity2":
                                // Shifting moves the index into bit 1, so index 1 becomes 0x02.
                                varpol2 = (value << 1);
                                break;
                            // An unknown setting name shows a message with that name and returns
                            // before anything is written.
                            default:
                                MessageBox.Show(Properties.Resources.OtherOutputsMessage1 + " - " + pulseSetting);
                                return;
                        }

                        // The four parts use separate bits, so adding them gives the same result
                        // as OR-ing them. For example, if the device holds 0x081 (pulse 2 mode 1,
                        // polarity 1 set) and pulse 1 is set to index 2, the sum is 0x800 + 0x80 +
                        // 0x1 + 0 = 0x881, which is 2177.
                        int new_val = varp1 + varp2 + varpol1 + varpol2;
                        f1 = new_val;
                        // The new bits go out as a float in a function 16 write, and an 8-byte
                        // reply is requested.
                        s = CommsManager.Instance.GetModbuxCmdPfx("PulseSettings", 16, 1, f1);
                        CommsManager.Instance.WriteRead(s, 8, out r);
                        // The one-second pause comes before the readback, and it holds this worker
                        // thread, not the UI.
                        Thread.Sleep(1000);
                        // Verify's result is compared to the value just written. If they differ, a
                        // message is shown, the selection is cleared and arc is left unchanged.
                        int v = (int)CommsManager.Instance.Verify("PulseSettings", 3, 1, new_val);
                        if (v != new_val)
                        {
                            MessageBox.Show(Properties.Resources.OtherOutputsMessage3);
                            Dispatcher.BeginInvoke((Action)(() => sender.SelectedIndex = -1));
                            return;
                        }

                        //update pulse 1 mode
                        val = (short)v;
                        // The read-back value is decoded into arc for all four fields. In the
                        // 0x881 example this gives pulse 1 mode 2, pulse 2 mode 1, polarity 1 set
                        // to 1 and polarity 2 set to 0.
                        varp1 = val & 0x840;
                        switch (varp1)
                        {
                            case 0:
                                MainWindow._MainWindow.arc.Pulse1_mode = 0;
                                break;
                            case 0x40:
                                MainWindow._MainWindow.arc.Pulse1_mode = 1;
                                break;
                            case 0x800:
                                MainWindow._MainWindow.arc.Pulse1_mode = 2;
                                break;
                            // A pattern with both mode bits set matches no case, so Pulse1_mode
                            // keeps its old value; the pulse 2 switch below does the same.
                            default:
                                break;
                        }

                        //update pulse 2 mode
                        varp2 = val & 0x1080;
                        switch (varp2)
                        {
                            case 0:
                                MainWindow._MainWindow.arc.Pulse2_mode = 0;
                                break;
                            case 0x80:
                                MainWindow._MainWindow.arc.Pulse2_mode = 1;
                                break;
                            case 0x1000:
                                MainWindow._MainWindow.arc.Pulse2_mode = 2;
                                break;
                            default:
                                break;
                        }

                        //update pulse 1 and pulse 2 polarity
                        varpol1 = val & 0x01;
                        MainWindow._MainWindow.arc.cbPolarity1 = varpol1;
                        // Shifting bit 1 down turns it back into the 0 or 1 index that the
                        // polarity 2 combo uses.
                        varpol2 = (val & 0x02) >> 1;
                        MainWindow._MainWindow.arc.cbPolarity2 = varpol2;
                    };
                    // The worker runs asynchronously, so WritePulseSettings returns to the UI
                    // thread at once, before the device is contacted.
                    bw.RunWorkerAsync();
                }
            }
        }

        // *****************************************************************************
        // KeyDown event handlers
        // *****************************************************************************
        private void tbfrequency1scale_KeyDown(object sender, KeyEventArgs e)
        {
            // Each text box handler below forwards only on Return. The field name passed to
            // UserKeyDown matches the arc property of the same name that Refresh and ClearView
            // fill.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbfrequency1scale");
        }

        private void tbfrequency1offset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbfrequency1offset");
        }

        private void tbpulse1rangescale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse1rangescale");
        }

        private void tbpulse1rangeoffset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse1rangeoffset");
        }

        private void tbpulse1testvalue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse1testvalue");
        }

        private void tbfrequency2scale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbfrequency2scale");
        }

        private void tbfrequency2offset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbfrequency2offset");
        }

        private void tbpulse2rangescale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse2rangescale");
        }

        private void tbpulse2rangeoffset_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse2rangeoffset");
        }

        private void tbpulse2testvalue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulse2testvalue");
        }

        private void tbHARTpollingaddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbHARTpollingaddress");
        }

        private void tbpulsewidthactive_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulsewidthactive");
        }

        private void tbpulsewidthpassive_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, "tbpulsewidthpassive");
        }

        // *****************************************************************************
        // Click event handling routines
        // *****************************************************************************
        private void cbxHARToutputenable_Click(object sender, RoutedEventArgs e)
        {
            // Sends arc's enable flag as it stands when the click event fires. ClearView can leave
            // that flag null.
            CommsManager.Instance.WriteOutputEnable("H1", MainWindow._MainWindow.arc.cbxHARTenabled);
        }

        private void cbxPulse1Enabled_Click(object sender, RoutedEventArgs e)
        {
            // Same as the HART enable handler, with "p1" naming the output and the pulse 1 flag as
            // the value.
            CommsManager.Instance.WriteOutputEnable("p1", MainWindow._MainWindow.arc.cbxPulse1Enabled);
        }

        private void cbxPulse2Enabled_Click(object sender, RoutedEventArgs e)
        {
            CommsManager.Instance.WriteOutputEnable("p2", MainWindow._MainWindow.arc.cbxPulse2Enabled);
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        public void ClearView()
        {
            // -1 marks every combo and HART choice as unselected, and WritePulseSettings then
            // ignores the pulse and polarity values until they are set again.
            MainWindow._MainWindow.arc.Pulse1_mode = -1;
            MainWindow._MainWindow.arc.Pulse2_mode = -1;
            MainWindow._MainWindow.arc.cbPolarity1 = -1;
            MainWindow._MainWindow.arc.cbPolarity2 = -1;
            MainWindow._MainWindow.arc.cbPulse1Variable = -1;
            MainWindow._MainWindow.arc.cbPulse2Variable = -1;

            // Text fields are blanked to empty strings rather than null.
            MainWindow._MainWindow.arc.tbfrequency1scale = "";
            MainWindow._MainWindow.arc.tbfrequency1offset = "";
            MainWindow._MainWindow.arc.tbpulse1rangescale = "";
            MainWindow._MainWindow.arc.tbpulse1rangeoffset = "";
            MainWindow._MainWindow.arc.tbpulse1testvalue = "";
            MainWindow._MainWindow.arc.tbfrequency2scale = "";
            MainWindow._MainWindow.arc.tbfrequency2offset = "";
            MainWindow._MainWindow.arc.tbpulse2rangescale = "";
            MainWindow._MainWindow.arc.tbpulse2rangeoffset = "";
            MainWindow._MainWindow.arc.tbpulse2testvalue = "";
            MainWindow._MainWindow.arc.tbpulsewidthactive = "";
            MainWindow._MainWindow.arc.tbpulsewidthpassive = "";
            MainWindow._MainWindow.arc.tbHARTpollingaddress = "";

            // Check box flags are set to null, which is neither checked nor unchecked.
            MainWindow._MainWindow.arc.cbxPulse1Enabled = null;
            MainWindow._MainWindow.arc.cbxPulse2Enabled = null;
            MainWindow._MainWindow.arc.cbxHARTenabled = null;
            // The Modbus flag and the six CL flags are cleared here too, though no handler in this
            // control writes them.
            MainWindow._MainWindow.arc.cbxModbus = null;
            MainWindow._MainWindow.arc.cbxCL1Enabled = null;
            MainWindow._MainWindow.arc.cbxCL2Enabled = null;
            MainWindow._MainWindow.arc.cbxCL3Enabled = null;
            MainWindow._MainWindow.arc.cbxCL4Enabled = null;
            MainWindow._MainWindow.arc.cbxCL5Enabled = null;
            MainWindow._MainWindow.arc.cbxCL6Enabled = null;

            // HART choices are reset to -1, matching the "nothing selected" value used for the
            // combos above.
            MainWindow._MainWindow.arc.HART1_selected = -1;
            MainWindow._MainWindow.arc.HART2_selected = -1;
            MainWindow._MainWindow.arc.HART3_selected = -1;
            MainWindow._MainWindow.arc.HART4_selected = -1;
        }

        public void Refresh(bool withBackgroundWorker)
        {
            // true runs the device reads on a BackgroundWorker thread and returns at once; false
            // runs them on the caller's thread until every read finishes.
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += delegate { Refresh(); };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        //Fill all fields in 'Outputs' screen from the device. 
        private void Refresh()
        {
            // The value returned here is kept and passed back to AnalyzeComEnd after the three
            // reads. IsBlinking and the status text are set here and reset after those reads.
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            float val32;
            string cmd;
            byte[] response;
            // These refresh frequency, output enable and pulse width settings
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbfrequency1offset", 3, 14);
            // The command reads 14 values from the "tbfrequency1offset" address. 61 bytes is 3
            // header bytes, 14 four-byte floats and two trailing bytes, so value k starts at
            // offset 3 + 4k.
            CommsManager.Instance.WriteRead(cmd, 61, out response);
            // A short reply skips the whole block without a message, and those fields keep their
            // previous contents.
            if (response.Length >= 61)
            {
                //index 0= id, 1= function (always 3), 2 = n of bytes
                val32 = BitConverter.ToSingle(response, 3);
                // Invariant culture always formats the decimal separator as a dot, whatever the
                // PC's regional settings.
                MainWindow._MainWindow.arc.tbfrequency1offset = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.tbfrequency1scale = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.tbfrequency2offset = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.tbfrequency2scale = val32.ToString(CultureInfo.InvariantCulture);
                // Offset 43 is value 10 (3 + 4 × 10). Values 4 to 9, at offsets 19 to 39, are read
                // but not used.
                val32 = BitConverter.ToSingle(response, 43);
                RefreshFunc.RefreshOutputEnable(val32);
                val32 = BitConverter.ToSingle(response, 47);
                RefreshFunc.PulseFrequencyConfiguration(val32);
                val32 = BitConverter.ToSingle(response, 51);
                MainWindow._MainWindow.arc.tbpulsewidthactive = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 55);
                MainWindow._MainWindow.arc.tbpulsewidthpassive = val32.ToString(CultureInfo.InvariantCulture);
            }

            // These refresh all combo boxes variables
            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbpulse1variable", 3, 14);
            // A second 14-value block from the "cbpulse1variable" address uses the same 61-byte
            // layout. Only values 0, 1, 5 to 8, 12 and 13 are used.
            CommsManager.Instance.WriteRead(cmd, 61, out response);
            if (response.Length >= 61)
            {

                // The first two values hold the pulse variable choices, and RefreshFunc turns them
                // into arc settings.
                val32 = BitConverter.ToSingle(response, 3);
                RefreshFunc.Pulse1Variable(val32);

                val32 = BitConverter.ToSingle(response, 7);
                RefreshFunc.Pulse2Variable(val32);

                // Offsets 23 to 35 are values 5 to 8, the pulse range offset and scale for each
                // output. Offsets 51 and 55 are values 12 and 13, the test values.
                val32 = BitConverter.ToSingle(response, 23);
                MainWindow._MainWindow.arc.tbpulse1rangeoffset = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 27);
                MainWindow._MainWindow.arc.tbpulse1rangescale = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 31);
                MainWindow._MainWindow.arc.tbpulse2rangeoffset = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 35);
                MainWindow._MainWindow.arc.tbpulse2rangescale = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 51);
                MainWindow._MainWindow.arc.tbpulse1testvalue = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 55);
                MainWindow._MainWindow.arc.tbpulse2testvalue = val32.ToString(CultureInfo.InvariantCulture);
            }

            // These refresh HART combo boxes variables
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbHARTpollingaddress", 3, 9);
            // Nine values give 3 + 9 × 4 + 2 = 41 bytes. The polling address is value 0, and the
            // four HART choices are values 5 to 8, at offsets 23, 27, 31 and 35.
            CommsManager.Instance.WriteRead(cmd, 41, out response);
            if (response.Length >= 41)
            {
                val32 = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.tbHARTpollingaddress = val32.ToString(CultureInfo.InvariantCulture);

                val32 = BitConverter.ToSingle(response, 23);
                // The cast to int truncates the float, so 2.9 would become 2.
                MainWindow._MainWindow.arc.HART1_selected = (int)val32;
                val32 = BitConverter.ToSingle(response, 27);
                MainWindow._MainWindow.arc.HART2_selected = (int)val32;
                val32 = BitConverter.ToSingle(response, 31);
                MainWindow._MainWindow.arc.HART3_selected = (int)val32;
                val32 = BitConverter.ToSingle(response, 35);
                MainWindow._MainWindow.arc.HART4_selected = (int)val32;
            }
            // These steps run even when a block was skipped, so the blinking indicator and status
            // text always return to idle.
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }

        public void SetupScreen()
        {
            // Only the first HART variable list is filled here. Each call builds a new list.
            MainWindow._MainWindow.arc.cbHART1valueList = OutputVariables();
        }

        /// <summary>
        /// The meter variables an output can carry, each a register number (regVal) with its name.
        /// The HART variables and the analogue outputs offer them.
        /// </summary>
        internal static List<Arc.aout> OutputVariables()
        {
            // Names and numbers pair by position, so both arrays must stay the same length and in
            // the same order; each has 28 entries.
            string[] strVariables = {"Volume Flowrate at Reference Conditions"
                                     ,"Volume Flowrate at Actual Conditions"
                                     ,"Mass Flowrate"
                                     ,"Gas Flow velocity"
                                     ,"Gas Flow Velocity with Threshold"
                                     ,"Gas Flow Velocity, uncompensated"
                                     ,"Velocity of Sound"
                                     ,"Gas Density"
                                     ,"Molecular Weight"
                                     ,"Alarm Status"
                                     ,"Pressure"
                                     ,"Temperature"
                                     ,"Pressure, HART Transmitter 1"
                                     ,"Pressure, HART Transmitter 2"
                                     ,"Temperature, HART Transmitter 1"
                                     ,"Temperature, HART Transmitter 2"
                                     ,"Totalized Volume at Reference conditions"
                                     ,"Totalized Volume at Actual conditions"
                                     ,"Totalized Mass"
                                     ,"Totalized Volume at Reference conditions Overflow Flag"
                                     ,"Totalized Volume at Actual conditions Overflow Flag"
                                     ,"Totalized Mass Overflow Flag"
                                     ,"Last 24 Hour Accumulated Volume at Reference conditions"
                                     ,"Last 24 Hour Accumulated Volume at Actual conditions"
                                     ,"Last 24 Hour Accumulated Mass"
                                     ,"Transit Time % Used, Upstream"
                                     ,"Transit Time % Used, Downstream"
                                     ,"Internal Temperature, FC Electronics"
            };

            // These values become regVal. Index 0 pairs "Volume Flowrate at Reference Conditions"
            // with 1008, and index 6 pairs "Velocity of Sound" with 1020.
            float[] intVariables = {1008, 1009, 1010, 1011, 1012, 1013,
                                       1020, 1021, 1022, 1023, 1030, 1031,
                                       1032, 1033, 1034, 1035,
                                       1040, 1041, 1042, 1043, 1044, 1045,
                                       1050, 1051, 1052,
                                       1114, 1115, 1125};

            List<Arc.aout> variables = new List<Arc.aout>();
            // i runs beside the foreach, so a name with no matching number would throw
            // IndexOutOfRangeException.
            int i = 0;
            foreach (var item in strVariables)
            {
                // Each call creates a new Arc.aout for every name, so callers never share entries.
                variables.Add(new Arc.aout { regVal = intVariables[i], measure = item });
                i++;
            }
            return variables;
        }
        /// <summary>
        /// The pulse variable combos use their SelectedIndex to index these arrays, and the
        /// DropDownClosed delegates overwrite entries in them. Readonly stops the arrays from being
        /// replaced, but their entries can still change. Both hold twelve entries and differ only
        /// at index 8.
        /// </summary>
        readonly int[] PulseVariables1 = { 1008, 1009, 1010, 1021, 1022, 1023, 1031, 1030, 3059, 1040, 1041, 1042 };
        readonly int[] PulseVariables2 = { 1008, 1009, 1010, 1021, 1022, 1023, 1031, 1030, 3060, 1040, 1041, 1042 };
    }
}
