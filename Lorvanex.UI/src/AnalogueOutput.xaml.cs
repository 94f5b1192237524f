/*
 * Reads and edits the six current loop outputs, which are kept in the shared Arc instance of
 * MainWindow._MainWindow. SetupScreen supplies the items of the six variable combos: the HART
 * variable choices plus each output's own test value register. Refresh reads three register blocks
 * in turn (variables, ranges and test values; offsets and scales; the enable word) and stores them
 * in Arc, and ClearView resets the same properties. Edits leave through
 * MainWindow.UserDropDownClosed, MainWindow.UserKeyDown and CommsManager.WriteOutputEnable, each
 * picked by the name of the control that fired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for AnalogueOutput.xaml
    /// </summary>
    // *****************************************************************************
    // The six 4-20 mA current loop outputs: output variable (3006-3011), 20 mA and 4 mA range
    // values (3012-3023), test values (3024-3029), offset and scale (5020-5031) and the output
    // enables (bits 10 to 15 of 5050)
    // *****************************************************************************
    public partial class AnalogueOutput : UserControl
    {
        // Constructor
        public AnalogueOutput()
        {
            InitializeComponent();
        }

        // *****************************************************************************
        // Event Handlers
        // *****************************************************************************
        /// <summary>
        /// Shared by the six output variable combos. SelectedValue is bound to the aoutN_selected
        /// property, which holds the register number the output carries.
        /// </summary>
        private void cbanalogoutvalue_DropDownClosed(object sender, EventArgs e)
        {
            // The sender's name picks the output. Each case passes the current Arc value, the
            // combo's name and a setter for that same Arc property, so the callee can read and
            // store back the value of the output that fired. A name with no case does nothing.
            switch (((RadComboBox)sender).Name)
            {
                case "cbanalogout1value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout1_selected, "cbanalogout1value", delegate (float x) { MainWindow._MainWindow.arc.aout1_selected = x; }); break;
                case "cbanalogout2value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout2_selected, "cbanalogout2value", delegate (float x) { MainWindow._MainWindow.arc.aout2_selected = x; }); break;
                case "cbanalogout3value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout3_selected, "cbanalogout3value", delegate (float x) { MainWindow._MainWindow.arc.aout3_selected = x; }); break;
                case "cbanalogout4value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout4_selected, "cbanalogout4value", delegate (float x) { MainWindow._MainWindow.arc.aout4_selected = x; }); break;
                case "cbanalogout5value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout5_selected, "cbanalogout5value", delegate (float x) { MainWindow._MainWindow.arc.aout5_selected = x; }); break;
                case "cbanalogout6value": MainWindow._MainWindow.UserDropDownClosed(MainWindow._MainWindow.arc.aout6_selected, "cbanalogout6value", delegate (float x) { MainWindow._MainWindow.arc.aout6_selected = x; }); break;
            }
        }

        /// <summary>
        /// Lets a keyboard user commit a combo choice without opening and closing the drop-down.
        /// </summary>
        private void cbanalogoutvalue_KeyDown(object sender, KeyEventArgs e)
        {
            // Return runs the same path as closing the drop-down and passes the KeyEventArgs on as
            // the EventArgs.
            if (e.Key == Key.Return)
                cbanalogoutvalue_DropDownClosed(sender, e);
        }

        /// <summary>
        /// Shared by every range, test value, offset and scale box. Each box is named after its
        /// register in ModbusCmds, so the name is the register written.
        /// </summary>
        private void tbanalogout_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return hands the box on; other keys reach the TextBox as usual.
            if (e.Key == Key.Return)
                MainWindow._MainWindow.UserKeyDown(sender, ((TextBox)sender).Name);
        }

        // *****************************************************************************
        // Click event handling routines
        // *****************************************************************************
        private void cbxCLEnabled_Click(object sender, RoutedEventArgs e)
        {
            // Output n's toggle passes the label "CLn" and Arc's cbxCLnEnabled. That value is null
            // until the enable word has been read since the last ClearView.
            switch (((RadToggleButton)sender).Name)
            {
                case "cbxCL1Enabled": CommsManager.Instance.WriteOutputEnable("CL1", MainWindow._MainWindow.arc.cbxCL1Enabled); break;
                case "cbxCL2Enabled": CommsManager.Instance.WriteOutputEnable("CL2", MainWindow._MainWindow.arc.cbxCL2Enabled); break;
                case "cbxCL3Enabled": CommsManager.Instance.WriteOutputEnable("CL3", MainWindow._MainWindow.arc.cbxCL3Enabled); break;
                case "cbxCL4Enabled": CommsManager.Instance.WriteOutputEnable("CL4", MainWindow._MainWindow.arc.cbxCL4Enabled); break;
                case "cbxCL5Enabled": CommsManager.Instance.WriteOutputEnable("CL5", MainWindow._MainWindow.arc.cbxCL5Enabled); break;
                case "cbxCL6Enabled": CommsManager.Instance.WriteOutputEnable("CL6", MainWindow._MainWindow.arc.cbxCL6Enabled); break;
            }
        }

        // *****************************************************************************
        // Helper functions
        // *****************************************************************************
        public void ClearView()
        {
            // Resets all 42 values of this screen: 6 selections, 12 range values, 6 test values,
            // 12 offsets and scales, and 6 enables.
            MainWindow._MainWindow.arc.aout1_selected = -1;
            MainWindow._MainWindow.arc.aout2_selected = -1;
            MainWindow._MainWindow.arc.aout3_selected = -1;
            MainWindow._MainWindow.arc.aout4_selected = -1;
            MainWindow._MainWindow.arc.aout5_selected = -1;
            MainWindow._MainWindow.arc.aout6_selected = -1;

            MainWindow._MainWindow.arc.tbanalogout1range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout1range4ma = "";
            MainWindow._MainWindow.arc.tbanalogout2range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout2range4ma = "";
            MainWindow._MainWindow.arc.tbanalogout3range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout3range4ma = "";
            MainWindow._MainWindow.arc.tbanalogout4range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout4range4ma = "";
            MainWindow._MainWindow.arc.tbanalogout5range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout5range4ma = "";
            MainWindow._MainWindow.arc.tbanalogout6range20ma = "";
            MainWindow._MainWindow.arc.tbanalogout6range4ma = "";

            MainWindow._MainWindow.arc.tbanalogout1testvalue = "";
            MainWindow._MainWindow.arc.tbanalogout2testvalue = "";
            MainWindow._MainWindow.arc.tbanalogout3testvalue = "";
            MainWindow._MainWindow.arc.tbanalogout4testvalue = "";
            MainWindow._MainWindow.arc.tbanalogout5testvalue = "";
            MainWindow._MainWindow.arc.tbanalogout6testvalue = "";

            MainWindow._MainWindow.arc.tbanalogouto1offset = "";
            MainWindow._MainWindow.arc.tbanalogouto1scale = "";
            MainWindow._MainWindow.arc.tbanalogouto2offset = "";
            MainWindow._MainWindow.arc.tbanalogouto2scale = "";
            MainWindow._MainWindow.arc.tbanalogouto3offset = "";
            MainWindow._MainWindow.arc.tbanalogouto3scale = "";
            MainWindow._MainWindow.arc.tbanalogouto4offset = "";
            MainWindow._MainWindow.arc.tbanalogouto4scale = "";
            MainWindow._MainWindow.arc.tbanalogouto5offset = "";
            MainWindow._MainWindow.arc.tbanalogouto5scale = "";
            MainWindow._MainWindow.arc.tbanalogouto6offset = "";
            MainWindow._MainWindow.arc.tbanalogouto6scale = "";

            // The enables stay null until Refresh gets a reply of at least 9 bytes for the enable
            // word.
            MainWindow._MainWindow.arc.cbxCL1Enabled = null;
            MainWindow._MainWindow.arc.cbxCL2Enabled = null;
            MainWindow._MainWindow.arc.cbxCL3Enabled = null;
            MainWindow._MainWindow.arc.cbxCL4Enabled = null;
            MainWindow._MainWindow.arc.cbxCL5Enabled = null;
            MainWindow._MainWindow.arc.cbxCL6Enabled = null;
        }

        public void Refresh(bool withBackgroundWorker)
        {
            // With true the reads run on a thread-pool thread and the call returns at once; with
            // false the caller waits for all three blocks.
            if (withBackgroundWorker)
            {
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    // The delegate ignores its arguments and runs the parameterless overload, so
                    // both paths read the same blocks in the same order.
                    bw.DoWork += delegate { Refresh(); };
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                Refresh();
            }
        }

        //Fill all fields in 'Analogue Outputs' screen from the device.
        private void Refresh()
        {
            // The value AnalyzeComStart returns must be handed back to AnalyzeComEnd after the
            // last read.
            int functionCode = CommsManager.Instance.AnalyzeComStart();
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1); // Synchronizing with the device....

            // Both variables are reused for all three blocks; each WriteRead replaces response
            // before it is checked.
            string cmd;
            byte[] response;
            // Registers 3006 to 3029: 24 floats give 3 + 96 + 2 = 101 bytes, float k at byte
            // 3 + 4k. Floats 0-5 are the output variables, 6-17 the 20 mA/4 mA pairs, 18-23 the
            // test values.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbanalogout1value", 3, 24);
            CommsManager.Instance.WriteRead(cmd, 101, out response);
            // A reply shorter than 101 bytes leaves all 24 values of this block as they were.
            if (response.Length >= 101)
            {
                // The selections are stored as raw floats, not text, because aoutN_selected is a
                // float, like the regVal of the combo items.
                MainWindow._MainWindow.arc.aout1_selected = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.aout2_selected = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.aout3_selected = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.aout4_selected = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.aout5_selected = BitConverter.ToSingle(response, 19);
                MainWindow._MainWindow.arc.aout6_selected = BitConverter.ToSingle(response, 23);

                // Output n's 20 mA value is float 6 + 2(n - 1), at byte 27 + 8(n - 1), and its 4
                // mA value is the next float. Output 3 therefore gives bytes 43 and 47.
                MainWindow._MainWindow.arc.tbanalogout1range20ma = BitConverter.ToSingle(response, 27).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout1range4ma = BitConverter.ToSingle(response, 31).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout2range20ma = BitConverter.ToSingle(response, 35).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout2range4ma = BitConverter.ToSingle(response, 39).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout3range20ma = BitConverter.ToSingle(response, 43).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout3range4ma = BitConverter.ToSingle(response, 47).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout4range20ma = BitConverter.ToSingle(response, 51).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout4range4ma = BitConverter.ToSingle(response, 55).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout5range20ma = BitConverter.ToSingle(response, 59).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout5range4ma = BitConverter.ToSingle(response, 63).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout6range20ma = BitConverter.ToSingle(response, 67).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout6range4ma = BitConverter.ToSingle(response, 71).ToString(CultureInfo.InvariantCulture);

                // Test value n is float 17 + n, at byte 75 + 4(n - 1). Output 6 gives 95, the last
                // float, which ends at byte 98 ahead of the two trailing bytes.
                MainWindow._MainWindow.arc.tbanalogout1testvalue = BitConverter.ToSingle(response, 75).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout2testvalue = BitConverter.ToSingle(response, 79).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout3testvalue = BitConverter.ToSingle(response, 83).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout4testvalue = BitConverter.ToSingle(response, 87).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout5testvalue = BitConverter.ToSingle(response, 91).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogout6testvalue = BitConverter.ToSingle(response, 95).ToString(CultureInfo.InvariantCulture);
            }

            // Registers 5020 to 5031: offset and scale per output, 12 floats = 53 bytes.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbanalogouto1offset", 3, 12);
            CommsManager.Instance.WriteRead(cmd, 53, out response);
            // A short reply leaves all twelve offsets and scales unchanged, separately from the
            // outcome of the first block.
            if (response.Length >= 53)
            {
                MainWindow._MainWindow.arc.tbanalogouto1offset = BitConverter.ToSingle(response, 3).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto1scale = BitConverter.ToSingle(response, 7).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto2offset = BitConverter.ToSingle(response, 11).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto2scale = BitConverter.ToSingle(response, 15).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto3offset = BitConverter.ToSingle(response, 19).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto3scale = BitConverter.ToSingle(response, 23).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto4offset = BitConverter.ToSingle(response, 27).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto4scale = BitConverter.ToSingle(response, 31).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto5offset = BitConverter.ToSingle(response, 35).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto5scale = BitConverter.ToSingle(response, 39).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto6offset = BitConverter.ToSingle(response, 43).ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.tbanalogouto6scale = BitConverter.ToSingle(response, 47).ToString(CultureInfo.InvariantCulture);
            }

            // The output enable word (5050); RefreshFunc decodes its bits into the enable toggles.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbxoutputenable", 3, 1);
            // A count of one gives one float: 3 + 4 + 2 = 9 bytes.
            CommsManager.Instance.WriteRead(cmd, 9, out response);
            // Below 9 bytes the enable toggles keep their values, which are null after ClearView.
            if (response.Length >= 9)
            {
                // The word arrives as a float, like every other value read here, and is passed on
                // undecoded.
                RefreshFunc.RefreshOutputEnable(BitConverter.ToSingle(response, 3));
            }
            // Runs whether or not any block came back in full, so the session is always closed
            // once it is opened.
            CommsManager.Instance.AnalyzeComEnd(functionCode);
            MainWindow._MainWindow.arc.IsBlinking = false;
            // Resets the status text that TextInformation(1) set at the start.
            CommsManager.Instance.TextInformation(0);
        }

        /// <summary>
        /// Fills the six output variable combos. Each item pairs a register number (regVal, what
        /// the output register stores) with its name; the list is that of the HART variables
        /// (OtherOutputs.OutputVariables), and each output also offers its own test value register
        /// (3024 for output 1 to 3029 for output 6), which is the meter's default.
        /// </summary>
        public void SetupScreen()
        {
            // The array order gives index n to output n + 1, which the test value register below
            // depends on.
            RadComboBox[] combos = { cbanalogout1value, cbanalogout2value, cbanalogout3value, cbanalogout4value, cbanalogout5value, cbanalogout6value };
            for (int n = 0; n < combos.Length; n++)
            {
                // OutputVariables is called once per combo and the test entry is added to the list
                // it returns; if every call returned the same list, each pass would add one more
                // Test Value entry to it.
                List<Arc.aout> variables = OtherOutputs.OutputVariables();
                // n = 0 gives 3024 for output 1, and n = 5 gives 3029 for output 6.
                variables.Add(new Arc.aout { regVal = 3024 + n, measure = "Test Value" });
                // Assigning ItemsSource replaces any earlier items, so repeated calls do not stack
                // entries on a combo.
                combos[n].ItemsSource = variables;
            }
        }
    }
}
