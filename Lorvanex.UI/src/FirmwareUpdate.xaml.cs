/*
 * Lets the user upgrade the firmware of three device modules (DSP, IO, PT) and reads their
 * installed versions over the comms link. An upload button leads to SelectFile, which pauses data
 * logging and asks for a file. For users who are not Internal, it parses a version from the file
 * name and compares it with the installed version held on MainWindow._MainWindow.arc. Upload then
 * converts the file and sends it on a BackgroundWorker. The Refresh methods fill those same
 * version fields from device registers, and NaN marks a version that is not known.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lorvanex.UI.Properties;
using SharpDX;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    ///     Interaction logic for FirmwareUpdate.xaml
    /// </summary>
    public partial class FirmwareUpdate : UserControl
    {
        /// <summary>
        /// Each value is cast to int and passed to send_byte_data as the module target during an
        /// upload.
        /// </summary>
        private enum FirmwareType
        {
            DSP = 0x14,
            IO = 0x17,
            PT = 0x19,
        }

        /// <summary>
        /// Static handle to the most recently constructed instance, set in the constructor.
        /// </summary>
        public static FirmwareUpdate _FirmwareUpdate;

        /// <summary>
        /// The progress bar, block count and file label start hidden; Upload shows them, and
        /// EnableButtons(true) or ClearView hides them.
        /// </summary>
        public FirmwareUpdate()
        {
            InitializeComponent();
            _FirmwareUpdate = this;
            pbFirmUpdate.Visibility = Visibility.Collapsed;
            BlockCount.Visibility = Visibility.Collapsed;
            FileToLoad.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the installed version for the given module from arc. It returns double.MaxValue
        /// when the text cannot be parsed or the type matches no case. A NaN float comes back as
        /// NaN, because the invariant culture parses "NaN".
        /// </summary>
        private double getFirmwareVersionNumber(FirmwareType firmwareType)
        {
            double fwversion = double.MaxValue;

            switch (firmwareType)
            {
                case FirmwareType.DSP:
                    // The float is formatted and parsed with the invariant culture.
                    if (!double.TryParse(MainWindow._MainWindow.arc.DspVersion.ToString(CultureInfo.InvariantCulture),
                            NumberStyles.Float, CultureInfo.InvariantCulture, out fwversion))
                    {
                        MessageBox.Show(Properties.Resources.FirmwareUpdateMessage1);
                        fwversion = double.MaxValue;
                    }

                    break;
                case FirmwareType.IO:
                    if (!double.TryParse(MainWindow._MainWindow.arc.IoVersion.ToString(CultureInfo.InvariantCulture),
                            NumberStyles.Float, CultureInfo.InvariantCulture, out fwversion))
                    {
                        MessageBox.Show(Properties.Resources.FirmwareUpdateMessage1);
                        fwversion = double.MaxValue;
                    }

                    break;
                case FirmwareType.PT:
                    if (!double.TryParse(MainWindow._MainWindow.arc.PtVersion.ToString(CultureInfo.InvariantCulture),
                            NumberStyles.Float, CultureInfo.InvariantCulture, out fwversion))
                    {
                        MessageBox.Show(Properties.Resources.FirmwareUpdateMessage1);
                        fwversion = double.MaxValue;
                    }

                    break;
            }
            return fwversion;
        }

        /// <summary>
        /// Returns 999 as a sentinel when there are fewer than two digits; SelectFile checks for
        /// it.
        /// </summary>
        private double getFirmwareVersionNumberFromFilename(string fileName)
        {
            // If the name has no 'v', IndexOf gives -1 and the whole name is used. For example,
            // "Ctrl_V3.1" keeps "3.1", which the strip below reduces to "31".
            string StripNumber = fileName.Substring(fileName.IndexOf("v", StringComparison.InvariantCultureIgnoreCase) + 1);
            // Only digits and '-' survive. For example, "_2_05" or ".2.05" becomes "205".
            StripNumber = Regex.Replace(StripNumber, "[^\\-0-9]", "");

            // The dot goes after the first digit, so "205" becomes "2.05" and "31" becomes "3.1";
            // a lone "3" falls to the 999 branch.
            if (StripNumber.Length >= 2)
              StripNumber = StripNumber.Insert(1,".");
            else
            {
              MessageBox.Show(Properties.Resources.FirmwareUpdateMessage2);
              return 999;
            }
            // Double.Parse uses the invariant culture and throws if the result, with its inserted
            // dot and any kept '-', is not a valid number.
            return Double.Parse(StripNumber, CultureInfo.InvariantCulture);
        }
        private void btnUploadDSP_Click(object sender, RoutedEventArgs e)
        {
            SelectFile(FirmwareType.DSP);
        }

        private void btnUploadIO_Click(object sender, RoutedEventArgs e)
        {
            SelectFile(FirmwareType.IO);
        }

        private void btnUploadPT_Click(object sender, RoutedEventArgs e)
        {
            SelectFile(FirmwareType.PT);
        }

        /// <summary>
        /// This module is handled by its own modal dialog, owned by this control's window, instead
        /// of by SelectFile.
        /// </summary>
        private void btnUploadLX_Click(object sender, RoutedEventArgs e)
        {
            new Views.Modals.UploadLXFirmware { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        /// <summary>
        /// Picks a firmware file for a module, checks it against the installed version unless the
        /// user is Internal, and passes it to Upload. Every exit path sets LogOnOff back to true.
        /// </summary>
        private void SelectFile(FirmwareType firmwareType)
        {
            // Data logging is switched off while a file is chosen and set back on however
            // the method ends.
            MainWindow._MainWindow.DataLoggingUserControl.togDataLog.Content = Properties.Resources.FirmwareUpdateMessage3;
            MainWindow._MainWindow.DataLoggingUserControl.LogOnOff = false;

            // All modules default to a .hex filter; for DSP the filter is replaced so that only
            // .ldr files are offered.
            System.Windows.Forms.OpenFileDialog fDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = $@"{Properties.Resources.FirmwareUpdateMessage6} (*.hex)|*.hex",
                RestoreDirectory = true
            };

            if (firmwareType == FirmwareType.DSP)
            {
                fDialog.Filter = $@"{Properties.Resources.FirmwareUpdateMessage4} (*.ldr)|*.ldr";
            }

            if (fDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                MainWindow._MainWindow.DataLoggingUserControl.LogOnOff = true;
                return; //Cancel pressed
            }

            // Only the bare file name is parsed, so digits in folder names or the extension never
            // reach the version.
            string fileName = Path.GetFileNameWithoutExtension(fDialog.FileName);
            bool doConfirm;

            // Internal users skip the version check entirely and upload whatever they picked.
            if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel == License.AccessLevels.Internal)
                doConfirm = false;
            else
            {
                double firmwareVersion = getFirmwareVersionNumberFromFilename(fileName);

                // 999 is the filename-parse failure sentinel. The message has already been shown,
                // so this re-enables data logging and returns.
                if (Math.Abs(firmwareVersion - 999) < MainWindow.Epsilon)
                {
                    MainWindow._MainWindow.DataLoggingUserControl.LogOnOff = true;
                    return; //File name invalid..cancel.
                }

                // An "any value < NaN" comparison is always false, hence the separate IsNaN test
                // below. Example: a file version of 2.05 against an installed 2.10 sets doConfirm.
                double currentVersion = getFirmwareVersionNumber(firmwareType);
                // Confirmation is needed for a downgrade, or when the installed version is unknown
                // (MaxValue or NaN).
                doConfirm = firmwareVersion < currentVersion ||
                            Math.Abs(currentVersion - double.MaxValue) < MainWindow.Epsilon ||
                            double.IsNaN(currentVersion);
            }

            if (doConfirm) //External people only
            {
                // Non-Internal users who reach here get message 5 and no upload takes place.
                if (MainWindow._MainWindow.arc.LoggedOnUserDetails.AccessLevel != License.AccessLevels.Internal )
                {
                    MessageBox.Show(Properties.Resources.FirmwareUpdateMessage5);
                }
                else
                {
                    Upload(firmwareType, fDialog);
                }
            }
            else
            {
                Upload(firmwareType, fDialog);

            }

            // Upload returns once its worker has started, so logging comes back on while the
            // transfer is still running.
            MainWindow._MainWindow.DataLoggingUserControl.LogOnOff = true;
        }

        /// <summary>
        /// Validates the file's extension, converts it with UploadDSP and sends it on a worker
        /// thread. While it runs, the buttons stay disabled and the progress widgets stay visible.
        /// </summary>
        private void Upload(FirmwareType firmwareType, System.Windows.Forms.OpenFileDialog fDialog)
        {
            EnableButtons(false);

            pbFirmUpdate.Visibility = Visibility.Visible;
            BlockCount.Visibility = Visibility.Visible;

            fDialog.FilterIndex = firmwareType == FirmwareType.DSP ? 1 : 2;

            // Each early return calls EnableButtons(true), which also hides the progress widgets
            // shown just above.
            if (firmwareType == FirmwareType.DSP && !fDialog.FileName.EndsWith(".ldr", StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBox.Show(Properties.Resources.FirmwareUpdateMessage7);
                EnableButtons(true);
                return;
            }

            if (firmwareType != FirmwareType.DSP && !fDialog.FileName.EndsWith(".hex", StringComparison.InvariantCultureIgnoreCase))
            {
                MessageBox.Show(Properties.Resources.FirmwareUpdateMessage8);
                EnableButtons(true);
                return;
            }

            string fileName = fDialog.FileName;
            // UploadDSP is given the progress bar so it can report transfer progress on it.
            UploadDSP UDSP = new UploadDSP
            {
                pbStatus = pbFirmUpdate
            };

            // The file is converted to bytes and written out as a binary before anything is sent.
            // DSP images must also pass VerifyBinFile, where -1 means failure.
            UDSP.IntelHexToByte(fileName);
            UDSP.write_bin_file();

            if (firmwareType == FirmwareType.DSP)
            {
                if (UDSP.VerifyBinFile() == -1)
                {
                    MessageBox.Show(Properties.Resources.FirmwareUpdateMessage9);
                    EnableButtons(true);
                    return;
                }
            }

            FileToLoad.Text = $"{Properties.Resources.FirmwareUpdateMessage10} {firmwareType} - {Properties.Resources.FirmwareUpdateMessage11} {fileName}";
            FileToLoad.Visibility = Visibility.Visible;

            // send_byte_data gets the slave id as Int16, the enum value as the module number, and
            // a flag for DSP. Because DoWork runs off the UI thread, re-enabling the buttons goes
            // through Dispatcher.BeginInvoke.
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork +=
                    (ss, ee) =>
                    {
                        UDSP.send_byte_data(Convert.ToInt16(MainWindow._MainWindow.arc.slaveId, CultureInfo.InvariantCulture), (int)firmwareType, firmwareType == FirmwareType.DSP);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            EnableButtons(true);
                        }));

                    };
                bw.RunWorkerCompleted +=
                    (ss, ee) =>
                    {
                        // If send_byte_data throws, DoWork's own re-enable line is skipped. This
                        // handler shows the exception message and re-enables the buttons instead.
                        if (ee.Error != null)
                        {
                            MessageBox.Show(ee.Error.Message);
                            EnableButtons(true);
                        }
                    };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Disabling leaves widget visibility alone; enabling also collapses the progress bar,
        /// block count and file label.
        /// </summary>
        public void EnableButtons(bool state)
        {
            btnUploadDSP.IsEnabled = state;
            btnUploadIO.IsEnabled = state;
            btnUploadPT.IsEnabled = state;
            btnRefreshDSP.IsEnabled = state;
            btnRefreshIO.IsEnabled = state;
            btnRefreshPT.IsEnabled = state;

            if (state)
            {
                pbFirmUpdate.Visibility = Visibility.Collapsed;
                BlockCount.Visibility = Visibility.Collapsed;
                FileToLoad.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// The stored DSP version is set to NaN first, so it reads as unknown until the worker's
        /// read completes. It stays NaN if the reply is short.
        /// </summary>
        private void btnRefreshDSP_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.arc.DspVersion = float.NaN;
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork +=
                    (ss, ee) =>
                    {
                        Refresh(FirmwareType.DSP, "iVersionAppCode_DSP");
                    };
                bw.RunWorkerAsync();
            }
        }

        private void btnRefreshIO_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.arc.IoVersion = float.NaN;
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork +=
                    (ss, ee) =>
                    {
                        Refresh(FirmwareType.IO, "iVersionAppCode_IO");
                    };
                bw.RunWorkerAsync();
            }
        }

        private void btnRefreshPT_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.arc.PtVersion = float.NaN;
            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork +=
                    (ss, ee) =>
                    {
                        Refresh(FirmwareType.PT, "iVersionAppCode_PT");
                    };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Reads one float version register with CommsManager and stores it in the matching arc
        /// field. Calls are paired: IsBlinking true/false, TextInformation(1)/(0), and
        /// AnalyzeComStart/AnalyzeComEnd with the returned value.
        /// </summary>
        private void Refresh(FirmwareType firmwareType, string registerName)
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            // The value returned here must be handed back to AnalyzeComEnd at the end.
            int modulo = CommsManager.Instance.AnalyzeComStart();

            string mbCmdPfx = CommsManager.Instance.GetModbuxCmdPfx(registerName, 3, 1, -1);
            byte[] b;
            // A reply of at least 9 bytes is expected. The four bytes from offset 3 are read as a
            // float in machine byte order; a shorter reply leaves fVal as NaN.
            CommsManager.Instance.WriteRead(mbCmdPfx, 9, out b);
            float fVal = float.NaN;
            if (b.Length >= 9)
            {
                fVal = BitConverter.ToSingle(b, 3);
            }
            switch (firmwareType)
            {
                case FirmwareType.DSP:
                    MainWindow._MainWindow.arc.DspVersion = fVal;
                    break;
                case FirmwareType.IO:
                    MainWindow._MainWindow.arc.IoVersion = fVal;
                    break;
                case FirmwareType.PT:
                    MainWindow._MainWindow.arc.PtVersion = fVal;
                    break;
            }

            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
            CommsManager.Instance.AnalyzeComEnd(modulo);

        }

        /// <summary>
        /// Reads all three versions, either on a BackgroundWorker or on the calling thread.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork +=
                        (ss, ee) =>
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
        /// The three register reads run one after another, each with its own start/end pairing.
        /// </summary>
        private void Refresh()
        {
            Refresh(FirmwareType.DSP, "iVersionAppCode_DSP");
            Refresh(FirmwareType.IO, "iVersionAppCode_IO");
            Refresh(FirmwareType.PT, "iVersionAppCode_PT");
        }

        /// <summary>
        /// Marks all three versions unknown and hides the upload progress widgets, without touching
        /// the buttons.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.DspVersion = float.NaN;
            MainWindow._MainWindow.arc.IoVersion = float.NaN;
            MainWindow._MainWindow.arc.PtVersion = float.NaN;
            pbFirmUpdate.Visibility = Visibility.Collapsed;
            BlockCount.Visibility = Visibility.Collapsed;
            FileToLoad.Visibility = Visibility.Collapsed;
        }
    }
}
