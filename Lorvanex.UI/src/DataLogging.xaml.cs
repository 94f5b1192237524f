/*
 * Implements the data-logging panel. It records rows of selected register values into a CSV under
 * an _Logs folder beside the assembly. It also downloads the device configuration and its change
 * history into tab-separated CSV files, and lists and opens the files in that folder. Logging runs
 * on a BackgroundWorker that polls the shared SelectRegistersModal for the headline, row text and
 * timing, keeps every row in memory, and writes the file once the toggle is switched off. Each
 * download runs on its own worker; its click handler pauses live data and shows the busy
 * indicator, and the shared RunWorkerCompleted handler undoes both and reports errors. The
 * configuration download annotates each 'address<TAB>value' line with a name, description and
 * default taken from a fixed table keyed by the address text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Lorvanex.UI.Properties;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for DataLogging.xaml
    /// </summary>
    public partial class DataLogging : UserControl
    {
        /// <summary>
        /// Folder that every file this control creates or opens is placed in. The trailing
        /// separator lets a bare file name be appended directly, as the double-click handler and
        /// the logger's Log...csv name do. It is computed once per control instance from
        /// FileHelper.AssemblyDirectory.
        /// </summary>
        private readonly string logFileFolderPath = FileHelper.AssemblyDirectory + "\\_Logs\\";

        /// <summary>
        /// Shared between the UI thread and the logging worker. The toggle handlers set it, and the
        /// worker's loop tests it on every pass, so clearing it ends the loop and leads to the
        /// single file write.
        /// </summary>
        public bool LogOnOff;
        public DataLogging()
        {
            InitializeComponent();
            // The list is filled as soon as the panel is built, so files already in the folder
            // show at once. Every later refresh in this class assigns a fresh FetchListOfFiles the
            // same way rather than changing the existing one.
            lbDataLogFileList.ItemsSource = new FetchListOfFiles();
        }

        /// <summary>
        /// Opens the shared register-selection window as a dialog. The logger takes its headline,
        /// rows and timing fields from this same instance, so the choice made here sets the columns
        /// of the next log. SetButtonsState disables this button while logging runs, so the
        /// selection cannot change during a run.
        /// </summary>
        private void bChooseRegisters_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.SelectRegistersModal.ShowDialog();
            // ShowDialog returns only once the dialog is dismissed. Hiding it afterwards keeps the
            // instance for reuse rather than closing it, because the logger keeps calling into the
            // same object.
            MainWindow._MainWindow.SelectRegistersModal.Hide();
        }

        /// <summary>
        /// Starts a logging run when the toggle is switched on. The run lasts until
        /// togDataLog_Unchecked clears LogOnOff.
        /// </summary>
        private void togDataLog_Checked(object sender, RoutedEventArgs e)
        {
            // The flag must be set before DataLogger_tick starts the worker. Otherwise the
            // worker's while condition could be false on its first test, and the file would hold
            // only the separator line and the headline.
            LogOnOff = true;
            DataLogger_tick();
            togDataLog.Content = Properties.Resources.DataLoggingLabel7;
            // Locks register selection and both downloads for the length of the run.
            SetButtonsState(false);
        }

        /// <summary>
        /// Ends a logging run. The worker sees the cleared flag on its next pass, leaves the loop
        /// and writes the file on its own thread, independently of the message box shown here.
        /// DataLoggerRunWorkerCompleted refreshes the list afterwards.
        /// </summary>
        private void togDataLog_Unchecked(object sender, RoutedEventArgs e)
        {
            togDataLog.Content = Properties.Resources.DataLoggingLabel3;
            LogOnOff = false;
            SetButtonsState(true);
            MessageBox.Show(Properties.Resources.DataLoggingMessage1);
        }

        /// <summary>
        /// Enables or disables, together, the three buttons that are kept off during logging:
        /// choose registers, download current register values and download history. Passing false
        /// on start and true on stop keeps them in step with the toggle.
        /// </summary>
        private void SetButtonsState(bool state)
        {
            bChooseVariables.IsEnabled = state;
            bntDownloadCurrentSystemRegisterValues.IsEnabled = state;
            bDownloadHistory.IsEnabled = state;
        }

        /// <summary>
        /// Launches the logging worker and returns at once. The worker builds the file name and
        /// headline once, then loops. On each pass it either appends a row, when the elapsed time
        /// exceeds the parsed update rate by more than one second, or recomputes that elapsed time.
        /// Rows accumulate in a string and reach disk only after LogOnOff turns false.
        /// </summary>
        private void DataLogger_tick()
        {
            // The using block ends right after RunWorkerAsync returns. Disposing the
            // BackgroundWorker neither stops nor waits for DoWork, which keeps running on its
            // thread-pool thread until the loop exits.
            using (var worker = new BackgroundWorker())
            {               
                worker.DoWork += (ss, ee) =>
                {
                    // The name is fixed when the run starts and uses a 24-hour clock to the
                    // second: a run begun at 14:05:09 yields Log<year>-<month>-<day>--14-05-09.csv
                    // in the _Logs folder. Two runs started in the same second get the same name,
                    // and the later WriteAllText replaces the earlier file.
                    var filename = string.Format("{0}Log{1:yyyy-MM-dd--HH-mm-ss}.csv", logFileFolderPath, DateTime.Now);
                    // The first line is a 'sep=' directive naming '&' as the column separator, for
                    // spreadsheet programs that read that line. The headline from
                    // generate_headline follows and ends with CRLF, while the directive line ends
                    // with a bare LF.
                    var log_output = "sep=&\n" + MainWindow._MainWindow.SelectRegistersModal.generate_headline() +"\r\n";
                    // There is no delay between passes. The loop re-reads the rate and the clock
                    // continuously until a row is due or LogOnOff is cleared.
                    while (LogOnOff)
                    {
                        // time_since_last_log holds elapsed seconds (see the else branch), so
                        // subtracting 1 means a row is due only after more than rate + 1 seconds.
                        // Example: with rate text '5', an elapsed time of 6.2 s gives 5.2 > 5 and
                        // a row is written; 5.8 s gives 4.8, so not yet.
                        var octime_= MainWindow._MainWindow.SelectRegistersModal.time_since_last_log - 1;

                        double time_of_update = 0.0;
                        // The update rate arrives as text. If it cannot be parsed, TryParse fails
                        // and the rate falls back to 0, so a row is written once more than one
                        // second has passed. The rate is parsed with the invariant culture it
                        // is written in.
                        if(!Double.TryParse(MainWindow._MainWindow.arc.Tbusupdaterate, NumberStyles.Float, CultureInfo.InvariantCulture, out time_of_update))
                        {
                            time_of_update = 0;
                        }
                        if(octime_ > time_of_update)
                        {
                            // IsBlinking is raised only while the row is fetched and appended,
                            // then lowered a few lines later, giving a short activity signal per
                            // row.
                            MainWindow._MainWindow.arc.IsBlinking = true;
                            // log_line supplies one row for the selected registers. CRLF is
                            // appended here so rows end the same way as the headline.
                            log_output +=  MainWindow._MainWindow.SelectRegistersModal.log_line() + "\r\n";
                            CommsManager.Instance.TextInformation(9);
                            CommsManager.Instance.TextInformation(0);
                            MainWindow._MainWindow.arc.IsBlinking = false;
                            // Restarts the interval. DateTime ticks are 100 ns, so dividing by
                            // 10000 stores the row time in milliseconds. Elapsed seconds go back
                            // to 0, so the next row comes no sooner than rate + 1 seconds from
                            // now.
                            MainWindow._MainWindow.SelectRegistersModal.time_of_last_log = DateTime.Now.Ticks / 10000;
                            MainWindow._MainWindow.SelectRegistersModal.time_since_last_log = 0.0;
                            // The status text is rebuilt on each row, so it shows only the time of
                            // the latest row, in HH:mm:ss.
                            MainWindow._MainWindow.arc.DataLogReadCount = "Log was updated at: ";
                            MainWindow._MainWindow.arc.DataLogReadCount += DateTime.Now.ToString("HH:mm:ss");
                        }
                        else
                        {
                            // Milliseconds since the last row: the current time in ms (ticks /
                            // 10000) minus time_of_last_log, which the row branch stores in the
                            // same unit.
                            MainWindow._MainWindow.SelectRegistersModal.time_since_last_log =
                            (DateTime.Now.Ticks / 10000) - MainWindow._MainWindow.SelectRegistersModal.time_of_last_log;

                            // Converts to seconds, the unit the row test compares with the update
                            // rate. The field takes the double literal 0.0 above, so the division
                            // is fractional: 6200 ms becomes 6.2.
                            MainWindow._MainWindow.SelectRegistersModal.time_since_last_log =
                                                    MainWindow._MainWindow.SelectRegistersModal.time_since_last_log / 1000;
                        }
                    }
                    // The whole log is written in one call after the loop ends, creating or
                    // replacing the file; until then the rows exist only in memory. An exception
                    // here, for example a missing _Logs folder, reaches
                    // DataLoggerRunWorkerCompleted as e.Error.
                    File.WriteAllText(filename, log_output);

                };

                // Raised when DoWork returns or throws; the handler refreshes the list so the new
                // log appears.
                worker.RunWorkerCompleted += DataLoggerRunWorkerCompleted;

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Completion handler for logging only. It rebuilds the file list whether or not the run
        /// succeeded, then shows any exception message from DoWork. Unlike RunWorkerCompleted, it
        /// leaves live data and the busy indicator alone, which the logging code does not change.
        /// </summary>
        private void DataLoggerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lbDataLogFileList.ItemsSource = new FetchListOfFiles();
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
        }

        /// <summary>
        /// Downloads the configuration history into a timestamped tab-separated file and opens it.
        /// Live data is paused and the busy indicator shown on the UI thread before the worker
        /// starts. The shared RunWorkerCompleted handler undoes both, also when DoWork throws.
        /// </summary>
        private void bDownloadHistory_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.arc.FetchLiveData = false;
            MainWindow._MainWindow.radBusyIndicator.IsBusy = true;
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (ss, ee) =>
                {
                    // Loader and blinking are cleared at the end of DoWork on success; after an
                    // exception RunWorkerCompleted clears them instead.
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    MainWindow._MainWindow.arc.LoaderVisibility = "Visible";
                    // 'hh' with 'tt' gives a 12-hour clock plus the current culture's AM/PM
                    // designator: 2:05:09 PM yields Configuration_history-<yyyyMMdd>_020509PM.csv.
                    // The name begins with a separator, although the folder path already ends in
                    // one.
                    var fileName = string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Configuration_history", DateTime.Now);
                    var filepath = logFileFolderPath + fileName;
                    // A download repeated within the same second produces the same name, so any
                    // earlier file of that name is deleted before the new content is written.
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                    // DownloadConfigHistory returns the whole history as one string, which is
                    // written unchanged after the separator line.
                    var fileContent = SignalHandler.DownloadConfigHistory();
                    using (StreamWriter wr = File.CreateText(filepath))
                    {
                        // 'sep=\t' declares tab as the column separator for spreadsheet programs
                        // that read that first line, so the history text is split into columns at
                        // its tabs.
                        wr.Write("sep=\t\r\n");
                        wr.Write(fileContent);
                    }

                    MainWindow._MainWindow.arc.IsBlinking = false;
                    MainWindow._MainWindow.arc.LoaderVisibility = "Collapsed";
                    // Opens the saved file with the application the shell associates with .csv.
                    // This runs on the worker thread; if it throws, the error reaches
                    // RunWorkerCompleted after the file is already on disk.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filepath) { UseShellExecute = true });

                    // lbDataLogFileList belongs to the UI thread, so the refresh is sent there
                    // with Dispatcher.Invoke. Setting ItemsSource directly from DoWork, which runs
                    // on a background thread, would throw.
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        lbDataLogFileList.ItemsSource = new FetchListOfFiles();
                    }));
                };

                // Shared with the register download: it resumes live data, clears the busy
                // indicator and reports any error.
                worker.RunWorkerCompleted += RunWorkerCompleted;

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Downloads the current register values and saves the raw text to Config_asc.txt, then
        /// copies it to a timestamped Config_asc-...txt. It also writes a Configuration-...csv that
        /// annotates each register with the name, description and default from the table below, and
        /// opens it. Live data and the busy indicator are handled as in bDownloadHistory_Click.
        /// </summary>
        private void bntDownloadCurrentSystemRegisterValues_Click(object sender, RoutedEventArgs e)
        {
            MainWindow._MainWindow.arc.FetchLiveData = false;
            MainWindow._MainWindow.radBusyIndicator.IsBusy = true;
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (ss, ee) =>
                {
                    MainWindow._MainWindow.arc.IsBlinking = true;
                    MainWindow._MainWindow.arc.LoaderVisibility = "Visible";
                    // Same 12-hour stamp with AM/PM designator as the history file. fileName is
                    // kept on its own because the final message uses it again.
                    var fileName = string.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Configuration", DateTime.Now);
                    // The raw text always goes to this one fixed name, replaced on each download.
                    // It is then kept under the timestamped name built on the next line.
                    var ascFileName = "\\Config_asc.txt";
                    var ascFileName1 = string.Format("\\Config_asc-{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now);

                    var filepath = logFileFolderPath;
                    ascFileName = filepath + ascFileName;
                    ascFileName1 = filepath + ascFileName1;
                    filepath += fileName;

                    // Removes a CSV from a download in the same second and the previous raw file
                    // before anything new is written.
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                    if (File.Exists(ascFileName))
                    {
                        File.Delete(ascFileName);
                    }

                    // DownloadConfig returns the register dump as text. It is written unchanged
                    // first, so the raw download exists on disk even if the annotation step below
                    // fails.
                    var fileContent = SignalHandler.DownloadConfig();
                    using (StreamWriter wr = File.CreateText(ascFileName))
                    {
                        wr.Write(fileContent);
                    }

                    // The raw file is read back and each line is parsed as 'address<TAB>value'.
                    // ReadAllLines splits on CR, LF or CRLF, so the line endings of the downloaded
                    // text do not matter.
                    var LeastLog = File.ReadAllLines(ascFileName);
                    using (StreamWriter wr = File.CreateText(filepath))
                    {
                        // WriteLine ends the directive with Environment.NewLine, while the data
                        // rows below end with an explicit CRLF.
                        wr.WriteLine("sep=\t");
                        // One output row per input line, in input order. An empty download gives a
                        // file holding only the directive line.
                        for (int i = 0; i < LeastLog.Length; i++)
                        {
                            if (i < LeastLog.Length)
                            {
                                // Defaults for a line with no tab: the whole line stays as the
                                // address, the value is empty, and the name field is 'N/A' unless
                                // the table matches.
                                string regaddr = LeastLog[i];
                                string value = "";
                                string registerNamevalue = "N/A";

                                // Example: '10023\t0.3' splits into '10023' and '0.3'. Any further
                                // tab-separated fields are ignored.
                                var tmpValues = regaddr.Split('\t');

                                if (tmpValues.Length >= 2)
                                {
                                    regaddr = tmpValues[0];
                                    value = tmpValues[1];
                                }

                                // Looks up the address text in a fixed table. Matching is exact
                                // and case-sensitive on the whole first field, so ' 10023' or
                                // '010023' falls through and keeps 'N/A'. C# rejects duplicate
                                // case labels, so each address can appear only once. Label order
                                // has no effect, which is why the 3000 and 2100 blocks come after
                                // higher addresses. Each entry has the form
                                // 'name,description,default', the three columns the header row
                                // names.
                                switch (tmpValues[0])
                                {
                                    // Address 1000 is also the row before which the column header
                                    // is written. Both entries here have ' -' as default, so that
                                    // column shows ' -' with its leading space.
                                    case "1000":
                                        registerNamevalue = "ID_HI,ID no. high word(Production year); (copy of value in DSP - reg.ID_Hi), -";
                                        break;
                                    case "1001":
                                        registerNamevalue = "ID_LO,ID no. low word(Consecutive serial number); (copy of value in DSP - reg.ID_Lo), -";
                                        break;
                                    // The six addresses 1150 to 1155 share one description and
                                    // differ only in name. The comma in 'Real Time Clock, -' is a
                                    // field separator, so the default column receives ' -'.
                                    case "1150":
                                        registerNamevalue = "RTC_Year,Real Time Clock, -";
                                        break;
                                    case "1151":
                                        registerNamevalue = "RTC_Month,Real Time Clock, -";
                                        break;
                                    case "1152":
                                        registerNamevalue = "RTC_Day,Real Time Clock, -";
                                        break;
                                    case "1153":
                                        registerNamevalue = "RTC_Hour,Real Time Clock, -";
                                        break;
                                    case "1154":
                                        registerNamevalue = "RTC_Min,Real Time Clock, -";
                                        break;
                                    case "1155":
                                        registerNamevalue = "RTC_Sec,Real Time Clock, -";
                                        break;
                                    // Unit-selection entries. Descriptions separate their numbered
                                    // choices with ';' and keep commas out of the text, because
                                    // each comma starts a new column. For example, 1105 splits
                                    // into 'PressUnit', 'Press.unit; DCS regs. (1: BarA; 2:kPaA;
                                    // 3:psiA; 4:kg / cm2 Abs)' and '1'.
                                    case "1100":
                                        registerNamevalue = "VelocityUnit,Velocity unit; DCS regs. (1: m / s; 2: ft / s),1";
                                        break;
                                    case "1101":
                                        registerNamevalue = "VolumeUnit,Volume unit; DCS regs. (1: m3; 2: MMCF(million cubic feet)),1";
                                        break;
                                    case "1102":
                                        registerNamevalue = "VolFlowUnit,VolumeFlow unit; DCS regs. (1: m3 / h; 2: MMCFD(million cubic feet pr.day) ),1";
                                        break;
                                    case "1103":
                                        registerNamevalue = "MassUnit,Mass unit; DCS regs. (1: kg; 2: lbs),1";
                                        break;
                                    case "1104":
                                        registerNamevalue = "MassFlowUnit,MassFlow unit; DCS regs. (1: kg / h; 2: lbs / h),1";
                                        break;
                                    case "1105":
                                        registerNamevalue = "PressUnit,Press.unit; DCS regs. (1: BarA; 2:kPaA; 3:psiA; 4:kg / cm2 Abs),1";
                                        break;
                                    case "1106":
                                        registerNamevalue = "TempUnit,Temp.unit; DCS regs. (1: Celsius; 2:Fahrenheit),1";
                                        break;
                                    // Text registers are listed only by their first address
                                    // (10000, 10005, 10010, 10018). The addresses in between, such
                                    // as 10001 to 10004, have no entry and come out as 'N/A' rows
                                    // if the download contains them.
                                    case "10000":
                                        registerNamevalue = "TagNo(char. 1 - 4),Tag number; max. 20 characters, -";
                                        break;
                                    case "10005":
                                        registerNamevalue = "Company(char. 1 - 4),Company /operator name; max. 20 characters, -";
                                        break;
                                    case "10010":
                                        registerNamevalue = "Installation(char. 1 - 4),Installation / plant name; max. 32 characters, -";
                                        break;
                                    case "10018":
                                        registerNamevalue = "Description(char. 1 - 4),Description / name of metering position; max. 20 characters, -";
                                        break;
                                    // Worked row: the line '10023\t0.3' becomes
                                    // '10023\t0.3\tPipeDiameter\tInner diameter(ID) of
                                    // pipe\t0.325' plus CRLF. The value read from the device sits
                                    // beside the table's default.
                                    case "10023":
                                        registerNamevalue = "PipeDiameter,Inner diameter(ID) of pipe,0.325";
                                        break;
                                    case "10024":
                                        registerNamevalue = "TransDistance,Transducer distance(front to front),0";
                                        break;
                                    case "10025":
                                        registerNamevalue = "TransAngle,Angle between pipe wall and shortest acoustic ToF line ,45";
                                        break;
                                    case "10026":
                                        registerNamevalue = "KinVisc,Kinematic viscosity,0.000015";
                                        break;
                                    case "10027":
                                        registerNamevalue = "Z_Standard,Compressibility factor at Standard conditions,1";
                                        break;
                                    case "10028":
                                        registerNamevalue = "Z_Operational,Compressibility factor at Operating conditions,1";
                                        break;
                                    // Entries from 10029 to 10057 that select a mode list their
                                    // options in the description, separated by ';', and put the
                                    // default in the third field, for example '0' for
                                    // SignalConfig.
                                    case "10029":
                                        registerNamevalue = "SignalConfig,Signal configuration(0:Automatic; 1:Chirp Only; 2:Chirp + CW Only),0";
                                        break;
                                    case "10030":
                                        registerNamevalue = "CwVelocityLimitUp,Velocity limit to change from Chirp/ Cw to Chirp only(inc.vel.),15";
                                        break;
                                    case "10031":
                                        registerNamevalue = "CwVelocityLimitDn,Velocity limit to change from Chirp only to Chirp / Cw(dec.vel.),14";
                                        break;
                                    case "10032":
                                        registerNamevalue = "ChirpSelect,Chirp Pattern(0:Velocity dependent; 1:ArcTanFM; 2:LinFM; 3:LinFM_w),2";
                                        break;
                                    // The defaults for 10033 and 10034 are ' 25' and ' 50' with a
                                    // leading space, because text after each comma is written
                                    // as-is, without trimming.
                                    case "10033":
                                        registerNamevalue = "ChirpLimit1,Velocity limit for changing between ArcTanFM and LinFM, 25";
                                        break;
                                    case "10034":
                                        registerNamevalue = "ChirpLimit2,Velocity limit for changing between LinFM and LinFM_w, 50";
                                        break;
                                    case "10035":
                                        registerNamevalue = "Chirp_f0,Center frequency in chirp signal,82";
                                        break;
                                    case "10036":
                                        registerNamevalue = "Chirp_BW,Chirp signal band width,30";
                                        break;
                                    // The default '-1' is plain text here: it is copied into the
                                    // default column and never parsed.
                                    case "10037":
                                        registerNamevalue = "Chirp_dir,Chirp frequency sweep direction(1: Increasing; -1: Decreasing),-1";
                                        break;
                                    case "10038":
                                        registerNamevalue = "Chirp_Ampl,Chirp signal amplitude(Range: 0 - 15V),11";
                                        break;
                                    case "10039":
                                        registerNamevalue = "Chirp_k,k - factor(degree of curvature in f(t)) for ArcTanFM chirp (def.val = 3.0),3";
                                        break;
                                    case "10040":
                                        registerNamevalue = "Chirp_T,Chirp signal burst width,1200";
                                        break;
                                    case "10041":
                                        registerNamevalue = "CW_T,CW signal burst width,600";
                                        break;
                                    case "10042":
                                        registerNamevalue = "CW_f0,CW signal frequency,68";
                                        break;
                                    case "10043":
                                        registerNamevalue = "CW_Ampl,CW signal amplitude(Range: 0 - 15V),11";
                                        break;
                                    case "10044":
                                        registerNamevalue = "GainMode,Gain mode(0:Automatic gain control; 1:Manual gain settings),1";
                                        break;
                                    // The four manual gain entries share one pattern: the range
                                    // and typical value in the description, and 1300 as default.
                                    // Only the name and the direction in the description differ.
                                    case "10045":
                                        registerNamevalue = "GainCwUpM,Manual gain setting; CW Upstream(Range: 0 - 2500; typ.:1300),1300";
                                        break;
                                    case "10046":
                                        registerNamevalue = "GainCwDownM,Manual gain setting; CW Downstream(Range: 0 - 2500; typ.:1300),1300";
                                        break;
                                    case "10047":
                                        registerNamevalue = "GainChirpUpM,Manual gain setting; Chirp Upstream(Range: 0 - 2500; typ.:1300),1300";
                                        break;
                                    case "10048":
                                        registerNamevalue = "GainChirpDownM,Manual gain setting; Chirp Downstream(Range: 0 - 2500; typ.:1300),1300";
                                        break;
                                    case "10049":
                                        registerNamevalue = "PingRateMin,Minimum Ping period(min.time between each transmitted signal),20";
                                        break;
                                    case "10050":
                                        registerNamevalue = "NoOfRawdataAve,Raw data averageing(no.of measurement cycles),1";
                                        break;
                                    case "10051":
                                        registerNamevalue = "NoOfProcessdataAve,Processed data averaging(no.of correlation curves & CW phase measurements),1";
                                        break;
                                    case "10052":
                                        registerNamevalue = "NoOfTofAve,No.of collected transit times before filtering and averageing,20";
                                        break;
                                    case "10053":
                                        registerNamevalue = "NoOfPhaseDetectPeriods,No.of periods used to detect phase difference in CW signal processing,10";
                                        break;
                                    case "10054":
                                        registerNamevalue = "TofFilterMethod,ToF filtering method ( 1:SecantSlopeMethod(FGM130); 2:FMU_Method),1";
                                        break;
                                    case "10055":
                                        registerNamevalue = "TofFilterMaxDisp,Max. dispersion in the filtered chirp ToF data set (chirp transit times),5000";
                                        break;
                                    case "10056":
                                        registerNamevalue = "TofFilterMinSize,Min. size of filtered data set (relative to original data set),42";
                                        break;
                                    case "10057":
                                        registerNamevalue = "K_FactorFormula, K factor formula (0: FGM130 formula (old); 1:updated formula (dec.2005)),1";
                                        break;
                                    case "10058":
                                        registerNamevalue = "ChirpSampleRate,Rx sample rate for Chirp signal (resolution 10 nsec),500";
                                        break;
                                    case "10059":
                                        registerNamevalue = "CwSampleRate,Rx sample rate for CW signal (resolution 10 nsec),500";
                                        break;
                                    // Alarm limits 10060 to 10071 come in max/min pairs. Decimal
                                    // points in defaults such as '348.15' do not affect the split,
                                    // which happens only at commas.
                                    case "10060":
                                        registerNamevalue = "Velocit_max,Max. Flow velocity (alarm limit),100";
                                        break;
                                    case "10061":
                                        registerNamevalue = "Velocit_min,Min. Flow velocity (alarm limit),0";
                                        break;
                                    case "10062":
                                        registerNamevalue = "SVel_max,Max. Sound velocity (alarm limit),500";
                                        break;
                                    case "10063":
                                        registerNamevalue = "SVel_min,Min. Sound velocity (alarm limit),250";
                                        break;
                                    case "10064":
                                        registerNamevalue = "MaxVelJump,Max. acceptable change in flow velocity,70";
                                        break;
                                    case "10065":
                                        registerNamevalue = "MaxSVelJump,Max. acceptable change in sound velocity relative the historical sound velocity,70";
                                        break;
                                    case "10066":
                                        registerNamevalue = "HistSoundVelWeight,Weigthing factor for historical sound velocity,40";
                                        break;
                                    case "10067":
                                        registerNamevalue = "CutOffVelocity,Cut off Flow velocity (min. flow velocity used for accumulation),0.05";
                                        break;
                                    case "10068":
                                        registerNamevalue = "PressAlLim_Up,Max. Pressure  (alarm limit),3";
                                        break;
                                    case "10069":
                                        registerNamevalue = "PressAlLim_Dn,Min. Pressure  (alarm limit),0.5";
                                        break;
                                    case "10070":
                                        registerNamevalue = "TempAlLim_Up,Max. Temperature  (alarm limit),348.15";
                                        break;
                                    case "10071":
                                        registerNamevalue = "TempAlLim_Dn,Max. Temperature  (alarm limit),268.15";
                                        break;
                                    // Transducer entries. Their defaults, like every default in
                                    // this table, are fixed text and are never compared with the
                                    // downloaded value.
                                    case "10072":
                                        registerNamevalue = "TransType,Transducer type (0: TFS (full size); 1: TCV (compact version)),0";
                                        break;
                                    case "10073":
                                        registerNamevalue = "TransUp_S_no,Transducer Upstream;  Serial number,0.06";
                                        break;
                                    case "10074":
                                        registerNamevalue = "TransDn_S_no,Transducer Downstream;  Serial number,0.06";
                                        break;
                                    case "10075":
                                        registerNamevalue = "TransInstallationDate,Transducers installation date,60101";
                                        break;
                                    case "10076":
                                        registerNamevalue = "ChirpUpDelay,Transducer delay (calibration value);  Chirp Upstream direction,0";
                                        break;
                                    case "10077":
                                        registerNamevalue = "ChirpDnDelay,Transducer delay (calibration value);  Chirp Downstream direction,0";
                                        break;
                                    case "10078":
                                        registerNamevalue = "CwUpDelay,Transducer delay (calibration value);  CW Upstream direction,0";
                                        break;
                                    case "10079":
                                        registerNamevalue = "CwDnDelay,Transducer delay (calibration value);  CW Downstream direction,0";
                                        break;
                                    case "10080":
                                        registerNamevalue = "DeltaCW_correction,Zero point correction,0";
                                        break;
                                    case "10081":
                                        registerNamevalue = "Alpha,Alfa: Correction factor used in density calculation,1";
                                        break;
                                    case "10082":
                                        registerNamevalue = "RefTemp,Ref.temp. for std. vol calculations ,15";
                                        break;
                                    case "10083":
                                        registerNamevalue = "RefPress,Ref. pressure for std. vol. calculations,1.01325";
                                        break;
                                    case "10084":
                                        registerNamevalue = "MeterCalibFactor,System calibration scale factor,1";
                                        break;
                                    case "10085":
                                        registerNamevalue = "ReTransitionHi,Reynolds number for upper limit of Transitional Flow Profile area,3500";
                                        break;
                                    case "10086":
                                        registerNamevalue = "ReTransitionLo,Reynolds number for lower limit of Transitional Flow Profile area,2500";
                                        break;
                                    case "10087":
                                        registerNamevalue = "Acc24hLogHour,Start time (hour) for 24 hours accumulation period,0";
                                        break;
                                    // Check values 10088 to 10093 and their enable flag 10094.
                                    // Large defaults such as '12000000' are written exactly as
                                    // typed.
                                    case "10088":
                                        registerNamevalue = "CalcCheck_ChUp,Calculation check value; Chirp Upstream,12000000";
                                        break;
                                    case "10089":
                                        registerNamevalue = "CalcCheck_ChDn,Calculation check value; Chirp Downstream,12000000";
                                        break;
                                    case "10090":
                                        registerNamevalue = "CalcCheck_CwUp,Calculation check value; CW Upstream,3500";
                                        break;
                                    case "10091":
                                        registerNamevalue = "CalcCheck_CwDn,Calculation check value; CW Downstream,3500";
                                        break;
                                    case "10092":
                                        registerNamevalue = "CalcCheck_Prs,Calculation check value; Pressure,1.013";
                                        break;
                                    case "10093":
                                        registerNamevalue = "CalcCheck_Tmp,Calculation check value; Temperature,20";
                                        break;
                                    case "10094":
                                        registerNamevalue = "CalcCheckEnable,Calculation check (0:Disable; 1:Enable),0";
                                        break;
                                    case "10095":
                                        registerNamevalue = "TrigSelect,Trig signal selection DSP (0:Chirp; 1:CW; 2:CorrEnv),0";
                                        break;
                                    case "10096":
                                        registerNamevalue = "CorrEnvOutput,Correlation envelope output on TxDAC (0:Disable; 1:Enable),0";
                                        break;
                                    case "10097":
                                        registerNamevalue = "BypassEnable,Bypass signal AFE (0:Disable; 1:Enable)      (only for test purpose),1";
                                        break;
                                    case "10098":
                                        registerNamevalue = "ChirpSignProc,Chirp Signal Processing. (0: None; 1: Square wave + LP filter; 2: Adj. spectrum),1";
                                        break;
                                    // Enable flags such as 10099 and 10100 give their options as
                                    // '(0:Disable; 1:Enable)'. The whole parenthesised text stays
                                    // in the description column.
                                    case "10099":
                                        registerNamevalue = "DCS_TempInputEnable,Pressure input from DCS register (0:Disable; 1:Enable),0";
                                        break;
                                    case "10100":
                                        registerNamevalue = "DCS_PressInputEnable,Temperature input from DCS register (0:Disable; 1:Enable),0";
                                        break;
                                    case "10101":
                                        registerNamevalue = "IndexRxEnd_Adjust,Additional adjustment in CW phase detection (Only for temporary use),90";
                                        break;
                                    // 10102's description contains a number with a decimal point.
                                    // Only commas split fields, so that text stays in one column
                                    // and the default is '0'.
                                    case "10102":
                                        registerNamevalue = "ResetTotalizers,Sets all totalizers on current system to zero (Reset code: 3787.87),0";
                                        break;
                                    case "10103":
                                        registerNamevalue = "SignalOutput_SP,Send measured signal to Service Port (sign.select is bit coded 16bit value),0";
                                        break;
                                    case "10104":
                                        registerNamevalue = "SignOut_SP_EnvSize,No. of corr.envelope samples to be sent to Service Port,400";
                                        break;
                                    case "10105":
                                        registerNamevalue = "TempK_SubstituteVal,Subsittute value for Temperature (substitute for temp. reading from P&T),293.15";
                                        break;
                                    case "10106":
                                        registerNamevalue = "PressB_SubstituteVal,Subsittute value for Pressure (substitute for press reading from P&T),1.01325";
                                        break;
                                    // 10107 to 10109 are placeholders: ' -, -, -' yields three '
                                    // -' columns, marking addresses the table lists but does not
                                    // name.
                                    case "10107":
                                        registerNamevalue = " -, -, -";
                                        break;

                                    case "10108":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10109":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // 10110 to 10119 have a name, '0' as description and ' -' as
                                    // default, so these rows show 0 in the description column.
                                    case "10110":
                                        registerNamevalue = "UpdateRate,0, -";
                                        break;
                                    case "10111":
                                        registerNamevalue = "MeasurementCycleRate,0, -";
                                        break;
                                    case "10112":
                                        registerNamevalue = "PingRateChirpDn,0, -";
                                        break;
                                    case "10113":
                                        registerNamevalue = "PingRateChirpUp,0, -";
                                        break;
                                    case "10114":
                                        registerNamevalue = "PingRateCwDn,0, -";
                                        break;
                                    case "10115":
                                        registerNamevalue = "PingRateCwUp,0, -";
                                        break;
                                    case "10116":
                                        registerNamevalue = "TransDistNom,0, -";
                                        break;
                                    case "10117":
                                        registerNamevalue = "FlowVelScaleFactor,0, -";
                                        break;
                                    case "10118":
                                        registerNamevalue = "Chirp_T_Actual,0, -";
                                        break;
                                    case "10119":
                                        registerNamevalue = "CW_T_Actual,0, -";
                                        break;
                                    // Placeholders run from 10160 to 10176. Addresses 10120 to
                                    // 10159 have no entry at all and would appear as 'N/A' rows.
                                    case "10160":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10161":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10162":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10163":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10164":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10165":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10166":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10167":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10168":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10169":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10170":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10171":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10172":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10173":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10174":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10175":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "10176":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // The 3000 block starts here, after the 10000 block. A switch
                                    // on strings does not depend on label order, so blocks can be
                                    // placed in any order.
                                    case "3000":
                                        registerNamevalue = "SPI_MasterID,For internal ues only.  SPI master: DSP: 111.0; I/O-module:222.0,111";
                                        break;
                                    case "3001":
                                        registerNamevalue = "ID_Hi,ID no. high word (Production year), -";
                                        break;
                                    case "3002":
                                        registerNamevalue = "ID_Lo,ID no. low word (Consecutive serial number), -";
                                        break;
                                    case "3003":
                                        registerNamevalue = "AppCodeVersion,DSP Software version, -";
                                        break;
                                    case "3004":
                                        registerNamevalue = "HW_Version,DSP Hardware version,1";
                                        break;
                                    case "3005":
                                        registerNamevalue = "SystemConfiguration,System configuration (1:Single(ch1); 2:Single(ch2); 3:Dual path; 4:Double),1";
                                        break;
                                    // The defaults of 3006 to 3011 are themselves register
                                    // addresses, 3024 to 3029, written only as text. Nothing in
                                    // this method follows them to another row.
                                    case "3006":
                                        registerNamevalue = "CL1_reg,Currentloop 1; output variable/register (DCS register addr.),3024";
                                        break;
                                    case "3007":
                                        registerNamevalue = "CL2_reg,Currentloop 2; output variable/register (DCS register addr.),3025";
                                        break;
                                    case "3008":
                                        registerNamevalue = "CL3_reg,Currentloop 3; output variable/register (DCS register addr.),3026";
                                        break;
                                    case "3009":
                                        registerNamevalue = "CL4_reg,Currentloop 4; output variable/register (DCS register addr.),3027";
                                        break;
                                    case "3010":
                                        registerNamevalue = "CL5_reg,Currentloop 5; output variable/register (DCS register addr.),3028";
                                        break;
                                    case "3011":
                                        registerNamevalue = "CL6_reg,Currentloop 6; output variable/register (DCS register addr.),3029";
                                        break;
                                    // Hi/lo range pairs alternate by address, hi at even addresses
                                    // and lo at the odd ones, with defaults 20 and 4.
                                    case "3012":
                                        registerNamevalue = "CL1_hi,Currentloop 1; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3013":
                                        registerNamevalue = "CL1_lo,Currentloop 1; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3014":
                                        registerNamevalue = "CL2_hi,Currentloop 2; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3015":
                                        registerNamevalue = "CL2_lo,Currentloop 2; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3016":
                                        registerNamevalue = "CL3_hi,Currentloop 3; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3017":
                                        registerNamevalue = "CL3_lo,Currentloop 3; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3018":
                                        registerNamevalue = "CL4_hi,Currentloop 4; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3019":
                                        registerNamevalue = "CL4_lo,Currentloop 4; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3020":
                                        registerNamevalue = "CL5_hi,Currentloop 5; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3021":
                                        registerNamevalue = "CL5_lo,Currentloop 5; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3022":
                                        registerNamevalue = "CL6_hi,Currentloop 5; Hi-range (corresponding 20mA value),20";
                                        break;
                                    case "3023":
                                        registerNamevalue = "CL6_lo,Currentloop 5; Lo-range (corresponding 4mA value),4";
                                        break;
                                    case "3024":
                                        registerNamevalue = "TestValCL1,Currentloop 1; output variable testvalue ,0";
                                        break;
                                    case "3025":
                                        registerNamevalue = "TestValCL2,Currentloop 2; output variable testvalue ,0";
                                        break;
                                    case "3026":
                                        registerNamevalue = "TestValCL3,Currentloop 3; output variable testvalue ,0";
                                        break;
                                    case "3027":
                                        registerNamevalue = "TestValCL4,Currentloop 4; output variable testvalue ,0";
                                        break;
                                    case "3028":
                                        registerNamevalue = "TestValCL5,Currentloop 5; output variable testvalue ,0";
                                        break;
                                    case "3029":
                                        registerNamevalue = "TestValCL6,Currentloop 6; output variable testvalue ,0";
                                        break;
                                    case "3030":
                                        registerNamevalue = "IO_Initialized,I/O-module initialization flag (0: Failed; 1:OK),1";
                                        break;
                                    case "3031":
                                        registerNamevalue = "PT_Initialized,P&T-module initialization flag (0: Failed; 1:OK),1";
                                        break;
                                    case "3032":
                                        registerNamevalue = "FactoryConfig,(9889:Reload Def. Conf.; 9876:Refresh Conf.; 999:save conf; 9889.1:erase conf.),0";
                                        break;
                                    case "3033":
                                        registerNamevalue = "FactoryConfTimeTag,Time tag of the last loaded factory config (32 bit value), -";
                                        break;
                                    case "3034":
                                        registerNamevalue = "UART_PrintOut,Configuration of DSP UART printout. (to PC-terminal or Serviceport),1";
                                        break;
                                    case "3035":
                                        registerNamevalue = "SDRAM_Size,SDRAM size (ext. SDRAM memory on DSP-module),16";
                                        break;
                                    case "3036":
                                        registerNamevalue = "Flash1_Size,Primary Flash memory size  (prog. and conf. memory),1";
                                        break;
                                    case "3037":
                                        registerNamevalue = "Flash2_Size,Secondary Flash memory size  (additional memory),1";
                                        break;
                                    // These defaults are mixed letters and digits. They are copied
                                    // as strings and never converted.
                                    case "3038":
                                        registerNamevalue = "DSPID,DSP Device ID,E5040003";
                                        break;
                                    case "3039":
                                        registerNamevalue = "ChipID,Chip ID; Standard Manufacturer?s Identification Code (JEDEC JEP106),427A50CB";
                                        break;
                                    case "3040":
                                        registerNamevalue = "AppCodeSize,Size of DSP application code , -";
                                        break;
                                    case "3041":
                                        registerNamevalue = "AppCodeChksum,Chk.sum of DSP application code , -";
                                        break;
                                    case "3042":
                                        registerNamevalue = "AppCodeDate,DSP application code; Date   (compilation date), -";
                                        break;
                                    case "3043":
                                        registerNamevalue = "AppCodeTime,DSP application code; Time   (compilation time), -";
                                        break;
                                    case "3044":
                                        registerNamevalue = "DSP_SerialNo,DSP-module; Serial number, -";
                                        break;
                                    case "3045":
                                        registerNamevalue = "AFE_SerialNo,Analog Front End-module; Serial number, -";
                                        break;
                                    case "3046":
                                        registerNamevalue = "ISM_SerialNo,IS Barriers-module; Serial number, -";
                                        break;
                                    // Like the current-loop entries above, 3047 to 3051 name
                                    // another register as default (3059 to 3063). Then 3052 to
                                    // 3058 give offset and scale defaults of 0 and 1.
                                    case "3047":
                                        registerNamevalue = "PF1_reg,Pulse/Frequency-1 output; variable/register (DCS register addr.),3059";
                                        break;
                                    case "3048":
                                        registerNamevalue = "PF2_reg,Pulse/Frequency-2 output; variable/register (DCS register addr.),3060";
                                        break;
                                    case "3049":
                                        registerNamevalue = "P3_reg,Pulse-3 output; variable/register (DCS register addr.),3061";
                                        break;
                                    case "3050":
                                        registerNamevalue = "P4_reg,Pulse-4 output; variable/register (DCS register addr.),3062";
                                        break;
                                    case "3051":
                                        registerNamevalue = "P5_reg,Pulse-5 output; variable/register (DCS register addr.),3063";
                                        break;
                                    case "3052":
                                        registerNamevalue = "PF1_offset,Pulse/Frequency-1 output; Offset coefficient,0";
                                        break;
                                    case "3053":
                                        registerNamevalue = "PF1_scale,Pulse/Frequency-1 output; Scale factor,1";
                                        break;
                                    case "3054":
                                        registerNamevalue = "PF2_offset,Pulse/Frequency-2 output; Offset coefficient,0";
                                        break;
                                    case "3055":
                                        registerNamevalue = "PF2_scale,Pulse/Frequency-2 output; Scale factor,1";
                                        break;
                                    case "3056":
                                        registerNamevalue = "P3_scale,Pulse-3 output; Scale factor,1";
                                        break;
                                    case "3057":
                                        registerNamevalue = "P4_scale,Pulse-4 output; Scale factor,1";
                                        break;
                                    case "3058":
                                        registerNamevalue = "P5_scale,Pulse-5 output; Scale factor,1";
                                        break;
                                    case "3059":
                                        registerNamevalue = "TestValPF1,Pulse/Frequency-1; output variable testvalue ,0";
                                        break;
                                    case "3060":
                                        registerNamevalue = "TestValPF2,Pulse / Frequency - 2; output variable testvalue ,0";
                                        break;
                                    case "3061":
                                        registerNamevalue = "TestValP3,Pulse - 3; output variable testvalue ,0";
                                        break;
                                    case "3062":
                                        registerNamevalue = "TestValP4,Pulse - 4; output variable testvalue ,0";
                                        break;
                                    case "3063":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3064":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3065":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3066":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3067":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3068":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    case "3069":
                                        registerNamevalue = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                        break;
                                    // 4050 to 4065 are offset/scale calibration pairs with
                                    // defaults 0 and 1; each offset is at an even address and its
                                    // scale at the next odd one.
                                    case "4050":
                                        registerNamevalue = "RTD1UpOffset,RTD offset coeffisient(calibration); System1 Upstream transducer,0";
                                        break;
                                    case "4051":
                                        registerNamevalue = "RTD1UpScale,RTD scale factor(calibration); System1 Upstream transducer,1";
                                        break;
                                    case "4052":
                                        registerNamevalue = "RTD1DnOffset,RTD offset coeffisient(calibration); System1 Downstream transducer,0";
                                        break;
                                    case "4053":
                                        registerNamevalue = "RTD1DnScale,RTD scale factor(calibration); System1 Downstream transducer,1";
                                        break;
                                    case "4054":
                                        registerNamevalue = "RTD2UpOffset,RTD offset coeffisient(calibration); System2 Upstream transducer,0";
                                        break;
                                    case "4055":
                                        registerNamevalue = "RTD2UpScale,RTD scale factor(calibration); System2 Upstream transducer,1";
                                        break;
                                    case "4056":
                                        registerNamevalue = "RTD2DnOffset,RTD offset coeffisient(calibration); System2 Downstream transducer,0";
                                        break;
                                    case "4057":
                                        registerNamevalue = "RTD2DnScale,RTD scale factor(calibration); System2 Downstream transducer,1";
                                        break;
                                    case "4058":
                                        registerNamevalue = "CL_Prs1Offset,Current loop Prs1; offset coeffisient(calibration),0";
                                        break;
                                    case "4059":
                                        registerNamevalue = "CL_Prs1Scale,Current loop Prs1; scale factor(calibration),1";
                                        break;
                                    case "4060":
                                        registerNamevalue = "CL_Temp1Offset,Current loop Tmp1; offset coeffisient(calibration),0";
                                        break;
                                    case "4061":
                                        registerNamevalue = "CL_Temp1Scale,Current loop Tmp1; scale factor(calibration),1";
                                        break;
                                    case "4062":
                                        registerNamevalue = "CL_Prs2Offset,Current loop Prs2; offset coeffisient(calibration),0";
                                        break;
                                    case "4063":
                                        registerNamevalue = "CL_Prs2Scale,Current loop Prs2; scale factor(calibration),1";
                                        break;
                                    case "4064":
                                        registerNamevalue = "CL_Temp2Offset,Current loop Tmp2; offset coeffisient(calibration),0";
                                        break;
                                    case "4065":
                                        registerNamevalue = "CL_Temp2Scale,Current loop Tmp2; scale factor(calibration),1";
                                        break;
                                    // Placeholders from 4066 to 4069. 4072 to 4074, 4079, 4088,
                                    // 4089 and 4094 below are placeholders too.
                                    case "4066":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4067":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4068":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4069":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // Bit-mapped configuration entries. Defaults such as 'f001' go
                                    // into the default column as plain text.
                                    case "4070":
                                        registerNamevalue = "InputConf,Input configuration(Individual Press. and Temp. inputs Enable/ Disable; Bit - mapped),f001";
                                        break;
                                    case "4071":
                                        registerNamevalue = "HartConf,HART configuration(HART inputs Enable/ Disable; Bit - mapped),8800";
                                        break;
                                    case "4072":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4073":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4074":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4075":
                                        registerNamevalue = "Press1ProcessConf,Press.syst.1 Processing Configuration(Input select;?etc.; Bit - mapped),5221";
                                        break;
                                    case "4076":
                                        registerNamevalue = "Temp1ProcessConf,Temp.syst.1 Processing Configuration(Input select;?etc.; Bit - mapped),5221";
                                        break;
                                    case "4077":
                                        registerNamevalue = "Press2ProcessConf,Press.syst.2 Processing Configuration(Input select;?etc.; Bit - mapped),0";
                                        break;
                                    case "4078":
                                        registerNamevalue = "Temp2ProcessConf,Temp.syst.2 Processing Configuration(Input select;?etc.; Bit - mapped),0";
                                        break;
                                    case "4079":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // 4080 to 4087 give the 4 mA and 20 mA range ends for four
                                    // inputs; the temperature defaults are decimals such as
                                    // '273.15'.
                                    case "4080":
                                        registerNamevalue = "CL_Press1_MinRange_4mA,Min.range value(4mA value) for CurrentLoop Prs1,0";
                                        break;
                                    case "4081":
                                        registerNamevalue = "CL_Press1_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Prs1,3";
                                        break;
                                    case "4082":
                                        registerNamevalue = "CL_Temp1_MinRange_4mA;,Min.range value(4mA value) for CurrentLoop Tmp1,273.15";
                                        break;
                                    case "4083":
                                        registerNamevalue = "CL_Temp1_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Tmp1,373.15";
                                        break;
                                    case "4084":
                                        registerNamevalue = "CL_Press2_MinRange_4mA;,Min.range value(4mA value) for CurrentLoop Prs2,0";
                                        break;
                                    case "4085":
                                        registerNamevalue = "CL_Press2_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Prs2,3";
                                        break;
                                    case "4086":
                                        registerNamevalue = "CL_Temp2_MinRange_4mA,Min.range value(4mA value) for CurrentLoop Tmp2,273.15";
                                        break;
                                    case "4087":
                                        registerNamevalue = "CL_Temp2_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Tmp2,373.15";
                                        break;
                                    case "4088":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4089":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "4090":
                                        registerNamevalue = "ValidSettingsPress1,Validation settings; Press. system1 (QC parameters; Max.Disp.;Max.Change ),202";
                                        break;
                                    case "4091":
                                        registerNamevalue = "ValidSettingsTemp1,Validation settings; Temp. system1 (QC parameters; Max.Disp.;Max.Change ),505";
                                        break;
                                    case "4092":
                                        registerNamevalue = "ValidSettingsPress2,Validation settings; Press. system2 (QC parameters; Max.Disp.;Max.Change ),202";
                                        break;
                                    case "4093":
                                        registerNamevalue = "ValidSettingsTemp2,Validation settings; Temp. system2 (QC parameters; Max.Disp.;Max.Change ),505";
                                        break;
                                    case "4094":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // 4095 to 4099 use the same names (SerialNo, VersionBootLoader
                                    // and others) as 5095 to 5099. Only the description column
                                    // shows which module a row belongs to, so the name column
                                    // alone is not unique.
                                    case "4095":
                                        registerNamevalue = "SerialNo,P&T-module Serial Number, -";
                                        break;
                                    case "4096":
                                        registerNamevalue = "VersionBootLoader,P&T-module Boot Loader version, -";
                                        break;
                                    case "4097":
                                        registerNamevalue = "VersionAppCode,P&T-module Application Code version, -";
                                        break;
                                    case "4098":
                                        registerNamevalue = "ChkSumBootLoader,P&T-module Boot Loader Checksum, -";
                                        break;
                                    case "4099":
                                        registerNamevalue = "ChkSumAppCode,P&T-module Application Code CheckSum, -";
                                        break;
                                    // Output calibration pairs 5020 to 5031: an offset and then a
                                    // scale for each of six loops, with defaults 0 and 1.
                                    case "5020":
                                        registerNamevalue = "CL1_Offset,Current loop 1 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5021":
                                        registerNamevalue = "CL1_Scale,Current loop 1 (output); scale factor (calibration),1";
                                        break;
                                    case "5022":
                                        registerNamevalue = "CL2_Offset,Current loop 2 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5023":
                                        registerNamevalue = "CL2_Scale,Current loop 2 (output); scale factor (calibration),1";
                                        break;
                                    case "5024":
                                        registerNamevalue = "CL3_Offset,Current loop 3 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5025":
                                        registerNamevalue = "CL3_Scale,Current loop 3 (output); scale factor (calibration),1";
                                        break;
                                    case "5026":
                                        registerNamevalue = "CL4_Offset,Current loop 4 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5027":
                                        registerNamevalue = "CL4_Scale,Current loop 4 (output); scale factor (calibration),1";
                                        break;
                                    case "5028":
                                        registerNamevalue = "CL5_Offset,Current loop 5 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5029":
                                        registerNamevalue = "CL5_Scale,Current loop 5 (output); scale factor (calibration),1";
                                        break;
                                    case "5030":
                                        registerNamevalue = "CL6_Offset,Current loop 6 (output); offset coeffisient (calibration),0";
                                        break;
                                    case "5031":
                                        registerNamevalue = "CL6_Scale,Current loop 6 (output); scale factor (calibration),1";
                                        break;
                                    // 5032's description and default both begin with a space ('
                                    // 0-inactive; 1-active' and ' 0'), because text after each
                                    // comma is kept untrimmed. Placeholders follow from 5033 to
                                    // 5039.
                                    case "5032":
                                        registerNamevalue = "iNamur_43, 0-inactive; 1-active, 0";
                                        break;
                                    case "5033":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5034":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5035":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5036":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5037":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5038":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5039":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // Frequency output calibration 5040 to 5043, followed by
                                    // placeholders 5044 to 5049.
                                    case "5040":
                                        registerNamevalue = "Freq1_Offset,Frequency output 1; offset coeffisient (calibration),0";
                                        break;
                                    case "5041":
                                        registerNamevalue = "Freq1_Scale,Frequency output 1; scale factort (calibration),1";
                                        break;
                                    case "5042":
                                        registerNamevalue = "Freq2_Offset,Frequency output 2; offset coeffisient (calibration),0";
                                        break;
                                    case "5043":
                                        registerNamevalue = "Freq2_Scale,Frequency output 2; scale factort (calibration),1";
                                        break;
                                    case "5044":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5045":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5046":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5047":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5048":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5049":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // Output and pulse configuration. The defaults for 5052 and
                                    // 5053, 1000 and 10000, are plain text.
                                    case "5050":
                                        registerNamevalue = "OutputEnable,Output enable register (Individual outputs Enable/Disable; Bit-mapped),200";
                                        break;
                                    case "5051":
                                        registerNamevalue = "PulseFreqConf,Pulse/Frequency outputs Configuration (Bit-mapped),1fc0";
                                        break;
                                    case "5052":
                                        registerNamevalue = "PulseWidthActive,Pulse outputs; Active level pulse width,1000";
                                        break;
                                    case "5053":
                                        registerNamevalue = "PulseWidthPassive,Pulse outputs; Passive level pulse width,10000";
                                        break;
                                    case "5054":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5055":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5056":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5057":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5058":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5059":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // Communication settings 5060 to 5068, several of them
                                    // bit-mapped with text defaults. 5069 is a placeholder.
                                    case "5060":
                                        registerNamevalue = "ModbusConf_SP,ServicePort; Modbus configuration (Slave addr.; Bit-mapped),101";
                                        break;
                                    case "5061":
                                        registerNamevalue = "ModbusBaud_SP,ServicePort; Modbus Baudrate,38400";
                                        break;
                                    case "5062":
                                        registerNamevalue = "ModbusFrame_SP,ServicePort; Modbus Frame format (Start/End delay;  Bit-mapped),22";
                                        break;
                                    case "5063":
                                        registerNamevalue = "ModbusConfig1,DCS Port System 1; Modbus configuration (Slave addr.;?etc.; Bit-mapped),e001";
                                        break;
                                    case "5064":
                                        registerNamevalue = "ModbusConfig2,DCS Port System 2; Modbus configuration (Slave addr.;?etc.; Bit-mapped),e101";
                                        break;
                                    case "5065":
                                        registerNamevalue = "ModbusBaud,DCS Port; Modbus Baudrate (system 1 & 2),19200";
                                        break;
                                    case "5066":
                                        registerNamevalue = "ModbusFrame,DCS Port; Modbus Frame format;syst. 1&2 (Start/End delay;?.etc.;  Bit-mapped),22";
                                        break;
                                    case "5067":
                                        registerNamevalue = "ModbusRegBaseAddr1,DCS Port; Modbus Base address for System 1,1000";
                                        break;
                                    case "5068":
                                        registerNamevalue = "ModbusRegBaseAddr2,DCS Port; Modbus Base address for System 2,2000";
                                        break;
                                    case "5069":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    // 5070 to 5080 cover identification and variable assignment.
                                    // Per their descriptions, the last four defaults are register
                                    // addresses in the 1000 range.
                                    case "5070":
                                        registerNamevalue = "HART_DevID_Hi,HART Dev-ID; high word (Production year); (copy of value in DSP-reg. ID_Hi), -";
                                        break;
                                    case "5071":
                                        registerNamevalue = "HART_DevID_Lo,HART Dev-ID;  low word (Serial number); (copy of value in DSP-reg. ID_Lo), -";
                                        break;
                                    case "5072":
                                        registerNamevalue = "HartPollAddr,HART poll address (short address);  (range: 0-15),1";
                                        break;
                                    case "5073":
                                        registerNamevalue = "HART_PVunit,HART Unit code for Primary variable,21";
                                        break;
                                    case "5074":
                                        registerNamevalue = "HART_SVunit,HART Unit code for Secondary variable,19";
                                        break;
                                    case "5075":
                                        registerNamevalue = "HART_TVunit,HART Unit code for Third variable,32";
                                        break;
                                    case "5076":
                                        registerNamevalue = "HART_FVunit,HART Unit code for Fourth variable,7";
                                        break;
                                    case "5077":
                                        registerNamevalue = "HART_PV_RegAddr,Register addr. for HART Primary variable (DCS register addr.),1011";
                                        break;
                                    case "5078":
                                        registerNamevalue = "HART_SV_RegAddr,Register addr. for HART Secondary variable (DCS register addr.),1008";
                                        break;
                                    case "5079":
                                        registerNamevalue = "HART_TV_RegAddr,Register addr. for HART Third variable (DCS register addr.),1031";
                                        break;
                                    case "5080":
                                        registerNamevalue = "HART_FV_RegAddr,Register addr. for HART Fourth variable (DCS register addr.),1030";
                                        break;
                                    case "5081":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5082":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5083":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5084":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5085":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5086":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5087":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5088":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5089":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5090":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5091":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5092":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5093":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5094":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "5095":
                                        registerNamevalue = "SerialNo,I/O-module Serial Number, -";
                                        break;
                                    case "5096":
                                        registerNamevalue = "VersionBootLoader,I/O-module Boot Loader version, -";
                                        break;
                                    case "5097":
                                        registerNamevalue = "VersionAppCode,I/O-module Application Code version, -";
                                        break;
                                    case "5098":
                                        registerNamevalue = "ChkSumBootLoader,I/O-module Boot Loader Checksum, -";
                                        break;
                                    case "5099":
                                        registerNamevalue = "ChkSumAppCode,I/O-module Application Code CheckSum, -";
                                        break;
                                    // 2100 to 2106 have ' -' as name and default. Only the
                                    // description column, 'System 2; DCS register', carries text.
                                    case "2100":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2101":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2102":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2103":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2104":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2105":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    case "2106":
                                        registerNamevalue = " -,System 2; DCS register, -";
                                        break;
                                    // The 20000 block uses the same address offsets as the 10000
                                    // block up to 20169 (20000, 20005, 20010, 20018, then 20023 to
                                    // 20119 and 20160 to 20169), but every entry is a placeholder.
                                    case "20000":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20005":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20010":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20018":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20023":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20024":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20025":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20026":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20027":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20028":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20029":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20030":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20031":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20032":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20033":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20034":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20035":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20036":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20037":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20038":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20039":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20040":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20041":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20042":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20043":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20044":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20045":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20046":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20047":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20048":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20049":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20050":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20051":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20052":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20053":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20054":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20055":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20056":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20057":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20058":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20059":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20060":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20061":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20062":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20063":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20064":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20065":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20066":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20067":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20068":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20069":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20070":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20071":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20072":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20073":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20074":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20075":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20076":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20077":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20078":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20079":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20080":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20081":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20082":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20083":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20084":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20085":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20086":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20087":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20088":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20089":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20090":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20091":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20092":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20093":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20094":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20095":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20096":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20097":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20098":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20099":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20100":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20101":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20102":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20103":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20104":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20105":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20106":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20107":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20108":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20109":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20110":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20111":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20112":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20113":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20114":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20115":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20116":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20117":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20118":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20119":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20160":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20161":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20162":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20163":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20164":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20165":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20166":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20167":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20168":
                                        registerNamevalue = " -, -, -";
                                        break;
                                    case "20169":
                                        registerNamevalue = " -, -, -";
                                        break;
                                }
                                // Splits at every comma. An entry with three fields gives the
                                // name, description and default columns. 'N/A' has no comma and
                                // yields one field, which sends the row to the else branch.
                                var regNumberHeadings = registerNamevalue.Split(',');
                                string wriLine;
                                // When an entry has more than three fields, only the first three
                                // are written. Placeholder entries ' -, -, -' also pass this test
                                // and produce three ' -' columns, which tells a listed but unnamed
                                // address apart from an unknown one shown as 'N/A'.
                                if (regNumberHeadings.Length >= 3)
                                {
                                    wriLine = regaddr + "\t" + value + "\t" + regNumberHeadings[0] + "\t" + regNumberHeadings[1] + "\t" + regNumberHeadings[2] + "\r\n";
                                    // The five-column header is written immediately before the row
                                    // for address 1000, wherever that row falls in the download. A
                                    // download without address 1000 gets no header row, and each
                                    // repeated 1000 line gets its own.
                                    if (regaddr == "1000")
                                    {
                                        wriLine = "Register Address\tValue\tRegister name\tDescription\tDef. Val.\r\n" + wriLine;
                                    }
                                }
                                else
                                {
                                    // Unknown addresses produce three columns (address, value and
                                    // 'N/A'), two fewer than annotated rows.
                                    wriLine = regaddr + "\t" + value + "\t" + registerNamevalue + "\r\n";
                                }
                                // Rows are written as they are built, so an exception on a later
                                // line leaves the rows written so far in the CSV, which the using
                                // block closes.
                                wr.Write(wriLine);
                            }
                        }
                        wr.Close();
                        
                    }
                        // File.Copy does not overwrite. If a copy with the same second-resolution
                        // name already exists, it throws, although the CSV has already been
                        // written, and the completion handler then hides the loader and shows the error.
                        File.Copy(ascFileName, ascFileName1);

                        // Reached only if every earlier step succeeded. After an exception, the
                        // shared completion handler resets the loader and blinking instead.
                        MainWindow._MainWindow.arc.LoaderVisibility = "Collapsed";
                        MainWindow._MainWindow.arc.IsBlinking = false;
                        // Opens the annotated CSV, not the raw text file, with the shell's
                        // associated application.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filepath) { UseShellExecute = true });

                        // The list refresh and the message box both run on the UI thread. Invoke
                        // blocks the worker until the user dismisses the message, so
                        // RunWorkerCompleted, which clears the busy indicator and resumes live
                        // data, runs only after that.
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            lbDataLogFileList.ItemsSource = new FetchListOfFiles();
                            // Remove(0, 1) drops the leading separator from fileName because
                            // logFileFolderPath already ends in one, so '\\Configuration-...csv'
                            // appears as '...\\_Logs\\Configuration-...csv'.
                            MessageBox.Show(Properties.Resources.DataLoggingMessage2 + " " + logFileFolderPath + fileName.Remove(0, 1));
                        }));
                };

                // The same completion handler as the history download resumes live data and clears
                // the busy indicator here too.
                worker.RunWorkerCompleted += RunWorkerCompleted;

                worker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Completion handler for both downloads. It always resumes live data and clears the busy
        /// indicator, which the click handlers set before starting. The loader and blinking are
        /// reset here only on error, because a DoWork that succeeds resets them itself.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainWindow._MainWindow.arc.FetchLiveData = true;
            MainWindow._MainWindow.radBusyIndicator.IsBusy = false;
            if (e.Error != null)
            {
                MainWindow._MainWindow.arc.LoaderVisibility = "Collapsed";
                MainWindow._MainWindow.arc.IsBlinking = false;
                MessageBox.Show(e.Error.Message);
            }
        }

        /// <summary>
        /// Opens the double-clicked file with its associated application. SelectedIndex is -1 when
        /// nothing is selected, for example after a double-click on empty space, and then nothing
        /// happens.
        /// </summary>
        private void lbDataLogFileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedIndex = lbDataLogFileList.SelectedIndex;
            if (selectedIndex > -1)
            {
                // The item's text is treated as a file name inside the log folder, so the list has
                // to present bare names for the lookup below to find the file.
                var selectedItem = lbDataLogFileList.Items[selectedIndex].ToString();
                // The file may have been removed outside the program since the list was built. In
                // that case the user is told, and the list is rebuilt with a fresh
                // FetchListOfFiles.
                if (File.Exists(logFileFolderPath + selectedItem))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logFileFolderPath + selectedItem) { UseShellExecute = true });
                }
                else
                {
                    MessageBox.Show(Properties.Resources.DataLoggingMessage3);
                    lbDataLogFileList.ItemsSource = new FetchListOfFiles();
                }
            }
        }

        /// <summary>
        /// Opens the _Logs folder in the shell. If the folder does not exist, a message is shown
        /// and nothing is created.
        /// </summary>
        private void btnOpenLogFolder_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(logFileFolderPath))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logFileFolderPath) { UseShellExecute = true });
            }
            else
            {
                MessageBox.Show(Properties.Resources.DataLoggingMessage4);
            }
        }
    }
}
