/*
 * Lets the user edit transducer settings for one or two systems and loads those settings from the
 * device. Most handlers fire on the Return key and pass a fixed field key to
 * MainWindow._MainWindow.UserKeyDown. The serial-number handlers first reformat the typed number
 * into a padded "D-" or "U-" form. The combo-box and toggle handlers pass UserDropDownClosed or
 * ToggleButtonClick a current value from the shared arc object plus a delegate that writes the new
 * value back. ClearView blanks every arc field. Refresh makes up to six CommsManager.WriteRead
 * exchanges, decodes floats at fixed byte offsets into arc, and reads the second system only while
 * System2Visible is Visible.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for TransducerSetup.xaml
    /// </summary>
    public partial class TransducerSetup : UserControl
    {
        public TransducerSetup()
        {
            // Loads the XAML, which attaches the handlers below to their controls by name.
            InitializeComponent();
        }

        #region events

        #region controls

        #region #touchgain#

        // chirp
        private void tbgcchirpdownstream_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return does anything; other keys are ignored. The sender control itself is
            // passed on, and the string key is the only thing that tells this field apart from the
            // others. Every one-line handler below follows this same shape.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpdownstream");
        }

        private void tbgcchirpupstream_KeyDown(object sender, KeyEventArgs e)
        {
            // Same forwarding as the downstream chirp field; only the key string differs.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpupstream");
        }

        // CW
        private void tbgccwdownstream_KeyDown(object sender, KeyEventArgs e)
        {
            // Continuous-wave gain fields use the same Return-to-forward pattern with their own
            // key.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgccwdownstream");
        }
        private void tbgccwupstream_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgccwupstream");
        }

        //------------//
        #endregion #touchgain#

        #region #touchgain2#

        // chirp
        private void tbgcchirpdownstream2_KeyDown(object sender, KeyEventArgs e)
        {
            // The "2" keys belong to the second system's fields. These handlers forward whether or
            // not System2Visible is Visible, while Refresh only loads those fields when it is.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpdownstream2");
        }

        private void tbgcchirpupstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgcchirpupstream2");
        }

        // CW
        private void tbgccwdownstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgccwdownstream2");
        }

        private void tbgccwupstream2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbgccwupstream2");
        }

        //---------//
        #endregion #touchgain2#

        #region #agc#

        private void tbagcnoofsamples_KeyDown(object sender, KeyEventArgs e)
        {
            // AGC fields forward their control unchanged. Refresh fills the matching arc values
            // from a single 21-byte reply.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagcnoofsamples");
        }

        private void tbagcmaxchirp_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagcmaxchirp");
        }

        private void tbagclowlimit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagclowlimit");
        }

        //------//
        #endregion #agc#

        #region #agc2#

        private void tbagcnoofsamples2_KeyDown(object sender, KeyEventArgs e)
        {
            // Second-system AGC copy of the handlers above, keyed with the "2" suffix.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagcnoofsamples2");
        }

        private void tbagcmaxchirp2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagcmaxchirp2");
        }

        private void tbagclowlimit2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbagclowlimit2");
        }

        //------//
        #endregion #agc2#

        #region #transducer#

        private void tbutserialdownstreamtrans_KeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the plain handlers, this one validates and reformats the text before anything
            // is forwarded.
            if (e.Key == Key.Return)
            {
                float Value = 0;
                // Keeps the text exactly as typed, because the TextBox is overwritten with the
                // formatted form before UserKeyDown is called.
                string strValue = ((TextBox)sender).Text;
                // The parse takes '.' or ',' as the decimal separator, whatever the culture.
                if (float.TryParse(strValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
                {
                    // Splits the number into a whole part and a two-digit fractional part. For
                    // "12.34", the float is about 12.3399992, so the whole part is 12 and the
                    // fraction is about 0.3399992.
                    int intTransducer = (int)Math.Floor(Value);
                    double doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    // Rounding absorbs float error: 33.99992 becomes 34, not 33. Math.Round rounds
                    // midpoints to even. A fraction such as 0.996 rounds to 100, which then gives
                    // three digits after the dash.
                    doubleFrequency = Math.Round(doubleFrequency);
                    // With 12 and 34 the box shows "012D-34". An input of "5" shows "005D-00".
                    // PadLeft only adds zeros and never trims longer values.
                    int intFrequency = (int)doubleFrequency;

                    ((TextBox)sender).Text = intTransducer.ToString().PadLeft(3, '0') + "D-" + intFrequency.ToString().PadLeft(2, '0');
                }
                else
                {
                    // On a failed parse the user sees the resource message, the text is left as
                    // typed, and nothing is forwarded.
                    MessageBox.Show(Lorvanex.UI.Properties.Resources.TransducerSetupMessage1);
                    return;
                }

                // Forwards the raw typed string rather than the sender, so UserKeyDown receives
                // something like "12.34" and not the reformatted "012D-34".
                MainWindow._MainWindow.UserKeyDown(strValue, "tbutserialdownstreamtrans");
            }
        }
        /// <summary>
        /// Identical to the downstream handler except for the "U-" marker and the forwarded key.
        /// </summary>
        private void tbutserialupstreamtrans_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                float Value = 0;
                string strValue = ((TextBox)sender).Text;
                // Commas are turned into dots before an invariant-culture parse, so "12,34" and
                // "12.34" both give 12.34.
                if (float.TryParse(strValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
                {
                    int intTransducer = (int)Math.Floor(Value);
                    double doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    doubleFrequency = Math.Round(doubleFrequency);
                    int intFrequency = (int)doubleFrequency;

                    ((TextBox)sender).Text = intTransducer.ToString().PadLeft(3, '0') + "U-" + intFrequency.ToString().PadLeft(2, '0');
                }
                else
                {
                    MessageBox.Show(Lorvanex.UI.Properties.Resources.TransducerSetupMessage1);
                    return;
                }

                MainWindow._MainWindow.UserKeyDown(strValue, "tbutserialupstreamtrans");
            }
        }

        //-----------//
        #endregion #transducer#

        #region #transducer2#

        private void tbutserialdownstreamtrans2_KeyDown(object sender, KeyEventArgs e)
        {
            // Second-system downstream serial handler. It uses the same parse, split and "D-"
            // formatting, keyed "tbutserialdownstreamtrans2".
            if (e.Key == Key.Return)
            {
                float Value = 0;
                string strValue = ((TextBox)sender).Text;
                if (float.TryParse(strValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
                {
                    int intTransducer = (int)Math.Floor(Value);
                    double doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    doubleFrequency = Math.Round(doubleFrequency);
                    int intFrequency = (int)doubleFrequency;

                    ((TextBox)sender).Text = intTransducer.ToString().PadLeft(3, '0') + "D-" + intFrequency.ToString().PadLeft(2, '0');
                }
                else
                {
                    MessageBox.Show(Lorvanex.UI.Properties.Resources.TransducerSetupMessage1);
                    return;
                }

                MainWindow._MainWindow.UserKeyDown(strValue, "tbutserialdownstreamtrans2");
            }
        }
        /// <summary>
        /// Second-system upstream serial handler with the "U-" marker. The raw text is again what
        /// gets forwarded.
        /// </summary>
        private void tbutserialupstreamtrans2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                float Value = 0;
                string strValue = ((TextBox)sender).Text;
                if (float.TryParse(strValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out Value))
                {
                    int intTransducer = (int)Math.Floor(Value);
                    double doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    doubleFrequency = Math.Round(doubleFrequency);
                    int intFrequency = (int)doubleFrequency;

                    ((TextBox)sender).Text = intTransducer.ToString().PadLeft(3, '0') + "U-" + intFrequency.ToString().PadLeft(2, '0');
                }
                else
                {
                    MessageBox.Show(Lorvanex.UI.Properties.Resources.TransducerSetupMessage1);
                    return;
                }

                MainWindow._MainWindow.UserKeyDown(strValue, "tbutserialupstreamtrans2");
            }
        }

        //------------//
        #endregion #transducer2#

        #region #transducer delay#

        private void tbutcwdelaydown_KeyDown(object sender, KeyEventArgs e)
        {
            // The delay fields pass through unformatted. Refresh fills them from floats printed in
            // invariant culture.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutcwdelaydown");
        }

        private void tbutcwdelayup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutcwdelayup");
        }

        private void tbutchirpdelaydown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutchirpdelaydown");
        }

        private void tbutchirpdelayup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutchirpdelayup");
        }

        //------------//
        #endregion #transducer delay#

        #region #transducer installation date#

        private void tbInstallationDate_KeyDown(object sender, KeyEventArgs e)
        {
            // The installation date is forwarded as typed. Refresh fills it by printing a float,
            // so it shows as a plain number.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbInstallationDate");
        }

        //------------//
        #endregion #transducer installation date#
        
        #region #transducer delay2#

        private void tbInstallationDate2_KeyDown(object sender, KeyEventArgs e)
        {
            // The second system's installation-date handler sits in this region but behaves like
            // the first one.
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbInstallationDate2");
        }

        private void tbutcwdelaydown2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutcwdelaydown2");
        }

        private void tbutcwdelayup2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutcwdelayup2");
        }

        private void tbutchirpdelaydown2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutchirpdelaydown2");
        }

        private void tbutchirpdelayup2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) MainWindow._MainWindow.UserKeyDown(sender, "tbutchirpdelayup2");
        }

        //------------//
        #endregion #transducer delay2#

        #region #transducertype#

        private void cbTransducerType_DropDownClosed(object sender, EventArgs e)
        {
            // Passes the current arc.TransducerType together with a setter. The setter takes a
            // float and stores it cast to int, which truncates toward zero, so 2.9 becomes 2.
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TransducerType, "cbTransducerType", delegate(float x) { MainWindow._MainWindow.arc.TransducerType = (int)x; });
        }

        private void cbTransducerType_KeyDown(object sender, KeyEventArgs e)
        {
            // Return in the combo box goes through the same call as closing the drop-down, so a
            // keyboard choice is handled the same way as a mouse choice.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TransducerType, "cbTransducerType", delegate(float x) { MainWindow._MainWindow.arc.TransducerType = (int)x; });
        }

        //------------//
        #endregion #transducertype#

        #region #transducertype2#

        private void cbTransducerType2_DropDownClosed(object sender, EventArgs e)
        {
            // Second-system version, reading and writing arc.TransducerType2 under the key
            // "cbTransducerType2".
            MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TransducerType2, "cbTransducerType2", delegate (float x) { MainWindow._MainWindow.arc.TransducerType2 = (int)x; });
        }

        private void cbTransducerType2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.TransducerType2, "cbTransducerType2", delegate (float x) { MainWindow._MainWindow.arc.TransducerType2 = (int)x; });
        }

        //------------//
        #endregion #transducertype2#

        #region #radtogglebutton#

        private void cbxAGCenabled_Click(object sender, RoutedEventArgs e)
        {
            // The key "rbgcautomatic" is also the name Refresh uses to request the touch-gain
            // block, whose first float sets cbxAGCenabled. The delegate writes the nullable result
            // back into arc.
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxAGCenabled, "rbgcautomatic", delegate(bool? x) { MainWindow._MainWindow.arc.cbxAGCenabled = x; });
        }

        private void cbxAGCenabled2_Click(object sender, RoutedEventArgs e)
        {
            // Second-system toggle, paired with the "rbgcautomatic2" block read in Refresh.
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.cbxAGCenabled2, "rbgcautomatic2", delegate(bool? x) { MainWindow._MainWindow.arc.cbxAGCenabled2 = x; });
        }

        //---------------//
        #endregion #radtogglebutton#

        #endregion controls

        #endregion events

        #region methods

        public void ClearView()
        {
            // Null leaves the AGC toggle with no value, as distinct from false.
            MainWindow._MainWindow.arc.cbxAGCenabled = null;

            // Text fields are emptied rather than set to a number, so no stale device value stays
            // on screen.
            MainWindow._MainWindow.arc.tbgccwupstream = "";
            MainWindow._MainWindow.arc.tbgccwdownstream = "";
            MainWindow._MainWindow.arc.tbgcchirpupstream = "";
            MainWindow._MainWindow.arc.tbgcchirpdownstream = "";

            MainWindow._MainWindow.arc.tbutserialupstreamtrans = "";
            MainWindow._MainWindow.arc.tbutserialdownstreamtrans = "";

            MainWindow._MainWindow.arc.tbutchirpdelayup = "";
            MainWindow._MainWindow.arc.tbutchirpdelaydown = "";
            MainWindow._MainWindow.arc.tbutcwdelayup = "";
            MainWindow._MainWindow.arc.tbutcwdelaydown = "";

            MainWindow._MainWindow.arc.tbagcnoofsamples = "";
            MainWindow._MainWindow.arc.tbagcmaxchirp = "";
            MainWindow._MainWindow.arc.tbagclowlimit = "";

            MainWindow._MainWindow.arc.tbInstallationDate = "";
            // -1 is the value ClearView uses to leave the transducer type unset. Refresh
            // overwrites it with the device's value.
            MainWindow._MainWindow.arc.TransducerType = -1;

            // The second-system fields are cleared unconditionally, regardless of System2Visible.
            MainWindow._MainWindow.arc.cbxAGCenabled2 = null;

            MainWindow._MainWindow.arc.tbgccwupstream2 = "";
            MainWindow._MainWindow.arc.tbgccwdownstream2 = "";
            MainWindow._MainWindow.arc.tbgcchirpupstream2 = "";
            MainWindow._MainWindow.arc.tbgcchirpdownstream2 = "";

            MainWindow._MainWindow.arc.tbutserialupstreamtrans2 = "";
            MainWindow._MainWindow.arc.tbutserialdownstreamtrans2 = "";

            MainWindow._MainWindow.arc.tbutchirpdelayup2 = "";
            MainWindow._MainWindow.arc.tbutchirpdelaydown2 = "";
            MainWindow._MainWindow.arc.tbutcwdelayup2 = "";
            MainWindow._MainWindow.arc.tbutcwdelaydown2 = "";

            MainWindow._MainWindow.arc.tbagcnoofsamples2 = "";
            MainWindow._MainWindow.arc.tbagcmaxchirp2 = "";
            MainWindow._MainWindow.arc.tbagclowlimit2 = "";

            MainWindow._MainWindow.arc.tbInstallationDate2 = "";
            MainWindow._MainWindow.arc.TransducerType2 = -1;
        }

        public void Refresh(bool withBackgroundWorker)
        {
            // With true, the reads run on a BackgroundWorker thread and this method returns before
            // they finish. With false, the caller blocks until every exchange in Refresh is done.
            if (withBackgroundWorker)
            {
                // The worker is disposed right after RunWorkerAsync returns, so nothing here waits
                // for DoWork to complete.
                using (BackgroundWorker bgw = new BackgroundWorker())    // Background worker
                {
                    bgw.DoWork +=
                        (ss, ee) =>
                        {
                            Refresh();
                            return;
                        };
                    // No RunWorkerCompleted handler is attached, so nothing here is told when the
                    // refresh ends.
                    bgw.RunWorkerAsync();
                }
            }
            else
                Refresh();
        }

        private void Refresh()
        {
            // IsBlinking goes true here and back to false at the end, marking the span in which
            // device reads are in progress.
            MainWindow._MainWindow.arc.IsBlinking = true;

            // TextInformation(1) here pairs with TextInformation(0) after the last read.
            CommsManager.Instance.TextInformation(1);

            float Value = -1;

            // The value returned by AnalyzeComStart is kept so that it can be handed to
            // AnalyzeComEnd once all reads are done.
            int intAnalyzeComStart = CommsManager.Instance.AnalyzeComStart();

            #region touchgain

            // touchgain

            string strCommand = CommsManager.Instance.GetModbuxCmdPfx("rbgcautomatic", 3, 5, -1);

            // RBUf is reused for every exchange. Each block checks its length before decoding.
            byte[] RBUf;
            // Asks for 5 values and expects 25 bytes: the floats begin at offset 3, so five 4-byte
            // floats end at byte 23, and two more bytes follow.
            CommsManager.Instance.WriteRead(strCommand, 25, out RBUf);
            // A shorter reply skips the whole block, so the touch-gain fields keep whatever values
            // they had before.
            if (RBUf.Length >= 25)
            {
                // Convert.ToBoolean on a float is true for any nonzero value, so 1.0 enables AGC
                // and 0.0 disables it.
                Value = BitConverter.ToSingle(RBUf, 3);
                MainWindow._MainWindow.arc.cbxAGCenabled = Convert.ToBoolean(Value);

                // The following floats sit 4 bytes apart at offsets 7, 11, 15 and 19. BitConverter
                // reads them in the machine's byte order. Values are printed with InvariantCulture
                // so they always use a dot.
                Value = BitConverter.ToSingle(RBUf, 7);
                MainWindow._MainWindow.arc.tbgccwupstream = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 11);
                MainWindow._MainWindow.arc.tbgccwdownstream = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 15);
                MainWindow._MainWindow.arc.tbgcchirpupstream = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 19);
                MainWindow._MainWindow.arc.tbgcchirpdownstream = Value.ToString(CultureInfo.InvariantCulture);
            }

            // The second touch-gain block is requested only when the second system's controls are
            // visible. Otherwise its arc fields are left untouched.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {

                // Same layout as the first block: 5 values in a 25-byte reply, requested under
                // "rbgcautomatic2".
                strCommand = CommsManager.Instance.GetModbuxCmdPfx("rbgcautomatic2", 3, 5, -1);

                CommsManager.Instance.WriteRead(strCommand, 25, out RBUf);
                if (RBUf.Length >= 25)
                {
                    Value = BitConverter.ToSingle(RBUf, 3);
                    MainWindow._MainWindow.arc.cbxAGCenabled2 = Convert.ToBoolean(Value);

                    Value = BitConverter.ToSingle(RBUf, 7);
                    MainWindow._MainWindow.arc.tbgccwupstream2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 11);
                    MainWindow._MainWindow.arc.tbgccwdownstream2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 15);
                    MainWindow._MainWindow.arc.tbgcchirpupstream2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 19);
                    MainWindow._MainWindow.arc.tbgcchirpdownstream2 = Value.ToString(CultureInfo.InvariantCulture);
                }
            }

            #endregion touchgain

            #region transducer

            // transducer

            strCommand = CommsManager.Instance.GetModbuxCmdPfx("cbTransducerType", 3, 8, -1);

            // Eight values in a 37-byte reply, since 3 + 8 × 4 = 35 and two more bytes follow. The
            // floats sit at offsets 3 through 31, 4 bytes apart.
            CommsManager.Instance.WriteRead(strCommand, 37, out RBUf);
            if (RBUf.Length >= 37)
            {
                Value = BitConverter.ToSingle(RBUf, 3);
                // The cast truncates, so a stored 3.0 becomes type 3.
                MainWindow._MainWindow.arc.TransducerType = (int)Value;

                Value = BitConverter.ToSingle(RBUf, 7);
                // Serial floats use the same whole/fraction split as the key handlers. The
                // upstream value at offset 7 becomes, for example, "012U-34", and the downstream
                // value at offset 11 gets "D-".
                int intTransducer = (int)Math.Floor(Value);
                double doubleFrequency = Value - Math.Floor(Value);
                doubleFrequency = 100 * doubleFrequency;
                doubleFrequency = Math.Round(doubleFrequency);
                int intFrequency = (int)doubleFrequency;
                // InvariantCulture on the int conversions keeps the padded form free of
                // culture-specific signs.
                MainWindow._MainWindow.arc.tbutserialupstreamtrans = intTransducer.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "U-" + intFrequency.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

                Value = BitConverter.ToSingle(RBUf, 11);
                intTransducer = (int)Math.Floor(Value);
                doubleFrequency = Value - Math.Floor(Value);
                doubleFrequency = 100 * doubleFrequency;
                doubleFrequency = Math.Round(doubleFrequency);
                intFrequency = (int)doubleFrequency;
                MainWindow._MainWindow.arc.tbutserialdownstreamtrans = intTransducer.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "D-" + intFrequency.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

                Value = BitConverter.ToSingle(RBUf, 15);
                // The installation date arrives as a float and is shown as its plain invariant
                // number text.
                MainWindow._MainWindow.arc.tbInstallationDate = Value.ToString(CultureInfo.InvariantCulture);

                // The chirp delays are at offsets 19 and 23, and the CW delays at 27 and 31, each
                // going up first and then down.
                Value = BitConverter.ToSingle(RBUf, 19);
                MainWindow._MainWindow.arc.tbutchirpdelayup = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 23);
                MainWindow._MainWindow.arc.tbutchirpdelaydown = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 27);
                MainWindow._MainWindow.arc.tbutcwdelayup = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 31);
                MainWindow._MainWindow.arc.tbutcwdelaydown = Value.ToString(CultureInfo.InvariantCulture);
            }

            // The second transducer block mirrors the first into the "2" fields and is read only
            // while System2Visible is Visible.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                // transducer2

                strCommand = CommsManager.Instance.GetModbuxCmdPfx("cbTransducerType2", 3, 8, -1);

                // Same 8-value, 37-byte exchange as the first transducer block, requested under
                // "cbTransducerType2".
                CommsManager.Instance.WriteRead(strCommand, 37, out RBUf);
                if (RBUf.Length >= 37)
                {
                    Value = BitConverter.ToSingle(RBUf, 3);
                    MainWindow._MainWindow.arc.TransducerType2 = (int)Value;

                    Value = BitConverter.ToSingle(RBUf, 7);
                    // Same serial decomposition as the first system. The results go to the "2"
                    // upstream and downstream fields.
                    int intTransducer = (int)Math.Floor(Value);
                    double doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    doubleFrequency = Math.Round(doubleFrequency);
                    int intFrequency = (int)doubleFrequency;
                    MainWindow._MainWindow.arc.tbutserialupstreamtrans2 = intTransducer.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "U-" + intFrequency.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

                    Value = BitConverter.ToSingle(RBUf, 11);
                    intTransducer = (int)Math.Floor(Value);
                    doubleFrequency = Value - Math.Floor(Value);
                    doubleFrequency = 100 * doubleFrequency;
                    doubleFrequency = Math.Round(doubleFrequency);
                    intFrequency = (int)doubleFrequency;
                    MainWindow._MainWindow.arc.tbutserialdownstreamtrans2 = intTransducer.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "D-" + intFrequency.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');

                    Value = BitConverter.ToSingle(RBUf, 15);
                    MainWindow._MainWindow.arc.tbInstallationDate2 = Value.ToString(CultureInfo.InvariantCulture);

                    Value = BitConverter.ToSingle(RBUf, 19);
                    MainWindow._MainWindow.arc.tbutchirpdelayup2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 23);
                    MainWindow._MainWindow.arc.tbutchirpdelaydown2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 27);
                    MainWindow._MainWindow.arc.tbutcwdelayup2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 31);
                    MainWindow._MainWindow.arc.tbutcwdelaydown2 = Value.ToString(CultureInfo.InvariantCulture);
                }
            }

            #endregion transducer

            #region agc

            // agc

            strCommand = CommsManager.Instance.GetModbuxCmdPfx("tbagcnoofsamples", 3, 4, -1);

            // Four values in a 21-byte reply, since 3 + 4 × 4 = 19 and two more bytes follow.
            CommsManager.Instance.WriteRead(strCommand, 21, out RBUf);
            if (RBUf.Length >= 21)
            {
                // The sample count comes from offset 3. The max chirp and low limit come from
                // offsets 11 and 15, and the float at offset 7 is not read here.
                Value = BitConverter.ToSingle(RBUf, 3);
                MainWindow._MainWindow.arc.tbagcnoofsamples = Value.ToString(CultureInfo.InvariantCulture);

                Value = BitConverter.ToSingle(RBUf, 11);
                MainWindow._MainWindow.arc.tbagcmaxchirp = Value.ToString(CultureInfo.InvariantCulture);
                Value = BitConverter.ToSingle(RBUf, 15);
                MainWindow._MainWindow.arc.tbagclowlimit = Value.ToString(CultureInfo.InvariantCulture);
            }

            // The second-system AGC block is read under the same visibility condition as the other
            // "2" blocks.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {

                // agc2

                strCommand = CommsManager.Instance.GetModbuxCmdPfx("tbagcnoofsamples2", 3, 4, -1);

                // Same 21-byte exchange and the same offsets 3, 11 and 15 as the first AGC block.
                CommsManager.Instance.WriteRead(strCommand, 21, out RBUf);
                if (RBUf.Length >= 21)
                {
                    Value = BitConverter.ToSingle(RBUf, 3);
                    MainWindow._MainWindow.arc.tbagcnoofsamples2 = Value.ToString(CultureInfo.InvariantCulture);

                    Value = BitConverter.ToSingle(RBUf, 11);
                    MainWindow._MainWindow.arc.tbagcmaxchirp2 = Value.ToString(CultureInfo.InvariantCulture);
                    Value = BitConverter.ToSingle(RBUf, 15);
                    MainWindow._MainWindow.arc.tbagclowlimit2 = Value.ToString(CultureInfo.InvariantCulture);
                }
            }

            #endregion agc

            // Clears the blinking flag that was set at the start.
            MainWindow._MainWindow.arc.IsBlinking = false;

            // Sets the text information back with TextInformation(0), the counterpart of the
            // TextInformation(1) call at the start.
            CommsManager.Instance.TextInformation(0);

            // Ends the communication analysis using the value returned by AnalyzeComStart at the
            // start of Refresh.
            CommsManager.Instance.AnalyzeComEnd(intAnalyzeComStart);
        }

        #endregion methods
    }
}
