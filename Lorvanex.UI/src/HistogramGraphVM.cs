/*
 * Backs a WPF chart of four histograms, each a DownloadedHistogram, and exposes their points, peak
 * values, peak bins, titles, axis bounds and colors as bindable properties. Data arrives three
 * ways. LoadHistogram replaces everything from a file. DownloadSignal adds either a demo file next
 * to the assembly or data fetched through SignalHandler on a BackgroundWorker with retries.
 * UpdateManuallyAdjustedHistogramValues recomputes the histograms for a user range. Each of these
 * ends in UpdateHistogramProperties, which copies histogram state into the bound properties. File
 * loads, manual adjustment and device downloads queue their updates on the supplied Dispatcher
 * with BeginInvoke, so they run later. The demo path runs at once on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Telerik.Windows.Controls;
using Telerik.Windows.Media.Imaging;
using Lorvanex.Utils;

namespace Lorvanex.UI
{
    /// <summary>
    /// The four histograms are addressed by the fixed indices 0 to 3, so the array sized by
    /// SignalHandler.HISTOGRAM_COUNT must have at least four slots. Any slot past the fourth stays
    /// null.
    /// </summary>
    class HistogramGraphVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Upper bin index handed to every histogram's MaxBinIndex. It starts at 100 and
        /// LoadHistogram replaces it with the file's BIN_MAX_NUMBER. Nothing resets it afterwards,
        /// so downloads made after a file load keep the file's value.
        /// </summary>
        double maxBinIndex = 100;

        /// <summary>
        /// Only the constructor fills the slots; later operations change the histograms' contents,
        /// not which objects sit in the array.
        /// </summary>
        readonly DownloadedHistogram[] histograms = new DownloadedHistogram[SignalHandler.HISTOGRAM_COUNT];

        /// <summary>
        /// Each demo or device download appends the text returned with its signal here, and
        /// ClearHistograms empties it. LoadHistogram does not add to it.
        /// </summary>
        string histogramsAsString;


        public HistogramGraphVM()
        {
            histograms[0] = new DownloadedHistogram("0");
            histograms[1] = new DownloadedHistogram("1");
            histograms[2] = new DownloadedHistogram("2");
            histograms[3] = new DownloadedHistogram("3");

            histograms[0].OnValuesChanged += FirstDataSetValuesChanged;
            histograms[1].OnValuesChanged += SecondDataSetValuesChanged;
            histograms[2].OnValuesChanged += ThirdDataSetValuesChanged;
            histograms[3].OnValuesChanged += FourthDataSetValuesChanged;

            // Downloaded and demo histograms are counted into bins 0 to maxBinIndex; a loaded file
            // brings its own BIN_MAX_NUMBER.
            FirstHistogram.MaxBinIndex = maxBinIndex;
            SecondHistogram.MaxBinIndex = maxBinIndex;
            ThirdHistogram.MaxBinIndex = maxBinIndex;
            FourthHistogram.MaxBinIndex = maxBinIndex;

            // Names are published before any data exists, so the view shows the initial titles at
            // once.
            FirstHistogramName = FirstHistogram.Title;
            SecondHistogramName = SecondHistogram.Title;
            ThirdHistogramName = ThirdHistogram.Title;
            FourthHistogramName = FourthHistogram.Title;

            IsXAxisAutomatically = true;
            SetXAxisAutomatically();

            IsYAxisAutomatically = true;
            SetYAxisAutomatically();

            // SetXAxisAutomatically wrote the X strings with plain ToString. These calls replace
            // them, and set the Y strings, with F0 text of the infinite bounds, which is the
            // current culture's infinity symbols.
            UpdateXAxisDisplayedProperties(AxisXMinValue, AxisXMaxValue);
            UpdateYAxisDisplayedProperties(AxisYMinValue, AxisYMaxValue);

            // Publishes once more so every bound property, names included, reflects the final
            // constructor state.
            UpdateHistogramProperties();
        }

        /// <summary>
        /// These accessors are the only way the rest of the class reaches the array, each with a
        /// fixed index.
        /// </summary>
        DownloadedHistogram FirstHistogram
        {
            get { return histograms[0]; }
        }

        DownloadedHistogram SecondHistogram
        {
            get { return histograms[1]; }
        }

        DownloadedHistogram ThirdHistogram
        {
            get { return histograms[2]; }
        }

        DownloadedHistogram FourthHistogram
        {
            get { return histograms[3]; }
        }

        #region Public properties

        /// <summary>
        /// Every setter here raises PropertyChanged unconditionally, even when the value is
        /// unchanged, so reassigning the same collection still makes bindings re-read it.
        /// </summary>
        public ObservableCollection<HistogramData> FirstHistogramPoints
        {
            get { return firstHistogramPoints; }
            set { firstHistogramPoints = value; NotifyPropertyChanged("FirstHistogramPoints"); }
        }

        public ObservableCollection<HistogramData> SecondHistogramPoints
        {
            get { return secondHistogramPoints; }
            set { secondHistogramPoints = value; NotifyPropertyChanged("SecondHistogramPoints"); }
        }

        public ObservableCollection<HistogramData> ThirdHistogramPoints
        {
            get { return thirdHistogramPoints; }
            set { thirdHistogramPoints = value; NotifyPropertyChanged("ThirdHistogramPoints"); }
        }

        public ObservableCollection<HistogramData> FourthHistogramPoints
        {
            get { return fourthHistogramPoints; }
            set { fourthHistogramPoints = value; NotifyPropertyChanged("FourthHistogramPoints"); }
        }

        public string FirstHistogramMaxValue
        {
            get { return firstHistogramMaxValue; }
            set { firstHistogramMaxValue = value; NotifyPropertyChanged("FirstHistogramMaxValue"); }
        }

        public string SecondHistogramMaxValue
        {
            get { return secondHistogramMaxValue; }
            set { secondHistogramMaxValue = value; NotifyPropertyChanged("SecondHistogramMaxValue"); }
        }

        public string ThirdHistogramMaxValue
        {
            get { return thirdHistogramMaxValue; }
            set { thirdHistogramMaxValue = value; NotifyPropertyChanged("ThirdHistogramMaxValue"); }
        }

        public string FourthHistogramMaxValue
        {
            get { return fourthHistogramMaxValue; }
            set { fourthHistogramMaxValue = value; NotifyPropertyChanged("FourthHistogramMaxValue"); }
        }

        public string FirstHistogramMaxValueBin
        {
            get { return firstHistogramMaxValueBin; }
            set { firstHistogramMaxValueBin = value; NotifyPropertyChanged("FirstHistogramMaxValueBin"); }
        }

        public string SecondHistogramMaxValueBin
        {
            get { return secondHistogramMaxValueBin; }
            set { secondHistogramMaxValueBin = value; NotifyPropertyChanged("SecondHistogramMaxValueBin"); }
        }

        public string ThirdHistogramMaxValueBin
        {
            get { return thirdHistogramMaxValueBin; }
            set { thirdHistogramMaxValueBin = value; NotifyPropertyChanged("ThirdHistogramMaxValueBin"); }
        }

        public string FourthHistogramMaxValueBin
        {
            get { return fourthHistogramMaxValueBin; }
            set { fourthHistogramMaxValueBin = value; NotifyPropertyChanged("FourthHistogramMaxValueBin"); }
        }

        public string FirstHistogramName
        {
            get { return firstHistogramName; }
            set { firstHistogramName = value; NotifyPropertyChanged("FirstHistogramName"); }
        }

        public string SecondHistogramName
        {
            get { return secondHistogramName; }
            set { secondHistogramName = value; NotifyPropertyChanged("SecondHistogramName"); }
        }

        public string ThirdHistogramName
        {
            get { return thirdHistogramName; }
            set { thirdHistogramName = value; NotifyPropertyChanged("ThirdHistogramName"); }
        }

        public string FourthHistogramName
        {
            get { return fourthHistogramName; }
            set { fourthHistogramName = value; NotifyPropertyChanged("FourthHistogramName"); }
        }

        /// <summary>
        /// Holds infinity in automatic mode. SetMinX and its siblings store parsed numbers here
        /// without touching IsXAxisAutomatically or the display strings.
        /// </summary>
        public double AxisXMinValue
        {
            get { return axisXMinValue; }
            set { axisXMinValue = value; NotifyPropertyChanged("AxisXMinValue"); }
        }

        public double AxisYMinValue
        {
            get { return axisYMinValue; }
            set { axisYMinValue = value; NotifyPropertyChanged("AxisYMinValue"); }
        }

        public double AxisXMaxValue
        {
            get { return axisXMaxValue; }
            set { axisXMaxValue = value; NotifyPropertyChanged("AxisXMaxValue"); }
        }

        public double AxisYMaxValue
        {
            get { return axisYMaxValue; }
            set { axisYMaxValue = value; NotifyPropertyChanged("AxisYMaxValue"); }
        }

        public string StringAxisXMinValue
        {
            get { return stringAxisXMinValue; }
            set { stringAxisXMinValue = value; NotifyPropertyChanged("StringAxisXMinValue"); }
        }

        public string StringAxisYMinValue
        {
            get { return stringAxisYMinValue; }
            set { stringAxisYMinValue = value; NotifyPropertyChanged("StringAxisYMinValue"); }
        }

        public string StringAxisXMaxValue
        {
            get { return stringAxisXMaxValue; }
            set { stringAxisXMaxValue = value; NotifyPropertyChanged("StringAxisXMaxValue"); }
        }

        public string StringAxisYMaxValue
        {
            get { return stringAxisYMaxValue; }
            set { stringAxisYMaxValue = value; NotifyPropertyChanged("StringAxisYMaxValue"); }
        }
        /// <summary>
        /// Guards against overlapping device downloads: true from just before the worker starts
        /// until its results are applied or it fails. Raised through OnPropertyChanged rather than
        /// NotifyPropertyChanged.
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { _isDownloading = value; OnPropertyChanged("IsDownloading"); }
        }

        /// <summary>
        /// Set only to 0 when a device download starts and to 100 when its results are applied.
        /// There are no intermediate values, and a failed download leaves it at 0.
        /// </summary>
        public double FinishedDownload
        {
            get { return _finishedDownload; }
            set { _finishedDownload = value; OnPropertyChanged("FinishedDownload"); }
        }

        /// <summary>
        /// The constructor and ClearHistograms set this back to true after they reset the bounds.
        /// </summary>
        public bool IsXAxisAutomatically
        {
            get { return isXAxisAutomatically; }
            set { isXAxisAutomatically = value; NotifyPropertyChanged("IsXAxisAutomatically"); }
        }

        public bool IsYAxisAutomatically
        {
            get { return isYAxisAutomatically; }
            set { isYAxisAutomatically = value; NotifyPropertyChanged("IsYAxisAutomatically"); }
        }

        public bool IsUpstreamVisible
        {
            get { return isUpstreamVisible; }
            set { isUpstreamVisible = value; NotifyPropertyChanged("IsUpstreamVisible"); }
        }

        public bool IsDownstreamVisible
        {
            get { return isDownstreamVisible; }
            set { isDownstreamVisible = value; NotifyPropertyChanged("IsDownstreamVisible"); }
        }

        public Brush FirstDataSetColor
        {
            get { return firstDataSetColor; }
            set { firstDataSetColor = value; NotifyPropertyChanged("FirstDataSetColor"); }
        }

        public Brush SecondDataSetColor
        {
            get { return secondDataSetColor; }
            set { secondDataSetColor = value; NotifyPropertyChanged("SecondDataSetColor"); }
        }

        public Brush ThirdDataSetColor
        {
            get { return thirdDataSetColor; }
            set { thirdDataSetColor = value; NotifyPropertyChanged("ThirdDataSetColor"); }
        }

        public Brush FourthDataSetColor
        {
            get { return fourthDataSetColor; }
            set { fourthDataSetColor = value; NotifyPropertyChanged("FourthDataSetColor"); }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Queued with BeginInvoke, so it returns before the file is read, and file errors surface
        /// inside the dispatcher callback, not to the caller. Clearing first means a load replaces
        /// earlier data instead of adding to it.
        /// </summary>
        public virtual void LoadHistogram(string filename, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(
            new Action(() => {
                ClearHistograms();

                // The value array and the name list each need at least four entries; fewer makes
                // the index lookups below throw.
                List<int>[] sygnals = SignalHandler.LoadHistogramsValuesFromFile(filename);
                List<string> names = SignalHandler.LoadHistogramsNamesFromFile(filename);

                // The bin range is set on all four histograms before any values are added, and it
                // stays in maxBinIndex for later downloads.
                maxBinIndex = SignalHandler.LoadDiagnosticParameterFromFile(filename, "BIN_MAX_NUMBER");
                FirstHistogram.MaxBinIndex = maxBinIndex;
                SecondHistogram.MaxBinIndex = maxBinIndex;
                ThirdHistogram.MaxBinIndex = maxBinIndex;
                FourthHistogram.MaxBinIndex = maxBinIndex;

                FirstHistogram.AddRangeValues(sygnals[0]);
                SecondHistogram.AddRangeValues(sygnals[1]);
                ThirdHistogram.AddRangeValues(sygnals[2]);
                FourthHistogram.AddRangeValues(sygnals[3]);

                // Titles are set on the histograms here; UpdateHistogramProperties then copies
                // them into the bound name properties.
                FirstHistogram.Title = names[0];
                SecondHistogram.Title = names[1];
                ThirdHistogram.Title = names[2];
                FourthHistogram.Title = names[3];

                
                UpdateHistogramProperties();
            }));
        }

        /// <summary>
        /// Empties all four histograms and the text buffer and returns both axes to automatic.
        /// SetXAxisAutomatically already publishes once, and the final call publishes again after
        /// the flags change. The maxBinIndex field is not reset here.
        /// </summary>
        internal void ClearHistograms()
        {
            FirstHistogram.Clear();
            SecondHistogram.Clear();
            ThirdHistogram.Clear();
            FourthHistogram.Clear();

            // This is the only place that empties the text buffer, so downloads keep appending to
            // it until the next clear or load.
            histogramsAsString = string.Empty;

            SetXAxisAutomatically();
            SetYAxisAutomatically();

            IsXAxisAutomatically = true;
            IsYAxisAutomatically = true;

            UpdateHistogramProperties();
        }

        /// <summary>
        /// Parses with the current culture. Text that does not parse, such as an empty box or
        /// letters, leaves the bound as it was and reports nothing.
        /// </summary>
        internal void SetMinX(string text)
        {
            double number;
            if (double.TryParse(text, out number))
            {
                AxisXMinValue = number;
            }
        }
        /// <summary>
        /// Same rules as SetMinX, applied to the Y lower bound.
        /// </summary>
        internal void SetMinY(string text)
        {
            double number;
            if (double.TryParse(text, out number))
            {
                AxisYMinValue = number;
            }
        }

        /// <summary>
        /// Same rules as SetMinX, applied to the X upper bound.
        /// </summary>
        internal void SetMaxX(string text)
        {
            double number;
            if (double.TryParse(text, out number))
            {
                AxisXMaxValue = number;
            }
        }
        /// <summary>
        /// Same rules as SetMinX, applied to the Y upper bound.
        /// </summary>
        internal void SetMaxY(string text)
        {
            double number;
            if (double.TryParse(text, out number))
            {
                AxisYMaxValue = number;
            }
        }

        /// <summary>
        /// Queued on the dispatcher. The same minimum and maximum go to all four histograms, then
        /// the results are republished. The axis bounds and automatic flags are left as they are.
        /// </summary>
        internal void UpdateManuallyAdjustedHistogramValues(double minimum, double maximum, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(
            new Action(() => {
                FirstHistogram.UpdateManuallyAdjustedHistogramValues(minimum, maximum);
                SecondHistogram.UpdateManuallyAdjustedHistogramValues(minimum, maximum);
                ThirdHistogram.UpdateManuallyAdjustedHistogramValues(minimum, maximum);
                FourthHistogram.UpdateManuallyAdjustedHistogramValues(minimum, maximum);

                UpdateHistogramProperties();
            }));
        }

        /// <summary>
        /// Only the numeric bounds change. Unlike SetXAxisAutomatically, this rewrites no display
        /// strings and does not ask the histograms to recompute.
        /// </summary>
        public void SetYAxisAutomatically()
        {
            AxisYMinValue = Double.NegativeInfinity;
            AxisYMaxValue = Double.PositiveInfinity;
        }

        /// <summary>
        /// The strings use plain ToString of the infinities, not the F0 format of
        /// UpdateXAxisDisplayedProperties. Each histogram then recomputes its adjusted values and
        /// the result is published.
        /// </summary>
        public void SetXAxisAutomatically()
        {
            AxisXMinValue = Double.NegativeInfinity;
            AxisXMaxValue = Double.PositiveInfinity;

            StringAxisXMinValue = axisXMinValue.ToString();
            StringAxisXMaxValue = axisXMaxValue.ToString();

            FirstHistogram.UpdateAdjustedHistogramValue();
            SecondHistogram.UpdateAdjustedHistogramValue();
            ThirdHistogram.UpdateAdjustedHistogramValue();
            FourthHistogram.UpdateAdjustedHistogramValue();

            UpdateHistogramProperties();
        }

        /// <summary>
        /// Copies histogram state into the bound properties, storing whatever collection
        /// MainHistogramValues returns. F0 rounds to a whole number, so a MaxValue of 12.6 shows as
        /// 13.
        /// </summary>
        private void UpdateHistogramProperties()
        {
            FirstHistogramPoints = FirstHistogram.MainHistogramValues;
            SecondHistogramPoints = SecondHistogram.MainHistogramValues;
            ThirdHistogramPoints = ThirdHistogram.MainHistogramValues;
            FourthHistogramPoints = FourthHistogram.MainHistogramValues;

            FirstHistogramMaxValue = FirstHistogram.MaxValue.ToString("F0");
            SecondHistogramMaxValue = SecondHistogram.MaxValue.ToString("F0");
            ThirdHistogramMaxValue = ThirdHistogram.MaxValue.ToString("F0");
            FourthHistogramMaxValue = FourthHistogram.MaxValue.ToString("F0");

            FirstHistogramMaxValueBin = FirstHistogram.MaxValueBin.ToString("F0");
            SecondHistogramMaxValueBin = SecondHistogram.MaxValueBin.ToString("F0");
            ThirdHistogramMaxValueBin = ThirdHistogram.MaxValueBin.ToString("F0");
            FourthHistogramMaxValueBin = FourthHistogram.MaxValueBin.ToString("F0");

            FirstHistogramName = FirstHistogram.Title;
            SecondHistogramName = SecondHistogram.Title;
            ThirdHistogramName = ThirdHistogram.Title;
            FourthHistogramName = FourthHistogram.Title;
        }

        /// <summary>
        /// The format is chosen by a case-sensitive EndsWith, so "chart.PNG" falls to the last
        /// branch. That branch writes both a text and a PNG file sharing one timestamp suffix. For
        /// example, "run" becomes run_&lt;stamp&gt;.txt and run_&lt;stamp&gt;.png, where hh is the
        /// 12-hour clock and tt the AM/PM designator.
        /// </summary>
        internal void SaveSignal(FrameworkElement chartGrid, string fileName)
        {
            if (fileName.EndsWith(".txt"))
            {
                SaveToTxt(fileName);
            }
            else if (fileName.EndsWith(".png"))
            {
                SaveToPng(chartGrid, fileName);
            }
            else if (fileName.EndsWith(".bmp"))
            {
                SaveToBmp(chartGrid, fileName);
            }
            else
            {
                string date = DateTime.Now.ToString("yyyyMMdd_hhmmsstt");
                SaveToTxt(fileName + "_" + date + ".txt");
                SaveToPng(chartGrid, fileName + "_" + date + ".png");
            }
        }
        
        /// <summary>
        /// Returns at once while a device download is running. Both paths call AddRangeValues
        /// without clearing first. In demo mode IsDownloading is never set, so the guard only stops
        /// overlapping device downloads.
        /// </summary>
        internal void DownloadSignal(SignalHandler.SignalType signalType, Dispatcher dispatcher)
        {
            string signalAsString = string.Empty;

            if (IsDownloading) 
            {
                return;
            }
            
            if (MainWindow._MainWindow.arc.IsDemoMode)
            {
                string path;
                // Both channels of a signal type share one demo file, and any type not listed
                // falls back to the chirp file.
                switch (signalType)
                {
                    case SignalHandler.SignalType.Chirp_CH1:
                    case SignalHandler.SignalType.Chirp_CH2:
                        path = FileHelper.AssemblyDirectory + @"\Chirp_demo";
                        break;
                    case SignalHandler.SignalType.Cw_CH1:
                    case SignalHandler.SignalType.Cw_CH2:
                        path = FileHelper.AssemblyDirectory + @"\CW_demo";
                        break;
                    case SignalHandler.SignalType.Corr_CH1:
                    case SignalHandler.SignalType.Corr_CH2:
                        path = FileHelper.AssemblyDirectory + @"\CorrEnv_demo";
                        break;
                    case SignalHandler.SignalType.Histogram:
                        path = FileHelper.AssemblyDirectory + @"\his_demo";
                        break;
                    default:
                        path = FileHelper.AssemblyDirectory + @"\Chirp_demo";
                        break;
                }
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                // Runs on the caller's thread and needs at least four lists back from the file.
                List<int>[] histograms = SignalHandler.LoadFromFile(path, out signalAsString);
                    FirstHistogram.AddRangeValues(histograms[0]);
                    SecondHistogram.AddRangeValues(histograms[1]);
                    ThirdHistogram.AddRangeValues(histograms[2]);
                    FourthHistogram.AddRangeValues(histograms[3]);

                    histogramsAsString += signalAsString;

                    UpdateHistogramProperties();
                    
                stopWatch.Stop();
            }
            else
            {
                // Set before the worker starts, so a second call made meanwhile stops at the
                // guard.
                FinishedDownload = 0;
                IsDownloading = true;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler((ss, ee) =>
                {
                    // The first download's result replaces this three-slot array, so its size does
                    // not limit the four reads applied later.
                    List<int>[] histograms = new List<int>[3];

                    // Makes up to three attempts. Every rejected result is followed by a 500 ms
                    // sleep, the third included, so three failures wait about 1.5 s in total and
                    // the last rejected result is still applied.
                    for (int j = 0; j < 3; j++)
                    {
                        // signalAsString is captured by the closures, so after the loop it holds
                        // the text of the attempt that was kept.
                        histograms = SignalHandler.DownlodSignal(signalType, out signalAsString);
                        if (IsHistogramCorrect(signalType, histograms))
                        {
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(500);
                        }
                    }

                    // The worker only downloads. Histogram changes and bound-property updates run
                    // on the dispatcher thread.
                    dispatcher.BeginInvoke(
                        new Action(() => {
                            FirstHistogram.AddRangeValues(histograms[0]);
                            SecondHistogram.AddRangeValues(histograms[1]);
                            ThirdHistogram.AddRangeValues(histograms[2]);
                            FourthHistogram.AddRangeValues(histograms[3]);

                            histogramsAsString += signalAsString;

                            UpdateHistogramProperties();

                            FinishedDownload = 100;
                            IsDownloading = false;
                        }));
                });
                // Only an exception thrown in DoWork lands here. Clearing IsDownloading keeps
                // later calls from being blocked, while the histograms keep their old data.
                worker.RunWorkerCompleted += (ss, ee) =>
                {
                    if (ee.Error != null)
                    {
                        dispatcher.BeginInvoke(new Action(() => { IsDownloading = false; }));
                    }
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only the first list's length is checked: 99 entries is rejected, and 100 or more is
        /// accepted.
        /// </summary>
        private bool IsHistogramCorrect(SignalHandler.SignalType signalType, List<int>[] signal)
        {
            bool answer = false;
            if (signal[0].Count < 100)
            {
                answer = false;
            }
            else
            {
                answer = true;
            }

            return answer;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. ExportToImage renders the element through
        /// the given encoder into the stream, which the using block closes even if the export
        /// throws.
        /// </summary>
        private void SaveToBmp(FrameworkElement chartGrid, String fileName)
        {
            using (System.IO.Stream output = System.IO.File.Open(fileName, System.IO.FileMode.Create))
            {
                chartGrid.ExportToImage(output, new BmpBitmapEncoder());
            }
        }

        /// <summary>
        /// Same as SaveToBmp with PNG encoding. This also writes the image for SaveSignal's
        /// fallback branch.
        /// </summary>
        private void SaveToPng(FrameworkElement chartGrid, String fileName)
        {
            using (System.IO.Stream output = System.IO.File.Open(fileName, System.IO.FileMode.Create))
            {
                chartGrid.ExportToImage(output, new PngBitmapEncoder());
            }
        }

        /// <summary>
        /// Overwrites any existing file with the tab-separated text built by ParseHistogram.
        /// </summary>
        private void SaveToTxt(string fileName)
        {
            System.IO.File.WriteAllText(fileName, ParseHistogram());
        }

        /// <summary>
        /// With raw lengths 3, 1, 0 and 2 there are three rows. Row index 1 is first[1], two empty
        /// cells, then fourth[1]. Row index 2 is first[2] followed by three tabs. Rows end with
        /// Environment.NewLine.
        /// </summary>
        private string ParseHistogram()
        {
            StringBuilder output = new StringBuilder();
            // The row count comes from the longest histogram. Shorter
            // histograms leave empty tab-separated cells. If all histograms are empty the
            // file is empty.
            int rowCount = Math.Max(Math.Max(FirstHistogram.RawData.Count, SecondHistogram.RawData.Count),
                Math.Max(ThirdHistogram.RawData.Count, FourthHistogram.RawData.Count));
            for (int i = 0; i < rowCount; i++)
            {
                output.AppendLine(
                    RawValueAt(FirstHistogram, i) + "\t" +
                    RawValueAt(SecondHistogram, i) + "\t" +
                    RawValueAt(ThirdHistogram, i) + "\t" +
                    RawValueAt(FourthHistogram, i)
                    );
            }
            return output.ToString();
        }

        /// <summary>
        /// Returns an empty string past the end, so each histogram keeps its own column in every
        /// row.
        /// </summary>
        private static string RawValueAt(DownloadedHistogram histogram, int index)
        {
            return index < histogram.RawData.Count ? histogram.RawData[index].ToString() : string.Empty;
        }


        /// <summary>
        /// F0 rounds to whole numbers, so 12.6 shows as 13 and 0.4 as 0, and infinite bounds show
        /// as the culture's infinity symbols.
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

        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Only IsDownloading and FinishedDownload raise through this virtual method; all other
        /// properties use NotifyPropertyChanged, so an override here sees just those two.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Property changed

        /// <summary>
        /// Callers pass the property name explicitly, so CallerMemberName only supplies a name when
        /// the argument is omitted.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string caller = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        #endregion Property changed

        #region Axis events

        private void FirstDataSetValuesChanged(object sender, EventArgs args)
        {
        }

        private void SecondDataSetValuesChanged(object sender, EventArgs args)
        {
        }

        private void ThirdDataSetValuesChanged(object sender, EventArgs args)
        {
        }

        private void FourthDataSetValuesChanged(object sender, EventArgs args)
        {
        }

        #endregion Axis events

        #endregion Private methods

        #region Private fields

        private ObservableCollection<HistogramData> firstHistogramPoints;
        private ObservableCollection<HistogramData> secondHistogramPoints;
        private ObservableCollection<HistogramData> thirdHistogramPoints;
        private ObservableCollection<HistogramData> fourthHistogramPoints;

        private string firstHistogramMaxValue;
        private string secondHistogramMaxValue;
        private string thirdHistogramMaxValue;
        private string fourthHistogramMaxValue;

        private string firstHistogramMaxValueBin;
        private string secondHistogramMaxValueBin;
        private string thirdHistogramMaxValueBin;
        private string fourthHistogramMaxValueBin;

        private string firstHistogramName;
        private string secondHistogramName;
        private string thirdHistogramName;
        private string fourthHistogramName;

        private double axisXMinValue;
        private double axisYMinValue;
        private double axisXMaxValue;
        private double axisYMaxValue;

        private string stringAxisXMinValue;
        private string stringAxisYMinValue;
        private string stringAxisXMaxValue;
        private string stringAxisYMaxValue;

        private bool _isDownloading;

        private double _finishedDownload;
        
        private bool isXAxisAutomatically;
        private bool isYAxisAutomatically;

        private bool isUpstreamVisible;
        private bool isDownstreamVisible;

        
        private Brush firstDataSetColor;
        private Brush secondDataSetColor;
        private Brush thirdDataSetColor;
        private Brush fourthDataSetColor;
        #endregion Private fields
    }
}
