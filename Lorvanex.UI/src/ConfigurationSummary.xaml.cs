/*
 * Reads one measuring system's configuration values, and optionally a second system's, from a
 * connected device and copies each value as text into properties on `MainWindow._MainWindow.arc`.
 * `Refresh` picks the thread: either a `BackgroundWorker` or the caller's own thread. It then runs
 * `RefreshSystem1` and, only when the second system is visible, `RefreshSystem2`. Each of those
 * methods brackets a fixed series of register reads between `AnalyzeComStart` and `AnalyzeComEnd`
 * on the shared `CommsManager.Instance`. Each read is a command built for a start address and
 * register count, a `WriteRead` call, a length check, and float decoding at fixed byte offsets.
 * Every read sits in its own try/catch that logs through the per-instance `logger`, so a failed
 * read skips only its own fields.
 */
using Lorvanex.UI.Helpers;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Lógica de interacción para ConfigurationSummary.xaml
    /// </summary>
    public partial class ConfigurationSummary : UserControl
    {
        /// <summary>
        /// Created once per control in the constructor, so every exception this control logs goes
        /// to the single file named at construction time.
        /// </summary>
        Logger logger;
        /// <summary>
        /// Field initializers run before the constructor body, so this path is set by the time the
        /// constructor builds the logger. Assigning a new folder later does not move that logger.
        /// The trailing backslash lets the file name be appended directly.
        /// </summary>
        public string outputFolder = FileHelper.AssemblyDirectory + "\\_Logs\\";

        /// <summary>
        /// `InitializeComponent` must run first. It creates the named grid elements
        /// (`CsSerialNumber`, `CsTagNumber` and so on) that `RefreshSystem1` later changes through
        /// the dispatcher.
        /// </summary>
        public ConfigurationSummary()
        {
            InitializeComponent();
            // The format gives the date as `yyyyMMdd`, then `hh` (12-hour clock), minutes, seconds
            // and the `tt` AM/PM designator. Two controls created in the same second get the same
            // file name. Because `String.Format` is called without a provider, the designator text
            // follows the current culture.
            logger = new Logger(outputFolder + String.Format("log_{0:yyyyMMdd_hhmmsstt}.txt", DateTime.Now));

        }

        /// <summary>
        /// With `withBackgroundWorker` set, `Refresh` returns right away and the reads run on a
        /// thread-pool thread. Otherwise the reads block the caller until they finish. Either way,
        /// `RefreshSystem2` runs after `RefreshSystem1` has completed and only if `System2Visible`
        /// is exactly `Visibility.Visible`. `Hidden` and `Collapsed` both skip it.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                // Only `DoWork` is attached. No completion or progress handler is used, because
                // both refresh methods catch their own exceptions and nothing is passed back.
                using (BackgroundWorker bw = new BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        RefreshSystem1();

                        // The visibility is tested after system 1 has been read, so its value at
                        // that moment decides whether the second set of reads happens.
                        if (MainWindow._MainWindow.arc.System2Visible == System.Windows.Visibility.Visible)
                            RefreshSystem2();
                    };
                    // `RunWorkerAsync` queues `DoWork` and returns immediately. The two reads then
                    // run in sequence on the worker thread while the caller continues.
                    bw.RunWorkerAsync();
                }
            }
            else
            {
                // This synchronous path performs the same two steps in the same order as the
                // worker lambda. If either path changes, the other should be kept in step.
                RefreshSystem1();
                if (MainWindow._MainWindow.arc.System2Visible == System.Windows.Visibility.Visible)
                    RefreshSystem2();
            }
        }

        /// <summary>
        /// Runs 14 independent read blocks in a fixed order. Each one writes only its own
        /// properties, and only when the response reaches the expected length. A failed or short
        /// read leaves those properties at their previous values and moves on to the next block.
        /// After `AnalyzeComEnd`, the method switches the span of five identity fields on the UI
        /// thread according to whether system 2 is visible.
        /// </summary>
        private void RefreshSystem1()
        {
            try
            {
                // A single scratch float is reused by every block. Each value is decoded into it
                // and converted to text before the next decode overwrites it.
                float fVariable;
                MainWindow._MainWindow.arc.IsBlinking = true;
                CommsManager.Instance.TextInformation(1);

                // The value returned here is handed unchanged to `AnalyzeComEnd` after the last
                // read. Any new read must go between these two calls to run inside the same
                // communication session.
                int disposeComms = CommsManager.Instance.AnalyzeComStart();

                // Every block follows one pattern. The expected response length is
                // `registersToRead * 4 + 5`, and the command comes from
                // `GetModbuxCmdManual(address, 3, count)`. `WriteRead` fills `read`, and values
                // are decoded only when the response is long enough. The first value begins at
                // byte 3, and value i sits at byte `3 + 4*i`.
                try
                {
                    int registersToRead = 2;
                    // The expected length allows 4 bytes per register plus 5 more. Those are the 3
                    // bytes before the first value at index 3 and 2 after the last one. Here 2
                    // registers give 2*4+5 = 13 bytes: data in bytes 3..10, then bytes 11 and 12.
                    int length = registersToRead * 4 + 5;
                    // The second argument is 3 in every `GetModbuxCmdManual` call in this control,
                    // and only the start address and register count change between blocks.
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("1000", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    // A response shorter than expected skips the decoding, so no offset below
                    // reads past the array. If `read` came back null, `.Length` would throw and
                    // this block's catch would log it.
                    if (read.Length >= length)
                    {
                        // The serial number converter is given the response and the index of the
                        // first data byte. It receives the full 13-byte array, which covers both
                        // registers.
                        MainWindow._MainWindow.arc.CsSerialNumber = RegisterValueConverter.GetFGMSerialNumberFromArray(read, 3);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 1: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    int registersToRead = 1;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("3005", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        // `BitConverter.ToSingle` takes the four bytes starting at index 3 in the
                        // host's byte order, without swapping. The float keeps whatever layout the
                        // response bytes have.
                        fVariable = BitConverter.ToSingle(read, 3);
                        // The invariant culture always writes a dot as the decimal separator,
                        // whatever the user's regional settings. For example, 2.5 becomes "2.5"
                        // and never "2,5".
                        MainWindow._MainWindow.arc.csSystemConfiguration = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 2: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    int registersToRead = 1;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("3110", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csAutomaticFrequencyAdj = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 3: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    byte[] read;
                    // This command is built by a different helper than the other blocks. Its count
                    // of 23 matches the 97-byte length used below, since 23*4+5 = 97.
                    String writeMessage = CommsManager.Instance.GetModbuxCmdPfx("tbTagNumber", 3, 23, -1);
                    // The first exchange expects only 8 bytes, and its response is discarded
                    // because the next call overwrites `read`. As a result, the same command goes
                    // out twice.
                    CommsManager.Instance.WriteRead(writeMessage, 8, out read);
                    // The three text fields are cleared before the 97-byte read. If that response
                    // is short or the call throws, they stay empty instead of showing values from
                    // an earlier refresh.
                    MainWindow._MainWindow.arc.CsTagNumber = "";
                    MainWindow._MainWindow.arc.CsCompany = "";
                    MainWindow._MainWindow.arc.CsInstallation = "";

                    CommsManager.Instance.WriteRead(writeMessage, 97, out read);
                    // A response of at least 97 bytes covers all 23 registers. Byte 3 starts the
                    // first register, and bytes 95 and 96 follow the last one.
                    if (read.Length >= 97)
                    {
                        MainWindow._MainWindow.arc.CsTagNumber = RegisterValueConverter.GetFGMTagNumberFromArray(read, 3);
                        // The offsets follow the 4-bytes-per-register layout. Byte 23 is register
                        // 5 and byte 43 is register 10, so the tag number decoded from byte 3
                        // spans registers 0 to 4, and the company spans registers 5 to 9.
                        MainWindow._MainWindow.arc.CsCompany = RegisterValueConverter.GetCompanyFromArray(read, 23);
                        MainWindow._MainWindow.arc.CsInstallation = RegisterValueConverter.GetInstallationFromArray(read, 43);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 4: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Fourteen registers give 14*4+5 = 61 bytes. The last value decoded here
                    // starts at byte 55 and ends at byte 58.
                    int registersToRead = 14;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10018", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        // The description is decoded from byte 3, and the next value starts at
                        // byte 23, so the text spans registers 0 to 4 (20 bytes).
                        MainWindow._MainWindow.arc.CsDescription = RegisterValueConverter.GetDescriptionFromArray(read, 3);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csPipeDiameter = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csTransducerDistance = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csTransducerAngle = fVariable.ToString(CultureInfo.InvariantCulture);
                        // Byte 51 is register 12. Registers 8 to 11 (bytes 35..50) are read but
                        // not decoded. A new field in that range needs only another `ToSingle` at
                        // `3 + 4*i`, with no change to the request.
                        fVariable = BitConverter.ToSingle(read, 51);
                        MainWindow._MainWindow.arc.csPhaseCorrectionLimitUp = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 55);
                        MainWindow._MainWindow.arc.csPhaseCorrectionLimitDn = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 5: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Six registers give 29 bytes. All six values are decoded, at consecutive
                    // offsets 3, 7, 11, 15, 19 and 23.
                    int registersToRead = 6;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10047", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFGMGainUp = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csFGMGainDn = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 11);
                        MainWindow._MainWindow.arc.csMinimumPingPeriod = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 15);
                        MainWindow._MainWindow.arc.csRawDataAveraging = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csProcessedDataAveraging = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csTOFAveraging = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 6: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Fifteen registers give 15*4+5 = 65 bytes. The last value starts at byte 59
                    // (register 14) and ends at byte 62.
                    int registersToRead = 15;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10060", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csMaxVelocity = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csMinVelocity = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 11);
                        MainWindow._MainWindow.arc.csMaxVOS = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 15);
                        MainWindow._MainWindow.arc.csMinVOS = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csMaxVelocityJump = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csMinVelocityJump = fVariable.ToString(CultureInfo.InvariantCulture);
                        // Byte 31 is register 7. Register 6 (bytes 27..30) is read but not
                        // decoded.
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csCutOffVelocity = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csPressureAlarmLimitMax = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csPressureAlarmLimitMin = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 43);
                        MainWindow._MainWindow.arc.csTemperatureAlarmLimitMax = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 47);
                        MainWindow._MainWindow.arc.csTemperatureAlarmLimitMin = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 51);

                        // The float is matched by exact equality against the constants 0 to 4. A
                        // value such as 1.0001 matches no case and falls to `default`, and so does
                        // NaN.
                        switch (fVariable)
                        {
                            case 0:
                                MainWindow._MainWindow.arc.csTransType = "TFS";
                                break;
                            case 1:
                                MainWindow._MainWindow.arc.csTransType = "TCV";
                                break;
                            case 2:
                                MainWindow._MainWindow.arc.csTransType = "HT";
                                break;
                            case 3:
                                MainWindow._MainWindow.arc.csTransType = "TFS-55";
                                break;
                            case 4:
                                MainWindow._MainWindow.arc.csTransType = "FP";
                                break;
                            // Values outside 0 to 4 are shown as their number text, for example
                            // "7" or "NaN", so an unknown code still appears instead of a blank.
                            default:
                                MainWindow._MainWindow.arc.csTransType = fVariable.ToString(CultureInfo.InvariantCulture);
                                break;
                        }

                        // This value is split into a whole part and a two-digit fraction. For
                        // 123.45f, the stored float is about 123.449997. The floor is 123, the
                        // fraction about 0.449997, times 100 about 44.9997, which rounds to 45.
                        // The result is "0123U-45".
                        fVariable = BitConverter.ToSingle(read, 55);
                        int integerpart = (int)Math.Floor(fVariable);
                        double mantissapart = fVariable - Math.Floor(fVariable);
                        mantissapart = mantissapart * 100;
                        // The rounding step is needed because the float seldom holds the exact
                        // decimal fraction. Without it, the cast in the example would truncate
                        // 44.9997 to 44 and display "U-44".
                        mantissapart = Math.Round(mantissapart);
                        int decimalpart = (int)mantissapart;
                        // `PadLeft` only adds zeros and never truncates. A whole part of 7 becomes
                        // "0007", while 12345 stays "12345". The fraction is padded to two digits,
                        // so 5 becomes "05".
                        MainWindow._MainWindow.arc.CsTransducerPairSerialNumberUpStream = integerpart.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "U-" + decimalpart.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                        // The value at byte 59 gets the same split and rounding as the value at
                        // byte 55, with "D-" in place of "U-".
                        fVariable = BitConverter.ToSingle(read, 59);
                        integerpart = (int)Math.Floor(fVariable);
                        mantissapart = fVariable - Math.Floor(fVariable);
                        mantissapart = mantissapart * 100;
                        mantissapart = Math.Round(mantissapart);
                        decimalpart = (int)mantissapart;
                        MainWindow._MainWindow.arc.CsTransducerPairSerialNumberDownStream = integerpart.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "D-" + decimalpart.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 7: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Two registers give 13 bytes, decoded at bytes 3 and 7.
                    int registersToRead = 2;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10085", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csReNumberTransitionHigh = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csReNumberTransitionLow = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 8: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // This block reads one register, a 9-byte response with the single value at
                    // byte 3.
                    int registersToRead = 1;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10166", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csZeroPointOffset = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 9: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Seventeen registers give 17*4+5 = 73 bytes. Only some are decoded: registers
                    // 0, 1, 4, 6, 7, 8, 9, 12 and 16. Registers 2, 3, 5, 10, 11, 13, 14 and 15 are
                    // read but not decoded.
                    int registersToRead = 17;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10203", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csQOSWarningThreshold = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csQOSAlarmThreshold = fVariable.ToString(CultureInfo.InvariantCulture);

                        // Byte 19 is register 4, and registers 2 and 3 (bytes 11..18) are skipped.
                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csFIRFilter = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csMFilterSize = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csMFilterIIRSize = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csMFilterEnabled = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csYRRatio = fVariable.ToString(CultureInfo.InvariantCulture);

                        fVariable = BitConverter.ToSingle(read, 51);
                        MainWindow._MainWindow.arc.csSignalFrequency = fVariable.ToString(CultureInfo.InvariantCulture);
                        // Byte 67 is register 16, the last one requested. It ends at byte 70,
                        // inside the 73-byte check.
                        fVariable = BitConverter.ToSingle(read, 67);
                        MainWindow._MainWindow.arc.csSignalTXAmplitude = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 10: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // The single-register blocks in this method (`1000` aside) all use the same
                    // 9-byte response with the value at byte 3.
                    int registersToRead = 1;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10239", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFAGainUp = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 11: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    int registersToRead = 1;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10289", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFAGainDn = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 12: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Three registers (17 bytes) are requested, but only the first two are
                    // decoded. Register 2, at bytes 11..14, goes unused.
                    int registersToRead = 3;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10346", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csPhaseAdjustmentUp = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csPhaseAdjustmentDn = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 13: " + ex.Message + " - " + ex.StackTrace, true);
                }


                try
                {
                    // Ten registers give 45 bytes. Registers 0 and 1 and registers 4 to 9 are
                    // decoded, while registers 2 and 3 (bytes 11..18) are skipped.
                    int registersToRead = 10;
                    int length = registersToRead * 4 + 5;
                    String writeMessage = CommsManager.Instance.GetModbuxCmdManual("10458", 3, registersToRead);
                    byte[] read;
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csCourseAdjustmentUp = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csCourseAdjustmentDn = fVariable.ToString(CultureInfo.InvariantCulture);

                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csBurstlength = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csRepeats = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csGap = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csGrowth = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csSigma = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csAutoCorrelationEnabled = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 14: " + ex.Message + " - " + ex.StackTrace, true);
                }

                // This call closes the session opened by `AnalyzeComStart`, using the value
                // returned at the start. Because every read block catches its own exceptions,
                // control reaches this line after any mix of failed reads.
                CommsManager.Instance.AnalyzeComEnd(disposeComms);
                // The flag and the information code are reset here, mirroring the two calls made
                // before `AnalyzeComStart`.
                MainWindow._MainWindow.arc.IsBlinking = false;
                CommsManager.Instance.TextInformation(0);

                // The named grid elements belong to the UI thread, so their spans are changed
                // through the dispatcher. `Invoke` is synchronous: on the worker path the
                // background thread waits for the UI thread. On the synchronous path from the UI
                // thread, it runs the delegate directly.
                Dispatcher.Invoke(() =>
                {
                    // Visibility is checked again at this point, so the layout reflects the value
                    // seen now, which can differ from the one `Refresh` checked.
                    if (MainWindow._MainWindow.arc.System2Visible == System.Windows.Visibility.Visible)
                    {
                        // The five identity fields are read only for system 1. With system 2
                        // shown, each spans 3 grid columns.
                        CsSerialNumber.SetValue(Grid.ColumnSpanProperty, 3);
                        CsInstallation.SetValue(Grid.ColumnSpanProperty, 3);
                        CsTagNumber.SetValue(Grid.ColumnSpanProperty, 3);
                        CsCompany.SetValue(Grid.ColumnSpanProperty, 3);
                        CsDescription.SetValue(Grid.ColumnSpanProperty, 3);
                    }
                    else
                    {
                        // With system 2 not visible, each field returns to a single column. Each
                        // refresh therefore sets the span explicitly in both directions.
                        CsSerialNumber.SetValue(Grid.ColumnSpanProperty, 1);
                        CsInstallation.SetValue(Grid.ColumnSpanProperty, 1);
                        CsTagNumber.SetValue(Grid.ColumnSpanProperty, 1);
                        CsCompany.SetValue(Grid.ColumnSpanProperty, 1);
                        CsDescription.SetValue(Grid.ColumnSpanProperty, 1);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only failures outside the read blocks reach this catch, for example from
                // `TextInformation`, `AnalyzeComStart`, `AnalyzeComEnd` or the dispatcher call.
                // The read-block exceptions were already logged and handled.
                logger.LogLine("Exception 15: " + ex.Message + " - " + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Mirrors `RefreshSystem1` for the second system and writes to the properties with suffix
        /// `2`. The per-system addresses use 20xxx in place of 10xxx with the same counts and byte
        /// offsets, while `3005` and `3110` are read at the same addresses as in system 1. No
        /// serial, tag or identity text is read, and the grid spans are not changed here.
        /// </summary>
        private void RefreshSystem2()
        {
            try
            {
                float fVariable;
                String writeMessage;
                byte[] read;
                int registersToRead;
                // The locals are declared once and reassigned in every block. Each block sets
                // `registersToRead` and `length` itself, so no value carries over from a failed
                // block.
                int length = 0;
                MainWindow._MainWindow.arc.IsBlinking = true;
                CommsManager.Instance.TextInformation(1);

                // This opens a communication session separate from the one `RefreshSystem1`
                // closed. On the refresh paths, the two sessions run one after the other.
                int disposeComms = CommsManager.Instance.AnalyzeComStart();

                try
                {
                    registersToRead = 1;
                    length = registersToRead * 4 + 5;
                    // The address is the same as in `RefreshSystem1`'s second block, with the
                    // result stored in `csSystemConfiguration2`. The two properties are filled by
                    // two separate reads of the same address.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("3005", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csSystemConfiguration2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    // Log labels reuse system 1's numbering (2, 3, 5 to 15). A line such as
                    // "Exception 7" does not, by itself, show which system failed, but the stack
                    // trace names the method.
                    logger.LogLine("Exception 2: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 1;
                    length = registersToRead * 4 + 5;
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("3110", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csAutomaticFrequencyAdj2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 3: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 14;
                    length = registersToRead * 4 + 5;
                    // This read uses the same 14-register, 61-byte layout as address `10018`, but
                    // the text at bytes 3..22 is not decoded. Only the five floats at bytes 23,
                    // 27, 31, 51 and 55 are used.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20018", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csPipeDiameter2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csTransducerDistance2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csTransducerAngle2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 51);
                        MainWindow._MainWindow.arc.csPhaseCorrectionLimitUp2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 55);
                        MainWindow._MainWindow.arc.csPhaseCorrectionLimitDn2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 5: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 6;
                    length = registersToRead * 4 + 5;
                    // The six values are decoded at bytes 3 to 23, as in system 1's block at
                    // `10047`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20047", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFGMGainUp2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csFGMGainDn2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 11);
                        MainWindow._MainWindow.arc.csMinimumPingPeriod2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 15);
                        MainWindow._MainWindow.arc.csRawDataAveraging2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csProcessedDataAveraging2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csTOFAveraging2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 6: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 15;
                    length = registersToRead * 4 + 5;
                    // The layout matches the system 1 block at `10060`: 65 bytes, register 6
                    // skipped, a type code at byte 51 and two serial values at bytes 55 and 59.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20060", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csMaxVelocity2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csMinVelocity2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 11);
                        MainWindow._MainWindow.arc.csMaxVOS2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 15);
                        MainWindow._MainWindow.arc.csMinVOS2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csMaxVelocityJump2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csMinVelocityJump2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csCutOffVelocity2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csPressureAlarmLimitMax2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csPressureAlarmLimitMin2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 43);
                        MainWindow._MainWindow.arc.csTemperatureAlarmLimitMax2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 47);
                        MainWindow._MainWindow.arc.csTemperatureAlarmLimitMin2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 51);

                        // The same exact-equality mapping as system 1 is used, and the two
                        // switches must be changed together to keep both systems' codes
                        // consistent.
                        switch (fVariable)
                        {
                            case 0:
                                MainWindow._MainWindow.arc.csTransType2 = "TFS";
                                break;
                            case 1:
                                MainWindow._MainWindow.arc.csTransType2 = "TCV";
                                break;
                            case 2:
                                MainWindow._MainWindow.arc.csTransType2 = "HT";
                                break;
                            case 3:
                                MainWindow._MainWindow.arc.csTransType2 = "TFS-55";
                                break;
                            case 4:
                                MainWindow._MainWindow.arc.csTransType2 = "FP";
                                break;
                            default:
                                MainWindow._MainWindow.arc.csTransType2 = fVariable.ToString(CultureInfo.InvariantCulture);
                                break;
                        }

                        // The same split as system 1 is applied. For 45.07f (about 45.0699997),
                        // the floor is 45, the fraction times 100 is about 6.99997, which rounds
                        // to 7. The result is "0045U-07".
                        fVariable = BitConverter.ToSingle(read, 55);
                        int integerpart = (int)Math.Floor(fVariable);
                        double mantissapart = fVariable - Math.Floor(fVariable);
                        mantissapart = mantissapart * 100;
                        mantissapart = Math.Round(mantissapart);
                        int decimalpart = (int)mantissapart;
                        MainWindow._MainWindow.arc.CsTransducerPairSerialNumberUpStream2 = integerpart.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "U-" + decimalpart.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                        fVariable = BitConverter.ToSingle(read, 59);
                        integerpart = (int)Math.Floor(fVariable);
                        mantissapart = fVariable - Math.Floor(fVariable);
                        mantissapart = mantissapart * 100;
                        mantissapart = Math.Round(mantissapart);
                        decimalpart = (int)mantissapart;
                        MainWindow._MainWindow.arc.CsTransducerPairSerialNumberDownStream2 = integerpart.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "D-" + decimalpart.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 7: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 2;
                    length = registersToRead * 4 + 5;
                    // Two registers give 13 bytes, decoded at bytes 3 and 7, as at `10085`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20085", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csReNumberTransitionHigh2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csReNumberTransitionLow2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 8: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 1;
                    length = registersToRead * 4 + 5;
                    // This is a single 9-byte register read with the value at byte 3.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20166", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csZeroPointOffset2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 9: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 17;
                    length = registersToRead * 4 + 5;
                    // The 73-byte layout and the set of decoded registers match the block at
                    // `10203`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20203", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csQOSWarningThreshold2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csQOSAlarmThreshold2 = fVariable.ToString(CultureInfo.InvariantCulture);

                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csFIRFilter2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csMFilterSize2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csMFilterIIRSize2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csMFilterEnabled2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csYRRatio2 = fVariable.ToString(CultureInfo.InvariantCulture);

                        fVariable = BitConverter.ToSingle(read, 51);
                        MainWindow._MainWindow.arc.csSignalFrequency2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 67);
                        MainWindow._MainWindow.arc.csSignalTXAmplitude2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 10: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 1;
                    length = registersToRead * 4 + 5;
                    // This is a single-register read, like the block at `10239`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20239", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFAGainUp2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 11: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 1;
                    length = registersToRead * 4 + 5;
                    // This is a single-register read, like the block at `10289`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20289", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csFAGainDn2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 12: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 3;
                    length = registersToRead * 4 + 5;
                    // Three registers are requested and the first two decoded, as at `10346`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20346", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csPhaseAdjustmentUp2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csPhaseAdjustmentDn2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 13: " + ex.Message + " - " + ex.StackTrace, true);
                }

                try
                {
                    registersToRead = 10;
                    length = registersToRead * 4 + 5;
                    // Ten registers give 45 bytes. Registers 2 and 3 are skipped, as at `10458`.
                    writeMessage = CommsManager.Instance.GetModbuxCmdManual("20458", 3, registersToRead);
                    CommsManager.Instance.WriteRead(writeMessage, length, out read);
                    if (read.Length >= length)
                    {
                        fVariable = BitConverter.ToSingle(read, 3);
                        MainWindow._MainWindow.arc.csCourseAdjustmentUp2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 7);
                        MainWindow._MainWindow.arc.csCourseAdjustmentDn2 = fVariable.ToString(CultureInfo.InvariantCulture);

                        fVariable = BitConverter.ToSingle(read, 19);
                        MainWindow._MainWindow.arc.csBurstlength2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 23);
                        MainWindow._MainWindow.arc.csRepeats2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 27);
                        MainWindow._MainWindow.arc.csGap2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 31);
                        MainWindow._MainWindow.arc.csGrowth2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 35);
                        MainWindow._MainWindow.arc.csSigma2 = fVariable.ToString(CultureInfo.InvariantCulture);
                        fVariable = BitConverter.ToSingle(read, 39);
                        MainWindow._MainWindow.arc.csAutoCorrelationEnabled2 = fVariable.ToString(CultureInfo.InvariantCulture);
                    }  
                }
                catch (Exception ex)
                {
                    logger.LogLine("Exception 14: " + ex.Message + " - " + ex.StackTrace, true);
                }

                // The value from this method's own `AnalyzeComStart` is passed back to close the
                // second session. Afterwards, the flag and information code are reset as in
                // `RefreshSystem1`.
                CommsManager.Instance.AnalyzeComEnd(disposeComms);
                MainWindow._MainWindow.arc.IsBlinking = false;
                CommsManager.Instance.TextInformation(0);
            }
            catch (Exception ex)
            {
                // This outer catch logs failures from the session and flag calls. Each read
                // block's exceptions are already caught inside the block.
                logger.LogLine("Exception 15: " + ex.Message + " - " + ex.StackTrace, true);
            }
        }
    }
}
