/*
 * Validates an address and a register count typed into text boxes, then runs a device exchange
 * through the shared CommsManager Instance on a BackgroundWorker. Read sends a code 3 command and
 * lists each returned register. Write first sends a code 16 command carrying the typed value, then
 * does the same code 3 read-back and listing. Both handlers disable both buttons through the
 * dispatcher and set arc's blinking flag while the exchange runs, stamp arc's PCDateTime, and
 * re-enable the buttons and fill tbReadRegisters when done.
 */
using Lorvanex.UI.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using static Lorvanex.UI.CommsManager;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for RegisterEditor.xaml
    /// </summary>
    public partial class RegisterEditor : UserControl
    {
        public RegisterEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads 1 to 25 consecutive registers starting at the typed address and shows each as an
        /// "address:\tvalue" line in tbReadRegisters.
        /// </summary>
        private void bRead_Click(object sender, RoutedEventArgs e)
        {
            int addressToRead = 0, registerNumber = 0;
            int maxRegNumber = 25;
            string address = tbReadAddress.Text;
            string registerNumberText = tbRegNumberRead.Text;
            string textToDisplay = "";
            // A non-numeric address stops here before any work is queued, so the buttons and the
            // blinking flag are left untouched.
            if (!int.TryParse(address, out addressToRead))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage9);
                return;
            }
            if (!int.TryParse(registerNumberText, out registerNumber))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage2 + " " + maxRegNumber.ToString());
                return;
            }

            // A count that does not parse and a count outside 1..maxRegNumber show the same
            // message with the limit appended.
            if ((registerNumber<1)||(registerNumber>maxRegNumber))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage2 + " " + maxRegNumber.ToString());
                return;
            }

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                // The body runs off the UI thread, so every change to controls goes through
                // Dispatcher.BeginInvoke. Both buttons stay disabled until the final dispatcher
                // update re-enables them.
                bw.DoWork += (ss, ee) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bRead.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage4;
                        bRead.IsEnabled = false;
                        bWrite.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage4;
                        bWrite.IsEnabled = false;

                    }));
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    int[] answer;
                    Instance.Cmd.ExistingAddresses(addressToRead, registerNumber, out answer);

                    string cmd = Instance.GetModbuxCmdManual(address, 3, registerNumber);
                    byte[] response;
                    // The expected reply length grows by 4 bytes per register plus 5 fixed bytes,
                    // e.g. 3 registers expect 3*4+5 = 17 bytes.
                    Instance.WriteRead(cmd, registerNumber * 4 + 5, out response);

                    MainWindow._MainWindow.arc.PCDateTime = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy");

                    string value, address1;
                    // A reply shorter than the expected length yields a single "error\terror" line
                    // without a colon instead of partial values.
                    if (response.Length >= (registerNumber * 4 + 5))
                    {
                        // Register i is decoded from offset 3 + i*4 and labelled with address + i.
                        // For address "100" and count 2, it decodes offsets 3 and 7 and lists
                        // "100:" and "101:".
                        for (int i = 0; i < registerNumber; i++)
                        {
                            Int32 addressToRead1 = Int32.Parse(address) + i;
                            value = Instance.Cmd.ReadRegisterValue(addressToRead1, response, 3 + i * 4);
                            address1 = (Int32.Parse(address) + i).ToString();
                            textToDisplay += address1 + ":\t" + value + "\r\n";
                        }
                    }
                    else
                    {
                        value = "error";
                        address1 = "error";
                        textToDisplay += address1 + "\t" + value + "\r\n";
                    }
                    // The text is built completely on the worker thread and handed to the UI in
                    // one update, which also restores both button captions.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bRead.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage6;
                        bRead.IsEnabled = true;
                        bWrite.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage7;
                        bWrite.IsEnabled = true;
                        tbReadRegisters.Text = textToDisplay;
                    }));
                    MainWindow._MainWindow.arc.IsBlinking = false;

                };
                // The handler returns right after starting the worker, so the click handler never
                // blocks on device I/O.
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Writes the typed value to 1 to 10 registers starting at the typed address, then reads
        /// the same range back and shows it exactly as the read handler does.
        /// </summary>
        private void bWrite_Click(object sender, RoutedEventArgs e)
        {
            int registerNumber = 0;
            int addressToRead = 0;
            // The write count is capped at 10, lower than the 25 allowed for reading.
            int maxRegNumber = 10;
            string address = tbWriteAddress.Text;
            string registerNumberText = tbRegNumberWrite.Text;
            string value = tbWriteValue.Text;
            string textToDisplay = "";
            if (!int.TryParse(address, out addressToRead))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage9);
                return;
            }
            if (!int.TryParse(registerNumberText, out registerNumber))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage8 + " " + maxRegNumber.ToString());
                return;
            }

            if ((registerNumber < 1) || (registerNumber > maxRegNumber))
            {
                MessageBox.Show(Lorvanex.UI.Properties.Resources.RegisterEditorMessage8 + " " + maxRegNumber.ToString());
                return;
            }

            using (BackgroundWorker bw = new BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bRead.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage11;
                        bRead.IsEnabled = false;
                        bWrite.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage11;
                        bWrite.IsEnabled = false;

                    }));
                    MainWindow._MainWindow.arc.IsBlinking = true;

                    // The write command carries the raw text of tbWriteValue and always expects an
                    // 8-byte reply, whatever the register count.
                    string cmd = Instance.GetModbuxCmdManual(address, 16, registerNumber, value);
                    byte[] response;
                    Instance.WriteRead(cmd, 8, out response);

                    int[] answer;
                    Instance.Cmd.ExistingAddresses(addressToRead, registerNumber, out answer);

                    // The reply buffer from the write is overwritten by this read-back, so the
                    // displayed values are whatever the device returns after the write.
                    cmd = Instance.GetModbuxCmdManual(address, 3, registerNumber);
                    Instance.WriteRead(cmd, registerNumber * 4 + 5, out response);

                    MainWindow._MainWindow.arc.PCDateTime = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy");

                    string value1, address1;
                    // The same length check and 4-byte stride from offset 3 apply as in the read
                    // handler, e.g. a count of 10 needs at least 45 bytes.
                    if (response.Length >= (registerNumber * 4 + 5))
                    {
                        for (int i = 0; i < registerNumber; i++)
                        {
                            Int32 addressToRead1 = Int32.Parse(address) + i;
                            value1 = Instance.Cmd.ReadRegisterValue(addressToRead1, response, 3 + i * 4);
                            address1 = (Int32.Parse(address) + i).ToString();
                            textToDisplay += address1 + ":\t" + value1 + "\r\n";
                        }
                    }
                    else
                    {
                        value1 = "error";
                        address1 = "error";
                        textToDisplay += address1 + "\t" + value1 + "\r\n";
                    }
                    // The buttons get the same captions the read handler restores, whichever
                    // handler ran.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bRead.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage6;
                        bRead.IsEnabled = true;
                        bWrite.Content = Lorvanex.UI.Properties.Resources.RegisterEditorMessage7;
                        bWrite.IsEnabled = true;
                        tbReadRegisters.Text = textToDisplay;
                    }));
                    MainWindow._MainWindow.arc.IsBlinking = false;

                };
                bw.RunWorkerAsync();
            }
        }
    }
}
