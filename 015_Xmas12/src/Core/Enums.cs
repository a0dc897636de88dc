/*
 * Declares the enumerations for pressure kind, calibration role, range level, pump tube status,
 * and switch state, category and edge. Many members are aliases: a member set to another member
 * shares its integer value. For example, PressureType.Gage, Guage and g all equal Gauge (0), and
 * ABS, PSIA and Positive all equal Absolute (1). Aliases compare equal and parse to the same
 * value. When one value has several names, ToString may print any of them.
 */
namespace Xmas12.Core
{
    /// <summary>
    /// The kind of a pressure reading. The code names the two main kinds in several spellings;
    /// the aliases share one value.
    /// </summary>
    public enum PressureType
    {
        Gauge = 0,
        Gage = Gauge,
        Guage = Gauge,
        g = Gauge,
        Absolute = 1,
        A = Absolute,
        a = Absolute,
        ABS = Absolute,
        Absolute_Pressure = Absolute,
        AbsolutPa = Absolute,
        PSIA = Absolute,
        Positive = Absolute,
        Baro = 2,
        Vacuum = 3,
        Compound = 4,
        Differential = 5,
        Internal = 6,
        External = 7,
        GaugeInKPa = 8,
        /// <summary>
        /// Negative values mark readings with no valid kind: Unknown and Undefined are -1, NaN is
        /// -2 and Err is -3.
        /// </summary>
        Unknown = -1,
        Undefined = Unknown,
        NaN = -2,
        Err = -3,
    }

    public enum CalibrationRole
    {
        User = 0,
        OWNER = User,
        Admin = 1,
        Factory = 2,
        FACTORY = Factory,
        Manufacturer = Factory,
        MFR = Factory,
        ZERO = 3,
        Refrence = 4,
    }

    /// <summary>
    /// Range level of a pressure module, from the smallest full scale to the largest.
    /// </summary>
    public enum PressueRangeLevel
    {
        /// <summary>
        /// The values rise with full scale, so comparing two levels numerically orders modules by
        /// range.
        /// </summary>
        Extremely_Low = 0,
        Ultra_Low = 1,
        Low = 2,
        LEVEL_2 = Low,
        Middle = 3,
        LEVEL_3 = Middle,
        High = 4,
        LEVEL_4 = High,
        Ultra_High = 5,
        LEVEL_5 = Ultra_High,
        Extremely_High = 6,
        LEVEL_6 = Extremely_High,
    }
}

namespace Xmas12.Core.Pump
{
    public enum PumpTubeStatus
    {
        Unknown = 0,
        Normal = 1,
        Fault = 2,
    }
}

namespace Xmas12.Core.Switch
{
    public enum SwitchStatus
    {
        Off = 0,
        SwitchOff = Off,
        /// <summary>
        /// Open is 0, the same value as Off; Close and Closed are 1, the same value as On.
        /// </summary>
        Open = Off,
        On = 1,
        ON = On,
        SwitchOn = On,
        Close = On,
        Closed = On,
    }

    public enum SwitchCategory
    {
        None = 0,
        Machine = 1,
        MechanicalSwitch = Machine,
        /// <summary>
        /// Each switch category has several spellings; PNP variants are 2 and NPN variants are 3.
        /// </summary>
        Electronic_PNP = 2,
        ElectronicSwitchPNP = Electronic_PNP,
        PnpSwitch = Electronic_PNP,
        PNP = Electronic_PNP,
        Electronic_NPN = 3,
        ElectronicSwitchNPN = Electronic_NPN,
        NpnSwitch = Electronic_NPN,
        NPN = Electronic_NPN,
        NO = 4,
        NC = 5,
        CT = 6,
        Auto = 7,
        StatusMode = 8,
    }

    public enum SwitchingValueType
    {
        Invalidity = 0,
        Rising = 1,
        Falling = 2,
    }
}
