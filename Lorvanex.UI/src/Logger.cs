using System;
using System.IO;

namespace Lorvanex.UI
{
    /// <summary>
    /// Writes timestamped lines to one log file, opening and closing it for every line so it can be
    /// moved between calls.
    /// </summary>
    public class Logger
    {
        private string _logFilePath;

        public Logger(string logFilePath)
        {
            _logFilePath = logFilePath;
        }

        public void ChangeLogFilePath(string newPath)
        {
            var oldFileName = Path.GetFileName(_logFilePath);
            // The new path is a folder and the current file name is kept, so "C:\\logs" with
            // "app.log" becomes "C:\\logs\\app.log".
            newPath = newPath + "\\" + oldFileName;

            if (File.Exists(_logFilePath))
            {
                if(_logFilePath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(newPath));
                    File.Move(_logFilePath, newPath);
                }
            }
            else
            {
                // With no existing file, the target folder is created first because File.Create
                // does not create missing directories.
                FileInfo file = new FileInfo(newPath);
                file.Directory.Create();
                File.Create(newPath).Close();
            }

            _logFilePath = newPath;
            LogLine("Log file path changed, new log file path: " + _logFilePath);
        }

        /// <summary>
        /// isDevInfoVisible marks a line as development information: it is written to the file as
        /// usual and also shown in the debugger output.
        /// </summary>
        public void LogLine(string line, bool timestamp = true, bool isDevInfoVisible = false)
        {
            if (isDevInfoVisible)
            {
                System.Diagnostics.Debug.WriteLine(line);
            }
            // Uses the 12-hour "hh" with no AM/PM marker, so morning and evening entries carry the
            // same clock text.
            string d = DateTime.Now.ToString("yyyy.MM.dd_hh-mm-ss");
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(_logFilePath, true))
            {
                if(timestamp)
                {
                    file.WriteLine(d + "\t" + line);
                }
                else
                {
                    file.WriteLine(line);
                }
            }
        }
    }
}
