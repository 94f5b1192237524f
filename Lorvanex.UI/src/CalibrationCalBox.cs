/*
 * Drives a calibration box over a serial Modbus link. It parses semicolon-separated text into
 * register limits, monitoring thresholds, cable delays and calibration values. It then writes FGM
 * parameter values into box registers with read-back checks, and polls box registers until the
 * temperature settles or a test finishes. Parsed values land in fields of the class that later
 * methods read: TransferValuesFromFgmToCalbox needs parametersFromFgm and limits, and IsEnvStable,
 * isTestFinished and CheckTestStatus use the monitoring values. All register I/O goes through the
 * shared calBoxComPort, with WriteCalboxRegister and ReadCalboxRegister doing the retry loops, and
 * the logger field must be set first because every method logs through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Markup;

namespace Lorvanex.UI
{
    public class CalibrationCalBox
    {
        /// <summary>
        /// Taken from CommsManager.InstanceCalBox in the constructor, so every CalibrationCalBox
        /// works on that same port object; SetPortName and both register helpers act on it.
        /// </summary>
        public CommsManager calBoxComPort;
        /// <summary>
        /// The constructor leaves this null, so it must be assigned before any other member is
        /// called, since each method logs through it.
        /// </summary>
        public Logger logger;
        public bool isComPortWorking;
        /// <summary>
        /// No member has the value 1 or 4; Bias90 = 5 matches the iTransType value that triggers
        /// the extra chirp write in TransferValuesFromFgmToCalbox.
        /// </summary>
        public enum SensorType
        {
            TFS = 0,
            TFS_HT = 2,
            TFS_55kHz = 3,
            Bias90 = 5
        }

        /// <summary>
        /// The default -1 matches none of the SensorType values.
        /// </summary>
        public int sensorType = -1;
        
        /// <summary>
        /// The default 10 already passes the positive-length check in AreUserInputsChosen.
        /// </summary>
        public float cableLength = 10f;
        
        /// <summary>
        /// Read by TransferValuesFromFgmToCalbox; GetFgmParametersFromText returns its list but
        /// does not store it here.
        /// </summary>
        public List<FgmParameter> parametersFromFgm;
        /// <summary>
        /// Replaced by each call to GetLimitsParametersFromText; TransferValuesFromFgmToCalbox
        /// matches entries to FGM parameters by name.
        /// </summary>
        public List<CalboxParameterLimits> limits;


        /// <summary>
        /// Filled by UpdateMonitoringParameter and compared against seconds in IsEnvStable; any
        /// value missing from the text stays 0.
        /// </summary>
        float timeMin;
        float timeMax;
        /// <summary>
        /// Held in milliseconds: the text value is multiplied by 1000, so "timePeriod;2" gives a
        /// 2000 ms pause between temperature reads.
        /// </summary>
        float timePeriod;
        float tempRateMin;
        float tempRateMax;
        float pressRateMin;
        float pressRateMax;
        float humidRateMin;
        float humidRateMax;
        /// <summary>
        /// Whole seconds, truncated from the text value (12.9 becomes 12); it bounds the polling
        /// loops in isTestFinished and CheckTestStatus.
        /// </summary>
        int timeout;
        public CalibrationCalBox()
        {
            calBoxComPort = CommsManager.InstanceCalBox;
        }

        /// <summary>
        /// Splitting on both '\r' and '\n' with empty entries removed handles CRLF and LF text
        /// alike. Only lines between the first start marker and the following end marker are read.
        /// Markers are found with Contains, so they may sit inside a longer line. limits is
        /// replaced at the start, so text without the block leaves it empty.
        /// </summary>
        public void GetLimitsParametersFromText(string text)
        {
            logger.LogLine("Try to read limit parameters from text");
            var lines = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var currentBlockIsLimit = false;

            limits = new List<CalboxParameterLimits>();

            foreach (var line in lines)
            {
                if (line.Contains("@calboxRegistersLimits;start"))
                {
                    currentBlockIsLimit = true;
                    continue;
                }

                if (line.Contains("@calboxRegistersLimits;end"))
                {
                    currentBlockIsLimit = false;
                    break;
                }

                if (currentBlockIsLimit)
                {
                    var splitted = line.Split(";".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                    // A line shaped name;min;max;mode gives a full limit; for example "p;0;100;1"
                    // yields min 0, max 100 and mode 1, and any fields past the fourth are
                    // ignored.
                    if (splitted.Length >= 4)
                    {
                        var limit = new CalboxParameterLimits(splitted[0], logger, splitted[1], splitted[2], splitted[3]);
                        if (true)
                        {
                            limits.Add(limit);
                        }
                    }
                    else if (splitted.Length >= 1)
                    {
                        // A line with one to three fields keeps only its name and takes the
                        // defaults -99999, 99999 and mode 1, so a min or max given on such a line
                        // is dropped.
                        var limit = new CalboxParameterLimits(splitted[0], logger, "-99999", "99999", "1");
                        if (true)
                        {
                            limits.Add(limit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when cableLength is positive and the port name contains "COM"
        /// case-sensitively: "COM3" passes, while "com3" or "/dev/ttyUSB0" do not.
        /// </summary>
        internal bool AreUserInputsChosen()
        {
            var result = true;
            result &= cableLength > 0;
            result &= calBoxComPort.PortName.Contains("COM");
            logger.LogLine($"Are user inputs chosen: {result}: cable length - {cableLength}, port name: {calBoxComPort.PortName}");
            return result;
        }

        public void GetMonitoringParametersFromText(string text)
        {
            logger.LogLine("Try to read monitoring parameters from text");
            var lines = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var currentBlockIsLimit = false;

            foreach (var line in lines)
            {
                if (line.Contains("@calboxMonitoringValues;start"))
                {
                    currentBlockIsLimit = true;
                    continue;
                }

                if (line.Contains("@calboxMonitoringValues;end"))
                {
                    currentBlockIsLimit = false;
                    break;
                }

                if (currentBlockIsLimit)
                {
                    var splitted = line.Split(";".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                    float value;
                    if (splitted.Length >= 2 && float.TryParse(splitted[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        UpdateMonitoringParameter(splitted[0], splitted[1], logger);
                    }
                }
            }
        }

        public void GetCableDelaysFromText(string text)
        {
            logger.LogLine("Try to read cable delays from text");
            var lines = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var currentBlockIsLimit = false;

            foreach (var line in lines)
            {
                if (line.Contains("@calboxCableDelays;start"))
                {
                    currentBlockIsLimit = true;
                    continue;
                }

                if (line.Contains("@calboxCableDelays;end"))
                {
                    currentBlockIsLimit = false;
                    break;
                }

                if (currentBlockIsLimit)
                {
                    var splitted = line.Split(";".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                    float value;
                    if (splitted.Length >= 2 && float.TryParse(splitted[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        UpdateCableDelays(splitted[0], splitted[1], logger);
                    }
                }
            }
        }
        /// <summary>
        /// These four delays are set from ChUpDelayValue, ChDnDelayValue, CwUpDelayValue and
        /// CwDnDelayValue in the cable-delay block, and each stays 0 when its name is absent.
        /// </summary>
        public float chUpDelay;


        public float chDnDelay;


        public float cwUpDelay;


        public float cwDnDelay;


        /// <summary>
        /// The only caller has already parsed the value the same way, so value here is that number.
        /// Names are matched exactly; an unknown one is logged and changes nothing.
        /// </summary>
        private void UpdateCableDelays(string name, string valueAsString, Logger logger)
        {
            var updateSuccedded = true;
            float value;
            float.TryParse(valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            switch (name)
            {
                case "ChUpDelayValue":
                    chUpDelay = value;
                    break;
                case "ChDnDelayValue":
                    chDnDelay = value;
                    break;
                case "CwUpDelayValue":
                    cwUpDelay = value;
                    break;
                case "CwDnDelayValue":
                    cwDnDelay = value;
                    break;

                default:
                    logger.LogLine($"Parameter {name} NOT found!");
                    updateSuccedded = false;
                    break;
            }

            if (updateSuccedded)
            {
                logger.LogLine($"Parameter updated: name {name}; valueAsString {valueAsString}; value {value}");
            }
        }

        /// <summary>
        /// Filled by UpdateCalibrationValues from the matching iD_*_Xdcr lines; each stays 0 until
        /// then.
        /// </summary>
        public float dUpChXdcr;

        public float dDnChXdcr;

        public float dUpCwXdcr;

        public float dDnCwXdcr;

        /// <summary>
        /// Unlike the block readers, every line of the text is scanned, with no start or end
        /// marker. The value is parsed with the current culture, and a field that fails to parse is
        /// stored as 0, so "iD_UP_CH_Xdcr;abc" sets dUpChXdcr to 0.
        /// </summary>
        public void UpdateCalibrationValues(Logger logger, string text, out bool wasSuccessful)
        {
            logger.LogLine("Try to update calibration values from text");
            var lines = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var parametersToLook = new string[]{"iD_UP_CH_Xdcr", "iD_DN_CH_Xdcr", "iD_UP_CW_Xdcr", "iD_DN_CW_Xdcr"};
            wasSuccessful = true;
            foreach (var line in lines)
            {
                var splitted = line.Split(";".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                if (splitted.Length > 1)
                {
                    var name = splitted[0];
                    float value;
                    float.TryParse(splitted[1], out value);
                    logger.LogLine($"Calibration name: {name}; value: {value}");

                    switch (name)
                    {
                        case "iD_UP_CH_Xdcr":
                            dUpChXdcr = value;
                            break;
                        case "iD_DN_CH_Xdcr":
                            dDnChXdcr = value;
                            break;
                        case "iD_UP_CW_Xdcr":
                            dUpCwXdcr = value;
                            break;
                        case "iD_DN_CW_Xdcr":
                            dDnCwXdcr = value;
                            break;
                        default:
                            logger.LogLine($"Parameter {name} NOT found!");
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Names are matched exactly and case-sensitively, and a repeated name keeps the last
        /// value. timePeriod is scaled to milliseconds and timeoutSeconds is truncated to int; the
        /// other values are stored as given.
        /// </summary>
        private void UpdateMonitoringParameter(string name, string valueAsString, Logger logger)
        {
            var updateSuccedded = true;
            float value;
            float.TryParse(valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            switch (name)
            {
                case "timeMin":
                    timeMin = value;
                    break;
                case "timeMax":
                    timeMax = value;
                    break;
                case "timePeriod":
                    timePeriod = 1000f * value;
                    break;
                case "tempRateMin":
                    tempRateMin = value;
                    break;
                case "tempRateMax":
                    tempRateMax = value;
                    break;
                case "pressRateMin":
                    pressRateMin = value;
                    break;
                case "pressRateMax":
                    pressRateMax = value;
                    break;
                case "humidRateMin":
                    humidRateMin = value;
                    break;
                case "humidRateMax":
                    humidRateMax = value;
                    break;
                case "timeoutSeconds":
                    timeout = (int)value;
                    break;

                default:
                    logger.LogLine($"Parameter {name} NOT found!");
                    updateSuccedded = false;
                    break;
            }

            if (updateSuccedded)
            {
                logger.LogLine($"Parameter updated: name {name}; valueAsString {valueAsString}; value {value}");
            }
        }


        /// <summary>
        /// Each FGM parameter is handled in list order: every limit with the same name is applied,
        /// then the value is written with up to 10 tries. The loop stops at the first failed write
        /// and returns false, leaving later parameters unwritten. Both lists must be non-null for
        /// the foreach loops.
        /// </summary>
        internal bool TransferValuesFromFgmToCalbox(bool specialModeForBias90 = false)
        {
            var result = true;
            foreach (var fgmParameter in parametersFromFgm)
            {
                var value = fgmParameter.value;
                foreach (var limit in limits)
                {
                    if (limit.name == fgmParameter.name)
                    {
                        // The range is open, so a value equal to a bound, outside it, or NaN
                        // counts as out of range. The mode alone picks the replacement, not the
                        // side crossed: with min 0, max 100 and mode 1, both 150 and -5 become
                        // 100. With mode 0 both become 0, and any other mode keeps the value.
                        if (!(value < limit.maxValue) || !(value > limit.minValue))
                        {
                            if (limit.mode == 0)
                            {
                                value = limit.minValue;
                            }
                            else if (limit.mode == 1)
                            {
                                value = limit.maxValue;
                            }
                        }
                    }
                }
                var tryResult = true;
                // An iTransType of 5 is the Bias90 sensor type. In the special mode, iChirp_Ampl
                // is set to 1 before iTransType itself is written, and a failure there also stops
                // the loop.
                if(fgmParameter.name == "iTransType" && value == 5 && specialModeForBias90)
                {
                    WriteCalboxRegister("iChirp_Ampl", 1, out tryResult, numberOfTries: 10);
                }
                result &= tryResult;
                // This write is attempted for every parameter; one with no matching limit is
                // written unchanged.
                WriteCalboxRegister(fgmParameter.name, value, out tryResult, numberOfTries: 10);
                result &= tryResult;
                if (!result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the shared port, then repeats this cycle: write, 500 ms pause, read-back through
        /// Verify, 500 ms pause, threadSleepTime. It stops when the read-back equals valueToWrite
        /// or numberOfTries is reached. With the defaults each try waits at least 1150 ms, so ten
        /// failed tries take over 11.5 s. The first argument names the register being written.
        /// </summary>
        private void WriteCalboxRegister(string registerToRead, float valueToWrite, out bool wasSuccess, 
            int numberOfTries = 10, int threadSleepTime = 150)
        {
            var success = false;
            string cmd;
            int numOfTries = 0;
            bool localIsOpen;
            string localStatement;
            FGM160Funcs.TrytoOpenCOMPort(logger, calBoxComPort, out localIsOpen, out localStatement);
            do
            {                
                cmd = calBoxComPort.GetModbuxCmdPfx(registerToRead, MODBUS_CMDS.WRITE, 1, valueToWrite, 1);
                byte[] result;
                calBoxComPort.WriteRead(cmd, COMMCMD.LEN_08, out result);
                Thread.Sleep(500);
                var receivedValue = calBoxComPort.Verify(registerToRead, MODBUS_CMDS.READ, 1, valueToWrite);
                Thread.Sleep(500);
                // The comparison is exact float equality, so any difference in the returned value
                // counts as a failed try.
                if (receivedValue == valueToWrite)
                {
                    success = true;
                }
                else
                {
                    success = false;
                }

                Thread.Sleep(threadSleepTime);
                numOfTries++;
                logger.LogLine($"Try #{numOfTries} to write data to Calbox - registerToRead: {registerToRead}; valueToWrite: {valueToWrite}; wasSucces: {success}");
            } while (success == false && numOfTries < numberOfTries);


            wasSuccess = success;
        }

        /// <summary>
        /// Any line whose second field is an invariant-culture float becomes an FgmParameter. There
        /// are no block markers, so such a line is taken whatever block it sits in.
        /// </summary>
        public List<FgmParameter> GetFgmParametersFromText(string text)
        {
            var values = new List<FgmParameter>();
            logger.LogLine("Try to read fgm parameters from text");
            var lines = text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var splitted = line.Split(";".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                float value;
                if (splitted.Length >= 2 && float.TryParse(splitted[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    values.Add(new FgmParameter(splitted[0], splitted[1], logger));
                }
            }

            return values;
        }

        public class CalboxParameterLimits
        {
            /// <summary>
            /// Each parse writes its field even when it fails, so a bad minimum gives minValue 0
            /// and a bad mode gives mode 0, which means replace with the minimum. Success needs
            /// every parse plus a known register name, but the outcome is only logged: the object
            /// is built and used either way, and any exception is caught and logged.
            /// </summary>
            public CalboxParameterLimits(string name, Logger logger, string minValueAsString = "-99999", string maxValueAsString = "99999", string modeAsString = "1")
            {
                var parametersReadSuccessfullu = false;
                try
                {
                    logger.LogLine($"Try to read Calbox parameter:\nname: {name}; minValue: {minValueAsString}; maxValue: {maxValueAsString}; mode: {modeAsString}");
                    this.name = name;
                    parametersReadSuccessfullu = int.TryParse(modeAsString, out this.mode);
                    float.TryParse(minValueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out this.minValue);
                    parametersReadSuccessfullu &= float.TryParse(minValueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out this.minValue);
                    parametersReadSuccessfullu &= float.TryParse(maxValueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out this.maxValue);
                    // True only if the name is a key in the calbox command table, so a limit for
                    // an unknown register logs UNSUCCESSFUL but is still added to limits.
                    parametersReadSuccessfullu &= CommsManager.InstanceCalBox.Cmd.ModbusCmd.TryGetValue(name, out this.address);
                }
                catch(Exception ex)
                {
                    logger.LogLine($"Try to read Calbox parameter: UNSUCCESSFUL");
                    logger.LogLine(ex.Message);
                }
                if (parametersReadSuccessfullu)
                {
                    logger.LogLine($"Try to read Calbox parameter: SUCCESSFUL");
                }
                else
                {
                    logger.LogLine($"Try to read Calbox parameter: UNSUCCESSFUL");
                }
            }

            public string name;
            int address;
            public float minValue;
            public float maxValue;
            public int mode;
        }

        /// <summary>
        /// Holds a name with its numeric value; a value that fails to parse is logged and left at
        /// 0.
        /// </summary>
        public class FgmParameter
        {
            public FgmParameter(string name, string valueAsString, Logger logger)
            {
                var parametersReadSuccessfullu = false;
                try
                {
                    logger.LogLine($"Try to read FGM parameter:\nname: {name}; value{valueAsString}");
                    this.name = name;
                    parametersReadSuccessfullu = float.TryParse(valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out this.value);
                }
                catch (Exception ex)
                {
                    logger.LogLine($"Try to read FGM parameter: UNSUCCESSFUL");
                    logger.LogLine(ex.Message);
                }
                if (parametersReadSuccessfullu)
                {
                    logger.LogLine($"Try to read FGM parameter: SUCCESSFUL");
                }
                else
                {
                    logger.LogLine($"Try to read FGM parameter: UNSUCCESSFUL");
                }
            }

            public string name;
            public float value;
        }

        /// <summary>
        /// The port is closed before the name changes and reopened only if it was open before, so
        /// it keeps its open or closed state under the new name.
        /// </summary>
        internal void SetPortName(string newName)
        {
            logger.LogLine("Try to set to change calbox port name from " + calBoxComPort.PortName + " to " + newName);
            bool wasOpen = calBoxComPort.IsComPortOpen();
            logger.LogLine("Close port");
            calBoxComPort.ClosePort(false);
            calBoxComPort.PortName = newName;
            logger.LogLine("Calbox port name changed to " + newName);
            if (wasOpen)
            {
                logger.LogLine("Open port again");
                calBoxComPort.OpenPort(false);
            }
        }

        /// <summary>
        /// Polls iTemperature every timePeriod ms. It returns true once the time since the call is
        /// past timeMin and the change rate between two successive reads is below tempRateMax. It
        /// returns false as soon as timeMax seconds have passed.
        /// </summary>
        internal bool IsEnvStable()
        {
            // The 500 sentinel becomes oldTemperature on the first pass, whose rate is measured
            // over the tiny interval since entry, so that pass gives a very large rate unless the
            // reading is close to 500.
            var oldTemperature = 200f;
            var currentTemperature = 500f;
            double tempChangeRateInDegPerSecond;
            DateTime startDateTime = DateTime.UtcNow;
            DateTime currentDateTime = DateTime.UtcNow;
            DateTime oldDateTime = DateTime.UtcNow;
            bool isTimeInMinRange;
            bool isTimeInMaxRange;
            bool isTempInRange;
            bool stable;
            do
            {
                // Measured from oldDateTime, which is set once at entry, so this is seconds since
                // the call, not since the previous read.
                var elapsedSeconds = (DateTime.UtcNow - oldDateTime).TotalSeconds;
                startDateTime = currentDateTime;
                currentDateTime = DateTime.UtcNow;
                oldTemperature = currentTemperature;
                bool wasReadSuccessful;
                currentTemperature = ReadCalboxRegister("iTemperature", out wasReadSuccessful);
                if (wasReadSuccessful)
                {
                    tempChangeRateInDegPerSecond = Math.Abs(currentTemperature - oldTemperature) / (currentDateTime - startDateTime).TotalSeconds;
                    logger.LogLine($"Temperature change rate: {tempChangeRateInDegPerSecond}");
                }
                else
                {
                    // A failed read forces a rate of twice tempRateMax, which fails the rate test
                    // whenever tempRateMax is positive.
                    tempChangeRateInDegPerSecond = tempRateMax * 2;
                }

                if (elapsedSeconds > timeMin)
                {
                    isTimeInMinRange = true;
                }
                else
                {
                    isTimeInMinRange = false;
                }

                // With timeMax left at 0 the first pass fails here and the method returns false at
                // once; with timeMin 30 and timeMax 600, stability can be reported only between 30
                // and 600 s after the call.
                if (elapsedSeconds < timeMax)
                {
                    isTimeInMaxRange = true;
                }
                else
                {
                    isTimeInMaxRange = false;
                    stable = false;
                    break;
                }

                if (tempChangeRateInDegPerSecond < tempRateMax)
                {
                    isTempInRange = true;
                }
                else
                {
                    isTempInRange = false;
                }
                stable = isTimeInMinRange && isTimeInMaxRange && isTempInRange;

                // timePeriod is already in milliseconds; if it is 0 the loop re-reads at once,
                // paced only by the read helper's own sleeps.
                Thread.Sleep((int)Math.Round(timePeriod));
            } while (stable == false);

            return stable;



        }

        /// <summary>
        /// Writes a fixed value to iPassword with the default ten verified tries and returns
        /// whether a read-back matched.
        /// </summary>
        internal bool UpdatePasswordValue()
        {
            var valueToWrite = 6135;
            logger.LogLine("Try to set password value");
            bool writeResult;
            WriteCalboxRegister("iPassword", valueToWrite, out writeResult);
            logger.LogLine("Was try to set password value successful: " + writeResult);
            return writeResult;
        }

        /// <summary>
        /// Each date component is formatted from now and parsed back to a float, with the hour
        /// taken from "HH" as 0–23. Writes go year, month, day, hour, minute, and each runs only if
        /// all earlier ones succeeded. A failure leaves later registers untouched and makes the
        /// method return false.
        /// </summary>
        internal bool UpdateRTCValues(DateTime now)
        {
            float yearToWrite = 0;
            float monthToWrite = 0;
            float dayToWrite = 0;
            float hourToWrite = 0;
            float minuteToWrite = 0;
            bool succeded;
            bool localTryResult = false;

            logger.LogLine("Try to set RTC date and time to: " + now.ToString("yyyy.MM.dd HH:mm"));

            succeded = float.TryParse(now.ToString("yyyy"), out yearToWrite);
            succeded = succeded && float.TryParse(now.ToString("MM"), out monthToWrite);
            succeded = succeded && float.TryParse(now.ToString("dd"), out dayToWrite);
            succeded = succeded && float.TryParse(now.ToString("HH"), out hourToWrite);
            succeded = succeded && float.TryParse(now.ToString("mm"), out minuteToWrite);
            
            if (succeded) { WriteCalboxRegister("iRTC_Year", yearToWrite, out localTryResult); }
            succeded &= localTryResult;
            if (succeded) { WriteCalboxRegister("IRTC_month", monthToWrite, out localTryResult); }
            succeded &= localTryResult;
            if (succeded) { WriteCalboxRegister("iRTC_Day", dayToWrite, out localTryResult); }
            succeded &= localTryResult;
            if (succeded) { WriteCalboxRegister("iRTC_Hour", hourToWrite, out localTryResult); }
            succeded &= localTryResult;
            if (succeded) { WriteCalboxRegister("iRTC_Minute", minuteToWrite, out localTryResult); }
            succeded &= localTryResult;

            logger.LogLine("Was try to set RTC date and time successful: " + succeded);

            return succeded;
        }

        /// <summary>
        /// Polls iTest_Num through FGM160Funcs.ReadRegisterValue every 5 s until it reads 0 or
        /// timeout seconds have passed since the call, and returns whether 0 was seen. The 5 s
        /// sleep also follows the final read, so success costs one extra wait; with timeout 0 only
        /// one read is made.
        /// </summary>
        internal bool isTestFinished(string registerToRead = "iTest_Num", float finishRegisterValue = 0)
        {
            var startTime = DateTime.UtcNow;
            double elapsedSeconds;
            bool registerValueNowEqualsFinishValue = false;
            do
            {
                bool wasReadSuccessful;
                string reportString ;
                var readValue = FGM160Funcs.ReadRegisterValue("iTest_Num", logger, out wasReadSuccessful, out reportString, "calbox", 4, 250);
                elapsedSeconds = (DateTime.UtcNow - startTime).TotalSeconds;
                    if (readValue == 0)
                    {
                        registerValueNowEqualsFinishValue = true;
                    }
                    else
                    {
                        registerValueNowEqualsFinishValue = false;
                    }
                Thread.Sleep(5000);
            } while (elapsedSeconds < timeout && registerValueNowEqualsFinishValue == false);
            logger.LogLine($"Is test finished: {registerValueNowEqualsFinishValue}");
            logger.LogLine($"Was timeout: {elapsedSeconds > timeout}");
            return registerValueNowEqualsFinishValue;
        }
        /// <summary>
        /// Opens the port, then rereads registerToRead until every bit of mask is set or timeout
        /// seconds pass. With mask 6, a value of 7 gives 7 &amp; 6 = 6 and succeeds, while 5 gives
        /// 4 and polling continues. Mask 0 succeeds on the first good read.
        /// </summary>
        internal bool CheckTestStatus(int mask, string registerToRead = "iTest_Status")
        {
            logger.LogLine($"Checking calibration status: mask={mask}; register to check: {registerToRead}");
            bool wasReadSuccessful;
            int readValue = -1;
            var startTime = DateTime.UtcNow;
            double elapsedSeconds;

            bool isOpen;
            string statement;
            FGM160Funcs.TrytoOpenCOMPort(logger, calBoxComPort, out isOpen, out statement);

            do
            {
                wasReadSuccessful = false;
                // If the port did not open, no read happens and the failed-read branch below
                // returns false.
                if (isOpen)
                {
                    readValue = (int)ReadCalboxRegister(registerToRead, out wasReadSuccessful);
                    logger.LogLine($"Read value: {readValue}");
                }
                if (wasReadSuccessful == false)
                {
                    logger.LogLine($"Register {registerToRead} was NOT read correctly.");
                    return false;
                }

                if ((readValue & mask) == mask)
                {
                    wasReadSuccessful = true;
                }
                else
                {
                    wasReadSuccessful = false;
                }
                logger.LogLine($"Result of comparing read value with mask: {wasReadSuccessful}");
                elapsedSeconds = (DateTime.UtcNow - startTime).TotalSeconds;
            }while (!wasReadSuccessful && elapsedSeconds < timeout);

            logger.LogLine($"Checking last {elapsedSeconds} seconds");
            // Reached only after the polling loop, so the port is closed on success and on timeout
            // alike.
            CommsManager.InstanceCalBox.ClosePort(true);
            return wasReadSuccessful;
        }

        /// <summary>
        /// Sends a Modbus read for one register, retrying up to numberOfTries times with
        /// threadSleepTime between tries. If every try fails it returns NaN with wasSuccess false.
        /// </summary>
        private float ReadCalboxRegister(string registerToRead, out bool wasSuccess,
            int numberOfTries = 10, int threadSleepTime = 150)
        {
            bool success = false;
            string cmd;
            int numOfTries = 0;
            float value = float.NaN;
            int resultLength;


            bool localIsOpen;
            string localStatement;
            FGM160Funcs.TrytoOpenCOMPort(logger, calBoxComPort, out localIsOpen, out localStatement);
            
            do
            {   
                cmd = calBoxComPort.GetModbuxCmdPfx(registerToRead, MODBUS_CMDS.READ, 1, 1);
                // ReadByte9 is both the reply length requested from WriteRead and the minimum
                // accepted, so a shorter reply counts as a failed try.
                resultLength = ModbuxReadCmds.ReadByte9;
                byte[] result;
                calBoxComPort.WriteRead(cmd, resultLength, out result);
                if (result.Length >= resultLength)
                {
                    // The float starts at offset 3, after the address, function and byte-count
                    // bytes of a Modbus read reply, and BitConverter reads it in the machine's
                    // byte order.
                    value = BitConverter.ToSingle(result, 3);
                    logger.LogLine($"Register {calBoxComPort.Cmd.ModbusCmd[registerToRead]} was read correctly from FGM. Value: {value}");
                    success = true;
                }
                else
                {
                    success = false;
                }

                
                Thread.Sleep(threadSleepTime);
                numOfTries++;
            } while (success == false && numOfTries < numberOfTries);


            wasSuccess = success;

            return value;



        }
    }
}
