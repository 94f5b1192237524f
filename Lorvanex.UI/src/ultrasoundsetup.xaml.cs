/*
 * Code-behind for a setup view that edits two parallel sets of configuration values, where a
 * trailing 2 on a control, key or property marks the second set. Text boxes forward to
 * MainWindow._MainWindow.UserKeyDown only on Enter, passing the box and a key string. Combo boxes
 * pass their current selection, a key and a setter callback to UserDropDownClosed, either when the
 * drop-down closes or on Enter. Refresh reads reply blocks through CommsManager.Instance.WriteRead
 * and decodes 4-byte floats at fixed offsets into the shared MainWindow._MainWindow.arc object,
 * which ClearView resets to -1 or empty strings. The whole read runs between one AnalyzeComStart
 * and AnalyzeComEnd pair, and the second set is read only while System2Visible is Visible.
 */
using System;

using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Lorvanex.Utils;
using System.ComponentModel;
using System.Diagnostics;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Interop;


namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for UltrasoundSetup.xaml
    /// System Configuration 1/2
    /// </summary>
    public partial class UltrasoundSetup : UserControl
    {
        /// <summary>
        /// The control declares no fields of its own; every value it shows, sends or reads back is
        /// held on MainWindow._MainWindow.arc, so a new handler should read and write there too.
        /// </summary>
        public UltrasoundSetup()
        {
            // Loads the XAML-defined controls, including tbuschirpsamplerate and
            // tbuschirpsamplerate2, which the Resolution handlers below write to directly.
            InitializeComponent();
        }

        //System Config 1
        private void tbuscenterfreq_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Enter commits an entry and every other key is ignored. The sender box and its
            // own name go to UserKeyDown as the key, and each text-box handler below follows this
            // same one-line pattern.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuscenterfreq");
        }

        private void tbuschirpbandwidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpbandwidth");
        }

        private void tbuschirpburstwidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpburstwidth");
        }

        private void tbuschirpamplitude_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpamplitude");
        }

        private void tbusCWfrequency_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWfrequency");
        }

        private void tbusCWburstwidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWburstwidth");
        }

        private void tbusCWamplitude_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWamplitude");
        }

        private void tbussignalprocrawdata_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocrawdata");
        }

        private void tbussignalprocprocdata_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocprocdata");
        }

        private void tbussignalproctof_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalproctof");
        }

        private void tbusminpingrate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusminpingrate");
        }

        /// <summary>
        /// The key tbuschirpsamplerate is also used by cbResolution_DropDownClosed, which pushes a
        /// rate through this same UserKeyDown path and then reads it back with GetModbuxCmdPfx
        /// under that key.
        /// </summary>
        private void tbuschirpsamplerate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpsamplerate");
        }

        private void tbusCWsamplerate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWsamplerate");
        }

        private void tbusnoofperusedforphasedet_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusnoofperusedforphasedet");
        }

        /// <summary>
        /// The CW and chirp limit boxes follow the Enter-only rule; Refresh fills their bound
        /// values from offsets 7, 11, 19 and 23 of the cbSignalConfig reply.
        /// </summary>
        private void tbCWLimitUp_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbCWLimitUp");
        }

        private void tbCWLimitDown_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbCWLimitDown");
        }

        private void tbChirpLimit1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbChirpLimit1");
        }
        
        private void tbChirpLimit2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbChirpLimit2");
        }
        //System Config 2
        private void tbCWLimitUp2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Second-set limit keys just append 2, so tbChirpLimit12 is the second-set copy of
            // tbChirpLimit1, as Refresh confirms by filling TbChirpLimit12 from the same offset 19
            // in the cbSignalConfig2 reply.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbCWLimitUp2");
        }

        private void tbCWLimitDown2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbCWLimitDown2");
        }

        private void tbChirpLimit12_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbChirpLimit12");
        }

        private void tbChirpLimit22_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbChirpLimit22");
        }

        //Update Rate 1
        private void tbusupdaterate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Refresh fills Tbusupdaterate from offset 63 of the cbTrigSignal reply, while
            // bRefreshUpdateRate_Click reads it again directly under this tbusupdaterate key.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusupdaterate");
        }

        // Ultrasound setup tab 2.  THe 1 and 2 refer to the 2 settings available
        private void tbuscenterfreq2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // From here each handler mirrors its first-set counterpart exactly, differing only in
            // the key passed to UserKeyDown.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuscenterfreq2");
        }

        private void tbuschirpbandwidth2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpbandwidth2");
        }

        private void tbuschirpburstwidth2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpburstwidth2");
        }

        private void tbuschirpamplitude2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpamplitude2");
        }


        private void tbusCWfrequency2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWfrequency2");
        }

        private void tbusCWburstwidth2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWburstwidth2");
        }

        private void tbusCWamplitude2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWamplitude2");
        }

        private void tbussignalprocrawdata2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocrawdata2");
        }

        private void tbussignalprocprocdata2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalprocprocdata2");
        }

        private void tbussignalproctof2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbussignalproctof2");
        }

        private void tbusminpingrate2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusminpingrate2");
        }

        /// <summary>
        /// tbuschirpsamplerate2 is also written programmatically by cbResolution2_DropDownClosed
        /// before it commits Resolution 1 on the second set.
        /// </summary>
        private void tbuschirpsamplerate2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbuschirpsamplerate2");
        }

        private void tbusCWsamplerate2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusCWsamplerate2");
        }

        private void tbusnoofperusedforphasedet2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusnoofperusedforphasedet2");
        }

        private void tbusupdaterate2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // bRefreshUpdateRate2_Click reads this value back under the same tbusupdaterate2 key.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserKeyDown(sender, "tbusupdaterate2");
        }

        // Comboboxes

        private void cbResolution_DropDownClosed(object sender, System.EventArgs e)
        {
            // Resolution 1 is only committed after a chirp sample rate of 700 or more is read
            // back; any other selection, including -1 after ClearView, skips the check and goes
            // straight to UserDropDownClosed at the end.
            if (MainWindow._MainWindow.arc.Resolution == 1)
            {
                // The text is set first because UserKeyDown is handed the text box itself rather
                // than a value, so the box must hold 1000 at the time of the call.
                tbuschirpsamplerate.Text = "1000";
                MainWindow._MainWindow.UserKeyDown(tbuschirpsamplerate, "tbuschirpsamplerate");
                // Pauses the calling thread for 500 ms between sending 1000 and reading the rate
                // back; when this runs from the drop-down event that is the UI thread.
                Thread.Sleep(500);
                // The box is emptied after the send; the read-back value is stored on
                // arc.Tbuschirpsamplerate a few lines below instead.
                tbuschirpsamplerate.Text = "";
                // Builds the read command for the same key with arguments 3 and 1; a complete
                // reply is ReadByte9 bytes long and carries the value as a float at offset 3.
                string Cmd = CommsManager.Instance.GetModbuxCmdPfx("tbuschirpsamplerate", 3, 1);
                byte[] read;
                CommsManager.Instance.WriteRead(Cmd, ModbuxReadCmds.ReadByte9, out read);
                float f;
                            
                // A reply shorter than ReadByte9 sets f to -1, which is below 700, so a failed
                // read also stops the resolution change.
                if (read.Length >= ModbuxReadCmds.ReadByte9)
                {                    
                    // Bytes 3 to 6 are decoded in the machine's byte order, and the result is
                    // stored with current-culture formatting, unlike Refresh, which uses
                    // InvariantCulture.
                    f = BitConverter.ToSingle(read, 3);
                    MainWindow._MainWindow.arc.Tbuschirpsamplerate = f.ToString();
                }
                else
                {
                    f = -1;
                }

                // Example: a read-back of 1000 passes and Resolution 1 is sent; a read-back of
                // 500, or a failed read giving -1, returns here, so arc.Resolution keeps its value
                // of 1 but UserDropDownClosed is never called.
                if (f < 700 && MainWindow._MainWindow.arc.Resolution == 1)
                {
                    return;
                }
                // Passes the current selection, the key cbResolution and a setter that casts the
                // value to int and writes it back to arc.Resolution.
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.Resolution, "cbResolution", x => MainWindow._MainWindow.arc.Resolution = (int)x);
                return;

            }

            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.Resolution, "cbResolution", x => MainWindow._MainWindow.arc.Resolution = (int)x);

        }

        private void cbResolution_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter runs the full drop-down logic, including the sample-rate push, the 500 ms
            // pause and the read-back check.
            if (e.Key == Key.Enter) cbResolution_DropDownClosed(sender, e);
        }

        //Resolution 2 -  Dropdown closed
        private void cbResolution2_DropDownClosed(object sender, System.EventArgs e)
        {
            // Same sequence as cbResolution_DropDownClosed, applied to the second set through
            // tbuschirpsamplerate2, arc.Tbuschirpsamplerate2 and arc.Resolution2.
            if (MainWindow._MainWindow.arc.Resolution2 == 1)
            {
                tbuschirpsamplerate2.Text = "1000";
                MainWindow._MainWindow.UserKeyDown(tbuschirpsamplerate2, "tbuschirpsamplerate2");
                Thread.Sleep(500);
                tbuschirpsamplerate2.Text = "";
                string Cmd = CommsManager.Instance.GetModbuxCmdPfx("tbuschirpsamplerate2", 3, 1);
                byte[] read;
                CommsManager.Instance.WriteRead(Cmd, ModbuxReadCmds.ReadByte9, out read);
                float f;
                            
                // As in the first set, a short reply leaves f at -1 so the change is dropped
                // below.
                if (read.Length >= ModbuxReadCmds.ReadByte9)
                {
                    f = BitConverter.ToSingle(read, 3);
                    MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = f.ToString();
                }
                else        
                {
                    f = -1;
                }
                // The 700 threshold and the -1 failure value behave exactly as in the first-set
                // handler.
                if (f < 700 && MainWindow._MainWindow.arc.Resolution2 == 1)
                {
                    return;
                }


                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.Resolution2, "cbResolution2", x => MainWindow._MainWindow.arc.Resolution2 = (int)x);
                return;
            }

            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.Resolution2, "cbResolution2", x => MainWindow._MainWindow.arc.Resolution2 = (int)x);

        }

        private void cbResolution2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) cbResolution2_DropDownClosed(sender, e);
        }

        private void cbAveraging_DropDownClosed(object sender, System.EventArgs e)
        {
            // Averaging is sent under key iVelAve, the same key Refresh uses to read
            // AveragingSelected and Resolution; the setter stores the value without the int cast
            // that Resolution gets.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.AveragingSelected, "iVelAve", x => MainWindow._MainWindow.arc.AveragingSelected = x);
        }

        private void cbAveraging_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The Enter path repeats the DropDownClosed call inline rather than calling the
            // handler, so a change to one must be copied to the other.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.AveragingSelected, "iVelAve", x => MainWindow._MainWindow.arc.AveragingSelected = x);
        }
        // Averaging 2
        private void cbAveraging2_DropDownClosed(object sender, System.EventArgs e)
        {
            // Second-set averaging uses key iVelAve2, matching the Refresh read that fills
            // AveragingSelected2 and Resolution2.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.AveragingSelected2, "iVelAve2", x => MainWindow._MainWindow.arc.AveragingSelected2 = x);
        }

        private void cbAveraging2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.AveragingSelected2, "iVelAve2", x => MainWindow._MainWindow.arc.AveragingSelected2 = x);
        }

        private void cbTrigSignal_DropDownClosed(object sender, System.EventArgs e)
        {
            // cbTrigSignal is also the key of the Refresh block that supplies TrigSignalSelected,
            // ChirpPreprocessingSelected and Tbusupdaterate.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TrigSignalSelected, "cbTrigSignal", x => MainWindow._MainWindow.arc.TrigSignalSelected = x);
        }

        private void cbTrigSignal_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TrigSignalSelected, "cbTrigSignal", x => MainWindow._MainWindow.arc.TrigSignalSelected = x);
        }

        private void cbuschirpsweepdirection_DropDownClosed(object sender, System.EventArgs e)
        {
            // The combo index is turned into the sent value by p*2-1: index 0 gives -1 and index 1
            // gives 1.
            float p = MainWindow._MainWindow.arc.ChirpSweepDirectionSelected;
            float param = p * 2 - 1;
            // An index of -1, as left by ClearView, would give -3 and is not sent because p >= 0
            // fails. The setter goes through SetChirpSweepDirection, which turns the sent value
            // back into an index.
            if (p >= 0) MainWindow._MainWindow.UserDropDownClosed(param, "cbuschirpsweepdirection", x => SetChirpSweepDirection((int)x));
        }

        private void cbuschirpsweepdirection_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter reuses the full handler, so the same index check and mapping apply.
            if (e.Key == Key.Enter) cbuschirpsweepdirection_DropDownClosed(sender, e);
        }
        //ChirpSweepDirection 2
        private void cbuschirpsweepdirection2_DropDownClosed(object sender, System.EventArgs e)
        {
            float p = MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2;
            float param = p * 2 - 1;
            // Same mapping as the first set, with SetChirpSweepDirection2 writing
            // ChirpSweepDirectionSelected2.
            if (p >= 0) MainWindow._MainWindow.UserDropDownClosed(param, "cbuschirpsweepdirection2", x => SetChirpSweepDirection2((int)x));
        }

        private void cbuschirpsweepdirection2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) cbuschirpsweepdirection2_DropDownClosed(sender, e);
        }

        private void cbChirpPattern_DropDownClosed(object sender, System.EventArgs e)
        {
             // The key cbuschirppattern differs from the handler name. Refresh fills
             // ChirpPatternSelected from offset 15 of the cbSignalConfig reply, cast to int.
             MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPatternSelected, "cbuschirppattern", x => MainWindow._MainWindow.arc.ChirpPatternSelected = x);
        }

        private void cbChirpPattern_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPatternSelected, "cbuschirppattern", x => MainWindow._MainWindow.arc.ChirpPatternSelected = x);
        }
        //Chirp Pattern 2
        private void cbChirpPattern2_DropDownClosed(object sender, System.EventArgs e)
        {
            // Uses key cbuschirppattern2; Refresh fills ChirpPatternSelected2 from offset 15 of
            // the cbSignalConfig2 reply.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPatternSelected2, "cbuschirppattern2", x => MainWindow._MainWindow.arc.ChirpPatternSelected2 = x);
        }

        private void cbChirpPattern2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPatternSelected2, "cbuschirppattern2", x => MainWindow._MainWindow.arc.ChirpPatternSelected2 = x);
        }

        private void cbChirpSelect_DropDownClosed(object sender, System.EventArgs e)
        {
            // This combo writes under key cbSignalConfig, the same key Refresh uses for its main
            // read, where ChirpConfigurationSelected comes from offset 3.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpConfigurationSelected, "cbSignalConfig", x => MainWindow._MainWindow.arc.ChirpConfigurationSelected = x);
        }

        private void cbChirpSelect_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpConfigurationSelected, "cbSignalConfig", x => MainWindow._MainWindow.arc.ChirpConfigurationSelected = x);
        }
        //Chirp 2 
        private void cbChirpSelect2_DropDownClosed(object sender, System.EventArgs e)
        {
            // Writes under cbSignalConfig2, whose Refresh read fills the second set's main fields.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpConfigurationSelected2, "cbSignalConfig2", x => MainWindow._MainWindow.arc.ChirpConfigurationSelected2 = x);
        }

        private void cbChirpSelect2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpConfigurationSelected2, "cbSignalConfig2", x => MainWindow._MainWindow.arc.ChirpConfigurationSelected2 = x);
        }

        private void cbuschirppreproc_DropDownClosed(object sender, System.EventArgs e)
        {
            // Refresh fills ChirpPreprocessingSelected from offset 15 of the cbTrigSignal reply,
            // not from a read under cbuschirppreproc.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPreprocessingSelected, "cbuschirppreproc", x => MainWindow._MainWindow.arc.ChirpPreprocessingSelected = x);


        }

        private void cbuschirppreproc_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPreprocessingSelected, "cbuschirppreproc", x => MainWindow._MainWindow.arc.ChirpPreprocessingSelected = x);
        }
        //Chirp process 2
        private void cbuschirppreproc2_DropDownClosed(object sender, System.EventArgs e)
        {
            // For the second set, Refresh does read under cbuschirppreproc2 and takes
            // ChirpPreprocessingSelected2 from offset 3 of that reply.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPreprocessingSelected2, "cbuschirppreproc2", x => MainWindow._MainWindow.arc.ChirpPreprocessingSelected2 = x);
        }

        private void cbuschirppreproc2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Like the other combos, the Enter path duplicates the drop-down call inline.
            if (e.Key == Key.Enter) MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.ChirpPreprocessingSelected2, "cbuschirppreproc2", x => MainWindow._MainWindow.arc.ChirpPreprocessingSelected2 = x);
        }

        private void bRefreshUpdateRate_Click(object sender, RoutedEventArgs e)
        {
            
            // The read runs on a worker thread, so the click handler returns without waiting for
            // WriteRead.
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    string Cmd = CommsManager.Instance.GetModbuxCmdPfx("tbusupdaterate", 3, 1);
                    float f = 0;
                    // Loading is shown before the blocking WriteRead and is then replaced by
                    // either the value or Error.
                    MainWindow._MainWindow.arc.Tbusupdaterate = "Loading";                                       
                    byte[] read;
                    CommsManager.Instance.WriteRead(Cmd, ModbuxReadCmds.ReadByte9, out read);
                    if (read.Length >= ModbuxReadCmds.ReadByte9)
                    {

                        f = BitConverter.ToSingle(read, 3);
                        // Formatted to three decimals with at least one integer digit, so 12.5
                        // shows as 12.500 and 0.25 as 0.250; the current culture picks the decimal
                        // separator.
                        MainWindow._MainWindow.arc.Tbusupdaterate = f.ToString("##0.000");
                    }
                    else
                    {
                        // Error here means the reply was shorter than ReadByte9 bytes.
                        MainWindow._MainWindow.arc.Tbusupdaterate = "Error";
                    }
                };
                bw.RunWorkerAsync();
            }
        }

        //Refresh update rate 
        private void bRefreshUpdateRate2_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as bRefreshUpdateRate_Click, for key tbusupdaterate2 and
            // arc.Tbusupdaterate2.
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    string Cmd = CommsManager.Instance.GetModbuxCmdPfx("tbusupdaterate2", 3, 1);
                    float f = 0;
                    MainWindow._MainWindow.arc.Tbusupdaterate2 = "Loading";
                    byte[] read;
                    CommsManager.Instance.WriteRead(Cmd, ModbuxReadCmds.ReadByte9, out read);
                    if (read.Length >= ModbuxReadCmds.ReadByte9)
                    {
                        f = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.Tbusupdaterate2 = f.ToString("##0.000");
                    }
                    else
                    {                        
                        MainWindow._MainWindow.arc.Tbusupdaterate2 = "Error";
                    }
                };
                bw.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Resets both sets: selections become -1 and text values become empty strings. Afterwards
        /// the sweep-direction handlers send nothing until a direction is picked, since they
        /// require an index of 0 or more.
        /// </summary>
        public void ClearView()
        {
            //System 1
            MainWindow._MainWindow.arc.ChirpConfigurationSelected = -1;
            MainWindow._MainWindow.arc.ChirpPatternSelected = -1;
            MainWindow._MainWindow.arc.Tbuscenterfreq = "";
            MainWindow._MainWindow.arc.Tbuschirpbandwidth = "";
            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = -1;
            MainWindow._MainWindow.arc.Tbuschirpamplitude = "";
            MainWindow._MainWindow.arc.Tbuschirpburstwidth = "";
            MainWindow._MainWindow.arc.TbusCWburstwidth = "";
            MainWindow._MainWindow.arc.TbusCWfrequency = "";
            MainWindow._MainWindow.arc.TbusCWamplitude = "";
            MainWindow._MainWindow.arc.ChirpPreprocessingSelected = -1;
            MainWindow._MainWindow.arc.Tbusminpingrate = "";
            MainWindow._MainWindow.arc.Tbussignalprocrawdata = "";
            MainWindow._MainWindow.arc.Tbussignalprocprocdata = "";
            MainWindow._MainWindow.arc.Tbussignalproctof = "";
            MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet = "";
            MainWindow._MainWindow.arc.Tbuschirpsamplerate = "";
            MainWindow._MainWindow.arc.TbusCWsamplerate = "";
            MainWindow._MainWindow.arc.Tbusupdaterate = "";
            MainWindow._MainWindow.arc.AveragingSelected = -1;
            MainWindow._MainWindow.arc.TrigSignalSelected = -1;
            MainWindow._MainWindow.arc.Resolution = -1;
            MainWindow._MainWindow.arc.TbCWLimitUp = "";
            MainWindow._MainWindow.arc.TbCWLimitDown = "";
            MainWindow._MainWindow.arc.TbChirpLimit1 = "";
            MainWindow._MainWindow.arc.TbChirpLimit2 = "";
            //System 2
            MainWindow._MainWindow.arc.ChirpConfigurationSelected2 = -1;
            MainWindow._MainWindow.arc.ChirpPatternSelected2 = -1;
            MainWindow._MainWindow.arc.Tbuscenterfreq2 = "";
            MainWindow._MainWindow.arc.Tbuschirpbandwidth2 = "";
            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = -1;
            MainWindow._MainWindow.arc.Tbuschirpamplitude2 = "";
            MainWindow._MainWindow.arc.Tbuschirpburstwidth2 = "";
            MainWindow._MainWindow.arc.TbusCWburstwidth2 = "";
            MainWindow._MainWindow.arc.TbusCWfrequency2 = "";
            MainWindow._MainWindow.arc.TbusCWamplitude2 = "";
            MainWindow._MainWindow.arc.ChirpPreprocessingSelected2 = -1;
            MainWindow._MainWindow.arc.Tbusminpingrate2 = "";
            MainWindow._MainWindow.arc.Tbussignalprocrawdata2 = "";
            MainWindow._MainWindow.arc.Tbussignalprocprocdata2 = "";
            MainWindow._MainWindow.arc.Tbussignalproctof2 = "";
            MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet2 = "";
            MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = "";
            MainWindow._MainWindow.arc.TbusCWsamplerate2 = "";
            MainWindow._MainWindow.arc.Tbusupdaterate2 = "";
            MainWindow._MainWindow.arc.AveragingSelected2 = -1;
            MainWindow._MainWindow.arc.Resolution2 = -1;
            MainWindow._MainWindow.arc.TbCWLimitUp2 = "";
            MainWindow._MainWindow.arc.TbCWLimitDown2 = "";
            MainWindow._MainWindow.arc.TbChirpLimit12 = "";
            MainWindow._MainWindow.arc.TbChirpLimit22 = "";
        }
        /// <summary>
        /// With true, Refresh runs on a worker thread and this call returns at once; with false,
        /// the caller is blocked until every read has finished.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        Refresh();
                    };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }
        /// <summary>
        /// Reads the configuration back into arc in a fixed order. IsBlinking and
        /// TextInformation(1) are set first, and AnalyzeComStart returns the value later handed to
        /// AnalyzeComEnd. The first set is read next, then the second set if it is visible. Finally
        /// IsBlinking and TextInformation are reset.
        /// </summary>
        private void Refresh()
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            float f;
            string Cmd; byte[] read;

            #region System 1

            // Wait1 is held across both sections and passed back to AnalyzeComEnd after the last
            // read.
            int Wait1 = CommsManager.Instance.AnalyzeComStart();

            // The main block reply is ReadByte129 bytes long, with 4-byte floats at offsets 3 +
            // 4k; for example, offset 27 is the float with k = 6.
            Cmd = CommsManager.Instance.GetModbuxCmdPfx("cbSignalConfig", 3, 31);
            CommsManager.Instance.WriteRead(Cmd,
                ModbuxReadCmds.ReadByte129, out read);
            
            // A short or failed reply skips the whole block, so every first-set field in it keeps
            // its previous value rather than being cleared.
            if (read.Length >= ModbuxReadCmds.ReadByte129)
            {

                
                f = BitConverter.ToSingle(read, 3);
                // The configuration selection is stored as a raw float, whereas
                // ChirpPatternSelected below is cast to int first.
                MainWindow._MainWindow.arc.ChirpConfigurationSelected = f;
                
                           
                f = BitConverter.ToSingle(read, 7);
                MainWindow._MainWindow.arc.TbCWLimitUp = f.ToString(CultureInfo.InvariantCulture);
                            
                f = BitConverter.ToSingle(read, 11);
                MainWindow._MainWindow.arc.TbCWLimitDown = f.ToString(CultureInfo.InvariantCulture);
                           
                f = BitConverter.ToSingle(read, 15);
                MainWindow._MainWindow.arc.ChirpPatternSelected = (int)f;
                
                f = BitConverter.ToSingle(read, 19);
                MainWindow._MainWindow.arc.TbChirpLimit1 = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 23);
                MainWindow._MainWindow.arc.TbChirpLimit2 = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 27);
                MainWindow._MainWindow.arc.Tbuscenterfreq = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 31);
                MainWindow._MainWindow.arc.Tbuschirpbandwidth = f.ToString(CultureInfo.InvariantCulture);

                // The sweep direction arrives as -1 or 1 and becomes combo index 0 or 1; any other
                // value, such as 0, gives -1. Because (int) truncates toward zero, -1.4 also maps
                // to index 0. This reverses the p*2-1 mapping in
                // cbuschirpsweepdirection_DropDownClosed.
                f = BitConverter.ToSingle(read, 35);
                if ((int)f == -1) MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 0;
                else if ((int)f == 1) MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 1;
                else MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = -1;

                f = BitConverter.ToSingle(read, 39);
                MainWindow._MainWindow.arc.Tbuschirpamplitude = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 47);
                MainWindow._MainWindow.arc.Tbuschirpburstwidth = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 51);
                MainWindow._MainWindow.arc.TbusCWburstwidth = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 55);
                MainWindow._MainWindow.arc.TbusCWfrequency = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 59);
                MainWindow._MainWindow.arc.TbusCWamplitude = f.ToString(CultureInfo.InvariantCulture);

                f = BitConverter.ToSingle(read, 83);
                MainWindow._MainWindow.arc.Tbusminpingrate = f.ToString(CultureInfo.InvariantCulture);

                f = BitConverter.ToSingle(read, 87);
                MainWindow._MainWindow.arc.Tbussignalprocrawdata = f.ToString(CultureInfo.InvariantCulture);

                f = BitConverter.ToSingle(read, 91);
                MainWindow._MainWindow.arc.Tbussignalprocprocdata = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 95);
                MainWindow._MainWindow.arc.Tbussignalproctof = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 99);
                MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet = f.ToString(CultureInfo.InvariantCulture);

                // This is the same chirp sample rate that the Resolution 1 check compares with 700
                // after its own read-back.
                f = BitConverter.ToSingle(read, 119);
                MainWindow._MainWindow.arc.Tbuschirpsamplerate = f.ToString(CultureInfo.InvariantCulture);
                
                f = BitConverter.ToSingle(read, 123);
                MainWindow._MainWindow.arc.TbusCWsamplerate = f.ToString(CultureInfo.InvariantCulture);

            }



            // In this ReadByte69 reply, the update rate comes from offset 63 and is formatted with
            // InvariantCulture. The refresh button reads it under its own key instead and formats
            // it to three decimals.
            Cmd = CommsManager.Instance.GetModbuxCmdPfx("cbTrigSignal", 3, 16);
            CommsManager.Instance.WriteRead(Cmd,
                ModbuxReadCmds.ReadByte69, out read);
            
            if (read.Length >= ModbuxReadCmds.ReadByte69)
            {
                
                f = BitConverter.ToSingle(read, 3);
                MainWindow._MainWindow.arc.TrigSignalSelected = f;

                f = BitConverter.ToSingle(read, 15);
                MainWindow._MainWindow.arc.ChirpPreprocessingSelected = f;

                f = BitConverter.ToSingle(read, 63);
                MainWindow._MainWindow.arc.Tbusupdaterate = (f.ToString(CultureInfo.InvariantCulture));

            }

            // This ReadByte57 reply carries averaging at offset 3 and resolution at offset 51.
            // Resolution is cast to int, so a read of 1.0 becomes 1 and turns on the sample-rate
            // check in cbResolution_DropDownClosed.
            Cmd = CommsManager.Instance.GetModbuxCmdPfx("iVelAve", 3, 13);
            CommsManager.Instance.WriteRead(Cmd,
                ModbuxReadCmds.ReadByte57, out read);
            
            if (read.Length >= ModbuxReadCmds.ReadByte57)
            {

                
                f = BitConverter.ToSingle(read, 3);
                MainWindow._MainWindow.arc.AveragingSelected = f;
                //For resolution
                f = BitConverter.ToSingle(read, 51);
                MainWindow._MainWindow.arc.Resolution = (int)f;
            }
            #endregion


            #region System 2
            // When the second set is hidden, none of its fields are read and they keep what they
            // held, such as the empty values left by ClearView.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                //System Config 2
                Cmd = CommsManager.Instance.GetModbuxCmdPfx("cbSignalConfig2", 3, 31);
                // Same ReadByte129 layout and offsets as the first-set block, including the
                // sweep-direction mapping.
                CommsManager.Instance.WriteRead(Cmd,
                    ModbuxReadCmds.ReadByte129, out read);
                if (read.Length >= ModbuxReadCmds.ReadByte129)
                {
                    f = BitConverter.ToSingle(read, 3);
                    MainWindow._MainWindow.arc.ChirpConfigurationSelected2 = f;


                    f = BitConverter.ToSingle(read, 7);
                    MainWindow._MainWindow.arc.TbCWLimitUp2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 11);
                    MainWindow._MainWindow.arc.TbCWLimitDown2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 15);
                    MainWindow._MainWindow.arc.ChirpPatternSelected2 = (int)f;

                    f = BitConverter.ToSingle(read, 19);
                    MainWindow._MainWindow.arc.TbChirpLimit12 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 23);
                    MainWindow._MainWindow.arc.TbChirpLimit22 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 27);
                    MainWindow._MainWindow.arc.Tbuscenterfreq2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 31);
                    MainWindow._MainWindow.arc.Tbuschirpbandwidth2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 35);
                    if ((int)f == -1) MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = 0;
                    else if ((int)f == 1) MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = 1;
                    else MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = -1;

                    f = BitConverter.ToSingle(read, 39);
                    MainWindow._MainWindow.arc.Tbuschirpamplitude2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 47);
                    MainWindow._MainWindow.arc.Tbuschirpburstwidth2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 51);
                    MainWindow._MainWindow.arc.TbusCWburstwidth2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 55);
                    MainWindow._MainWindow.arc.TbusCWfrequency2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 59);
                    MainWindow._MainWindow.arc.TbusCWamplitude2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 83);
                    MainWindow._MainWindow.arc.Tbusminpingrate2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 87);
                    MainWindow._MainWindow.arc.Tbussignalprocrawdata2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 91);
                    MainWindow._MainWindow.arc.Tbussignalprocprocdata2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 95);
                    MainWindow._MainWindow.arc.Tbussignalproctof2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 99);
                    MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 119);
                    MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = f.ToString(CultureInfo.InvariantCulture);

                    f = BitConverter.ToSingle(read, 123);
                    MainWindow._MainWindow.arc.TbusCWsamplerate2 = f.ToString(CultureInfo.InvariantCulture);

                }

                //Process
                Cmd = CommsManager.Instance.GetModbuxCmdPfx("cbuschirppreproc2", 3, 13);
                // Unlike the first set, preprocessing and update rate for set 2 come from a
                // ReadByte57 reply under cbuschirppreproc2, at offsets 3 and 51.
                CommsManager.Instance.WriteRead(Cmd,
                    ModbuxReadCmds.ReadByte57, out read);
              
                if (read.Length >= ModbuxReadCmds.ReadByte57)
                {

                    f = BitConverter.ToSingle(read, 3);
                    MainWindow._MainWindow.arc.ChirpPreprocessingSelected2 = f;

                    f = BitConverter.ToSingle(read, 51);
                    MainWindow._MainWindow.arc.Tbusupdaterate2 = f.ToString(CultureInfo.InvariantCulture);

                }
                //Averaging 2
                Cmd = CommsManager.Instance.GetModbuxCmdPfx("iVelAve2", 3, 13);
                // Averaging and Resolution2 come from offsets 3 and 51 of the iVelAve2 reply,
                // mirroring the iVelAve read for the first set.
                CommsManager.Instance.WriteRead(Cmd,
                    ModbuxReadCmds.ReadByte57, out read);
                
                if (read.Length >= ModbuxReadCmds.ReadByte57)
                {
                   
                    f = BitConverter.ToSingle(read, 3);
                    MainWindow._MainWindow.arc.AveragingSelected2 = f;
               
                    f = BitConverter.ToSingle(read, 51);
                    MainWindow._MainWindow.arc.Resolution2 = (int)f;
                    
                }

            }

            #endregion 



            // Closes the session opened by AnalyzeComStart, using the value it returned; this line
            // is reached only if none of the reads above throws.
            CommsManager.Instance.AnalyzeComEnd(Wait1);

            // IsBlinking and TextInformation go back to false and 0, undoing the settings made at
            // the start of Refresh.
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }
        /// <summary>
        /// Reverses the p*2-1 mapping with integer division: a sent value of -1 gives index 0 and 1
        /// gives index 1. Values below -1 clear the selection to -1, while other values still
        /// divide; for example, 0 gives (0+1)/2 = 0 and 3 gives 2.
        /// </summary>
        internal static void SetChirpSweepDirection(int param)
        {
            if (param < -1)
                MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = -1;
            else
                MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = (param + 1) / 2;
        }
        /// <summary>
        /// Same mapping as SetChirpSweepDirection, writing ChirpSweepDirectionSelected2 for the
        /// second set.
        /// </summary>
        internal static void SetChirpSweepDirection2(int param)
        {
            if (param < -1)
                MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = -1;
            else
                MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = (param + 1) / 2;
        }
    }
}
