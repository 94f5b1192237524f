/*
 * Provides a dual-channel setup panel whose handlers read and write device settings through the
 * CommsManager singleton and push the results into the shared MainWindow._MainWindow.arc object.
 * Refresh reads the system configuration and the pipe internal diameter from the device, and the
 * diameter text box converts the diameter into a calculated tips distance. The two button handlers
 * send pairs of write commands on a BackgroundWorker. The second command of a pair goes out only
 * after the first succeeds, and each command gets at most two attempts. While a button's work
 * runs, its caption reads "Wait", and the Dispatcher puts the original caption back afterwards.
 */
using Lorvanex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for DualSetup.xaml
    /// </summary>
    public partial class DualSetup : UserControl
    {
        public DualSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the configuration combo box closes. A closed drop-down with nothing selected
        /// does nothing.
        /// </summary>
        private void cbSystemConfiguration_DropDownClosed(object sender, EventArgs e)
        {
            if (cbSystemConfiguration.SelectedItem == null) return;

            // If the selected item is not a KeyValuePair<int, string>, the cast gives null and
            // GetValueOrDefault turns the key into 0.
            var selected = (cbSystemConfiguration.SelectedItem as KeyValuePair<int, string>?).GetValueOrDefault().Key;

            // The value is reset to -1 before the call, so if the callback passed to
            // UserDropDownClosed never runs, SystemConfiguration stays -1 instead of keeping the
            // old selection.
            MainWindow._MainWindow.arc.SystemConfiguration = -1;
            MainWindow._MainWindow.UserDropDownClosed(selected, "iSystemConfiguration", delegate (float x) { MainWindow._MainWindow.arc.SystemConfiguration = (int)x; });
        }

        void UnblockDefaultDualSwitch_Click(object sender, RoutedEventArgs e)
        {
            // The default button is enabled only while the toggle is checked. A null IsChecked
            // (indeterminate) counts as unchecked.
            bSetDualDefault.IsEnabled = ((sender as Telerik.Windows.Controls.RadToggleButton).IsChecked == true) ? true : false;
        }

        void UnblockCopyConfigurationSwitch_Click(object sender, RoutedEventArgs e)
        {
            // This works the same way as the default-switch handler, but gates the copy button.
            bCopyCh1toCh2.IsEnabled = ((sender as Telerik.Windows.Controls.RadToggleButton).IsChecked == true) ? true : false;
        }

        void TbInnerDiameter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The distance is cleared first, so no earlier result lingers while the new text is
            // parsed.
            MainWindow._MainWindow.arc.CalculatedTipsDistance = "";
            float dia;
            // The input, as Refresh writes it or as typed with '.' or ',', is parsed and the
            // result is written with the invariant culture.
            if(float.TryParse(((TextBox)sender).Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out dia))
            {
                // The result is 2·√2·√(R² − H²), with R half and H a quarter of the diameter. For
                // an input of 100: R=50 and H=25, so R² − H² = 1875, its square root is 43.30,
                // doubled gives 86.60, and times √2 gives about 122.47.
                double R = dia / 2;
                double H = dia / 4;
                double root2 = Math.Sqrt(2);
                double pow = R * R - H * H;
                pow = Math.Sqrt(pow);
                pow *= 2;
                pow *= root2;
                MainWindow._MainWindow.arc.CalculatedTipsDistance = pow.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Text that does not parse shows this marker in place of a number.
                MainWindow._MainWindow.arc.CalculatedTipsDistance = "wrong input";
            }
        }

        void bCopyCh1toCh2_Click(object sender, RoutedEventArgs e)
        {
            // The caption is saved here so the worker can put it back once both commands finish.
            var text = (sender as Telerik.Windows.Controls.RadButton).Content;
            (sender as Telerik.Windows.Controls.RadButton).Content = "Wait";
            int numberOfTries = 2;

            using (BackgroundWorker bgw = new BackgroundWorker())
            {
                bgw.DoWork += delegate (object ss, DoWorkEventArgs ee)
                {
                    int counter = 0;

                    var str = "4";
                    var cmd = CommsManager.Instance.GetModbuxCmdPfx("iTestMode", 0x10, 1, str);
                    bool isSuccess;
                    byte[] buffer;
                    do
                    {
                        isSuccess = false;
                        counter++;
                        // A reply counts as successful only if it is longer than two bytes and its
                        // second byte equals 0x10, the function value the command was built with.
                        // A shorter reply is a failed attempt.
                        CommsManager.Instance.WriteRead(cmd, 8, out buffer);
                        if (buffer.Length > 2)
                        {
                            isSuccess = (buffer[1] == 0x10);
                        }

                    } while (!isSuccess && counter < numberOfTries);

                    // The second command is sent only after the first is acknowledged. If the
                    // first fails, the user sees the error message and the second is never sent.
                    if (isSuccess)
                    {
                        counter = 0;
                        str = "9876";
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("iFactoryConfig", 0x10, 1, str);

                        do
                        {
                            isSuccess = false;
                            counter++;
                            CommsManager.Instance.WriteRead(cmd, 8, out buffer);
                            if (buffer.Length > 2)
                            {
                                isSuccess = (buffer[1] == 0x10);
                            }

                        } while (!isSuccess && counter < numberOfTries);
                    }
                    if (!isSuccess) MessageBox.Show(Lorvanex.UI.Properties.Resources.DualSetupMessage1);
                    // DoWork runs off the UI thread, so the caption is restored through the
                    // Dispatcher. This happens whether the commands succeeded or failed.
                    Dispatcher.BeginInvoke(new Action(() => (sender as Telerik.Windows.Controls.RadButton).Content = text), new object[] { });
                };
                bgw.RunWorkerAsync();
            }
        }

        void bSetDualDefault_Click(object sender, RoutedEventArgs e)
        {
            var text = (sender as Telerik.Windows.Controls.RadButton).Content;
            (sender as Telerik.Windows.Controls.RadButton).Content = "Wait";
            int numberOfTries = 2;

            using (BackgroundWorker bgw = new BackgroundWorker())
            {
                bgw.DoWork += delegate (object ss, DoWorkEventArgs ee)
                {
                    int counter = 0;

                    var str = "1000";
                    var cmd = CommsManager.Instance.GetModbuxCmdPfx("tbuschirpsamplerate2", 0x10, 1, str);
                    bool isSuccess;
                    byte[] buffer;
                    do
                    {
                        isSuccess = false;
                        counter++;
                        // Success here means reading the value back, not checking the echo.
                        // Verify's result is stored in arc and must equal the written string
                        // "1000" exactly.
                        CommsManager.Instance.WriteRead(cmd, 8, out buffer);
                        MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = "";
                        MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = CommsManager.Instance.Verify("tbuschirpsamplerate2", 3, 1, str);
                        isSuccess = (MainWindow._MainWindow.arc.Tbuschirpsamplerate2 == str);

                    } while (!isSuccess && counter < numberOfTries);

                    if (isSuccess)
                    {
                        counter = 0;
                        str = "1";
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("cbResolution2", 0x10, 1, str);
                        do
                        {
                            isSuccess = false;
                            counter++;
                            CommsManager.Instance.WriteRead(cmd, 8, out buffer);
                            var verified = CommsManager.Instance.Verify("cbResolution2", 3, 1, str);
                                int res;

                            
                            // A read-back that is not an integer becomes -1. That can never equal
                            // "1", so the attempt counts as failed and is retried while tries
                            // remain.
                            if (int.TryParse(verified, out res))
                            {
                                MainWindow._MainWindow.arc.Resolution2 = res;
                            }
                            else
                            {
                                MainWindow._MainWindow.arc.Resolution2 = -1;
                            }

                            isSuccess = (MainWindow._MainWindow.arc.Resolution2.ToString() == str);

                        } while (!isSuccess && counter < numberOfTries);
                    }
                    if (!isSuccess) MessageBox.Show(Lorvanex.UI.Properties.Resources.DualSetupMessage1);
                    Dispatcher.BeginInvoke(new Action(() => (sender as Telerik.Windows.Controls.RadButton).Content = text), new object[] { });
                };
                bgw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Resets the configuration to -1 and empties the diameter box. Emptying the box makes the
        /// diameter handler report "wrong input" for the tips distance.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.SystemConfiguration = -1;
            tbInnerDiameter.Text = "";
        }
        /// <summary>
        /// With true, the device is queried on a BackgroundWorker so the caller is not blocked.
        /// With false, the query runs on the calling thread.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bgw = new BackgroundWorker())
                {
                    bgw.DoWork += delegate (object ss, DoWorkEventArgs ee)
                    {
                        Refresh();
                    };
                    bgw.RunWorkerAsync();
                }
            }
            else
            {
                    Refresh();
            }
        }

        private void Refresh()
        {
            // IsBlinking stays true for the whole query and is cleared before AnalyzeComEnd.
            MainWindow._MainWindow.arc.IsBlinking = true;

            CommsManager.Instance.TextInformation(1);

            float dummy;
            // The value returned here must be handed back to AnalyzeComEnd at the end, so the two
            // calls stay paired.
            int isQueriedFromOtherThread = CommsManager.Instance.AnalyzeComStart();
            var cmd = CommsManager.Instance.GetModbuxCmdPfx("iSystemConfiguration", 3, 1, -1);
            byte[] buffer;
            CommsManager.Instance.WriteRead(cmd, 9, out buffer);
            // Each reply is read as a float from bytes 3–6 using the machine's byte order. A reply
            // shorter than nine bytes leaves the existing arc value unchanged.
            if (buffer.Length >= 9)
            {
                dummy = BitConverter.ToSingle(buffer, 3);
                MainWindow._MainWindow.arc.SystemConfiguration = (int)dummy;
            }

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPipeInternalDiameter", 3, 1, -1);
            CommsManager.Instance.WriteRead(cmd, 9, out buffer);
            if (buffer.Length >= 9)
            {
                dummy = BitConverter.ToSingle(buffer, 3);
                // The invariant culture writes a '.' decimal point, which is the form
                // TbInnerDiameter_TextChanged parses.
                MainWindow._MainWindow.arc.PipeInternalDia = dummy.ToString(CultureInfo.InvariantCulture);

                // This method can run on a worker thread, so the text box is set through the
                // Dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    tbInnerDiameter.Text = MainWindow._MainWindow.arc.PipeInternalDia;
                }), new object[] { });

            }

            MainWindow._MainWindow.arc.IsBlinking = false;

            CommsManager.Instance.AnalyzeComEnd(isQueriedFromOtherThread);
        }

    }
}
