/*
 * Holds every value the screens bind to, with one property for each register or control state.
 * Each property raises PropertyChanged through Set, and only when its value changes.
 * System2Visible and FlarePhaseMenuItemVisibilityVisible are derived from SystemConfiguration, and
 * the unit texts from their unit codes; those setters also raise the derived names. Serialize and
 * Deserialize store and restore the settable primitive, enum and string properties as name=value
 * text, with backslash escapes for line breaks. Both use the same SavedProperties filter, so both
 * sides agree on the set of names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Lorvanex.UI
{
    /// <summary>
    /// All Register Content: the main window's DataContext and the state every screen reads and
    /// writes. Register values are kept as the strings shown; combo selections as their index or
    /// key, where -1 means not read; toggles as bool?, where null means not read. The refresh
    /// workers write it off the UI thread, and WPF marshals the PropertyChanged events.
    /// </summary>
    public class Arc : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a binding or other listener subscribes; OnPropertyChanged uses ?. so raising
        /// with no listener does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One HART variable choice: the register the meter reports and its label.
        /// </summary>
        public class aout
        {
            /// <summary>
            /// A float, like the HART*_selected and aout*_selected properties that hold the chosen
            /// register, so a read value such as 3024f matches an item's regVal with no conversion.
            /// </summary>
            public float regVal { get; set; }
            public string measure { get; set; }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it changes. Returns true then.
        /// </summary>
        private bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // EqualityComparer<T>.Default compares strings by content and floats through
            // float.Equals, under which NaN equals NaN. Storing NaN over NaN, or "12.5" over an
            // equal string, therefore returns false and raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            // The value is stored before the event so that a handler reading the property sees the
            // new value.
            field = value;
            OnPropertyChanged(name);
            // Setters that raise derived names use this true to do so only on a real change.
            return true;
        }

        /// <summary>
        /// Raises one event per name, in the order given; with no names it raises nothing.
        /// </summary>
        private void OnPropertyChanged(params string[] names)
        {
            foreach (var name in names) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // Session state; not saved with the system state.
        public License License { get; set => Set(ref field, value); }
        /// <summary>
        /// The user, like the licence above it and the HART list below, is neither primitive, enum
        /// nor string, so SavedProperties skips it and a file load leaves it in place.
        /// </summary>
        public UserDetails LoggedOnUserDetails { get; set => Set(ref field, value); }
        public List<aout> cbHART1valueList { get; set => Set(ref field, value); }
        /// <summary>
        /// About shows MeterType with ToString while a meter or the demo state is connected.
        /// </summary>
        public DeviceModel MeterType { get; set => Set(ref field, value); }
        /// <summary>
        /// The decimal Modbus slave id; "1" as on the login form.
        /// </summary>
        public string slaveId { get; set => Set(ref field, value); } = "1";

        /// <summary>
        /// Register 3005: 1 single ch1, 2 single ch2, 3 dual path, 4 double; 11 to 15 are the
        /// flare-phase group of cbSystemConfigurationList. It drives System2Visible and
        /// FlarePhaseMenuItemVisibilityVisible.
        /// </summary>
        public int SystemConfiguration { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(System2Visible), nameof(FlarePhaseMenuItemVisibilityVisible)); } } = -1;

        /// <summary>
        /// Visible when the meter runs two systems: dual path or double (3, 4 and their 13, 14).
        /// </summary>
        public Visibility System2Visible => SystemConfiguration % 10 == 3 || SystemConfiguration % 10 == 4 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visible for the flare-phase configurations (11 to 15), which show the flare-phase signals.
        /// </summary>
        public Visibility FlarePhaseMenuItemVisibilityVisible => SystemConfiguration >= 11 ? Visibility.Visible : Visibility.Collapsed;

        // Unit codes of registers 1100 to 1106 (and density's); -1 = not read. Each raises its
        // unit text, which is looked up in the matching cb*List and is empty for an unknown code.
        public int VelocityUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(FlowVelocityUnit)); } } = -1;
        /// <summary>
        /// One code drives two texts from different lists, so a change from -1 to 2 raises three
        /// events: VolumeUnitValue, VolumeUnit and StandardVolumeUnit.
        /// </summary>
        public int VolumeUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(VolumeUnit), nameof(StandardVolumeUnit)); } } = -1;
        /// <summary>
        /// The volume flow code pairs with the standard volume flow text in the same way.
        /// </summary>
        public int VolumeFlowUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(VolumeFlowUnit), nameof(StandardVolumeFlowUnit)); } } = -1;
        /// <summary>
        /// The mass, mass flow, pressure and temperature codes each raise just their own text.
        /// </summary>
        public int MassUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(MassUnit)); } } = -1;
        public int MassFlowUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(MassFlowUnit)); } } = -1;
        public int PressureUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(PressureUnit)); } } = -1;
        public int TemperatureUnitValue { get; set { if (Set(ref field, value)) OnPropertyChanged(nameof(TemperatureUnit)); } } = -1;

        // The lists are built on each read, so the texts follow the current UI language.
        public string FlowVelocityUnit => UnitText(new cbVelocityList(), VelocityUnitValue);
        /// <summary>
        /// VolumeUnit and StandardVolumeUnit look up the same code in different lists, so one code
        /// can give a different text in each, or "" where a list lacks it.
        /// </summary>
        public string VolumeUnit => UnitText(new cbVolumeUnitList(), VolumeUnitValue);
        public string StandardVolumeUnit => UnitText(new cbStandardVolumeUnitList(), VolumeUnitValue);
        public string VolumeFlowUnit => UnitText(new cbVolumeFlowList(), VolumeFlowUnitValue);
        public string StandardVolumeFlowUnit => UnitText(new cbStandardVolumeFlowList(), VolumeFlowUnitValue);
        public string MassUnit => UnitText(new cbMassUnitList(), MassUnitValue);
        public string MassFlowUnit => UnitText(new cbMassFlowList(), MassFlowUnitValue);
        public string PressureUnit => UnitText(new cbPressureUnitList(), PressureUnitValue);
        public string TemperatureUnit => UnitText(new cbTemperatureUnitList(), TemperatureUnitValue);

        /// <summary>
        /// TryGetValue avoids a KeyNotFoundException for an unread (-1) or unlisted code, and gives
        /// "" rather than null, so the bound text just empties.
        /// </summary>
        private static string UnitText(Dictionary<int, string> list, int code)
        {
            return list.TryGetValue(code, out var text) ? text : "";
        }

        /// <summary>
        /// Writes the public settable values of arc (strings, numbers, bools, MeterType) as
        /// "name=value" lines with the invariant culture; a null value is written as the bare
        /// name. The session objects (License, user, HART list) are left out.
        /// </summary>
        public void Serialize(string path, Arc arc)
        {
            // Every saved property is written, including the ones still null or -1, so the file
            // always names the full set.
            var sb = new StringBuilder();
            foreach (var p in SavedProperties())
            {
                // Reads from the arc argument, not from this, so one instance can write another's
                // values.
                object value = p.GetValue(arc);
                // A null becomes the bare name and an empty string becomes "name=", which
                // Deserialize tells apart: a null SerialNo writes "SerialNo", and "" writes
                // "SerialNo=".
                if (value == null) sb.Append(p.Name).Append('\n');
                else sb.Append(p.Name).Append('=').Append(Escape(Convert.ToString(value, CultureInfo.InvariantCulture))).Append('\n');
            }
            // WriteAllText creates or overwrites the file; each saved property takes one line
            // ending in \n.
            File.WriteAllText(path, sb.ToString());
        }

        /// <summary>
        /// Reads a file written by Serialize into this instance and returns it, so the session
        /// (licence, logged-on user) carries over. Unknown names are skipped; values the file does
        /// not name keep theirs.
        /// </summary>
        public Arc Deserialize(string path)
        {
            // Built from the same filter as Serialize, so a line counts only if its name is a
            // saved property now; any other name is ignored.
            var props = new Dictionary<string, PropertyInfo>();
            foreach (var p in SavedProperties()) props[p.Name] = p;
            // ReadAllLines splits on both \n and \r\n, which is why Escape turns real line breaks
            // inside values into \n and \r escapes.
            foreach (var line in File.ReadAllLines(path))
            {
                // The first '=' ends the name, so a value that holds '=' is kept whole:
                // "Description=a=b" restores "a=b".
                int eq = line.IndexOf('=');
                // A blank line looks up "" and is skipped like any unknown name.
                if (!props.TryGetValue(eq < 0 ? line : line.Substring(0, eq), out var p)) continue;
                // A bare name restores null, which for a string or bool? property is the value
                // Serialize found.
                if (eq < 0) { p.SetValue(this, null); continue; }
                // Escapes are undone before parsing, so only the value part passes through
                // Unescape, never the name.
                string text = Unescape(line.Substring(eq + 1));
                // A bool? property is parsed as bool; every other property uses its own type.
                Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Enum.Parse takes the enum name that Convert.ToString wrote, and ChangeType
                // parses text such as "True", "12.5" or "3" with the invariant culture. Text that
                // does not parse throws, and the lines before it stay applied. Each value goes
                // through the setter, so a changed SystemConfiguration or unit code also raises
                // its derived names.
                p.SetValue(this, type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
            }
            // Returning this lets a caller write arc = arc.Deserialize(path) without losing the
            // licence or the logged-on user.
            return this;
        }

        /// <summary>
        /// Only properties with a setter are asked for their type, so the get-only Visibility
        /// members, whose type does not load without WPF, are never touched.
        /// </summary>
        private static IEnumerable<PropertyInfo> SavedProperties()
        {
            // GetProperties returns public properties only, so private members never reach the
            // file.
            foreach (var p in typeof(Arc).GetProperties())
            {
                // Skipping get-only properties also drops the derived unit texts and visibilities,
                // which are rebuilt from their codes after a load.
                if (!p.CanWrite) continue;
                Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                // Keeps int, float, bool, bool?, string and enum properties; License, UserDetails
                // and List<aout> fall through.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string)) yield return p;
            }
        }

        /// <summary>
        /// Backslashes are doubled first, because doing it last would also double those just added
        /// for \r and \n. A line break between a and b becomes the four characters a, \, n, b, and
        /// a\b becomes a\\b.
        /// </summary>
        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                // A backslash takes the next character: n gives a line feed, r gives a carriage
                // return, and anything else, such as a second backslash, gives itself. A backslash
                // at the very end has nothing after it and is kept as it is.
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        // Register values and UI state, in name order.
        public string Acc24hActVol_0 { get; set => Set(ref field, value); }
        public string Acc24hActVol_1 { get; set => Set(ref field, value); }
        public string Acc24hActVol_10 { get; set => Set(ref field, value); }
        public string Acc24hActVol_2 { get; set => Set(ref field, value); }
        public string Acc24hActVol_3 { get; set => Set(ref field, value); }
        public string Acc24hActVol_4 { get; set => Set(ref field, value); }
        public string Acc24hActVol_5 { get; set => Set(ref field, value); }
        public string Acc24hActVol_6 { get; set => Set(ref field, value); }
        public string Acc24hActVol_7 { get; set => Set(ref field, value); }
        public string Acc24hActVol_8 { get; set => Set(ref field, value); }
        public string Acc24hActVol_9 { get; set => Set(ref field, value); }
        public string Acc24hMass_0 { get; set => Set(ref field, value); }
        public string Acc24hMass_1 { get; set => Set(ref field, value); }
        public string Acc24hMass_10 { get; set => Set(ref field, value); }
        public string Acc24hMass_2 { get; set => Set(ref field, value); }
        public string Acc24hMass_3 { get; set => Set(ref field, value); }
        public string Acc24hMass_4 { get; set => Set(ref field, value); }
        public string Acc24hMass_5 { get; set => Set(ref field, value); }
        public string Acc24hMass_6 { get; set => Set(ref field, value); }
        public string Acc24hMass_7 { get; set => Set(ref field, value); }
        public string Acc24hMass_8 { get; set => Set(ref field, value); }
        public string Acc24hMass_9 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_0 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_1 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_10 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_2 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_3 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_4 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_5 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_6 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_7 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_8 { get; set => Set(ref field, value); }
        public string Acc24hStartTime_9 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_0 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_1 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_10 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_2 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_3 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_4 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_5 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_6 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_7 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_8 { get; set => Set(ref field, value); }
        public string Acc24hStdVol_9 { get; set => Set(ref field, value); }
        /// <summary>
        /// Float selections start at -1 like the int ones, and Set's float comparison means writing
        /// -1 again raises nothing.
        /// </summary>
        public float AveragingSelected { get; set => Set(ref field, value); } = -1;
        public float AveragingSelected2 { get; set => Set(ref field, value); } = -1;
        public string CalculatedTipsDistance { get; set => Set(ref field, value); }
        /// <summary>
        /// A plain bool, not bool?, so it has no unread state: it starts false and is saved as
        /// False.
        /// </summary>
        public bool CbxCCenabled { get; set => Set(ref field, value); }
        public bool CbxCCenabled2 { get; set => Set(ref field, value); }
        public float ChirpConfigurationSelected { get; set => Set(ref field, value); } = -1;
        public float ChirpConfigurationSelected2 { get; set => Set(ref field, value); } = -1;
        public float ChirpPatternSelected { get; set => Set(ref field, value); } = -1;
        public float ChirpPatternSelected2 { get; set => Set(ref field, value); } = -1;
        public float ChirpPreprocessingSelected { get; set => Set(ref field, value); } = -1;
        public float ChirpPreprocessingSelected2 { get; set => Set(ref field, value); } = -1;
        public int ChirpSweepDirectionSelected { get; set => Set(ref field, value); } = -1;
        public int ChirpSweepDirectionSelected2 { get; set => Set(ref field, value); } = -1;
        /// <summary>
        /// Strings start null and are saved as a bare name until something is written.
        /// </summary>
        public string ComPort { get; set => Set(ref field, value); }
        public string Company { get; set => Set(ref field, value); }
        public string CsCompany { get; set => Set(ref field, value); }
        public string CsDescription { get; set => Set(ref field, value); }
        public string CsInstallation { get; set => Set(ref field, value); }
        public string CsSerialNumber { get; set => Set(ref field, value); }
        public string CsTagNumber { get; set => Set(ref field, value); }
        public string CsTransducerPairSerialNumberDownStream { get; set => Set(ref field, value); }
        public string CsTransducerPairSerialNumberDownStream2 { get; set => Set(ref field, value); }
        public string CsTransducerPairSerialNumberUpStream { get; set => Set(ref field, value); }
        public string CsTransducerPairSerialNumberUpStream2 { get; set => Set(ref field, value); }
        public string DCSBaseAddress { get; set => Set(ref field, value); }
        public string DCSBaudRate { get; set => Set(ref field, value); }
        /// <summary>
        /// The DCS combo indices start at -1 and come back from a file through Convert.ChangeType
        /// to int.
        /// </summary>
        public int DCSByteOrdering { get; set => Set(ref field, value); } = -1;
        public int DCSDataBits { get; set => Set(ref field, value); } = -1;
        public int DCSModbusMode { get; set => Set(ref field, value); } = -1;
        public int DCSParity { get; set => Set(ref field, value); } = -1;
        public int DCSRegisterSize { get; set => Set(ref field, value); } = -1;
        public int DCSRegisterSpacing { get; set => Set(ref field, value); } = -1;
        public string DCSSlaveAddress { get; set => Set(ref field, value); }
        public int DCSStopBits { get; set => Set(ref field, value); } = -1;
        /// <summary>
        /// A bool? toggle: null until read, saved as a bare name and restored as null.
        /// </summary>
        public bool? DCSTerminationEnabled { get; set => Set(ref field, value); }
        public string DCSTxEnableDelay { get; set => Set(ref field, value); }
        public string DataLogReadCount { get; set => Set(ref field, value); }
        /// <summary>
        /// Alarm flags come in pairs, with the 2 suffix for System 2. They are plain bools, so
        /// false stands both for clear and for never read.
        /// </summary>
        public bool DensAlarm { get; set => Set(ref field, value); }
        public bool DensAlarm2 { get; set => Set(ref field, value); }
        public string Density { get; set => Set(ref field, value); }
        /// <summary>
        /// Unlike the unit codes near the top, its setter raises only its own name; no density unit
        /// text is derived here.
        /// </summary>
        public int DensityUnitValue { get; set => Set(ref field, value); } = -1;
        public string Description { get; set => Set(ref field, value); }
        public string DiodeColor { get; set => Set(ref field, value); }
        /// <summary>
        /// About shows a version that is NaN or not above 0 as unknown, so the default 0 reads as
        /// unknown until a meter sets it; the same holds for IoVersion and PtVersion.
        /// </summary>
        public float DspVersion { get; set => Set(ref field, value); }
        public bool FetchLiveData { get; set => Set(ref field, value); }
        public string FlowVelocity { get; set => Set(ref field, value); }
        public string FlowVelocity2 { get; set => Set(ref field, value); }
        public bool GasCompAlarm { get; set => Set(ref field, value); }
        public bool GasCompAlarm2 { get; set => Set(ref field, value); }
        public float HART1_selected { get; set => Set(ref field, value); } = -1;
        public float HART2_selected { get; set => Set(ref field, value); } = -1;
        public float HART3_selected { get; set => Set(ref field, value); } = -1;
        public float HART4_selected { get; set => Set(ref field, value); } = -1;
        public int HARTpressureInput { get; set => Set(ref field, value); } = -1;
        public int HARTtemperatureInput { get; set => Set(ref field, value); } = -1;
        public int HARTvar1 { get; set => Set(ref field, value); } = -1;
        public int HARTvar2 { get; set => Set(ref field, value); } = -1;
        public string Installation { get; set => Set(ref field, value); }
        public string InstrumentDateTime { get; set => Set(ref field, value); }
        public float IoVersion { get; set => Set(ref field, value); }
        /// <summary>
        /// Alarms and AnalogueOutput set it true before their reads and false after them; it passes
        /// the save filter, so a file carries it too.
        /// </summary>
        public bool IsBlinking { get; set => Set(ref field, value); }
        /// <summary>
        /// About shows meter values only while IsComPortOpen or IsDemoMode is true. Both are bools
        /// with setters, so a file load can set them as well.
        /// </summary>
        public bool IsComPortOpen { get; set => Set(ref field, value); }
        public bool IsDemoMode { get; set => Set(ref field, value); }
        /// <summary>
        /// A string, not a Visibility, so it is among the saved values.
        /// </summary>
        public string LoaderVisibility { get; set => Set(ref field, value); }
        public string MeasuredTransducerDistance { get; set => Set(ref field, value); }
        public string MeasuredTransducerDistance2 { get; set => Set(ref field, value); }
        public bool MeasurementAlarm { get; set => Set(ref field, value); }
        public bool MeasurementAlarm2 { get; set => Set(ref field, value); }
        public bool PAlarm { get; set => Set(ref field, value); }
        public bool PAlarm2 { get; set => Set(ref field, value); }
        public string PCDateTime { get; set => Set(ref field, value); }
        public string PipeInternalDia { get; set => Set(ref field, value); }
        public string PipeInternalDia2 { get; set => Set(ref field, value); }
        public string Pressure { get; set => Set(ref field, value); }
        public string PressureFallbackValue { get; set => Set(ref field, value); }
        public string PressureInputMaximumRange { get; set => Set(ref field, value); }
        public string PressureInputMinimumRange { get; set => Set(ref field, value); }
        public string PressureInputOffset { get; set => Set(ref field, value); }
        public string PressureInputScale { get; set => Set(ref field, value); }
        public float PtVersion { get; set => Set(ref field, value); }
        public int Pulse1_mode { get; set => Set(ref field, value); } = -1;
        public int Pulse2_mode { get; set => Set(ref field, value); } = -1;
        public bool QoSAlarm { get; set => Set(ref field, value); }
        public bool QoSAlarm2 { get; set => Set(ref field, value); }
        public bool QoSWarning { get; set => Set(ref field, value); }
        public bool QoSWarning2 { get; set => Set(ref field, value); }
        public int Resolution { get; set => Set(ref field, value); } = -1;
        public int Resolution2 { get; set => Set(ref field, value); } = -1;
        /// <summary>
        /// About shows its unknown text for a null or empty serial number.
        /// </summary>
        public string SerialNo { get; set => Set(ref field, value); }
        public string ServicePortSlaveAddress { get; set => Set(ref field, value); }
        /// <summary>
        /// Null until read, like the other bool? toggles.
        /// </summary>
        public bool? ServicePortTerminationEnabled { get; set => Set(ref field, value); }
        public bool TAlarm { get; set => Set(ref field, value); }
        public bool TAlarm2 { get; set => Set(ref field, value); }
        public string TagNumber { get; set => Set(ref field, value); }
        public string Tb10211averaging { get; set => Set(ref field, value); }
        public string Tb10211averaging2 { get; set => Set(ref field, value); }
        public string TbCCpressure { get; set => Set(ref field, value); }
        public string TbCCpressure2 { get; set => Set(ref field, value); }
        public string TbCCtemperature { get; set => Set(ref field, value); }
        public string TbCCtemperature2 { get; set => Set(ref field, value); }
        public string TbCWLimitDown { get; set => Set(ref field, value); }
        public string TbCWLimitDown2 { get; set => Set(ref field, value); }
        public string TbCWLimitUp { get; set => Set(ref field, value); }
        public string TbCWLimitUp2 { get; set => Set(ref field, value); }
        public string TbCWmeasdn { get; set => Set(ref field, value); }
        public string TbCWmeasdn2 { get; set => Set(ref field, value); }
        public string TbCWmeasup { get; set => Set(ref field, value); }
        public string TbCWmeasup2 { get; set => Set(ref field, value); }
        public string TbCWphasediff { get; set => Set(ref field, value); }
        public string TbCWphasedn { get; set => Set(ref field, value); }
        public string TbCWphaseup { get; set => Set(ref field, value); }
        public string TbChirpLimit1 { get; set => Set(ref field, value); }
        public string TbChirpLimit12 { get; set => Set(ref field, value); }
        public string TbChirpLimit2 { get; set => Set(ref field, value); }
        public string TbChirpLimit22 { get; set => Set(ref field, value); }
        public string TbClPrs1 { get; set => Set(ref field, value); }
        public string TbClTmp1 { get; set => Set(ref field, value); }
        public string Tbacceptedtofdn { get; set => Set(ref field, value); }
        public string Tbacceptedtofup { get; set => Set(ref field, value); }
        public string Tbacceptedtofupdn { get; set => Set(ref field, value); }
        public string Tbchirpmeasdn { get; set => Set(ref field, value); }
        public string Tbchirpmeasdn2 { get; set => Set(ref field, value); }
        public string Tbchirpmeasup { get; set => Set(ref field, value); }
        public string Tbchirpmeasup2 { get; set => Set(ref field, value); }
        public string Tbchirptofdiff { get; set => Set(ref field, value); }
        public string Tbchirptofdn { get; set => Set(ref field, value); }
        public string Tbchirptofup { get; set => Set(ref field, value); }
        public string Tbcorrleveldn { get; set => Set(ref field, value); }
        public string Tbcorrlevelup { get; set => Set(ref field, value); }
        public string Tbflowveluncomp { get; set => Set(ref field, value); }
        public string TbnoofCWperdiff { get; set => Set(ref field, value); }
        public string TbnoofCWperdn { get; set => Set(ref field, value); }
        public string TbnoofCWperup { get; set => Set(ref field, value); }
        public string Tbrxampldn { get; set => Set(ref field, value); }
        public string Tbrxamplup { get; set => Set(ref field, value); }
        public string TbtofCWperioddiff { get; set => Set(ref field, value); }
        public string Tbtofchirponlydiff { get; set => Set(ref field, value); }
        public string Tbtofdiff { get; set => Set(ref field, value); }
        public string Tbtofdn { get; set => Set(ref field, value); }
        public string Tbtofup { get; set => Set(ref field, value); }
        public string Tbtxampldn { get; set => Set(ref field, value); }
        public string Tbtxamplup { get; set => Set(ref field, value); }
        public string TbusCWamplitude { get; set => Set(ref field, value); }
        public string TbusCWamplitude2 { get; set => Set(ref field, value); }
        public string TbusCWburstwidth { get; set => Set(ref field, value); }
        public string TbusCWburstwidth2 { get; set => Set(ref field, value); }
        public string TbusCWfrequency { get; set => Set(ref field, value); }
        public string TbusCWfrequency2 { get; set => Set(ref field, value); }
        public string TbusCWsamplerate { get; set => Set(ref field, value); }
        public string TbusCWsamplerate2 { get; set => Set(ref field, value); }
        public string Tbuscenterfreq { get; set => Set(ref field, value); }
        public string Tbuscenterfreq2 { get; set => Set(ref field, value); }
        public string Tbuschirpamplitude { get; set => Set(ref field, value); }
        public string Tbuschirpamplitude2 { get; set => Set(ref field, value); }
        public string Tbuschirpbandwidth { get; set => Set(ref field, value); }
        public string Tbuschirpbandwidth2 { get; set => Set(ref field, value); }
        public string Tbuschirpburstwidth { get; set => Set(ref field, value); }
        public string Tbuschirpburstwidth2 { get; set => Set(ref field, value); }
        public string Tbuschirpsamplerate { get; set => Set(ref field, value); }
        public string Tbuschirpsamplerate2 { get; set => Set(ref field, value); }
        public string Tbusminpingrate { get; set => Set(ref field, value); }
        public string Tbusminpingrate2 { get; set => Set(ref field, value); }
        public string Tbusnoofperusedforphasedet { get; set => Set(ref field, value); }
        public string Tbusnoofperusedforphasedet2 { get; set => Set(ref field, value); }
        public string Tbussignalprocprocdata { get; set => Set(ref field, value); }
        public string Tbussignalprocprocdata2 { get; set => Set(ref field, value); }
        public string Tbussignalprocrawdata { get; set => Set(ref field, value); }
        public string Tbussignalprocrawdata2 { get; set => Set(ref field, value); }
        public string Tbussignalproctof { get; set => Set(ref field, value); }
        public string Tbussignalproctof2 { get; set => Set(ref field, value); }
        public string Tbusupdaterate { get; set => Set(ref field, value); }
        public string Tbusupdaterate2 { get; set => Set(ref field, value); }
        public string Temperature { get; set => Set(ref field, value); }
        public string TemperatureFallbackValue { get; set => Set(ref field, value); }
        public string TemperatureInputMaximumRange { get; set => Set(ref field, value); }
        public string TemperatureInputMinimumRange { get; set => Set(ref field, value); }
        public string TemperatureInputOffset { get; set => Set(ref field, value); }
        public string TemperatureInputScale { get; set => Set(ref field, value); }
        public string TemperatureVosCalculator { get; set => Set(ref field, value); }
        public string TheoreticalTransducerDistance { get; set => Set(ref field, value); }
        public string TheoreticalTransducerDistance2 { get; set => Set(ref field, value); }
        public string TotalMass { get; set => Set(ref field, value); }
        public string TotalStandardVolume { get; set => Set(ref field, value); }
        public string TotalVolume { get; set => Set(ref field, value); }
        public int TransducerType { get; set => Set(ref field, value); } = -1;
        public int TransducerType2 { get; set => Set(ref field, value); } = -1;
        /// <summary>
        /// The float -1 default sits next to the int UartPrintoutSelected; Deserialize parses each
        /// one by its own declared type.
        /// </summary>
        public float TrigSignalSelected { get; set => Set(ref field, value); } = -1;
        public int UartPrintoutSelected { get; set => Set(ref field, value); } = -1;
        public string UltrasonicPathAngle { get; set => Set(ref field, value); }
        public string UltrasonicPathAngle2 { get; set => Set(ref field, value); }
        public bool UseTheSystemWithoutComPort { get; set => Set(ref field, value); }
        public string VOS { get; set => Set(ref field, value); }
        public string VOS2 { get; set => Set(ref field, value); }
        public bool VOSAlarm { get; set => Set(ref field, value); }
        public bool VOSAlarm2 { get; set => Set(ref field, value); }
        public bool VelocityAlarm { get; set => Set(ref field, value); }
        public bool VelocityAlarm2 { get; set => Set(ref field, value); }
        public string actVolumeFlow { get; set => Set(ref field, value); }
        public string actVolumeFlow2 { get; set => Set(ref field, value); }
        public string agQoSValue { get; set => Set(ref field, value); }
        public string agQoSValue2 { get; set => Set(ref field, value); }
        /// <summary>
        /// AnalogueOutput.Refresh stores raw floats here, for example 3025 when output 2 carries
        /// its own test value register, and ClearView writes -1.
        /// </summary>
        public float aout1_selected { get; set => Set(ref field, value); } = -1;
        public float aout2_selected { get; set => Set(ref field, value); } = -1;
        public float aout3_selected { get; set => Set(ref field, value); } = -1;
        public float aout4_selected { get; set => Set(ref field, value); } = -1;
        public float aout5_selected { get; set => Set(ref field, value); } = -1;
        public float aout6_selected { get; set => Set(ref field, value); } = -1;
        public string bRefreshAllRegisterContent { get; set => Set(ref field, value); }
        public bool bRefreshAllRegisterIsChecked { get; set => Set(ref field, value); }
        /// <summary>
        /// More combo indices, each at -1 until read.
        /// </summary>
        public int cbPolarity1 { get; set => Set(ref field, value); } = -1;
        public int cbPolarity2 { get; set => Set(ref field, value); } = -1;
        public int cbPressIndex { get; set => Set(ref field, value); } = -1;
        public int cbPulse1Variable { get; set => Set(ref field, value); } = -1;
        public int cbPulse2Variable { get; set => Set(ref field, value); } = -1;
        public int cbTempIndex { get; set => Set(ref field, value); } = -1;
        public bool? cbxAGCenabled { get; set => Set(ref field, value); }
        public bool? cbxAGCenabled2 { get; set => Set(ref field, value); }
        /// <summary>
        /// AnalogueOutput.ClearView sets these six to null, and its click handler passes their
        /// current value, null included, to WriteOutputEnable.
        /// </summary>
        public bool? cbxCL1Enabled { get; set => Set(ref field, value); }
        public bool? cbxCL2Enabled { get; set => Set(ref field, value); }
        public bool? cbxCL3Enabled { get; set => Set(ref field, value); }
        public bool? cbxCL4Enabled { get; set => Set(ref field, value); }
        public bool? cbxCL5Enabled { get; set => Set(ref field, value); }
        public bool? cbxCL6Enabled { get; set => Set(ref field, value); }
        public bool? cbxCLPressureEnable { get; set => Set(ref field, value); }
        public bool? cbxCLTemperatureEnable { get; set => Set(ref field, value); }
        public bool? cbxDCSPresssureInputenabled { get; set => Set(ref field, value); }
        public bool? cbxDCSTemperatureInputenabled { get; set => Set(ref field, value); }
        public bool? cbxEdmEnabled { get; set => Set(ref field, value); }
        public bool? cbxHARTPresssureInputenabled { get; set => Set(ref field, value); }
        public bool? cbxHARTTemperatureInputenabled { get; set => Set(ref field, value); }
        public bool? cbxHARTenabled { get; set => Set(ref field, value); }
        public bool? cbxModbus { get; set => Set(ref field, value); }
        public bool? cbxPulse1Enabled { get; set => Set(ref field, value); }
        public bool? cbxPulse2Enabled { get; set => Set(ref field, value); }
        /// <summary>
        /// These cs strings pair a System 1 value with a System 2 value that has the 2 suffix.
        /// </summary>
        public string csAutoCorrelationEnabled { get; set => Set(ref field, value); }
        public string csAutoCorrelationEnabled2 { get; set => Set(ref field, value); }
        public string csAutomaticFrequencyAdj { get; set => Set(ref field, value); }
        public string csAutomaticFrequencyAdj2 { get; set => Set(ref field, value); }
        public string csBurstlength { get; set => Set(ref field, value); }
        public string csBurstlength2 { get; set => Set(ref field, value); }
        public string csCourseAdjustmentDn { get; set => Set(ref field, value); }
        public string csCourseAdjustmentDn2 { get; set => Set(ref field, value); }
        public string csCourseAdjustmentUp { get; set => Set(ref field, value); }
        public string csCourseAdjustmentUp2 { get; set => Set(ref field, value); }
        public string csCutOffVelocity { get; set => Set(ref field, value); }
        public string csCutOffVelocity2 { get; set => Set(ref field, value); }
        public string csFAGainDn { get; set => Set(ref field, value); }
        public string csFAGainDn2 { get; set => Set(ref field, value); }
        public string csFAGainUp { get; set => Set(ref field, value); }
        public string csFAGainUp2 { get; set => Set(ref field, value); }
        public string csFGMGainDn { get; set => Set(ref field, value); }
        public string csFGMGainDn2 { get; set => Set(ref field, value); }
        public string csFGMGainUp { get; set => Set(ref field, value); }
        public string csFGMGainUp2 { get; set => Set(ref field, value); }
        public string csFIRFilter { get; set => Set(ref field, value); }
        public string csFIRFilter2 { get; set => Set(ref field, value); }
        public string csGap { get; set => Set(ref field, value); }
        public string csGap2 { get; set => Set(ref field, value); }
        public string csGrowth { get; set => Set(ref field, value); }
        public string csGrowth2 { get; set => Set(ref field, value); }
        public string csMFilterEnabled { get; set => Set(ref field, value); }
        public string csMFilterEnabled2 { get; set => Set(ref field, value); }
        public string csMFilterIIRSize { get; set => Set(ref field, value); }
        public string csMFilterIIRSize2 { get; set => Set(ref field, value); }
        public string csMFilterSize { get; set => Set(ref field, value); }
        public string csMFilterSize2 { get; set => Set(ref field, value); }
        public string csMaxVOS { get; set => Set(ref field, value); }
        public string csMaxVOS2 { get; set => Set(ref field, value); }
        public string csMaxVelocity { get; set => Set(ref field, value); }
        public string csMaxVelocity2 { get; set => Set(ref field, value); }
        public string csMaxVelocityJump { get; set => Set(ref field, value); }
        public string csMaxVelocityJump2 { get; set => Set(ref field, value); }
        public string csMinVOS { get; set => Set(ref field, value); }
        public string csMinVOS2 { get; set => Set(ref field, value); }
        public string csMinVelocity { get; set => Set(ref field, value); }
        public string csMinVelocity2 { get; set => Set(ref field, value); }
        public string csMinVelocityJump { get; set => Set(ref field, value); }
        public string csMinVelocityJump2 { get; set => Set(ref field, value); }
        public string csMinimumPingPeriod { get; set => Set(ref field, value); }
        public string csMinimumPingPeriod2 { get; set => Set(ref field, value); }
        public string csPhaseAdjustmentDn { get; set => Set(ref field, value); }
        public string csPhaseAdjustmentDn2 { get; set => Set(ref field, value); }
        public string csPhaseAdjustmentUp { get; set => Set(ref field, value); }
        public string csPhaseAdjustmentUp2 { get; set => Set(ref field, value); }
        public string csPhaseCorrectionLimitDn { get; set => Set(ref field, value); }
        public string csPhaseCorrectionLimitDn2 { get; set => Set(ref field, value); }
        public string csPhaseCorrectionLimitUp { get; set => Set(ref field, value); }
        public string csPhaseCorrectionLimitUp2 { get; set => Set(ref field, value); }
        public string csPipeDiameter { get; set => Set(ref field, value); }
        public string csPipeDiameter2 { get; set => Set(ref field, value); }
        public string csPressureAlarmLimitMax { get; set => Set(ref field, value); }
        public string csPressureAlarmLimitMax2 { get; set => Set(ref field, value); }
        public string csPressureAlarmLimitMin { get; set => Set(ref field, value); }
        public string csPressureAlarmLimitMin2 { get; set => Set(ref field, value); }
        public string csProcessedDataAveraging { get; set => Set(ref field, value); }
        public string csProcessedDataAveraging2 { get; set => Set(ref field, value); }
        public string csQOSAlarmThreshold { get; set => Set(ref field, value); }
        public string csQOSAlarmThreshold2 { get; set => Set(ref field, value); }
        public string csQOSWarningThreshold { get; set => Set(ref field, value); }
        public string csQOSWarningThreshold2 { get; set => Set(ref field, value); }
        public string csRawDataAveraging { get; set => Set(ref field, value); }
        public string csRawDataAveraging2 { get; set => Set(ref field, value); }
        public string csReNumberTransitionHigh { get; set => Set(ref field, value); }
        public string csReNumberTransitionHigh2 { get; set => Set(ref field, value); }
        public string csReNumberTransitionLow { get; set => Set(ref field, value); }
        public string csReNumberTransitionLow2 { get; set => Set(ref field, value); }
        public string csRepeats { get; set => Set(ref field, value); }
        public string csRepeats2 { get; set => Set(ref field, value); }
        public string csSigma { get; set => Set(ref field, value); }
        public string csSigma2 { get; set => Set(ref field, value); }
        public string csSignalFrequency { get; set => Set(ref field, value); }
        public string csSignalFrequency2 { get; set => Set(ref field, value); }
        public string csSignalTXAmplitude { get; set => Set(ref field, value); }
        public string csSignalTXAmplitude2 { get; set => Set(ref field, value); }
        public string csSystemConfiguration { get; set => Set(ref field, value); }
        public string csSystemConfiguration2 { get; set => Set(ref field, value); }
        public string csTOFAveraging { get; set => Set(ref field, value); }
        public string csTOFAveraging2 { get; set => Set(ref field, value); }
        public string csTemperatureAlarmLimitMax { get; set => Set(ref field, value); }
        public string csTemperatureAlarmLimitMax2 { get; set => Set(ref field, value); }
        public string csTemperatureAlarmLimitMin { get; set => Set(ref field, value); }
        public string csTemperatureAlarmLimitMin2 { get; set => Set(ref field, value); }
        public string csTransType { get; set => Set(ref field, value); }
        public string csTransType2 { get; set => Set(ref field, value); }
        public string csTransducerAngle { get; set => Set(ref field, value); }
        public string csTransducerAngle2 { get; set => Set(ref field, value); }
        public string csTransducerDistance { get; set => Set(ref field, value); }
        public string csTransducerDistance2 { get; set => Set(ref field, value); }
        public string csYRRatio { get; set => Set(ref field, value); }
        public string csYRRatio2 { get; set => Set(ref field, value); }
        public string csZeroPointOffset { get; set => Set(ref field, value); }
        public string csZeroPointOffset2 { get; set => Set(ref field, value); }
        public string massFlow { get; set => Set(ref field, value); }
        public string massFlow2 { get; set => Set(ref field, value); }
        /// <summary>
        /// The progress bar bounds and value all start at 0, so Minimum, Maximum and Value are
        /// equal until set.
        /// </summary>
        public int pbRefreshMaximum { get; set => Set(ref field, value); }
        public int pbRefreshMinimum { get; set => Set(ref field, value); }
        public int pbRefreshValue { get; set => Set(ref field, value); }
        public int pbUploadRegistersValuesFromFileMaximum { get; set => Set(ref field, value); }
        public int pbUploadRegistersValuesFromFileMinimum { get; set => Set(ref field, value); }
        public int pbUploadRegistersValuesFromFileValue { get; set => Set(ref field, value); }
        public int pbZeroCalibrationMaximum { get; set => Set(ref field, value); }
        public int pbZeroCalibrationMinimum { get; set => Set(ref field, value); }
        public int pbZeroCalibrationValue { get; set => Set(ref field, value); }
        public int pbZeroSettingsMaximum { get; set => Set(ref field, value); }
        public int pbZeroSettingsMinimum { get; set => Set(ref field, value); }
        public int pbZeroSettingsValue { get; set => Set(ref field, value); }
        public string stdVolumeFlow { get; set => Set(ref field, value); }
        public string stdVolumeFlow2 { get; set => Set(ref field, value); }
        public string tb24hTotalizerResetTime { get; set => Set(ref field, value); }
        public string tbCutOffVelocity { get; set => Set(ref field, value); }
        public string tbCutOffVelocity2 { get; set => Set(ref field, value); }
        public string tbHARTpollingaddress { get; set => Set(ref field, value); }
        public string tbInstallationDate { get; set => Set(ref field, value); }
        public string tbInstallationDate2 { get; set => Set(ref field, value); }
        public string tbQoSAlarm { get; set => Set(ref field, value); }
        public string tbQoSAlarm2 { get; set => Set(ref field, value); }
        public string tbQoSWarning { get; set => Set(ref field, value); }
        public string tbQoSWarning2 { get; set => Set(ref field, value); }
        public string tbStdPressure { get; set => Set(ref field, value); }
        public string tbStdPressure2 { get; set => Set(ref field, value); }
        public string tbStdTemperature { get; set => Set(ref field, value); }
        public string tbStdTemperature2 { get; set => Set(ref field, value); }
        public string tbViscosity { get; set => Set(ref field, value); }
        public string tbViscosity2 { get; set => Set(ref field, value); }
        public string tbagclowlimit { get; set => Set(ref field, value); }
        public string tbagclowlimit2 { get; set => Set(ref field, value); }
        public string tbagcmaxchirp { get; set => Set(ref field, value); }
        public string tbagcmaxchirp2 { get; set => Set(ref field, value); }
        public string tbagcnoofsamples { get; set => Set(ref field, value); }
        public string tbagcnoofsamples2 { get; set => Set(ref field, value); }
        /// <summary>
        /// Alarms.Refresh fills these as invariant-culture text, so 12.5f shows as "12.5" under any
        /// UI culture; the ones with the 2 suffix change only when System 2 is read.
        /// </summary>
        public string tbalarmsfvmax { get; set => Set(ref field, value); }
        public string tbalarmsfvmax2 { get; set => Set(ref field, value); }
        public string tbalarmsfvmaxchange { get; set => Set(ref field, value); }
        public string tbalarmsfvmaxchange2 { get; set => Set(ref field, value); }
        public string tbalarmsfvmin { get; set => Set(ref field, value); }
        public string tbalarmsfvmin2 { get; set => Set(ref field, value); }
        /// <summary>
        /// Pressure and temperature limits exist only for System 1; Alarms reads no System 2
        /// counterpart.
        /// </summary>
        public string tbalarmspressmax { get; set => Set(ref field, value); }
        public string tbalarmspressmin { get; set => Set(ref field, value); }
        public string tbalarmssvmax { get; set => Set(ref field, value); }
        public string tbalarmssvmax2 { get; set => Set(ref field, value); }
        public string tbalarmssvmaxchange { get; set => Set(ref field, value); }
        public string tbalarmssvmaxchange2 { get; set => Set(ref field, value); }
        public string tbalarmssvmin { get; set => Set(ref field, value); }
        public string tbalarmssvmin2 { get; set => Set(ref field, value); }
        public string tbalarmstempmax { get; set => Set(ref field, value); }
        public string tbalarmstempmin { get; set => Set(ref field, value); }
        /// <summary>
        /// AnalogueOutput.Refresh fills the range and test value strings from floats 6 to 23 of its
        /// first block.
        /// </summary>
        public string tbanalogout1range20ma { get; set => Set(ref field, value); }
        public string tbanalogout1range4ma { get; set => Set(ref field, value); }
        public string tbanalogout1testvalue { get; set => Set(ref field, value); }
        public string tbanalogout2range20ma { get; set => Set(ref field, value); }
        public string tbanalogout2range4ma { get; set => Set(ref field, value); }
        public string tbanalogout2testvalue { get; set => Set(ref field, value); }
        public string tbanalogout3range20ma { get; set => Set(ref field, value); }
        public string tbanalogout3range4ma { get; set => Set(ref field, value); }
        public string tbanalogout3testvalue { get; set => Set(ref field, value); }
        public string tbanalogout4range20ma { get; set => Set(ref field, value); }
        public string tbanalogout4range4ma { get; set => Set(ref field, value); }
        public string tbanalogout4testvalue { get; set => Set(ref field, value); }
        public string tbanalogout5range20ma { get; set => Set(ref field, value); }
        public string tbanalogout5range4ma { get; set => Set(ref field, value); }
        public string tbanalogout5testvalue { get; set => Set(ref field, value); }
        public string tbanalogout6range20ma { get; set => Set(ref field, value); }
        public string tbanalogout6range4ma { get; set => Set(ref field, value); }
        public string tbanalogout6testvalue { get; set => Set(ref field, value); }
        /// <summary>
        /// One offset and one scale per output, from registers 5020 to 5031 in
        /// AnalogueOutput.Refresh.
        /// </summary>
        public string tbanalogouto1offset { get; set => Set(ref field, value); }
        public string tbanalogouto1scale { get; set => Set(ref field, value); }
        public string tbanalogouto2offset { get; set => Set(ref field, value); }
        public string tbanalogouto2scale { get; set => Set(ref field, value); }
        public string tbanalogouto3offset { get; set => Set(ref field, value); }
        public string tbanalogouto3scale { get; set => Set(ref field, value); }
        public string tbanalogouto4offset { get; set => Set(ref field, value); }
        public string tbanalogouto4scale { get; set => Set(ref field, value); }
        public string tbanalogouto5offset { get; set => Set(ref field, value); }
        public string tbanalogouto5scale { get; set => Set(ref field, value); }
        public string tbanalogouto6offset { get; set => Set(ref field, value); }
        public string tbanalogouto6scale { get; set => Set(ref field, value); }
        /// <summary>
        /// The frequency and pulse settings follow the same pattern of one string per register,
        /// null until written.
        /// </summary>
        public string tbfrequency1offset { get; set => Set(ref field, value); }
        public string tbfrequency1scale { get; set => Set(ref field, value); }
        public string tbfrequency2offset { get; set => Set(ref field, value); }
        public string tbfrequency2scale { get; set => Set(ref field, value); }
        public string tbgcchirpdownstream { get; set => Set(ref field, value); }
        public string tbgcchirpdownstream2 { get; set => Set(ref field, value); }
        public string tbgcchirpupstream { get; set => Set(ref field, value); }
        public string tbgcchirpupstream2 { get; set => Set(ref field, value); }
        public string tbgccwdownstream { get; set => Set(ref field, value); }
        public string tbgccwdownstream2 { get; set => Set(ref field, value); }
        public string tbgccwupstream { get; set => Set(ref field, value); }
        public string tbgccwupstream2 { get; set => Set(ref field, value); }
        public string tbmwcfirstrangeb { get; set => Set(ref field, value); }
        public string tbmwcfirstrangeb2 { get; set => Set(ref field, value); }
        public string tbpulse1rangeoffset { get; set => Set(ref field, value); }
        public string tbpulse1rangescale { get; set => Set(ref field, value); }
        public string tbpulse1testvalue { get; set => Set(ref field, value); }
        public string tbpulse2rangeoffset { get; set => Set(ref field, value); }
        public string tbpulse2rangescale { get; set => Set(ref field, value); }
        public string tbpulse2testvalue { get; set => Set(ref field, value); }
        public string tbpulsewidthactive { get; set => Set(ref field, value); }
        public string tbpulsewidthpassive { get; set => Set(ref field, value); }
        public string tbutchirpdelaydown { get; set => Set(ref field, value); }
        public string tbutchirpdelaydown2 { get; set => Set(ref field, value); }
        public string tbutchirpdelayup { get; set => Set(ref field, value); }
        public string tbutchirpdelayup2 { get; set => Set(ref field, value); }
        public string tbutcwdelaydown { get; set => Set(ref field, value); }
        public string tbutcwdelaydown2 { get; set => Set(ref field, value); }
        public string tbutcwdelayup { get; set => Set(ref field, value); }
        public string tbutcwdelayup2 { get; set => Set(ref field, value); }
        public string tbutserialdownstreamtrans { get; set => Set(ref field, value); }
        public string tbutserialdownstreamtrans2 { get; set => Set(ref field, value); }
        public string tbutserialupstreamtrans { get; set => Set(ref field, value); }
        /// <summary>
        /// A property added anywhere in this list is written by Serialize with no other change,
        /// provided it is public, settable and primitive, enum or string.
        /// </summary>
        public string tbutserialupstreamtrans2 { get; set => Set(ref field, value); }
    }
}
