using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for AveragingMultirangeCalibration.xaml
    /// </summary>
    // *****************************************************************************
    // Multirange calibration: the calibration scale (a) and offset (b) of up to three velocity
    // ranges (10084, 10166, 10192-10194), the velocities that bound the ranges (10196-10199) and
    // the multirange enable (10191). No view model property holds these registers, so the screen
    // reads them itself each time it is shown and writes them into its own boxes.
    // *****************************************************************************
    public partial class AveragingMultirangeCalibration : UserControl
    {
        // Constructor
        public AveragingMultirangeCalibration()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // Event Handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by every value box. Each box is named after its register in ModbusCmds, so the
        /// name is the register written. The box then shows the value read back.
        /// </summary>
        private void tbAveraging_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        /// <summary>
        /// The callback can run on a worker thread, so the toggle is set through the Dispatcher.
        /// </summary>
        private void cbxmultirangeset_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(cbxmultirangeset.IsChecked, "cbxmultirangeset", x => Dispatcher.BeginInvoke((Action)(() => cbxmultirangeset.IsChecked = x)));
        }

        /// <summary>
        /// Each time the screen is shown its registers are read again. In demo mode there is no
        /// device to read.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible || MainWindow._MainWindow.arc.IsDemoMode)
                return;

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) => { ee.Result = ReadRegisters(); };
                bw.RunWorkerCompleted += (ss, ee) => { ShowRegisters((float[])ee.Result); };
                bw.RunWorkerAsync();
            }
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        /// <summary>
        /// Returns the values in the order of the boxes in ShowRegisters; a value whose read
        /// failed is NaN.
        /// </summary>
        private float[] ReadRegisters()
        {
            float[] values = new float[10];
            for (int i = 0; i < values.Length; i++)
                values[i] = float.NaN;

            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            string cmd;
            byte[] response;
            // First range scale (10084) and offset (10166): one float each, 9 bytes.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangea", 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out response);
            if (response.Length >= 9)
                values[0] = BitConverter.ToSingle(response, 3);

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb", 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out response);
            if (response.Length >= 9)
                values[1] = BitConverter.ToSingle(response, 3);

            // Registers 10191 to 10199: 9 floats give 3 + 36 + 2 = 41 bytes, float k at byte
            // 3 + 4k. Float 4 (10195) is not on this screen and is skipped.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbxmultirangeset", 3, 9);
            CommsManager.Instance.WriteRead(cmd, 41, out response);
            if (response.Length >= 41)
            {
                values[2] = BitConverter.ToSingle(response, 7);
                values[3] = BitConverter.ToSingle(response, 11);
                values[4] = BitConverter.ToSingle(response, 15);
                values[5] = BitConverter.ToSingle(response, 23);
                values[6] = BitConverter.ToSingle(response, 27);
                values[7] = BitConverter.ToSingle(response, 31);
                values[8] = BitConverter.ToSingle(response, 35);
                values[9] = BitConverter.ToSingle(response, 3);
            }
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
            return values;
        }

        /// <summary>
        /// Runs on the UI thread. A box whose read failed is left empty, and the toggle is left
        /// unset.
        /// </summary>
        private void ShowRegisters(float[] values)
        {
            TextBox[] boxes = { tbmwcfirstrangea, tbmwcfirstrangeb, tbmwcsecondrangea, tbmwcsecondrangeb, tbmwcthirdrangea,
                                tbvrstartvelv0, tbvrfirstrangev1, tbvrsecondrangev2, tbvrendingvelvend };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Text = float.IsNaN(values[i]) ? "" : values[i].ToString(CultureInfo.InvariantCulture);
            }
            cbxmultirangeset.IsChecked = float.IsNaN(values[9]) ? (bool?)null : Convert.ToBoolean(values[9]);
        }
    }
}
