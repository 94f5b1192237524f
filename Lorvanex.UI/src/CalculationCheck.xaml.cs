using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for CalculationCheck.xaml
    /// </summary>
    // *****************************************************************************
    // The meter's own calculation check: the check values for chirp and CW upstream and
    // downstream, pressure and temperature, and its enable (10088-10094), with the System 2
    // copies (20088-20094). Not to be confused with CalcCheck, the Zero Cal Box step.
    // *****************************************************************************
    public partial class CalculationCheck : UserControl
    {
        // Constructor
        public CalculationCheck()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // Event Handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by every value box. Each box is named after its register in ModbusCmds, so the
        /// name is the register written.
        /// </summary>
        private void tbCalculationCheck_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        /// <summary>
        /// The enable is a plain bool in the view model, so the "unknown" state of a pending or
        /// failed write shows as off.
        /// </summary>
        private void cbxCCenabled_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.CbxCCenabled, "cbxCCenabled", x => MainWindow._MainWindow.arc.CbxCCenabled = x == true);
        }

        private void cbxCCenabled2_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.ToggleButtonClick(MainWindow._MainWindow.arc.CbxCCenabled2, "cbxCCenabled2", x => MainWindow._MainWindow.arc.CbxCCenabled2 = x == true);
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        public void ClearView()
        {
            MainWindow._MainWindow.arc.Tbchirpmeasup = "";
            MainWindow._MainWindow.arc.Tbchirpmeasdn = "";
            MainWindow._MainWindow.arc.TbCWmeasup = "";
            MainWindow._MainWindow.arc.TbCWmeasdn = "";
            MainWindow._MainWindow.arc.TbCCpressure = "";
            MainWindow._MainWindow.arc.TbCCtemperature = "";
            MainWindow._MainWindow.arc.CbxCCenabled = false;

            MainWindow._MainWindow.arc.Tbchirpmeasup2 = "";
            MainWindow._MainWindow.arc.Tbchirpmeasdn2 = "";
            MainWindow._MainWindow.arc.TbCWmeasup2 = "";
            MainWindow._MainWindow.arc.TbCWmeasdn2 = "";
            MainWindow._MainWindow.arc.TbCCpressure2 = "";
            MainWindow._MainWindow.arc.TbCCtemperature2 = "";
            MainWindow._MainWindow.arc.CbxCCenabled2 = false;
        }

        /// <summary>
        /// When true, the device reads run on a worker thread so the UI thread is not blocked.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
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

        //Fill all fields in 'Calculation Check' screen from the device.
        private void Refresh()
        {
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            float val32;
            string cmd;
            byte[] response;
            // 7 floats give 3 + 28 + 2 = 33 bytes. The formats are those of the register refresh.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbchirpmeasup", 3, 7);
            CommsManager.Instance.WriteRead(cmd, 33, out response);
            if (response.Length >= 33)
            {
                val32 = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.Tbchirpmeasup = val32.ToString("############0.#########");
                val32 = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.Tbchirpmeasdn = val32.ToString("############0.#########");
                val32 = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.TbCWmeasup = val32.ToString("############0.#########");
                val32 = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.TbCWmeasdn = val32.ToString("############0.#########");
                val32 = BitConverter.ToSingle(response, 19);
                MainWindow._MainWindow.arc.TbCCpressure = val32.ToString("#####0.######");
                val32 = BitConverter.ToSingle(response, 23);
                MainWindow._MainWindow.arc.TbCCtemperature = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 27);
                MainWindow._MainWindow.arc.CbxCCenabled = Convert.ToBoolean(val32);
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbchirpmeasup2", 3, 7);
                CommsManager.Instance.WriteRead(cmd, 33, out response);
                if (response.Length >= 33)
                {
                    val32 = BitConverter.ToSingle(response, 3);
                    MainWindow._MainWindow.arc.Tbchirpmeasup2 = val32.ToString("############0.#########");
                    val32 = BitConverter.ToSingle(response, 7);
                    MainWindow._MainWindow.arc.Tbchirpmeasdn2 = val32.ToString("############0.#########");
                    val32 = BitConverter.ToSingle(response, 11);
                    MainWindow._MainWindow.arc.TbCWmeasup2 = val32.ToString("############0.#########");
                    val32 = BitConverter.ToSingle(response, 15);
                    MainWindow._MainWindow.arc.TbCWmeasdn2 = val32.ToString("############0.#########");
                    val32 = BitConverter.ToSingle(response, 19);
                    MainWindow._MainWindow.arc.TbCCpressure2 = val32.ToString("#####0.######");
                    val32 = BitConverter.ToSingle(response, 23);
                    MainWindow._MainWindow.arc.TbCCtemperature2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 27);
                    MainWindow._MainWindow.arc.CbxCCenabled2 = Convert.ToBoolean(val32);
                }
            }
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }
    }
}
