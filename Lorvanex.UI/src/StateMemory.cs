using System;
using System.Linq;
using System.IO;
using System.Windows;

namespace Lorvanex.UI
{
    /// <summary>
    /// Stores settings as one line per entry in the form name@value@group@type, appended to the
    /// file set by SetFilePath or CreateFile.
    /// </summary>
    public class StateMemory
    {
        private class Parameter
        {
            public string parameterName;
            public string value;
            public string groupName;
            public string type;
            public Parameter(string name, string val, string grName, string type)
            {
                parameterName = name;
                value = val;
                groupName = grName;
                this.type = type;
            }
        }

        private string filePath;
        private char sep = '@';
        private string tempFolderPath;
        private Logger logger;

        public StateMemory(Logger logger, string tempFolderPath)
        {
            this.logger = logger;
            this.tempFolderPath = tempFolderPath;
            
        }

        internal string GetTempFolderPath()
        {
            string path = "";

            // Splitting on both CR and LF with empty entries removed makes this work for CRLF and
            // LF files alike.
            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                // Every later match overwrites the earlier one, so the last matching line wins.
                if (line.Contains("outputFolderTemp"))
                {
                    string[] split = line.Split(sep); //get the second element of the split
                    if (split.Length > 1)//check that the element exists
                    {
                        path = split[1];
                    }
                }
            }

            return path;
        }


        internal string GetOutputFolderPath()
        {
            string path = "";

            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                // Contains also matches "outputFolderTemp", and that line comes first in the file
                // CreateFile writes, so the "outputFolder" line written after it is the one
                // returned.
                if (line.Contains("outputFolder"))
                {
                    string[] split = line.Split(sep); //get the second element of the split
                    if (split.Length > 1)//check that the element exists
                    {
                        path = split[1];
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Reads a value stored by the bool? overload of AddParameter: "1" is true, "0" is false,
        /// "-1" is null; anything else, including a missing entry, also gives null but shows a
        /// message.
        /// </summary>
        internal bool? GetParameterValueBool(string name, string group, string type)
        {
            string val = "";
            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] split = line.Split(sep); //get the second element of the split (val)
                // Only full four-field lines count, which skips the two folder lines written by
                // CreateFile.
                if (split.Length > 3)//check that the element exists
                {
                    // Matches on name and group only; the type argument is ignored, and if a
                    // parameter was appended more than once, the last line wins.
                    if (split[0] == name && split[2] == group)
                    {
                        val = split[1];
                    }
                }
            }
            bool? ret = null;
            switch (val)
            {
                case "1":
                    ret = true;
                    break;
                case "0":
                    ret = false;
                    break;
                case "-1":
                    ret = null;
                    break;
                default:
                    ret = null;
                    MessageBox.Show("Cannot read " + name + " from " + group + " group");
                    logger.LogLine("Cannot read " + name + " from " + group + " group");
                    break;
            }
            return ret;
        }

        internal void SetFilePath(string fileName)
        {
            filePath = fileName;
        }

        /// <summary>
        /// Parses as float but returns double, so the value carries float precision; a missing or
        /// unparsable entry gives -1, which cannot be told apart from a stored -1.
        /// </summary>
        internal double GetParameterValueFloat(string name, string group, string type)
        {
            string value = "";
            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] split = line.Split(sep); //get the second element of the split (value)
                if (split.Length > 3)//check that the element exists
                {
                    if (split[0] == name && split[2] == group)
                    {
                        value = split[1];
                    }
                }
            }
            float ret = 0;
            if (!(float.TryParse(value, out ret)))
            {
                ret = -1;
            }
            return ret;
        }

        internal double GetParameterValueDouble(string name, string group, string type)
        {
            string val = "";
            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] split = line.Split(sep); //get the second element of the split (val)
                if (split.Length > 3)//check that the element exists
                {
                    if (split[0] == name && split[2] == group)
                    {
                        val = split[1];
                    }
                }
            }
            double ret = 0;
            // double.TryParse uses the current culture, so a file written under one decimal
            // separator may fail to parse under another and return -1.
            if (!(double.TryParse(val, out ret)))
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Unlike the numeric readers, a missing entry here is reported to the user and returns an
        /// empty string.
        /// </summary>
        internal string GetParameterValueString(string name, string group, string type)
        {
            string val = "";
            bool foundit = false;
            string[] lines = File.ReadAllText(filePath).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] split = line.Split(sep); //get the second element of the split (val)
                if (split.Length > 3)//check that the element exists
                {
                    if (split[0] == name && split[2] == group)
                    {
                        val = split[1];
                        foundit = true;
                    }
                }
            }
            if(!foundit)
            {
                MessageBox.Show("Cannot read " + name + " from " + group + " group");
                logger.LogLine("Cannot read " + name + " from " + group + " group");
            }
            return val;
        }

        internal void AddParameter(string parameterName, string value, string group, string type)
        {
            AddParameter(new Parameter(parameterName, value, group, type));
        }

        internal void AddParameter(string parameterName, bool? value, string group, string type)
        {
            string val;
            if (value == true)
            {
                val = "1";
            }
            else if (value == false)
            {
                val = "0";
            }
            else
            {
                val = "-1";
            }

            AddParameter(new Parameter(parameterName, val, group, type));
        }

        /// <summary>
        /// Appends without checking for an existing entry, so duplicates pile up and readers take
        /// the last one; a value containing '@' shifts the fields and breaks the match.
        /// </summary>
        private void AddParameter(Parameter parameter)
        {
            string line = "";
            line += parameter.parameterName;
            line += sep;
            line += parameter.value;
            line += sep;
            line += parameter.groupName;
            line += sep;
            line += parameter.type;
            
            
            try
            {
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath, true))
                {
                    file.WriteLine(line);
                }
                
            }
            catch(Exception e)
            {
                MessageBox.Show("StateMemory:" + e.Message);
                logger.LogLine("StateMemory:" + e.Message);
            }
            
        }

        /// <summary>
        /// Overwrites the file, so every earlier parameter is lost; it also makes this path the
        /// target of later reads and appends.
        /// </summary>
        internal void CreateFile(string filePath, string outputFolderTemp, string outputFolder)
        {
            logger.LogLine("StateMemory: Try to save file");
            try
            { 
                this.filePath = filePath;
                this.tempFolderPath = outputFolderTemp;

                using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath, false))
                {
                    string line = "";
                    line = "outputFolderTemp";
                    line += sep;
                    line += outputFolderTemp;
                    file.WriteLine(line);

                    line = "outputFolder";
                    line += sep;
                    line += outputFolder;
                    file.WriteLine(line);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("StateMemory:" + e.Message);
                logger.LogLine("StateMemory:" + e.Message);
            }
            // Logged even when the write above threw.
            logger.LogLine("StateMemory: File saved");
        }
    }
}
