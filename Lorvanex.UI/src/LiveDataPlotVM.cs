/*
 * Polls a fixed table of numeric addresses on a timer and exposes up to four of them as chart
 * series for a WPF view through property-change notifications. Logging groups the sorted addresses
 * into batched reads through CommsManager and stores each parsed value in the matching
 * LiveDataVariableNew. UpdateAllPlots then copies the chosen variables' histories into the four
 * point collections. The timer does not repeat on its own: each pass restarts it at its end, and
 * StopReadingData, StartReadingData and SaveToFile decide when passes run. The view sets axis
 * limits, colours, visibility and the poll interval through the internal methods keyed by the
 * names "Var1" to "Var4", and SaveToFile writes the histories as tab-separated text or the chart
 * as an image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Data;
using Telerik.Windows.Media.Imaging;

namespace Lorvanex.UI
{
    /// <summary>
    /// Holds all plot state for four chart slots named Var1 to Var4; every slot-specific method
    /// switches on one of those names and ignores any other name without error.
    /// </summary>
    class LiveDataPlotVM : INotifyPropertyChanged
    {
        #region Attributes

        /// <summary>
        /// Created in the constructor with AutoReset off, so it fires once per Start. Logging
        /// restarts it when a pass ends, which keeps passes from overlapping and makes the interval
        /// the gap between the end of one pass and the start of the next.
        /// </summary>
        System.Timers.Timer timer;
        /// <summary>
        /// Sorted read addresses, built from Variables on the first Logging pass and reused on
        /// every later pass.
        /// </summary>
        List<int> listOfVariablesAddresses;

        /// <summary>
        /// Checked only at the start of Logging; a pass that sees it set returns without restarting
        /// the timer, which ends the polling loop.
        /// </summary>
        public bool isStopped = false;

        /// <summary>
        /// Stores milliseconds, while the TimerInterval property reports seconds.
        /// </summary>
        private double timerInterval;

        /// <summary>
        /// Table built by InitializeVariables; each entry pairs a display name with the address
        /// read for it and keeps the history of received values.
        /// </summary>
        private RadObservableCollection<LiveDataVariableNew> variables;
        private System.Collections.ObjectModel.ObservableCollection<string> listOfVariables;

        //Variable 1
        private string var1ChosenVariableName;
        /// <summary>
        /// A fresh copy of the chosen variable's history, replaced on every UpdateAllPlots rather
        /// than appended to.
        /// </summary>
        private RadObservableCollection<LiveEntry> var1Points;
        private float var1MaxValue;
        private float var1MinValue;
        private float var1AvgValue;

        private SolidColorBrush var1LineColor;
        private SolidColorBrush var2LineColor;
        private SolidColorBrush var3LineColor;
        private SolidColorBrush var4LineColor;

        /// <summary>
        /// Axis limits per slot; the infinities stored by SetAutoYMin and SetAutoYMax are what the
        /// constructor starts every slot with.
        /// </summary>
        private double var1YMin;
        private double var1YMax;
        private double var2YMin;
        private double var2YMax;
        private double var3YMin;
        private double var3YMax;
        private double var4YMin;
        private double var4YMax;

        /// <summary>
        /// These start at the default enum value, Visible, until UpdateVisibility changes them.
        /// </summary>
        private Visibility var1Visibilty;
        private Visibility var2Visibilty;
        private Visibility var3Visibilty;
        private Visibility var4Visibilty;

        //Variable 2
        private string var2ChosenVariableName;
        private RadObservableCollection<LiveEntry> var2Points;

        //Variable 3
        private string var3ChosenVariableName;
        private RadObservableCollection<LiveEntry> var3Points;

        //Variable 4
        private string var4ChosenVariableName;
        private RadObservableCollection<LiveEntry> var4Points;

        private LiveDataVariableNew var1DataContext;
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here: Variables must exist before InitializeListOfVariables reads names
        /// from it, and the four slot VMs must exist before the SetAuto calls, because each of
        /// those ends in UpdateAllVerticalAxesTextboxes, which writes into them.
        /// </summary>
        public LiveDataPlotVM()
        {
            if (Variables == null)
                InitializeVariables();
            if (ListOfVariables == null)
                InitializeListOfVariables();
            if (Var1VM == null)
                Var1VM = new VariableControlNewVM();
            if (Var2VM == null)
                Var2VM = new VariableControlNewVM();
            if (Var3VM == null)
                Var3VM = new VariableControlNewVM();
            if (Var4VM == null)
                Var4VM = new VariableControlNewVM();

            // The timer is only configured here; no reading happens until StartReadingData starts
            // it or Logging is called directly.
            timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += OnTimedEvent;
            timer.Interval = 5000;
            // Copies the 5000 ms default straight into the field, so TimerInterval reads 5
            // seconds.
            timerInterval = timer.Interval;

            SetAutoYMax("Var1");
            SetAutoYMin("Var1");
            SetAutoYMax("Var2");
            SetAutoYMin("Var2");
            SetAutoYMin("Var3");
            SetAutoYMax("Var3");
            SetAutoYMin("Var4");
            SetAutoYMax("Var4");

            UpdateAllVerticalAxesTextboxes();
        }

        #endregion

        #region Logic

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, so Logging and the property updates it causes run off the UI thread.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Logging();
        }


        /// <summary>
        /// One polling pass: reads every address in batches, appends parsed values to Variables,
        /// rebuilds the plots and restarts the timer.
        /// </summary>
        public void Logging()
        {
            if (isStopped) return;

            if (listOfVariablesAddresses == null)
            {
                listOfVariablesAddresses = new List<int>();

                foreach (LiveDataVariableNew variable in Variables)
                {
                    listOfVariablesAddresses.Add(variable.address);
                }
                // Includes address 0 from the 'None' entry, which sorts first and is skipped
                // below; sorting lets each batch take consecutive neighbours.
                listOfVariablesAddresses.Sort();
            }

            // A batch covers addresses from its first one up to, but not including, that address
            // plus 25. With the table from InitializeVariables, address 0 is skipped, the first
            // batch runs from 1008 to 1031 (the bound is 1033), and the second runs from 1113 to
            // 1115.
            int numberOfVariables = 25;

            for (int i = 0; i < listOfVariablesAddresses.Count; i++)
            {
                int startIndex = listOfVariablesAddresses[i];
                if (startIndex == 0) continue;  //Cant read variable 0

                List<int> variablesAddressesInReadCount = new List<int>();

                // The do form always takes the start address itself, then every following address
                // below the bound. The loop leaves i on the first address outside the batch, so i
                // is stepped back one and the for loop's increment lands on that address.
                do
                {
                    variablesAddressesInReadCount.Add(listOfVariablesAddresses[i]);
                    i++;
                } while (i < listOfVariablesAddresses.Count && listOfVariablesAddresses[i] < startIndex + numberOfVariables);
                i = i - 1;

                // Register span from the start address to the last one in the batch, gaps
                // included: 1031 - 1008 + 1 = 24 for the first batch, 3 for the second.
                int sizeOfBuffer = variablesAddressesInReadCount[variablesAddressesInReadCount.Count - 1] - startIndex + 1;

                string newCmd = CommsManager.Instance.GetModbuxCmdManual(startIndex.ToString(), 3, sizeOfBuffer);
                // One timestamp, taken before the read, is given to every value in the batch.
                DateTime timeNow = DateTime.Now;

                byte[] rawReadBuffer;
                // Expects 4 bytes per register plus 5 more, so 24 registers ask for 101 bytes and
                // 3 ask for 17.
                CommsManager.Instance.WriteRead(newCmd, sizeOfBuffer*4 + 5, out rawReadBuffer);

                // A reply shorter than that drops the whole batch for this pass without error; the
                // other batches still run.
                if (rawReadBuffer.Length >= (sizeOfBuffer * 4) + 5)
                {
                    // Walks every register in the span but decodes only the addresses that were
                    // requested, so gaps such as 1012 are skipped; register j starts at byte
                    // offset 3 + 4j in the reply.
                    for (int j = 0; j < sizeOfBuffer; j++)
                    {
                        float value;
                        int address = startIndex + j;
                        if (variablesAddressesInReadCount.Contains(address))
                        {
                            string stringToParse = CommsManager.Instance.Cmd.ReadRegisterValue(address, rawReadBuffer, 3 + j * 4);
                            // Values whose text does not parse as a float are dropped.
                            if (float.TryParse(stringToParse, out value))
                            {
                                AddValueToVariables(address, value, timeNow);
                            }
                        }
                    }
                }

            }

            // Update charts
            UpdateAllPlots();

            // Start timer again
            timer.Start();
        }
        /// <summary>
        /// Swaps either separator for the one the current culture uses, so '2.5' becomes '2,5'
        /// under a culture with a comma separator and '2,5' becomes '2.5' under one with a point.
        /// Any other separator leaves the text unchanged. The parsing methods below call this
        /// before double.TryParse.
        /// </summary>
        private string SetCorrectDecimalSeparator(string text)
        {
            switch (Convert.ToString(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                case ",":
                    text = text.Replace(".", ",");
                    break;
                case ".":
                    text = text.Replace(",", ".");
                    break;
            }

            return text;
        }
        /// <summary>
        /// Takes seconds from the text and stores milliseconds: '0.5' gives 500 ms, and
        /// TimerInterval then reads 0.5. Zero or negative input becomes 1 ms. Unparseable text
        /// leaves the timer alone, but TimerInterval is still reassigned, so bound views are
        /// notified and show the current value again.
        /// </summary>
        internal void UpdateInterval(string text)
        {
            if(double.TryParse(SetCorrectDecimalSeparator(text), out double interval))
            {
                if (interval <= 0) timer.Interval = 1;
                else timer.Interval = interval * 1000;
            }
            TimerInterval = timer.Interval;
        }
        /// <summary>
        /// Empties every variable's history, including the 'None' entry, then rebuilds the four
        /// point collections so the charts clear at once.
        /// </summary>
        internal void ClearSignals()
        {
            for (int i = 0; i < Variables.Count; i++)
            {
                Variables[i].Clear();
            }

            UpdateAllPlots();
        }
        /// <summary>
        /// Unparseable text or an unknown slot name leaves the limits unchanged; in either case the
        /// slot VMs are refreshed from the current limits.
        /// </summary>
        internal void UpdateYMin(string name, string text)
        {
            if (double.TryParse(SetCorrectDecimalSeparator(text), out double ymin))
            {
                switch (name)
                {
                    case "Var1":
                        Var1YMin = ymin;
                        break;
                    case "Var2":
                        Var2YMin = ymin;
                        break;
                    case "Var3":
                        Var3YMin = ymin;
                        break;
                    case "Var4":
                        Var4YMin = ymin;
                        break;
                }
            }
            UpdateAllVerticalAxesTextboxes();
        }
        /// <summary>
        /// Same rules as UpdateYMin, for the upper limit.
        /// </summary>
        internal void UpdateYMax(string name, string text)
        {
            if (double.TryParse(SetCorrectDecimalSeparator(text), out double ymax))
            {
                switch (name)
                {
                    case "Var1":
                        Var1YMax = ymax;
                        break;
                    case "Var2":
                        Var2YMax = ymax;
                        break;
                    case "Var3":
                        Var3YMax = ymax;
                        break;
                    case "Var4":
                        Var4YMax = ymax;
                        break;
                }
            }
            UpdateAllVerticalAxesTextboxes();
        }
        /// <summary>
        /// Resets a slot's lower limit to negative infinity, the value the constructor starts with,
        /// and pushes the limits to the slot VMs.
        /// </summary>
        internal void SetAutoYMin(string name)
        {
            double ymin = double.NegativeInfinity;
            switch (name)
            {
                case "Var1":
                    Var1YMin = ymin;
                    break;
                case "Var2":
                    Var2YMin = ymin;
                    break;
                case "Var3":
                    Var3YMin = ymin;
                    break;
                case "Var4":
                    Var4YMin = ymin;
                    break;
            }
            UpdateAllVerticalAxesTextboxes();
        }
        /// <summary>
        /// Upper-limit counterpart of SetAutoYMin, using positive infinity.
        /// </summary>
        internal void SetAutoYMax(string name)
        {
            double ymax = double.PositiveInfinity;
            switch (name)
            {
                case "Var1":
                    Var1YMax = ymax;
                    break;
                case "Var2":
                    Var2YMax = ymax;
                    break;
                case "Var3":
                    Var3YMax = ymax;
                    break;
                case "Var4":
                    Var4YMax = ymax;
                    break;
            }
            UpdateAllVerticalAxesTextboxes();
        }

        /// <summary>
        /// One VM per chart slot; UpdateVerticalAxesTextboxes copies axis limits into them, and
        /// UpdateDisplayedVariable and AddValueToVariables set which variable each one shows.
        /// </summary>
        public VariableControlNewVM Var1VM { get; set; }
        public VariableControlNewVM Var2VM { get; set; }
        public VariableControlNewVM Var3VM { get; set; }
        public VariableControlNewVM Var4VM { get; set; }

        /// <summary>
        /// Each call builds a new brush and replaces the property, so the change notification fires
        /// even when the colour is the same.
        /// </summary>
        internal void UpdatePlotColor(string name, System.Windows.Media.Color selectedColor)
        {
            switch (name)
            {
                case "Var1":
                    Var1LineColor = new SolidColorBrush(selectedColor);
                    break;
                case "Var2":
                    Var2LineColor = new SolidColorBrush(selectedColor);
                    break;
                case "Var3":
                    Var3LineColor = new SolidColorBrush(selectedColor);
                    break;
                case "Var4":
                    Var4LineColor = new SolidColorBrush(selectedColor);
                    break;
            }
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed; in WPF a Hidden element is not drawn but keeps its
        /// layout space.
        /// </summary>
        internal void UpdateVisibility(string name, bool isVisible)
        {
            Visibility visibility2;
            if (isVisible == false)
            {
                visibility2 = Visibility.Hidden;
            }
            else
            {
                visibility2 = Visibility.Visible;
            }

            switch (name)
            {
                case "Var1":
                    Var1Visiblity = visibility2;
                    break;
                case "Var2":
                    Var2Visiblity = visibility2;
                    break;
                case "Var3":
                    Var3Visiblity = visibility2;
                    break;
                case "Var4":
                    Var4Visiblity = visibility2;
                    break;
            }
        }
        internal void SaveToFile(FrameworkElement chart, string fileName)
        {
            // The timer is stopped and the calling thread blocks for 3 s before writing. If the
            // timer was waiting, it is restarted after writing. A pass already running when Stop
            // was called restarts it at its end.
            bool wasEnabled = timer.Enabled;
            timer.Stop();
            Thread.Sleep(3000);

            try
            {
                // The extension checks are case-sensitive, so names ending in '.CSV' or '.PNG'
                // fall through to the default case below.
                if (fileName.EndsWith(".csv"))
                {
                    // A '.csv' name gets the same tab-separated text as the default case, written
                    // under the given name.
                    SaveToTxt(fileName);
                    return;
                }

                if (fileName.EndsWith(".png"))
                {
                    SaveToPng(chart, fileName);
                    return;
                }

                if (fileName.EndsWith(".bmp"))
                {
                    SaveToBmp(chart, fileName);
                    return;
                }

                // Any other name is used as a prefix for two files, a text file and a PNG, that
                // share one timestamp suffix; the pattern uses a 12-hour clock followed by an
                // AM/PM designator.
                string currTime = DateTime.Now.ToString("yyyyMMdd_hhmmsstt");
                SaveToTxt(fileName + "_" + currTime + ".txt");
                SaveToPng(chart, fileName + "_" + currTime + ".png");
            }
            finally
            {
                if (wasEnabled) timer.Start();
            }
        }
        private void SaveToTxt(string fileName)
        {

            // File.WriteAllText replaces any existing file with the text from ParseVariables.
            File.WriteAllText(fileName, ParseVariables());
        }
        /// <summary>
        /// Lays out the four slots side by side as time/value column pairs, aligned by row index
        /// rather than by time: row i holds the i-th point of each slot that has one. With 3 points
        /// in Var1 and 5 in Var2, rows 0 to 2 hold both pairs and rows 3 and 4 start with two empty
        /// cells.
        /// </summary>
        private string ParseVariables()
        {
            string delimeter = "\t";
            StringBuilder csv = new StringBuilder();

            // The first line names the delimiter, followed by one header row that puts 'Timestamp'
            // before each slot's chosen name.
            csv.AppendLine("sep =" + delimeter);

            string coloumnLabels = "Timestamp" + delimeter + Var1ChosenVariableName + delimeter + "Timestamp" + delimeter + Var2ChosenVariableName
                + delimeter + "Timestamp" + delimeter + Var3ChosenVariableName + delimeter + "Timestamp" + delimeter + Var4ChosenVariableName;
            csv.AppendLine(coloumnLabels);

            List<string> lines = new List<string>();
            // A slot whose point collection is null contributes no rows.
            for (int i = 0; i < (Var1Points?.Count ?? 0); i++)
            {
                lines.Add($"{Var1Points[i].time}{delimeter}{Var1Points[i].value}{delimeter}");
            }

            for (int i = 0; i < (Var2Points?.Count ?? 0); i++)
            {
                // A row beyond those already made gets leading empty cells for the slots to its
                // left, two delimiters per earlier slot.
                if (i >= lines.Count)
                {
                    lines.Add($"{delimeter}{delimeter}{Var2Points[i].time}{delimeter}{Var2Points[i].value}{delimeter}");
                }
                else
                {
                    lines[i] = $"{lines[i]}{Var2Points[i].time}{delimeter}{Var2Points[i].value}{delimeter}";
                }
            }

            for (int i = 0; i < (Var3Points?.Count ?? 0); i++)
            {
                if (i >= lines.Count)
                {
                    lines.Add($"{delimeter}{delimeter}{delimeter}{delimeter}{Var3Points[i].time}{delimeter}{Var3Points[i].value}{delimeter}");
                }
                else
                {
                    // An existing row may hold fewer than four cells when Var2 had fewer points,
                    // so it is padded before the Var3 pair is appended.
                    lines[i] = $"{PadToCells(lines[i], 4, delimeter)}{Var3Points[i].time}{delimeter}{Var3Points[i].value}{delimeter}";
                }
            }

            for (int i = 0; i < (Var4Points?.Count ?? 0); i++)
            {
                if (i >= lines.Count)
                {
                    lines.Add($"{delimeter}{delimeter}{delimeter}{delimeter}{delimeter}{delimeter}{Var4Points[i].time}{delimeter}{Var4Points[i].value}{delimeter}");
                }
                else
                {
                    // Padded to six cells for the same reason before the Var4 pair is appended.
                    lines[i] = $"{PadToCells(lines[i], 6, delimeter)}{Var4Points[i].time}{delimeter}{Var4Points[i].value}{delimeter}";
                }
            }

            for (int i = 0; i < lines.Count; i++)
            {
                csv.AppendLine(lines[i]);
            }

            return csv.ToString();
        }
        /// <summary>
        /// Counts the delimiters already in the line and appends more until there are as many as
        /// cells. A line holding one time/value pair ends with 2 delimiters, so padding it to 4
        /// adds two; a line already at or past the count comes back unchanged.
        /// </summary>
        private string PadToCells(string line, int cells, string delimeter)
        {
            int count = line.Split(new[] { delimeter }, StringSplitOptions.None).Length - 1;
            for (; count < cells; count++)
            {
                line += delimeter;
            }
            return line;
        }
        /// <summary>
        /// Renders the chart through Telerik's ExportToImage with a BMP encoder; the using block
        /// disposes the stream even if the export throws.
        /// </summary>
        private void SaveToBmp(FrameworkElement chart, string fileName)
        {
            using (Stream stream = File.Open(fileName, FileMode.OpenOrCreate))
            {
                chart.ExportToImage(stream, new BmpBitmapEncoder());
            }
        }
        /// <summary>
        /// PNG counterpart of SaveToBmp; the default case of SaveToFile also uses it.
        /// </summary>
        private void SaveToPng(FrameworkElement chart, string fileName)
        {
            using (Stream stream = File.Open(fileName, FileMode.OpenOrCreate))
            {
                chart.ExportToImage(stream, new PngBitmapEncoder());
            }
        }
        /// <summary>
        /// If a pass is running when this is called, that pass still ends by starting the timer.
        /// The extra pass this triggers sees isStopped and returns without restarting, so polling
        /// stops after at most one more tick.
        /// </summary>
        internal void StopReadingData()
        {
            timer.Stop();
            isStopped = true;
        }
        /// <summary>
        /// The first pass runs one interval after this call, not immediately.
        /// </summary>
        internal void StartReadingData()
        {
            timer.Start();
            isStopped = false;
        }
        /// <summary>
        /// Pushes the stored limits of all four slots into their VMs; each limit-changing method
        /// above ends with this call.
        /// </summary>
        private void UpdateAllVerticalAxesTextboxes()
        {
            UpdateVerticalAxesTextboxes("Var1");
            UpdateVerticalAxesTextboxes("Var2");
            UpdateVerticalAxesTextboxes("Var3");
            UpdateVerticalAxesTextboxes("Var4");
        }
        private void UpdateVerticalAxesTextboxes(string name)
        {
            switch (name)
            {
                case "Var1":
                    Var1VM.VarYMin = Var1YMin;
                    Var1VM.VarYMax = Var1YMax;
                    break;
                case "Var2":
                    Var2VM.VarYMin = Var2YMin;
                    Var2VM.VarYMax = Var2YMax;
                    break;
                case "Var3":
                    Var3VM.VarYMin = Var3YMin;
                    Var3VM.VarYMax = Var3YMax;
                    break;
                case "Var4":
                    Var4VM.VarYMin = Var4YMin;
                    Var4VM.VarYMax = Var4YMax;
                    break;
            }
        }
        /// <summary>
        /// Called at the end of each Logging pass and by ClearSignals; it reselects each slot's
        /// current variable by name so the slot's points are rebuilt from the latest history.
        /// </summary>
        private void UpdateAllPlots()
        {
            UpdateDisplayedVariable("Var1", var1ChosenVariableName); 
            UpdateDisplayedVariable("Var2", var2ChosenVariableName);
            UpdateDisplayedVariable("Var3", var3ChosenVariableName);
            UpdateDisplayedVariable("Var4", var4ChosenVariableName);
        }
        /// <summary>
        /// Finds the variable whose name matches selectedItem and gives the slot a new collection
        /// filled from that variable's values, plus the variable itself for the slot VM. If names
        /// repeat, the last match wins. If none match, the slot gets an empty collection and a
        /// placeholder 'None' variable with address 0, and the slot's chosen name is still set to
        /// selectedItem.
        /// </summary>
        internal void UpdateDisplayedVariable(string name, string selectedItem)
        {
            RadObservableCollection<LiveEntry> item = new RadObservableCollection<LiveEntry>();
            LiveDataVariableNew var = new LiveDataVariableNew("None", 0);

            for (int i = 0; i < Variables.Count; i++)
            {
                if (Variables[i].name == selectedItem)
                {
                    item = new RadObservableCollection<LiveEntry>(Variables[i].values);
                    var = Variables[i];
                }
            }

            if (item == null) return;

            switch (name)
            {
                case "Var1":
                    Var1Points = item;
                    Var1ChosenVariableName = selectedItem;
                    Var1VM.LiveDataVariable = var;
                    break;
                case "Var2":
                    Var2Points = item;
                    Var2ChosenVariableName = selectedItem;
                    Var2VM.LiveDataVariable = var;
                    break;
                case "Var3":
                    Var3Points = item;
                    Var3ChosenVariableName = selectedItem;
                    Var3VM.LiveDataVariable = var;
                    break;
                case "Var4":
                    Var4Points = item;
                    Var4ChosenVariableName = selectedItem;
                    Var4VM.LiveDataVariable = var;
                    break;
            }
        }
        /// <summary>
        /// Appends the value to each variable at this address and, in the same sweep, points each
        /// slot VM at the table entry with the address it currently shows. This replaces the
        /// placeholders made by UpdateDisplayedVariable: a slot showing the 'None' placeholder,
        /// address 0, is relinked to the table's own 'None' entry.
        /// </summary>
        private void AddValueToVariables(int address, float value, DateTime time)
        {
            for (int i = 0; i < Variables.Count; i++)
            {
                if (Variables[i].address == address)
                {
                    Variables[i].AddNextValue(time, value);
                }

                if (Variables[i].address == Var1VM.LiveDataVariable.address)
                {
                    Var1VM.LiveDataVariable = Variables[i];
                }

                if (Variables[i].address == Var2VM.LiveDataVariable.address)
                {
                    Var2VM.LiveDataVariable = Variables[i];
                }

                if (Variables[i].address == Var3VM.LiveDataVariable.address)
                {
                    Var3VM.LiveDataVariable = Variables[i];
                }

                if (Variables[i].address == Var4VM.LiveDataVariable.address)
                {
                    Var4VM.LiveDataVariable = Variables[i];
                }
            }
        }
        /// <summary>
        /// Must run after InitializeVariables; the name list follows table order and is not rebuilt
        /// if Variables changes later.
        /// </summary>
        private void InitializeListOfVariables()
        {
            ListOfVariables = new System.Collections.ObjectModel.ObservableCollection<string>();

            foreach (LiveDataVariableNew variable in Variables)
            {
                ListOfVariables.Add(variable.name);
            }
        }
        /// <summary>
        /// Logging skips address 0, so the 'None' entry never receives values.
        /// </summary>
        private void InitializeVariables()
        {
            Variables = new RadObservableCollection<LiveDataVariableNew>
            {
                new LiveDataVariableNew("None", 0),
                new LiveDataVariableNew("Volume Flow STD", 1008),
                new LiveDataVariableNew("Volume Flow ACT", 1009),
                new LiveDataVariableNew("Mass Flow", 1010),
                new LiveDataVariableNew("Flow Velocity Comp", 1011),
                new LiveDataVariableNew("Flow Velocity Uncomp",1013 ),
                new LiveDataVariableNew("Sound Velocity",1020),
                new LiveDataVariableNew("Pressure", 1030),
                new LiveDataVariableNew("Temperature", 1031),
                new LiveDataVariableNew("Accepted ToF", 1113),
                new LiveDataVariableNew("Accepted ToF Up", 1114),
                new LiveDataVariableNew("Accepted ToF Dn", 1115)
            };
        }

        #endregion

        #region EventsHandlers

        /// <summary>
        /// The getter divides the stored milliseconds by 1000, so the setter takes milliseconds
        /// while readers see seconds.
        /// </summary>
        public double TimerInterval
        {
            get { return timerInterval / 1000; }
            set
            {
                timerInterval = value;
                NotifyPropertyChanged("TimerInterval");
            }
        }
        public RadObservableCollection<LiveDataVariableNew> Variables
        {
            get { return variables; }
            set
            {
                variables = value;
                NotifyPropertyChanged("Variables");
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<string> ListOfVariables
        {
            get { return listOfVariables; }
            set
            {
                listOfVariables = value;
                NotifyPropertyChanged("ListOfVariables");
            }
        }

        //Variable 1
        public string Var1ChosenVariableName
        {
            get { return var1ChosenVariableName; }
            set
            {
                var1ChosenVariableName = value;
                NotifyPropertyChanged("Var1ChosenVariableName");
            }
        }
        public RadObservableCollection<LiveEntry> Var1Points
        {
            get { return var1Points; }
            set
            {
                var1Points = value;
                OnPropertyChanged(nameof(Var1Points));
            }
        }
        public float Var1MaxValue
        {
            get { return var1MaxValue; }
            set
            {
                var1MaxValue = value;
                OnPropertyChanged(nameof(Var1MaxValue));
            }
        }
        public float Var1MinValue
        {
            get { return var1MinValue; }
            set
            {
                var1MinValue = value;
                OnPropertyChanged(nameof(Var1MinValue));
            }
        }
        public float Var1AvgValue
        {
            get { return var1AvgValue; }
            set
            {
                var1AvgValue = value;
                OnPropertyChanged(nameof(Var1AvgValue));
            }
        }
        public SolidColorBrush Var1LineColor
        {
            get { return var1LineColor; }
            set
            {
                var1LineColor = value;
                NotifyPropertyChanged("Var1LineColor");
            }
        }
        public SolidColorBrush Var2LineColor
        {
            get { return var2LineColor; }
            set
            {
                var2LineColor = value;
                NotifyPropertyChanged("Var2LineColor");
            }
        }
        public SolidColorBrush Var3LineColor
        {
            get { return var3LineColor; }
            set
            {
                var3LineColor = value;
                NotifyPropertyChanged("Var3LineColor");
            }
        }
        public SolidColorBrush Var4LineColor
        {
            get { return var4LineColor; }
            set
            {
                var4LineColor = value;
                NotifyPropertyChanged("Var4LineColor");
            }
        }
        public double Var1YMin
        {
            get { return var1YMin; }
            set
            {
                var1YMin = value;
                NotifyPropertyChanged("Var1YMin");
            }
        }
        public double Var1YMax
        {
            get { return var1YMax; }
            set
            {
                var1YMax = value;
                NotifyPropertyChanged("Var1YMax");
            }
        }
        public double Var2YMin
        {
            get { return var2YMin; }
            set
            {
                var2YMin = value;
                NotifyPropertyChanged("Var2YMin");
            }
        }
        public double Var2YMax
        {
            get { return var2YMax; }
            set
            {
                var2YMax = value;
                NotifyPropertyChanged("Var2YMax");
            }
        }
        public double Var3YMin
        {
            get { return var3YMin; }
            set
            {
                var3YMin = value;
                NotifyPropertyChanged("Var3YMin");
            }
        }
        public double Var3YMax
        {
            get { return var3YMax; }
            set
            {
                var3YMax = value;
                NotifyPropertyChanged("Var3YMax");
            }
        }
        public double Var4YMin
        {
            get { return var4YMin; }
            set
            {
                var4YMin = value;
                NotifyPropertyChanged("Var4YMin");
            }
        }
        public double Var4YMax
        {
            get { return var4YMax; }
            set
            {
                var4YMax = value;
                NotifyPropertyChanged("Var4YMax");
            }
        }
        public Visibility Var1Visiblity
        {
            get { return var1Visibilty; }
            set
            {
                var1Visibilty = value;
                NotifyPropertyChanged("Var1Visiblity");
            }
        }
        public Visibility Var2Visiblity
        {
            get { return var2Visibilty; }
            set
            {
                var2Visibilty = value;
                NotifyPropertyChanged("Var2Visiblity");
            }
        }
        public Visibility Var3Visiblity
        {
            get { return var3Visibilty; }
            set
            {
                var3Visibilty = value;
                NotifyPropertyChanged("Var3Visiblity");
            }
        }
        public Visibility Var4Visiblity
        {
            get { return var4Visibilty; }
            set
            {
                var4Visibilty = value;
                NotifyPropertyChanged("Var4Visiblity");
            }
        }

        //Variable 2
        public string Var2ChosenVariableName
        {
            get { return var2ChosenVariableName; }
            set
            {
                var2ChosenVariableName = value;
                NotifyPropertyChanged("Var2ChosenVariableName");
            }
        }
        public RadObservableCollection<LiveEntry> Var2Points
        {
            get { return var2Points; }
            set
            {
                var2Points = value;
                OnPropertyChanged(nameof(Var2Points));
            }
        }

        //Variable 3
        public string Var3ChosenVariableName
        {
            get { return var3ChosenVariableName; }
            set
            {
                var3ChosenVariableName = value;
                NotifyPropertyChanged("Var3ChosenVariableName");
            }
        }
        public RadObservableCollection<LiveEntry> Var3Points
        {
            get { return var3Points; }
            set
            {
                var3Points = value;
                OnPropertyChanged(nameof(Var3Points));
            }
        }

        //Variable 4
        public string Var4ChosenVariableName
        {
            get { return var4ChosenVariableName; }
            set
            {
                var4ChosenVariableName = value;
                NotifyPropertyChanged("Var4ChosenVariableName");
            }
        }
        public RadObservableCollection<LiveEntry> Var4Points
        {
            get { return var4Points; }
            set
            {
                var4Points = value;
                OnPropertyChanged(nameof(Var4Points));
            }
        }

        public LiveDataVariableNew Var1DataContext
        {
            get { return var1DataContext; }
            set
            {
                var1DataContext = value;
                OnPropertyChanged(nameof(Var1DataContext));
            }
        }

        #endregion

        #region Property Changed Handling

        /// <summary>
        /// Raised by both helpers below; every NotifyPropertyChanged call here passes an explicit
        /// name, so its CallerMemberName default is not used.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void NotifyPropertyChanged([CallerMemberName] string caller = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
        #endregion
    }
}
