using Lorvanex.UI.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Lorvanex.UI
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl, IDisposable
    {
        #region Fields

        public System.Timers.Timer _dashboardRefreshTimer;
        private int _refreshCount = 0;
        int index = 0;

        #endregion // Fields

        /// <summary>
        /// Any sparkline history from an earlier session is cleared before the first draw.
        /// </summary>
        public Dashboard()
        {
            InitializeComponent();
            DataLayer dl = new DataLayer();
            dl.ClearDataLog();

            // These default bands split the 0..200 QoS scale into thirds. SetupScreen replaces
            // them with the device thresholds.
            GaugeRangeLow1.Min = 0;
            GaugeRangeLow1.Max = 67;

            GaugeRangeMid1.Min = 67;
            GaugeRangeMid1.Max = 133;

            GaugeRangeHigh1.Min = 133;
            GaugeRangeHigh1.Max = 200;

            GaugeRangeLow2.Min = 0;
            GaugeRangeLow2.Max = 67;

            GaugeRangeMid2.Min = 67;
            GaugeRangeMid2.Max = 133;

            GaugeRangeHigh2.Min = 133;
            GaugeRangeHigh2.Max = 200;

            //-----setup refresh timer
            _dashboardRefreshTimer = new System.Timers.Timer();
            _dashboardRefreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent_LiveDataAndAlarms);
            _dashboardRefreshTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            // The interval is set, but the timer is not started here. Refresh starts it, and the
            // first tick arrives 5 s later.
            _dashboardRefreshTimer.Interval = 5000;
        }

        /// <summary>
        /// The warning and alarm thresholds define the band edges: green runs 0..warning, orange
        /// warning..alarm, and red alarm..200. A threshold that fails to parse becomes 0 and
        /// collapses its band.
        /// </summary>
        public void SetupScreen()
        {
            double.TryParse(MainWindow._MainWindow.arc.tbQoSWarning, NumberStyles.Float, CultureInfo.InvariantCulture, out double qosW);
            double.TryParse(MainWindow._MainWindow.arc.tbQoSAlarm, NumberStyles.Float, CultureInfo.InvariantCulture, out double qosA);

            GaugeRangeLow1.Min = 0;
            GaugeRangeLow1.Max = qosW;

            GaugeRangeMid1.Min = qosW;
            GaugeRangeMid1.Max = qosA;

            GaugeRangeHigh1.Min = qosA;
            GaugeRangeHigh1.Max = 200;

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                double.TryParse(MainWindow._MainWindow.arc.tbQoSWarning2, NumberStyles.Float, CultureInfo.InvariantCulture, out double qosW2);
                double.TryParse(MainWindow._MainWindow.arc.tbQoSAlarm2, NumberStyles.Float, CultureInfo.InvariantCulture, out double qosA2);

                GaugeRangeLow2.Min = 0;
                GaugeRangeLow2.Max = qosW2;

                GaugeRangeMid2.Min = qosW2;
                GaugeRangeMid2.Max = qosA2;

                GaugeRangeHigh2.Min = qosA2;
                GaugeRangeHigh2.Max = 200;
            }

            // On firmware older than v1_01, rows 1, 9 and 10 of AlarmsGrid are collapsed. Those
            // indexes depend on the row order in Dashboard.xaml.
            if (!Firmware.AllowedByFirmware(Firmware.FirmwareVersion.v1_01, MainWindow._MainWindow.arc.DspVersion))
            {
                AlarmsGrid.RowDefinitions[1].Height = new GridLength(0);//hides GasComposition alarm light
                AlarmsGrid.RowDefinitions[9].Height = new GridLength(0);//hides QoS alarm and warrning lights
                AlarmsGrid.RowDefinitions[10].Height = new GridLength(0);
            }

            DrawSparklineGraphs();

        }

        #region Dashboard Refresh Timer Stuff
        private void OnTimedEvent_LiveDataAndAlarms(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The timer fires on a thread-pool thread, and Visibility belongs to the UI thread, so
            // it is read there through the Dispatcher.
            if (this.Dispatcher.Invoke(() => this.Visibility) != Visibility.Visible)
            {
                return;
            }
            // Polling only runs when there is a data source: either demo mode or an open serial
            // port.
            if (!(MainWindow._MainWindow.arc.IsDemoMode || MainWindow._MainWindow.arc.IsComPortOpen))
            {
                return;
            }
            // The using disposes the worker right after RunWorkerAsync returns, while DoWork still
            // runs. Disposal does not cancel the work, so the block only scopes the object.
            using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    if (MainWindow._MainWindow.arc.IsDemoMode)
                    {
                        //get data from csv file
                        List<DemoDashboardData> reviewedList = File.ReadAllLines(FileHelper.AssemblyDirectory + "\\DemoDashboardData.csv")
                                        .Skip(1)    // skip the first line (header)
                                        .Select(v => DemoDashboardData.FromCsv(v))
                                        .ToList();
                        // index is a field, so the demo replay advances one CSV row per tick
                        // across calls and wraps to row 0 after the last row. With 10 rows the
                        // order is 1,2,…,9,0,1.
                        index++;
                        if (index >= reviewedList.Count) { index = 0; }
                        DemoDashboardData randomData = reviewedList[index];

                        MainWindow._MainWindow.arc.agQoSValue = randomData.QOS1.ToString(CultureInfo.InvariantCulture);
                        MainWindow._MainWindow.arc.agQoSValue2 = randomData.QOS2.ToString(CultureInfo.InvariantCulture);

                        MainWindow._MainWindow.SetAlarmValues(randomData.Alarm1, false);
                        MainWindow._MainWindow.SetAlarmValues(randomData.Alarm2, true);

                        MainWindow._MainWindow.arc.FlowVelocity = randomData.Velocity.ToString("##0.000");
                        MainWindow._MainWindow.arc.actVolumeFlow = randomData.ActualVolumeFlow.ToString("######0.00");
                        MainWindow._MainWindow.arc.stdVolumeFlow = randomData.StandardVolumeFlow.ToString("######0.00");
                        MainWindow._MainWindow.arc.massFlow = randomData.MassFlow.ToString(CultureInfo.InvariantCulture);
                        MainWindow._MainWindow.arc.TotalMass = randomData.TotalMass.ToString(CultureInfo.InvariantCulture);
                        MainWindow._MainWindow.arc.VOS = randomData.VelocityOfSound.ToString("##0.00");
                        MainWindow._MainWindow.arc.Pressure = randomData.Pressure.ToString("##0.00000");
                        MainWindow._MainWindow.arc.Temperature = randomData.Temperature.ToString(CultureInfo.InvariantCulture);
                        MainWindow._MainWindow.arc.TotalVolume = randomData.TotalActualVolume.ToString("######0.00");
                        MainWindow._MainWindow.arc.TotalStandardVolume = randomData.TotalStandardVolume.ToString("######0.00");
                        MainWindow._MainWindow.arc.Density = randomData.Density.ToString("##0.00");
                    }
                    else
                    {
                        MainWindow._MainWindow.arc.IsBlinking = true;
                        CommsManager.Instance.TextInformation(1);
                        int cid = CommsManager.Instance.AnalyzeComStart();
                        float regData;
                        string cmd;
                        // Each reply is unpacked at fixed byte offsets, starting at offset 3, in
                        // steps of 4. The length guard below must cover the highest offset read
                        // plus 4, or BitConverter.ToSingle throws.
                        byte[] response;

                        //--- get data for Live values in Dashboard
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 31, -1);
                        CommsManager.Instance.WriteRead(cmd, 129, out response);
                        // The guard is the whole 31-float reply, which covers the reads up to
                        // offset 95. Keep the guard at least offset + 4 when adding fields.
                        if(response.Length >= 129)
                        {
                            // Offsets 3, 7, 11 and 15 are the first four floats after the 3-byte
                            // reply header. 51 and 55 are floats 13 and 14, 63 is float 16, and 91
                            // and 95 are floats 23 and 24 of the 31-register block.
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.stdVolumeFlow = regData.ToString("######0.00");


                            regData = BitConverter.ToSingle(response, 7);
                            MainWindow._MainWindow.arc.actVolumeFlow = regData.ToString("######0.00");


                            regData = BitConverter.ToSingle(response, 11);
                            MainWindow._MainWindow.arc.massFlow = regData.ToString("######0.00");


                            regData = BitConverter.ToSingle(response, 15);
                            MainWindow._MainWindow.arc.FlowVelocity = regData.ToString("##0.000");

                            regData = BitConverter.ToSingle(response, 51);
                            MainWindow._MainWindow.arc.VOS = regData.ToString("##0.00");


                            regData = BitConverter.ToSingle(response, 55);
                            MainWindow._MainWindow.arc.Density = regData.ToString("##0.00");

                            regData = BitConverter.ToSingle(response, 63);
                            // The alarm word arrives as a float and is truncated to an int bit set
                            // before SetAlarmValues splits it into lights. false selects system 1.
                            MainWindow._MainWindow.SetAlarmValues((int)regData, false);

                            regData = BitConverter.ToSingle(response, 91);
                            MainWindow._MainWindow.arc.Pressure = regData.ToString("##0.00000");

                            regData = BitConverter.ToSingle(response, 95);
                            MainWindow._MainWindow.arc.Temperature = regData.ToString("##0.00");
                        }

                        cmd = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7, -1);
                        CommsManager.Instance.WriteRead(cmd, 33, out response);
                        if (response.Length >= 33)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.VelocityUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 7);
                            MainWindow._MainWindow.arc.VolumeUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 11);
                            MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 15);
                            MainWindow._MainWindow.arc.MassUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 19);
                            MainWindow._MainWindow.arc.MassFlowUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 23);
                            MainWindow._MainWindow.arc.PressureUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 27);
                            MainWindow._MainWindow.arc.TemperatureUnitValue = (int)regData;

                            // Density has no unit register in this block, so its unit is pinned to
                            // 1 after every read.
                            MainWindow._MainWindow.arc.DensityUnitValue = 1;
                        }

                        if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                        {
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("toggleAlarm2", 3, 1, -1);
                            CommsManager.Instance.WriteRead(cmd, 9, out response);
                            if (response.Length >= 9)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.SetAlarmValues((int)regData, true);
                            }
                        }

                        //--- Get data for Total Mass, Total Actual Volume and Total Standard Volume
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
                        CommsManager.Instance.WriteRead(cmd, 29, out response);
                        if (response.Length >= 29)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            // Each totalizer comes as a value float at 3, 7 or 11 with its scale
                            // float 12 bytes later, at 15, 19 or 23. The pairing must stay value
                            // offset + 12.
                            float regDataScale = BitConverter.ToSingle(response, 15);
                            MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                            regData = BitConverter.ToSingle(response, 7);
                            regDataScale = BitConverter.ToSingle(response, 19);
                            MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                            regData = BitConverter.ToSingle(response, 11);
                            regDataScale = BitConverter.ToSingle(response, 23);
                            MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);
                        }

                        //--- get data for QoSWarning and QoSAlarm
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm", 3, 3, -1);
                        CommsManager.Instance.WriteRead(cmd, 17, out response);
                        // The guard is the whole 17-byte reply, which covers the reads at 3, 7
                        // and 11.
                        if (response.Length >= 17)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.tbQoSAlarm = regData.ToString(CultureInfo.InvariantCulture);

                            regData = BitConverter.ToSingle(response, 7);
                            MainWindow._MainWindow.arc.tbQoSWarning = regData.ToString(CultureInfo.InvariantCulture);

                            regData = BitConverter.ToSingle(response, 11);
                            MainWindow._MainWindow.arc.agQoSValue = regData.ToString(CultureInfo.InvariantCulture);
                        }

                        if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                        {
                            //--- get data for QoSWarning and QoSAlarm
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm2", 3, 3, -1);
                            CommsManager.Instance.WriteRead(cmd, 17, out response);
                            if (response.Length >= 17)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.arc.tbQoSAlarm2 = regData.ToString(CultureInfo.InvariantCulture);

                                regData = BitConverter.ToSingle(response, 7);
                                MainWindow._MainWindow.arc.tbQoSWarning2 = regData.ToString(CultureInfo.InvariantCulture);

                                regData = BitConverter.ToSingle(response, 11);
                                MainWindow._MainWindow.arc.agQoSValue2 = regData.ToString(CultureInfo.InvariantCulture);
                            }
                        }

                        // Comms indicators are reset and the analysis session closed only if no
                        // read above throws. An exception inside DoWork leaves IsBlinking true.
                        MainWindow._MainWindow.arc.IsBlinking = false;
                        CommsManager.Instance.TextInformation(0);
                        CommsManager.Instance.AnalyzeComEnd(cid);
                    }
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Attached to _dashboardRefreshTimer beside OnTimedEvent_LiveDataAndAlarms. It logs the
        /// live values for the sparklines and redraws them.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            DataLayer dl = new DataLayer();

            using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    try
                    {
                        // Values are logged only while FetchLiveData is set and the port is open.
                        // Otherwise only the redraw below runs.
                        if (MainWindow._MainWindow.arc.FetchLiveData && MainWindow._MainWindow.arc.IsComPortOpen)
                        {
                            MainWindow._MainWindow.arc.IsBlinking = true;
                            float regData;
                            string cmd;
                            byte[] response;

                            //--- get data for Std Volume Flow etc.
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 14, -1);
                            CommsManager.Instance.WriteRead(cmd, 61, out response);
                            // The request is 14 registers (61 bytes), and the highest read at
                            // offset 55 needs 59 bytes, which the 61-byte guard covers.
                            if (response.Length >= 61)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.arc.stdVolumeFlow = regData.ToString("######0.00");

                                regData = BitConverter.ToSingle(response, 7);
                                MainWindow._MainWindow.arc.actVolumeFlow = regData.ToString("######0.00");

                                regData = BitConverter.ToSingle(response, 11);
                                MainWindow._MainWindow.arc.massFlow = regData.ToString("######0.00");

                                regData = BitConverter.ToSingle(response, 15);
                                MainWindow._MainWindow.arc.FlowVelocity = regData.ToString("##0.000");

                                regData = BitConverter.ToSingle(response, 51);
                                MainWindow._MainWindow.arc.VOS = regData.ToString("##0.00");


                                regData = BitConverter.ToSingle(response, 55);
                                MainWindow._MainWindow.arc.Density = regData.ToString("##0.00");
                            }

                            //--- Get data for Total Mass, Total Actual Volume and Total Standard Volume
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
                            CommsManager.Instance.WriteRead(cmd, 29, out response);
                            if (response.Length >= 29)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                float regDataScale = BitConverter.ToSingle(response, 15);
                                MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                                regData = BitConverter.ToSingle(response, 7);
                                regDataScale = BitConverter.ToSingle(response, 19);
                                MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                                regData = BitConverter.ToSingle(response, 11);
                                regDataScale = BitConverter.ToSingle(response, 23);
                                MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);
                            }

                            //--- Get data for Pressure and Temperature
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbpressure", 3, 2, -1);
                            CommsManager.Instance.WriteRead(cmd, 13, out response);
                            if (response.Length >= 13)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.arc.Pressure = regData.ToString("##0.00000");

                                regData = BitConverter.ToSingle(response, 7);
                                MainWindow._MainWindow.arc.Temperature = regData.ToString("##0.00");
                            }

                            //--- get data for Update Rate
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbusupdaterate", 3, 1, -1);
                            CommsManager.Instance.WriteRead(cmd, 9, out response);
                            if (response.Length >= 9)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.arc.Tbusupdaterate = regData.ToString(CultureInfo.InvariantCulture);
                            }

                            //--- get data for Alarm1
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("toggleAlarm", 3, 1, -1);
                            CommsManager.Instance.WriteRead(cmd, 9, out response);
                            if (response.Length >= 9)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.SetAlarmValues((int)regData, false);
                            }

                            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                            {
                                //--- get data for Alarm2
                                cmd = CommsManager.Instance.GetModbuxCmdPfx("toggleAlarm2", 3, 1, -1);
                                CommsManager.Instance.WriteRead(cmd, 9, out response);
                                if (response.Length >= 9)
                                {
                                    regData = BitConverter.ToSingle(response, 3);
                                    MainWindow._MainWindow.SetAlarmValues((int)regData, true);
                                }
                            }

                            //--- get data for QoSWarning and QoSAlarm
                            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm", 3, 3, -1);
                            CommsManager.Instance.WriteRead(cmd, 17, out response);
                            if (response.Length >= 17)
                            {
                                regData = BitConverter.ToSingle(response, 3);
                                MainWindow._MainWindow.arc.tbQoSAlarm = regData.ToString(CultureInfo.InvariantCulture);

                                regData = BitConverter.ToSingle(response, 7);
                                MainWindow._MainWindow.arc.tbQoSWarning = regData.ToString(CultureInfo.InvariantCulture);

                                regData = BitConverter.ToSingle(response, 11);
                                // The needle value is truncated toward zero and clamped into the
                                // gauge scale 0..200. For example, 215.7 becomes 200 and -3.2
                                // becomes 0.
                                int regVal = (int)regData;
                                if (regVal < 0) { regVal = 0; }
                                if (regVal > 200) { regVal = 200; }
                                MainWindow._MainWindow.arc.agQoSValue = regVal.ToString(CultureInfo.InvariantCulture);
                            }

                            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
                            {
                                //--- get data for QoSWarning and QoSAlarm
                                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm2", 3, 3, -1);
                                CommsManager.Instance.WriteRead(cmd, 17, out response);
                                if (response.Length >= 17)
                                {
                                    regData = BitConverter.ToSingle(response, 3);
                                    MainWindow._MainWindow.arc.tbQoSAlarm2 = regData.ToString(CultureInfo.InvariantCulture);

                                    regData = BitConverter.ToSingle(response, 7);
                                    MainWindow._MainWindow.arc.tbQoSWarning2 = regData.ToString(CultureInfo.InvariantCulture);

                                    regData = BitConverter.ToSingle(response, 11);
                                    int regVal = (int)regData;
                                    if (regVal < 0) { regVal = 0; }
                                    if (regVal > 200) { regVal = 200; }
                                    MainWindow._MainWindow.arc.agQoSValue2 = regVal.ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            //-----save data in database

                            float.TryParse(MainWindow._MainWindow.arc.FlowVelocity, out float vel);
                            float.TryParse(MainWindow._MainWindow.arc.actVolumeFlow, out float avf);
                            float.TryParse(MainWindow._MainWindow.arc.stdVolumeFlow, out float svf);
                            float.TryParse(MainWindow._MainWindow.arc.massFlow, out float mf);
                            float.TryParse(MainWindow._MainWindow.arc.TotalMass, out float tm);
                            float.TryParse(MainWindow._MainWindow.arc.VOS, out float vos);
                            float.TryParse(MainWindow._MainWindow.arc.Pressure, out float prsr);
                            float.TryParse(MainWindow._MainWindow.arc.Temperature, out float temp);
                            float.TryParse(MainWindow._MainWindow.arc.TotalVolume, out float teav);
                            float.TryParse(MainWindow._MainWindow.arc.TotalStandardVolume, out float tesv);
                            float.TryParse(MainWindow._MainWindow.arc.Density, out float den);
                            LogData logData = new LogData
                            {
                                DateCreated = DateTime.Now,
                                Velocity = vel,
                                VelocityUnit = MainWindow._MainWindow.arc.VelocityUnitValue,
                                ActualVolumeFlow = avf,
                                ActualVolumeFlowUnit = MainWindow._MainWindow.arc.VolumeFlowUnitValue,
                                StandardVolumeFlow = svf,
                                StandardVolumeFlowUnit = MainWindow._MainWindow.arc.VolumeFlowUnitValue,
                                MassFlow = mf,
                                MassFlowUnit = MainWindow._MainWindow.arc.MassFlowUnitValue,
                                TotalMass = tm,
                                TotalMassUnit = MainWindow._MainWindow.arc.MassUnitValue,
                                VelocityOfSound = vos,
                                VelocityOfSoundUnit = MainWindow._MainWindow.arc.VelocityUnitValue,
                                Pressure = prsr,
                                PressureUnit = MainWindow._MainWindow.arc.PressureUnitValue,
                                Temperature = temp,
                                TemperatureUnit = MainWindow._MainWindow.arc.TemperatureUnitValue,
                                TotalActualVolume = teav,
                                TotalActualVolumeUnit = MainWindow._MainWindow.arc.VolumeUnitValue,
                                TotalStandardVolume = tesv,
                                TotalStandardVolumeUnit = MainWindow._MainWindow.arc.VolumeUnitValue,
                                Density = den,
                                DensityUnit = MainWindow._MainWindow.arc.DensityUnitValue
                            };

                            dl.InsertDataLog(logData);

                            MainWindow._MainWindow.arc.IsBlinking = false;
                            CommsManager.Instance.TextInformation(0);
                            MainWindow._MainWindow.arc.IsBlinking = false;

                        }

                        // Sparkline ItemsSource and the data context belong to the UI thread, so
                        // the redraw is marshalled through the Dispatcher.
                        this.Dispatcher.Invoke(() =>
                        {
                            MainWindow._MainWindow.RefreshTheDataContext();
                            DrawSparklineGraphs();
                        });
                    }
                    catch (Exception)
                    {
                        // Any failure in a poll or log write turns live fetching off. Later ticks
                        // then skip reading until something sets FetchLiveData again.
                        MainWindow._MainWindow.arc.FetchLiveData = false;
                    }
                };
                bw.RunWorkerAsync();
            }
        }
        #endregion

        #region Page functionality

        /// <summary>
        /// This rebuilds every sparkline from scratch each call and replaces ItemsSource instead of
        /// appending. It must run on the UI thread.
        /// </summary>
        private void DrawSparklineGraphs()
        {
            var _dataVelocityCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataAVFlowCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataSVFlowCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataMFlowCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataTMassCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataVOSCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataPressureCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataTemperatureCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataTAVolumeCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataTSVolumeCollection = new ObservableCollection<SparkLinePlotInfo>();
            var _dataDensityCollection = new ObservableCollection<SparkLinePlotInfo>();

            if (MainWindow._MainWindow.arc.IsDemoMode)//---demo mode
            {
                //get data from csv file
                List<DemoDashboardData> reviewedList = File.ReadAllLines(FileHelper.AssemblyDirectory + "\\DemoDashboardData.csv")
                                .Skip(1)    // skip the first line (header)
                                .Select(v => DemoDashboardData.FromCsv(v))
                                .ToList();

                int i = 0;
                // Demo mode plots row 0 twice at X 0 and 1, giving a flat two-point line.
                // _refreshCount advances but is not used to pick the row.
                DemoDashboardData randomData = reviewedList[0];
                for (int x = 0; x < 2; x++)
                {
                    _dataVelocityCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.Velocity });
                    _dataAVFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.ActualVolumeFlow });
                    _dataSVFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.StandardVolumeFlow });
                    _dataMFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.MassFlow });
                    _dataTMassCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.TotalMass });
                    _dataVOSCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.VelocityOfSound });
                    _dataPressureCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.Pressure });
                    _dataTemperatureCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.Temperature });
                    _dataTAVolumeCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.TotalActualVolume });
                    _dataTSVolumeCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.TotalStandardVolume });
                    _dataDensityCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomData.Density });
                    i++;
                }


                randomData = reviewedList[0];

                MainWindow._MainWindow.arc.agQoSValue = randomData.QOS1.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.agQoSValue2 = randomData.QOS2.ToString(CultureInfo.InvariantCulture);

                MainWindow._MainWindow.SetAlarmValues(randomData.Alarm1, false);
                MainWindow._MainWindow.SetAlarmValues(randomData.Alarm2, true);

                MainWindow._MainWindow.arc.FlowVelocity = randomData.Velocity.ToString("##0.000");
                MainWindow._MainWindow.arc.actVolumeFlow = randomData.ActualVolumeFlow.ToString("######0.00");
                MainWindow._MainWindow.arc.stdVolumeFlow = randomData.StandardVolumeFlow.ToString("######0.00");
                MainWindow._MainWindow.arc.massFlow = randomData.MassFlow.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.TotalMass = randomData.TotalMass.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.VOS = randomData.VelocityOfSound.ToString("##0.00");
                MainWindow._MainWindow.arc.Pressure = randomData.Pressure.ToString("##0.00000");
                MainWindow._MainWindow.arc.Temperature = randomData.Temperature.ToString(CultureInfo.InvariantCulture);
                MainWindow._MainWindow.arc.TotalVolume = randomData.TotalActualVolume.ToString("######0.00");
                MainWindow._MainWindow.arc.TotalStandardVolume = randomData.TotalStandardVolume.ToString("######0.00");
                MainWindow._MainWindow.arc.Density = randomData.Density.ToString("##0.00");

                i++;
                _refreshCount++;
                if (_refreshCount >= reviewedList.Count) { _refreshCount = 0; }
            }
            else //--------database mode
            {
                DataLayer dl = new DataLayer();
                // In database mode the points are numbered 0..n-1 in the order
                // FetchDataLogForSparkGraphs returns them. An empty log gives empty sparklines.
                List<LogData> Data = dl.FetchDataLogForSparkGraphs();

                int i = 0;
                foreach (var item in Data)
                {
                    _dataVelocityCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.Velocity });
                    _dataAVFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.ActualVolumeFlow });
                    _dataSVFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.StandardVolumeFlow });
                    _dataMFlowCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.MassFlow });
                    _dataTMassCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.TotalMass });
                    _dataVOSCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.VelocityOfSound });
                    _dataPressureCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.Pressure });
                    _dataTemperatureCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.Temperature });
                    _dataTAVolumeCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.TotalActualVolume });
                    _dataTSVolumeCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.TotalStandardVolume });
                    _dataDensityCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = item.Density });
                    i++;
                }
            }

            VelocitySparkline.ItemsSource = _dataVelocityCollection;
            ActualVolumeFlowSparkline.ItemsSource = _dataAVFlowCollection;
            StandardVolumeFlowSparkline.ItemsSource = _dataSVFlowCollection;
            MassFlowSparkline.ItemsSource = _dataMFlowCollection;
            TotalMassSparkline.ItemsSource = _dataTMassCollection;
            VOSSparkline.ItemsSource = _dataVOSCollection;
            PressureSparkline.ItemsSource = _dataPressureCollection;
            TemperatureSparkline.ItemsSource = _dataTemperatureCollection;
            TotalActualVolumeSparkline.ItemsSource = _dataTAVolumeCollection;
            TotalStandardVolumeSparkline.ItemsSource = _dataTSVolumeCollection;
            DensitySparkline.ItemsSource = _dataDensityCollection;
        }

        /// <summary>
        /// This gives 30 points with X from 0 to 29 and Y from 100 to 299 (Random.Next excludes the
        /// upper bound).
        /// </summary>
        ObservableCollection<SparkLinePlotInfo> FakeData(Random randomNumberGenerator)
        {
            var _dataCollection = new ObservableCollection<SparkLinePlotInfo>();

            for (int i = 0; i < 30; i++)
            {
                _dataCollection.Add(new SparkLinePlotInfo { XValue = i, YValue = randomNumberGenerator.Next(100, 300) });
            }

            return _dataCollection;
        }

        public void ClearView()
        {
            MainWindow._MainWindow.arc.TagNumber = "";
            MainWindow._MainWindow.arc.Company = "";
            MainWindow._MainWindow.arc.Installation = "";
            MainWindow._MainWindow.arc.Description = "";
            MainWindow._MainWindow.arc.SerialNo = "";

            // true lights every alarm indicator while no device is read, so a cleared view shows
            // all alarms on rather than all clear.
            MainWindow._MainWindow.arc.MeasurementAlarm = true;
            MainWindow._MainWindow.arc.VelocityAlarm = true;
            MainWindow._MainWindow.arc.VOSAlarm = true;
            MainWindow._MainWindow.arc.DensAlarm = true;
            MainWindow._MainWindow.arc.PAlarm = true;
            MainWindow._MainWindow.arc.TAlarm = true;
            MainWindow._MainWindow.arc.GasCompAlarm = true; 
            MainWindow._MainWindow.arc.QoSWarning = true;
            MainWindow._MainWindow.arc.QoSAlarm = true;
            MainWindow._MainWindow.arc.tbQoSAlarm = "5";
            MainWindow._MainWindow.arc.tbQoSWarning = "2";
            // -20 lies below the gauge scale minimum of 0, which parks the needle at the low end.
            MainWindow._MainWindow.arc.agQoSValue = "-20";
            MainWindow._MainWindow.arc.MeasurementAlarm2 = true;
            MainWindow._MainWindow.arc.VelocityAlarm2 = true;
            MainWindow._MainWindow.arc.VOSAlarm2 = true;
            MainWindow._MainWindow.arc.DensAlarm2 = true;
            MainWindow._MainWindow.arc.PAlarm2 = true;
            MainWindow._MainWindow.arc.TAlarm2 = true;
            MainWindow._MainWindow.arc.GasCompAlarm2 = true;
            MainWindow._MainWindow.arc.QoSWarning2 = true;
            MainWindow._MainWindow.arc.QoSAlarm2 = true;
            MainWindow._MainWindow.arc.tbQoSAlarm2 = "0";
            MainWindow._MainWindow.arc.tbQoSWarning2 = "0";
            MainWindow._MainWindow.arc.agQoSValue2 = "-20";

            MainWindow._MainWindow.arc.stdVolumeFlow = "";
            MainWindow._MainWindow.arc.actVolumeFlow = "";
            MainWindow._MainWindow.arc.massFlow = "";
            MainWindow._MainWindow.arc.FlowVelocity = "";
            MainWindow._MainWindow.arc.VOS = "";
            MainWindow._MainWindow.arc.Density = "";
            MainWindow._MainWindow.arc.Pressure = "";
            MainWindow._MainWindow.arc.Temperature = "";
            MainWindow._MainWindow.arc.TotalMass = "";
            MainWindow._MainWindow.arc.TotalStandardVolume = "";
            MainWindow._MainWindow.arc.TotalVolume = "";

            // -1 marks the unit as unknown until the next unit read sets it.
            MainWindow._MainWindow.arc.VelocityUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeUnitValue = -1;
            MainWindow._MainWindow.arc.VolumeFlowUnitValue = -1;
            MainWindow._MainWindow.arc.MassUnitValue = -1;
            MainWindow._MainWindow.arc.MassFlowUnitValue = -1;
            MainWindow._MainWindow.arc.PressureUnitValue = -1;
            MainWindow._MainWindow.arc.TemperatureUnitValue = -1;
        }

        /// <summary>
        /// The timer is stopped while this full read runs, so timed polls do not interleave with it
        /// on the serial link. It restarts only if no read throws.
        /// </summary>
        private void Refresh()
        {
            MainWindow._MainWindow.arc.IsBlinking = true;
            CommsManager.Instance.TextInformation(1);
            float regData;
            string cmd;
            byte[] response;
            int cid = CommsManager.Instance.AnalyzeComStart();

            _dashboardRefreshTimer.Stop();
            //--- get data for Std Volume Flow etc.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStdVolumeFlow", 3, 31, -1);
            CommsManager.Instance.WriteRead(cmd, 129, out response);
            // The same whole-reply guard covers reads up to offset 95.
            if (response.Length >= 129)
            {
                regData = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.stdVolumeFlow = regData.ToString("######0.00");


                regData = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.actVolumeFlow = regData.ToString("######0.00");


                regData = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.massFlow = regData.ToString("######0.00");


                regData = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.FlowVelocity = regData.ToString("##0.000");


                regData = BitConverter.ToSingle(response, 51);
                MainWindow._MainWindow.arc.VOS = regData.ToString("##0.00");


                regData = BitConverter.ToSingle(response, 55);
                MainWindow._MainWindow.arc.Density = regData.ToString("##0.00");

                regData = BitConverter.ToSingle(response, 63);
                MainWindow._MainWindow.SetAlarmValues((int)regData, false);

                regData = BitConverter.ToSingle(response, 91);
                MainWindow._MainWindow.arc.Pressure = regData.ToString("##0.00000");

                regData = BitConverter.ToSingle(response, 95);
                MainWindow._MainWindow.arc.Temperature = regData.ToString("##0.00");
            }

            cmd = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7, -1);
            CommsManager.Instance.WriteRead(cmd, 33, out response);
            if (response.Length >= 33)
            {
                regData = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.VelocityUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.VolumeUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.MassUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 19);
                MainWindow._MainWindow.arc.MassFlowUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 23);
                MainWindow._MainWindow.arc.PressureUnitValue = (int)regData;

                regData = BitConverter.ToSingle(response, 27);
                MainWindow._MainWindow.arc.TemperatureUnitValue = (int)regData;

                MainWindow._MainWindow.arc.DensityUnitValue = 1;
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                cmd = CommsManager.Instance.GetModbuxCmdPfx("toggleAlarm2", 3, 1, -1);
                CommsManager.Instance.WriteRead(cmd, 9, out response);
                if (response.Length >= 9)
                {
                    regData = BitConverter.ToSingle(response, 3);
                    MainWindow._MainWindow.SetAlarmValues((int)regData, true);
                }
            }

            //--- Get data for Total Mass, Total Actual Volume and Total Standard Volume
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbStandardVolumeTotalizer", 3, 6, -1);
            CommsManager.Instance.WriteRead(cmd, 29, out response);
            if (response.Length >= 29)
            {
                regData = BitConverter.ToSingle(response, 3);
                float regDataScale = BitConverter.ToSingle(response, 15);
                MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                regData = BitConverter.ToSingle(response, 7);
                regDataScale = BitConverter.ToSingle(response, 19);
                MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                regData = BitConverter.ToSingle(response, 11);
                regDataScale = BitConverter.ToSingle(response, 23);
                MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);
            }

            //--- get data for QoSWarning and QoSAlarm
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm", 3, 3, -1);
            CommsManager.Instance.WriteRead(cmd, 17, out response);
            if (response.Length >= 17)
            {
                regData = BitConverter.ToSingle(response, 3);
                MainWindow._MainWindow.arc.tbQoSAlarm = regData.ToString(CultureInfo.InvariantCulture);

                regData = BitConverter.ToSingle(response, 7);
                MainWindow._MainWindow.arc.tbQoSWarning = regData.ToString(CultureInfo.InvariantCulture);

                regData = BitConverter.ToSingle(response, 11);
                MainWindow._MainWindow.arc.agQoSValue = regData.ToString(CultureInfo.InvariantCulture);
            }

            if (MainWindow._MainWindow.arc.System2Visible == Visibility.Visible)
            {
                //--- get data for QoSWarning and QoSAlarm
                cmd = CommsManager.Instance.GetModbuxCmdPfx("tbQoSAlarm2", 3, 3, -1);
                CommsManager.Instance.WriteRead(cmd, 17, out response);
                if (response.Length >= 17)
                {
                    regData = BitConverter.ToSingle(response, 3);
                    MainWindow._MainWindow.arc.tbQoSAlarm2 = regData.ToString(CultureInfo.InvariantCulture);

                    regData = BitConverter.ToSingle(response, 7);
                    MainWindow._MainWindow.arc.tbQoSWarning2 = regData.ToString(CultureInfo.InvariantCulture);

                    regData = BitConverter.ToSingle(response, 11);
                    MainWindow._MainWindow.arc.agQoSValue2 = regData.ToString(CultureInfo.InvariantCulture);
                }
            }

            // The serial number and the tag block are read only here. Timed polls never refresh
            // them.
            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbSerial", 3, 2, -1);
            CommsManager.Instance.WriteRead(cmd, 13, out response);

            if (response.Length >= 13)
            {
                MainWindow._MainWindow.arc.SerialNo = RegisterValueConverter.GetFGMSerialNumberFromArray(response, 3);
            }

            cmd = CommsManager.Instance.GetModbuxCmdPfx("tbTagNumber", 3, 23, -1);
            CommsManager.Instance.WriteRead(cmd, 97, out response);
            if (response.Length >= 97)
            {
                // The tag block holds four text fields at offsets 3, 23, 43 and 75 of one
                // 23-register reply.
                MainWindow._MainWindow.arc.TagNumber = RegisterValueConverter.GetFGMTagNumberFromArray(response, 3);
                MainWindow._MainWindow.arc.Company = RegisterValueConverter.GetCompanyFromArray(response, 23);
                MainWindow._MainWindow.arc.Installation = RegisterValueConverter.GetInstallationFromArray(response, 43);
                MainWindow._MainWindow.arc.Description = RegisterValueConverter.GetDescriptionFromArray(response, 75);
            }

            _dashboardRefreshTimer.Start();
            MainWindow._MainWindow.arc.IsBlinking = false;
            CommsManager.Instance.TextInformation(0);
            CommsManager.Instance.AnalyzeComEnd(cid);
        }

        /// <summary>
        /// With true, the read runs on a background worker and this call returns at once. With
        /// false, it blocks the caller, including the UI thread, for the whole serial exchange.
        /// </summary>
        public void Refresh(bool withBackgroundWorker)
        {
            if (withBackgroundWorker)
            {
                using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
                {
                    bw.DoWork += (ss, ee) =>
                    {
                        Refresh();
                    };
                    bw.RunWorkerAsync();
                }
            }
            else { Refresh(); }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Stopping comes before dropping the reference. Nulling alone would leave the timer
            // firing Elapsed.
            _dashboardRefreshTimer.Enabled = false;
            _dashboardRefreshTimer = null;
        }

        private void ClearGraphs_OnClick(object sender, RoutedEventArgs e)
        {
            DataLayer dl = new DataLayer();
            dl.ClearDataLog();
            DrawSparklineGraphs();
            MessageBox.Show(Lorvanex.UI.Properties.Resources.DashboardLabel22);
        }

        /// <summary>
        /// Saves live values and opens the file after saving.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveLiveData_Click(object sender, RoutedEventArgs e)
        {
            // The snapshot goes into _Logs next to the executable. File.CreateText fails if that
            // folder does not exist.
            string logFileFolderPath = FileHelper.AssemblyDirectory + "\\_Logs\\";

            using (System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker())
            {
                bw.DoWork += (ss, ee) =>
                {
                    MainWindow._MainWindow.arc.IsBlinking = true;

                    // The file name starts with a backslash and is appended to a path that already
                    // ends in one. The "hh…tt" pattern gives a 12-hour clock with an AM/PM suffix.
                    string fileName = String.Format("\\{0}-{1:yyyyMMdd_hhmmsstt}.txt", "live data", DateTime.Now);
                    String fName = logFileFolderPath;
                    fName += fileName;

                    using (StreamWriter sw = File.CreateText(fName))
                    {
                        // The snapshot both writes the file and refreshes the shared live values,
                        // because each read below also updates arc.
                        sw.Write(String.Format("{0}\t\t\t\t{1:yyyyMMdd_hhmmsstt}\r\n", "Date:", DateTime.Now));


                        //--- for unit infotmation
                        string cmd = CommsManager.Instance.GetModbuxCmdPfx("cbVelocityUnit", 3, 7, -1);
                        int expectedResponseLenLiveData = 33;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out byte[] response);
                        float regData;

                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.VelocityUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 7);
                            MainWindow._MainWindow.arc.VolumeUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 11);
                            MainWindow._MainWindow.arc.VolumeFlowUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 15);
                            MainWindow._MainWindow.arc.MassUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 19);
                            MainWindow._MainWindow.arc.MassFlowUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 23);
                            MainWindow._MainWindow.arc.PressureUnitValue = (int)regData;

                            regData = BitConverter.ToSingle(response, 27);
                            MainWindow._MainWindow.arc.TemperatureUnitValue = (int)regData;
                        }

                        //--- Get data for Pressure and Temperature
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbpressure", 3, 2, -1);
                        expectedResponseLenLiveData = 13;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out response);

                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.Pressure = regData.ToString("##0.00000");

                            regData = BitConverter.ToSingle(response, 7);
                            MainWindow._MainWindow.arc.Temperature = regData.ToString("##0.00");
                        }

                        //--- for Calibration Offset
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbmwcfirstrangeb", 3, 1, -1);
                        expectedResponseLenLiveData = 9;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out response);
                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.tbmwcfirstrangeb = regData.ToString(CultureInfo.InvariantCulture);
                        }

                        //--- for Total Mass, Total Volume and Total Standard Volume
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbtemperature", 3, 31, -1);
                        expectedResponseLenLiveData = 129;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out response);
                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            // Here the totalizers come from a block starting at a different
                            // register, so their value/scale pairs sit at 39/51, 43/55 and 47/59.
                            // The value and scale still stay 12 bytes apart.
                            regData = BitConverter.ToSingle(response, 39);
                            float regDataScale = BitConverter.ToSingle(response, 51);
                            MainWindow._MainWindow.arc.TotalStandardVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                            regData = BitConverter.ToSingle(response, 43);
                            regDataScale = BitConverter.ToSingle(response, 55);
                            MainWindow._MainWindow.arc.TotalVolume = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);

                            regData = BitConverter.ToSingle(response, 47);
                            regDataScale = BitConverter.ToSingle(response, 59);
                            MainWindow._MainWindow.arc.TotalMass = RegisterValueConverter.GetTotalizerValue(regData, regDataScale);
                        }

                        //--- for Std Volume Flow, Act Volume Flow, Mass Flow, Velocity and Velocity of Sound

                        cmd = CommsManager.Instance.GetModbuxCmdManual("1000", 3, 31);
                        // 36 + 8 + 85 = 129 bytes, which is the full reply for 31 registers.
                        expectedResponseLenLiveData = 36 + 8 + 85;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out response);
                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            // These offsets sit 32 bytes further on than in the tbStdVolumeFlow
                            // read, so 35, 39, 43 and 47 hold the flows and velocity, and 83 holds
                            // VOS.
                            regData = BitConverter.ToSingle(response, 35);
                            MainWindow._MainWindow.arc.stdVolumeFlow = regData.ToString("######0.00");

                            regData = BitConverter.ToSingle(response, 39);
                            MainWindow._MainWindow.arc.actVolumeFlow = regData.ToString("######0.00");

                            regData = BitConverter.ToSingle(response, 43);
                            MainWindow._MainWindow.arc.massFlow = regData.ToString("######0.00");

                            regData = BitConverter.ToSingle(response, 47);
                            MainWindow._MainWindow.arc.FlowVelocity = regData.ToString("##0.000");

                            regData = BitConverter.ToSingle(response, 83);
                            MainWindow._MainWindow.arc.VOS = regData.ToString("##0.00");
                        }

                        //--- for Measured transd. distance
                        cmd = CommsManager.Instance.GetModbuxCmdPfx("tbMeasuredTransducerDistance", 3, 1, -1);
                        expectedResponseLenLiveData = 9;
                        CommsManager.Instance.WriteRead(cmd, expectedResponseLenLiveData, out response);
                        if (response.Length >= expectedResponseLenLiveData)
                        {
                            regData = BitConverter.ToSingle(response, 3);
                            MainWindow._MainWindow.arc.MeasuredTransducerDistance = regData.ToString(CultureInfo.InvariantCulture);
                        }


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

                        // The writer is closed before the file is opened with its associated
                        // program. Otherwise the open handle could keep the viewer from reading
                        // the file.
                        sw.Close();

                        if (File.Exists(fName))
                        {
                            // MessageBox is shown from the worker thread. That thread has no owner
                            // window, so the box is not modal to the dashboard.
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.DashboardSaveMessage1);
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fName) { UseShellExecute = true });
                        }
                        else
                        {
                            MessageBox.Show(Lorvanex.UI.Properties.Resources.DataLoggingMessage3);
                        }
                    }

                    MainWindow._MainWindow.arc.IsBlinking = false;

                };
                bw.RunWorkerAsync();
            }
        }

        private void GroupBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SystemDescription sd = new SystemDescription();
            sd.ShowDialog();
        }



        #endregion

    }
}
