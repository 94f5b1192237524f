/*
 * Uploads a firmware or FPGA image file to an LX device over a serial port in two stages, run by
 * two background workers in sequence. Closing the port drop-down opens the chosen port and enables
 * the upload buttons. A button click reads the file into fileData, asks the user to restart the
 * device, and starts bgw1. bgw1 waits for the port to reappear, wakes the device's command line
 * and requests the download mode. Its completion handler then starts bgw, which streams fileData
 * in chunks. comPort and fileData are shared by the UI thread and both workers, and workers route
 * log text to the UI through Dispatcher.BeginInvoke.
 */
namespace Lorvanex.UI.Views.Modals
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.IO.Ports;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Microsoft.Win32;
	using Telerik.Windows.Controls;

	public partial class UploadLXFirmware : Window
	{
		/// <summary>
		/// Holds the whole file as text. Either click handler sets it before bgw1 starts, and
		/// bgw1's completion handler passes it to bgw.
		/// </summary>
		private string fileData;
		/// <summary>
		/// A single port object serves the UI and both workers; its name is replaced by the
		/// selected item before it is opened.
		/// </summary>
		private SerialPort comPort = new SerialPort("COM99", 115200, Parity.None, 8, StopBits.One);
		private BackgroundWorker bgw = new BackgroundWorker();
		private BackgroundWorker bgw1 = new BackgroundWorker();

		public UploadLXFirmware()
		{
			this.InitializeComponent();
			// The 500 ms timeouts make a stalled Read or Write throw inside a worker, where the
			// exception reaches the completion handler as e.Error.
			this.comPort.Handshake = Handshake.XOnXOff;
			this.comPort.ReadTimeout = 500;
			this.comPort.WriteTimeout = 500;
			// bgw streams the file data and reports a percentage; bgw1 runs the handshake and
			// reports an attempt count.
			this.bgw.DoWork += new DoWorkEventHandler(this.bgw_DoWork);
			this.bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgw_RunWorkerCompleted);
			this.bgw.ProgressChanged += new ProgressChangedEventHandler(this.bgw_ProgressChanged);
			this.bgw.WorkerReportsProgress = true;
			this.bgw.WorkerSupportsCancellation = true;
			this.bgw1.DoWork += new DoWorkEventHandler(this.bgw1_DoWork);
			this.bgw1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgw1_RunWorkerCompleted);
			this.bgw1.ProgressChanged += new ProgressChangedEventHandler(this.bgw1_ProgressChanged);
			this.bgw1.WorkerReportsProgress = true;
			this.bgw1.WorkerSupportsCancellation = true;
		}

		/// <summary>
		/// Only lists the ports; the port itself is opened later, when the drop-down closes.
		/// </summary>
		private void cbComPort_Loaded(object sender, RoutedEventArgs e)
		{
			(sender as RadComboBox).ItemsSource = SerialPort.GetPortNames();
			(sender as RadComboBox).SelectedIndex = 0;
		}

		/// <summary>
		/// Refreshed on every opening so ports that appeared since loading are listed.
		/// </summary>
		private void cbComPort_DropDownOpened(object sender, EventArgs e)
		{
			(sender as RadComboBox).ItemsSource = SerialPort.GetPortNames();
		}

		private void cbComPort_DropDownClosed(object sender, EventArgs e)
		{
			string text = (string)(sender as RadComboBox).SelectedItem;
			// PortName cannot be changed while the port is open, so it is closed first. A null
			// selection or an open failure lands in the catch block, which disables both upload
			// buttons.
			this.comPort.Close();
			try
			{
				this.comPort.PortName = text;
				this.comPort.Open();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				this.bUploadFPGA.IsEnabled = false;
				this.bUploadFW.IsEnabled = false;
				this.rtbProgressDetails.AppendText("Access to COM port: false\n");
				return;
			}
			this.rtbProgressDetails.AppendText("Access to COM port: true\n");
			this.bUploadFPGA.IsEnabled = true;
			this.bUploadFW.IsEnabled = true;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			this.comPort.Dispose();
			this.rtbProgressDetails.Document.Blocks.Clear();
			this.rtbSerialPortMonitor.Document.Blocks.Clear();
			this.bgw.Dispose();
		}

		private void bUploadFW_Click(object sender, RoutedEventArgs e)
		{
			// One upload spans bgw1 and then bgw, so either being busy means an upload is running.
			if (this.bgw1.IsBusy || this.bgw.IsBusy)
			{
				this.rtbProgressDetails.AppendText("Upload already in progress\n");
				return;
			}
			string filePath = UploadLXFirmware.GetFilePath("FW");
			// GetFilePath returns an empty string when the dialog is cancelled.
			if (filePath == string.Empty)
			{
				this.rtbProgressDetails.AppendText("Wrong path:" + filePath + "\n");
				return;
			}
			this.rtbProgressDetails.AppendText("Try to get data from " + filePath + "\n");
			this.fileData = File.ReadAllText(filePath);
			this.rtbProgressDetails.AppendText("!!!!!!!!!!!! RESTART LX !!!!!!!!!!!!\n");
			// bgw1 starts only after this modal box is dismissed, so port polling begins right
			// after the restart.
			MessageBox.Show("Please restart LX. Press OK just after restart, not before!");
			this.bgw1.RunWorkerAsync("FW");
		}

		private void bUploadFPGA_Click(object sender, RoutedEventArgs e)
		{
			if (this.bgw1.IsBusy || this.bgw.IsBusy)
			{
				this.rtbProgressDetails.AppendText("Upload already in progress\n");
				return;
			}
			// Only the FPGA path asks for this extra confirmation; the rest matches the firmware
			// path.
			if (MessageBox.Show("You are about to perform FPGA upload, are you sure?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
			{
				return;
			}
			string filePath = UploadLXFirmware.GetFilePath("FPGA");
			if (filePath == string.Empty)
			{
				this.rtbProgressDetails.AppendText("Wrong path:" + filePath + "\n");
				return;
			}
			this.rtbProgressDetails.AppendText("Try to get data from " + filePath + "\n");
			this.fileData = File.ReadAllText(filePath);
			this.rtbProgressDetails.AppendText("!!!!!!!!!!!! RESTART LX !!!!!!!!!!!!\n");
			MessageBox.Show("Please restart LX. Press OK just after restart, not before!");
			this.bgw1.RunWorkerAsync("FPGA");
		}

		/// <summary>
		/// Chooses a file filter by type and returns the chosen path, or an empty string when
		/// ShowDialog does not return true.
		/// </summary>
		private static string GetFilePath(string softwareType)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			switch (softwareType)
			{
				case "FW":
					openFileDialog.Filter = "dfu files(*.dfu)|*.dfu|All files (*.*)|*.*";
					break;
				case "FPGA":
					openFileDialog.Filter = "fpga files (*.fpga)|*.fpga|All files (*.*)|*.*";
					break;
				default:
					openFileDialog.Filter = "All files (*.*)|*.*";
					break;
			}
			openFileDialog.RestoreDirectory = true;
			string result;
			if (openFileDialog.ShowDialog() == true)
			{
				result = openFileDialog.FileName;
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Sends the text in bunches of 3000 characters. After each bunch it polls until exactly
		/// that many characters are waiting to be read, then reads and logs them as RX. If the
		/// count never matches within the wait, nothing is read and the next bunch is sent.
		/// </summary>
		private void bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			string text = (string)e.Argument;
			char[] dataAsArray = text.ToCharArray();
			int counter = dataAsArray.Length;
			int offset = 0;
			int defaultsizeOfBunch = 3000;
			int defaultspeedVirtualValue = 10;
			// Percent added per bunch. For 7500 characters this is 40, so progress goes 40, 80,
			// then 120, which is clamped to 100. Empty text divides by zero, giving infinity,
			// which the clamp also turns into 100 after one empty write.
			float virtualPartOfBunch = (float)defaultsizeOfBunch / (float)counter * 100f;
			float progressPercentage = 0f;
			this.bgw.ReportProgress(0);
			do
			{
				// The queued log lines read copies, because the loop moves offset and counter on
				// before they run.
				int chunkOffset = offset;
				int chunkCount = counter;
				if (counter > defaultsizeOfBunch)
				{
					this.comPort.Write(dataAsArray, offset, defaultsizeOfBunch);
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("[TX] " + new string(dataAsArray, chunkOffset, defaultsizeOfBunch) + "\n");
					}), new object[0]);
					// Full bunches wait up to 50 × 10 ms for the echo.
					for (int i = 0; i < 50; i++)
					{
						if (this.comPort.BytesToRead == defaultsizeOfBunch)
						{
							char[] temp = new char[defaultsizeOfBunch];
							this.comPort.Read(temp, 0, defaultsizeOfBunch);
							base.Dispatcher.BeginInvoke(new Action(delegate()
							{
								this.rtbProgressDetails.AppendText("[RX] " + new string(temp, 0, defaultsizeOfBunch) + "\n");
							}), new object[0]);
							break;
						}
						System.Threading.Thread.Sleep(10);
					}
				}
				else
				{
					this.comPort.Write(dataAsArray, offset, counter);
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("[TX] " + new string(dataAsArray, chunkOffset, chunkCount) + "\n");
					}), new object[0]);
					// The final, shorter bunch waits up to 500 × 10 ms.
					for (int i = 0; i < 500; i++)
					{
						if (this.comPort.BytesToRead == counter)
						{
							char[] temp2 = new char[counter];
							this.comPort.Read(temp2, 0, counter);
							base.Dispatcher.BeginInvoke(new Action(delegate()
							{
								this.rtbProgressDetails.AppendText("[RX] " + new string(temp2, 0, chunkCount) + "\n");
							}), new object[0]);
							break;
						}
						System.Threading.Thread.Sleep(10);
					}
				}
				// offset advances by a full bunch even after the final pass; counter then drops to
				// zero or below, which ends the loop.
				offset += defaultsizeOfBunch;
				counter -= defaultsizeOfBunch;
				progressPercentage += virtualPartOfBunch;
				if (progressPercentage > 100f)
				{
					progressPercentage = 100f;
				}
				System.Threading.Thread.Sleep(defaultspeedVirtualValue);
				this.bgw.ReportProgress((int)progressPercentage);
			}
			while (counter > 0);
		}

		private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.pbUploadProgress.Value = (double)e.ProgressPercentage;
			this.tbBlockCount.Text = string.Format("{0}%", e.ProgressPercentage);
		}

		private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				this.rtbProgressDetails.AppendText("Upload failed: " + e.Error.Message + "\n");
				return;
			}
			this.rtbProgressDetails.AppendText("Upload completed!\n");
			// This handler runs on the UI thread. It waits 3 s, then logs whatever the device sent
			// after the last bunch.
			System.Threading.Thread.Sleep(3000);
			string text = this.comPort.ReadExisting();
			this.rtbProgressDetails.AppendText(text + "\n");
		}
		private void bgw1_DoWork(object sender, DoWorkEventArgs e)
		{
			// The result stays false on every early return, so only the expected answer lets the
			// data upload start.
			e.Result = false;
			string typeOfFirmware = (string)e.Argument;
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText("Type of firmware: " + typeOfFirmware + "\n");
			}), new object[0]);
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText("Waiting for connection");
			}), new object[0]);
			int num;
			// Polls up to 300 times, sleeping 100 ms between polls, until the port name is listed
			// again after the restart. When it appears, the port is opened. If the port is still
			// marked open, it is closed, given 200 ms, and reopened.
			for (num = 0; num < 300; num++)
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText(".");
				}), new object[0]);
				if (SerialPort.GetPortNames().ToList<string>().Contains(this.comPort.PortName))
				{
					if (!this.comPort.IsOpen)
					{
						this.comPort.Open();
						break;
					}
					this.comPort.Close();
					System.Threading.Thread.Sleep(200);
					this.comPort.Open();
					break;
				}
				else
				{
					System.Threading.Thread.Sleep(100);
				}
			}
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText(".");
			}), new object[0]);
			// Repeats the presence check after the loop, so both a timeout and a failed reopen end
			// here with Result false.
			if (SerialPort.GetPortNames().ToList<string>().Contains(this.comPort.PortName))
			{
				if (!this.comPort.IsOpen)
				{
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("COM port is closed!\n");
					}), new object[0]);
					return;
				}
			}
			else
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText("COM port does not exist!\n");
				}), new object[0]);
				return;
			}
			string receivedMessage = string.Empty;
			int num2;
			// Sends a space about every 100 ms, up to 60 times. Once more than 3 bytes are
			// waiting, it waits 300 ms more so the rest of the banner arrives, then reads
			// everything.
			for (num2 = 0; num2 < 60; num2++)
			{
				this.comPort.Write(" ");
				System.Threading.Thread.Sleep(100);
				if (this.comPort.BytesToRead > 3)
				{
					System.Threading.Thread.Sleep(300);
					receivedMessage = this.comPort.ReadExisting();
					break;
				}
				// The attempt number is passed as the progress value, and bgw1_ProgressChanged
				// logs it as a count.
				this.bgw1.ReportProgress(num2 + 1);
			}
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText("Message received from LX: " + receivedMessage + "\n");
			}), new object[0]);
			if (string.IsNullOrEmpty(receivedMessage))
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText("No answer from LX\nUpload terminated\n");
				}), new object[0]);
				return;
			}
			// This reply means the device has gone into normal operation, so the upload stops. The
			// CLI banner check below only logs, and the flow continues without it.
			if (receivedMessage.Contains("No key pressed\n"))
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText("No key pressed: Starting normal operation\nUpload terminated\n");
				}), new object[0]);
				return;
			}
			if (receivedMessage.Contains("Starting Command Line Interface"))
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText("Communication with LX started\n");
				}), new object[0]);
			}
			string CLICommand;
			string expectedAnswer;
			switch (typeOfFirmware)
			{
				case "FW":
					CLICommand = "DownloadFw\r";
					expectedAnswer = "Send .dfu file";
					break;
				case "FPGA":
					CLICommand = "DownloadFpga\r";
					expectedAnswer = "Send .fpga file";
					break;
				default:
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("Upload terminated\n");
					}), new object[0]);
					return;
			}
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText(string.Concat(new string[]
				{
					"CLICommand: ",
					CLICommand,
					"\nExpected answer: ",
					expectedAnswer,
					"\n"
				}));
			}), new object[0]);
			// Makes up to 5 tries. Each try sends the command and waits 3 s. If more than 5 bytes
			// are waiting, it reads them, waits 50 ms, appends any remainder and stops. Otherwise
			// it waits 2 s more. If no try gets a reply, receivedMessage still holds the earlier
			// banner, and the check below runs on that.
			for (int i = 0; i < 5; i++)
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText(string.Format("Try to send command {0}: #{1}\n", CLICommand, i + 1));
				}), new object[0]);
				this.comPort.Write(CLICommand);
				System.Threading.Thread.Sleep(3000);
				if (this.comPort.BytesToRead > 5)
				{
					receivedMessage = this.comPort.ReadExisting();
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("Received message: " + receivedMessage + "\n");
					}), new object[0]);
					System.Threading.Thread.Sleep(50);
					receivedMessage += this.comPort.ReadExisting();
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						this.rtbProgressDetails.AppendText("Received message: " + receivedMessage + "\n");
					}), new object[0]);
					break;
				}
				System.Threading.Thread.Sleep(2000);
			}
			// A substring match on the prompt is enough to set Result true.
			if (receivedMessage.Contains(expectedAnswer))
			{
				base.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.rtbProgressDetails.AppendText("Received message is as expected\n");
				}), new object[0]);
				e.Result = true;
				return;
			}
			base.Dispatcher.BeginInvoke(new Action(delegate()
			{
				this.rtbProgressDetails.AppendText("Received message is NOT as expected\nUpload terminated\n");
			}), new object[0]);
		}

		private void bgw1_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.rtbProgressDetails.AppendText(string.Format("Try to obtain communication: #{0}\n", e.ProgressPercentage));
		}

		private void bgw1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// When the worker threw, reading e.Result would throw, so this branch returns before
			// reaching it.
			if (e.Error != null)
			{
				this.rtbProgressDetails.AppendText("Communication failed: " + e.Error.Message + "\nUpload of firmware will NOT started\n");
				return;
			}
			bool communicationStarted = (bool)e.Result;
			// Waits 2 s on the UI thread before starting the data transfer.
			System.Threading.Thread.Sleep(2000);
			if (communicationStarted)
			{
				this.rtbProgressDetails.AppendText("Upload of firmware will started soon\n");
				this.bgw.RunWorkerAsync(this.fileData);
				return;
			}
			this.rtbProgressDetails.AppendText("Upload of firmware will NOT started\n");
		}

		/// <summary>
		/// Keeps the newest log line in view.
		/// </summary>
		private void rtbProgressDetails_TextChanged(object sender, TextChangedEventArgs e)
		{
			(sender as RichTextBox).ScrollToEnd();
		}
	}
}
