using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for MechanicalSetup.xaml
    /// </summary>
    // *****************************************************************************
    // Pipe and transducer geometry: pipe internal diameter, measured transducer distance and
    // ultrasonic path angle (10023-10025) and theoretical transducer distance (10116, read only),
    // with the System 2 copies (20023-20025, 20116)
    // *****************************************************************************
    public partial class MechanicalSetup : UserControl
    {
        // Constructor
        public MechanicalSetup()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // KeyDown event handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by every box but the read-only theoretical distance. Each box is named after its
        /// register in ModbusCmds, so the name is the register written.
        /// </summary>
        private void tbMechanicalSetup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        public void ClearView()
        {
            MainWindow._MainWindow.arc.PipeInternalDia = "";
            MainWindow._MainWindow.arc.MeasuredTransducerDistance = "";
            MainWindow._MainWindow.arc.UltrasonicPathAngle = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance = "";

            MainWindow._MainWindow.arc.PipeInternalDia2 = "";
            MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = "";
            MainWindow._MainWindow.arc.UltrasonicPathAngle2 = "";
            MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = "";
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

        //Fill all fields in 'Mechanical Setup' screen from the device.
        private void Refresh()
        {
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            RefreshSystem("");
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                RefreshSystem("2");
            }

            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }

        /// <summary>
        /// Reads one system. The System 2 register names are the System 1 names with "2" appended.
        /// </summary>
        private void RefreshSystem(string system)
        {
            float val32;
            string cmd;
            byte[] response;
            // Diameter, distance and angle are 3 consecutive floats: 3 + 12 + 2 = 17 bytes.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbPipeInternalDiameter" + system, 3, 3);
            CommsManager.Instance.WriteRead(cmd, 17, out response);
            if (response.Length >= 17)
            {
                string diameter = BitConverter.ToSingle(response, 3).ToString(CultureInfo.InvariantCulture);
                string distance = BitConverter.ToSingle(response, 7).ToString(CultureInfo.InvariantCulture);
                string angle = BitConverter.ToSingle(response, 11).ToString(CultureInfo.InvariantCulture);
                if (system == "")
                {
                    MainWindow._MainWindow.arc.PipeInternalDia = diameter;
                    MainWindow._MainWindow.arc.MeasuredTransducerDistance = distance;
                    MainWindow._MainWindow.arc.UltrasonicPathAngle = angle;
                }
                else
                {
                    MainWindow._MainWindow.arc.PipeInternalDia2 = diameter;
                    MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = distance;
                    MainWindow._MainWindow.arc.UltrasonicPathAngle2 = angle;
                }
            }

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbTheoreticalTransducerDistance" + system, 3, 1);
            CommsManager.Instance.WriteRead(cmd, 9, out response);
            if (response.Length >= 9)
            {
                val32 = BitConverter.ToSingle(response, 3);
                if (system == "")
                    MainWindow._MainWindow.arc.TheoreticalTransducerDistance = val32.ToString(CultureInfo.InvariantCulture);
                else
                    MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = val32.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
