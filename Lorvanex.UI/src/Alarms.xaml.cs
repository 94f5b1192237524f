/*
 * Shows and edits the flowmeter's alarm limits, which are kept in the shared Arc instance of
 * MainWindow._MainWindow and reach the boxes through it. Refresh reads one register block for
 * System 1 and, while Arc.System2Visible is Visible, a second block for System 2, turning each
 * float into invariant-culture text. SetupScreen widens or collapses the System 2 columns from
 * that same flag. ClearView blanks every property that Refresh fills. A limit leaves the screen
 * only when Return is pressed in its box, through MainWindow.UserKeyDown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for Alarms.xaml
    /// </summary>
    // *****************************************************************************
    // Flowmeter alarm limits: flow velocity, velocity of sound, pressure and temperature
    // (10060-10071), and the flow and sound velocity limits of System 2 (20060-20065)
    // *****************************************************************************
    public partial class Alarms : UserControl
    {
        // Constructor
        public Alarms()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // KeyDown event handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by every limit box. Each box is named after its register in ModbusCmds, so the
        /// name is the register written.
        /// </summary>
        private void tbalarms_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return hands the box on; every other key goes on to the TextBox as usual.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        /// <summary>
        /// Called on the UI thread after every register refresh, so the System 2 columns follow
        /// the meter just read. Columns 5 to 7 are the System 2 columns of Alarms.xaml.
        /// </summary>
        public void SetupScreen()
        {
            // A star width of 1 shares the free space with the other star columns, and a width of
            // 0 hides a column without removing it. System2Visible is Visible only when
            // SystemConfiguration % 10 is 3 or 4, so 13 shows the columns and the starting -1
            // hides them (-1 % 10 is -1 in C#).
            GridLength width = (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible) ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            for (int i = 5; i <= 7; i++)
            {
                // Indexing needs dgAlarms to define at least eight columns; with fewer it throws
                // ArgumentOutOfRangeException.
                dgAlarms.ColumnDefinitions[i].Width = width;
            }
        }

        /// <summary>
        /// Blanks both systems, System 2 included even while its columns are hidden; nothing else
        /// in Arc is touched.
        /// </summary>
        public void ClearView()
        {
            MainWindow._MainWindow.arc.tbalarmsfvmax = "";
            MainWindow._MainWindow.arc.tbalarmsfvmin = "";
            MainWindow._MainWindow.arc.tbalarmssvmax = "";
            MainWindow._MainWindow.arc.tbalarmssvmin = "";
            MainWindow._MainWindow.arc.tbalarmsfvmaxchange = "";
            MainWindow._MainWindow.arc.tbalarmssvmaxchange = "";
            MainWindow._MainWindow.arc.tbalarmspressmax = "";
            MainWindow._MainWindow.arc.tbalarmspressmin = "";
            MainWindow._MainWindow.arc.tbalarmstempmax = "";
            MainWindow._MainWindow.arc.tbalarmstempmin = "";

            MainWindow._MainWindow.arc.tbalarmsfvmax2 = "";
            MainWindow._MainWindow.arc.tbalarmsfvmin2 = "";
            MainWindow._MainWindow.arc.tbalarmssvmax2 = "";
            MainWindow._MainWindow.arc.tbalarmssvmin2 = "";
            MainWindow._MainWindow.arc.tbalarmsfvmaxchange2 = "";
            MainWindow._MainWindow.arc.tbalarmssvmaxchange2 = "";
        }

        /// <summary>
        /// When true, the device reads run on a worker thread so the UI thread is not blocked.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            // With true the call returns at once and the reads run on a thread-pool thread; with
            // false the caller waits until every read is done.
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    // The anonymous delegate ignores its arguments and calls the parameterless
                    // overload, so both paths run the same read sequence.
                    bw.DoWork += delegate { Refresh(); };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        //Fill all fields in 'Alarms' screen from the device.
        private void Refresh()
        {
            // AnalyzeComStart and AnalyzeComEnd bracket all reads, and the value returned here
            // must be handed back to AnalyzeComEnd at the end.
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            float val32;
            string cmd;
            byte[] response;
            // Registers 10060 to 10071: 12 floats give 3 + 12 × 4 + 2 = 53 bytes, float k at byte
            // 3 + 4k. Floats 6 and 7 (10066, 10067) are not alarm limits and are skipped.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbalarmsfvmax", 3, 12);
            // A reply shorter than 53 bytes leaves all ten System 1 values as they were: blank
            // after ClearView, or the last good read.
            CommsManager.Instance.WriteRead(cmd, 53, out response);
            if (response.Length >= 53)
            {
                // BitConverter.ToSingle takes the four bytes at the offset in the machine's byte
                // order.
                val32 = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.tbalarmsfvmax = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.tbalarmsfvmin = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.tbalarmssvmax = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.tbalarmssvmin = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 19);
                MainWindow._MainWindow.arc.tbalarmsfvmaxchange = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 23);
                MainWindow._MainWindow.arc.tbalarmssvmaxchange = val32.ToString(CultureInfo.InvariantCulture);
                // Float 8 sits at 3 + 4 × 8 = 35, so floats 8 to 11 give pressure max and min,
                // then temperature max and min.
                val32 = BitConverter.ToSingle(response, 35);
                MainWindow._MainWindow.arc.tbalarmspressmax = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 39);
                MainWindow._MainWindow.arc.tbalarmspressmin = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 43);
                MainWindow._MainWindow.arc.tbalarmstempmax = val32.ToString(CultureInfo.InvariantCulture);
                val32 = BitConverter.ToSingle(response, 47);
                MainWindow._MainWindow.arc.tbalarmstempmin = val32.ToString(CultureInfo.InvariantCulture);
            }

            // System 2 (20060 to 20065): 6 floats give 3 + 24 + 2 = 29 bytes.
            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                // The System 2 block is requested only while its columns show; otherwise its
                // properties keep their last contents.
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbalarmsfvmax2", 3, 6);
                CommsManager.Instance.WriteRead(cmd, 29, out response);
                if (response.Length >= 29)
                {
                    val32 = BitConverter.ToSingle(response, 3);
                    MainWindow._MainWindow.arc.tbalarmsfvmax2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 7);
                    MainWindow._MainWindow.arc.tbalarmsfvmin2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 11);
                    MainWindow._MainWindow.arc.tbalarmssvmax2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 15);
                    MainWindow._MainWindow.arc.tbalarmssvmin2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 19);
                    MainWindow._MainWindow.arc.tbalarmsfvmaxchange2 = val32.ToString(CultureInfo.InvariantCulture);
                    val32 = BitConverter.ToSingle(response, 23);
                    MainWindow._MainWindow.arc.tbalarmssvmaxchange2 = val32.ToString(CultureInfo.InvariantCulture);
                }
            }
            // Closes the session, stops the blink and resets the status text once both blocks are
            // done, whether or not any reply was long enough.
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
        }
    }
}
