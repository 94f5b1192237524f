using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Lorvanex.UI
{
    public static class SignalHandler
    {
        public enum SignalType : int
        {
            /// <summary>
            /// The values double as indices into RawFrames and must stay contiguous from 0.
            /// </summary>
            Chirp_CH1 = 0,
            Chirp_CH2 = 1,
            Cw_CH1 = 2,
            Cw_CH2 = 3,
            Corr_CH1 = 4,
            Corr_CH2 = 5,
            Config_history = 6,
            Config = 7,
            Sig_unfilt_CH1 = 8,
            Sig_unfilt_CH2 = 9,
            Sig_filt_CH1 = 10,
            Sig_filt_CH2 = 11,
            Corr_FP_CH1 = 12,
            Corr_FP_CH2 = 13 ,
            Histogram = 14
        }

        /// <summary>
        /// These are column indices into the four-list arrays that the parsers return. Only
        /// SIGNAL_COUNT of them hold the up- and downstream signals.
        /// </summary>
        public static readonly int SIGNAL_COUNT = 2;
        public static readonly int UPSTREAM = 0;
        public static readonly int DOWNSTREAM = 1;
        public static readonly int UPSTREAM_CORRTOP = 2;
        public static readonly int DOWNSTREAM_CORRTOP = 3;
        public static readonly int HISTOGRAM_COUNT = 4;

        /// <summary>
        /// Indexed by (int)SignalType, so entry order must follow the enum values 0 to 14;
        /// inserting or reordering either list sends the wrong request. Each entry starts with a
        /// space because the two hex digits of the slave id are prefixed before it.
        /// </summary>
        private static readonly string[] RawFrames =
        {
            " 10 27 77 00 01 04 00 00 40 42" // Chirp up
            , " 10 4E 87 00 01 04 00 00 40 42" // Chirp down
            , " 10 27 77 00 01 04 00 00 40 41" // Cw up
            , " 10 4E 87 00 01 04 00 00 40 41" // Cw down
            , " 10 27 77 00 01 04 00 00 40 44" // Corr up
            , " 10 4E 87 00 01 04 00 00 40 44" // Corr down
            , " 10 0B DA 00 01 04 00 00 C0 41" // Update hist
            , " 10 0B DA 00 01 04 00 00 B8 41" // Config
            , " 10 27 77 00 01 04 00 00 40 42" // Sig Unfilt Up
            , " 10 4E 87 00 01 04 00 00 40 42" // Sig Unfilt Down
            , " 10 27 77 00 01 04 00 00 40 41" // Sig Filt Up
            , " 10 4E 87 00 01 04 00 00 40 41" // Sig Filt Down
            , " 10 27 77 00 01 04 00 00 40 44" // Corr Fp Up
            , " 10 4E 87 00 01 04 00 00 40 44" // Corr Fp Down
            , " 10 4E 87 00 01 04 00 00 40 44" // Histogram
        };

        // The following deviation from the archictecture is justified by its necessity for the error check during the download of the signal
        public static Dictionary<SignalType, string> endOfDownloadedSignal = new Dictionary<SignalType, string>
        {
              { SignalType.Chirp_CH1, "-20\t-20\n" }
            , { SignalType.Chirp_CH2, "-20\t-20\n" }
            , { SignalType.Cw_CH1, "-20\t-20\n" }
            , { SignalType.Cw_CH2, "-20\t-20\n" }
            , { SignalType.Corr_CH1, "-20\t-20\n" }
            , { SignalType.Corr_CH2, "-20\t-20\n" }
            , { SignalType.Config_history, "*** End of Update Records ***" }
            , { SignalType.Sig_unfilt_CH1, "-20\t-20\n" }
            , { SignalType.Sig_unfilt_CH2, "-20\t-20\n" }
            , { SignalType.Sig_filt_CH1, "-20\t-20\n" }
            , { SignalType.Sig_filt_CH2, "-20\t-20\n" }
            , { SignalType.Corr_FP_CH1, "-20\t-20\n" }
            , { SignalType.Corr_FP_CH2, "-20\t-20\n" }
            , { SignalType.Histogram, "-20\t-20\n" }
        };

        /// <summary>
        /// Parses the signal from the device formatted as TAB separated values to a list of list of integers
        /// </summary>
        /// <param name="txt">The TAB separated values read from the backup file or device</param>
        /// <returns>The parsed signal</returns>
        static List<int>[] ParseToIntLists(string txt)
        {
            // Four lists are always returned, even for empty input, indexed by UPSTREAM,
            // DOWNSTREAM and the two CORRTOP constants. Every line adds exactly one entry to each
            // list, so all four stay the same length, and a missing or non-numeric cell becomes 0.
            // For example, "5\t7" gives [5], [7], [0], [0], and a trailing newline adds one more
            // row of zeros.
            List<int>[] signalsAsList = { new List<int>(), new List<int>(), new List<int>(), new List<int>() };
            if (string.IsNullOrEmpty(txt))
                return signalsAsList;
            string[] lines = Regex.Split(txt, "\r\n|\r|\n");
            foreach (string line in lines)
            {
                string[] elements = line.TrimEnd().Split('\t');
                int value;
                signalsAsList[UPSTREAM].Add(elements.Length > 0 && int.TryParse(elements[UPSTREAM], out value) ? value : 0);
                signalsAsList[DOWNSTREAM].Add(elements.Length > 1 && int.TryParse(elements[DOWNSTREAM], out value) ? value : 0);
                signalsAsList[UPSTREAM_CORRTOP].Add(elements.Length > 2 && int.TryParse(elements[UPSTREAM_CORRTOP], out value) ? value : 0);
                signalsAsList[DOWNSTREAM_CORRTOP].Add(elements.Length > 3 && int.TryParse(elements[DOWNSTREAM_CORRTOP], out value) ? value : 0);
            }
            return signalsAsList;
        }

        /// <summary>
        /// Parses the signal from the device formatted as TAB separated values to a list of list of strings
        /// </summary>
        /// <param name="txt">The TAB separated values read from the backup file or device</param>
        /// <returns>The parsed signal</returns>
        static List<string>[] ParseToStringList(string txt)
        {
            // The lists get one entry per line and per column, but every entry is an empty string
            // whatever the cell holds.
            List<string>[] signalsAsList = { new List<string>(), new List<string>(), new List<string>(), new List<string>() };
            if (string.IsNullOrEmpty(txt))
                return signalsAsList;
            string[] lines = Regex.Split(txt, "\r\n|\r|\n");
            foreach (string line in lines)
            {
                string[] elements = line.TrimEnd().Split('\t');
                string value = string.Empty;
                signalsAsList[UPSTREAM].Add(elements.Length > 0 ? value : string.Empty);
                signalsAsList[DOWNSTREAM].Add(elements.Length > 1 ? value : string.Empty);
                signalsAsList[UPSTREAM_CORRTOP].Add(elements.Length > 2 ? value : string.Empty);
                signalsAsList[DOWNSTREAM_CORRTOP].Add(elements.Length > 3 ? value : string.Empty);
            }
            return signalsAsList;
        }

        /// <summary>
        /// Parses the histogram from the device formatted as TAB separated values to a list of list of integers
        /// </summary>
        /// <param name="txt">The TAB separated values read from the backup file or device</param>
        /// <returns>The parsed histogram</returns>
        static List<int>[] ParseHistogramToIntLists(string txt)
        {
            // Four lists are always returned, one per histogram column, with the same length.
            List<int>[] histogramValuesChArr = { new List<int>(), new List<int>(), new List<int>(), new List<int>() };
            if (string.IsNullOrEmpty(txt))
                return histogramValuesChArr;
            string[] lines = Regex.Split(txt, "\r\n|\r|\n");
            bool diagnosticsFound = false;
            foreach (string line in lines)
            {
                // Collection starts at the marker line itself and runs to the end of the text. The
                // marker line's first cell does not parse, so the first entry of each list comes
                // from that line and is -1 unless its other cells hold numbers.
                if (line.Contains("<END_OF_DIAGNOSTICS>"))
                {
                    diagnosticsFound = true;
                }
                if (diagnosticsFound)
                {
                    string[] elements = line.TrimEnd().Split('\t');
                    int value;
                    // -1, not 0, marks a missing or unparsable cell here.
                    histogramValuesChArr[0].Add(elements.Length > 0 && int.TryParse(elements[0], out value) ? value : -1);
                    histogramValuesChArr[1].Add(elements.Length > 1 && int.TryParse(elements[1], out value) ? value : -1);
                    histogramValuesChArr[2].Add(elements.Length > 2 && int.TryParse(elements[2], out value) ? value : -1);
                    histogramValuesChArr[3].Add(elements.Length > 3 && int.TryParse(elements[3], out value) ? value : -1);
                }
            }
            return histogramValuesChArr;
        }

        /// <summary>
        /// Reads the histogram names from the last line before the diagnostics section
        /// </summary>
        /// <param name="txt">The text read from the file</param>
        /// <returns>The histogram names, "N/A" where missing</returns>
        static List<string> GetHistogramsNames(string txt)
        {
            // "N/A" stays in place only for columns beyond the number of cells on the name line.
            List<string> histogramsNamesChArr = new List<string>(){ "N/A", "N/A", "N/A", "N/A" };
            if (string.IsNullOrEmpty(txt))
                return histogramsNamesChArr;
            string[] lines = Regex.Split(txt, "\r\n|\r|\n");
            string lineContents = "";
            // The names come from the last line before the first "<DIAGNOSTICS>" line. Without
            // that marker they come from the last line of the text, which is empty when the text
            // ends with a newline, giving an empty first name.
            foreach (string line in lines)
            {
                if (line.Contains("<DIAGNOSTICS>"))
                    break;
                else lineContents = line;
            }
            string[] elements = lineContents.TrimEnd().Split('\t');
            histogramsNamesChArr[0] = elements.Length > 0 ? elements[0] : "N/A";
            histogramsNamesChArr[1] = elements.Length > 1 ? elements[1] : "N/A";
            histogramsNamesChArr[2] = elements.Length > 2 ? elements[2] : "N/A";
            histogramsNamesChArr[3] = elements.Length > 3 ? elements[3] : "N/A";

            return histogramsNamesChArr;
        }

        static double GetParameter(string txt, string keyWord)
        {
            double parameter = double.NaN;
            if (string.IsNullOrEmpty(txt))
                return parameter;
            string[] lines = Regex.Split(txt, "\r\n|\r|\n");
            bool diagnosticsFound = false;
            foreach (string line in lines)
            {
                // The start and end markers are checked on the same line, so a line that holds the
                // end marker is never searched. Matching uses Contains, so a keyword also matches
                // longer keys that include it, and the last matching line wins. NaN means not
                // found or not parsable. double.TryParse uses the invariant culture's decimal
                // separator.
                if (line.Contains("<DIAGNOSTICS>"))
                {
                    diagnosticsFound = true;
                }
                if (line.Contains("<END_OF_DIAGNOSTICS>"))
                {
                    diagnosticsFound = false;
                }
                if (diagnosticsFound)
                {
                    string[] elements = line.TrimEnd().Split('\t');
                    // Split always returns at least one element, so elements[0] exists even for an
                    // empty line.
                    if (elements[0].Contains(keyWord) && elements.Length > 1 && double.TryParse(elements[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
                    {
                        parameter = value;
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Reads a Signal as a TAB separated file in a list of List of integers
        /// </summary>
        /// <param name="path">The file path</param>
        /// <param name="signalsAsText">The text read from the file alone in case it is needed by the caller</param>
        /// <returns>A List of List of integers</returns>
        public static List<int>[] LoadFromFile(string path, out string signalsAsText)
        {
            // A missing file yields null text, which the parser turns into four empty lists rather
            // than an exception.
            signalsAsText = File.Exists(path) ? File.ReadAllText(path) : null;
            return ParseToIntLists(signalsAsText);
        }

        /// <summary>
        /// Reads a Histogram as a TAB separated file in a list of List of integers
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>A List of List of integers</returns>
        public static List<int>[] LoadHistogramsValuesFromFile(string path)
        {
            return ParseHistogramToIntLists(File.Exists(path) ? File.ReadAllText(path) : null);
        }

        public static List<string> LoadHistogramsNamesFromFile(string path)
        {
            return GetHistogramsNames(File.Exists(path) ? File.ReadAllText(path) : null);
        }

        public static double LoadDiagnosticParameterFromFile(string path, string keyWord)
        {
            return GetParameter(File.Exists(path) ? File.ReadAllText(path) : null, keyWord);
        }

        /// <summary>
        /// Downloads a Signal from the device and parses it as a list of list of integers
        /// </summary>
        /// <param name="type">The signal type</param>
        /// <param name="signalsAsText">The text read from the device alone in case it is needed by the caller</param>
        /// <returns>The parsed signal, or null when no slave id is set</returns>
        public static List<int>[] DownlodSignal(SignalType type, out string signalsAsText)
        {
            signalsAsText = string.Empty;
            // null means no slave id is set. This differs from an empty device reply, which still
            // returns four empty lists.
            if(string.IsNullOrEmpty(MainWindow._MainWindow.arc.slaveId))
            {
                return null;
            }
            // The slave id is stored as a decimal string and sent as two uppercase hex digits,
            // e.g. "17" becomes "11". int.Parse throws on a non-numeric id.
            string slaveIdChar = int.Parse(MainWindow._MainWindow.arc.slaveId).ToString("X2");
            string frameWithCRC = Modbus.AddCRC(slaveIdChar + RawFrames[(int)type]);
            // type is passed along with the frame, presumably so the reader can pick the matching
            // terminator in endOfDownloadedSignal.
            byte[] bytes = CommsManager.Instance.ReadSignalBlock(frameWithCRC, type);

            int count = bytes.Length;
            // Replies of 32 bytes or fewer count as no data and become an empty string, so the
            // parser returns four empty lists. Turning "\n\r" into "\r\n" makes each break match
            // once in the split; left as "\n\r" it would split twice and add an extra all-zero row
            // per line.
            string txt = count > 32 ? Encoding.ASCII.GetString(bytes, 0, count).Replace("\n\r", "\r\n") : "";
            signalsAsText = txt;
            return ParseToIntLists(txt);
        }
        public static char[] DownloadConfig()
        {
            if (string.IsNullOrEmpty(MainWindow._MainWindow.arc.slaveId))
            {
                return null;
            }
            string slaveIdChar = int.Parse(MainWindow._MainWindow.arc.slaveId).ToString("X2");
            SignalType type = SignalType.Config;
            string frameWithCRC = Modbus.AddCRC(slaveIdChar + RawFrames[(int)type]);
            byte[] bytes = CommsManager.Instance.ReadSignalBlock(frameWithCRC, type);

            int count = bytes.Length;
            // An empty array means the reply was too short, while null means no slave id was set.
            char[] txt = new char[0];
            if (count > 32)
                txt = Encoding.ASCII.GetString(bytes, 0, count).Replace("\n\r", "\r\n").ToCharArray();
            return txt;
        }
        public static char[] DownloadConfigHistory()
        {
            if (string.IsNullOrEmpty(MainWindow._MainWindow.arc.slaveId))
            {
                return null;
            }
            string slaveIdChar = int.Parse(MainWindow._MainWindow.arc.slaveId).ToString("X2");
            SignalType type = SignalType.Config_history;
            string frameWithCRC = Modbus.AddCRC(slaveIdChar + RawFrames[(int)type]);
            byte[] bytes = CommsManager.Instance.ReadSignalBlock(frameWithCRC, type);

            int count = bytes.Length;
            char[] txt = new char[0];
            if (count > 32)
                txt = Encoding.ASCII.GetString(bytes, 0, count).Replace("\n\r", "\r\n").ToCharArray();
            return txt;
        }
    }
}
