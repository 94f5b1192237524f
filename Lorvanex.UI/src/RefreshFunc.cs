using Lorvanex.Utils;
using Lorvanex.UI.Helpers;

using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Windows;

namespace Lorvanex.UI
{
    /// <summary>
    /// Reads the meter's register groups over the serial link and copies them into the shared view
    /// model (MainWindow._MainWindow.arc). It can do a full pass over all groups or refresh just
    /// the visible screen. CanRefresh makes sure only one pass runs at a time.
    /// </summary>
    public class RefreshFunc
    {
        /// <summary>
        /// This is stored so the completion handler knows whether to show the dashboard after a
        /// full refresh.
        /// </summary>
        private bool _showDashboard;

        // this is the start address of the data groups that we will read.
        private int[] _startAddresses;

        /// <summary>
        /// This is cleared when a pass starts and set again when it ends, so a second request made
        /// while a pass is running returns at once instead of sharing the serial link.
        /// </summary>
        public bool CanRefresh;
        /// <summary>
        /// DoRefresh only sends requests while this is set, and clears it at the end of a pass.
        /// </summary>
        public bool IsRefreshing;

        public RefreshFunc()
        {
            IsRefreshing = false;
            CanRefresh = true;
        }

        /// <summary>
        /// Starts a full read on a worker thread. The busy indicator is shown and live polling is
        /// paused so the live poll and this pass do not both use the serial link. Both are restored
        /// in RunWorkerCompleted.
        /// </summary>
        public void RefreshAllRegisters(bool showDashboard = false)
        {
            _showDashboard = showDashboard;

            // A request made while a pass is already running is dropped, not queued.
            if (! CanRefresh)
            {
                return;
            }

            CanRefresh = false;

            MainWindow._MainWindow.radBusyIndicator.IsBusy = true;
            // Live data fetching stays off until the completion handler turns it back on, whether
            // the pass succeeded or not.
            MainWindow._MainWindow.arc.FetchLiveData = false;

            using (BackgroundWorker backgroundWorkerRefreshFirmware = new BackgroundWorker())
            {
                backgroundWorkerRefreshFirmware.DoWork += (ss, ee) => { this.DoRefresh(); };
                backgroundWorkerRefreshFirmware.RunWorkerCompleted += this.RunWorkerCompleted;
                backgroundWorkerRefreshFirmware.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Refreshes only the screen that is currently visible, using the same guards as the full
        /// refresh, and never switches to the dashboard.
        /// </summary>
        public void RefreshCurrentView()
        {
            if (!CanRefresh)
            {
                return;
            }

            CanRefresh = false;
            _showDashboard = false;

            MainWindow._MainWindow.radBusyIndicator.IsBusy = true;
            MainWindow._MainWindow.arc.FetchLiveData = false;

            using (BackgroundWorker backgroundWorkerRefreshFirmware = new BackgroundWorker())
            {
                backgroundWorkerRefreshFirmware.DoWork += (ss, ee) => { this.DoViewRefresh(); };
                backgroundWorkerRefreshFirmware.RunWorkerCompleted += this.RunWorkerCompleted_View;
                backgroundWorkerRefreshFirmware.RunWorkerAsync();
            }
        }


        /// <summary>
        /// The completion handler runs on the UI thread, so this is where screens can be rebuilt
        /// from the values parsed on the worker thread. It runs even if DoRefresh returned early or
        /// threw; an error is shown and the blink and progress state DoRefresh left are cleared.
        /// </summary>
        private void RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            MainWindow._MainWindow.radBusyIndicator.IsBusy = false;
            MainWindow._MainWindow.arc.FetchLiveData = true;
            if (e.Error != null)
            {
                MainWindow._MainWindow.arc.IsBlinking = false;
                MainWindow._MainWindow.arc.pbRefreshValue = 0;
                MessageBox.Show(e.Error.Message);
            }

            CanRefresh = true;

            // SetupScreen is called after parsing so the screens see the new values.
            MainWindow._MainWindow.DashboardUserControl.SetupScreen();
            MainWindow._MainWindow.AlarmsUserControl.SetupScreen();

            MainWindow._MainWindow.SystemConfigUserControl.SetupScreen();


            if (_showDashboard)
            {
                MainWindow._MainWindow.DashboardUserControl.Visibility = Visibility.Visible;
            }

            // The dashboard timer is started only here, after a full pass, so periodic updates do
            // not overlap the register reads.
            MainWindow._MainWindow.DashboardUserControl._dashboardRefreshTimer.Start();

        }

        /// <summary>
        /// This is the same as RunWorkerCompleted, but it leaves dashboard visibility and the
        /// dashboard timer alone.
        /// </summary>
        private void RunWorkerCompleted_View(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            MainWindow._MainWindow.radBusyIndicator.IsBusy = false;
            MainWindow._MainWindow.arc.FetchLiveData = true;

            CanRefresh = true;

            MainWindow._MainWindow.DashboardUserControl.SetupScreen();
            MainWindow._MainWindow.AlarmsUserControl.SetupScreen();

            MainWindow._MainWindow.SystemConfigUserControl.SetupScreen();

        }

        /// <summary>
        /// Do a manual action to refresh.
        /// </summary>
        private void DoViewRefresh()
        {
            // This runs on the worker thread, and Visibility belongs to the UI thread, so it is
            // read there through the window's Dispatcher.
            bool IsShown(UIElement control) => MainWindow._MainWindow.Dispatcher.Invoke(() => control.Visibility == Visibility.Visible);

            // Only the first visible control in this chain is refreshed, so the order decides
            // which one wins if several are visible.
            if (IsShown(MainWindow._MainWindow.DashboardUserControl))
            {
                MainWindow._MainWindow.DashboardUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.TenDayTotalizersUserControl))
            {
                MainWindow._MainWindow.TenDayTotalizersUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.SystemConfigUserControl))
            {
                MainWindow._MainWindow.SystemConfigUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.InputConfigUserControl))
            {
                MainWindow._MainWindow.InputConfigUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.ModbusConfigUserControl))
            {
                MainWindow._MainWindow.ModbusConfigUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.AnalogueOutputUserControl))
            {
                MainWindow._MainWindow.AnalogueOutputUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.OtherOutputsUserControl))
            {

                MainWindow._MainWindow.OtherOutputsUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.AlarmsUserControl))
            {
                MainWindow._MainWindow.AlarmsUserControl.Refresh(false);
            }           
            else if (IsShown(MainWindow._MainWindow.CalculationCheckUserControl))
            {
                MainWindow._MainWindow.CalculationCheckUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.TransitTimeMeasurementUserControl))
            {
                MainWindow._MainWindow.TransitTimeMeasurementUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.UltrasoundSetupUserControl))
            {
                MainWindow._MainWindow.UltrasoundSetupUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.TransducerSetupUserControl))
            {
                MainWindow._MainWindow.TransducerSetupUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.ZeroCalibrationUserControl))
            {
                MainWindow._MainWindow.ZeroCalibrationUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.FirmwareUpdateUserControl))
            {
                MainWindow._MainWindow.FirmwareUpdateUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.MechanicalSetupUserControl))
            {
                MainWindow._MainWindow.MechanicalSetupUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.DualSetupUserControl))
            {
                MainWindow._MainWindow.DualSetupUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.UartMonitorUserControl))
            {
                MainWindow._MainWindow.UartMonitorUserControl.Refresh(false);
            }
            else if (IsShown(MainWindow._MainWindow.ConfigurationSummaryControl))
            {
                MainWindow._MainWindow.ConfigurationSummaryControl.Refresh(false);
            }
            // This re-enables refreshing from the worker thread. The completion handler sets it
            // again on the UI thread.
            CanRefresh = true;
            IsRefreshing = false;
        }

        /// <summary>
        /// Do a manual action to refresh.
        /// </summary>
        private void DoRefresh()
        {
            // Each entry is the first register of a group read in one request. The group length is
            // chosen in the switch below. RefreshGroup dispatches on these same values, so a start
            // address has to match both places.
            _startAddresses = new[] { 1000, 1031, 1062, 1093, 1150, 3000, 3031, 4000, 4031, 4062, 4093, 4124, 5000, 5031, 5060, 5093, 10000, 10031, 10062, 10093, 10124, 10155, 10182 };

            // FGM260 meters also read the inactive-alarm group at 2000 and the 20000-series
            // groups, which mirror the 10000-series layout for the second path and fill the "...2"
            // properties.
            if (MainWindow._MainWindow.arc.MeterType == DeviceModel.FGM260)
            {
                _startAddresses = new[] { 1000, 1031, 1062, 1093, 1150, 3000, 3031, 4000, 4031, 4062, 4093, 4124, 5000, 5031, 5060, 5093, 10000, 10031, 10062, 10093, 10124, 10155, 10182, 2000, 20000, 20031, 20062, 20093, 20155, 20182};
            }

            // This starts at the number of groups and is counted down per valid reply. Zero at the
            // end means the full pass succeeded.
            int pollCounterMax = _startAddresses.Length;

            // The blink flag stays set for the whole register pass and is cleared at the very end
            // of this method.
            MainWindow._MainWindow.arc.IsBlinking = true;

            int retry2 = 0; int repeat2 = 3;
            // The DSP version is read first, as one register, because later group lengths depend
            // on it (see the 10155/20155 and 10182/20182 cases).
            var cmdString = CommsManager.Instance.GetModbuxCmdPfx("iVersionAppCode_DSP", 3, 1, -1);
            do
            {
                byte[] arr;
                // 9 bytes is 3 header bytes, one 4-byte float and a 2-byte CRC. The float starts
                // at offset 3, after slave address, function code and byte count.
                CommsManager.Instance.WriteRead(cmdString, 9, out arr);
                if (arr.Length >= 9)
                {
                    MainWindow._MainWindow.arc.DspVersion = BitConverter.ToSingle(arr, 3);
                    // This exits the loop after the first good reply. On failures retry2 counts
                    // 0..3, so there are at most four attempts. NaN marks "no reply" for the check
                    // below.
                    retry2 = repeat2 + 5;
                }
                else
                {
                    MainWindow._MainWindow.arc.DspVersion = float.NaN;
                    retry2++;
                }
            } while (retry2 <= repeat2);

            // Without a DSP version the group lengths cannot be chosen, so the whole register pass
            // is abandoned. RunWorkerCompleted still runs and re-enables refreshing.
            if (float.IsNaN(MainWindow._MainWindow.arc.DspVersion))
            {
                MessageBox.Show(Properties.Resources.RefreshFuncMessage1);
                return;
            }

            foreach (var startAddress in _startAddresses)
            {
                // The start addresses are all distinct, so IndexOf gives this group's position,
                // which drives the progress bar from 0 up to the group count.
                MainWindow._MainWindow.arc.pbRefreshValue = Array.IndexOf(_startAddresses, startAddress);
                MainWindow._MainWindow.arc.pbRefreshMinimum = 0;
                MainWindow._MainWindow.arc.pbRefreshMaximum = _startAddresses.Length;
                int repeat = 3; int retry = 0; int alwaystrigger = -1; byte[] arr;
                // alwaystrigger is the full reply length in bytes expected for this group. Only
                // the listed start addresses get a shorter read; every other group reads 31
                // registers. Cases that match no entry in _startAddresses never fire, so adding a
                // group here also means adding it to the arrays above.
                switch (startAddress)
                {
                    case 1124:
                        alwaystrigger = 109;
                        break;
                    case 1150:
                        alwaystrigger = 0x1D;
                        break;
                    case 3062:
                        alwaystrigger = 0x19;
                        break;
                    case 4124:
                        alwaystrigger = 0x15;
                        break;
                    case 5093:
                        alwaystrigger = 0x7D;
                        break;
                    case 10155:
                    case 20155:
                        // Firmware whose DSP version is below this threshold gets 22 registers
                        // from this group instead of 27. The threshold itself must stay in step
                        // with the one in the 10182 case.
                        alwaystrigger = (MainWindow._MainWindow.arc.DspVersion < 5.795e-2) ? 93 : 0x71;
                        break;
                    case 10182:
                    case 20182:
                        // On the older DSP firmware this group is given length 5, which means zero
                        // registers, so it is skipped without any serial traffic.
                        if (MainWindow._MainWindow.arc.DspVersion < 5.795e-2)
                        {
                            alwaystrigger = 5;
                            // Because the group is skipped, it is counted off the expected total
                            // up front. That way the final pollCounterMax == 0 check does not
                            // report it as failed.
                            pollCounterMax--;
                        }
                        else
                        {
                            alwaystrigger = 0x81;
                        }
                        break;
                    default:
                        alwaystrigger = 0x81;
                        break;
                }
                MainWindow._MainWindow.arc.PCDateTime = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy");
                // The expected reply length is 3 header bytes (slave address, function code, byte
                // count), 4 bytes per register and a 2-byte CRC, so the register count is (length
                // - 5) / 4. The default 0x81 = 129 gives (129 - 5) / 4 = 31 registers. 0x1D = 29
                // gives 6, 0x15 = 21 gives 4, 0x7D = 125 gives 30, 0x71 = 113 gives 27, 93 gives
                // 22, and 5 gives 0.
                int noregtoread = (alwaystrigger - 5) / 4;
                do
                {
                    // A request is only sent while IsRefreshing is set and the group has at least
                    // one register. Otherwise a 1-byte dummy array stands in for the reply. It is
                    // always shorter than any expected length, so the attempt counts as a retry
                    // and nothing is parsed.
                    if (IsRefreshing && (noregtoread != 0))
                    {
                        cmdString = CommsManager.Instance.GetModbuxCmdManual(startAddress.ToString(CultureInfo.InvariantCulture), 3, noregtoread);
                        CommsManager.Instance.WriteRead(cmdString, alwaystrigger, out arr);
                    }
                    else
                    {
                        arr = new byte[1];
                    }
                    // A reply at least as long as expected is parsed. arr[2] is the byte count the
                    // meter reports, so arr[2] + 5 is the real frame length. That length, not the
                    // requested one, bounds how far RefreshGroup reads.
                    if (arr.Length >= alwaystrigger)
                    {
                        alwaystrigger = arr[2] + 5; RefreshGroup(startAddress, arr, alwaystrigger, noregtoread);
                        // Pushing retry past repeat ends the loop after a good reply. Otherwise
                        // retry counts 0..3, so a group gets at most four attempts before it is
                        // given up.
                        retry = repeat + 5;
                    }
                    else
                    {
                        retry += 1;
                    }
                } while (retry <= repeat);
                // Only a reply whose CRC checks out is counted as received. pollCounterMax reaches
                // zero only when every group (minus any skipped one) came back valid.
                if (Modbus.IsCrcCorrect(arr))
                {
                    pollCounterMax--;
                }
            }
            MainWindow._MainWindow.arc.pbRefreshValue = _startAddresses.Length;
            MainWindow._MainWindow.arc.pbRefreshMinimum = 0;
            MainWindow._MainWindow.arc.pbRefreshMaximum = _startAddresses.Length;
            MainWindow._MainWindow.arc.bRefreshAllRegisterContent = "Refresh all";
            MainWindow._MainWindow.arc.bRefreshAllRegisterIsChecked = false;
            IsRefreshing = false;
            // A nonzero remainder means at least one group failed or had a bad CRC. The user is
            // told, but the screens still get whatever values were parsed. CanRefresh is
            // re-enabled in both branches so a failed pass never locks out the next one.
            if (pollCounterMax == 0)
            {
                CanRefresh = true;
            }
            else
            {
                MessageBox.Show(Properties.Resources.RefreshFuncMessage2, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.DefaultDesktopOnly);
                CanRefresh = true;
            }
            MainWindow._MainWindow.arc.pbRefreshValue = 0;
            MainWindow._MainWindow.arc.IsBlinking = false;
        }

        /// <summary>
        /// Refreshes the specified group address.
        /// </summary>
        /// <param name="groupAddress">The group address.</param>
        /// <param name="arr">The arr.</param>
        /// <param name="arrsize">The arrsize.</param>
        private void RefreshGroup(int groupAddress, byte[] arr, int arrsize, int noregtoread)
        {
            // Every group case follows the same pattern: walk the registers in order and route
            // selected register numbers to view-model properties. Registers with no case are
            // ignored.
            float floatData;
            switch (groupAddress)
            {
                case 1000:
                    int j1 = 3;
                    // j is the byte offset of the current float and k the register offset from
                    // groupAddress, so groupAddress + k is the register number. Each register is
                    // one 4-byte float starting at offset 3. The k < noregtoread bound keeps
                    // parsing inside the registers actually requested, even if the reply is
                    // longer.
                    for (int k1 = 0; j1 <= arrsize && k1 < noregtoread; j1 = j1 + 4, k1++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1);
                        int outputType = groupAddress + k1;
                        switch (outputType)
                        {
                            case 1008:
                                MainWindow._MainWindow.arc.stdVolumeFlow = floatData.ToString("######0.00");
                                break;
                            case 1009:
                                MainWindow._MainWindow.arc.actVolumeFlow = floatData.ToString("######0.00");
                                break;
                            case 1010:
                                MainWindow._MainWindow.arc.massFlow = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1011:
                                MainWindow._MainWindow.arc.FlowVelocity = floatData.ToString("##0.000");
                                break;
                            case 1012:
                                break;
                            case 1013:
                                MainWindow._MainWindow.arc.Tbflowveluncomp = floatData.ToString("##0.000");
                                break;
                            case 1020:   // Avarage VOS
                                MainWindow._MainWindow.arc.VOS = floatData.ToString("##0.00");
                                break;
                            case 1021:
                                MainWindow._MainWindow.arc.Density = floatData.ToString("##0.00");
                                break;
                            case 1022:
                                break;
                            case 1023:  // 2001 is actually alarm word1, however alarm words are not shown continously
                                // false marks these as active alarms. The inactive group at 2023
                                // passes true.
                                MainWindow._MainWindow.SetAlarmValues((int)floatData, false);
                                break;
                            case 1030:
                                MainWindow._MainWindow.arc.Pressure = floatData.ToString("##0.00000");
                                break;
                        }
                    }
                    break;
                // This group is read only on FGM260 meters. It reuses SetAlarmValues with the
                // inactive flag set.
                case 2000:  // inactive alarms
                    int j22 = 3;
                    for (int k1 = 0; j22 <= arrsize && k1 < noregtoread; j22 = j22 + 4, k1++)
                    {
                        floatData = BitConverter.ToSingle(arr, j22);
                        int outputType = groupAddress + k1;
                        switch (outputType)
                        {
                            case 2023:
                                MainWindow._MainWindow.SetAlarmValues((int)floatData, true);
                                break;
                        }
                    }
                    break;
                case 1031:
                    int j2 = 3;
                    for (int k2 = 0; j2 <= arrsize && k2 < noregtoread; j2 = j2 + 4, k2++)
                    {
                        floatData = BitConverter.ToSingle(arr, j2);
                        int outputType = groupAddress + k2;
                        switch (outputType)
                        {
                            case 1031:
                                MainWindow._MainWindow.arc.Temperature = floatData.ToString("##0.00");
                                break;
                            case 1040:
                                {
                                    // A totalizer is stored as a value/exponent pair, with the
                                    // exponent three registers (12 bytes) after its value.
                                    // 1040/1043, 1041/1044 and 1042/1045 give standard volume,
                                    // volume and mass. This reads ahead of the loop position, so
                                    // the group must include up to register 1045.
                                    float exp = BitConverter.ToSingle(arr, j2 + 12);
                                    MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(floatData, exp);

                                    floatData = BitConverter.ToSingle(arr, j2 + 4);
                                    exp = BitConverter.ToSingle(arr, j2 + 16);
                                    MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(floatData, exp);

                                    floatData = BitConverter.ToSingle(arr, j2 + 8);
                                    exp = BitConverter.ToSingle(arr, j2 + 20);
                                    MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(floatData, exp);
                                }
                                break;
                            case 1050:
                                MainWindow._MainWindow.arc.Acc24hStdVol_0 = floatData.ToString("0.######");
                                break;
                            case 1051:
                                MainWindow._MainWindow.arc.Acc24hActVol_0 = floatData.ToString("0.######");
                                break;
                            case 1052:
                                MainWindow._MainWindow.arc.Acc24hMass_0 = floatData.ToString("0.######");
                                break;
                            case 1053:
                                MainWindow._MainWindow.arc.Acc24hStartTime_0 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1054:
                                MainWindow._MainWindow.arc.Acc24hStdVol_1 = floatData.ToString("0.######");
                                break;
                            case 1055:
                                MainWindow._MainWindow.arc.Acc24hActVol_1 = floatData.ToString("0.######");
                                break;
                            case 1056:
                                MainWindow._MainWindow.arc.Acc24hMass_1 = floatData.ToString("0.######");
                                break;
                            case 1057:
                                MainWindow._MainWindow.arc.Acc24hStartTime_1 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1058:
                                MainWindow._MainWindow.arc.Acc24hStdVol_2 = floatData.ToString("0.######");
                                break;
                            case 1059:
                                MainWindow._MainWindow.arc.Acc24hActVol_2 = floatData.ToString("0.######");
                                break;
                            case 1060:
                                MainWindow._MainWindow.arc.Acc24hMass_2 = floatData.ToString("0.######");
                                break;
                            case 1061:
                                MainWindow._MainWindow.arc.Acc24hStartTime_2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1062:
                                MainWindow._MainWindow.arc.Acc24hStdVol_3 = floatData.ToString("0.######");
                                break;
                            // These registers are consumed by the look-ahead in the 1040 case, or
                            // unused. They are listed so that they do nothing when the loop
                            // reaches them.
                            case 1041:
                            case 1042:
                            case 1043:
                            case 1044:
                            case 1045:
                            case 1046:
                            case 1047:
                            case 1048:
                            case 1049:
                                break;
                        }
                    }
                    break;
                case 1062:
                    int j23 = 3;
                    for (int k2 = 0; j23 <= arrsize && k2 < noregtoread; j23 = j23 + 4, k2++)
                    {
                        floatData = BitConverter.ToSingle(arr, j23);
                        int outputType = groupAddress + k2;
                        switch (outputType)
                        {
                            case 1062:
                                MainWindow._MainWindow.arc.Acc24hStdVol_3 = floatData.ToString("0.######");
                                break;
                            case 1063:
                                MainWindow._MainWindow.arc.Acc24hActVol_3 = floatData.ToString("0.######");
                                break;
                            case 1064:
                                MainWindow._MainWindow.arc.Acc24hMass_3 = floatData.ToString("0.######");
                                break;
                            case 1065:
                                MainWindow._MainWindow.arc.Acc24hStartTime_3 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1066:
                                MainWindow._MainWindow.arc.Acc24hStdVol_4 = floatData.ToString("0.######");
                                break;
                            case 1067:
                                MainWindow._MainWindow.arc.Acc24hActVol_4 = floatData.ToString("0.######");
                                break;
                            case 1068:
                                MainWindow._MainWindow.arc.Acc24hMass_4 = floatData.ToString("0.######");
                                break;
                            case 1069:
                                MainWindow._MainWindow.arc.Acc24hStartTime_4 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1070:
                                MainWindow._MainWindow.arc.Acc24hStdVol_5 = floatData.ToString("0.######");
                                break;
                            case 1071:
                                MainWindow._MainWindow.arc.Acc24hActVol_5 = floatData.ToString("0.######");
                                break;
                            case 1072:
                                MainWindow._MainWindow.arc.Acc24hMass_5 = floatData.ToString("0.######");
                                break;
                            case 1073:
                                MainWindow._MainWindow.arc.Acc24hStartTime_5 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1074:
                                MainWindow._MainWindow.arc.Acc24hStdVol_6 = floatData.ToString("0.######");
                                break;
                            case 1075:
                                MainWindow._MainWindow.arc.Acc24hActVol_6 = floatData.ToString("0.######");
                                break;
                            case 1076:
                                MainWindow._MainWindow.arc.Acc24hMass_6 = floatData.ToString("0.######");
                                break;
                            case 1077:
                                MainWindow._MainWindow.arc.Acc24hStartTime_6 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1078:
                                MainWindow._MainWindow.arc.Acc24hStdVol_7 = floatData.ToString("0.######");
                                break;
                            case 1079:
                                MainWindow._MainWindow.arc.Acc24hActVol_7 = floatData.ToString("0.######");
                                break;
                            case 1080:
                                MainWindow._MainWindow.arc.Acc24hMass_7 = floatData.ToString("0.######");
                                break;
                            case 1081:
                                MainWindow._MainWindow.arc.Acc24hStartTime_7 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1082:
                                MainWindow._MainWindow.arc.Acc24hStdVol_8 = floatData.ToString("0.######");
                                break;
                            case 1083:
                                MainWindow._MainWindow.arc.Acc24hActVol_8 = floatData.ToString("0.######");
                                break;
                            case 1084:
                                MainWindow._MainWindow.arc.Acc24hMass_8 = floatData.ToString("0.######");
                                break;
                            case 1085:
                                MainWindow._MainWindow.arc.Acc24hStartTime_8 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1086:
                                MainWindow._MainWindow.arc.Acc24hStdVol_9 = floatData.ToString("0.######");
                                break;
                            case 1087:
                                MainWindow._MainWindow.arc.Acc24hActVol_9 = floatData.ToString("0.######");
                                break;
                            case 1088:
                                MainWindow._MainWindow.arc.Acc24hMass_9 = floatData.ToString("0.######");
                                break;
                            case 1089:
                                MainWindow._MainWindow.arc.Acc24hStartTime_9 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1090:
                                MainWindow._MainWindow.arc.Acc24hStdVol_10 = floatData.ToString("0.######");
                                break;
                            case 1091:
                                MainWindow._MainWindow.arc.Acc24hActVol_10 = floatData.ToString("0.######");
                                break;
                            case 1092:
                                MainWindow._MainWindow.arc.Acc24hMass_10 = floatData.ToString("0.######");
                                break;
                        }
                    }
                    break;
                case 1093:
                    for (int j3 = 3, k3 = 0; j3 <= arrsize && k3 < noregtoread; j3 = j3 + 4, k3++)
                    {
                        floatData = BitConverter.ToSingle(arr, j3);
                        int outputType = groupAddress + k3;
                        switch (outputType)
                        {
                            case 1093:
                                MainWindow._MainWindow.arc.Acc24hStartTime_10 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1100:
                                MainWindow._MainWindow.arc.VelocityUnitValue = (int)floatData;
                                break;
                            case 1101:
                                MainWindow._MainWindow.arc.VolumeUnitValue = (int)floatData;
                                break;
                            case 1102:
                                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)floatData;
                                break;
                            case 1103:
                                MainWindow._MainWindow.arc.MassUnitValue = (int)floatData;
                                break;
                            case 1104:
                                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)floatData;
                                break;
                            case 1105:
                                MainWindow._MainWindow.arc.PressureUnitValue = (int)floatData;
                                break;
                            case 1106:
                                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)floatData;
                                break;
                            case 1110:
                                MainWindow._MainWindow.arc.Tbtofup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1111:
                                MainWindow._MainWindow.arc.Tbtofdn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1113:
                                MainWindow._MainWindow.arc.Tbacceptedtofupdn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1114:
                                MainWindow._MainWindow.arc.Tbacceptedtofup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1115:
                                MainWindow._MainWindow.arc.Tbacceptedtofdn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1116:
                                MainWindow._MainWindow.arc.Tbtxamplup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1117:
                                MainWindow._MainWindow.arc.Tbtxampldn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1118:
                                MainWindow._MainWindow.arc.Tbrxamplup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1119:
                                MainWindow._MainWindow.arc.Tbrxampldn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1120:
                                MainWindow._MainWindow.arc.Tbcorrlevelup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 1121:
                                MainWindow._MainWindow.arc.Tbcorrleveldn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    // This is set after the loop regardless of what the reply contained.
                    MainWindow._MainWindow.arc.DensityUnitValue = 1; //kg/m3
                    break;
                case 1150:
                    int j4 = 3;
                    for (int k4 = 0; j4 <= arrsize && k4 < noregtoread; j4 = j4 + 4, k4++)
                    {
                        // The date is six consecutive registers starting at 1150 (year, month,
                        // day, hour, minute, second), all read from the first pass of the loop.
                        // This is why the 1150 group is sized to exactly 6 registers.
                        if (groupAddress + k4 == 1150)
                        {
                            float year = BitConverter.ToSingle(arr, j4);
                            float month = BitConverter.ToSingle(arr, j4 + 4);
                            float day = BitConverter.ToSingle(arr, j4 + 8);
                            float hour = BitConverter.ToSingle(arr, j4 + 12);
                            float minute = BitConverter.ToSingle(arr, j4 + 16);
                            float second = BitConverter.ToSingle(arr, j4 + 20);

                            // The DateTime constructor throws ArgumentOutOfRangeException for
                            // out-of-range parts, for example a month of 0 from a cleared clock.
                            // The old display is then kept and the pass goes on.
                            try
                            {
                                var dSDateTime = new DateTime((int)year, (int)month, (int)day, (int)hour, (int)minute, (int)second);
                                MainWindow._MainWindow.arc.InstrumentDateTime = dSDateTime.ToString("HH:mm:ss dd.MM.yyyy");
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                            }
                        }
                    }
                    break;

                case 3000:
                    int j5 = 3;
                    for (int k5 = 0; j5 <= arrsize && k5 < noregtoread; j5 = j5 + 4, k5++)
                    {
                        floatData = BitConverter.ToSingle(arr, j5);
                        int outputType = groupAddress + k5;
                        switch (outputType)
                        {
                            case 3001:
                                MainWindow._MainWindow.arc.SerialNo = RegisterValueConverter.GetFGMSerialNumberFromArray(arr, j5);
                                break;
                            case 3003:
                                MainWindow._MainWindow.arc.DspVersion = floatData;
                                break;
                            case 3005:
                                MainWindow._MainWindow.arc.SystemConfiguration = (int)floatData;
                                break;
                            case 3006:
                                MainWindow._MainWindow.arc.aout1_selected = floatData;
                                break;
                            case 3007:
                                MainWindow._MainWindow.arc.aout2_selected = floatData;
                                break;
                            case 3008:
                                MainWindow._MainWindow.arc.aout3_selected = floatData;
                                break;
                            case 3009:
                                MainWindow._MainWindow.arc.aout4_selected = floatData;
                                break;
                            case 3010:
                                MainWindow._MainWindow.arc.aout5_selected = floatData;
                                break;
                            case 3011:
                                MainWindow._MainWindow.arc.aout6_selected = floatData;
                                break;
                            case 3012:
                                MainWindow._MainWindow.arc.tbanalogout1range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3013:
                                MainWindow._MainWindow.arc.tbanalogout1range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3014:
                                MainWindow._MainWindow.arc.tbanalogout2range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3015:
                                MainWindow._MainWindow.arc.tbanalogout2range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3016:
                                MainWindow._MainWindow.arc.tbanalogout3range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3017:
                                MainWindow._MainWindow.arc.tbanalogout3range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3018:
                                MainWindow._MainWindow.arc.tbanalogout4range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3019:
                                MainWindow._MainWindow.arc.tbanalogout4range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3020:
                                MainWindow._MainWindow.arc.tbanalogout5range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3021:
                                MainWindow._MainWindow.arc.tbanalogout5range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3022:
                                MainWindow._MainWindow.arc.tbanalogout6range20ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3023:
                                MainWindow._MainWindow.arc.tbanalogout6range4ma = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3024:
                                MainWindow._MainWindow.arc.tbanalogout1testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3025:
                                MainWindow._MainWindow.arc.tbanalogout2testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3026:
                                MainWindow._MainWindow.arc.tbanalogout3testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3027:
                                MainWindow._MainWindow.arc.tbanalogout4testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3028:
                                MainWindow._MainWindow.arc.tbanalogout5testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3029:
                                MainWindow._MainWindow.arc.tbanalogout6testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 3031:
                    int j6 = 3;
                    for (int k6 = 0; j6 <= arrsize && k6 < noregtoread; j6 = j6 + 4, k6++)
                    {
                        floatData = BitConverter.ToSingle(arr, j6);
                        int outputType = groupAddress + k6;
                        switch (outputType)
                        {
                            case 3034:
                                MainWindow._MainWindow.arc.UartPrintoutSelected = (int)floatData;
                                break;
                            case 3047:
                                Pulse1Variable(floatData);
                                break;
                            case 3048:
                                Pulse2Variable(floatData);
                                break;
                            case 3049:
                                break;
                            case 3050:
                                break;
                            case 3051:
                                break;
                            case 3052:
                                MainWindow._MainWindow.arc.tbpulse1rangeoffset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3053:
                                MainWindow._MainWindow.arc.tbpulse1rangescale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3054:
                                MainWindow._MainWindow.arc.tbpulse2rangeoffset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3055:
                                MainWindow._MainWindow.arc.tbpulse2rangescale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3056:
                                break;
                            case 3057:
                                break;
                            case 3058:
                                break;
                            case 3059:
                                MainWindow._MainWindow.arc.tbpulse1testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 3060:
                                MainWindow._MainWindow.arc.tbpulse2testvalue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;

                case 4000:
                    int j7 = 3;
                    for (int k7 = 0; j7 <= arrsize && k7 < noregtoread; j7 = j7 + 4, k7++)
                    {
                        floatData = BitConverter.ToSingle(arr, j7);
                        int outputType = groupAddress + k7;
                        switch (outputType)
                        {
                            case 4028:
                                MainWindow._MainWindow.arc.TbClPrs1 = floatData.ToString("##0.000");
                                break;
                            case 4029:
                                MainWindow._MainWindow.arc.TbClTmp1 = floatData.ToString("##0.000");
                                break;
                        }
                    }
                    break;
                case 4031:
                    int j8 = 3;
                    for (int k8 = 0; j8 <= arrsize && k8 < noregtoread; j8 = j8 + 4, k8++)
                    {
                        floatData = BitConverter.ToSingle(arr, j8);
                        int outputType = groupAddress + k8;
                        switch (outputType)
                        {
                            case 4058:
                                MainWindow._MainWindow.arc.PressureInputOffset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4059:
                                MainWindow._MainWindow.arc.PressureInputScale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4060:
                                MainWindow._MainWindow.arc.TemperatureInputOffset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4061:
                                MainWindow._MainWindow.arc.TemperatureInputScale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 4062:
                    int j9 = 3;
                    for (int k9 = 0; j9 <= arrsize && k9 < noregtoread; j9 = j9 + 4, k9++)
                    {
                        floatData = BitConverter.ToSingle(arr, j9);
                        int outputType = groupAddress + k9;
                        switch (outputType)
                        {
                            case 4070:
                                CLInput(floatData);
                                break;
                            case 4071:         //HART
                                HARTInput(floatData);
                                break;
                            case 4075:
                                MainWindow._MainWindow.arc.cbPressIndex = (int)floatData;
                                break;
                            case 4076:
                                MainWindow._MainWindow.arc.cbTempIndex = (int)floatData;
                                break;
                            case 4080:
                                MainWindow._MainWindow.arc.PressureInputMinimumRange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4081:
                                MainWindow._MainWindow.arc.PressureInputMaximumRange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4082:
                                MainWindow._MainWindow.arc.TemperatureInputMinimumRange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 4083:
                                MainWindow._MainWindow.arc.TemperatureInputMaximumRange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 4093:
                    int j10 = 3;
                    for (int k10 = 0; j10 <= arrsize && k10 < noregtoread; j10 = j10 + 4, k10++)
                    {
                        floatData = BitConverter.ToSingle(arr, j10);
                        // Only register 4097 is used. The 4124 entry in DoRefresh has its own
                        // shorter length, but this group uses the default.
                        if (groupAddress + k10 == 4097)
                        {
                            MainWindow._MainWindow.arc.PtVersion = floatData;
                        }
                    }
                    break;

                case 5000:
                    int j11 = 3;
                    for (int k11 = 0; j11 <= arrsize && k11 < noregtoread; j11 = j11 + 4, k11++)
                    {
                        floatData = BitConverter.ToSingle(arr, j11);
                        int outputType = groupAddress + k11;
                        switch (outputType)
                        {
                            case 5020:
                                MainWindow._MainWindow.arc.tbanalogouto1offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5021:
                                MainWindow._MainWindow.arc.tbanalogouto1scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5022:
                                MainWindow._MainWindow.arc.tbanalogouto2offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5023:
                                MainWindow._MainWindow.arc.tbanalogouto2scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5024:
                                MainWindow._MainWindow.arc.tbanalogouto3offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5025:
                                MainWindow._MainWindow.arc.tbanalogouto3scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5026:
                                MainWindow._MainWindow.arc.tbanalogouto4offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5027:
                                MainWindow._MainWindow.arc.tbanalogouto4scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5028:
                                MainWindow._MainWindow.arc.tbanalogouto5offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5029:
                                MainWindow._MainWindow.arc.tbanalogouto5scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5030:
                                MainWindow._MainWindow.arc.tbanalogouto6offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 5031:
                    int j12 = 3;
                    for (int k12 = 0; j12 <= arrsize && k12 < noregtoread; j12 = j12 + 4, k12++)
                    {
                        floatData = BitConverter.ToSingle(arr, j12);
                        int outputType = groupAddress + k12;
                        switch (outputType)
                        {
                            case 5031:
                                MainWindow._MainWindow.arc.tbanalogouto6scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5040:
                                MainWindow._MainWindow.arc.tbfrequency1offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5041:
                                MainWindow._MainWindow.arc.tbfrequency1scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5042:
                                MainWindow._MainWindow.arc.tbfrequency2offset = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5043:
                                MainWindow._MainWindow.arc.tbfrequency2scale = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5044:
                                break;
                            case 5045:
                                break;
                            case 5046:
                                break;
                            case 5047:
                                break;
                            case 5048:
                                break;
                            case 5049:
                                break;
                            case 5050:
                                RefreshOutputEnable(floatData);
                                break;
                            case 5051:
                                PulseFrequencyConfiguration(floatData);
                                break;
                            case 5052:
                                MainWindow._MainWindow.arc.tbpulsewidthactive = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5053:
                                MainWindow._MainWindow.arc.tbpulsewidthpassive = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 5060:
                    int j13 = 3;
                    for (int k13 = 0; j13 <= arrsize && k13 < noregtoread; j13 = j13 + 4, k13++)
                    {
                        floatData = BitConverter.ToSingle(arr, j13);
                        int outputType = groupAddress + k13;
                        switch (outputType)
                        {
                            case 5060:
                                // The slave address is taken from the high byte of the register's
                                // integer value. For example, 0x0F01 gives 0x0F = 15.
                                int data1 = (int)floatData;
                                data1 = (data1 & 0xFF00) >> 8;
                                MainWindow._MainWindow.arc.ServicePortSlaveAddress = data1.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5062:
                                RefreshModbusParameters(outputType, floatData);
                                break;
                            case 5063:
                                RefreshModbusParameters(outputType, floatData);
                                break;
                            case 5065:
                                MainWindow._MainWindow.arc.DCSBaudRate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5066:
                                RefreshModbusParameters(outputType, floatData);
                                break;
                            case 5067:
                                MainWindow._MainWindow.arc.DCSBaseAddress = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5072:
                                MainWindow._MainWindow.arc.tbHARTpollingaddress = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 5077:
                                MainWindow._MainWindow.arc.HART1_selected = (int)floatData;
                                break;
                            case 5078:
                                MainWindow._MainWindow.arc.HART2_selected = (int)floatData;
                                break;
                            case 5079:
                                MainWindow._MainWindow.arc.HART3_selected = (int)floatData;
                                break;
                            case 5080:
                                MainWindow._MainWindow.arc.HART4_selected = (int)floatData;
                                break;
                        }
                    }
                    break;
                case 5093:
                    int j14 = 3;
                    for (int k14 = 0; j14 <= arrsize && k14 < noregtoread; j14 = j14 + 4, k14++)
                    {
                        floatData = BitConverter.ToSingle(arr, j14);
                        // Only register 5097 is used from this group. Its group is sized to 30
                        // registers by the length table in DoRefresh.
                        if (groupAddress + k14 == 5097)
                        {
                            MainWindow._MainWindow.arc.IoVersion = floatData;
                        }
                    }
                    break;

                case 10000:
                    int j15 = 3;
                    for (int k15 = 0; j15 <= arrsize && k15 < noregtoread; j15 = j15 + 4, k15++)
                    {
                        floatData = BitConverter.ToSingle(arr, j15);
                        int outputType = groupAddress + k15;
                        switch (outputType)
                        {
                            case 10000:
                                MainWindow._MainWindow.arc.TagNumber = RegisterValueConverter.GetFGMTagNumberFromArray(arr, j15);
                                break;
                            case 10005:
                                MainWindow._MainWindow.arc.Company = RegisterValueConverter.GetCompanyFromArray(arr, j15);
                                break;
                            case 10010:
                                MainWindow._MainWindow.arc.Installation = RegisterValueConverter.GetInstallationFromArray(arr, j15);
                                break;
                            case 10018:
                                MainWindow._MainWindow.arc.Description = RegisterValueConverter.GetDescriptionFromArray(arr, j15);
                                break;
                            case 10023:
                                MainWindow._MainWindow.arc.PipeInternalDia = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10024:
                                MainWindow._MainWindow.arc.MeasuredTransducerDistance = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10025:
                                MainWindow._MainWindow.arc.UltrasonicPathAngle = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10026:
                                MainWindow._MainWindow.arc.tbViscosity = floatData.ToString("0.000000##");
                                break;
                            case 10029:
                                MainWindow._MainWindow.arc.ChirpConfigurationSelected = (int)floatData;
                                break;
                            case 10030:
                                MainWindow._MainWindow.arc.TbCWLimitUp = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                // This is the second-path counterpart of the 10000 group. Register numbers are
                // offset by 10000 and write to the "...2" properties.
                case 20000:
                    int j1151 = 3;
                    for (int k1151 = 0; j1151 <= arrsize && k1151 < noregtoread; j1151 = j1151 + 4, k1151++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1151);
                        int outputType = groupAddress + k1151;
                        switch (outputType)
                        {
                            case 20023:
                                MainWindow._MainWindow.arc.PipeInternalDia2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20024:
                                MainWindow._MainWindow.arc.MeasuredTransducerDistance2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20025:
                                MainWindow._MainWindow.arc.UltrasonicPathAngle2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20026:
                                MainWindow._MainWindow.arc.tbViscosity2 = floatData.ToString("0.000000##");
                                break;
                            case 20029:
                                MainWindow._MainWindow.arc.ChirpConfigurationSelected2 = (int)floatData;
                                break;
                            case 20030:
                                MainWindow._MainWindow.arc.TbCWLimitUp2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 10031:
                    int j16 = 3;
                    for (int k16 = 0; j16 <= arrsize && k16 < noregtoread; j16 = j16 + 4, k16++)
                    {
                        floatData = BitConverter.ToSingle(arr, j16);
                        int outputType = groupAddress + k16;
                        switch (outputType)
                        {
                            case 10031:
                                MainWindow._MainWindow.arc.TbCWLimitDown = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10032:
                                MainWindow._MainWindow.arc.ChirpPatternSelected = (int)floatData;
                                break;
                            case 10033:
                                MainWindow._MainWindow.arc.TbChirpLimit1 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10034:
                                MainWindow._MainWindow.arc.TbChirpLimit2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10035:
                                MainWindow._MainWindow.arc.Tbuscenterfreq = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10036:
                                MainWindow._MainWindow.arc.Tbuschirpbandwidth = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10037:
                                {
                                    var dataType = (int)floatData;
                                    // The meter value maps onto the selector index: -1 goes to 0
                                    // and 1 stays 1, and any other value, including 0, goes to -1.
                                    switch (dataType)
                                    {
                                        case -1:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 0;   //Auto
                                            break;
                                        case 1:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = 1;   //Rising(low to high freq.)
                                            break;
                                        default:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected = -1;  //Falling (high to low freq.)
                                            break;
                                    }
                                }
                                break;
                            case 10038:
                                MainWindow._MainWindow.arc.Tbuschirpamplitude = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10040:
                                MainWindow._MainWindow.arc.Tbuschirpburstwidth = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10041:
                                MainWindow._MainWindow.arc.TbusCWburstwidth = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10042:
                                MainWindow._MainWindow.arc.TbusCWfrequency = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10043:
                                MainWindow._MainWindow.arc.TbusCWamplitude = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10044:
                                // Convert.ToBoolean on a float is true for any nonzero value,
                                // including NaN.
                                MainWindow._MainWindow.arc.cbxAGCenabled = Convert.ToBoolean(floatData);
                                break;
                            case 10045:
                                MainWindow._MainWindow.arc.tbgccwupstream = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10046:
                                MainWindow._MainWindow.arc.tbgccwdownstream = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10047:
                                MainWindow._MainWindow.arc.tbgcchirpupstream = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10048:
                                MainWindow._MainWindow.arc.tbgcchirpdownstream = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10049:
                                MainWindow._MainWindow.arc.Tbusminpingrate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10050:
                                MainWindow._MainWindow.arc.Tbussignalprocrawdata = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10051:
                                MainWindow._MainWindow.arc.Tbussignalprocprocdata = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10052:
                                MainWindow._MainWindow.arc.Tbussignalproctof = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10053:
                                MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10058:
                                MainWindow._MainWindow.arc.Tbuschirpsamplerate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10059:
                                MainWindow._MainWindow.arc.TbusCWsamplerate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10060:
                                MainWindow._MainWindow.arc.tbalarmsfvmax = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10061:
                                MainWindow._MainWindow.arc.tbalarmsfvmin = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 20031:
                    int j1161 = 3;
                    for (int k1161 = 0; j1161 <= arrsize && k1161 < noregtoread; j1161 = j1161 + 4, k1161++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1161);
                        int outputType = groupAddress + k1161;
                        switch (outputType)
                        {
                            case 20031:
                                MainWindow._MainWindow.arc.TbCWLimitDown2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20032:
                                MainWindow._MainWindow.arc.ChirpPatternSelected2 = (int)floatData;
                                break;
                            case 20033:
                                MainWindow._MainWindow.arc.TbChirpLimit12 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20034:
                                MainWindow._MainWindow.arc.TbChirpLimit22 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20035:
                                MainWindow._MainWindow.arc.Tbuscenterfreq2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20036:
                                MainWindow._MainWindow.arc.Tbuschirpbandwidth2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20037:
                                {
                                    var dataType = (int)floatData;
                                    switch (dataType)
                                    {
                                        case -1:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = 0;   //Auto
                                            break;
                                        case 1:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = 1;   //Rising(low to high freq.)
                                            break;
                                        default:
                                            MainWindow._MainWindow.arc.ChirpSweepDirectionSelected2 = -1;  //Falling (high to low freq.)
                                            break;
                                    }
                                }
                                break;
                            case 20038:
                                MainWindow._MainWindow.arc.Tbuschirpamplitude2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20040:
                                MainWindow._MainWindow.arc.Tbuschirpburstwidth2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20041:
                                MainWindow._MainWindow.arc.TbusCWburstwidth2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20042:
                                MainWindow._MainWindow.arc.TbusCWfrequency2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20043:
                                MainWindow._MainWindow.arc.TbusCWamplitude2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20044:
                                MainWindow._MainWindow.arc.cbxAGCenabled2 = Convert.ToBoolean(floatData);
                                break;
                            case 20045:
                                MainWindow._MainWindow.arc.tbgccwupstream2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20046:
                                MainWindow._MainWindow.arc.tbgccwdownstream2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20047:
                                MainWindow._MainWindow.arc.tbgcchirpupstream2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20048:
                                MainWindow._MainWindow.arc.tbgcchirpdownstream2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20049:
                                MainWindow._MainWindow.arc.Tbusminpingrate2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20050:
                                MainWindow._MainWindow.arc.Tbussignalprocrawdata2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20051:
                                MainWindow._MainWindow.arc.Tbussignalprocprocdata2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20052:
                                MainWindow._MainWindow.arc.Tbussignalproctof2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20053:
                                MainWindow._MainWindow.arc.Tbusnoofperusedforphasedet2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20058:
                                MainWindow._MainWindow.arc.Tbuschirpsamplerate2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20059:
                                MainWindow._MainWindow.arc.TbusCWsamplerate2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20060:
                                MainWindow._MainWindow.arc.tbalarmsfvmax2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20061:
                                MainWindow._MainWindow.arc.tbalarmsfvmin2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 10062:
                    int j17 = 3;
                    for (int k17 = 0; j17 <= arrsize && k17 < noregtoread; j17 = j17 + 4, k17++)
                    {
                        floatData = BitConverter.ToSingle(arr, j17);
                        int outputType = groupAddress + k17;
                        switch (outputType)
                        {
                            case 10062:
                                MainWindow._MainWindow.arc.tbalarmssvmax = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10063:
                                MainWindow._MainWindow.arc.tbalarmssvmin = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10064:
                                MainWindow._MainWindow.arc.tbalarmsfvmaxchange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10065:
                                MainWindow._MainWindow.arc.tbalarmssvmaxchange = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10067:
                                MainWindow._MainWindow.arc.tbCutOffVelocity = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10068:
                                MainWindow._MainWindow.arc.tbalarmspressmax = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10069:
                                MainWindow._MainWindow.arc.tbalarmspressmin = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10070:
                                MainWindow._MainWindow.arc.tbalarmstempmax = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10071:
                                MainWindow._MainWindow.arc.tbalarmstempmin = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10072:
                                MainWindow._MainWindow.arc.TransducerType = (int)floatData;   //2: Pro measuring trans.
                                break;
                            case 10073:
                                // The float holds two numbers: the integer part is the transducer
                                // id and two decimal places are the suffix. 1234.05 gives
                                // "1234U-05".
                                int transId;
                                double secondPart;
                                int secondPartAsInteger;
                                //two numbers, should be separated with a letter
                                transId = (int)Math.Floor(floatData);
                                secondPart = floatData - Math.Floor(floatData);   //Taking fractional part
                                secondPart = 100.0 * secondPart;
                                // The float cannot hold .05 exactly (1234.05f has a fraction near
                                // 0.0498), so the scaled fraction is rounded rather than
                                // truncated. Otherwise 05 would become 04.
                                secondPart = Math.Round(secondPart);
                                secondPartAsInteger = (int)secondPart;
                                // The id is padded to four digits here. The second-path variant at
                                // 20073 pads to three.
                                MainWindow._MainWindow.arc.tbutserialupstreamtrans = transId.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "U-" + secondPartAsInteger.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                                break;
                            case 10074:
                                transId = (int)Math.Floor(floatData);
                                secondPart = floatData - Math.Floor(floatData);   //Taking fractional part
                                secondPart = 100.0 * secondPart;
                                secondPart = Math.Round(secondPart);
                                secondPartAsInteger = (int)secondPart;
                                MainWindow._MainWindow.arc.tbutserialdownstreamtrans = transId.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + "D-" + secondPartAsInteger.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                                break;
                            case 10075:
                                MainWindow._MainWindow.arc.tbInstallationDate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10076:
                                MainWindow._MainWindow.arc.tbutchirpdelayup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10077:
                                MainWindow._MainWindow.arc.tbutchirpdelaydown = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10078:
                                MainWindow._MainWindow.arc.tbutcwdelayup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10079:
                                MainWindow._MainWindow.arc.tbutcwdelaydown = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10082:
                                MainWindow._MainWindow.arc.tbStdTemperature = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10083:
                                MainWindow._MainWindow.arc.tbStdPressure = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10087:
                                MainWindow._MainWindow.arc.tb24hTotalizerResetTime = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10088:
                                MainWindow._MainWindow.arc.Tbchirpmeasup = floatData.ToString("############0.#########");
                                break;
                            case 10089:
                                MainWindow._MainWindow.arc.Tbchirpmeasdn = floatData.ToString("############0.#########");
                                break;
                            case 10090:
                                MainWindow._MainWindow.arc.TbCWmeasup = floatData.ToString("############0.#########");
                                break;
                            case 10091:
                                MainWindow._MainWindow.arc.TbCWmeasdn = floatData.ToString("############0.#########");
                                break;
                            case 10092:
                                MainWindow._MainWindow.arc.TbCCpressure = floatData.ToString("#####0.######");
                                break;
                        }
                    }
                    break;
                case 20062:
                    int j1171 = 3;
                    for (int k1171 = 0; j1171 <= arrsize && k1171 < noregtoread; j1171 = j1171 + 4, k1171++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1171);
                        int outputType = groupAddress + k1171;
                        switch (outputType)
                        {
                            case 20062:
                                MainWindow._MainWindow.arc.tbalarmssvmax2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20063:
                                MainWindow._MainWindow.arc.tbalarmssvmin2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20064:
                                MainWindow._MainWindow.arc.tbalarmsfvmaxchange2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20065:
                                MainWindow._MainWindow.arc.tbalarmssvmaxchange2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20067:
                                MainWindow._MainWindow.arc.tbCutOffVelocity2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20072:
                                MainWindow._MainWindow.arc.TransducerType2 = (int)floatData;   //2: Pro measuring trans.
                                break;
                            case 20073:
                                // Same id/suffix split as 10073, but padded to three digits. For
                                // example, 12.07 gives "012U-07".
                                int transId = (int)Math.Floor(floatData);
                                double secondPart = floatData - Math.Floor(floatData);   //Taking fractional part
                                secondPart = 100.0 * secondPart;
                                secondPart = Math.Round(secondPart);
                                int secondPartAsInteger = (int)secondPart;
                                MainWindow._MainWindow.arc.tbutserialupstreamtrans2 = transId.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "U-" + secondPartAsInteger.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                                break;
                            case 20074:
                                transId = (int)Math.Floor(floatData);
                                secondPart = floatData - Math.Floor(floatData);   //Taking fractional part
                                secondPart = 100.0 * secondPart;
                                secondPart = Math.Round(secondPart);
                                secondPartAsInteger = (int)secondPart;
                                MainWindow._MainWindow.arc.tbutserialdownstreamtrans2 = transId.ToString(CultureInfo.InvariantCulture).PadLeft(3, '0') + "D-" + secondPartAsInteger.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                                break;
                            case 20075:
                                MainWindow._MainWindow.arc.tbInstallationDate2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20076:
                                MainWindow._MainWindow.arc.tbutchirpdelayup2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20077:
                                MainWindow._MainWindow.arc.tbutchirpdelaydown2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20078:
                                MainWindow._MainWindow.arc.tbutcwdelayup2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20079:
                                MainWindow._MainWindow.arc.tbutcwdelaydown2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20082:
                                MainWindow._MainWindow.arc.tbStdTemperature2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20083:
                                MainWindow._MainWindow.arc.tbStdPressure2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20088:
                                MainWindow._MainWindow.arc.Tbchirpmeasup2 = floatData.ToString("############0.#########");
                                break;
                            case 20089:
                                MainWindow._MainWindow.arc.Tbchirpmeasdn2 = floatData.ToString("############0.#########");
                                break;
                            case 20090:
                                MainWindow._MainWindow.arc.TbCWmeasup2 = floatData.ToString("############0.#########");
                                break;
                            case 20091:
                                MainWindow._MainWindow.arc.TbCWmeasdn2 = floatData.ToString("############0.#########");
                                break;
                            case 20092:
                                MainWindow._MainWindow.arc.TbCCpressure2 = floatData.ToString("#####0.######");
                                break;
                        }
                    }
                    break;
                case 10093:
                    int j18 = 3;
                    for (int k18 = 0; j18 <= arrsize && k18 < noregtoread; j18 = j18 + 4, k18++)
                    {
                        floatData = BitConverter.ToSingle(arr, j18);
                        int outputType = groupAddress + k18;
                        switch (outputType)
                        {
                            case 10093:
                                MainWindow._MainWindow.arc.TbCCtemperature = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10094:
                                MainWindow._MainWindow.arc.CbxCCenabled = Convert.ToBoolean(floatData);
                                break;
                            case 10095:
                                MainWindow._MainWindow.arc.TrigSignalSelected = floatData;
                                break;
                            case 10098:
                                MainWindow._MainWindow.arc.ChirpPreprocessingSelected = floatData;
                                break;
                            case 10099:
                                MainWindow._MainWindow.arc.cbxDCSTemperatureInputenabled = Convert.ToBoolean(floatData);
                                break;
                            case 10100:
                                MainWindow._MainWindow.arc.cbxDCSPresssureInputenabled = Convert.ToBoolean(floatData);
                                break;
                            case 10107:
                                MainWindow._MainWindow.arc.cbxEdmEnabled = Convert.ToBoolean(floatData);
                                break;
                            case 10110:
                                MainWindow._MainWindow.arc.Tbusupdaterate = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10116:
                                MainWindow._MainWindow.arc.TheoreticalTransducerDistance = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 20093:
                    int j1181 = 3;
                    for (int k1181 = 0; j1181 <= arrsize && k1181 < noregtoread; j1181 = j1181 + 4, k1181++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1181);
                        int outputType = groupAddress + k1181;
                        switch (outputType)
                        {
                            case 20093:
                                MainWindow._MainWindow.arc.TbCCtemperature2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20094:
                                MainWindow._MainWindow.arc.CbxCCenabled2 = Convert.ToBoolean(floatData);
                                break;
                            case 20098:
                                MainWindow._MainWindow.arc.ChirpPreprocessingSelected2 = floatData;
                                break;
                            case 20110:
                                MainWindow._MainWindow.arc.Tbusupdaterate2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20116:
                                MainWindow._MainWindow.arc.TheoreticalTransducerDistance2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 10124:
                    int j19 = 3;
                    for (int k19 = 0; j19 <= arrsize && k19 < noregtoread; j19 = j19 + 4, k19++)
                    {
                        floatData = BitConverter.ToSingle(arr, j19);
                        int outputType = groupAddress + k19;
                        switch (outputType)
                        {
                            case 10126:
                                MainWindow._MainWindow.arc.TbCWphaseup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10127:
                                MainWindow._MainWindow.arc.TbCWphasedn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10128:
                                MainWindow._MainWindow.arc.Tbchirptofup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10129:
                                MainWindow._MainWindow.arc.Tbchirptofdn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10130:
                                MainWindow._MainWindow.arc.TbnoofCWperup = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10131:
                                MainWindow._MainWindow.arc.TbnoofCWperdn = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 10155:
                    int j20 = 3;
                    for (int k20 = 0; j20 <= arrsize && k20 < noregtoread; j20 = j20 + 4, k20++)
                    {
                        floatData = BitConverter.ToSingle(arr, j20);
                        int outputType = groupAddress + k20;
                        switch (outputType)
                        {
                            case 10161:
                                MainWindow._MainWindow.arc.TemperatureFallbackValue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10163:
                                MainWindow._MainWindow.arc.PressureFallbackValue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10166:
                                MainWindow._MainWindow.arc.tbmwcfirstrangeb = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10178:
                                MainWindow._MainWindow.arc.tbagcnoofsamples = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10180:
                                MainWindow._MainWindow.arc.tbagcmaxchirp = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10181:
                                MainWindow._MainWindow.arc.tbagclowlimit = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;
                case 20155:
                    int j1201 = 3;
                    for (int k1201 = 0; j1201 <= arrsize && k1201 < noregtoread; j1201 = j1201 + 4, k1201++)
                    {
                        floatData = BitConverter.ToSingle(arr, j1201);
                        int outputType = groupAddress + k1201;
                        switch (outputType)
                        {
                            case 20166:
                                MainWindow._MainWindow.arc.tbmwcfirstrangeb2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20178:
                                MainWindow._MainWindow.arc.tbagcnoofsamples2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20180:
                                MainWindow._MainWindow.arc.tbagcmaxchirp2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20181:
                                MainWindow._MainWindow.arc.tbagclowlimit2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20179:
                                break;
                        }
                    }
                    break;
                case 10182:
                    int j21 = 3;
                    for (int k21 = 0; j21 <= arrsize && k21 < noregtoread; j21 = j21 + 4, k21++)
                    {
                        floatData = BitConverter.ToSingle(arr, j21);
                        int outputType = groupAddress + k21;
                        switch (outputType)
                        {
                            case 10190:
                                MainWindow._MainWindow.arc.AveragingSelected = floatData;
                                break;
                            case 10202:
                                MainWindow._MainWindow.arc.Resolution = (int)floatData;
                                break;
                            case 10203:
                                MainWindow._MainWindow.arc.tbQoSAlarm = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10204:
                                MainWindow._MainWindow.arc.tbQoSWarning = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10205:
                                MainWindow._MainWindow.arc.agQoSValue = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 10211:
                                MainWindow._MainWindow.arc.Tb10211averaging = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;

                case 20182:
                    for (int j211 = 3, k211 = 0; j211 <= arrsize && k211 < noregtoread; j211 = j211 + 4, k211++)
                    {
                        floatData = BitConverter.ToSingle(arr, j211);
                        int outputType = groupAddress + k211;
                        switch (outputType)
                        {
                            case 20190:
                                MainWindow._MainWindow.arc.AveragingSelected2 = floatData;
                                break;
                            case 20202:
                                MainWindow._MainWindow.arc.Resolution2 = (int)floatData;
                                break;
                            case 20203:
                                MainWindow._MainWindow.arc.tbQoSAlarm2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20204:
                                MainWindow._MainWindow.arc.tbQoSWarning2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20205:
                                MainWindow._MainWindow.arc.agQoSValue2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                            case 20211:
                                MainWindow._MainWindow.arc.Tb10211averaging2 = floatData.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Decodes the CL input enable bits into the two checkboxes.
        /// </summary>
        public static void CLInput(float data)
        {
            var value = (int)data;

            // Only bit 5 (32) and bit 7 (128) are used, giving the pressure and temperature
            // enables. All other bits are ignored.
            var enable = (value & 32) >> 5;
            MainWindow._MainWindow.arc.cbxCLPressureEnable = Convert.ToBoolean(enable);

            enable = (value & 128) >> 7;
            MainWindow._MainWindow.arc.cbxCLTemperatureEnable = Convert.ToBoolean(enable);
        }



        /// <summary>
        /// Decodes a packed HART source word into selector indices. A field with an unlisted bit
        /// pattern leaves its property unchanged.
        /// </summary>
        public static void HARTInput(float data)
        {
            var dataValue = (int)data;
            int myAnd;

            // 3104 = 0xC20 masks bits 11, 10 and 5. The combinations listed select the pressure
            // source. Any other combination leaves HARTpressureInput at its previous value.
            myAnd = (dataValue & 3104);
            switch (myAnd)
            {
                case 2048:
                    MainWindow._MainWindow.arc.HARTpressureInput = 0;       // Pressure
                    break;
                case 1024:
                    MainWindow._MainWindow.arc.HARTpressureInput = 1;       // DCS Pres
                    break;
                case 3072:
                    MainWindow._MainWindow.arc.HARTpressureInput = 2;       // CL Pres 1
                    break;
                case 2080:
                    MainWindow._MainWindow.arc.HARTpressureInput = 3;       // CL Pres 2
                    break;
            }

            // 49280 = 0xC080 masks bits 15, 14 and 7, laid out like the pressure field.
            // Combinations outside the four cases leave HARTtemperatureInput unchanged.
            myAnd = (dataValue & 49280);
            switch (myAnd)
            {
                case 32768:
                    MainWindow._MainWindow.arc.HARTtemperatureInput = 0;    // Temperature
                    break;
                case 16384:
                    MainWindow._MainWindow.arc.HARTtemperatureInput = 1;    // DCS Temp
                    break;
                case 49152:
                    MainWindow._MainWindow.arc.HARTtemperatureInput = 2;    // CL Temp 1
                    break;
                case 32896:
                    MainWindow._MainWindow.arc.HARTtemperatureInput = 3;    // CL Temp 2
                    break;
            }



            // Bits 2-3 select the first variable and bits 0-1 the second. Both 2-bit fields cover
            // all four values, so these two always assign.
            myAnd = (dataValue & 12);
            switch (myAnd)
            {
                case 0:
                    MainWindow._MainWindow.arc.HARTvar1 = 0;                // Mass flow
                    break;
                case 4:
                    MainWindow._MainWindow.arc.HARTvar1 = 1;                // Std Vol Flow
                    break;
                case 8:
                    MainWindow._MainWindow.arc.HARTvar1 = 2;                // Act Vol flow
                    break;
                case 12:
                    MainWindow._MainWindow.arc.HARTvar1 = 3;                // Vel of Sound
                    break;
            }

            myAnd = (dataValue & 3);
            switch (myAnd)
            {
                case 0:
                    MainWindow._MainWindow.arc.HARTvar2 = 0;                // Mass flow
                    break;
                case 1:
                    MainWindow._MainWindow.arc.HARTvar2 = 1;                // Std Vol Flow
                    break;
                case 2:
                    MainWindow._MainWindow.arc.HARTvar2 = 2;                // Act Vol flow
                    break;
                case 3:
                    MainWindow._MainWindow.arc.HARTvar2 = 3;                // Vel of Sound
                    break;
            }
        }

        /// <summary>
        /// Maps a register number stored in the meter onto the pulse 1 selector index.
        /// </summary>
        public static void Pulse1Variable(float f1)
        {
            // The position in this list is the selector index, so the order must match the item
            // order of the pulse 1 selector. A value that is not in the list leaves
            // cbPulse1Variable unchanged.
            var value1 = new[] { 1008, 1009, 1010, 1021, 1022, 1023, 1031, 1030, 3059, 1040, 1041, 1042 };
            var dataType = (int)f1;
            for (var cbTmpCnt1 = 0; cbTmpCnt1 < value1.Length; cbTmpCnt1++)
            {
                if (value1[cbTmpCnt1] != dataType)
                {
                    continue;
                }

                MainWindow._MainWindow.arc.cbPulse1Variable = cbTmpCnt1;
                break;
            }
        }

        /// <summary>
        /// Maps a register number stored in the meter onto the pulse 2 selector index.
        /// </summary>
        public static void Pulse2Variable(float f1)
        {
            // This is the same list as for pulse 1 except for entry 8 (3060 instead of 3059). The
            // order must match the pulse 2 selector.
            var value1 = new[] { 1008, 1009, 1010, 1021, 1022, 1023, 1031, 1030, 3060, 1040, 1041, 1042 };
            var dataType = (int)f1;
            for (var cbTmpCnt = 0; cbTmpCnt < value1.Length; cbTmpCnt++)
            {
                if (value1[cbTmpCnt] != dataType)
                {
                    continue;
                }

                MainWindow._MainWindow.arc.cbPulse2Variable = cbTmpCnt;
                break;
            }
        }

        /// <summary>
        /// Decodes pulse modes and polarities from one packed word.
        /// </summary>
        public static void PulseFrequencyConfiguration(float f1)
        {
            // The cast to short keeps only the low 16 bits. The pulse-mode, polarity and enable
            // bits used below all sit inside that range.
            var data = (short)f1;

            // 2112 = 0x840 masks bits 6 and 11. Neither, bit 6 or bit 11 give modes 0, 1 and 2.
            // Both set matches no case and leaves Pulse1_mode unchanged.
            var value1 = data & 2112;
            switch (value1)
            {
                case 0:
                    MainWindow._MainWindow.arc.Pulse1_mode = 0;
                    break;
                case 0x40:
                    MainWindow._MainWindow.arc.Pulse1_mode = 1;
                    break;
                case 0x800:
                    MainWindow._MainWindow.arc.Pulse1_mode = 2;
                    break;
            }

            // 4224 = 0x1080 masks bits 7 and 12 for pulse 2, with the same 0/1/2 mapping. Both set
            // leaves Pulse2_mode unchanged.
            value1 = data & 4224;
            switch (value1)
            {
                case 0:
                    MainWindow._MainWindow.arc.Pulse2_mode = 0;
                    break;
                case 0x80:
                    MainWindow._MainWindow.arc.Pulse2_mode = 1;
                    break;
                case 0x1000:
                    MainWindow._MainWindow.arc.Pulse2_mode = 2;
                    break;
            }

            // Bit 0 is polarity for pulse 1 and bit 1 for pulse 2, stored as 0 or 1.
            value1 = data & 1;
            MainWindow._MainWindow.arc.cbPolarity1 = value1;

            value1 = (data & 2) >> 1;
            MainWindow._MainWindow.arc.cbPolarity2 = value1;
        }

        /// <summary>
        /// Each enable checkbox is set from its own single bit, so every flag is always assigned.
        /// </summary>
        public static void RefreshOutputEnable(float f1)
        {
            // These are enable flags, one bit each: bits 0-1 are the pulse outputs, bit 8 HART,
            // bit 9 Modbus, and bits 10-15 the six CL outputs. For example, 0x0301 gives pulse 1,
            // HART and Modbus enabled and everything else off.
            var data = (int)f1;

            var value2 = data & 1;
            MainWindow._MainWindow.arc.cbxPulse1Enabled = Convert.ToBoolean(value2);

            value2 = (data & 2) >> 1;
            MainWindow._MainWindow.arc.cbxPulse2Enabled = Convert.ToBoolean(value2);

            value2 = (data & 256) >> 8;
            MainWindow._MainWindow.arc.cbxHARTenabled = Convert.ToBoolean(value2);

            value2 = (data & 512) >> 9;
            MainWindow._MainWindow.arc.cbxModbus = Convert.ToBoolean(value2);

            value2 = (data & 1024) >> 10;
            MainWindow._MainWindow.arc.cbxCL1Enabled = Convert.ToBoolean(value2);

            value2 = (data & 2048) >> 11;
            MainWindow._MainWindow.arc.cbxCL2Enabled = Convert.ToBoolean(value2);

            value2 = (data & 4096) >> 12;
            MainWindow._MainWindow.arc.cbxCL3Enabled = Convert.ToBoolean(value2);

            value2 = (data & 8192) >> 13;
            MainWindow._MainWindow.arc.cbxCL4Enabled = Convert.ToBoolean(value2);

            value2 = (data & 16384) >> 14;
            MainWindow._MainWindow.arc.cbxCL5Enabled = Convert.ToBoolean(value2);

            value2 = (data & 32768) >> 15;
            MainWindow._MainWindow.arc.cbxCL6Enabled = Convert.ToBoolean(value2);
        }

        /// <summary>
        /// Handles the packed Modbus registers 5062, 5063 and 5066 from the 5060 group.
        /// </summary>
        public static void RefreshModbusParameters(int address, float f1)
        {
            // The three checks are independent ifs. Each address handles only its own register,
            // and any other address does nothing.
            if (address == 5062)
            {
                var value1 = (int)f1;
                switch (value1)
                {
                    // The two accepted values differ only in bit 4 (0x10), which carries the
                    // termination flag. Any other value shows a message and leaves
                    // ServicePortTerminationEnabled unchanged.
                    case 0x1103:
                        MainWindow._MainWindow.arc.ServicePortTerminationEnabled = false;
                        break;
                    case 0x1113:
                        MainWindow._MainWindow.arc.ServicePortTerminationEnabled = true;
                        break;
                    default:
                        MessageBox.Show("RefreshTabModbus() error.");
                        break;
                }
            }

            if (address == 5063)
            {
                var modbusConfiguration = (int)f1;
                int cascadingMasterAddress;
                int cascadingByteOrdering;
                int cascadingRegisterSpacing;
                int cascadingRegisterSize;
                int cascadingModbusMode;

                // The packed configuration word is split by CommsManager. The parts are stored as
                // the DCS settings.
                CommsManager.Instance.DecryptDCSConfigurationValue(modbusConfiguration, out cascadingMasterAddress, out cascadingByteOrdering, out cascadingRegisterSpacing, out cascadingRegisterSize, out cascadingModbusMode);

                MainWindow._MainWindow.arc.DCSSlaveAddress = cascadingMasterAddress.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.DCSByteOrdering = cascadingByteOrdering;
                MainWindow._MainWindow.arc.DCSRegisterSpacing = cascadingRegisterSpacing;
                MainWindow._MainWindow.arc.DCSRegisterSize = cascadingRegisterSize;
                MainWindow._MainWindow.arc.DCSModbusMode = cascadingModbusMode;

            }

            if (address == 5066)
            {
                var frameConfiguration = (int)f1;
                int termination, parity, dataBits, stopBits, txEnableDelay;

                // The out parameters come back in the order the call declares, which differs from
                // the order of the local declarations above.
                CommsManager.Instance.DecryptDCSFrameFormat(frameConfiguration, out txEnableDelay, out termination, out parity, out dataBits, out stopBits);

                MainWindow._MainWindow.arc.DCSParity = parity;
                MainWindow._MainWindow.arc.DCSDataBits = dataBits;
                MainWindow._MainWindow.arc.DCSStopBits = stopBits;
                MainWindow._MainWindow.arc.DCSTxEnableDelay = txEnableDelay.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.DCSTerminationEnabled = Convert.ToBoolean(termination);
            }
        }
    }
}
