/*
 * Defines the pressure, temperature, rate and humidity units as subclasses of Unit. Each unit is
 * created once as a static field and registered with Units, so lookups by id or name can find it.
 * A pressure unit's scale is kPa per unit, and it is tagged gauge or absolute. Custom pressure
 * units are kept in their own list, and one registered with an existing id replaces the earlier
 * entry. Every conversion goes through the base unit; for example, 2 bar is 200 kPa, which is
 * about 29.01 psi.
 */
namespace Xmas12.Core
{
    public enum PressureUnitType
    {
        Gauge = 0,
        Guage = Gauge,
        Absolute = 1,
    }

    /// <summary>
    /// A pressure unit; its scale is the number of kPa in one unit. Custom units have negative ids.
    /// </summary>
    public class PressureUnit : Unit
    {
        /// <summary>
        /// These lists must stay declared above the unit fields. Static initializers run in textual
        /// order, and Default adds to _Defaults while the fields below are being built.
        /// </summary>
        private static readonly List<PressureUnit> _Defaults = new List<PressureUnit>();
        private static readonly List<PressureUnit> _Customs = new List<PressureUnit>();

        public static readonly PressureUnit Pa = Default(1, "Pa", 0.001);
        public static readonly PressureUnit hPa = Default(2, "hPa", 0.1);
        public static readonly PressureUnit kPa = Default(3, "kPa", 1);
        public static readonly PressureUnit MPa = Default(4, "MPa", 1000);
        public static readonly PressureUnit mbar = Default(5, "mbar", 0.1);
        public static readonly PressureUnit bar = Default(6, "bar", 100);
        public static readonly PressureUnit psi = Default(7, "psi", 6.894757293168);
        public static readonly PressureUnit mmHg = Default(8, "mmHg@0℃", 0.1333223874);
        public static readonly PressureUnit cmHg = Default(9, "cmHg@0℃", 1.333223874);
        public static readonly PressureUnit mHg = Default(10, "mHg@0℃", 133.3223874);
        public static readonly PressureUnit inHg = Default(11, "inHg@0℃", 3.386388640);
        public static readonly PressureUnit mmH2O_4 = Default(12, "mmH2O@4℃", 0.00980638);
        public static readonly PressureUnit mmH2O_20 = Default(13, "mmH2O@20℃", 0.00978638);
        public static readonly PressureUnit mH2O_20 = Default(14, "mH2O@20℃", 9.78638);
        public static readonly PressureUnit inH2O_20 = Default(15, "inH2O@20℃", 0.2485740);
        public static readonly PressureUnit kgf_m2 = Default(16, "kgf/m2", 0.00980665);
        public static readonly PressureUnit kgf_cm2 = Default(17, "kgf/cm2", 98.0665);
        /// <summary>
        /// Only the Torr-based units and atm are tagged Absolute; the other built-ins take the
        /// Gauge default.
        /// </summary>
        public static readonly PressureUnit mTorr = Default(18, "mTorr", 0.0001333223684, PressureUnitType.Absolute);
        public static readonly PressureUnit torr = Default(19, "Torr", 0.1333223684, PressureUnitType.Absolute);
        public static readonly PressureUnit atm = Default(20, "atm", 101.325, PressureUnitType.Absolute);
        public static readonly PressureUnit lb_ft2 = Default(21, "lb/ft2", 0.04788025898);
        public static readonly PressureUnit tsi = Default(22, "tsi", 13789.51458);

        public PressureUnitType PUnitType { get; private set; }

        /// <summary>
        /// The offset is 0, so a pressure conversion is a plain ratio: 3 mbar becomes 3 × 0.1 = 0.3
        /// kPa.
        /// </summary>
        private PressureUnit(int id, string name, double kPaPerUnit, PressureUnitType type) : base(id, name, kPaPerUnit, 0)
        {
            PUnitType = type;
        }

        /// <summary>
        /// A custom unit: factor units of it make one refUnit.
        /// </summary>
        public PressureUnit(int id, string name, PressureUnit refUnit, double factor)
            : this(id, name, refUnit.Scale / factor, refUnit.PUnitType)
        {
        }

        /// <summary>
        /// Keeps each built-in in _Defaults in declaration order (ids 1 to 22) and also registers
        /// it globally.
        /// </summary>
        private static PressureUnit Default(int id, string name, double kPaPerUnit, PressureUnitType type = PressureUnitType.Gauge)
        {
            var unit = new PressureUnit(id, name, kPaPerUnit, type);
            _Defaults.Add(unit);
            Units.Register(unit);
            return unit;
        }

        public static PressureUnit[] Collection
        {
            get
            {
                // Defaults come first, then customs in the order they were registered. The copy
                // taken under the lock means callers can iterate while registration goes on.
                lock (_Customs)
                    return _Defaults.Concat(_Customs).ToArray();
            }
        }

        public static PressureUnit[] GetDefaultUnits(bool includeCustomUnits)
        {
            // Without customs, the result is a fresh copy of the built-ins only.
            return includeCustomUnits ? Collection : _Defaults.ToArray();
        }

        public static void RegisterCustomUnits(params PressureUnit[] units)
        {
            lock (_Customs)
            {
                foreach (var unit in units)
                {
                    // The flag lets RemoveCustomUnits find these units in the global registry.
                    unit.IsCustomized = true;
                    // An existing custom with the same id is dropped first, so registering id -1
                    // twice keeps only the second unit.
                    _Customs.RemoveAll(o => o.Id == unit.Id);
                    _Customs.Add(unit);
                    Units.Register(unit);
                }
            }
        }

        public static void RemoveCustomUnits()
        {
            lock (_Customs)
            {
                _Customs.Clear();
                // This removes every registered pressure unit flagged IsCustomized from the global
                // registry.
                Units.Unregister(o => o is PressureUnit p && p.IsCustomized);
            }
        }

        /// <summary>
        /// Divides by kPa per unit: 101.325 kPa to atm gives 101.325 / 101.325 = 1.
        /// </summary>
        public static double ConvertFromKPa(double value_kPa, PressureUnit unit) => unit.FromBase(value_kPa);

        public static double ConverttoKPa(double value, PressureUnit unit) => unit.ToBase(value);

        /// <summary>
        /// The float overloads compute in double and then narrow the result to float.
        /// </summary>
        public static float ConvertFromKPa(float value_kPa, PressureUnit unit) => (float)unit.FromBase(value_kPa);

        public static float ConverttoKPa(float value, PressureUnit unit) => (float)unit.ToBase(value);
    }

    public static class PressureUnitExtensions
    {
        /// <summary>
        /// Takes a float in kPa and returns the converted value as a double.
        /// </summary>
        public static double ConvertFromKPa(this float value_kPa, PressureUnit unit) => PressureUnit.ConvertFromKPa(value_kPa, unit);

        public static double ConverttoKPa(this double value, PressureUnit unit) => PressureUnit.ConverttoKPa(value, unit);
    }

    /// <summary>
    /// A temperature unit; the base is °C.
    /// </summary>
    public class TemperatureUnit : Unit
    {
        /// <summary>
        /// Temperatures use an offset as well as a scale: 212 ℉ gives 212 × 5/9 − 17.78 = 100 ℃,
        /// and 300 K gives 300 − 273.15 = 26.85 ℃.
        /// </summary>
        public static readonly TemperatureUnit C = Create(101, "℃", 1, 0);
        public static readonly TemperatureUnit F = Create(102, "℉", 5.0 / 9.0, -32 * 5.0 / 9.0);
        public static readonly TemperatureUnit K = Create(103, "K", 1, -273.15);

        private TemperatureUnit(int id, string name, double scale, double offset) : base(id, name, scale, offset) { }

        private static TemperatureUnit Create(int id, string name, double scale, double offset)
        {
            var unit = new TemperatureUnit(id, name, scale, offset);
            Units.Register(unit);
            return unit;
        }

        /// <summary>
        /// Builds a new array on every call.
        /// </summary>
        public static TemperatureUnit[] Collection => new[] { C, F, K };

        public static double ConvertToCelsius(double value, TemperatureUnit unit) => unit.ToBase(value);

        public static double ConvertFromCelsius(double value_C, TemperatureUnit unit) => unit.FromBase(value_C);
    }

    /// <summary>
    /// The time base of a rate (pressure per second, per minute); the base is per second.
    /// </summary>
    public class RateUnit : Unit
    {
        /// <summary>
        /// Rates convert to per second: 120 per minute × 1/60 = 2 per second.
        /// </summary>
        public static readonly RateUnit _1_s = Create(201, "/s", 1);
        public static readonly RateUnit _1_min = Create(202, "/min", 1.0 / 60);

        private RateUnit(int id, string name, double scale) : base(id, name, scale, 0) { }

        private static RateUnit Create(int id, string name, double scale)
        {
            var unit = new RateUnit(id, name, scale);
            Units.Register(unit);
            return unit;
        }

        public static RateUnit[] Collection => new[] { _1_s, _1_min };
    }

    /// <summary>
    /// Relative humidity, in percent.
    /// </summary>
    public class HumidityUnit : Unit
    {
        /// <summary>
        /// Humidity has scale 1 and offset 0, so converting it changes nothing.
        /// </summary>
        public static readonly HumidityUnit RH = Create(301, "%RH");

        private HumidityUnit(int id, string name) : base(id, name, 1, 0) { }

        private static HumidityUnit Create(int id, string name)
        {
            var unit = new HumidityUnit(id, name);
            Units.Register(unit);
            return unit;
        }
    }
}
