using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using Lorvanex.UI.Helpers;
using Lorvanex.UI.Properties;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Series = System.Windows.Forms.DataVisualization.Charting.Series;

namespace Lorvanex.UI
{
    public static class FGM160Funcs
    {
        #region Attributes
        static char sep = ';';
        static int numberOfRetries = 10;
        static int waitTime = 20;
        static int timeout = 3000;  //ms
        private class singleDataToLog
        {
            public string name;
            public int registerAddress;
            public string registerName;
            public float value;

            /// <summary>
            /// An address of -1 or less means "look it up by register name". Any non-negative
            /// address is kept as given.
            /// </summary>
            public singleDataToLog(string name ="", string registerName ="", int address = -1, float value = float.NaN)
            {
                this.name = name;
                this.registerName = registerName;
                this.registerAddress = address;
                this.value = value;
                if (this.registerAddress < 0)
                {
                    this.registerAddress = GetAddress(registerName);
                }
            }

            private int GetAddress( string registerName)
            {
                // Throws when the name is not in ModbusCmd. That exception surfaces from the
                // constructor.
                return CommsManager.Instance.Cmd.ModbusCmd[registerName];
            }
        }
        #endregion

        #region Config
        /// <summary>
        /// Downloads the configuration and writes it twice, to outputPath1 and outputPath2. Each
        /// copy is a raw text file plus a described CSV. Success needs the port, an extended config
        /// of more than 1000 characters, both raw writes, the described file and the register
        /// cross-check on both copies.
        /// </summary>
        public static void DownloadConfig(string outputPath1, string outputPath2, int numberOfTries, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            logText += "*****Download config*****\n";
            logger.LogLine("*****Download config*****");
            wasSuccessful = true;
            // Live-data fetching is switched off before this routine uses the port.
            MainWindow._MainWindow.arc.FetchLiveData = false;

            bool bTemp;
            string sTemp;

            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            logText += sTemp;
            wasSuccessful = wasSuccessful && bTemp;

            string filePath2, rawFilePath2;
            // The file names carry a 12-hour clock with AM/PM (hh…tt), so two runs twelve hours
            // apart on the same date give different names only through the AM/PM part.
            string fname = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Configuration", DateTime.Now);
            string fnameRaw = string.Format(@"\Config_asc-{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now);

            filePath2 = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.csv", "Configuration", DateTime.Now);
            rawFilePath2 = string.Format(@"\Config_asc-{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now);

            if (wasSuccessful)
            {
                fnameRaw = outputPath1 + fnameRaw;
                fname = outputPath1 + fname;
                rawFilePath2 = outputPath2 + rawFilePath2;
                filePath2 = outputPath2 + filePath2;

                char[] cfg = new char[1];

                logText += "Try to download extended configuration\n";
                logger.LogLine("Try to download extended configuration");
                // Stops at the first reply longer than 1000 characters. Shorter replies are
                // retried up to numberOfTries times.
                for (int i = 0; i < numberOfTries; i++)
                {
                    logText += string.Format("Attempt number: {0}\n", i + 1);
                    logger.LogLine(string.Format("Attempt number: {0}", i + 1));
                    cfg = SignalHandler.DownloadConfig();
                    if (cfg.Length > 1000)
                    {
                        logText += "Extended config downloaded\n";
                        logger.LogLine("Extended config downloaded");
                        break;
                    }
                }

                // A short reply is still written to the raw files below. Only the success flag
                // records the failure.
                if (cfg.Length <= 1000)
                {
                    logText += "Extended config is NOT available\n";
                    logger.LogLine("Extended config is NOT available");
                    // "false && x" is always false, and "true && x" elsewhere leaves x unchanged.
                    wasSuccessful = false && wasSuccessful;
                }

                logText += string.Format("Try to save raw result\n");
                logger.LogLine("Try to save raw result");
                try
                {
                    // The raw file has to exist before SaveExtendedConfigWithDescriptions runs,
                    // because that method reads it back line by line.
                    using (StreamWriter sw = File.CreateText(fnameRaw))
                    {
                        sw.Write(cfg);
                    }
                    logText += "Save raw result: success\n";
                    logger.LogLine("Save raw result: success");
                    wasSuccessful = true && wasSuccessful;

                    using (StreamWriter sw = File.CreateText(rawFilePath2))
                    {
                        sw.Write(cfg);
                    }
                    logText += "Save raw result: success\n";
                    logger.LogLine("Save raw result: success");
                    wasSuccessful = true && wasSuccessful;
                }
                catch (Exception e)
                {
                    logText += "Save raw result: fail\n";
                    logText += e.Message + "\n";
                    logger.LogLine("Save raw result: fail");
                    logger.LogLine(e.Message);
                    wasSuccessful = false && wasSuccessful;
                }

                // Only the second call's result reaches logText and the success flag, because the
                // first call's outputs are overwritten.
                SaveExtendedConfigWithDescriptions(fname, fnameRaw, logger, out bTemp, out sTemp);
                SaveExtendedConfigWithDescriptions(filePath2, rawFilePath2, logger, out bTemp, out sTemp);
                logText += sTemp;
                wasSuccessful = bTemp && wasSuccessful;
            }

            if (wasSuccessful)
            {
                // The check stops at the first copy that fails, thanks to short-circuit
                // evaluation.
                wasSuccessful = wasSuccessful &&
                            IsConfigFileCorrect(fnameRaw, logger, out sTemp, registerToCheck: "tbPressureFallbackValue2") &&
                            IsConfigFileCorrect(rawFilePath2, logger, out sTemp, registerToCheck: "tbPressureFallbackValue2");
            }

            // Appends whatever sTemp last held. That is the verification log, or the description
            // log if the check did not run.
            logText += sTemp;
            if (wasSuccessful)
            {
                logText += "*****Download config PASSED*****\n";
                logger.LogLine("*****Download config PASSED*****");
            }
            else
            {
                logText += "*****Download config FAILED*****\n";
                logger.LogLine("*****Download config FAILED*****");
            }
            
            // The port is closed whether or not the download passed.
            CommsManager.Instance.ClosePort(true);
        }

        /// <summary>
        /// Turns the raw "address&lt;TAB&gt;value" lines into a tab-separated file with register
        /// name, description and default value. The first line "sep=\t" names the separator for
        /// spreadsheet programs. Lines with no tab keep the whole line as the address and have an
        /// empty value.
        /// </summary>
        private static void SaveExtendedConfigWithDescriptions(string filePath, string fileWithRawData, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            logText += "Try to save config with description\n";
            logger.LogLine("Try to save config with description");
            try
            {
                string[] lines;
                lines = File.ReadAllLines(fileWithRawData); // Read all raw lines from file

                using (StreamWriter sw = File.CreateText(filePath))
                {
                    sw.WriteLine("sep=\t");
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (i < lines.Length)
                        {
                            string str = lines[i]; // for each raw line
                            string description = "";
                            string data = "N/A";
                            string[] a = str.Split('\t'); // split line on adress and value
                            if (a.Length >= 2)
                            {
                                str = a[0]; // current adress
                                description = a[1]; // current value from register
                            }
                            // The switch uses a[0], which is the whole line when there is no tab.
                            // Such a line falls to "N/A" unless it exactly equals one of the
                            // addresses.
                            switch (a[0])
                            {
                                case "1000":
                                    data = "ID_HI,ID no. high word(Production year); (copy of value in DSP - reg.ID_Hi), -";
                                    break;
                                case "1001":
                                    data = "ID_LO,ID no. low word(Consecutive serial number); (copy of value in DSP - reg.ID_Lo), -";
                                    break;
                                case "1150":
                                    data = "RTC_Year,Real Time Clock, -";
                                    break;
                                case "1151":
                                    data = "RTC_Month,Real Time Clock, -";
                                    break;
                                case "1152":
                                    data = "RTC_Day,Real Time Clock, -";
                                    break;
                                case "1153":
                                    data = "RTC_Hour,Real Time Clock, -";
                                    break;
                                case "1154":
                                    data = "RTC_Min,Real Time Clock, -";
                                    break;
                                case "1155":
                                    data = "RTC_Sec,Real Time Clock, -";
                                    break;
                                case "1100":
                                    data = "VelocityUnit,Velocity unit; DCS regs. (1: m / s; 2: ft / s),1";
                                    break;
                                case "1101":
                                    data = "VolumeUnit,Volume unit; DCS regs. (1: m3; 2: MMCF(million cubic feet)),1";
                                    break;
                                case "1102":
                                    data = "VolFlowUnit,VolumeFlow unit; DCS regs. (1: m3 / h; 2: MMCFD(million cubic feet pr.day) ),1";
                                    break;
                                case "1103":
                                    data = "MassUnit,Mass unit; DCS regs. (1: kg; 2: lbs),1";
                                    break;
                                case "1104":
                                    data = "MassFlowUnit,MassFlow unit; DCS regs. (1: kg / h; 2: lbs / h),1";
                                    break;
                                case "1105":
                                    data = "PressUnit,Press.unit; DCS regs. (1: BarA; 2:kPaA; 3:psiA; 4:kg / cm2 Abs),1";
                                    break;
                                case "1106":
                                    data = "TempUnit,Temp.unit; DCS regs. (1: Celsius; 2:Fahrenheit),1";
                                    break;
                                case "10000":
                                    data = "TagNo(char. 1 - 4),Tag number; max. 20 characters, -";
                                    break;
                                case "10005":
                                    data = "Company(char. 1 - 4),Company /operator name; max. 20 characters, -";
                                    break;
                                case "10010":
                                    data = "Installation(char. 1 - 4),Installation / plant name; max. 32 characters, -";
                                    break;
                                case "10018":
                                    data = "Description(char. 1 - 4),Description / name of metering position; max. 20 characters, -";
                                    break;
                                case "10023":
                                    data = "PipeDiameter,Inner diameter(ID) of pipe,0.325";
                                    break;
                                case "10024":
                                    data = "TransDistance,Transducer distance(front to front),0";
                                    break;
                                case "10025":
                                    data = "TransAngle,Angle between pipe wall and shortest acoustic ToF line ,45";
                                    break;
                                case "10026":
                                    data = "KinVisc,Kinematic viscosity,0.000015";
                                    break;
                                case "10027":
                                    data = "Z_Standard,Compressibility factor at Standard conditions,1";
                                    break;
                                case "10028":
                                    data = "Z_Operational,Compressibility factor at Operating conditions,1";
                                    break;
                                case "10029":
                                    data = "SignalConfig,Signal configuration(0:Automatic; 1:Chirp Only; 2:Chirp + CW Only),0";
                                    break;
                                case "10030":
                                    data = "CwVelocityLimitUp,Velocity limit to change from Chirp/ Cw to Chirp only(inc.vel.),15";
                                    break;
                                case "10031":
                                    data = "CwVelocityLimitDn,Velocity limit to change from Chirp only to Chirp / Cw(dec.vel.),14";
                                    break;
                                case "10032":
                                    data = "ChirpSelect,Chirp Pattern(0:Velocity dependent; 1:ArcTanFM; 2:LinFM; 3:LinFM_w),2";
                                    break;
                                case "10033":
                                    data = "ChirpLimit1,Velocity limit for changing between ArcTanFM and LinFM, 25";
                                    break;
                                case "10034":
                                    data = "ChirpLimit2,Velocity limit for changing between LinFM and LinFM_w, 50";
                                    break;
                                case "10035":
                                    data = "Chirp_f0,Center frequency in chirp signal,82";
                                    break;
                                case "10036":
                                    data = "Chirp_BW,Chirp signal band width,30";
                                    break;
                                case "10037":
                                    data = "Chirp_dir,Chirp frequency sweep direction(1: Increasing; -1: Decreasing),-1";
                                    break;
                                case "10038":
                                    data = "Chirp_Ampl,Chirp signal amplitude(Range: 0 - 15V),11";
                                    break;
                                case "10039":
                                    data = "Chirp_k,k - factor(degree of curvature in f(t)) for ArcTanFM chirp (def.val = 3.0),3";
                                    break;
                                case "10040":
                                    data = "Chirp_T,Chirp signal burst width,1200";
                                    break;
                                case "10041":
                                    data = "CW_T,CW signal burst width,600";
                                    break;
                                case "10042":
                                    data = "CW_f0,CW signal frequency,68";
                                    break;
                                case "10043":
                                    data = "CW_Ampl,CW signal amplitude(Range: 0 - 15V),11";
                                    break;
                                case "10044":
                                    data = "GainMode,Gain mode(0:Automatic gain control; 1:Manual gain settings),1";
                                    break;
                                case "10045":
                                    data = "GainCwUpM,Manual gain setting; CW Upstream(Range: 0 - 2500; typ.:1300),1300";
                                    break;
                                case "10046":
                                    data = "GainCwDownM,Manual gain setting; CW Downstream(Range: 0 - 2500; typ.:1300),1300";
                                    break;
                                case "10047":
                                    data = "GainChirpUpM,Manual gain setting; Chirp Upstream(Range: 0 - 2500; typ.:1300),1300";
                                    break;
                                case "10048":
                                    data = "GainChirpDownM,Manual gain setting; Chirp Downstream(Range: 0 - 2500; typ.:1300),1300";
                                    break;
                                case "10049":
                                    data = "PingRateMin,Minimum Ping period(min.time between each transmitted signal),20";
                                    break;
                                case "10050":
                                    data = "NoOfRawdataAve,Raw data averageing(no.of measurement cycles),1";
                                    break;
                                case "10051":
                                    data = "NoOfProcessdataAve,Processed data averaging(no.of correlation curves & CW phase measurements),1";
                                    break;
                                case "10052":
                                    data = "NoOfTofAve,No.of collected transit times before filtering and averageing,20";
                                    break;
                                case "10053":
                                    data = "NoOfPhaseDetectPeriods,No.of periods used to detect phase difference in CW signal processing,10";
                                    break;
                                case "10054":
                                    data = "TofFilterMethod,ToF filtering method ( 1:SecantSlopeMethod(FGM130); 2:FMU_Method),1";
                                    break;
                                case "10055":
                                    data = "TofFilterMaxDisp,Max. dispersion in the filtered chirp ToF data set (chirp transit times),5000";
                                    break;
                                case "10056":
                                    data = "TofFilterMinSize,Min. size of filtered data set (relative to original data set),42";
                                    break;
                                case "10057":
                                    data = "K_FactorFormula, K factor formula (0: FGM130 formula (old); 1:updated formula (dec.2005)),1";
                                    break;
                                case "10058":
                                    data = "ChirpSampleRate,Rx sample rate for Chirp signal (resolution 10 nsec),500";
                                    break;
                                case "10059":
                                    data = "CwSampleRate,Rx sample rate for CW signal (resolution 10 nsec),500";
                                    break;
                                case "10060":
                                    data = "Velocit_max,Max. Flow velocity (alarm limit),100";
                                    break;
                                case "10061":
                                    data = "Velocit_min,Min. Flow velocity (alarm limit),0";
                                    break;
                                case "10062":
                                    data = "SVel_max,Max. Sound velocity (alarm limit),500";
                                    break;
                                case "10063":
                                    data = "SVel_min,Min. Sound velocity (alarm limit),250";
                                    break;
                                case "10064":
                                    data = "MaxVelJump,Max. acceptable change in flow velocity,70";
                                    break;
                                case "10065":
                                    data = "MaxSVelJump,Max. acceptable change in sound velocity relative the historical sound velocity,70";
                                    break;
                                case "10066":
                                    data = "HistSoundVelWeight,Weigthing factor for historical sound velocity,40";
                                    break;
                                case "10067":
                                    data = "CutOffVelocity,Cut off Flow velocity (min. flow velocity used for accumulation),0.05";
                                    break;
                                case "10068":
                                    data = "PressAlLim_Up,Max. Pressure  (alarm limit),3";
                                    break;
                                case "10069":
                                    data = "PressAlLim_Dn,Min. Pressure  (alarm limit),0.5";
                                    break;
                                case "10070":
                                    data = "TempAlLim_Up,Max. Temperature  (alarm limit),348.15";
                                    break;
                                case "10071":
                                    data = "TempAlLim_Dn,Max. Temperature  (alarm limit),268.15";
                                    break;
                                case "10072":
                                    data = "TransType,Transducer type (0: TFS (full size); 1: TCV (compact version)),0";
                                    break;
                                case "10073":
                                    data = "TransUp_S_no,Transducer Upstream;  Serial number,0.06";
                                    break;
                                case "10074":
                                    data = "TransDn_S_no,Transducer Downstream;  Serial number,0.06";
                                    break;
                                case "10075":
                                    data = "TransInstallationDate,Transducers installation date,60101";
                                    break;
                                case "10076":
                                    data = "ChirpUpDelay,Transducer delay (calibration value);  Chirp Upstream direction,0";
                                    break;
                                case "10077":
                                    data = "ChirpDnDelay,Transducer delay (calibration value);  Chirp Downstream direction,0";
                                    break;
                                case "10078":
                                    data = "CwUpDelay,Transducer delay (calibration value);  CW Upstream direction,0";
                                    break;
                                case "10079":
                                    data = "CwDnDelay,Transducer delay (calibration value);  CW Downstream direction,0";
                                    break;
                                case "10080":
                                    data = "DeltaCW_correction,Zero point correction,0";
                                    break;
                                case "10081":
                                    data = "Alpha,Alfa: Correction factor used in density calculation,1";
                                    break;
                                case "10082":
                                    data = "RefTemp,Ref.temp. for std. vol calculations ,15";
                                    break;
                                case "10083":
                                    data = "RefPress,Ref. pressure for std. vol. calculations,1.01325";
                                    break;
                                case "10084":
                                    data = "MeterCalibFactor,System calibration scale factor,1";
                                    break;
                                case "10085":
                                    data = "ReTransitionHi,Reynolds number for upper limit of Transitional Flow Profile area,3500";
                                    break;
                                case "10086":
                                    data = "ReTransitionLo,Reynolds number for lower limit of Transitional Flow Profile area,2500";
                                    break;
                                case "10087":
                                    data = "Acc24hLogHour,Start time (hour) for 24 hours accumulation period,0";
                                    break;
                                case "10088":
                                    data = "CalcCheck_ChUp,Calculation check value; Chirp Upstream,12000000";
                                    break;
                                case "10089":
                                    data = "CalcCheck_ChDn,Calculation check value; Chirp Downstream,12000000";
                                    break;
                                case "10090":
                                    data = "CalcCheck_CwUp,Calculation check value; CW Upstream,3500";
                                    break;
                                case "10091":
                                    data = "CalcCheck_CwDn,Calculation check value; CW Downstream,3500";
                                    break;
                                case "10092":
                                    data = "CalcCheck_Prs,Calculation check value; Pressure,1.013";
                                    break;
                                case "10093":
                                    data = "CalcCheck_Tmp,Calculation check value; Temperature,20";
                                    break;
                                case "10094":
                                    data = "CalcCheckEnable,Calculation check (0:Disable; 1:Enable),0";
                                    break;
                                case "10095":
                                    data = "TrigSelect,Trig signal selection DSP (0:Chirp; 1:CW; 2:CorrEnv),0";
                                    break;
                                case "10096":
                                    data = "CorrEnvOutput,Correlation envelope output on TxDAC (0:Disable; 1:Enable),0";
                                    break;
                                case "10097":
                                    data = "BypassEnable,Bypass signal AFE (0:Disable; 1:Enable)      (only for test purpose),1";
                                    break;
                                case "10098":
                                    data = "ChirpSignProc,Chirp Signal Processing. (0: None; 1: Square wave + LP filter; 2: Adj. spectrum),1";
                                    break;
                                case "10099":
                                    data = "DCS_TempInputEnable,Pressure input from DCS register (0:Disable; 1:Enable),0";
                                    break;
                                case "10100":
                                    data = "DCS_PressInputEnable,Temperature input from DCS register (0:Disable; 1:Enable),0";
                                    break;
                                case "10101":
                                    data = "IndexRxEnd_Adjust,Additional adjustment in CW phase detection (Only for temporary use),90";
                                    break;
                                case "10102":
                                    data = "ResetTotalizers,Sets all totalizers on current system to zero (Reset code: 3787.87),0";
                                    break;
                                case "10103":
                                    data = "SignalOutput_SP,Send measured signal to Service Port (sign.select is bit coded 16bit value),0";
                                    break;
                                case "10104":
                                    data = "SignOut_SP_EnvSize,No. of corr.envelope samples to be sent to Service Port,400";
                                    break;
                                case "10105":
                                    data = "TempK_SubstituteVal,Subsittute value for Temperature (substitute for temp. reading from P&T),293.15";
                                    break;
                                case "10106":
                                    data = "PressB_SubstituteVal,Subsittute value for Pressure (substitute for press reading from P&T),1.01325";
                                    break;
                                case "10107":
                                    data = " -, -, -";
                                    break;
                                case "10108":
                                    data = " -, -, -";
                                    break;
                                case "10109":
                                    data = " -, -, -";
                                    break;
                                case "10110":
                                    data = "UpdateRate,0, -";
                                    break;
                                case "10111":
                                    data = "MeasurementCycleRate,0, -";
                                    break;
                                case "10112":
                                    data = "PingRateChirpDn,0, -";
                                    break;
                                case "10113":
                                    data = "PingRateChirpUp,0, -";
                                    break;
                                case "10114":
                                    data = "PingRateCwDn,0, -";
                                    break;
                                case "10115":
                                    data = "PingRateCwUp,0, -";
                                    break;
                                case "10116":
                                    data = "TransDistNom,0, -";
                                    break;
                                case "10117":
                                    data = "FlowVelScaleFactor,0, -";
                                    break;
                                case "10118":
                                    data = "Chirp_T_Actual,0, -";
                                    break;
                                case "10119":
                                    data = "CW_T_Actual,0, -";
                                    break;
                                case "10160":
                                    data = " -, -, -";
                                    break;
                                case "10161":
                                    data = " -, -, -";
                                    break;
                                case "10162":
                                    data = " -, -, -";
                                    break;
                                case "10163":
                                    data = " -, -, -";
                                    break;
                                case "10164":
                                    data = " -, -, -";
                                    break;
                                case "10165":
                                    data = " -, -, -";
                                    break;
                                case "10166":
                                    data = " -, -, -";
                                    break;
                                case "10167":
                                    data = " -, -, -";
                                    break;
                                case "10168":
                                    data = " -, -, -";
                                    break;
                                case "10169":
                                    data = " -, -, -";
                                    break;
                                case "10170":
                                    data = " -, -, -";
                                    break;
                                case "10171":
                                    data = " -, -, -";
                                    break;
                                case "10172":
                                    data = " -, -, -";
                                    break;
                                case "10173":
                                    data = " -, -, -";
                                    break;
                                case "10174":
                                    data = " -, -, -";
                                    break;
                                case "10175":
                                    data = " -, -, -";
                                    break;
                                case "10176":
                                    data = " -, -, -";
                                    break;
                                case "3000":
                                    data = "SPI_MasterID,For internal ues only.  SPI master: DSP: 111.0; I/O-module:222.0,111";
                                    break;
                                case "3001":
                                    data = "ID_Hi,ID no. high word (Production year), -";
                                    break;
                                case "3002":
                                    data = "ID_Lo,ID no. low word (Consecutive serial number), -";
                                    break;
                                case "3003":
                                    data = "AppCodeVersion,DSP Software version, -";
                                    break;
                                case "3004":
                                    data = "HW_Version,DSP Hardware version,1";
                                    break;
                                case "3005":
                                    data = "SystemConfiguration,System configuration (1:Single(ch1); 2:Single(ch2); 3:Dual path; 4:Double),1";
                                    break;
                                case "3006":
                                    data = "CL1_reg,Currentloop 1; output variable/register (DCS register addr.),3024";
                                    break;
                                case "3007":
                                    data = "CL2_reg,Currentloop 2; output variable/register (DCS register addr.),3025";
                                    break;
                                case "3008":
                                    data = "CL3_reg,Currentloop 3; output variable/register (DCS register addr.),3026";
                                    break;
                                case "3009":
                                    data = "CL4_reg,Currentloop 4; output variable/register (DCS register addr.),3027";
                                    break;
                                case "3010":
                                    data = "CL5_reg,Currentloop 5; output variable/register (DCS register addr.),3028";
                                    break;
                                case "3011":
                                    data = "CL6_reg,Currentloop 6; output variable/register (DCS register addr.),3029";
                                    break;
                                case "3012":
                                    data = "CL1_hi,Currentloop 1; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3013":
                                    data = "CL1_lo,Currentloop 1; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3014":
                                    data = "CL2_hi,Currentloop 2; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3015":
                                    data = "CL2_lo,Currentloop 2; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3016":
                                    data = "CL3_hi,Currentloop 3; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3017":
                                    data = "CL3_lo,Currentloop 3; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3018":
                                    data = "CL4_hi,Currentloop 4; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3019":
                                    data = "CL4_lo,Currentloop 4; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3020":
                                    data = "CL5_hi,Currentloop 5; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3021":
                                    data = "CL5_lo,Currentloop 5; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3022":
                                    data = "CL6_hi,Currentloop 5; Hi-range (corresponding 20mA value),20";
                                    break;
                                case "3023":
                                    data = "CL6_lo,Currentloop 5; Lo-range (corresponding 4mA value),4";
                                    break;
                                case "3024":
                                    data = "TestValCL1,Currentloop 1; output variable testvalue ,0";
                                    break;
                                case "3025":
                                    data = "TestValCL2,Currentloop 2; output variable testvalue ,0";
                                    break;
                                case "3026":
                                    data = "TestValCL3,Currentloop 3; output variable testvalue ,0";
                                    break;
                                case "3027":
                                    data = "TestValCL4,Currentloop 4; output variable testvalue ,0";
                                    break;
                                case "3028":
                                    data = "TestValCL5,Currentloop 5; output variable testvalue ,0";
                                    break;
                                case "3029":
                                    data = "TestValCL6,Currentloop 6; output variable testvalue ,0";
                                    break;
                                case "3030":
                                    data = "IO_Initialized,I/O-module initialization flag (0: Failed; 1:OK),1";
                                    break;
                                case "3031":
                                    data = "PT_Initialized,P&T-module initialization flag (0: Failed; 1:OK),1";
                                    break;
                                case "3032":
                                    data = "FactoryConfig,(9889:Reload Def. Conf.; 9876:Refresh Conf.; 999:save conf; 9889.1:erase conf.),0";
                                    break;
                                case "3033":
                                    data = "FactoryConfTimeTag,Time tag of the last loaded factory config (32 bit value), -";
                                    break;
                                case "3034":
                                    data = "UART_PrintOut,Configuration of DSP UART printout. (to PC-terminal or Serviceport),1";
                                    break;
                                case "3035":
                                    data = "SDRAM_Size,SDRAM size (ext. SDRAM memory on DSP-module),16";
                                    break;
                                case "3036":
                                    data = "Flash1_Size,Primary Flash memory size  (prog. and conf. memory),1";
                                    break;
                                case "3037":
                                    data = "Flash2_Size,Secondary Flash memory size  (additional memory),1";
                                    break;
                                case "3038":
                                    data = "DSPID,DSP Device ID,E5040003";
                                    break;
                                case "3039":
                                    data = "ChipID,Chip ID; Standard Manufacturer?s Identification Code (JEDEC JEP106),427A50CB";
                                    break;
                                case "3040":
                                    data = "AppCodeSize,Size of DSP application code , -";
                                    break;
                                case "3041":
                                    data = "AppCodeChksum,Chk.sum of DSP application code , -";
                                    break;
                                case "3042":
                                    data = "AppCodeDate,DSP application code; Date   (compilation date), -";
                                    break;
                                case "3043":
                                    data = "AppCodeTime,DSP application code; Time   (compilation time), -";
                                    break;
                                case "3044":
                                    data = "DSP_SerialNo,DSP-module; Serial number, -";
                                    break;
                                case "3045":
                                    data = "AFE_SerialNo,Analog Front End-module; Serial number, -";
                                    break;
                                case "3046":
                                    data = "ISM_SerialNo,IS Barriers-module; Serial number, -";
                                    break;
                                case "3047":
                                    data = "PF1_reg,Pulse/Frequency-1 output; variable/register (DCS register addr.),3059";
                                    break;
                                case "3048":
                                    data = "PF2_reg,Pulse/Frequency-2 output; variable/register (DCS register addr.),3060";
                                    break;
                                case "3049":
                                    data = "P3_reg,Pulse-3 output; variable/register (DCS register addr.),3061";
                                    break;
                                case "3050":
                                    data = "P4_reg,Pulse-4 output; variable/register (DCS register addr.),3062";
                                    break;
                                case "3051":
                                    data = "P5_reg,Pulse-5 output; variable/register (DCS register addr.),3063";
                                    break;
                                case "3052":
                                    data = "PF1_offset,Pulse/Frequency-1 output; Offset coefficient,0";
                                    break;
                                case "3053":
                                    data = "PF1_scale,Pulse/Frequency-1 output; Scale factor,1";
                                    break;
                                case "3054":
                                    data = "PF2_offset,Pulse/Frequency-2 output; Offset coefficient,0";
                                    break;
                                case "3055":
                                    data = "PF2_scale,Pulse/Frequency-2 output; Scale factor,1";
                                    break;
                                case "3056":
                                    data = "P3_scale,Pulse-3 output; Scale factor,1";
                                    break;
                                case "3057":
                                    data = "P4_scale,Pulse-4 output; Scale factor,1";
                                    break;
                                case "3058":
                                    data = "P5_scale,Pulse-5 output; Scale factor,1";
                                    break;
                                case "3059":
                                    data = "TestValPF1,Pulse/Frequency-1; output variable testvalue ,0";
                                    break;
                                case "3060":
                                    data = "TestValPF2,Pulse / Frequency - 2; output variable testvalue ,0";
                                    break;
                                case "3061":
                                    data = "TestValP3,Pulse - 3; output variable testvalue ,0";
                                    break;
                                case "3062":
                                    data = "TestValP4,Pulse - 4; output variable testvalue ,0";
                                    break;
                                case "3063":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3064":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3065":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3066":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3067":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3068":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "3069":
                                    data = "TestValP5,Pulse - 5; output variable testvalue ,0";
                                    break;
                                case "4050":
                                    data = "RTD1UpOffset,RTD offset coeffisient(calibration); System1 Upstream transducer,0";
                                    break;
                                case "4051":
                                    data = "RTD1UpScale,RTD scale factor(calibration); System1 Upstream transducer,1";
                                    break;
                                case "4052":
                                    data = "RTD1DnOffset,RTD offset coeffisient(calibration); System1 Downstream transducer,0";
                                    break;
                                case "4053":
                                    data = "RTD1DnScale,RTD scale factor(calibration); System1 Downstream transducer,1";
                                    break;
                                case "4054":
                                    data = "RTD2UpOffset,RTD offset coeffisient(calibration); System2 Upstream transducer,0";
                                    break;
                                case "4055":
                                    data = "RTD2UpScale,RTD scale factor(calibration); System2 Upstream transducer,1";
                                    break;
                                case "4056":
                                    data = "RTD2DnOffset,RTD offset coeffisient(calibration); System2 Downstream transducer,0";
                                    break;
                                case "4057":
                                    data = "RTD2DnScale,RTD scale factor(calibration); System2 Downstream transducer,1";
                                    break;
                                case "4058":
                                    data = "CL_Prs1Offset,Current loop Prs1; offset coeffisient(calibration),0";
                                    break;
                                case "4059":
                                    data = "CL_Prs1Scale,Current loop Prs1; scale factor(calibration),1";
                                    break;
                                case "4060":
                                    data = "CL_Temp1Offset,Current loop Tmp1; offset coeffisient(calibration),0";
                                    break;
                                case "4061":
                                    data = "CL_Temp1Scale,Current loop Tmp1; scale factor(calibration),1";
                                    break;
                                case "4062":
                                    data = "CL_Prs2Offset,Current loop Prs2; offset coeffisient(calibration),0";
                                    break;
                                case "4063":
                                    data = "CL_Prs2Scale,Current loop Prs2; scale factor(calibration),1";
                                    break;
                                case "4064":
                                    data = "CL_Temp2Offset,Current loop Tmp2; offset coeffisient(calibration),0";
                                    break;
                                case "4065":
                                    data = "CL_Temp2Scale,Current loop Tmp2; scale factor(calibration),1";
                                    break;
                                case "4066":
                                    data = " -, -, -";
                                    break;
                                case "4067":
                                    data = " -, -, -";
                                    break;
                                case "4068":
                                    data = " -, -, -";
                                    break;
                                case "4069":
                                    data = " -, -, -";
                                    break;
                                case "4070":
                                    data = "InputConf,Input configuration(Individual Press. and Temp. inputs Enable/ Disable; Bit - mapped),f001";
                                    break;
                                case "4071":
                                    data = "HartConf,HART configuration(HART inputs Enable/ Disable; Bit - mapped),8800";
                                    break;
                                case "4072":
                                    data = " -, -, -";
                                    break;
                                case "4073":
                                    data = " -, -, -";
                                    break;
                                case "4074":
                                    data = " -, -, -";
                                    break;
                                case "4075":
                                    data = "Press1ProcessConf,Press.syst.1 Processing Configuration(Input select;?etc.; Bit - mapped),5221";
                                    break;
                                case "4076":
                                    data = "Temp1ProcessConf,Temp.syst.1 Processing Configuration(Input select;?etc.; Bit - mapped),5221";
                                    break;
                                case "4077":
                                    data = "Press2ProcessConf,Press.syst.2 Processing Configuration(Input select;?etc.; Bit - mapped),0";
                                    break;
                                case "4078":
                                    data = "Temp2ProcessConf,Temp.syst.2 Processing Configuration(Input select;?etc.; Bit - mapped),0";
                                    break;
                                case "4079":
                                    data = " -, -, -";
                                    break;
                                case "4080":
                                    data = "CL_Press1_MinRange_4mA,Min.range value(4mA value) for CurrentLoop Prs1,0";
                                    break;
                                case "4081":
                                    data = "CL_Press1_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Prs1,3";
                                    break;
                                case "4082":
                                    data = "CL_Temp1_MinRange_4mA;,Min.range value(4mA value) for CurrentLoop Tmp1,273.15";
                                    break;
                                case "4083":
                                    data = "CL_Temp1_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Tmp1,373.15";
                                    break;
                                case "4084":
                                    data = "CL_Press2_MinRange_4mA;,Min.range value(4mA value) for CurrentLoop Prs2,0";
                                    break;
                                case "4085":
                                    data = "CL_Press2_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Prs2,3";
                                    break;
                                case "4086":
                                    data = "CL_Temp2_MinRange_4mA,Min.range value(4mA value) for CurrentLoop Tmp2,273.15";
                                    break;
                                case "4087":
                                    data = "CL_Temp2_MaxRange_20mA,Max.range value(20mA value) for CurrentLoop Tmp2,373.15";
                                    break;
                                case "4088":
                                    data = " -, -, -";
                                    break;
                                case "4089":
                                    data = " -, -, -";
                                    break;
                                case "4090":
                                    data = "ValidSettingsPress1,Validation settings; Press. system1 (QC parameters; Max.Disp.;Max.Change ),202";
                                    break;
                                case "4091":
                                    data = "ValidSettingsTemp1,Validation settings; Temp. system1 (QC parameters; Max.Disp.;Max.Change ),505";
                                    break;
                                case "4092":
                                    data = "ValidSettingsPress2,Validation settings; Press. system2 (QC parameters; Max.Disp.;Max.Change ),202";
                                    break;
                                case "4093":
                                    data = "ValidSettingsTemp2,Validation settings; Temp. system2 (QC parameters; Max.Disp.;Max.Change ),505";
                                    break;
                                case "4094":
                                    data = " -, -, -";
                                    break;
                                case "4095":
                                    data = "SerialNo,P&T-module Serial Number, -";
                                    break;
                                case "4096":
                                    data = "VersionBootLoader,P&T-module Boot Loader version, -";
                                    break;
                                case "4097":
                                    data = "VersionAppCode,P&T-module Application Code version, -";
                                    break;
                                case "4098":
                                    data = "ChkSumBootLoader,P&T-module Boot Loader Checksum, -";
                                    break;
                                case "4099":
                                    data = "ChkSumAppCode,P&T-module Application Code CheckSum, -";
                                    break;
                                case "5020":
                                    data = "CL1_Offset,Current loop 1 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5021":
                                    data = "CL1_Scale,Current loop 1 (output); scale factor (calibration),1";
                                    break;
                                case "5022":
                                    data = "CL2_Offset,Current loop 2 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5023":
                                    data = "CL2_Scale,Current loop 2 (output); scale factor (calibration),1";
                                    break;
                                case "5024":
                                    data = "CL3_Offset,Current loop 3 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5025":
                                    data = "CL3_Scale,Current loop 3 (output); scale factor (calibration),1";
                                    break;
                                case "5026":
                                    data = "CL4_Offset,Current loop 4 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5027":
                                    data = "CL4_Scale,Current loop 4 (output); scale factor (calibration),1";
                                    break;
                                case "5028":
                                    data = "CL5_Offset,Current loop 5 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5029":
                                    data = "CL5_Scale,Current loop 5 (output); scale factor (calibration),1";
                                    break;
                                case "5030":
                                    data = "CL6_Offset,Current loop 6 (output); offset coeffisient (calibration),0";
                                    break;
                                case "5031":
                                    data = "CL6_Scale,Current loop 6 (output); scale factor (calibration),1";
                                    break;
                                case "5032":
                                    data = "iNamur_43, 0-inactive; 1-active, 0";
                                    break;
                                case "5033":
                                    data = " -, -, -";
                                    break;
                                case "5034":
                                    data = " -, -, -";
                                    break;
                                case "5035":
                                    data = " -, -, -";
                                    break;
                                case "5036":
                                    data = " -, -, -";
                                    break;
                                case "5037":
                                    data = " -, -, -";
                                    break;
                                case "5038":
                                    data = " -, -, -";
                                    break;
                                case "5039":
                                    data = " -, -, -";
                                    break;
                                case "5040":
                                    data = "Freq1_Offset,Frequency output 1; offset coeffisient (calibration),0";
                                    break;
                                case "5041":
                                    data = "Freq1_Scale,Frequency output 1; scale factort (calibration),1";
                                    break;
                                case "5042":
                                    data = "Freq2_Offset,Frequency output 2; offset coeffisient (calibration),0";
                                    break;
                                case "5043":
                                    data = "Freq2_Scale,Frequency output 2; scale factort (calibration),1";
                                    break;
                                case "5044":
                                    data = " -, -, -";
                                    break;
                                case "5045":
                                    data = " -, -, -";
                                    break;
                                case "5046":
                                    data = " -, -, -";
                                    break;
                                case "5047":
                                    data = " -, -, -";
                                    break;
                                case "5048":
                                    data = " -, -, -";
                                    break;
                                case "5049":
                                    data = " -, -, -";
                                    break;
                                case "5050":
                                    data = "OutputEnable,Output enable register (Individual outputs Enable/Disable; Bit-mapped),200";
                                    break;
                                case "5051":
                                    data = "PulseFreqConf,Pulse/Frequency outputs Configuration (Bit-mapped),1fc0";
                                    break;
                                case "5052":
                                    data = "PulseWidthActive,Pulse outputs; Active level pulse width,1000";
                                    break;
                                case "5053":
                                    data = "PulseWidthPassive,Pulse outputs; Passive level pulse width,10000";
                                    break;
                                case "5054":
                                    data = " -, -, -";
                                    break;
                                case "5055":
                                    data = " -, -, -";
                                    break;
                                case "5056":
                                    data = " -, -, -";
                                    break;
                                case "5057":
                                    data = " -, -, -";
                                    break;
                                case "5058":
                                    data = " -, -, -";
                                    break;
                                case "5059":
                                    data = " -, -, -";
                                    break;
                                case "5060":
                                    data = "ModbusConf_SP,ServicePort; Modbus configuration (Slave addr.; Bit-mapped),101";
                                    break;
                                case "5061":
                                    data = "ModbusBaud_SP,ServicePort; Modbus Baudrate,38400";
                                    break;
                                case "5062":
                                    data = "ModbusFrame_SP,ServicePort; Modbus Frame format (Start/End delay;  Bit-mapped),22";
                                    break;
                                case "5063":
                                    data = "ModbusConfig1,DCS Port System 1; Modbus configuration (Slave addr.;?etc.; Bit-mapped),e001";
                                    break;
                                case "5064":
                                    data = "ModbusConfig2,DCS Port System 2; Modbus configuration (Slave addr.;?etc.; Bit-mapped),e101";
                                    break;
                                case "5065":
                                    data = "ModbusBaud,DCS Port; Modbus Baudrate (system 1 & 2),19200";
                                    break;
                                case "5066":
                                    data = "ModbusFrame,DCS Port; Modbus Frame format;syst. 1&2 (Start/End delay;?.etc.;  Bit-mapped),22";
                                    break;
                                case "5067":
                                    data = "ModbusRegBaseAddr1,DCS Port; Modbus Base address for System 1,1000";
                                    break;
                                case "5068":
                                    data = "ModbusRegBaseAddr2,DCS Port; Modbus Base address for System 2,2000";
                                    break;
                                case "5069":
                                    data = " -, -, -";
                                    break;
                                case "5070":
                                    data = "HART_DevID_Hi,HART Dev-ID; high word (Production year); (copy of value in DSP-reg. ID_Hi), -";
                                    break;
                                case "5071":
                                    data = "HART_DevID_Lo,HART Dev-ID;  low word (Serial number); (copy of value in DSP-reg. ID_Lo), -";
                                    break;
                                case "5072":
                                    data = "HartPollAddr,HART poll address (short address);  (range: 0-15),1";
                                    break;
                                case "5073":
                                    data = "HART_PVunit,HART Unit code for Primary variable,21";
                                    break;
                                case "5074":
                                    data = "HART_SVunit,HART Unit code for Secondary variable,19";
                                    break;
                                case "5075":
                                    data = "HART_TVunit,HART Unit code for Third variable,32";
                                    break;
                                case "5076":
                                    data = "HART_FVunit,HART Unit code for Fourth variable,7";
                                    break;
                                case "5077":
                                    data = "HART_PV_RegAddr,Register addr. for HART Primary variable (DCS register addr.),1011";
                                    break;
                                case "5078":
                                    data = "HART_SV_RegAddr,Register addr. for HART Secondary variable (DCS register addr.),1008";
                                    break;
                                case "5079":
                                    data = "HART_TV_RegAddr,Register addr. for HART Third variable (DCS register addr.),1031";
                                    break;
                                case "5080":
                                    data = "HART_FV_RegAddr,Register addr. for HART Fourth variable (DCS register addr.),1030";
                                    break;
                                case "5081":
                                    data = " -, -, -";
                                    break;
                                case "5082":
                                    data = " -, -, -";
                                    break;
                                case "5083":
                                    data = " -, -, -";
                                    break;
                                case "5084":
                                    data = " -, -, -";
                                    break;
                                case "5085":
                                    data = " -, -, -";
                                    break;
                                case "5086":
                                    data = " -, -, -";
                                    break;
                                case "5087":
                                    data = " -, -, -";
                                    break;
                                case "5088":
                                    data = " -, -, -";
                                    break;
                                case "5089":
                                    data = " -, -, -";
                                    break;
                                case "5090":
                                    data = " -, -, -";
                                    break;
                                case "5091":
                                    data = " -, -, -";
                                    break;
                                case "5092":
                                    data = " -, -, -";
                                    break;
                                case "5093":
                                    data = " -, -, -";
                                    break;
                                case "5094":
                                    data = " -, -, -";
                                    break;
                                case "5095":
                                    data = "SerialNo,I/O-module Serial Number, -";
                                    break;
                                case "5096":
                                    data = "VersionBootLoader,I/O-module Boot Loader version, -";
                                    break;
                                case "5097":
                                    data = "VersionAppCode,I/O-module Application Code version, -";
                                    break;
                                case "5098":
                                    data = "ChkSumBootLoader,I/O-module Boot Loader Checksum, -";
                                    break;
                                case "5099":
                                    data = "ChkSumAppCode,I/O-module Application Code CheckSum, -";
                                    break;
                                case "2100":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2101":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2102":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2103":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2104":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2105":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "2106":
                                    data = " -,System 2; DCS register, -";
                                    break;
                                case "20000":
                                    data = " -, -, -";
                                    break;
                                case "20005":
                                    data = " -, -, -";
                                    break;
                                case "20010":
                                    data = " -, -, -";
                                    break;
                                case "20018":
                                    data = " -, -, -";
                                    break;
                                case "20023":
                                    data = " -, -, -";
                                    break;
                                case "20024":
                                    data = " -, -, -";
                                    break;
                                case "20025":
                                    data = " -, -, -";
                                    break;
                                case "20026":
                                    data = " -, -, -";
                                    break;
                                case "20027":
                                    data = " -, -, -";
                                    break;
                                case "20028":
                                    data = " -, -, -";
                                    break;
                                case "20029":
                                    data = " -, -, -";
                                    break;
                                case "20030":
                                    data = " -, -, -";
                                    break;
                                case "20031":
                                    data = " -, -, -";
                                    break;
                                case "20032":
                                    data = " -, -, -";
                                    break;
                                case "20033":
                                    data = " -, -, -";
                                    break;
                                case "20034":
                                    data = " -, -, -";
                                    break;
                                case "20035":
                                    data = " -, -, -";
                                    break;
                                case "20036":
                                    data = " -, -, -";
                                    break;
                                case "20037":
                                    data = " -, -, -";
                                    break;
                                case "20038":
                                    data = " -, -, -";
                                    break;
                                case "20039":
                                    data = " -, -, -";
                                    break;
                                case "20040":
                                    data = " -, -, -";
                                    break;
                                case "20041":
                                    data = " -, -, -";
                                    break;
                                case "20042":
                                    data = " -, -, -";
                                    break;
                                case "20043":
                                    data = " -, -, -";
                                    break;
                                case "20044":
                                    data = " -, -, -";
                                    break;
                                case "20045":
                                    data = " -, -, -";
                                    break;
                                case "20046":
                                    data = " -, -, -";
                                    break;
                                case "20047":
                                    data = " -, -, -";
                                    break;
                                case "20048":
                                    data = " -, -, -";
                                    break;
                                case "20049":
                                    data = " -, -, -";
                                    break;
                                case "20050":
                                    data = " -, -, -";
                                    break;
                                case "20051":
                                    data = " -, -, -";
                                    break;
                                case "20052":
                                    data = " -, -, -";
                                    break;
                                case "20053":
                                    data = " -, -, -";
                                    break;
                                case "20054":
                                    data = " -, -, -";
                                    break;
                                case "20055":
                                    data = " -, -, -";
                                    break;
                                case "20056":
                                    data = " -, -, -";
                                    break;
                                case "20057":
                                    data = " -, -, -";
                                    break;
                                case "20058":
                                    data = " -, -, -";
                                    break;
                                case "20059":
                                    data = " -, -, -";
                                    break;
                                case "20060":
                                    data = " -, -, -";
                                    break;
                                case "20061":
                                    data = " -, -, -";
                                    break;
                                case "20062":
                                    data = " -, -, -";
                                    break;
                                case "20063":
                                    data = " -, -, -";
                                    break;
                                case "20064":
                                    data = " -, -, -";
                                    break;
                                case "20065":
                                    data = " -, -, -";
                                    break;
                                case "20066":
                                    data = " -, -, -";
                                    break;
                                case "20067":
                                    data = " -, -, -";
                                    break;
                                case "20068":
                                    data = " -, -, -";
                                    break;
                                case "20069":
                                    data = " -, -, -";
                                    break;
                                case "20070":
                                    data = " -, -, -";
                                    break;
                                case "20071":
                                    data = " -, -, -";
                                    break;
                                case "20072":
                                    data = " -, -, -";
                                    break;
                                case "20073":
                                    data = " -, -, -";
                                    break;
                                case "20074":
                                    data = " -, -, -";
                                    break;
                                case "20075":
                                    data = " -, -, -";
                                    break;
                                case "20076":
                                    data = " -, -, -";
                                    break;
                                case "20077":
                                    data = " -, -, -";
                                    break;
                                case "20078":
                                    data = " -, -, -";
                                    break;
                                case "20079":
                                    data = " -, -, -";
                                    break;
                                case "20080":
                                    data = " -, -, -";
                                    break;
                                case "20081":
                                    data = " -, -, -";
                                    break;
                                case "20082":
                                    data = " -, -, -";
                                    break;
                                case "20083":
                                    data = " -, -, -";
                                    break;
                                case "20084":
                                    data = " -, -, -";
                                    break;
                                case "20085":
                                    data = " -, -, -";
                                    break;
                                case "20086":
                                    data = " -, -, -";
                                    break;
                                case "20087":
                                    data = " -, -, -";
                                    break;
                                case "20088":
                                    data = " -, -, -";
                                    break;
                                case "20089":
                                    data = " -, -, -";
                                    break;
                                case "20090":
                                    data = " -, -, -";
                                    break;
                                case "20091":
                                    data = " -, -, -";
                                    break;
                                case "20092":
                                    data = " -, -, -";
                                    break;
                                case "20093":
                                    data = " -, -, -";
                                    break;
                                case "20094":
                                    data = " -, -, -";
                                    break;
                                case "20095":
                                    data = " -, -, -";
                                    break;
                                case "20096":
                                    data = " -, -, -";
                                    break;
                                case "20097":
                                    data = " -, -, -";
                                    break;
                                case "20098":
                                    data = " -, -, -";
                                    break;
                                case "20099":
                                    data = " -, -, -";
                                    break;
                                case "20100":
                                    data = " -, -, -";
                                    break;
                                case "20101":
                                    data = " -, -, -";
                                    break;
                                case "20102":
                                    data = " -, -, -";
                                    break;
                                case "20103":
                                    data = " -, -, -";
                                    break;
                                case "20104":
                                    data = " -, -, -";
                                    break;
                                case "20105":
                                    data = " -, -, -";
                                    break;
                                case "20106":
                                    data = " -, -, -";
                                    break;
                                case "20107":
                                    data = " -, -, -";
                                    break;
                                case "20108":
                                    data = " -, -, -";
                                    break;
                                case "20109":
                                    data = " -, -, -";
                                    break;
                                case "20110":
                                    data = " -, -, -";
                                    break;
                                case "20111":
                                    data = " -, -, -";
                                    break;
                                case "20112":
                                    data = " -, -, -";
                                    break;
                                case "20113":
                                    data = " -, -, -";
                                    break;
                                case "20114":
                                    data = " -, -, -";
                                    break;
                                case "20115":
                                    data = " -, -, -";
                                    break;
                                case "20116":
                                    data = " -, -, -";
                                    break;
                                case "20117":
                                    data = " -, -, -";
                                    break;
                                case "20118":
                                    data = " -, -, -";
                                    break;
                                case "20119":
                                    data = " -, -, -";
                                    break;
                                case "20160":
                                    data = " -, -, -";
                                    break;
                                case "20161":
                                    data = " -, -, -";
                                    break;
                                case "20162":
                                    data = " -, -, -";
                                    break;
                                case "20163":
                                    data = " -, -, -";
                                    break;
                                case "20164":
                                    data = " -, -, -";
                                    break;
                                case "20165":
                                    data = " -, -, -";
                                    break;
                                case "20166":
                                    data = " -, -, -";
                                    break;
                                case "20167":
                                    data = " -, -, -";
                                    break;
                                case "20168":
                                    data = " -, -, -";
                                    break;
                                case "20169":
                                    data = " -, -, -";
                                    break;
                                default:
                                    break;
                            }
                            // Each table entry is "name,description,default". The name,
                            // description and default fill three columns. Anything after a third
                            // comma is dropped.
                            string[] descriptionWithUnits = data.Split(',');
                            string outputString;
                            if (descriptionWithUnits.Length >= 3)
                            {
                                outputString = str + "\t" + description + "\t" + descriptionWithUnits[0] + "\t" + descriptionWithUnits[1] + "\t" +
                                               descriptionWithUnits[2] + "\r\n";
                                // The column header is inserted just before the row for address
                                // 1000, so a file without that address gets no header row.
                                if (str == "1000")
                                {
                                    outputString = "Register Address\tValue\tRegister name\tDescription\tDef. Val.\r\n" +
                                        outputString;
                                }
                            }
                            else
                            {
                                // Unknown addresses keep "N/A" in a single extra column, since
                                // that text has no comma.
                                outputString = str + "\t" + description + "\t" + data + "\r\n";
                            }
                            sw.Write(outputString);
                        }
                    }
                    sw.Close();
                }
                logText += "Save result with descriptions: success\n";
                logger.LogLine("Save result with descriptions: success");
                wasSuccessful = true;
            }
            catch (Exception ex)
            {
                logText += "Save result with descriptions: fail\n";
                logText += ex.Message;
                logger.LogLine("Save result with descriptions: fail");
                logger.LogLine(ex.Message);
                wasSuccessful = false;
            }
        }

        /// <summary>
        /// Reads one register live from the meter (up to 10 tries, 1 s apart) and compares it with
        /// the value stored in the raw config file. The comparison uses areEqual at 99.8%. A file
        /// error shows a message box and returns false.
        /// </summary>
        static bool IsConfigFileCorrect(string outputPath, Logger logger, out string logText, string registerToCheck = "tbPressureFallbackValue2")
        {
            bool wasSuccess;
            string cmdStr;
            int bytesToRead;
            float valueFromFGM = -1;
            float valueFromFile = -2;

            logText = "Verification of config file\n";
            logger.LogLine("Verification of config file");
            int numberOfTries = 0;
            do
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx(registerToCheck, 3, 1, -1);

                // Read reply for one float: address + function + byte count + 4 data + 2 CRC,
                // which is 9 bytes.
                bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;

                byte[] ret;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
                if (ret.Length >= bytesToRead)
                {
                    // The float starts right after the 3-byte header.
                    valueFromFGM = BitConverter.ToSingle(ret, (3));
                    logText += string.Format("Register {0} was read correctly from FGM. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM);
                    logger.LogLine(string.Format("Register {0} was read correctly from FGM. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM));
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(1000);
                numberOfTries++;
            } while (!wasSuccess && numberOfTries < 10);

            if (!wasSuccess)
            {
                logText += "Register " + registerToCheck + " was NOT read correctly.\n";
                logger.LogLine("Register " + registerToCheck + " was NOT read correctly.");
                return false;
            }
            try
            {
                string configFileContent = File.ReadAllText(outputPath);
                var separators = "\r\n".ToCharArray();
                string[] lines = configFileContent.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    wasSuccess = false;
                    // Matches the first line that contains the register's address as text
                    // anywhere. The value is taken from the second tab-separated field.
                    if (line.Contains(CommsManager.Instance.Cmd.ModbusCmd[registerToCheck].ToString()))
                    {
                        var temp = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        // On a parse failure TryParse sets valueFromFile to 0, which then has to
                        // compare equal to the meter value.
                        float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out valueFromFile);
                        wasSuccess = true;
                        logText += string.Format("Register {0} was read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                        logger.LogLine(string.Format("Register {0} was read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                        break;
                    }
                }
                if (!wasSuccess)
                {
                    logText += string.Format("Register {0} was NOT read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                    logger.LogLine(string.Format("Register {0} was NOT read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                logger.LogLine(e.Message);
                return false;
            }

            if (areEqual(logger, valueFromFGM, valueFromFile, 99.8f))
            {
                logText += string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = true;
            }
            else
            {
                logText += string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = false;
            }
            return wasSuccess;
        }
        #endregion

        #region Signal test
        /// <summary>
        /// Runs one signal download-and-save. Exceptions add their message to logText, clear
        /// wasSuccessful and close the port.
        /// </summary>
        public static void SignalTest(SignalHandler.SignalType signalType, string outputPath1, string outputPath2, Logger logger, out bool wasSuccessful, out string logText)
        {
            wasSuccessful = true;
            logText = "";
            string lText;
            bool wasSuccess;
            try
            {
                DownloadPlotAndSaveSignal(signalType, outputPath1, outputPath2, logger, out wasSuccess, out lText);
                wasSuccessful = wasSuccessful && wasSuccess;
                logText += lText;
            }
            catch (Exception e)
            {
                logText += e.Message +"\n";
                wasSuccessful = false;
                CommsManager.Instance.ClosePort(true);
            }
        }

        /// <summary>
        /// Downloads the signal with retries, saves the meter's text form to both paths, and only
        /// if both text saves succeed writes a PNG chart to each path. The port is always closed at
        /// the end.
        /// </summary>
        private static void DownloadPlotAndSaveSignal(SignalHandler.SignalType signalType, string path1, string path2, Logger logger, out bool wasSuccessful, out string logText)
        {
            MainWindow._MainWindow.arc.FetchLiveData = false;
            logText = "";
            string lText;
            bool wasSuccess;
            string signalAsText = String.Empty;

            TrytoOpenCOMPort(logger, CommsManager.Instance, out wasSuccess, out lText);
            wasSuccessful = wasSuccess;
            logText += lText;
            
            DateTime dtTime = DateTime.Now;
            List<int>[] list = new List<int>[4];
            if (wasSuccessful)
            {
                list = DownloadSignal(signalType, logger, out signalAsText, out wasSuccess, out lText);
                wasSuccessful = wasSuccess;
                logText += lText;
            }
            
            if (wasSuccessful)
            {
                // The .txt names join the path and file name with no backslash, while the .png
                // names below insert one.
                string filePath1 = path1 + signalType.ToString() + "_" + dtTime.ToString("ddMMyyyy_hhmmss") + ".txt";
                string filePath2 = path2 + signalType.ToString() + "_" + dtTime.ToString("ddMMyyyy_hhmmss") + ".txt";
                SavePlotToTxtFile(signalAsText, dtTime, filePath1, logger, out wasSuccess, out lText);
                    // The second save is combined with the first, so both text files must be
                    // written for the PNG step to run.
                    wasSuccessful = wasSuccess;
                SavePlotToTxtFile( signalAsText, dtTime, filePath2, logger, out wasSuccess, out lText);
                    wasSuccessful = wasSuccessful && wasSuccess;
                logText += lText;
            }

            if (wasSuccessful)
            {
                string filePath1 = path1 + @"\" + signalType.ToString() + "_" + dtTime.ToString("ddMMyyyy_hhmmss") +
                                  ".png";
                string filePath2 = path2 + @"\" + signalType.ToString() + "_" + dtTime.ToString("ddMMyyyy_hhmmss") +
                                   ".png";

                SavePlotToPngFile(filePath1, list);
                SavePlotToPngFile(filePath2, list);
            }
            CommsManager.Instance.ClosePort(true);
        }

        /// <summary>
        /// Plots the first two series against their index as a 1920×1080 PNG. The last element of
        /// each series is left out. All exceptions are swallowed, so a failed image leaves no trace
        /// in the log.
        /// </summary>
        private static void SavePlotToPngFile(string path, List<int>[] rawSignal)
        {
            try
            {
                if (rawSignal == null) return;
                DataSet ds = new DataSet();

                DataTable dtSignal = new DataTable();

                dtSignal.Columns.Add(new DataColumn("Number", typeof(int)));
                dtSignal.Columns.Add(new DataColumn("Serie1", typeof(int)));
                dtSignal.Columns.Add(new DataColumn("Serie2", typeof(int)));

                // Indexes the second series with the first series' length, so it must be at least
                // that long.
                for (int i = 0; i < rawSignal[0].Count - 1; i++)
                {
                    DataRow dr = dtSignal.NewRow();
                    dr[0] = i;
                    dr[1] = rawSignal[0][i];
                    dr[2] = rawSignal[1][i];

                    dtSignal.Rows.Add(dr);
                }
                ds.Tables.Add(dtSignal);

                Chart SignalChart = new Chart { DataSource = ds.Tables[0], Width = 1920, Height = 1080 };

                // первый ряд
                var mySeries = new Series
                {
                    Name = "Serie1",
                    Color = Color.Red,
                    BorderColor = Color.FromArgb(164, 164, 164),
                    ChartType = SeriesChartType.Line,
                    BorderDashStyle = ChartDashStyle.Solid,
                    BorderWidth = 2,
                    ShadowColor = Color.FromArgb(128, 128, 128),
                    ShadowOffset = 1,
                    IsValueShownAsLabel = false,
                    XValueMember = "Number",
                    YValueMembers = "Serie1",
                    Font = new Font("Tahoma", 8.0f),
                    BackSecondaryColor = Color.FromArgb(0, 102, 153),
                    LabelForeColor = Color.FromArgb(100, 100, 100)
                };
                SignalChart.Series.Add(mySeries);

                //второй ряд
                mySeries = new Series
                {
                    Name = "Serie2",
                    Color = Color.Blue,
                    BorderColor = Color.FromArgb(164, 164, 164),
                    ChartType = SeriesChartType.Line,
                    BorderDashStyle = ChartDashStyle.Solid,
                    BorderWidth = 2,
                    ShadowColor = Color.FromArgb(128, 128, 128),
                    ShadowOffset = 1,
                    IsValueShownAsLabel = false,
                    XValueMember = "Number",
                    YValueMembers = "Serie2",
                    Font = new Font("Tahoma", 8.0f),
                    BackSecondaryColor = Color.FromArgb(0, 102, 153),
                    LabelForeColor = Color.FromArgb(100, 100, 100)
                };
                SignalChart.Series.Add(mySeries);

                ChartArea cArea = new ChartArea { Name = "ChartArea1" };

                cArea.BackColor = Color.White;
                cArea.BorderColor = Color.FromArgb(26, 59, 105);
                cArea.BorderWidth = 0;
                cArea.BorderDashStyle = ChartDashStyle.Solid;

                // настройка осей
                cArea.AxisX = new Axis();

                cArea.AxisY = new Axis();

                SignalChart.ChartAreas.Add(cArea);
                SignalChart.DataBind();
                SignalChart.SaveImage(path, ChartImageFormat.Png);
            }

            catch (Exception) { }
        }

        /// <summary>
        /// Writes the series as columns, one row per sample index. Shorter series are padded with 0
        /// up to the longest one. Any existing file is deleted first.
        /// </summary>
        private static void SavePlotToTxtFile(List<int>[] signal, DateTime now, string filePath, Logger logger, out bool wasSuccessful, out string logText)
        {
            wasSuccessful = false;
            logText = "";

            try
            {
                int numberOfSignals = signal.Length; //на столько столбцов меняем одну строку
                int maxNumberOfElements = -1;
                foreach (List<int> ints in signal)
                {
                    if (ints.Count > maxNumberOfElements)
                    {
                        maxNumberOfElements = ints.Count;
                    }
                }
                var builder = new StringBuilder();
                for (int j = 0; j < maxNumberOfElements; j++)
                {
                    for (int i = 0; i < numberOfSignals; i++)
                    {
                        if (j < signal[i].Count)
                        {
                            builder.Append(signal[i][j] + "\t");
                        }
                        else
                        {
                            builder.Append(0 + "\t");
                        }
                    }
                    builder.Append("\r\n");
                }

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                File.AppendAllText(filePath, builder.ToString());
                builder.Clear();
                logText += "Saving txt file successful: " + filePath + "\n";
                logger.LogLine("Saving txt file successful: " + filePath);
                wasSuccessful = true;
            }
            catch (Exception ex)
            {
                logText += ex.Message + "\n";
                // The failure path logs the same "successful" text as the success path.
                // wasSuccessful stays false.
                logText += "Saving txt file successful: " + filePath + "\n";
                logger.LogLine(ex.Message);
                logger.LogLine("Saving txt file successful: " + filePath);
                
            }
        }

        /// <summary>
        /// Writes the text as given, after deleting any existing file, so the result is never
        /// appended to an older run.
        /// </summary>
        private static void SavePlotToTxtFile(string signalsAsString, DateTime now, string filePath, Logger logger, out bool wasSuccessful, out string logText)
        {
            wasSuccessful = false;
            logText = "";

            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                File.AppendAllText(filePath, signalsAsString);
                logText += "Saving txt file successful: " + filePath + "\n";
                logger.LogLine("Saving txt file successful: " + filePath);
                wasSuccessful = true;
            }
            catch (Exception ex)
            {
                logText += ex.Message + "\n";
                logText += "Saving txt file successful: " + filePath + "\n";
                logger.LogLine(ex.Message);
                logger.LogLine("Saving txt file successful: " + filePath);

            }
        }

        /// <summary>
        /// Tries up to numberOfTries times, 1.5 s apart, and keeps the last download even if it
        /// failed. The caller must check wasSuccessful before using the result.
        /// </summary>
        private static List<int>[] DownloadSignal(SignalHandler.SignalType signalType, Logger logger, out string signalAsText, out bool wasSuccessful, out string logText, int numberOfTries = 10)
        {
            logText = "";
            wasSuccessful = false;
            signalAsText = string.Empty;
            var result = new List<int>[4];
            for (int i = 0; i < numberOfTries; i++)
            {
                logText += string.Format("Try to download {0} attempt {1}/{2}\n", signalType.ToString(), i + 1, numberOfTries);
                logger.LogLine(string.Format("Try to download {0} attempt {1}/{2}", signalType.ToString(), i + 1, numberOfTries));
                result = SignalHandler.DownlodSignal(signalType, out signalAsText);
                if (IsSignalCorrect(signalType, result))
                {
                    wasSuccessful = true;
                    logText += "Signal " + signalType + " has been downloaded correctly\n";
                    logger.LogLine("Signal " + signalType + " has been downloaded correctly");
                    break;
                }
                else
                {
                    wasSuccessful = false;
                    logText += "Signal " + signalType + " has NOT been downloaded correctly\n";
                    logger.LogLine("Signal " + signalType + " has NOT been downloaded correctly");
                }
                System.Threading.Thread.Sleep(1500);
            }
            return result;
        }

        /// <summary>
        /// A signal counts as complete when both of the first two series have more than 100 points
        /// and end within 5 points of their last -20 marker. The second series is measured against
        /// the marker position in the first series. A missing marker gives LastIndexOf = -1, so the
        /// distance is Count + 1 and the check fails.
        /// </summary>
        private static bool IsSignalCorrect(SignalHandler.SignalType signalType, List<int>[] signal)
        {
            //check that the signals end near the cut-off marker and hold more than 100 points
            bool isSignalCorrect = false;
            if (signal[0].Count > 100 && signal[1].Count > 100 &&
                ((signal[0].Count - signal[0].LastIndexOf(-20)) < 5) &&
                (signal[1].Count - signal[0].LastIndexOf(-20)) < 5)
                isSignalCorrect = true;
            else
                isSignalCorrect = false;
            return isSignalCorrect;
        }

        #endregion

        #region Download system values
        /// <summary>
        /// Reads units, pressure/temperature, calibration coefficient, totalizers, flows and
        /// measured distance. Each is retried up to numberOfTries times with no pause. The values
        /// are written to two "live data" files, and the transducer distance is cross-checked
        /// against both files.
        /// </summary>
        public static void DownloadSystemValues(string outputPath1, string outputPath2, int numberOfTries, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            wasSuccessful = true;
            logText += "*****Download system values*****";
            logger.LogLine("*****Download system values*****");
            MainWindow._MainWindow.arc.FetchLiveData = false;

            bool bTemp;
            string sTemp;

            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            wasSuccessful = wasSuccessful && bTemp;
            logText += sTemp;


            string filePath1 = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.txt", "live data", DateTime.Now);
            string filePath2 = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.txt", "live data", DateTime.Now);

            if (wasSuccessful)
            {
                filePath1 = outputPath1 + filePath1;
                filePath2 = outputPath2 + filePath2;
                DateTime date = DateTime.Now;

                bTemp = false;
                int i = 0;
                do
                {
                    logText += string.Format("Try to read units, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read units, attempt {0}/{1}", i + 1, numberOfTries));
                    // Each Refresh* step writes into MainWindow._MainWindow.arc.
                    // SaveSystemValuesToFile reads the file contents from there, not from these
                    // calls.
                    RefreshUnits(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Units read";
                    logger.LogLine("Units read");
                }
                else
                {
                    logText += "Units NOT read";
                    logger.LogLine("Units NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                bTemp = false;
                i = 0;
                do
                {
                    logText += string.Format("Try to read pressure and temperature, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read pressure and temperature, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshTempAndPress(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Pressure and temperature read";
                    logger.LogLine("Pressure and temperature read");
                }
                else
                {
                    logText += "Pressure and temperature NOT read";
                    logger.LogLine("Pressure and temperature NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                bTemp = false;
                i = 0;
                do
                {
                    logText += string.Format("Try to read calibration coefficient, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read calibration coefficient, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshCalibCoeff(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Calibration coefficient read";
                    logger.LogLine("Calibration coefficient read");
                }
                else
                {
                    logText += "Calibration coefficient NOT read";
                    logger.LogLine("Calibration coefficient NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                bTemp = false;
                i = 0;
                do
                {
                    logText += string.Format("Try to read totalizers, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read totalizers, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshTotalizers(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Totalizers read";
                    logger.LogLine("Totalizers read");
                }
                else
                {
                    logText += "Totalizers NOT read";
                    logger.LogLine("Totalizers NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                bTemp = false;
                i = 0;
                do
                {
                    logText += string.Format("Try to read flow values, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read flow values, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshFlows(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Flow values read";
                    logger.LogLine("Flow values read");
                }
                else
                {
                    logText += "Flow values NOT read";
                    logger.LogLine("Flow values NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                bTemp = false;
                i = 0;
                do
                {
                    logText += string.Format("Try to read measured distance, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to read measured distance, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshMeasTransDst(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "Measured distance read";
                    logger.LogLine("Measured distance read");
                }
                else
                {
                    logText += "Measured distance NOT read";
                    logger.LogLine("Measured distance NOT read");
                }

                wasSuccessful = wasSuccessful && bTemp;

                SaveSystemValuesToFile(date, filePath1, logger, out bTemp, out sTemp);
                // Only the second save's result reaches the success flag.
                SaveSystemValuesToFile(date, filePath2, logger, out bTemp, out sTemp);

                wasSuccessful = wasSuccessful && bTemp;
            }

            if (wasSuccessful)
            {
                wasSuccessful = wasSuccessful &&
                            IsSystemValuesFileCorrect(filePath1, logger, out sTemp, registerToCheck: "tbMeasuredTransducerDistance") &&
                            IsSystemValuesFileCorrect(filePath2, logger, out sTemp, registerToCheck: "tbMeasuredTransducerDistance");
            }

            logText += sTemp;
            if (wasSuccessful)
            {
                logText += "*****Download system values PASSED*****";
            }
            else
            {
                logText += "*****Download system values FAILED*****";
            }

            CommsManager.Instance.ClosePort(true);
        }

        private static void RefreshUnits(out bool wasSuccessful)
        {
            bool wasSuccess;
            var cmdStr = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7, -1);
            // Seven unit registers starting at cbVelocityUnit. Each float is truncated to an int
            // unit code.
            var bytesToRead = 1 + 1 + 1 + 7 * 4 + 2;
            float temp;
            byte[] ret;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3);   //float1
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)(temp);

                temp = BitConverter.ToSingle(ret, 7);   //float2
                MainWindow._MainWindow.arc.VolumeUnitValue = (int)(temp);

                temp = BitConverter.ToSingle(ret, 11);   //float3
                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)(temp);	

                temp = BitConverter.ToSingle(ret, 15);   //float4
                MainWindow._MainWindow.arc.MassUnitValue = (int)(temp);

                temp = BitConverter.ToSingle(ret, 19);   //float5
                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)(temp);

                temp = BitConverter.ToSingle(ret, 23);   //float6
                MainWindow._MainWindow.arc.PressureUnitValue = (int)(temp);

                temp = BitConverter.ToSingle(ret, 27);   //float7
                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)(temp);

                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void RefreshTempAndPress( out bool wasSuccessful)
        {
            bool wasSuccess;
            // Reads pressure and the register after it, which is used as the temperature.
            var cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbpressure", 3, 2, -1);
            var bytesToRead = 1 + 1 + 1 + 2 * 4 + 2;
            float temp;
            byte[] ret;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3);
                MainWindow._MainWindow.arc.Pressure = temp.ToString("##0.00000");
                temp = BitConverter.ToSingle(ret, 3 + 4);
                MainWindow._MainWindow.arc.Temperature = temp.ToString("##0.00");
                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void RefreshCalibCoeff(out bool wasSuccessful)
        {
            bool wasSuccess;
            var cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb", 3, 1, -1);
            var bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;
            float temp;
            byte[] ret;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3);
                MainWindow._MainWindow.arc.tbmwcfirstrangeb = temp.ToString(CultureInfo.InvariantCulture);
                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void RefreshTotalizers(out bool wasSuccessful)
        {
            bool wasSuccess;
            // A 31-register block from tbtemperature. The totalizers are taken from fixed slots: 9
            // with 12, 10 with 13 and 11 with 14, as the high and low part of each value.
            var cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbtemperature", 3, 31, -1);
            var bytesToRead = 1 + 1 + 1 + 31 * 4 + 2;
            float tempMSB;
            float tempLSB;
            byte[] ret;

            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                //Standard Volume totalizer value
                tempMSB = BitConverter.ToSingle(ret, 3 + 9 * 4);
                tempLSB = BitConverter.ToSingle(ret, 3 + 12 * 4);
                MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(tempMSB, tempLSB);

                //Conditioned Volume Totalizer value
                tempMSB = BitConverter.ToSingle(ret, 3 + 10 * 4);
                tempLSB = BitConverter.ToSingle(ret, 3 + 13 * 4);
                MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(tempMSB, tempLSB);
                
                //Mass Totalizer Value
                tempMSB = BitConverter.ToSingle(ret, 3 + 11 * 4);
                tempLSB = BitConverter.ToSingle(ret, 3 + 14 * 4);
                MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(tempMSB, tempLSB);

                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void RefreshFlows(out bool wasSuccessful)
        {
            bool wasSuccess;
            // Read from the literal address 1000, not from a named register. Slots 8–11 and 20 of
            // the 31-register block are used.
            var cmdStr = CommsManager.Instance.GetModbuxCmdManual("1000", 3, 31);
            var bytesToRead = 1 + 1 + 1 + 31 * 4 + 2;
            float temp;
            byte[] ret;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3 + 8 * 4);
                MainWindow._MainWindow.arc.stdVolumeFlow = temp.ToString("######0.00");
                temp = BitConverter.ToSingle(ret, 3 + 9 * 4);
                MainWindow._MainWindow.arc.actVolumeFlow = temp.ToString("######0.00");
                temp = BitConverter.ToSingle(ret, 3 + 10 * 4);
                MainWindow._MainWindow.arc.massFlow = temp.ToString("######0.00");
                temp = BitConverter.ToSingle(ret, 3 + 11 * 4);
                MainWindow._MainWindow.arc.FlowVelocity = temp.ToString("##0.000");
                temp = BitConverter.ToSingle(ret, 3 + 20 * 4);
                MainWindow._MainWindow.arc.VOS = temp.ToString("##0.00");
                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void RefreshMeasTransDst(out bool wasSuccessful)
        {
            bool wasSuccess;
            string cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance", 3, 1, -1);
            int bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;
            byte[] ret;
            float temp;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3);
                MainWindow._MainWindow.arc.MeasuredTransducerDistance = temp.ToString(CultureInfo.InvariantCulture);
                wasSuccess = true;
            }
            else
                wasSuccess = false;
            wasSuccessful = wasSuccess;
        }

        private static void SaveSystemValuesToFile(DateTime date, string fname, Logger logger, out bool wasSuccessful, out string logText)
        {
            bool wasSuccess = false;
            logText = "";
            logText += "Try to save system values";
            logger.LogLine("Try to save system values");
            try
            {
                
                using (StreamWriter sw = File.CreateText(fname))
                {
                    // The date uses the same 12-hour AM/PM format as the file name.
                    sw.Write("{0}\t\t\t\t{1:yyyyMMdd_hhmmsstt}\r\n", "Date:", date);
                    sw.Write("Pressure[{1}]:\t\t\t{0}\r\n", MainWindow._MainWindow.arc.Pressure, MainWindow._MainWindow.arc.PressureUnit);
                    sw.Write("Temperature[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.Temperature, MainWindow._MainWindow.arc.TemperatureUnit);
                    sw.Write("Calibration offset[m]:\t\t{0}\r\n", MainWindow._MainWindow.arc.tbmwcfirstrangeb);
                    sw.Write("Total Standard Volume[{1}]:\t{0}\r\n", MainWindow._MainWindow.arc.TotalStandardVolume, MainWindow._MainWindow.arc.StandardVolumeUnit);
                    sw.Write("Total Actual Volume[{1}]:\t{0}\r\n", MainWindow._MainWindow.arc.TotalVolume, MainWindow._MainWindow.arc.VolumeUnit);
                    sw.Write("Total Mass[{1}]:\t\t\t{0}\r\n", MainWindow._MainWindow.arc.TotalMass, MainWindow._MainWindow.arc.MassUnit);
                    sw.Write("Std Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.stdVolumeFlow, MainWindow._MainWindow.arc.StandardVolumeFlowUnit);
                    sw.Write("Act Volume Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.actVolumeFlow, MainWindow._MainWindow.arc.VolumeFlowUnit);
                    sw.Write("Mass Flow[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.massFlow, MainWindow._MainWindow.arc.MassFlowUnit);
                    sw.Write("Flow Velocity[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.FlowVelocity, MainWindow._MainWindow.arc.FlowVelocityUnit);
                    sw.Write("Velocity of sound[{1}]:\t\t{0}\r\n", MainWindow._MainWindow.arc.VOS, MainWindow._MainWindow.arc.FlowVelocityUnit);
                    sw.Write("Measured transd. distance[m]:\t{0}\r\n", MainWindow._MainWindow.arc.MeasuredTransducerDistance);

                    logger.LogLine("Pressure[" + MainWindow._MainWindow.arc.PressureUnit + "]:\t\t\t" + MainWindow._MainWindow.arc.Pressure);
                    logger.LogLine("Temperature[" + MainWindow._MainWindow.arc.TemperatureUnit + "]:\t\t" + MainWindow._MainWindow.arc.Temperature);
                    logger.LogLine("Calibration offset[m]:\t\t" + MainWindow._MainWindow.arc.tbmwcfirstrangeb);
                    logger.LogLine("Total Standard Volume[" + MainWindow._MainWindow.arc.StandardVolumeUnit + "]:\t" + MainWindow._MainWindow.arc.TotalStandardVolume);
                    logger.LogLine("Total Actual Volume[" + MainWindow._MainWindow.arc.VolumeUnit + "]:\t" + MainWindow._MainWindow.arc.TotalVolume);
                    logger.LogLine("Total Mass[" + MainWindow._MainWindow.arc.MassUnit + "]:\t\t\t" + MainWindow._MainWindow.arc.TotalMass);
                    logger.LogLine("Std Volume Flow[" + MainWindow._MainWindow.arc.StandardVolumeFlowUnit + "]:\t\t" + MainWindow._MainWindow.arc.stdVolumeFlow);
                    logger.LogLine("Act Volume Flow[" + MainWindow._MainWindow.arc.VolumeFlowUnit + "]:\t\t" + MainWindow._MainWindow.arc.actVolumeFlow);
                    logger.LogLine("Mass Flow[" + MainWindow._MainWindow.arc.MassFlowUnit + "]:\t\t" + MainWindow._MainWindow.arc.massFlow);
                    logger.LogLine("Flow Velocity[" + MainWindow._MainWindow.arc.FlowVelocityUnit + "]:\t\t" + MainWindow._MainWindow.arc.FlowVelocity);
                    logger.LogLine("Velocity of sound[" + MainWindow._MainWindow.arc.FlowVelocityUnit + "]:\t\t" + MainWindow._MainWindow.arc.VOS);
                    logger.LogLine("Measured transd. distance[m]:\t" + MainWindow._MainWindow.arc.MeasuredTransducerDistance);

                    sw.Close();
                }
                logText += "System values are saved";
                logger.LogLine("System values are saved");
                wasSuccess = true;
            }
            catch (Exception e)
            {
                logText += "System values are NOT saved";
                logText += e.Message;
                logger.LogLine("System values are NOT saved");
                logger.LogLine(e.Message);
                wasSuccess = false;
            }
            wasSuccessful = wasSuccess;
        }

        /// <summary>
        /// Same as IsConfigFileCorrect, but the file value is found by the line label "Measured
        /// transd. distance[m]:" and read from the first field after it, with runs of tabs
        /// collapsed.
        /// </summary>
        static bool IsSystemValuesFileCorrect(string outputPath, Logger logger, out string logText, string registerToCheck = "tbMeasuredTransducerDistance")
        {
            bool wasSuccess;
            string cmdStr;
            int bytesToRead;
            float valueFromFGM = -1;
            float valueFromFile = -2;
            // Must match the label written in SaveSystemValuesToFile exactly, or the lookup finds
            // no line.
            string regName = "Measured transd. distance[m]:";
            

            logText = "Verification of system values file\n";
            logger.LogLine("Verification of system values file");
            int numberOfTries = 0;
            do
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx(registerToCheck, 3, 1, -1);

                bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;

                byte[] ret;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
                if (ret.Length >= bytesToRead)
                {
                    valueFromFGM = BitConverter.ToSingle(ret, (3));
                    logText += string.Format("Register {0} was read correctly from FGM. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM);
                    logger.LogLine(string.Format("Register {0} was read correctly from FGM. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM));
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(1000);
                numberOfTries++;
            } while (!wasSuccess && numberOfTries < 10);

            if (!wasSuccess)
            {
                logText += "Register " + registerToCheck + " was NOT read correctly.\n";
                logger.LogLine("Register " + registerToCheck + " was NOT read correctly.");
                return false;
            }
            try
            {
                string systemValuesFileContent = File.ReadAllText(outputPath);
                var separators = "\r\n".ToCharArray();
                string[] lines = systemValuesFileContent.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    wasSuccess = false;

                    if(line.Contains(regName))
                    {
                        var temp = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out valueFromFile);
                        wasSuccess = true;
                        logText += string.Format("Register {0} was read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                        logger.LogLine(string.Format("Register {0} was read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                        break;
                    }
                }
                if (!wasSuccess)
                {
                    logText += string.Format("Register {0} was NOT read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                    logger.LogLine(string.Format("Register {0} was NOT read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                logger.LogLine(e.Message);
                return false;
            }

            if (areEqual(logger, valueFromFGM, valueFromFile, 99.8f))
            {
                logText += string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = true;
            }
            else
            {
                logText += string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = false;
            }
            return wasSuccess;
        }
        #endregion

        #region Download Calbox values
        /// <summary>
        /// Reads the calibration-box parameters and transducer type, saves them as "name;value"
        /// lines to two .calval files, and cross-checks the CW amplitude against both files.
        /// </summary>
        public static void DownloadCalboxValues(string outputPath1, string outputPath2, int numberOfTries, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            wasSuccessful = true;
            logText += "*****Download Calbox values*****";
            logger.LogLine("*****Download Calbox values*****");
            MainWindow._MainWindow.arc.FetchLiveData = false;

            bool bTemp;
            string sTemp;

            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            wasSuccessful = wasSuccessful && bTemp;
            logText += sTemp;

            string filePath1 = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.calval", "calbox values", DateTime.Now);
            string filePath2 = string.Format(@"\{0}-{1:yyyyMMdd_hhmmsstt}.calval", "calbox values", DateTime.Now);

            if (wasSuccessful)
            {
                filePath1 = outputPath1 + filePath1;
                filePath2 = outputPath2 + filePath2;
                DateTime date = DateTime.Now;

                bTemp = false;
                int i = 0;
                do
                {
                    logText += string.Format("Try to read calbox values, attempt {0}/{1}", i + 1, numberOfTries);
                    logger.LogLine(string.Format("Try to calbox values, attempt {0}/{1}", i + 1, numberOfTries));
                    RefreshCalboxParameters(out bTemp);
                    i++;
                } while (!bTemp && i < numberOfTries);

                if (bTemp)
                {
                    logText += "calbox values read";
                    logger.LogLine("calbox values read");
                }
                else
                {
                    logText += "calbox values NOT read";
                    logger.LogLine("calbox values NOT read");
                }
                wasSuccessful = wasSuccessful && bTemp;

                SaveCalboxValuesToFile(date, filePath1, logger, out bTemp, out sTemp);
                SaveCalboxValuesToFile(date, filePath2, logger, out bTemp, out sTemp);

                wasSuccessful = wasSuccessful && bTemp;
            }

            if (wasSuccessful)
            {
                wasSuccessful = wasSuccessful &&
                            IsCalboxValuesFileCorrect(filePath1, logger, out sTemp, registerToCheck: "tbusCWamplitude") &&
                            IsCalboxValuesFileCorrect(filePath2, logger, out sTemp, registerToCheck: "tbusCWamplitude");
            }

            logText += sTemp;
            if (wasSuccessful)
            {
                logText += "*****Download calbox values PASSED *****";
            }
            else
            {
                logText += "*****Download calbox values FAILED *****";
            }

            CommsManager.Instance.ClosePort(true);
        }

        /// <summary>
        /// Reads 9 registers from tbuscenterfreq, then the transducer type in a second request. The
        /// second request runs only when the first reply was complete.
        /// </summary>
        private static void RefreshCalboxParameters(out bool wasSuccessful)
        {
            bool wasSuccess;
            var cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbuscenterfreq", 3, 9, -1);
            var bytesToRead = 1 + 1 + 1 + 9 * 4 + 2;
            float temp;
            byte[] ret;
            CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
            if (ret.Length >= bytesToRead)
            {
                temp = BitConverter.ToSingle(ret, 3);
                MainWindow._MainWindow.arc.Tbuscenterfreq = temp.ToString(CultureInfo.InvariantCulture);
                temp = BitConverter.ToSingle(ret, 7);
                MainWindow._MainWindow.arc.Tbuschirpbandwidth = temp.ToString(CultureInfo.InvariantCulture);
                // Register 3 is the sweep direction. -1 maps to 0, 1 maps to 1, and anything else
                // to -1, meaning nothing selected.
                temp = BitConverter.ToSingle(ret, 3 + 8);
                switch ((int)(temp))
                {
                    case (-1):
                        MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 0;
                        break;
                    case (1):
                        MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 1;
                        break;
                    default:
                        MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = -1;
                        break;
                }
                temp = BitConverter.ToSingle(ret, 3 + 12);
                MainWindow._MainWindow.arc.Tbuschirpamplitude = temp.ToString(CultureInfo.InvariantCulture);
                // Register 5, at byte 19, is skipped. The burst width is register 6, at byte 23.
                temp = BitConverter.ToSingle(ret, 3 + 20);
                MainWindow._MainWindow.arc.Tbuschirpburstwidth = temp.ToString(CultureInfo.InvariantCulture);
                temp = BitConverter.ToSingle(ret, 3 + 24);
                MainWindow._MainWindow.arc.TbusCWburstwidth = temp.ToString(CultureInfo.InvariantCulture);
                temp = BitConverter.ToSingle(ret, 3 + 28);
                MainWindow._MainWindow.arc.TbusCWfrequency = temp.ToString(CultureInfo.InvariantCulture);
                temp = BitConverter.ToSingle(ret, 3 + 32);
                MainWindow._MainWindow.arc.TbusCWamplitude = temp.ToString(CultureInfo.InvariantCulture);
                wasSuccess = true;
            }
            else
                wasSuccess = false;
            if (wasSuccess)
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx("cbTransducerType", 3, 1, -1);
                bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
                if (ret.Length >= bytesToRead)
                {
                    temp = BitConverter.ToSingle(ret, 3);
                    MainWindow._MainWindow.arc.TransducerType = (int)(temp);
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
            }
            wasSuccessful = wasSuccess;
        }

        private static void SaveCalboxValuesToFile(DateTime date, string fname, Logger logger, out bool wasSuccessful, out string logText)
        {
            bool wasSuccess = false;
            logText = "";
            logText += "Try to save calbox values";
            logger.LogLine("Try to save calbox values");
            try
            {
                using (StreamWriter sw = File.CreateText(fname))
                {
                    sw.Write("iChirp_f0;{0}\r\n", MainWindow._MainWindow.arc.Tbuscenterfreq);
                    sw.Write("iChirp_BW;{0}\r\n", MainWindow._MainWindow.arc.Tbuschirpbandwidth);
                    // The direction line is written only for 0 or 1. With an unknown direction the
                    // file simply has no iChirp_dir line.
                    if (MainWindow._MainWindow.arc.ChirpSweepDirectionSelected == 0)
                    {
                        sw.Write("iChirp_dir;{0}\r\n", -1);
                    }
                    else if (MainWindow._MainWindow.arc.ChirpSweepDirectionSelected == 1)
                    {
                        sw.Write("iChirp_dir;{0}\r\n", 1);
                    }
                    sw.Write("iChirp_Ampl;{0}\r\n", MainWindow._MainWindow.arc.Tbuschirpamplitude);
                    sw.Write("iChirp_T;{0}\r\n", MainWindow._MainWindow.arc.Tbuschirpburstwidth);
                    sw.Write("iCW_T;{0}\r\n", MainWindow._MainWindow.arc.TbusCWburstwidth);
                    sw.Write("iCW_f0;{0}\r\n", MainWindow._MainWindow.arc.TbusCWfrequency);
                    sw.Write("iCW_Ampl;{0}\r\n", MainWindow._MainWindow.arc.TbusCWamplitude);
                    sw.Write("iTransType;{0}\r\n", MainWindow._MainWindow.arc.TransducerType);

                    logger.LogLine("iChirp_f0:\t" + MainWindow._MainWindow.arc.Tbuscenterfreq);
                    logger.LogLine("Chirp_BW:\t" + MainWindow._MainWindow.arc.Tbuschirpbandwidth);
                    if (MainWindow._MainWindow.arc.ChirpSweepDirectionSelected == 0)
                    {
                        logger.LogLine(string.Format("iChirp_dir;{0}\r\n", -1));
                    }
                    else if (MainWindow._MainWindow.arc.ChirpSweepDirectionSelected == 1)
                    {
                        logger.LogLine(string.Format("iChirp_dir;{0}\r\n", 1));
                    }
                    logger.LogLine("iChirp_Ampl:\t" + MainWindow._MainWindow.arc.Tbuschirpamplitude);
                    logger.LogLine("iChirp_T:\t" + MainWindow._MainWindow.arc.Tbuschirpburstwidth);
                    logger.LogLine("iCW_T:\t\t" + MainWindow._MainWindow.arc.TbusCWburstwidth);
                    logger.LogLine("iCW_f0:\t\t" + MainWindow._MainWindow.arc.TbusCWfrequency);
                    logger.LogLine("iCW_Ampl:\t" + MainWindow._MainWindow.arc.TbusCWamplitude);
                    logger.LogLine(string.Format("iTransType:\t{0}", MainWindow._MainWindow.arc.TransducerType));
                    sw.Close();
                }
                logText += "Calbox values are saved";
                logger.LogLine("Calbox values are saved");
                wasSuccess = true;
            }
            catch (Exception e)
            {
                logText += "Calbox values are NOT saved";
                logText += e.Message;
                logger.LogLine("Calbox values are NOT saved");
                logger.LogLine(e.Message);
                wasSuccess = false;
            }
            wasSuccessful = wasSuccess;
        }

        static bool IsCalboxValuesFileCorrect(string outputPath, Logger logger, out string logText, string registerToCheck = "tbusCWamplitude")
        {
            bool wasSuccess;
            string cmdStr;
            int bytesToRead;
            float valueFromFGM = -1;
            float valueFromFile = -2;
            // Must match the key written in SaveCalboxValuesToFile. The value is the field after
            // ';'.
            string regName = "iCW_Ampl";
            

            logText = "Verification of system values file\n";
            logger.LogLine("Verification of system values file");
            int numberOfTries = 0;
            do
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx(registerToCheck, 3, 1, -1);

                bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;

                byte[] ret;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
                if (ret.Length >= bytesToRead)
                {
                    valueFromFGM = BitConverter.ToSingle(ret, (3));
                    logText += string.Format("Register {0} was read correctly from FGM. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM);
                    logger.LogLine(string.Format("Register {0} was read correctly from FGM. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM));
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(1000);
                numberOfTries++;
            } while (!wasSuccess && numberOfTries < 10);

            if (!wasSuccess)
            {
                logText += "Register " + registerToCheck + " was NOT read correctly.\n";
                logger.LogLine("Register " + registerToCheck + " was NOT read correctly.");
                return false;
            }
            try
            {
                string calboxValuesFileContent = File.ReadAllText(outputPath);
                var separators = "\r\n".ToCharArray();
                string[] lines = calboxValuesFileContent.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    wasSuccess = false;

                    if (line.Contains(regName))
                    {
                        var temp = line.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out valueFromFile);
                        wasSuccess = true;
                        logText += string.Format("Register {0} was read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                        logger.LogLine(string.Format("Register {0} was read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                        break;
                    }
                }
                if (!wasSuccess)
                {
                    logText += string.Format("Register {0} was NOT read correctly from file. Value: {1}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile);
                    logger.LogLine(string.Format("Register {0} was NOT read correctly from file. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFile));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                logger.LogLine(e.Message);
                return false;
            }

            if (areEqual(logger, valueFromFGM, valueFromFile, 99.8f))
            {
                logText += string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = true;
            }
            else
            {
                logText += string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}\n", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile);
                logger.LogLine(string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = false;
            }
            return wasSuccess;
        }
        #endregion

        #region Logging
        /// <summary>
        /// Writes the CSV header (time stamp plus one column per logged register, ';'-separated) to
        /// logFile. The header is appended, so an existing file keeps its earlier content.
        /// </summary>
        public static void SetupLogging(string logFile, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            wasSuccessful = false;
            logText += "*****Start to log data*****\n";
            logger.LogLine("*****Start to log data*****");
            MainWindow._MainWindow.arc.FetchLiveData = false;

            bool bTemp;
            string sTemp;
            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;

            if (!wasSuccessful)
            {
                return;
            }

            string header = GenerateHeader(GetListOfRegistersToLog(true), out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;
            try
            {
                File.AppendAllText(logFile, header + "\n");
            }
            catch (Exception e)
            {
                logText += e.Message + "\n";
                MessageBox.Show(e.Message);
                wasSuccessful = false;
            }
            CommsManager.Instance.ClosePort(true);
        }

        /// <summary>
        /// Appends one line to both files: the local time, then the current value of every logged
        /// register. The column order matches the header because both use the same sorted list.
        /// </summary>
        public static void LogData(string logFile1, string logFile2, Logger logger, out bool wasSuccessful, out string logText)
        {
            logText = "";
            wasSuccessful = false;

            bool bTemp;
            string sTemp;
            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;

            if (!wasSuccessful)
            {
                return;
            }

            List<singleDataToLog> registersRead = ReadAndUpdateValues(GetListOfRegistersToLog(true), logger, out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;

            string dataLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + sep.ToString();
            dataLine += GenerateDataLine(registersRead, logger, out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;
            try
            {
                File.AppendAllText(logFile1, dataLine + "\n");
                File.AppendAllText(logFile2, dataLine + "\n");
            }
            catch (Exception e)
            {
                logText += e.Message + "\n";
                logger.LogLine(e.Message);
                MessageBox.Show(e.Message);
                wasSuccessful = false;
            }
            CommsManager.Instance.ClosePort(true);
        }

        /// <summary>
        /// The first line is taken as the header and excluded. Every line containing "NaN" counts
        /// as missing, and more than 85% of numberOfLines must remain. For example, 101 lines with
        /// 5 NaN lines against 100 expected gives 95%, which passes. numberOfLines must be
        /// non-zero.
        /// </summary>
        public static bool isDataLoggedCorrectly(string logFile, double numberOfLines)
        {
            string[] lines = File.ReadAllLines(logFile);
            int actualNumberOfLines = lines.Length;
            int numberOfNonemptyLines = lines.Length - 1;
            foreach (string line in lines)
            {
                if (line.Contains("NaN"))
                {
                    numberOfNonemptyLines--;
                }
            }
            if (((100 * numberOfNonemptyLines) / (numberOfLines)) > 85)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static string GenerateDataLine(List<singleDataToLog> listOfRegistersRead, Logger logger, out bool bTemp, out string sTemp)
        {
            string dataLine = "";
            for (int i = 0; i < listOfRegistersRead.Count; i++)
            {
                // A register that was never read keeps its NaN default, which
                // isDataLoggedCorrectly counts as a failed line.
                dataLine += listOfRegistersRead[i].value.ToString();
                dataLine += sep.ToString();
            }
            sTemp = dataLine;
            logger.LogLine(dataLine);
            bTemp = true;
            return dataLine;
        }

        private static string GenerateHeader(List<singleDataToLog> listOfRegistersRead, out bool wasSuccessful, out string logText)
        {
            string header = "";
            header += "Time stamp";
            header += sep.ToString();
            for (int i = 0; i < listOfRegistersRead.Count; i++)
            {
                header += listOfRegistersRead[i].name;
                header += sep.ToString();
            }
            wasSuccessful = true;
            logText = "Header generated: " + header + "\n";
            return header;
        }

        private static List<singleDataToLog> GetListOfRegistersToLog(bool shouldBeSortedByaddresses = true)
        {
            List<singleDataToLog> registersToLog = new List<singleDataToLog>();

            registersToLog.Add(new singleDataToLog("Volume Flowrate @ Ref. Conditions__0", "tbStdVolumeFlow"));
            registersToLog.Add(new singleDataToLog("Volume Flowrate @ Act. Conditions__0", "tbActVolumeFlow"));
            registersToLog.Add(new singleDataToLog("Mass Flowrate__0", "tbMassFlow"));
            registersToLog.Add(new singleDataToLog("Gas Flow Velocity @ Actual Measured__0", "tbflowvelcomp"));
            registersToLog.Add(new singleDataToLog("Gas Flow Velocity @ with CutOff Threshold__0", "tbflowvelwithThreshold"));
            registersToLog.Add(new singleDataToLog("Gas Flow Velocity @ No Profile Correction__0", "tbflowveluncomp"));
            registersToLog.Add(new singleDataToLog("Velocity of Sound__0", "tbsoundvel"));
            registersToLog.Add(new singleDataToLog("Gas Density__0", "tbdensity"));
            registersToLog.Add(new singleDataToLog("Molecular Weight__0", "tbmolecularweight"));
            registersToLog.Add(new singleDataToLog("Alarm Status__0", "toggleAlarm"));
            registersToLog.Add(new singleDataToLog("Pressure__0", "tbpressure"));
            registersToLog.Add(new singleDataToLog("Temperature__0", "tbtemperature"));

            registersToLog.Add(new singleDataToLog("HART Pressure Transmitter 1__0", "tbHartPt1"));
            registersToLog.Add(new singleDataToLog("HART Pressure Transmitter 2__0", "tbHartPt2"));
            registersToLog.Add(new singleDataToLog("HART Temperature Transmitter 1__0", "tbHartTt1"));
            registersToLog.Add(new singleDataToLog("HART Temperature Transmitter 2__0", "tbHartTt2"));
            registersToLog.Add(new singleDataToLog("HART Status__0", "tbHartStatus"));

            registersToLog.Add(new singleDataToLog("iTofUsedPercent__0", "tbacceptedtofupdn"));
            registersToLog.Add(new singleDataToLog("iTofUsedUpPercent__0", "tbacceptedtofup"));
            registersToLog.Add(new singleDataToLog("iTofUsedDnPercent__0", "tbacceptedtofdn"));

            registersToLog.Add(new singleDataToLog("iTxAmplUp__0", "tbtxamplup"));
            registersToLog.Add(new singleDataToLog("iTxAmplDn__0", "tbtxampldn"));
            registersToLog.Add(new singleDataToLog("iRxAmplUp__0", "tbrxamplup"));
            registersToLog.Add(new singleDataToLog("iRxAmplDn__0", "tbrxampldn"));
            registersToLog.Add(new singleDataToLog("iCorrLevelUp__0", "tbcorrlevelup"));
            registersToLog.Add(new singleDataToLog("iCorrLevelDn__0", "tbcorrleveldn"));

            registersToLog.Add(new singleDataToLog("iIntTemp__0", "iIntTemp"));
            registersToLog.Add(new singleDataToLog("iUpdateRate__0", "tbusupdaterate"));
            registersToLog.Add(new singleDataToLog("iFlowVelScaleFactor__0", "iFlowVelScaleFactor"));
            registersToLog.Add(new singleDataToLog("iReynoldsNo__0", "iReynoldsNo"));
            registersToLog.Add(new singleDataToLog("iFlowProfileFactor__0", "iFlowProfileFactor"));
            // Sorting by address is what lets ReadAndUpdateValues group neighbouring registers.
            // The header and the data lines are both built from this sorted order, so their
            // columns line up.
            if (shouldBeSortedByaddresses)
            {
                registersToLog = registersToLog.OrderBy(x => x.registerAddress).ToList();
            }
            return registersToLog;
        }

        /// <summary>
        /// Reads the logged registers in as few Modbus requests as possible. Registers whose
        /// addresses lie less than maxNumberOfReadRegisters apart from the first one of a group are
        /// fetched in one block. The list must be sorted by address, as GetListOfRegistersToLog
        /// does by default. If any read throws, the values assigned so far stay and wasSuccessful
        /// is false.
        /// </summary>
        private static List<singleDataToLog> ReadAndUpdateValues(List<singleDataToLog> registersToLog, Logger logger, out bool wasSuccessful, out string logText, int maxNumberOfReadRegisters = 25)
        {
            logText = "";
            wasSuccessful = false;
            try
            {
                // The i++ and i-- cancel out. The index only advances through "i +=
                // howManyWereRead" below, so each pass starts at the first register that has not
                // been assigned yet.
                for (int i = 0; i < registersToLog.Count; i++, i--)
                {
                    int howManyWereRead = 0;
                    int startAddress = registersToLog[i].registerAddress;
                    string startRegisterName = registersToLog[i].registerName;

                    byte[] ret;
                    int numberOfRegistersToRead = 0;
                    // Grows the block up to the last register still inside the window. For
                    // example, start 1008 with later registers at 1010 and 1031 and a window of
                    // 25: 1010 gives a count of 3, and 1031 is 23 away, so the count becomes 24. A
                    // register 25 or more away ends the block.
                    for (int j = i; j < registersToLog.Count; j++)
                    {
                        if ((registersToLog[j].registerAddress - startAddress) >= maxNumberOfReadRegisters)
                        {
                            break;
                        }
                        numberOfRegistersToRead = registersToLog[j].registerAddress - startAddress + 1;
                    }

                    logText += string.Format("Try to read {0} registers, start address: {1}", numberOfRegistersToRead, startAddress);
                    logger.LogLine(string.Format("Try to read {0} registers, start address: {1}", numberOfRegistersToRead, startAddress));
                    string cmdStr = CommsManager.Instance.GetModbuxCmdPfx(startRegisterName, 3,
                        numberOfRegistersToRead, -1);
                    // Each register holds a 4-byte float. The reply is address + function + byte
                    // count + 4·n data + 2 CRC, which is 4·n + 5 bytes.
                    CommsManager.Instance.WriteRead(cmdStr, numberOfRegistersToRead * 4 + 5, out ret);
                    logText += "Try to assign read values:";
                    logger.LogLine("Try to assign read values:");
                    for (int j = i; j < registersToLog.Count; j++)
                    {
                        for (int k = 0; k < numberOfRegistersToRead; k++)
                        {
                            // Registers inside the block that are not on the list are read but
                            // skipped. Only exact address matches get a value, taken from byte 3 +
                            // 4·k.
                            if (registersToLog[j].registerAddress == (startAddress + k))
                            {
                                registersToLog[j].value = BitConverter.ToSingle(ret, (4 * k + 3));
                                logText += string.Format("Name: {0}; value: {1}", registersToLog[j].name, registersToLog[j].value);
                                logger.LogLine(string.Format("Name: {0}; value: {1}", registersToLog[j].name, registersToLog[j].value));
                                howManyWereRead++;
                                break;
                            }
                        }
                    }
                    // Moves past every register that got a value. If nothing matched, i does not
                    // move.
                    i += howManyWereRead;
                }
                wasSuccessful = true;
            }
            catch (Exception e)
            {
                logText += "Read and update during logging failed!";
                logger.LogLine("Read and update during logging failed!");
                logger.LogLine(e.Message);
                wasSuccessful = false;
            }
            return registersToLog;
        }
        #endregion

        #region FW upload

        /// <summary>
        /// Parses the LDR file into _byteData/_byteDataSize, checks its version, writes and
        /// verifies the bin file, and only then uploads. The static fields set here are what
        /// UploadFirmware sends.
        /// </summary>
        public static void Upload(string path, UploadFirmware UF, Logger logger, out bool wasSuccessful, out string logText, float minVersion = -1)
        {
            logText = "";
            wasSuccessful = true;
            _fpath = path;
            logger.LogLine("Check if chosen FW version fulfil requirements");
            float versionNumber = GetFirmwareVersionNumberFromLdrFile(path, logger);
            // GetFirmwareVersionNumberFromLdrFile returns -1 on any parse failure. With the
            // default minVersion of -1 that still passes this check.
            if (versionNumber >= minVersion)
            {
                logger.LogLine(string.Format("Chosen FW({0}) fulfil requirements", versionNumber));
            }
            else
            {
                logger.LogLine(string.Format("Chosen FW({0}) does NOT fulfil requirements", versionNumber));
                wasSuccessful = false;
                MessageBox.Show(string.Format("Chosen FW({0}) does NOT fulfil requirements. Choose correct file", versionNumber));
                return;
            }
            logger.LogLine("Convert LDR file to Bin");
            UploadDSP.write_bin_file(_fpath, _byteData, _byteDataSize);
            logger.LogLine("Verify Bin file");
            // A result of -1 from VerifyBinFile stops the upload before anything is sent to the
            // meter.
            if (UploadDSP.VerifyBinFile(_fpath) == -1)
            {
                MessageBox.Show(Resources.FirmwareUpdateMessage9);
                wasSuccessful = false;
                logText += Resources.FirmwareUpdateMessage9;
                logger.LogLine(Resources.FirmwareUpdateMessage9);
                return;
            }

            logger.LogLine("Start to upload new DSP FW to FGM");
            // The DSP software type is sent as 0x14 in every page header.
            if (!UploadFirmware(slave_id: Convert.ToInt16(MainWindow._MainWindow.arc.slaveId, CultureInfo.InvariantCulture),
                            software_type: 0x14,
                            verify_file: true,
                            UF: UF,
                            logger: logger))
            {
                wasSuccessful = false;
            }
        }

        static byte[] _byteData;
        static int _byteDataSize;
        static string _fpath;

        /// <summary>
        /// Returns false when a page was not accepted; the upload stops there.
        /// </summary>
        private static bool UploadFirmware(int slave_id, int software_type, bool verify_file, UploadFirmware UF, Logger logger)
        {
            bool bTemp;
            string sTemp;
            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp); // check and open COM port
            UF.SetProgressBarIsIndeterminate(false);
            bool uploadFailed = false;
            // The whole page sequence runs under the port lock, so other users of ComPortLock wait
            // until the upload finishes.
            lock (CommsManager.Instance.ComPortLock)
            {
                int pagelen = 240;
                int offset = 0;
                bool finished = false;
                // The division is integer division, so Ceiling changes nothing here. The remainder
                // check on the next line does the rounding up. For example, 1000 bytes gives
                // 1000/240 = 4, the remainder 40 adds one, and the result is 5 pages.
                int pagecount = (int)(Math.Ceiling((double)(_byteDataSize / pagelen)));
                if (_byteDataSize % pagelen != 0) pagecount++;

                UF.SetProgressBarValue(0);

                UF.SetProgressBarMinimum(0);
                UF.SetProgressBarMaximum(pagecount);

                for (var pagenumber = 1; pagenumber <= pagecount; pagenumber++)
                {
                    // The frame is slave id, function 0x46, page number (2 bytes), payload length
                    // (2 bytes), software type, payload, CRC. The largest frame is 7 + 240 + 2 =
                    // 249 bytes, which fits in 256.
                    byte[] cmdbytes = new byte[256];

                    cmdbytes[0] = (byte)(slave_id);
                    cmdbytes[1] = (byte)(0x46);
                    
                    cmdbytes[2] = (Convert.ToByte(pagenumber / 256));
                    cmdbytes[3] = (Convert.ToByte(pagenumber % 256));

                    // Only the last page can be shorter. For example, with 1000 bytes the fifth
                    // page carries 1000 − 960 = 40 bytes.
                    pagelen = Math.Min(pagelen, (_byteDataSize - offset));
                    // The last page is always sent with page number 0xFFFF instead of its real
                    // number.
                    if (pagenumber == pagecount)
                    {
                        cmdbytes[2] = 0xff;
                        cmdbytes[3] = 0xff;
                    }
                    cmdbytes[4] = Convert.ToByte(pagelen / 256);
                    cmdbytes[5] = Convert.ToByte(pagelen % 256);

                    cmdbytes[6] = (byte)(software_type);
                    Buffer.BlockCopy(_byteData, offset, cmdbytes, 7, pagelen);

                    byte[] crc16 = new byte[2];
                    // The CRC covers the 7 header bytes plus the payload. It is placed low byte
                    // first straight after the payload.
                    crc16 = Modbus.CRC16(cmdbytes, (byte)(pagelen + 7));
                    cmdbytes[pagelen + 7] = crc16[0];
                    cmdbytes[(pagelen + 7 + 1)] = crc16[1];
                
                    var retryCount = 0;
                    byte[] respData = new byte[0];
                    do
                    {
                        CommsManager.Instance.WriteByteArray(cmdbytes, (pagelen + 7 + 2));

                        // Polls for a reply every waitTime ms for up to timeout ms per write,
                        // which is 150 polls at the defaults.
                        for (int k = 0; k < timeout; k += waitTime)
                        {
                            System.Threading.Thread.Sleep(waitTime);
                            respData = CommsManager.Instance.ReadData();
                            if (respData.Length != 0)
                            {
                                // A complete reply is 9 bytes. A partial one gets one short extra
                                // wait and read, and the two parts are concatenated.
                                if (respData.Length != 9)
                                {
                                    System.Threading.Thread.Sleep(Math.Min(2 * waitTime, 50));
                                    var respData2 = CommsManager.Instance.ReadData();
                                    respData = respData.Concat(respData2).ToArray();
                                }

                                // Setting the counter past numberOfRetries ends the do-while after
                                // any reply. retryCount then finishes at 2·numberOfRetries + 1,
                                // never equal to numberOfRetries.
                                retryCount = numberOfRetries * 2;
                                break;
                            }
                        }
                        // Reaches exactly numberOfRetries only when every one of the
                        // numberOfRetries writes got no reply at all. The check below relies on
                        // that value.
                        retryCount++;
                    } while (retryCount < numberOfRetries);

                    byte[] sData;
                    bool pageaccepted;

                    UploadDSP.IsResponseCorrect(cmdbytes, respData, out sData, out pageaccepted);
                    
                    // The offset only advances when the page was accepted. On a missing,
                    // wrong-length or rejected reply the upload stops.
                    if ((retryCount == numberOfRetries) || respData.Length != 9 || !pageaccepted)
                    {
                        MessageBox.Show($"{Resources.UploadDSP5} {pagenumber}");
                        uploadFailed = true;
                        break;
                    }
                    offset = offset + pagelen;

                    // Any integer modulo 1 is 0, so the progress bar is updated for every page.
                    if (pagenumber % 1 == 0)
                    {
                        UF.SetProgressBarValue(pagenumber);

                        if ((pagenumber >= pagecount) && !finished)
                        {
                            finished = true;
                        }
                    }

                    // After the last page the bar is reset to 0.
                    if (finished) UF.SetProgressBarValue(0);
                }
            }
            CommsManager.Instance.ClosePort(true);
            return !uploadFailed;
        }

        #endregion

        #region Communication

        /// <summary>
        /// Measures the write round trip. It backs up the register, writes numberOfTries different
        /// values and counts the read-backs that match, then restores the backup. Quality is
        /// successes / tries and must be strictly above the threshold. With 10 tries and 0.85, 9
        /// successes (0.9) pass and 8 (0.8) fail.
        /// </summary>
        public static bool IsCommunicationQualityOk(Logger logger, CommsManager comport, out bool wasSuccessful, out string logText, int numberOfTries = 10, double acceptanceThresholdout = 0.85,
            string registerToCheck = "tbInstallationDate", float input = 121212)
        {
            bool wasSuccess = false;
            wasSuccessful = false;
            logText = "";

            bool bTemp;
            string sTemp;
            string cmdStr = "";
            float backedUpValue = -1;

            // A port name without "COM" is rejected before anything is opened.
            if (!comport.PortName.Contains("COM"))
            {
                logger.LogLine("Wrong com port chosen: " + comport.PortName);
                MessageBox.Show("Choose correct COM port");
                return false;
            }

            //try read value
            TrytoOpenCOMPort(logger, comport, out bTemp, out sTemp);
            wasSuccessful = bTemp;
            logText += sTemp;

            logText += "Try to read register " + registerToCheck;
            logger.LogLine("Try to read register " + registerToCheck);

            // From here on, numberOfRetries counts read attempts, and later it counts successful
            // writes.
            int numberOfRetries = 0;
            do
            {
                cmdStr = comport.GetModbuxCmdPfx(registerToCheck, 3, 1, -1);

                int bytesToRead =  9;
                byte[] saveData;
                comport.WriteRead(cmdStr, bytesToRead, out saveData);
                if (saveData.Length >= bytesToRead)
                {
                    backedUpValue = BitConverter.ToSingle(saveData, (3));
                    logger.LogLine(string.Format("Register {0} was read correctly from FGM. Value: {1}",
                            comport.Cmd.ModbusCmd[registerToCheck], backedUpValue));
                    wasSuccess = true;
                    logText += string.Format("Register: {0} value: {1}", registerToCheck, backedUpValue);
                    logger.LogLine(string.Format("Register: {0} value: {1}", registerToCheck, backedUpValue));
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(1500);
                numberOfRetries++;
            } while (!wasSuccess && numberOfRetries < 10);

            //write value

            numberOfRetries = 0;
            for (int i = 0; i < numberOfTries; i++)
            {
                cmdStr = comport.GetModbuxCmdPfx(registerToCheck, 16, 1, input);
                // A write reply is address, function, start address (2), count (2) and CRC (2),
                // which is 8 bytes.
                int bytesToRead = 1 + 2 + 1 + 1*2 + 2;
                byte[] saveData;
                comport.WriteRead(cmdStr, bytesToRead, out saveData);
                System.Threading.Thread.Sleep(500);
                float temp = comport.Verify(registerToCheck, 3, 1, input);
                System.Threading.Thread.Sleep(500);
                if (temp == input)
                {
                    numberOfRetries++;
                    logText += string.Format("Attemp #{0} was succesful.", i + 1);
                    logger.LogLine(string.Format("Attemp #{0} was succesful.", i + 1));
                }
                else
                {
                    logText += string.Format("Attemp #{0} was NOT succesful.", i + 1);
                    logger.LogLine(string.Format("Attemp #{0} was NOT succesful.", i + 1));
                }
                // Each attempt writes a new value, so a stale read-back of the previous value
                // cannot count as a success.
                input++;
            }

            // save back value
            if (backedUpValue > 0)
            {
                int numberOfRestoreTries = 0;
                do
                {
                    cmdStr = comport.GetModbuxCmdPfx(registerToCheck, 16, 1, backedUpValue);
                    int bytesToRead = 1 + 2 + 1 + 1 * 2 + 2;
                    byte[] testData;
                    comport.WriteRead(cmdStr, bytesToRead, out testData);
                    if (comport.Verify(registerToCheck, 3, 1, backedUpValue) == backedUpValue)
                    {
                        logger.LogLine(string.Format("Register {0} was saved correctly to FGM with backed up value: {1}",
                            comport.Cmd.ModbusCmd[registerToCheck], backedUpValue));
                        wasSuccess = true;
                    }
                    else
                        wasSuccess = false;
                    System.Threading.Thread.Sleep(1500);
                    numberOfRestoreTries++;
                } while (!wasSuccess && numberOfRestoreTries < 10);
            }

            // Counts only successful write/verify pairs. The read and restore phases do not affect
            // the quality figure.
            float comQuality = (float)numberOfRetries / numberOfTries;
            if (comQuality > acceptanceThresholdout) //0.85
            {
                logText += string.Format("Communication quality is OK: {0}", comQuality);
                logger.LogLine(string.Format("Communication quality is OK: {0}", comQuality));
                wasSuccess = true;
            }
            else
            {
                logText += string.Format("Communication quality is NOT OK: {0}", comQuality);
                logger.LogLine(string.Format("Communication quality is NOT OK: {0}", comQuality));
                wasSuccess = false;
            }
            // Closed with false here, unlike the other routines, which pass true.
            comport.ClosePort(false);
            return wasSuccess;
        }
        #endregion

        #region Firmware version check
        /// <summary>
        /// Compares the version register read from the meter with the version embedded in the bin
        /// file, allowing a 99.8% ratio.
        /// </summary>
        internal static bool IsFwUploadedCorrectly(string newBinFilePath, Logger logger)
        {
            bool wasSuccess;
            float valueFromFGM = -1;
            float valueFromFile = -2;
            string registerToCheck = "iVersionAppCode_DSP";

            logger.LogLine("Verification of FW version");

            valueFromFGM = GetFirmwareVersionNumberFromRegister(logger, out wasSuccess, "iVersionAppCode_DSP");
            if (!wasSuccess)
            {
                return false;
            }

            valueFromFile = GetFirmwareVersionNumberFromBinFile(newBinFilePath, logger);

            if (areEqual(logger, valueFromFGM, valueFromFile, 99.8f))
            {
                logger.LogLine(string.Format("Value of register {0} is the same in file and in FGM: {1} == {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = true;
            }
            else
            {
                logger.LogLine(string.Format("Value of register {0} is NOT the same in file and in FGM: {1} != {2}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], valueFromFGM, valueFromFile));
                wasSuccess = false;
            }
            return wasSuccess;
        }

        /// <summary>
        /// Returns NaN when all 10 reads (1.5 s apart) fail. The port is closed on return in either
        /// case.
        /// </summary>
        internal static float GetFirmwareVersionNumberFromRegister(Logger logger, out bool wasSuccess, string registerToCheck = "iVersionAppCode_DSP")
        {
            bool bTemp;
            string sTemp;
            string cmdStr;
            int bytesToRead;

            TrytoOpenCOMPort(logger, CommsManager.Instance, out bTemp, out sTemp);
            int numberOfTries = 0;
            wasSuccess = false;
            float result = float.NaN;
            do
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx(registerToCheck, 3, 1, -1);

                bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;

                byte[] ret;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out ret);
                if (ret.Length >= bytesToRead)
                {
                    result = BitConverter.ToSingle(ret, (3));
                    logger.LogLine(string.Format("Register {0} was read correctly from FGM. Value: {1}", CommsManager.Instance.Cmd.ModbusCmd[registerToCheck], result));
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(1500);
                numberOfTries++;
            } while (!wasSuccess && numberOfTries < 10);

            if (!wasSuccess)
            {
                logger.LogLine("Register " + registerToCheck + " was NOT read correctly.");
            }
            CommsManager.Instance.ClosePort(true);
            return result;
        }

        /// <summary>
        /// Same version search as for the LDR file, but on the raw bytes of the bin file. Returns
        /// -1 when the text cannot be found or parsed.
        /// </summary>
        public static float GetFirmwareVersionNumberFromBinFile(String binFile, Logger logger)
        {
            logger.LogLine("Get FW number from BIN file");
            const string before = "Version:";
            int start, end;
            char after = '\0';
            float result = -1.0f;

            try
            {
                var buffer = File.ReadAllBytes(binFile);
                var registerFileContent = Encoding.UTF8.GetString(buffer);

                // If "Version:" is missing, IndexOf gives -1 and start becomes 7. The parse then
                // usually throws, and the method returns -1.
                start = registerFileContent.IndexOf(before) + before.Length;
                end = registerFileContent.IndexOf(after, start);

                result = float.Parse(registerFileContent.Substring(start, end-start+1), CultureInfo.InvariantCulture);
                logger.LogLine(string.Format("FW number from file: {0}", result));

            }
            catch (Exception e)
            {
                logger.LogLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Fills _byteData and _byteDataSize as a side effect. Upload needs these before it writes
        /// the bin file and sends the pages. The version is the text between "Version:" and the
        /// next NUL character. Any failure returns -1.
        /// </summary>
        public static float GetFirmwareVersionNumberFromLdrFile(String ldrFile, Logger logger)
        {
            logger.LogLine("Get FW number from LDR file");
            const string before = "Version:";
            
            int start, end;
            char after = '\0';
            float result = -1.0f;

            try
            {
                UploadDSP.IntelHexToByte(ldrFile, out _byteData, out _byteDataSize);
                var registerFileContent = Encoding.UTF8.GetString(_byteData);

                start = registerFileContent.IndexOf(before) + before.Length;
                end = registerFileContent.IndexOf(after, start);

                result = float.Parse(registerFileContent.Substring(start, end-start+1), CultureInfo.InvariantCulture);

                logger.LogLine(string.Format("FW number from file: {0}", result));
            }
            catch (Exception e)
            {
                logger.LogLine(e.Message);
            }
            return result;
        }
        #endregion

        #region L7
        /// <summary>
        /// Calculation-check model of the meter. The CT_ fields are inputs, and defaults apply
        /// unless GetCCParametersFromFgm overwrites them. cc() fills CAL_V, CAL_Qv and CAL_Qm for
        /// four data sets. Sets 0–1 come from flow velocity PI_Flow_Vel[0], and sets 2–3 from
        /// PI_Flow_Vel[1] with their own pressures and temperatures.
        /// </summary>
        public class CcFgmParameters
        {
            public double CT_Pipe_ID = 0.4953;
            public double CT_Transducer_Angle = 45;
            public double CT_STD_Press = 1.01325;
            public double CT_STD_Temp = 15;
            double CT_Min_range_Press;
            double CT_Max_range_Press = 3;
            public double CT_CW_burst_freq = 73;
            public double CT_Re_number_HIGH_limit = 3500;
            public double CT_Re_number_LOW_limit = 2500;
            public double CT_STD_Compressibility_factor = 1;
            public int CT_k_factor_function = 1;
            public double CT_Chirp_Up_Delay = 30473;
            public double CT_Chirp_Dn_Delay = 30258;
            public double CT_CW_Up_Delay = 13424;
            public double CT_CW_Dn_Delay = 13446;
            public double CT_Kinematic_Viscosity = 0.000015;
            public double CT_Actual_Trans_Dist = 0.736500;
            public double CT_CW_Zero_Point_Corr;
            double CT_Calculated_Trans_Dist;
            double CT_CWChirp_Flow_Vel_switch = 15;
            public double CT_Alpha_for_Density_Calc = 1;
            public double CT_Operational_Compressibility_factor = 1;
            public double CT_Calibration_factor = 1;
            public double CT_Calibration_offset;
            public double[] CT_Temp = new double[] {20, 40, 20, 20};
            public double[] CT_Press = new double[] { 1.013, 1.013, 1.013, 3 };
            public double[] CT_Chirp_TT_Up = new double[4];
            public double[] CT_Chirp_TT_Dn = new double[4];
            public double[] CT_CW_TT_Up = new double[4];
            public double[] CT_CW_TT_Dn = new double[4];
            double[] CT_Chirp_TT_t_Up = new double[4];
            double[] CT_Chirp_TT_t_Dn = new double[4];
            double[] CT_CW_TT_t_Up = new double[4];
            double[] CT_CW_TT_t_Dn = new double[4];
            double PI_Actual_Trans_Dist;
            double PI_Calculated_Trans_Dist;
            double PI_Trans_Dist_Used;
            double PI_CW_Period;
            double[] PI_TT_Chirp_Up = new double[2];
            double[] PI_TT_Chirp_Dn = new double[2];
            double[] PI_TT_CW_Up = new double[2];
            double[] PI_TT_CW_Dn = new double[2];
            double[] PI_VoS = new double[]{330, 330};
            double[] PI_Flow_Vel = new double[]{40, 9};
            double[] CAL_CHIRP_TT_TTD_Up = new double[4];
            double[] CAL_CHIRP_TT_TTD_Dn = new double[4];
            double[] CAL_CHIRP_CW_Periods_Up = new double[4];
            double[] CAL_CHIRP_CW_Periods_Dn = new double[4];
            double[] CAL_CW_TT_TTD_Up = new double[4];
            double[] CAL_CW_TT_TTD_Dn = new double[4];
            double[] CAL_CW_Tot_TT_Up = new double[4];
            double[] CAL_CW_Tot_TT_Dn = new double[4];
            double[] CAL_VEL_CHIRP = new double[4];
            double[] CAL_t21up = new double[4];
            double[] CAL_t12down = new double[4];
            uint Total = 20;
            double[] CAL_t12down_cavity = new double[4];
            double[] CAL_t21up_cavity = new double[4];
            double[] CAL_Vraw  = new double[4];
            double[] CAL_Re = new double[4];
            double[] CAL_k = new double[4];
            public double[] CAL_V = new double[4];
            public double[] CAL_Qv = new double[4];
            double[] CAL_VoS = new double[4];
            public double[] CAL_Qm = new double[4];

            double sin_angle;
            double cos_angle;
            double sqr_sin;
            double sqr_cos;
            double tot_cavity;
            double Konst;
            double old_v;
            double old_c;
            double delta_t;
            double kladd;
            double maalt_root;
            double maalt_c;
            double maalt_v;
            int i, j;

            double a_00 = -0.139;
            double a_0 = -0.138666;
            double a_10 = -0.1350025;
            double a_20 = -0.1291002;
            double a_30 = -0.1196266;
            double a_40 = -0.1137678;
            double a_50 = -0.1103291;
            double a_60 = -0.1081491;
            double a_70 = -0.1080831;
            double a_80 = -0.1051644;
            double a_90 = -0.1032354;
            double a_100 = -0.1016326;
            double b_00 = 0.66;
            double b_0 = 0.656185;
            double b_10 = 0.6385651;
            double b_20 = 0.6142927;
            double b_30 = 0.5783224;
            double b_40 = 0.553927;
            double b_50 = 0.5381364;
            double b_60 = 0.5267792;
            double b_70 = 0.5244639;
            double b_80 = 0.5104793;
            double b_90 = 0.5007597;
            double b_100 = 0.4924156;
            double K_Temp;
            double N_Press;
            double T_High;
            double T_Low;
            double a_T;
            double b_T;
            double a_T_High;
            double a_T_Low;
            double b_T_High;
            double b_T_Low;
            double Interpol_T;
            double exp1;
            double exp2;
            double GassConst = 8.31432;
            double GassKonst;
            double Help1;
            double Help2;
            double Help3;
            double Mult1;
            double Mult2;
            double Alpha = 1;
            double Density;
            double Density_S;
            double MolWeight;
            double MolWeight1;
            double GasConst;
            double Gamma;
            double Gamma1;

            /// <summary>
            /// Travel times are in nanoseconds until they are divided by 1e9. Distances are in
            /// metres, and in millimetres once multiplied by 1000.
            /// </summary>
            public void cc()
            {
                //calculate basic values
                sin_angle = Math.Sin(CT_Transducer_Angle * Math.PI / 180);
                cos_angle = Math.Cos(CT_Transducer_Angle * Math.PI / 180);
                sqr_sin = sin_angle * sin_angle;
                sqr_cos = cos_angle * cos_angle;

                if (CT_Pipe_ID > 0)
                {
                    // Path length from the pipe diameter and angle. For example, 0.4953 / sin 45°
                    // ≈ 0.7005 m.
                    CT_Calculated_Trans_Dist = CT_Pipe_ID * 1 / Math.Sin((CT_Transducer_Angle * Math.PI) / 180); //ok
                }
                else
                {
                    CT_Calculated_Trans_Dist = 0;
                }

                // CW period in ns when the frequency is in kHz. For example, 1e6 / 73 ≈ 13699 ns.
                PI_CW_Period = 1000000 / CT_CW_burst_freq; //ok

                PI_Calculated_Trans_Dist = Math.Round(CT_Calculated_Trans_Dist, 6); //ok
                // An actual distance of 10 mm or less counts as not set, and the calculated one is
                // used instead.
                if (CT_Actual_Trans_Dist > 0.010)
                {
                    PI_Actual_Trans_Dist = Math.Round(CT_Actual_Trans_Dist, 5); //ok
                }
                else
                {
                    PI_Actual_Trans_Dist = PI_Calculated_Trans_Dist;
                }

                //find used transducer distance 
                if (PI_Actual_Trans_Dist > 0.010)
                {
                    // The shorter of the actual and calculated distances is used, in millimetres.
                    if (PI_Actual_Trans_Dist > PI_Calculated_Trans_Dist)
                    {
                        PI_Trans_Dist_Used = PI_Calculated_Trans_Dist * 1000; //ok
                    }
                    else
                    {
                        PI_Trans_Dist_Used = PI_Actual_Trans_Dist * 1000; //ok
                    }
                }
                else
                {
                    PI_Trans_Dist_Used = PI_Calculated_Trans_Dist * 1000; //ok
                }

                //Simple calculation of travel time from velocity 
                for (i = 0; i <= 1; i++)
                {
                    // Upstream time = ID / (sin θ · (√(c² − v²·sin²θ) − v·cos θ)), in ns.
                    // Downstream uses + v·cos θ.
                    PI_TT_Chirp_Up[i] = (CT_Pipe_ID / (Math.Sin((CT_Transducer_Angle * Math.PI) / 180)
                                                       *
                                                       (Math.Sqrt(Math.Pow(PI_VoS[i], 2) -
                                                                  Math.Pow(PI_Flow_Vel[i], 2) *
                                                                  Math.Pow(Math.Sin((CT_Transducer_Angle * Math.PI) / 180), 2)) -
                                                        PI_Flow_Vel[i] * Math.Cos((CT_Transducer_Angle * Math.PI) / 180))))*
                                           (Math.Pow(10, 9)); //ok
                    PI_TT_Chirp_Dn[i] = (CT_Pipe_ID / (Math.Sin((CT_Transducer_Angle * Math.PI) / 180)
                                                       *
                                                       (Math.Sqrt(Math.Pow(PI_VoS[i], 2) -
                                                                  Math.Pow(PI_Flow_Vel[i], 2) *
                                                                  Math.Pow(Math.Sin((CT_Transducer_Angle * Math.PI) / 180), 2)) +
                                                        PI_Flow_Vel[i] * Math.Cos((CT_Transducer_Angle * Math.PI) / 180))))*
                                           (Math.Pow(10, 9)); //ok
                    // Above 55 m/s the CW phase time is set to 0.
                    if (PI_Flow_Vel[i] > 55)
                    {
                        PI_TT_CW_Up[i] = 0;
                    }
                    else
                    {
                        // Keeps only the part of the travel time inside one CW period, like a
                        // phase reading. For example, 700000 ns with a 13699 ns period leaves
                        // 700000 − 51·13699 = 1351 ns.
                        PI_TT_CW_Up[i] = PI_TT_Chirp_Up[i] - PI_CW_Period*(Math.Truncate(PI_TT_Chirp_Up[i]/PI_CW_Period));
                        //ok
                    }

                    if (PI_Flow_Vel[i] > 55)
                    {
                        PI_TT_CW_Dn[i] = 0;
                    }
                    else
                    {
                        PI_TT_CW_Dn[i] = PI_TT_Chirp_Dn[i] - PI_CW_Period*(Math.Truncate(PI_TT_Chirp_Dn[i]/PI_CW_Period));
                        //ok
                    }
                }

                //Scaling and chirp zero-point correction
					//first SC4
                if (CT_Chirp_TT_t_Up[0] > 0)
                {
                    CT_Chirp_TT_Up[0] = CT_Chirp_TT_t_Up[0]; //ok
                }
                else
                {
                    CT_Chirp_TT_Up[0] = CT_Chirp_Up_Delay + Math.Truncate(PI_TT_Chirp_Up[0]); //ok
                }

                //CT_Chirp_TT_t_Dn will be 0 if it was not entered in FGMCfgFull file. Also it can be 1e-06.
                //This is to get correct part of CL phase in FGM CC but it is not the case in EMU and LF! 
                if (CT_Chirp_TT_t_Dn[0] > 0)
                {
                    CT_Chirp_TT_Dn[0] = CT_Chirp_TT_t_Dn[0]; //ok
                }
                else
                {
                    CT_Chirp_TT_Dn[0] = CT_Chirp_Dn_Delay + Math.Truncate(PI_TT_Chirp_Dn[0]); //ok
                }

                //CW 	   
                //skipped the check of Lvel1>=16  
                //to avoid negative numbers in calulation
                if (CT_CW_TT_t_Up[0] > 0)
                {
                    CT_CW_TT_Up[0] = CT_CW_TT_t_Up[0];
                }
                else
                {
                    CT_CW_TT_Up[0] = CT_CW_Up_Delay + Math.Truncate(PI_TT_CW_Up[0]);
                }

                // Wraps a CW time that exceeds one period back into the period.
                if (CT_CW_TT_Up[0] > PI_CW_Period)
                {
                    CT_CW_TT_Up[0] = CT_CW_TT_Up[0] - PI_CW_Period;
                }
                //skipped the check of Lvel1>=16  
                //to avoid negative numbers in calulation
                if (CT_CW_TT_t_Dn[0] > 0)
                {
                    CT_CW_TT_Dn[0] = CT_CW_TT_t_Dn[0];
                }
                else
                {
                    CT_CW_TT_Dn[0] = CT_CW_Dn_Delay + Math.Truncate(PI_TT_CW_Dn[0]);
                }

                if (CT_CW_TT_Dn[0] > PI_CW_Period)
                {
                    CT_CW_TT_Dn[0] = CT_CW_TT_Dn[0] - PI_CW_Period; //ok
                }

                //repeat for high velocity
                CT_Chirp_TT_Up[1] = CT_Chirp_TT_Up[0];
                CT_Chirp_TT_Dn[1] = CT_Chirp_TT_Dn[0];
                CT_CW_TT_Up[1] = CT_CW_TT_Up[0];
                CT_CW_TT_Dn[1] = CT_CW_TT_Dn[0];

                //repeat for SC2
					//first SC4
                if (CT_Chirp_TT_t_Up[2] > 0)
                {
                    CT_Chirp_TT_Up[2] = CT_Chirp_TT_t_Up[2]; //ok
                }
                else
                {
                    CT_Chirp_TT_Up[2] = CT_Chirp_Up_Delay + Math.Truncate(PI_TT_Chirp_Up[1]); //ok
                }

                if (CT_Chirp_TT_t_Dn[2] > 0)
                {
                    CT_Chirp_TT_Dn[2] = CT_Chirp_TT_t_Dn[2]; //ok
                }
                else
                {
                    CT_Chirp_TT_Dn[2] = CT_Chirp_Dn_Delay + Math.Truncate(PI_TT_Chirp_Dn[1]); //ok
                }

                //CW 	   
                //skipped the check of Lvel1>=16  
                //to avoid negative numbers in calulation
                if (CT_CW_TT_t_Up[2] > 0)
                {
                    CT_CW_TT_Up[2] = CT_CW_TT_t_Up[2];
                }
                else
                {
                    CT_CW_TT_Up[2] = CT_CW_Up_Delay + Math.Truncate(PI_TT_CW_Up[1]);
                }

                if (CT_CW_TT_Up[2] > PI_CW_Period)
                {
                    CT_CW_TT_Up[2] = CT_CW_TT_Up[2] - PI_CW_Period;
                }

                //skipped the check of Lvel1>=16  
                //to avoid negative numbers in calulation
                if (CT_CW_TT_t_Dn[2] > 0)
                {
                    CT_CW_TT_Dn[2] = CT_CW_TT_t_Dn[2];
                }
                else
                {
                    CT_CW_TT_Dn[2] = CT_CW_Dn_Delay + Math.Truncate(PI_TT_CW_Dn[1]);
                }

                if (CT_CW_TT_Dn[2] > PI_CW_Period)
                {
                    CT_CW_TT_Dn[2] = CT_CW_TT_Dn[2] - PI_CW_Period; //ok
                }

                //repeat for high velocity
                CT_Chirp_TT_Up[3] = CT_Chirp_TT_Up[2];
                CT_Chirp_TT_Dn[3] = CT_Chirp_TT_Dn[2];
                CT_CW_TT_Up[3] = CT_CW_TT_Up[2];
                CT_CW_TT_Dn[3] = CT_CW_TT_Dn[2];

                // to find the travel time 
                // to calculate velocity from travel time
                for (i = 0; i <= 3; i++)
                {
                    CAL_CHIRP_TT_TTD_Up[i] = CT_Chirp_TT_Up[i] - CT_Chirp_Up_Delay; //ok
                    CAL_CHIRP_TT_TTD_Dn[i] = CT_Chirp_TT_Dn[i] - CT_Chirp_Dn_Delay; //ok
                    // Whole CW periods inside the chirp time, rounded to 2 decimals. The integer
                    // part is used below.
                    CAL_CHIRP_CW_Periods_Up[i] = Math.Round(CAL_CHIRP_TT_TTD_Up[i]/PI_CW_Period, 2); //ok
                    CAL_CHIRP_CW_Periods_Dn[i] = Math.Round(CAL_CHIRP_TT_TTD_Dn[i]/PI_CW_Period, 2); //ok

                    // A negative CW time after removing the delay is wrapped forward by one
                    // period.
                    if ((CT_CW_TT_Up[i] - CT_CW_Up_Delay) < 0)
                    {
                        CAL_CW_TT_TTD_Up[i] = (CT_CW_TT_Up[i] - CT_CW_Up_Delay) + PI_CW_Period; //ok
                    }
                    else
                    {
                        CAL_CW_TT_TTD_Up[i] = CT_CW_TT_Up[i] - CT_CW_Up_Delay; //ok
                    }

                    if (CT_CW_TT_Dn[i] - CT_CW_Dn_Delay < 0)
                    {
                        CAL_CW_TT_TTD_Dn[i] = (CT_CW_TT_Dn[i] - CT_CW_Dn_Delay) + PI_CW_Period; //ok
                    }
                    else
                    {
                        CAL_CW_TT_TTD_Dn[i] = CT_CW_TT_Dn[i] - CT_CW_Dn_Delay; //ok
                    }


                    //use CW
                    CAL_CW_Tot_TT_Up[i] =
                        Math.Round(
                            Math.Truncate(CAL_CHIRP_CW_Periods_Up[i])*PI_CW_Period + (CAL_CW_TT_TTD_Up[i])
                            , 0);

                    CAL_CW_Tot_TT_Dn[i] =
                        Math.Round(
                            Math.Truncate(CAL_CHIRP_CW_Periods_Dn[i])*PI_CW_Period + (CAL_CW_TT_TTD_Dn[i])
                            , 0);
                }

                //Determine flow velocity
                for (i = 0; i <= 3; i++)
                {
                    // Chirp-based velocity used only to choose between chirp and CW times. The 1e6
                    // factor reflects the ns units and the distance in mm.
                    CAL_VEL_CHIRP[i] = (((CT_Actual_Trans_Dist*1000)/(2*Math.Cos((CT_Transducer_Angle*Math.PI/180))))*
                                        (CAL_CHIRP_TT_TTD_Up[i] - CAL_CHIRP_TT_TTD_Dn[i])*
                                        (Math.Pow(10, 6)))/
                                       ((CAL_CHIRP_TT_TTD_Up[i])*(CAL_CHIRP_TT_TTD_Dn[i]));
                }

                //Select CW or Chirp based on updated criteria (Mar 2006)   
                //if velocity is higher than 15m/s, use Chirp for velocity calculation
                for (i = 0; i <= 3; i++)
                {
                    // Above the switch velocity (15 by default) the chirp times are used,
                    // otherwise the CW times. The times are converted to seconds.
                    if (CAL_VEL_CHIRP[i] > CT_CWChirp_Flow_Vel_switch)
                    {
                        CAL_t21up[i] = CAL_CHIRP_TT_TTD_Up[i]/Math.Pow(10, 9);
                    }
                    else
                    {
                        CAL_t21up[i] = CAL_CW_Tot_TT_Up[i]/Math.Pow(10, 9);
                    }

                    if (CAL_VEL_CHIRP[i] > CT_CWChirp_Flow_Vel_switch)
                    {
                        CAL_t12down[i] = CAL_CHIRP_TT_TTD_Dn[i]/Math.Pow(10, 9);
                    }
                    else
                    {
                        CAL_t12down[i] = CAL_CW_Tot_TT_Dn[i]/Math.Pow(10, 9);
                    }
                }


                //Compensate for directional cavity
                for (i = 0; i <= 3; i++)
                {
                    CAL_t12down_cavity[i] = CAL_t12down[i]; //ok
                    CAL_t21up_cavity[i] = CAL_t21up[i]; //ok

                    // Cavity compensation runs only when the actual distance exceeds the
                    // calculated one. For up to 20 steps it removes the time spent in the extra
                    // length from both directions, using the latest sound velocity.
                    if (CT_Actual_Trans_Dist > CT_Calculated_Trans_Dist)
                    {
                        tot_cavity = CT_Actual_Trans_Dist - CT_Calculated_Trans_Dist;
                        Total = 20;
                        Konst = CT_Calculated_Trans_Dist/(2*cos_angle);
                        old_v = -100;
                        old_c = -100;

                        for (j = 0; j < Total; j++)
                        {
                            delta_t = CAL_t21up_cavity[i] - CAL_t12down_cavity[i];
                            kladd = Konst/(CAL_t21up_cavity[i]*CAL_t12down_cavity[i]);
                            maalt_root = Math.Sqrt(((CAL_t12down_cavity[i] + CAL_t21up_cavity[i])*
                                                    (CAL_t12down_cavity[i] + CAL_t21up_cavity[i])*sqr_cos) +
                                                   (delta_t*delta_t*sqr_sin));
                            maalt_c = maalt_root*kladd;
                            maalt_v = delta_t*kladd;

                            // The velocity tolerance is 0.05% of the velocity, but at least
                            // 0.00005. The sound-velocity tolerance is fixed at 0.001.
                            kladd = 0.0005*Math.Abs(maalt_v);
                            if (kladd < 0.00005)
                            {
                                kladd = 0.00005;
                            }

                            if ((Math.Abs(old_v - maalt_v) < kladd) && (Math.Abs(old_c - maalt_c) < 0.001))
                            {
                                break;
                            }
                            old_v = maalt_v;
                            old_c = maalt_c;

                            kladd = tot_cavity/maalt_c;

                            CAL_t21up_cavity[i] = CAL_t21up[i] - kladd;
                            CAL_t12down_cavity[i] = CAL_t12down[i] - kladd;
                        }
                    }
                }
                //end cavity compensation

                //Determine raw velocity                          
                for (i = 0; i <= 3; i++)
                {
                    // v = L / (2 cos θ) · (t_up − t_dn) / (t_up · t_dn), with L in mm, hence the
                    // extra 1000.
                    CAL_Vraw[i] = (PI_Trans_Dist_Used/(2*cos_angle))*
                                  ((CAL_t21up_cavity[i] - CAL_t12down_cavity[i])/
                                   ((CAL_t21up_cavity[i])*(CAL_t12down_cavity[i])*1000));
                }

                //Determine Reynolds number  
                for (i = 0; i <= 3; i++)
                {
                    // Re = v·ID/ν, scaled from standard to line conditions by pressure, absolute
                    // temperature and compressibility ratios.
                    CAL_Re[i] = (((((CAL_Vraw[i]*CT_Pipe_ID)/CT_Kinematic_Viscosity)*
                                   (CT_Press[i]/CT_STD_Press))*
                                  ((CT_STD_Temp + 273.15)/(CT_Temp[i] + 273.15)))*
                                 (CT_STD_Compressibility_factor/CT_Operational_Compressibility_factor));
                }

                //Calculate K-factor   
                for (i = 0; i <= 3; i++)
                {
                    switch (CT_k_factor_function)
                    {
                        case (1):
                        {
                            // Formula 1 uses a log polynomial above the high limit and k = 0.75
                            // below the low limit. In between it ramps linearly from 0.75 to the
                            // polynomial's value at the high limit.
                            if (CAL_Re[i] > CT_Re_number_HIGH_limit)
                            {
                                CAL_k[i] = 0.684 + (0.09277*Math.Log10(CAL_Re[i])) -
                                           (0.01064*Math.Log10(CAL_Re[i])*Math.Log10(CAL_Re[i])) +
                                           (0.0004205*Math.Log10(CAL_Re[i])*
                                            Math.Log10(CAL_Re[i])*Math.Log10(CAL_Re[i])); //ok
                            }
                            else if (CAL_Re[i] > CT_Re_number_LOW_limit)
                            {
                                CAL_k[i] = 0.75 +
                                           ((CAL_Re[i] - CT_Re_number_LOW_limit)/
                                            (CT_Re_number_HIGH_limit - CT_Re_number_LOW_limit))*
                                           (0.684 + (0.09277*Math.Log10(CT_Re_number_HIGH_limit)) -
                                            (0.01064*Math.Log10(CT_Re_number_HIGH_limit)*Math.Log10(CT_Re_number_HIGH_limit)) +
                                            (0.0004205*Math.Log10(CT_Re_number_HIGH_limit)*Math.Log10(CT_Re_number_HIGH_limit)*
                                             Math.Log10(CT_Re_number_HIGH_limit)) - 0.75); //ok
                            }
                            else
                            {
                                CAL_k[i] = 0.75; //ok
                            }
                        }
                            break;
                        case (101):
                        {
                            if (CAL_Re[i] <= 1057)
                            {
                                CAL_k[i] = 0.84; //ok
                            }
                            else if (CAL_Re[i] <= 200000)
                            {
                                CAL_k[i] = 0.3714 + (0.2061*Math.Log10(CAL_Re[i])) -
                                           (0.0169*Math.Pow(Math.Log10(CAL_Re[i]), 2)); //ok
                            }
                            else
                            {
                                CAL_k[i] = 0.989; //ok
                            }
                        }
                            break;
                        case (102):
                        {
                            if (CAL_Re[i] <= 3000)
                            {
                                CAL_k[i] = 0.813; //ok
                            }
                            else if (CAL_Re[i] <= 500000)
                            {
                                CAL_k[i] = -0.0816 + (0.3704*Math.Log10(CAL_Re[i])) -
                                           (0.0325*Math.Pow(Math.Log10(CAL_Re[i]), 2)); //ok
                            }
                            else
                            {
                                CAL_k[i] = 0.97376; //ok
                            }
                        }
                            break;
                        case (103):
                        {
                            if (CAL_Re[i] <= 4000)
                            {
                                CAL_k[i] = 0.815; //ok
                            }
                            else if (CAL_Re[i] <= 9251)
                            {
                                CAL_k[i] = 0.815 + (0.201*Math.Log10(CAL_Re[i]/4000)); //ok
                            }
                            else
                            {
                                CAL_k[i] = 0.681 + (0.0678*Math.Log10(CAL_Re[i])) -
                                           (0.00382*Math.Pow(Math.Log10(CAL_Re[i]), 2)); //ok
                            }
                        }
                            break;
                        case (104):
                        {
                            if (CAL_Re[i] <= 3000)
                            {
                                CAL_k[i] = 0.75; //ok
                            }
                            else if (CAL_Re[i] <= 10000)
                            {
                                CAL_k[i] = 0.75 + (0.3825*Math.Log10(CAL_Re[i]/3000)); //ok
                            }
                            else
                            {
                                CAL_k[i] = 0.95; //ok
                            }
                        }
                            break;
                        // An unknown formula number gives k = 0, so V, Qv and Qm all become 0 plus
                        // the offset.
                        default:
                            CAL_k[i] = 0.0; //ok
                            break;
                    }

                    //Apply additional Calbration factor and offset (for future use) 
                    CAL_V[i] = (CAL_Vraw[i]*CAL_k[i]*CT_Calibration_factor) + CT_Calibration_offset;

                    //std volume flow rate
                    CAL_Qv[i] =
                        ((((((((Math.PI*Math.Pow(CT_Pipe_ID, 2))/4)*CAL_V[i])* //apply K and additional cal.values
                             (CT_Press[i]/CT_STD_Press))*
                            ((CT_STD_Temp + 273.15)/(CT_Temp[i] + 273.15)))*
                           (CT_STD_Compressibility_factor/CT_Operational_Compressibility_factor))*
                          3600)); //ok
                }

                //PRESSURE AND TEMPERATURE COMPENSATION
                //Gas density STD and Norsok
                for (i = 0; i <= 3; i++)
                {
                    //Velocity of sound
                    CAL_VoS[i] = ((PI_Trans_Dist_Used*Math.Sqrt(Math.Pow((CAL_t12down_cavity[i] + CAL_t21up_cavity[i]), 2)*
                                                                 Math.Pow(cos_angle, 2) +
                                                                 Math.Pow((CAL_t21up_cavity[i] - CAL_t12down_cavity[i]), 2)*
                                                                 Math.Pow(sin_angle, 2)))/
                                   (2000*(CAL_t12down_cavity[i])*(CAL_t21up_cavity[i])*cos_angle));

                    //interpolate a and b according to temp
                    K_Temp = CT_Temp[i] + 273.15;

                    N_Press = CT_Press[i]*100000;

                    T_Low = 30;
                    T_High = 40;
                    a_T_Low = a_30;
                    a_T_High = a_40;
                    b_T_Low = b_30;
                    b_T_High = b_40;
                    // Picks the 10 °C band of the a/b table that contains the temperature. The
                    // default band is 30–40.
                    if (CT_Temp[i] >= 40)
                    {
                        T_Low = 40;
                        T_High = 50;
                        a_T_Low = a_40;
                        a_T_High = a_50;
                        b_T_Low = b_40;
                        b_T_High = b_50;
                        if (CT_Temp[i] >= 50)
                        {
                            T_Low = 50;
                            T_High = 60;
                            a_T_Low = a_50;
                            a_T_High = a_60;
                            b_T_Low = b_50;
                            b_T_High = b_60;
                            if (CT_Temp[i] >= 60)
                            {
                                T_Low = 60;
                                T_High = 70;
                                a_T_Low = a_60;
                                a_T_High = a_70;
                                b_T_Low = b_60;
                                b_T_High = b_70;
                                if (CT_Temp[i] >= 70)
                                {
                                    T_Low = 70;
                                    T_High = 80;
                                    a_T_Low = a_70;
                                    a_T_High = a_80;
                                    b_T_Low = b_70;
                                    b_T_High = b_80;
                                    if (CT_Temp[i] >= 80)
                                    {
                                        T_Low = 80;
                                        T_High = 90;
                                        a_T_Low = a_80;
                                        a_T_High = a_90;
                                        b_T_Low = b_80;
                                        b_T_High = b_90;
                                        if (CT_Temp[i] >= 90)
                                        {
                                            T_Low = 90;
                                            T_High = 100;
                                            a_T_Low = a_90;
                                            a_T_High = a_100;
                                            b_T_Low = b_90;
                                            b_T_High = b_100;
                                            // At 100 °C and above both ends of the band are the
                                            // 100 °C values, so the interpolation stays constant.
                                            if (CT_Temp[i] >= 100)
                                            {
                                                T_Low = 100;
                                                T_High = 100;
                                                a_T_Low = a_100;
                                                a_T_High = a_100;
                                                b_T_Low = b_100;
                                                b_T_High = b_100;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    else if (CT_Temp[i] < 30)
                    {
                        T_Low = 20;
                        T_High = 30;
                        a_T_Low = a_20;
                        a_T_High = a_30;
                        b_T_Low = b_20;
                        b_T_High = b_30;
                        if (CT_Temp[i] < 20)
                        {
                            T_Low = 10;
                            T_High = 20;
                            a_T_Low = a_10;
                            a_T_High = a_20;
                            b_T_Low = b_10;
                            b_T_High = b_20;
                            if (CT_Temp[i] < 10)
                            {
                                T_Low = 00;
                                T_High = 10;
                                a_T_Low = a_0;
                                a_T_High = a_10;
                                b_T_Low = b_0;
                                b_T_High = b_10;
                                // Below 0 °C the −10…0 band is used and extrapolated for lower
                                // temperatures.
                                if (CT_Temp[i] < 0)
                                {
                                    T_Low = -10;
                                    T_High = 00;
                                    a_T_Low = a_00;
                                    a_T_High = a_0;
                                    b_T_Low = b_00;
                                    b_T_High = b_0;
                                }
                            }
                        }
                    }

                    // Linear interpolation inside the band. For example, at 25 °C the fraction is
                    // 0.5, so a is halfway between a_20 and a_30.
                    Interpol_T = (CT_Temp[i] - T_Low)/10;
                    a_T = a_T_Low + (Interpol_T*(a_T_High - a_T_Low));
                    b_T = b_T_Low + (Interpol_T*(b_T_High - b_T_Low));

                    //P_V_Density
                    exp1 = 1/(1 - a_T);
                    exp2 = exp1*a_T;
                    Help1 = Alpha*Math.Exp(b_T)/(CAL_VoS[i]*CAL_VoS[i]);
                    Help2 = GassConst*K_Temp*1000;
                    Mult1 = Math.Pow(Help1, exp1);
                    Mult2 = Math.Pow(Help2, exp2);
                    Density = N_Press*Mult1*Mult2;
                    Density_S = (Density*CT_Press[i]*CT_STD_Temp)/(K_Temp*CT_STD_Press);

                    //P_V_Molecule_weight
                    Help3 = (GassConst*K_Temp*1000)/(Math.Pow(CAL_VoS[i], 2));
                    Gamma = (Math.Exp(b_T*exp1))*Math.Pow(Help3, exp2);
                    MolWeight = Gamma*Help3;
                    Gamma1 = (Density*Math.Pow(CAL_VoS[i], 2))/N_Press;
                    MolWeight1 = (GassConst*Density*K_Temp*1000)/N_Press;

                    // Qm = V · area · density · 3600, per hour.
                    CAL_Qm[i] = ((CAL_V[i]*((Math.PI*Math.Pow(CT_Pipe_ID, 2))/4))*Density*3600);
                }
            }
        }
        #endregion

        #region Calc Check
        /// <summary>
        /// Loads the meter's own parameters into a new CcFgmParameters. Any block that fails to
        /// read keeps its defaults and clears wasSuccessful.
        /// </summary>
        public static CcFgmParameters GetCCParametersFromFgm(Logger logger, out bool wasSuccessful, out string logText)
        {
            CcFgmParameters ccParameters = new CcFgmParameters();
            logText = "";
            wasSuccessful = true;
            logger.LogLine("Get CC parameters from FGM - start");

            byte[] ret;
            // Six consecutive registers from tbPipeInternalDiameter, in the order assigned below.
            if (ReadCcRegisters("tbPipeInternalDiameter", 6, logger, ref logText, out ret))
            {
                ccParameters.CT_Pipe_ID = BitConverter.ToSingle(ret, 3);
                ccParameters.CT_Actual_Trans_Dist = BitConverter.ToSingle(ret, 7);
                ccParameters.CT_Transducer_Angle = BitConverter.ToSingle(ret, 11);
                ccParameters.CT_Kinematic_Viscosity = BitConverter.ToSingle(ret, 15);
                ccParameters.CT_STD_Compressibility_factor = BitConverter.ToSingle(ret, 19);
                ccParameters.CT_Operational_Compressibility_factor = BitConverter.ToSingle(ret, 23);
            }
            else
                wasSuccessful = false;

            if (ReadCcRegisters("tbusCWfrequency", 1, logger, ref logText, out ret))
            {
                ccParameters.CT_CW_burst_freq = BitConverter.ToSingle(ret, 3);
            }
            else
                wasSuccessful = false;

            if (ReadCcRegisters("iK_FactorFormula", 1, logger, ref logText, out ret))
            {
                ccParameters.CT_k_factor_function = (int)BitConverter.ToSingle(ret, 3);
            }
            else
                wasSuccessful = false;

            if (ReadCcRegisters("tbutchirpdelayup", 11, logger, ref logText, out ret))
            {
                ccParameters.CT_Chirp_Up_Delay = BitConverter.ToSingle(ret, 3);
                ccParameters.CT_Chirp_Dn_Delay = BitConverter.ToSingle(ret, 7);
                ccParameters.CT_CW_Up_Delay = BitConverter.ToSingle(ret, 11);
                ccParameters.CT_CW_Dn_Delay = BitConverter.ToSingle(ret, 15);
                ccParameters.CT_CW_Zero_Point_Corr = BitConverter.ToSingle(ret, 19);
                ccParameters.CT_Alpha_for_Density_Calc = BitConverter.ToSingle(ret, 23);
                ccParameters.CT_STD_Temp = BitConverter.ToSingle(ret, 27);
                ccParameters.CT_STD_Press = BitConverter.ToSingle(ret, 31);
                ccParameters.CT_Calibration_factor = BitConverter.ToSingle(ret, 35);
                ccParameters.CT_Re_number_HIGH_limit = BitConverter.ToSingle(ret, 39);
                ccParameters.CT_Re_number_LOW_limit = BitConverter.ToSingle(ret, 43);
            }
            else
                wasSuccessful = false;

            if (ReadCcRegisters("tbmwcfirstrangeb", 1, logger, ref logText, out ret))
            {
                ccParameters.CT_Calibration_offset = BitConverter.ToSingle(ret, 3);
            }
            else
                wasSuccessful = false;

            logger.LogLine("Get CC parameters from FGM - end");
            return ccParameters;
        }

        /// <summary>
        /// Returns false when the reply is shorter than the 4·n + 5 bytes a full read needs. ret is
        /// still set.
        /// </summary>
        private static bool ReadCcRegisters(string startRegister, int numberOfRegisters, Logger logger, ref string logText, out byte[] ret)
        {
            string message = string.Format("Try to read {0} registers, start register: {1}", numberOfRegisters, startRegister);
            logger.LogLine(message);
            logText += message;
            string cmdStr = CommsManager.Instance.GetModbuxCmdPfx(startRegister, 3, numberOfRegisters, -1);
            CommsManager.Instance.WriteRead(cmdStr, numberOfRegisters * 4 + 5, out ret);
            return ret.Length >= numberOfRegisters * 4 + 5;
        }

        /// <summary>
        /// For sets 3 down to 0: writes the four times plus pressure and temperature to the meter,
        /// verifies them, then polls the meter's flows until all three are within acceptedDeviation
        /// percent of the model. The result is that of the last set processed, set 0.
        /// </summary>
        internal static void DoFirstStage(CcFgmParameters ccParameters, CalcCheck calcCheck, Logger logger, out bool wasSuccessful, out string logText, float acceptedDeviation = 0.1f)
        {
            bool wasSuccess;
            int counter = 0;
            
            wasSuccessful = true;
            logText = "";
            for (int i = 3; i >= 0; i--)
            {
                wasSuccessful = true;
                string cmdStr = "";
                byte[] saveData;
                int numberOfTries = 0;
                float[] dataToWrite = new float[7];
                dataToWrite[0] = (float)(ccParameters.CT_Chirp_TT_Up[i]);
                dataToWrite[1] = (float)(ccParameters.CT_Chirp_TT_Dn[i]);
                dataToWrite[2] = (float)(ccParameters.CT_CW_TT_Up[i]);
                dataToWrite[3] = (float)(ccParameters.CT_CW_TT_Dn[i]);
                dataToWrite[4] = (float)(ccParameters.CT_Press[i]);
                dataToWrite[5] = (float)(ccParameters.CT_Temp[i]);
                // The seventh register is always written as 1. Only the first six are read back
                // and compared.
                dataToWrite[6] = (float)1;

                logText += string.Format("Calculation check - {0} set of data", i + 1);
                logger.LogLine(string.Format("Calculation check - {0} set of data:\n", i + 1) +
                               string.Format("Chirp_up: {0}\n", dataToWrite[0]) + 
                               string.Format("Chirp_dn: {0}\n", dataToWrite[1]) + 
                               string.Format("CW_up: {0}\n", dataToWrite[2]) + 
                               string.Format("CW_dn: {0}\n", dataToWrite[3]) + 
                               string.Format("Press: {0}\n", dataToWrite[4]) +
                               string.Format("Temp: {0}\n", dataToWrite[5]));

                logger.LogLine("Save CC parameters to FGM");
                do
                {
                    //write to common registers
                    cmdStr = CommsManager.Instance.GetModbuxCmdManual("tbchirpmeasup", 16, 7, dataToWrite);
                    CommsManager.Instance.WriteRead(cmdStr, 8, out saveData);
                    System.Threading.Thread.Sleep(500);
                    numberOfTries++;
                } while ((saveData.Length < 2 || saveData[1] != 0x10) && numberOfTries < 5);

                logger.LogLine("Check if CC parameters saved correctly");
                //verify if is solid
                numberOfTries = 0;
                bool CheckDataEqual = false;
                do
                {
                    cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbchirpmeasup", 3, 6, -1);

                    var bytesToRead = 1 + 1 + 1 + (6 * 4) + 2;
                    CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out saveData);
                    System.Threading.Thread.Sleep(500);
                    if (saveData.Length >= bytesToRead)
                    {
                        CheckDataEqual = true;
                        for (int j = 0; j < 6; j++)
                        {
                            if (BitConverter.ToSingle(saveData,3 + j*4) == dataToWrite[j])
                            {
                                CheckDataEqual = CheckDataEqual;
                            }
                            else
                            {
                                CheckDataEqual = false;
                            }
                        }
                        wasSuccessful = wasSuccessful && CheckDataEqual;
                    }
                    else
                    {
                        wasSuccessful = false;
                    }
                    numberOfTries++;
                } while (saveData[1] != 0x03 && numberOfTries < 5);
                logger.LogLine(string.Format("Data saved correctly: {0}", CheckDataEqual));
                
                // The progress bar advances twice per set, so it reaches 8 after four sets.
                counter++;
                calcCheck.SetFirstStageProgressBarValue(counter);
                logger.LogLine("check calculated values with FGM values");

                bool areResultsAcceptable = false; //(|calc - read|/calc) < 0.1 -- is result ok
                float readStdVolFlow = 0;
                float readMassFlow = 0;
                float readVelocity = 0;

                do
                {
                    System.Threading.Thread.Sleep(2000);
                    //Read values
                    cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 4, -1);
                    var bytesToRead = 1 + 1 + 1 + (4 * 4) + 2;
                    CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out saveData);
                    System.Threading.Thread.Sleep(500);
                    if (saveData.Length >= bytesToRead)
                    {
                        wasSuccess = true;
                        readStdVolFlow = BitConverter.ToSingle(saveData, 3);
                        // The block read from tbStdVolumeFlow has std volume flow in slot 0, mass
                        // flow in slot 2 and velocity in slot 3.
                        readMassFlow = BitConverter.ToSingle(saveData, (3 + 8));
                        readVelocity = BitConverter.ToSingle(saveData, (3 + 12));
                        wasSuccessful = wasSuccessful && wasSuccess;
                    }
                    else
                        wasSuccessful = false;

                    //Check if values are ok
                    areResultsAcceptable = (100 * Math.Abs(ccParameters.CAL_V[i] - readVelocity) / ccParameters.CAL_V[i] < acceptedDeviation) &&
                                           (100 * Math.Abs(ccParameters.CAL_Qv[i] - readStdVolFlow) / ccParameters.CAL_Qv[i] < acceptedDeviation) &&
                                          (100 * Math.Abs(ccParameters.CAL_Qm[i] - readMassFlow) / ccParameters.CAL_Qm[i] < acceptedDeviation);
                    wasSuccessful = areResultsAcceptable;
                    numberOfTries++;
                } while (!wasSuccessful && numberOfTries < 10);

                logger.LogLine(string.Format("Are results acceptable: {0}\n", areResultsAcceptable) +
                               string.Format("accepted deviation: {0}%\n", acceptedDeviation) + 
                               string.Format("calculated velocity: {0}\tread from FGM: {1}\n", ccParameters.CAL_V[i], readVelocity) + 
                               string.Format("calculated stdVolFlow: {0}\tread from FGM: {1}\n", ccParameters.CAL_Qv[i], readStdVolFlow) + 
                               string.Format("calculated massFlow: {0}\tread from FGM: {1}", ccParameters.CAL_Qm[i], readMassFlow));
                counter++;
                calcCheck.SetFirstStageProgressBarValue(counter);
            }
        }

        /// <summary>
        /// Single-set version of DoFirstStage for set 3 only, with the same write, verify and
        /// deviation steps.
        /// </summary>
        internal static void SetAndCheckCalcCheckParameters(CcFgmParameters ccParameters, Logger logger, out bool wasSuccessful, out string logText, float acceptedDeviation = 0.1f)
        {
            bool CheckDataEqual = false;
            wasSuccessful = true;
            logText = "";
            string cmdStr = "";
            byte[] saveData;
            int numberOfTries = 0;
            bool wasSuccess;
            int i = 3;
            float[] dataToWrite = new float[7];
            dataToWrite[0] = (float)(ccParameters.CT_Chirp_TT_Up[i]);
            dataToWrite[1] = (float)(ccParameters.CT_Chirp_TT_Dn[i]);
            dataToWrite[2] = (float)(ccParameters.CT_CW_TT_Up[i]);
            dataToWrite[3] = (float)(ccParameters.CT_CW_TT_Dn[i]);
            dataToWrite[4] = (float)(ccParameters.CT_Press[i]);
            dataToWrite[5] = (float)(ccParameters.CT_Temp[i]);
            dataToWrite[6] = 1;

            logText += string.Format("Calculation check - {0} set of data", i + 1);
            logger.LogLine(string.Format("Calculation check - {0} set of data:\n", i + 1) +
                           string.Format("Chirp_up: {0}\n", dataToWrite[0]) +
                           string.Format("Chirp_dn: {0}\n", dataToWrite[1]) +
                           string.Format("CW_up: {0}\n", dataToWrite[2]) +
                           string.Format("CW_dn: {0}\n", dataToWrite[3]) +
                           string.Format("Press: {0}\n", dataToWrite[4]) +
                           string.Format("Temp: {0}\n", dataToWrite[5]));

            logger.LogLine("Save CC parameters to FGM");
            do
            {
                //write to common registers
                cmdStr = CommsManager.Instance.GetModbuxCmdManual("tbchirpmeasup", 16, 7, dataToWrite);
                CommsManager.Instance.WriteRead(cmdStr, 8, out saveData);
                System.Threading.Thread.Sleep(500);
                numberOfTries++;
            } while (saveData[1] != 0x10 && numberOfTries < 5);

            //verify if is solid
            numberOfTries = 0;
            do
            {
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbchirpmeasup", 3, 6, -1);

                var bytesToRead = 1 + 1 + 1 + (6 * 4) + 2;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out saveData);
                System.Threading.Thread.Sleep(500);
                if (saveData.Length >= bytesToRead)
                {
                    CheckDataEqual = true;
                    for (int j = 0; j < 6; j++)
                    {
                        if (BitConverter.ToSingle(saveData, 3 + (j * 4)) == dataToWrite[j])
                        {
                            CheckDataEqual = CheckDataEqual;
                        }
                        else
                        {
                            CheckDataEqual = false;
                        }
                    }
                    wasSuccessful = wasSuccessful && CheckDataEqual;
                }
                else
                {
                    wasSuccessful = false;
                }
                numberOfTries++;
            } while (saveData[1] != 0x03 && numberOfTries < 5);
            logger.LogLine(string.Format("Data saved correctly: {0}", CheckDataEqual));

            logger.LogLine("check calculated values with FGM values");
            bool areResultsAcceptable = false;
            float readStdVolFlow = 0;
            float readMassFlow = 0;
            float readVelocity = 0;

            do
            {
                System.Threading.Thread.Sleep(2000);
                //Read values
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 4, -1);
                var bytesToRead = 1 + 1 + 1 + (4 * 4) + 2;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out saveData);
                System.Threading.Thread.Sleep(500);
                if (saveData.Length >= bytesToRead)
                {
                    wasSuccess = true;
                    readStdVolFlow = BitConverter.ToSingle(saveData, 3);
                    readMassFlow = BitConverter.ToSingle(saveData, (3 + 8));
                    readVelocity = BitConverter.ToSingle(saveData, (3 + 12));
                    wasSuccessful = wasSuccessful && wasSuccess;
                }
                else
                    wasSuccessful = false;

                //Check if values are ok
                areResultsAcceptable = (100 * Math.Abs(ccParameters.CAL_V[i] - readVelocity) / ccParameters.CAL_V[i] < acceptedDeviation) &&
                                       (100 * Math.Abs(ccParameters.CAL_Qv[i] - readStdVolFlow) / ccParameters.CAL_Qv[i] < acceptedDeviation) &&
                                      (100 * Math.Abs(ccParameters.CAL_Qm[i] - readMassFlow) / ccParameters.CAL_Qm[i] < acceptedDeviation);
                wasSuccessful = areResultsAcceptable;
                numberOfTries++;
            } while (!wasSuccessful && numberOfTries < 10);

            logger.LogLine(string.Format("Are results acceptable: {0}\n", areResultsAcceptable) +
                           string.Format("accepted deviation: {0}%\n", acceptedDeviation) + 
                           string.Format("calculated velocity: {0}\tread from FGM: {1}\n", ccParameters.CAL_V[i], readVelocity) + 
                           string.Format("calculated stdVolFlow: {0}\tread from FGM: {1}\n", ccParameters.CAL_Qv[i], readStdVolFlow) + 
                           string.Format("calculated massFlow: {0}\tread from FGM: {1}", ccParameters.CAL_Qm[i], readMassFlow));
        }

        /// <summary>
        /// Reads the totalizers, waits timeMinutes, then reads them again until the average flow
        /// since the start matches the model's set 3 within acceptedDeviation percent. For example,
        /// +1000 over 0.5 h gives 2000 per hour.
        /// </summary>
        internal static void TotalizersCheck(CcFgmParameters ccParameters, int timeMinutes, Logger logger, out bool wasSuccessful, out string logText, float acceptedDeviation = 0.1f)
        {
            wasSuccessful = true;
            logText = "";
            bool wasSuccess;

            float totStartStdVol = 0;
            float totStartMass = 0;
            string totStartStdVolStr = "";
            string totStartMassStr = "";
            DateTime startTimeDate = DateTime.MinValue;


            float totEndStdVol = 0;
            float totEndMass = 0;
            string totEndStdVolStr = "";
            string totEndMassStr = "";
            DateTime endTimeDate = DateTime.MinValue;

            string cmdStr = "";
            int numberOfTries = 0;
            byte[] returnData;

            //Read start data
            do
            {
                System.Threading.Thread.Sleep(2000);
                //Read values
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
                var bytesToRead = 1 + 1 + 1 + (6 * 4) + 2;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out returnData);
                System.Threading.Thread.Sleep(2000);
                if (returnData.Length >= bytesToRead)
                {
                    float stdVolLSB = BitConverter.ToSingle(returnData, (3));
                    // In this 6-register block, slots 0 and 3 make up the std volume totalizer,
                    // and slots 2 and 5 the mass totalizer.
                    float stdVolMSB = BitConverter.ToSingle(returnData, (3 + 3 * 4));
                    totStartStdVolStr = RegisterValueConverter.GetTotalizerValue(stdVolLSB, stdVolMSB);
                    // On a parse failure the start total becomes 0, which inflates the computed
                    // flow.
                    float.TryParse(totStartStdVolStr, out totStartStdVol);
                    float massLSB = BitConverter.ToSingle(returnData, (3 + 2 * 4));
                    float massMSB = BitConverter.ToSingle(returnData, (3 + 5 * 4));
                    totStartMassStr = RegisterValueConverter.GetTotalizerValue(massLSB, massMSB);
                    float.TryParse(totStartMassStr, out totStartMass);

                    startTimeDate = DateTime.UtcNow;
                    wasSuccess = true;
                    wasSuccessful = wasSuccessful && wasSuccess;
                }
                else
                    wasSuccessful = false;
                numberOfTries++;
            } while ((returnData.Length < 2 || returnData[1] != 0x03) && numberOfTries < 20);
            logger.LogLine(string.Format("Save start data:\n") +
                            string.Format("Time: {0}\n", startTimeDate) +
                            "Std Vol Totalizer: " + totStartStdVolStr + "\n" +
                            "Mass Totalizer: " + totStartMassStr);

            //wait some time
            logger.LogLine(string.Format("Wait {0} minutes", timeMinutes));
            // The wait starts from the time of the last read of the start data.
            while ((DateTime.UtcNow - startTimeDate).TotalMinutes < timeMinutes)
            {
                System.Threading.Thread.Sleep(1000);
            }

            //Read end data
            numberOfTries = 0;
            float ccStdVolFlow = float.NaN;
            float ccMassFlow = float.NaN;
            float readStdVolFlow = float.NaN;
            float readMassFlow = float.NaN;
            do
            {
                System.Threading.Thread.Sleep(5000);
                //Read values
                cmdStr = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
                var bytesToRead = 1 + 1 + 1 + (6 * 4) + 2;
                CommsManager.Instance.WriteRead(cmdStr, bytesToRead, out returnData);
                System.Threading.Thread.Sleep(200);
                if (returnData.Length >= bytesToRead)
                {
                    float stdVolLSB = BitConverter.ToSingle(returnData, (3));
                    float stdVolMSB = BitConverter.ToSingle(returnData, (3 + 3 * 4));
                    totEndStdVolStr = RegisterValueConverter.GetTotalizerValue(stdVolLSB, stdVolMSB);
                    float.TryParse(totEndStdVolStr, out totEndStdVol);
                    float massLSB = BitConverter.ToSingle(returnData, (3 + 2 * 4));
                    float massMSB = BitConverter.ToSingle(returnData, (3 + 5 * 4));
                    totEndMassStr = RegisterValueConverter.GetTotalizerValue(massLSB, massMSB);
                    float.TryParse(totEndMassStr, out totEndMass);
                    
                    endTimeDate = DateTime.UtcNow;

                    wasSuccessful = true;
                }
                else
                    wasSuccessful = false;
                if (wasSuccessful)
                {
                    var time = endTimeDate - startTimeDate;
                    readStdVolFlow = (totEndStdVol - totStartStdVol) / (float)time.TotalHours;
                    readMassFlow = (totEndMass - totStartMass) / (float)time.TotalHours;

                    ccStdVolFlow = (float) ccParameters.CAL_Qv[3];
                    ccMassFlow = (float)ccParameters.CAL_Qm[3];

                    var isDeviationStdOk = (100 * Math.Abs(ccStdVolFlow - readStdVolFlow) / ccStdVolFlow < acceptedDeviation);
                    var isDeviationMassOk = (100 * Math.Abs(ccMassFlow - readMassFlow) / ccMassFlow < acceptedDeviation);
                    if ((isDeviationStdOk) && (isDeviationMassOk))
                    {
                        wasSuccessful = true;
                    }
                    else
                    {
                        wasSuccessful = false;
                    }
                }
                else
                {
                    wasSuccessful = false;
                }
                numberOfTries++;
            } while (numberOfTries < 20 && !wasSuccessful);
            logger.LogLine(string.Format("Read end data:\n") +
                           string.Format("Time: {0}\n", endTimeDate) +
                           "Std Vol Totalizer: " + totEndStdVolStr + "\n" +
                           "Mass Totalizer: " + totEndMassStr + "\n\nCalculated flow values:" + 
                           string.Format("Qv: {0}\n", ccStdVolFlow) + 
                           string.Format("Qm: {0}\n", ccMassFlow) +
                           "Measured flow values:\n" + 
                           string.Format("Qv: {0}\n", readStdVolFlow) + 
                           string.Format("Qm: {0}", readMassFlow));
        }

        #endregion

        #region Help functions
        /// <summary>
        /// Passes when f1 is at least acceptedRatioPerc percent of f2 and f2 at least
        /// acceptedRatioPerc percent of f1. With the default 99.8, 99.9 against 100 gives 99.9% and
        /// passes, 100.1 against 100 gives 100.1% and passes, 0.5 against 1 gives 50% and fails,
        /// and 2 against 1 gives 200% and fails.
        /// </summary>
        public static bool areEqual(Logger logger, float f1, float f2, float acceptedRatioPerc = 99.8f)
        {
            bool result;
            float ratio = (f1 / f2) * 100;
            // 0/0 gives NaN. Swapping the operands still gives NaN, the comparison below is then
            // false, and the Equals fallback is what accepts two zeros.
            if (float.IsNaN(ratio)) // "NaN" means that f1 = f2 = 0  
            {
                ratio = (f2 / f1) * 100;
            }
            if (ratio >= acceptedRatioPerc && ratio <= 10000 / acceptedRatioPerc)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            if (!result)
            {
                // Exact equality is the last chance. It catches the cases where the ratio is
                // meaningless, such as both values being zero, or a negative f2 against an equal
                // f1, which gives a ratio of 100 that already passes.
                result = Equals(f1, f2);
                if (result)
                {
                    logger.LogLine(string.Format("Are {0} and {1} equal: {2}", f1, f2, result));
                }
                else
                {
                    logger.LogLine(string.Format("Is {0} and {1} ratio(f1/f2={2}%) accepted(min. ratio: {3}%): {4}", f1, f2, ratio, acceptedRatioPerc, result));
                }
            }
            else
            {
                logger.LogLine(string.Format("Is {0} and {1} ratio(f1/f2={2}%) accepted(min. ratio: {3}%): {4}", f1, f2, ratio, acceptedRatioPerc, result));
            }
            return result;
        }

        public static void TrytoOpenCOMPort(Logger logger, CommsManager comport, out bool wasSuccessful, out string logText)
        {
            logText = "";

            // Accepts only names that contain "COM". An already open port counts as success
            // without reopening.
            if (string.IsNullOrEmpty(comport.PortName))
            {
                logText += "COM port is not chosen, choose COM port\n";
                logger.LogLine("COM port is not chosen, choose COM port");
                wasSuccessful = false;
                return;
            }

            if (comport.PortName.Contains("COM") == false)
            {
                logText += "COM port is not chosen, choose COM port\n";
                logger.LogLine("COM port is not chosen, choose COM port");
                wasSuccessful = false;
                return;
            }

            bool isPortOpen = comport.IsComPortOpen();
            if (isPortOpen)
            {
                logText += "Is port open: " + isPortOpen + "\n";
                logger.LogLine("Is port open: " + isPortOpen);
                wasSuccessful = true;
                return;
            }
            logText += "Is port open: " + isPortOpen + "\n";
            logger.LogLine("Is port open: " + isPortOpen);
            logText += "Try to open chosen COM port\n";
            logger.LogLine("Try to open chosen COM port");
            if (comport.OpenPort(true))
            {
                logText += "It was possible to open COM port\n";
                logger.LogLine("It was possible to open COM port");
                wasSuccessful = true;
                return;
            }
            logText += "It was NOT possible to open COM port\n";
            logger.LogLine("It was NOT possible to open COM port");
            wasSuccessful = false;
        }

        /// <summary>
        /// Reads one float register from the meter or, with mode "calbox", from the calibration
        /// box. Returns NaN when all tries fail. Every try, including a successful one, is followed
        /// by the pause.
        /// </summary>
        public static float ReadRegisterValue(string registerToRead, Logger logger, out bool wasSuccessful, out string logText, string mode = "fgm", int numberOfTries =10, int timeBetweenTriesMiliseconds = 1000) //mode = "fgm" or mode = "calbox"
        {
            logText = "";
            wasSuccessful = false;

            logText += "Try to read register " + registerToRead + " from " + mode;
            logger.LogLine("Try to read register " + registerToRead + " " + mode);

            CommsManager comStation;
            if (mode == "calbox")
            {
                comStation = CommsManager.InstanceCalBox;
            }
            else
            {
                comStation = CommsManager.Instance;
            }
            bool wasSuccess;
            float data1 = float.NaN;
            string cmdStr;
            int numberOfTry = 0;

            do
            {
                cmdStr = comStation.GetModbuxCmdPfx(registerToRead, 3, 1, -1);

                int bytesToRead = 1 + 1 + 1 + 1 * 4 + 2;

                byte[] saveData;
                comStation.WriteRead(cmdStr, bytesToRead, out saveData);
                if (saveData.Length >= bytesToRead)
                {
                    data1 = BitConverter.ToSingle(saveData, (3));
                    logger.LogLine(string.Format("Register {0} was read correctly from {1}. Value: {2}", comStation.Cmd.ModbusCmd[registerToRead], mode, data1));
                    wasSuccess = true;
                    logText += string.Format("Register: {0} value: {1}", registerToRead, data1);
                    logger.LogLine(string.Format("Register: {0} value: {1}", registerToRead, data1));
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(timeBetweenTriesMiliseconds);
                numberOfTry++;
            } while (!wasSuccess && numberOfTry < numberOfTries);
            wasSuccessful = wasSuccess;
            return data1;
        }

        /// <summary>
        /// Multi-register form of ReadRegisterValue. Entries stay NaN when no complete reply
        /// arrives.
        /// </summary>
        public static float[] ReadRegisterValues(string startRegisterToRead, int numberOfRegisters, Logger logger,
            out bool wasSuccessful, out string logText, string mode = "fgm", int numberOfTries = 10,
            int timeBetweenTriesMiliseconds = 1000)
        {
            wasSuccessful = false;
            logText = "";

            logText += string.Format("Try to read {0}, start from register {1}", numberOfRegisters, startRegisterToRead);
            logger.LogLine("Try to read register " + startRegisterToRead);

            CommsManager comStation;
            if (mode == "calbox")
            {
                comStation = CommsManager.InstanceCalBox;
            }
            else
            {
                comStation = CommsManager.Instance;
            }
            bool wasSuccess;
            var data = Enumerable.Repeat(float.NaN, numberOfRegisters).ToArray();
            string cmdStr;
            int numberOfTry = 0;

            do
            {
                cmdStr = comStation.GetModbuxCmdPfx(startRegisterToRead, 3, numberOfRegisters, -1);

                int bytesToRead = 1 + 1 + 1 + numberOfRegisters * 4 + 2;

                byte[] saveData;
                comStation.WriteRead(cmdStr, bytesToRead, out saveData);
                if (saveData.Length >= bytesToRead)
                {
                    string text = "";
                    for (int i = 0; i < numberOfRegisters; i++)
                    {
                        data[i] = BitConverter.ToSingle(saveData, 3 + i * 4);
                        text += string.Format("\n{0}", data[i]);

                    }
                    logger.LogLine(string.Format("Registers start from: {0} was read correctly from FGM. Values: {1}", comStation.Cmd.ModbusCmd[startRegisterToRead], text));
                    wasSuccess = true;
                }
                else
                    wasSuccess = false;
                System.Threading.Thread.Sleep(timeBetweenTriesMiliseconds);
                numberOfTry++;
            } while (!wasSuccess && numberOfTry < numberOfTries);
            wasSuccessful = wasSuccess;
            return data;
        }




        /// <summary>
        /// Writes the floats with function 16, then reads them back with function 3 and compares
        /// them exactly. Replies shorter than 3 bytes are treated as function code 0, so those
        /// steps are retried.
        /// </summary>
        internal static void WriteAndCheckRegisters(string startRegisterToRead, int numberOfRegisters, float[] dataToWrite, Logger logger, out bool wasSuccessful, out string logText, CommsManager comport, int numberOfTries = 20, int timeBetweenTriesMiliseconds = 250)
        {
            logger.LogLine("Write and check registers");
            logger.LogLine("Start register: " + startRegisterToRead);
            logger.LogLine(string.Format("Number of registers: {0}", numberOfRegisters));
            string text = "Data to write: ";
            for (int i = 0; i < dataToWrite.Length; i++)
            {
                text = string.Format("{0}{1}; ", text, dataToWrite[i]);
            }
            logger.LogLine(text);
            logger.LogLine("Comport: " + comport.PortName);

            bool wasSuccess;
            wasSuccessful = true;
            logText = "";
            string cmdStr = "";
            byte[] saveData = new byte[2];
            int numberOfTry = 0;
            byte functionCode;
            do
            {
                cmdStr = comport.GetModbuxCmdManual(startRegisterToRead, 16, numberOfRegisters, dataToWrite);
                logger.LogLine("Modbus frame: " + cmdStr);
                comport.WriteRead(cmdStr, 1 + 2 + 1 + 1 * 2 + 2, out saveData);
                text = "Answer: ";
                for (int i = 0; i < saveData.Length; i++)
                {
                    text = string.Format("{0}{1} ", text, saveData[i]);
                }
                logger.LogLine(text);
                System.Threading.Thread.Sleep(timeBetweenTriesMiliseconds);
                numberOfTry++;
                functionCode = saveData.Length < 3 ? (byte)0 : saveData[1];
            } while (functionCode != 0x10 && numberOfTry < numberOfTries);

            numberOfTry = 0;
            do
            {
                cmdStr = comport.GetModbuxCmdPfx(startRegisterToRead, 3, numberOfRegisters, -1);
                logger.LogLine("Modbus frame: " + cmdStr);
                comport.WriteRead(cmdStr, 1 + 1 + 1 + numberOfRegisters * 4 + 2, out saveData);
                text = "Answer: ";
                for (int i = 0; i < saveData.Length; i++)
                {
                    text = string.Format("{0}{1} ", text, saveData[i]);
                }
                logger.LogLine(text);
                System.Threading.Thread.Sleep(timeBetweenTriesMiliseconds);
                // The read-back must hold every register: 4·n data bytes plus 3 header bytes and 2
                // CRC bytes.
                if (saveData.Length >= numberOfRegisters*4 + (3 + 2)) 
                {
                    wasSuccess = true;
                    for (int i = 0; i < numberOfRegisters; i++)
                    {
                        var value1 = dataToWrite[i];
                        var value2 = BitConverter.ToSingle(saveData, i * 4 + 3);
                        if (value2 == value1)
                        {
                            logger.LogLine(string.Format("Is read value({0}) the same as written value({1}): true", value2, value1));
                            wasSuccess = wasSuccess && true;
                        }
                        else
                        {
                            logger.LogLine(string.Format("Is read value({0}) the same as written value({1}): false", value2, value1));
                            wasSuccess = false;
                        }
                    }
                    wasSuccessful = wasSuccess;
                }
                else
                    wasSuccessful = false;
                numberOfTry++;
                functionCode = saveData.Length < 3 ? (byte)0 : saveData[1];
            } while (functionCode != 0x03 && numberOfTry < numberOfTries);
            logger.LogLine(string.Format("Is write and check registers successful: {0}", wasSuccessful));
        }

        #endregion
    }
}
