using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for InputCurrentLoopCalibration.xaml
    /// </summary>
    // *****************************************************************************
    // Calibration of the pressure and temperature current loop inputs: the measured loop
    // currents (4028, 4029) and the offset and scale of each input (4058-4061)
    // *****************************************************************************
    public partial class InputCurrentLoopCalibration : UserControl
    {
        // Constructor
        public InputCurrentLoopCalibration()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // Event Handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by the offset and scale boxes. Each box is named after its register in
        /// ModbusCmds, so the name is the register written.
        /// </summary>
        private void tbInputCurrentLoop_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        /// <summary>
        /// Reads the loop currents and the calibration again, e.g. after the current applied to
        /// an input has been changed. In demo mode there is no device to read.
        /// </summary>
        private void bRead_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow._MainWindow.arc.IsDemoMode)
                return;

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += delegate { Refresh(); };
                bw.RunWorkerAsync();
            }
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        private void Refresh()
        {
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            string cmd;
            byte[] response;
            // Pressure and temperature loop currents: 2 floats give 3 + 8 + 2 = 13 bytes.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("iCL_Prs1", 3, 2);
            CommsManager.Instance.WriteRead(cmd, 13, out response);
            if (response.Length >= 13)
            {
                MainWindow._MainWindow.arc.TbClPrs1 = BitConverter.ToSingle(response, 3).ToString("##0.000");
                MainWindow._MainWindow.arc.TbClTmp1 = BitConverter.ToSingle(response, 7).ToString("##0.000");
            }

            // Offset and scale of pressure, then of temperature: 4 floats give 21 bytes.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPressureInputOffset", 3, 4);
            CommsManager.Instance.WriteRead(cmd, 21, out response);
            if (response.Length >= 21)
            {
                MainWindow._MainWindow.arc.PressureInputOffset = BitConverter.ToSingle(response, 3).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.PressureInputScale = BitConverter.ToSingle(response, 7).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.TemperatureInputOffset = BitConverter.ToSingle(response, 11).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.TemperatureInputScale = BitConverter.ToSingle(response, 15).ToString(CultureInfo.InvariantCulture);
            }
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }
    }
}
