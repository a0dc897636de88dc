/*
 * Defines three small value types, ActiveState, ExpansionInterfaceMode and ReferenceValue, that
 * act as enumerations with localized display names. Each type has an int constant per member, and
 * the Name of each member is read from LanguageHelper.LanguageResource. Each type keeps its
 * members in static fields. The static constructor fills those fields once, and every list getter
 * fills them again before it builds its list, so names follow the current language resource.
 * Equality, hashing and Parse use only Id, so two values with different Names but the same Id
 * count as equal.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.UI
{
    /// <summary>
    /// On/off state for a setting. It has two selectable members, Close (1) and Open (2), plus
    /// Unknown (0), which is kept out of every list.
    /// </summary>
    public struct ActiveState
    {
        public const int UNKNOWN = 0;
        public const int CLOSE = 1;
        public const int OPEN = 2;
        /// <summary>
        /// These cached members are rebuilt in place by RefreshList and RefreshChargeList. The
        /// static properties below return copies of them, so changing Id or Name on a returned
        /// value never changes the cache.
        /// </summary>
        private static ActiveState _Unknown;
        private static ActiveState _Close;
        private static ActiveState _Open;
        public int Id { get; set; }
        public string Name { get; set; }

        public static ActiveState Unknown
        {
            get
            {
                return _Unknown;
            }
        }

        public static ActiveState Close
        {
            get
            {
                return _Close;
            }
        }

        public static ActiveState Open
        {
            get
            {
                return _Open;
            }
        }

        /// <summary>
        /// Runs once, before the first use of the type, so Unknown, Close and Open already hold
        /// names before any list getter has been called.
        /// </summary>
        static ActiveState()
        {
            RefreshList();
        }

        ActiveState(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Rebuilds the members with the "CloseSwitch" and "OpenSwitch" texts and returns Close
        /// then Open. Code that binds a selector to this list gets the current language each time
        /// it calls the method.
        /// </summary>
        public static List<ActiveState> GetTypeList()
        {
            RefreshList();
            return new List<ActiveState>
            {
                _Close, _Open
            };
        }

        /// <summary>
        /// Returns the same two Ids as GetTypeList but first overwrites the shared cache through
        /// RefreshChargeList. Close then carries the "On" text and Open carries the "Off" text.
        /// These names stay in Close and Open until the next GetTypeList or Parse call restores the
        /// switch texts, so the names read from the static properties depend on which getter ran
        /// last.
        /// </summary>
        public static List<ActiveState> GetChargeTypeList()
        {
            RefreshChargeList();
            return new List<ActiveState>
            {
                _Close, _Open
            };
        }

        private static void RefreshList()
        {
            var resource = LanguageHelper.LanguageResource;

            _Unknown = new ActiveState(UNKNOWN, resource["Unknown"]);
            _Close = new ActiveState(CLOSE, resource["CloseSwitch"]);
            _Open = new ActiveState(OPEN, resource["OpenSwitch"]);
        }

        private static void RefreshChargeList()
        {
            var resource = LanguageHelper.LanguageResource;

            _Unknown = new ActiveState(UNKNOWN, resource["Unknown"]);
            _Close = new ActiveState(CLOSE, resource["On"]);
            _Open = new ActiveState(OPEN, resource["Off"]);
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Compares only Id; for example, a Close named from "On" equals a Close named from
        /// "CloseSwitch".
        /// </summary>
        public static bool operator ==(ActiveState p1, ActiveState p2)
        {
            return (p1.Id == p2.Id);
        }

        public static bool operator !=(ActiveState p1, ActiveState p2)
        {
            return (p1.Id != p2.Id);
        }

        /// <summary>
        /// Unboxing a null or a boxed value of any other type throws. The catch turns that
        /// exception into false, so Equals(null) and Equals(1) both return false rather than throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                ActiveState state = (ActiveState)obj;
                return this.Id == state.Id;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True for Id 0, which includes a default(ActiveState) and the result of a failed Parse.
        /// </summary>
        public bool IsUnknown()
        {
            return this.Id == Unknown.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// Searches only the Close/Open list and resets names to the switch texts as a side effect.
        /// When no Id matches, for example Parse(0) or Parse(7), FirstOrDefault returns
        /// default(ActiveState), which has Id 0 and a null Name. That result passes IsUnknown, but
        /// its ToString returns null rather than the "Unknown" text.
        /// </summary>
        public static ActiveState Parse(int id)
        {
            var list = GetTypeList();
            return list.FirstOrDefault(t => t.Id == id);
        }
    }

    /// <summary>
    /// Working mode of an expansion interface. Ids 1–5 are general modes, Ids 11–14 are output
    /// functions and Ids 21–23 are control functions. Each Get*List method offers a different
    /// subset of these members for a different selector.
    /// </summary>
    public struct ExpansionInterfaceMode
    {
        public const int UNKNOWN = 0;
        public const int SWITCHMODE = 1;
        public const int WINDOWMODE = 2;
        public const int STATUSMODE = 3;
        public const int MANUALMODE = 4;
        public const int ZEROMODE = 5;

        /// <summary>
        /// The output and control Ids are numbered apart from the modes 1–5, so Ids from both
        /// groups can be mixed in one field without clashing.
        /// </summary>
        public const int MANUAL_OUTPUT = 11;            // 手动输出
        public const int VACUUM_PUMP_CONTROL_OUTPUT = 12;            // 真空泵控制输出
        public const int CPS_CONTROL_OUTPUT = 13;            // 洁净隔离罩控制
        public const int STATUS_OUTPUT = 14;            // 状态输出
        public const int REMOTE_CONTROL = 21;            // 遥控输出
        public const int SUPPLY_SWITCH = 22;             // 输气开关
        public const int RECIPROCATION_CONTROL = 23;            // 往复压控制

        private static ExpansionInterfaceMode _Unknown;
        private static ExpansionInterfaceMode _SwitchMode;
        private static ExpansionInterfaceMode _WindowMode;
        private static ExpansionInterfaceMode _StatusMode;
        private static ExpansionInterfaceMode _ManualMode;
        private static ExpansionInterfaceMode _ZeroMode;

        private static ExpansionInterfaceMode _ManualOutput;
        private static ExpansionInterfaceMode _VacuumPumpControlOutput;
        private static ExpansionInterfaceMode _CPSControlOutput;
        private static ExpansionInterfaceMode _StatusOutput;
        private static ExpansionInterfaceMode _RemoteControl;
        private static ExpansionInterfaceMode _SupplySwitch;
        private static ExpansionInterfaceMode _ReciprocationControl;

        public int Id { get; set; }
        public string Name { get; set; }

        public static ExpansionInterfaceMode Unknown
        {
            get
            {
                return _Unknown;
            }
        }

        public static ExpansionInterfaceMode SwitchMode
        {
            get
            {
                return _SwitchMode;
            }
        }

        public static ExpansionInterfaceMode WindowMode
        {
            get
            {
                return _WindowMode;
            }
        }

        public static ExpansionInterfaceMode StatusMode
        {
            get
            {
                return _StatusMode;
            }
        }

        public static ExpansionInterfaceMode ManualMode
        {
            get
            {
                return _ManualMode;
            }
        }

        public static ExpansionInterfaceMode ZeroMode
        {
            get
            {
                return _ZeroMode;
            }
        }

        public static ExpansionInterfaceMode ManualOutput
        {
            get
            {
                return _ManualOutput;
            }
        }

        public static ExpansionInterfaceMode VacuumPumpControlOutput
        {
            get
            {
                return _VacuumPumpControlOutput;
            }
        }

        public static ExpansionInterfaceMode CPSControlOutput
        {
            get
            {
                return _CPSControlOutput;
            }
        }

        public static ExpansionInterfaceMode StatusOutput
        {
            get
            {
                return _StatusOutput;
            }
        }

        public static ExpansionInterfaceMode RemoteControl
        {
            get
            {
                return _RemoteControl;
            }
        }

        public static ExpansionInterfaceMode SupplySwitch
        {
            get
            {
                return _SupplySwitch;
            }
        }

        public static ExpansionInterfaceMode ReciprocationControl
        {
            get
            {
                return _ReciprocationControl;
            }
        }

        static ExpansionInterfaceMode()
        {
            RefreshList();
        }

        ExpansionInterfaceMode(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Returns the four general modes with Ids 1–4. ZeroMode (5) and every output or control
        /// member are left out of this list.
        /// </summary>
        public static List<ExpansionInterfaceMode> GetTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _SwitchMode, _WindowMode, _StatusMode, _ManualMode
            };
        }

        /// <summary>
        /// Each of these getters refreshes all thirteen members and then returns its own fixed
        /// subset in a fixed order. For example, GetGasDRVTypeList returns Ids 11, 21, 12 and 22 in
        /// that order.
        /// </summary>
        public static List<ExpansionInterfaceMode> GetVentTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _ManualMode, _ZeroMode
            };
        }

        public static List<ExpansionInterfaceMode> GetDRVTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _ManualOutput, _RemoteControl
            };
        }

        public static List<ExpansionInterfaceMode> GetCPSTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _ManualOutput, _CPSControlOutput
            };
        }

        public static List<ExpansionInterfaceMode> GetDOTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _ManualOutput, _StatusOutput
            };
        }

        public static List<ExpansionInterfaceMode> GetGasDRVTypeList()
        {
            RefreshList();
            return new List<ExpansionInterfaceMode>
            {
                _ManualOutput, _RemoteControl, _VacuumPumpControlOutput, _SupplySwitch
            };
        }

        /// <summary>
        /// Unlike the private refresh methods of the other two types, this one is public. Callers
        /// can therefore reload every name, for example after switching the language resource,
        /// without asking for any list.
        /// </summary>
        public static void RefreshList()
        {
            var resource = LanguageHelper.LanguageResource;

            _Unknown = new ExpansionInterfaceMode(UNKNOWN, resource["Unknown"]);
            _SwitchMode = new ExpansionInterfaceMode(SWITCHMODE, resource["SwitchMode"]);
            _WindowMode = new ExpansionInterfaceMode(WINDOWMODE, resource["WindowMode"]);
            _StatusMode = new ExpansionInterfaceMode(STATUSMODE, resource["StatusMode"]);
            _ManualMode = new ExpansionInterfaceMode(MANUALMODE, resource["ManualMode"]);
            _ZeroMode = new ExpansionInterfaceMode(ZEROMODE, resource["ZeroMode"]);

            _ManualOutput = new ExpansionInterfaceMode(MANUAL_OUTPUT, resource["ManualOutput"]);
            _VacuumPumpControlOutput = new ExpansionInterfaceMode(VACUUM_PUMP_CONTROL_OUTPUT, resource["VacuumPumpControlOutput"]);
            _CPSControlOutput = new ExpansionInterfaceMode(CPS_CONTROL_OUTPUT, resource["CPSControlOutput"]);
            _StatusOutput = new ExpansionInterfaceMode(STATUS_OUTPUT, resource["StatusOutput"]);
            _RemoteControl = new ExpansionInterfaceMode(REMOTE_CONTROL, resource["RemoteControl"]);
            _SupplySwitch = new ExpansionInterfaceMode(SUPPLY_SWITCH, resource["SupplySwitch"]);
            _ReciprocationControl = new ExpansionInterfaceMode(RECIPROCATION_CONTROL, resource["ReciprocatingPressureControl"]);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public static bool operator ==(ExpansionInterfaceMode p1, ExpansionInterfaceMode p2)
        {
            return (p1.Id == p2.Id);
        }

        public static bool operator !=(ExpansionInterfaceMode p1, ExpansionInterfaceMode p2)
        {
            return (p1.Id != p2.Id);
        }

        public override bool Equals(object obj)
        {
            try
            {
                ExpansionInterfaceMode mode = (ExpansionInterfaceMode)obj;
                return this.Id == mode.Id;
            }
            catch
            {
                return false;
            }
        }

        public bool IsUnknown()
        {
            return this.Id == Unknown.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// Matches only against GetTypeList, so only Ids 1–4 resolve. Parse(5), Parse(11) or
        /// Parse(21) returns default(ExpansionInterfaceMode) with Id 0 and a null Name, which
        /// IsUnknown reports as unknown.
        /// </summary>
        public static ExpansionInterfaceMode Parse(int id)
        {
            var list = GetTypeList();
            return list.FirstOrDefault(t => t.Id == id);
        }
    }

    /// <summary>
    /// Choice of reference value: RealTimePressure (1), VacuumSource (2) or PositivePressureSource
    /// (3), with Unknown (0) kept out of the list.
    /// </summary>
    public struct ReferenceValue
    {
        public const int UNKNOWN = 0;
        public const int REALTIMEPRESSURE = 1;
        public const int VACUUMSOURCE = 2;
        public const int POSITIVEPRESSURESOURCE = 3;
        private static ReferenceValue _Unknown;
        private static ReferenceValue _RealTimePressure;
        private static ReferenceValue _VacuumSource;
        private static ReferenceValue _PositivePressureSource;

        public int Id { get; set; }
        public string Name { get; set; }

        public static ReferenceValue Unknown
        {
            get
            {
                return _Unknown;
            }
        }

        public static ReferenceValue RealTimePressure
        {
            get
            {
                return _RealTimePressure;
            }
        }

        public static ReferenceValue VacuumSource
        {
            get
            {
                return _VacuumSource;
            }
        }

        public static ReferenceValue PositivePressureSource
        {
            get
            {
                return _PositivePressureSource;
            }
        }

        static ReferenceValue()
        {
            RefreshList();
        }

        ReferenceValue(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public static List<ReferenceValue> GetTypeList()
        {
            RefreshList();
            return new List<ReferenceValue>
            {
                _RealTimePressure, _VacuumSource, _PositivePressureSource
            };
        }

        private static void RefreshList()
        {
            var resource = LanguageHelper.LanguageResource;

            _Unknown = new ReferenceValue(UNKNOWN, resource["Unknown"]);
            _RealTimePressure = new ReferenceValue(REALTIMEPRESSURE, resource["RealTimePressure"]);
            _VacuumSource = new ReferenceValue(VACUUMSOURCE, resource["VacuumSource"]);
            _PositivePressureSource = new ReferenceValue(POSITIVEPRESSURESOURCE, resource["PositivePressureSource"]);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public static bool operator ==(ReferenceValue p1, ReferenceValue p2)
        {
            return (p1.Id == p2.Id);
        }

        public static bool operator !=(ReferenceValue p1, ReferenceValue p2)
        {
            return (p1.Id != p2.Id);
        }

        public override bool Equals(object obj)
        {
            try
            {
                ReferenceValue source = (ReferenceValue)obj;
                return this.Id == source.Id;
            }
            catch
            {
                return false;
            }
        }

        public bool IsUnknown()
        {
            return this.Id == Unknown.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// Resolves Ids 1–3. Any other Id, for example 0 or 4, returns a default value with Id 0
        /// and a null Name.
        /// </summary>
        public static ReferenceValue Parse(int id)
        {
            var list = GetTypeList();
            return list.FirstOrDefault(t => t.Id == id);
        }
    }
}
