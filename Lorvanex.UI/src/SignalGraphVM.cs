/*
 * Holds the chart view model for two signal traces, one upstream and one downstream, each kept in
 * a DownloadedSignal stored in a fixed array. Data arrives three ways: from a file, from a demo
 * file, or from a device download run on a BackgroundWorker. Each way fills both signals and their
 * correlation-top points and then calls UpdateSignalProperties, which copies collections,
 * statistics and offsets into bindable properties that raise PropertyChanged. The raw text of the
 * loaded data is kept in signalsAsText so it can be saved as .txt, and the chart element itself
 * can be exported as PNG or BMP. Work that touches the signals after a background download is
 * posted through the caller's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Charting;
using Telerik.Windows.Media.Imaging;

namespace Lorvanex.UI
{
    internal class SignalGraphVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Raw text of the data loaded so far. File loads replace it, downloads append to it,
        /// ClearSignals empties it, and SaveToTxt writes it out unchanged.
        /// </summary>
        internal string signalsAsText;
        private ObservableCollection<ScatterDataPoint> upstreamSignalPoints;
        private ObservableCollection<ScatterDataPoint> upstreamCorrTop;
        private ObservableCollection<ScatterDataPoint> downstreamSignalPoints;
        private ObservableCollection<ScatterDataPoint> downstreamCorrTop;
        private string upstreamMaxValue;
        private string downstreamMaxValue;
        private string upstreamMinValue;
        private string downstreamMinValue;
        private string upstreamAvgValue;
        private string downstreamAvgValue;
        private int upstreamOffsetValue;
        private int downstreamOffsetValue;
        private string downstreamName;
        private string upstreamName;
        /// <summary>
        /// The four numeric axis bounds go to the chart. An infinite value is what
        /// SetXAxisAutomatically and SetYAxisAutomatically store. The four string fields below hold
        /// their "F0" text for display.
        /// </summary>
        private double axisXMinValue;
        private double axisYMinValue;
        private double axisXMaxValue;
        private double axisYMaxValue;
        private string stringAxisXMinValue;
        private string stringAxisYMinValue;
        private string stringAxisXMaxValue;
        private string stringAxisYMaxValue;

        /// <summary>
        /// True while a device download is running; DownloadSignal uses it to refuse a second
        /// download started at the same time.
        /// </summary>
        private bool _isDownloading;
        private double _finishedDownload;

        private bool isAppendOn;
        private bool isXAxisAutomatically;
        private bool isYAxisAutomatically;
        private bool isUpstreamVisible;
        private bool isDownstreamVisible;

        /// <summary>
        /// Indexed by the SignalHandler.UPSTREAM and DOWNSTREAM constants; SignalUp and SignalDn
        /// are shorthands for those two slots.
        /// </summary>
        private readonly DownloadedSignal[] signals = new DownloadedSignal[SignalHandler.SIGNAL_COUNT];

        public SignalGraphVM()
        {
            // The signals must exist before their Title is read for the names and before
            // UpdateSignalProperties reads their values.
            signals[SignalHandler.UPSTREAM] = new DownloadedSignal(Properties.Resources.SignalControlMessage1);
            signals[SignalHandler.UPSTREAM].OnValuesChanged += UpValuesChanged;
            UpstreamName = SignalUp.Title;

            signals[SignalHandler.DOWNSTREAM] = new DownloadedSignal(Properties.Resources.SignalControlMessage2);
            signals[SignalHandler.DOWNSTREAM].OnValuesChanged += DnValuesChanged;
            DownstreamName = SignalDn.Title;

            // Both axes start with infinite bounds, so the displayed strings set just below are
            // formatted infinities rather than numbers.
            IsXAxisAutomatically = true;
            SetXAxisAutomatically();

            IsYAxisAutomatically = true;
            SetYAxisAutomatically();

            UpdateXAxisDisplayedProperties(AxisXMinValue, AxisXMaxValue);
            UpdateYAxisDisplayedProperties(AxisYMinValue, AxisYMaxValue);

            UpdateSignalProperties();
            IsAppendOn = false;

            IsUpstreamVisible = true;
            IsDownstreamVisible = true;
        }

        private DownloadedSignal SignalUp
        {
            get { return signals[SignalHandler.UPSTREAM]; }
        }

        private DownloadedSignal SignalDn
        {
            get { return signals[SignalHandler.DOWNSTREAM]; }
        }

        #region Load signal methods

        /// <summary>
        /// Queues the whole load on the dispatcher, so it returns at once, and the parsing and file
        /// reading run on the dispatcher thread. Unless append mode is on, old data is cleared
        /// first. The text read from the file replaces signalsAsText, even in append mode.
        /// </summary>
        public virtual void LoadSignal(string filename, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsAppendOn == false) ClearSignals();
                string signalText;
                var parsedData = SignalHandler.LoadFromFile(filename, out signalText);
                signalsAsText = signalText;

                SignalUp.AddRangeValues(parsedData[SignalHandler.UPSTREAM]);
                SignalDn.AddRangeValues(parsedData[SignalHandler.DOWNSTREAM]);

                SignalUp.UpdateCorrTopPoint(parsedData[SignalHandler.UPSTREAM_CORRTOP]);
                SignalDn.UpdateCorrTopPoint(parsedData[SignalHandler.DOWNSTREAM_CORRTOP]);

                UpdateSignalProperties();
            }));
        }

        #endregion

        #region Clear signal methods

        /// <summary>
        /// Empties both signals and the saved text, returns both axes to infinite bounds with their
        /// automatic flags set, and switches append mode off. A load or download that follows will
        /// therefore clear again unless the user turns append back on.
        /// </summary>
        internal void ClearSignals()
        {
            SignalUp.Clear();
            SignalDn.Clear();
            signalsAsText = string.Empty;

            SetXAxisAutomatically();
            SetYAxisAutomatically();

            IsXAxisAutomatically = true;
            IsYAxisAutomatically = true;

            IsAppendOn = false;

            // Republishes the now-empty collections and statistics so the bound view drops the old
            // traces.
            UpdateSignalProperties();
        }

        #endregion

        #region Set properties methods

        /// <summary>
        /// Parses with the current culture. Text that does not parse leaves the bound unchanged,
        /// and nothing checks that the minimum stays below the maximum. The three setters that
        /// follow work the same way.
        /// </summary>
        internal void SetMinX(string text)
        {
            double par;
            if (double.TryParse(text, out par))
            {
                AxisXMinValue = par;
            }
        }

        internal void SetMinY(string text)
        {
            double par;
            if (double.TryParse(text, out par))
            {
                AxisYMinValue = par;
            }
        }

        internal void SetMaxX(string text)
        {
            double par;
            if (double.TryParse(text, out par))
            {
                AxisXMaxValue = par;
            }
        }

        internal void SetMaxY(string text)
        {
            double par;
            if (double.TryParse(text, out par))
            {
                AxisYMaxValue = par;
            }
        }

        /// <summary>
        /// Sets both Y bounds to infinities; the constructor and ClearSignals call this together
        /// with setting IsYAxisAutomatically to true.
        /// </summary>
        public void SetYAxisAutomatically()
        {
            AxisYMinValue = double.NegativeInfinity;
            AxisYMaxValue = double.PositiveInfinity;
        }

        public void SetXAxisAutomatically()
        {
            AxisXMinValue = double.NegativeInfinity;
            AxisXMaxValue = double.PositiveInfinity;
        }

        /// <summary>
        /// Assigns the signals' current collections by reference, so each setter raises
        /// PropertyChanged even if the collection object is the same. Min and max use "F0", so 12.6
        /// shows as "13", and the average uses "F2", so 3.14159 shows as "3.14".
        /// </summary>
        private void UpdateSignalProperties()
        {
            UpstreamSignalPoints = SignalUp.CartesianValues;
            DownstreamSignalPoints = SignalDn.CartesianValues;

            UpstreamCorrTop = SignalUp.CorrTop;
            DownstreamCorrTop = SignalDn.CorrTop;

            UpstreamMaxValue = SignalUp.MaxValue.ToString("F0");
            DownstreamMaxValue = SignalDn.MaxValue.ToString("F0");

            UpstreamMinValue = SignalUp.MinValue.ToString("F0");
            DownstreamMinValue = SignalDn.MinValue.ToString("F0");

            UpstreamAvgValue = SignalUp.Average.ToString("F2");
            DownstreamAvgValue = SignalDn.Average.ToString("F2");

            UpstreamOffsetValue = SignalUp.Offset;
            DownstreamOffsetValue = SignalDn.Offset;
        }

        /// <summary>
        /// Only whole numbers are accepted, so "2.5" or an empty box leaves the offset as it was.
        /// After the new offset is stored, the bound offset and statistics are republished and then
        /// the signal is refreshed. UpdateOffsetDn does the same for the downstream signal.
        /// </summary>
        internal void UpdateOffsetUp(string text)
        {
            int par;
            if (int.TryParse(text, out par))
            {
                SignalUp.Offset = par;
                UpdateSignalProperties();
                SignalUp.Refresh();
            }
        }

        internal void UpdateOffsetDn(string text)
        {
            int par;
            if (int.TryParse(text, out par))
            {
                SignalDn.Offset = par;
                UpdateSignalProperties();
                SignalDn.Refresh();
            }
        }

        #endregion

        #region Save signal methods

        /// <summary>
        /// Chooses the output by the ending of fileName, and the check is case-sensitive. Any other
        /// ending, including ".TXT", saves both text and PNG. For example "trace" gives
        /// "trace_&lt;stamp&gt;.txt" and "trace_&lt;stamp&gt;.png".
        /// </summary>
        internal void SaveSignal(FrameworkElement chartGrid, string fileName)
        {
            if (fileName.EndsWith(".txt"))
            {
                SaveToTxt(fileName);
                return;
            }

            if (fileName.EndsWith(".png"))
            {
                SaveToPng(chartGrid, fileName);
                return;
            }

            if (fileName.EndsWith(".bmp"))
            {
                SaveToBmp(chartGrid, fileName);
                return;
            }

            // The "hh" and "tt" parts give a 12-hour clock with an AM/PM designator, so both files
            // from one call share the same stamp.
            var timestamp = DateTime.Now.ToString("yyyyMMdd_hhmmsstt");

            SaveToTxt(fileName + "_" + timestamp + ".txt");
            SaveToPng(chartGrid, fileName + "_" + timestamp + ".png");
        }

        /// <summary>
        /// Returns at once while a download is already running. In demo mode it reads a bundled
        /// demo file chosen by signal type, synchronously on the calling thread, and never sets
        /// IsDownloading. Otherwise it downloads on a BackgroundWorker and applies the result
        /// through the dispatcher.
        /// </summary>
        internal void DownloadSignal(SignalHandler.SignalType signalType, Dispatcher dispatcher)
        {
            if (IsDownloading) return;
            if (MainWindow._MainWindow.arc.IsDemoMode)
            {
                string filename;
                switch (signalType)
                {
                    case SignalHandler.SignalType.Chirp_CH1:
                    case SignalHandler.SignalType.Chirp_CH2:
                        filename = FileHelper.AssemblyDirectory + @"\Chirp_demo";
                        break;
                    case SignalHandler.SignalType.Cw_CH1:
                    case SignalHandler.SignalType.Cw_CH2:
                        filename = FileHelper.AssemblyDirectory + @"\CW_demo";
                        break;
                    case SignalHandler.SignalType.Corr_CH1:
                    case SignalHandler.SignalType.Corr_CH2:
                        filename = FileHelper.AssemblyDirectory + @"\CorrEnv_demo";
                        break;
                    // Types with no case of their own fall back to the chirp demo file.
                    default:
                        filename = FileHelper.AssemblyDirectory + @"\Chirp_demo";
                        break;
                }
                var timer1 = new Stopwatch();
                timer1.Start();
                if (IsAppendOn == false) ClearSignals();

                var signalsAsText1 = string.Empty;
                var parsedData1 = SignalHandler.LoadFromFile(filename, out signalsAsText1);

                SignalUp.AddRangeValues(parsedData1[SignalHandler.UPSTREAM]);
                SignalDn.AddRangeValues(parsedData1[SignalHandler.DOWNSTREAM]);

                SignalUp.UpdateCorrTopPoint(parsedData1[SignalHandler.UPSTREAM_CORRTOP]);
                SignalDn.UpdateCorrTopPoint(parsedData1[SignalHandler.DOWNSTREAM_CORRTOP]);

                // Unlike LoadSignal, the demo text is appended, so in append mode a .txt save
                // holds every demo load since the last clear.
                signalsAsText += signalsAsText1;

                UpdateSignalProperties();
                timer1.Stop();
                return;
            }
            // Progress only ever jumps from 0 here to 100 when the result has been applied; no
            // value in between is reported.
            FinishedDownload = 0;
            IsDownloading = true;

            var bw = new System.ComponentModel.BackgroundWorker();
            bw.DoWork += (ss, ee) =>
            {
                // Replaced by the first download call; the one-element array is only an initial
                // value.
                var parsedData = new List<int>[1];
                var downloadedText = string.Empty;
                var attemtCount = 3;
                // Up to three attempts with a 500 ms pause after each rejected one. If all three
                // fail the check, the last result is still applied.
                for (var attempt = 0; attempt < attemtCount; attempt++)
                {
                    parsedData = SignalHandler.DownlodSignal(signalType, out downloadedText);
                    if (IsSignalCorrect(signalType, parsedData)) break;
                    Thread.Sleep(500);
                }

                // Signals and bound properties are changed only on the dispatcher thread, never on
                // the worker thread.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsAppendOn == false) ClearSignals();

                    signalsAsText += downloadedText;

                    SignalUp.AddRangeValues(parsedData[SignalHandler.UPSTREAM]);
                    SignalDn.AddRangeValues(parsedData[SignalHandler.DOWNSTREAM]);

                    SignalUp.UpdateCorrTopPoint(parsedData[SignalHandler.UPSTREAM_CORRTOP]);
                    SignalDn.UpdateCorrTopPoint(parsedData[SignalHandler.DOWNSTREAM_CORRTOP]);

                    UpdateSignalProperties();
                    FinishedDownload = 100;
                    IsDownloading = false;
                }));
            };
            // If DownlodSignal throws, the dispatcher block above is never queued. This handler
            // then resets IsDownloading so that later downloads are not blocked forever.
            bw.RunWorkerCompleted += (ss, ee) =>
            {
                if (ee.Error != null)
                {
                    dispatcher.BeginInvoke(new Action(() => { IsDownloading = false; }));
                }
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// The result depends only on how many values list 0 holds: 99 values fail and 100 pass.
        /// </summary>
        private bool IsSignalCorrect(SignalHandler.SignalType signalType, List<int>[] signal)
        {
            var correct = false;
            if (signal[0].Count < 100) correct = false;
            else correct = true;

            return correct;
        }

        /// <summary>
        /// Renders the chart element through the Telerik ExportToImage extension into the opened
        /// file stream. The stream is disposed when the using block ends. SaveToPng differs only in
        /// the encoder.
        /// </summary>
        private void SaveToBmp(FrameworkElement chartGrid, string fileName)
        {
            using (Stream output = File.Open(fileName, FileMode.OpenOrCreate))
            {
                chartGrid.ExportToImage(output, new BmpBitmapEncoder());
            }
        }

        private void SaveToPng(FrameworkElement chartGrid, string fileName)
        {
            using (Stream output = File.Open(fileName, FileMode.OpenOrCreate))
            {
                chartGrid.ExportToImage(output, new PngBitmapEncoder());
            }
        }

        /// <summary>
        /// Writes the raw loaded text, not the offset-adjusted values shown on the chart.
        /// </summary>
        private void SaveToTxt(string fileName)
        {
            File.WriteAllText(fileName, signalsAsText);
        }

        /// <summary>
        /// Builds one line per upstream value, with the downstream value at the same index after a
        /// tab. The downstream signal must therefore hold at least as many values as the upstream
        /// one.
        /// </summary>
        private string ParseSignal()
        {
            var sb = new StringBuilder();
            for (var index = 0; index < SignalUp.Values.Count; index++)
            {
                sb.AppendLine(SignalUp.Values[index].ToString() + "\t" + SignalDn.Values[index].ToString());
            }
            return sb.ToString();
        }

        #endregion

        #region  Binding properties

        /// <summary>
        /// Formats the given bounds as whole numbers for the axis text boxes; infinite bounds come
        /// out as the culture's infinity text.
        /// </summary>
        public void UpdateXAxisDisplayedProperties(double minValue, double maxValue)
        {
            StringAxisXMinValue = minValue.ToString("F0");
            StringAxisXMaxValue = maxValue.ToString("F0");
        }

        public void UpdateYAxisDisplayedProperties(double minValue, double maxValue)
        {
            StringAxisYMinValue = minValue.ToString("F0");
            StringAxisYMaxValue = maxValue.ToString("F0");
        }

        /// <summary>
        /// Every setter below raises PropertyChanged on each assignment, even when the value is
        /// unchanged. The names are passed explicitly, so the CallerMemberName default is not
        /// relied on.
        /// </summary>
        public ObservableCollection<ScatterDataPoint> UpstreamSignalPoints
        {
            get { return upstreamSignalPoints; }
            set
            {
                upstreamSignalPoints = value;
                NotifyPropertyChanged("UpstreamSignalPoints");
            }
        }

        public ObservableCollection<ScatterDataPoint> UpstreamCorrTop
        {
            get { return upstreamCorrTop; }
            set
            {
                upstreamCorrTop = value;
                NotifyPropertyChanged("UpstreamCorrTop");
            }
        }

        public ObservableCollection<ScatterDataPoint> DownstreamSignalPoints
        {
            get { return downstreamSignalPoints; }
            set
            {
                downstreamSignalPoints = value;
                NotifyPropertyChanged("DownstreamSignalPoints");
            }
        }

        public ObservableCollection<ScatterDataPoint> DownstreamCorrTop
        {
            get { return downstreamCorrTop; }
            set
            {
                downstreamCorrTop = value;
                NotifyPropertyChanged("DownstreamCorrTop");
            }
        }

        public string UpstreamMaxValue
        {
            get { return upstreamMaxValue; }
            set
            {
                upstreamMaxValue = value;
                NotifyPropertyChanged("UpstreamMaxValue");
            }
        }

        public string DownstreamMaxValue
        {
            get { return downstreamMaxValue; }
            set
            {
                downstreamMaxValue = value;
                NotifyPropertyChanged("DownstreamMaxValue");
            }
        }

        public string UpstreamMinValue
        {
            get { return upstreamMinValue; }
            set
            {
                upstreamMinValue = value;
                NotifyPropertyChanged("UpstreamMinValue");
            }
        }

        public string DownstreamMinValue
        {
            get { return downstreamMinValue; }
            set
            {
                downstreamMinValue = value;
                NotifyPropertyChanged("DownstreamMinValue");
            }
        }

        public string UpstreamAvgValue
        {
            get { return upstreamAvgValue; }
            set
            {
                upstreamAvgValue = value;
                NotifyPropertyChanged("UpstreamAvgValue");
            }
        }

        public string DownstreamAvgValue
        {
            get { return downstreamAvgValue; }
            set
            {
                downstreamAvgValue = value;
                NotifyPropertyChanged("DownstreamAvgValue");
            }
        }

        public int UpstreamOffsetValue
        {
            get { return upstreamOffsetValue; }
            set
            {
                upstreamOffsetValue = value;
                NotifyPropertyChanged("UpstreamOffsetValue");
            }
        }

        public int DownstreamOffsetValue
        {
            get { return downstreamOffsetValue; }
            set
            {
                downstreamOffsetValue = value;
                NotifyPropertyChanged("DownstreamOffsetValue");
            }
        }

        public string DownstreamName
        {
            get { return downstreamName; }
            set
            {
                downstreamName = value;
                NotifyPropertyChanged("DownstreamName");
            }
        }

        public string UpstreamName
        {
            get { return upstreamName; }
            set
            {
                upstreamName = value;
                NotifyPropertyChanged("UpstreamName");
            }
        }

        public double AxisXMinValue
        {
            get { return axisXMinValue; }
            set
            {
                axisXMinValue = value;
                NotifyPropertyChanged("AxisXMinValue");
            }
        }

        public double AxisYMinValue
        {
            get { return axisYMinValue; }
            set
            {
                axisYMinValue = value;
                NotifyPropertyChanged("AxisYMinValue");
            }
        }

        public double AxisXMaxValue
        {
            get { return axisXMaxValue; }
            set
            {
                axisXMaxValue = value;
                NotifyPropertyChanged("AxisXMaxValue");
            }
        }

        public double AxisYMaxValue
        {
            get { return axisYMaxValue; }
            set
            {
                axisYMaxValue = value;
                NotifyPropertyChanged("AxisYMaxValue");
            }
        }

        public string StringAxisXMinValue
        {
            get { return stringAxisXMinValue; }
            set
            {
                stringAxisXMinValue = value;
                NotifyPropertyChanged("StringAxisXMinValue");
            }
        }

        public string StringAxisYMinValue
        {
            get { return stringAxisYMinValue; }
            set
            {
                stringAxisYMinValue = value;
                NotifyPropertyChanged("StringAxisYMinValue");
            }
        }

        public string StringAxisXMaxValue
        {
            get { return stringAxisXMaxValue; }
            set
            {
                stringAxisXMaxValue = value;
                NotifyPropertyChanged("StringAxisXMaxValue");
            }
        }

        public string StringAxisYMaxValue
        {
            get { return stringAxisYMaxValue; }
            set
            {
                stringAxisYMaxValue = value;
                NotifyPropertyChanged("StringAxisYMaxValue");
            }
        }

        /// <summary>
        /// IsDownloading and FinishedDownload raise through the virtual OnPropertyChanged, so a
        /// subclass can intercept them. The other properties go through the private
        /// NotifyPropertyChanged.
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        public double FinishedDownload
        {
            get { return _finishedDownload; }
            set
            {
                _finishedDownload = value;
                OnPropertyChanged("FinishedDownload");
            }
        }

        public bool IsAppendOn
        {
            get { return isAppendOn; }
            set
            {
                isAppendOn = value;
                NotifyPropertyChanged("IsAppendOn");
            }
        }

        public bool IsXAxisAutomatically
        {
            get { return isXAxisAutomatically; }
            set
            {
                isXAxisAutomatically = value;
                NotifyPropertyChanged("IsXAxisAutomatically");
            }
        }

        public bool IsYAxisAutomatically
        {
            get { return isYAxisAutomatically; }
            set
            {
                isYAxisAutomatically = value;
                NotifyPropertyChanged("IsYAxisAutomatically");
            }
        }

        public bool IsUpstreamVisible
        {
            get { return isUpstreamVisible; }
            set
            {
                isUpstreamVisible = value;
                NotifyPropertyChanged("IsUpstreamVisible");
            }
        }

        public bool IsDownstreamVisible
        {
            get { return isDownstreamVisible; }
            set
            {
                isDownstreamVisible = value;
                NotifyPropertyChanged("IsDownstreamVisible");
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void NotifyPropertyChanged([CallerMemberName] string caller = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        /// <summary>
        /// Subscribed to OnValuesChanged in the constructor, but the body does nothing. Value
        /// changes reach the view only through UpdateSignalProperties and Refresh. DnValuesChanged
        /// is the same for the downstream signal.
        /// </summary>
        private void UpValuesChanged(object sender, EventArgs args)
        {

        }

        private void DnValuesChanged(object sender, EventArgs args)
        {

        }
    }
}
