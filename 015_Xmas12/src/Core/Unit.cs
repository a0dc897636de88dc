/*
 * Gives each unit a linear map to its kind's base unit: base = value × Scale + Offset, and
 * FromBase is the inverse. Units is a global registry keyed by id; registering a unit replaces any
 * unit with the same id, of any kind. Convert goes from one unit to the base and then to the
 * other. For example, 1 atm becomes 101.325 kPa, which is 101.325 / 6.894757 ≈ 14.70 psi.
 */
namespace Xmas12.Core
{
    /// <summary>
    /// A unit of one kind (pressure, temperature, rate). A value in this unit is turned into the
    /// kind's base unit (kPa, °C, per second) as value * Scale + Offset.
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// IsNullOrEmpty treats null, and any unit with id 0, as empty.
        /// </summary>
        public static readonly Unit Empty = new Unit(0, string.Empty, 1, 0);

        public int Id { get; protected set; }

        public string Name { get; protected set; }

        public bool IsCustomized { get; set; }

        protected double Scale { get; set; }

        protected double Offset { get; set; }

        protected Unit(int id, string name, double scale, double offset)
        {
            Id = id;
            Name = name;
            Scale = scale;
            Offset = offset;
        }

        public double ToBase(double value) => value * Scale + Offset;

        /// <summary>
        /// Scale must not be zero, because FromBase divides by it.
        /// </summary>
        public double FromBase(double value) => (value - Offset) / Scale;

        public static bool IsNullOrEmpty(Unit unit) => unit is null || unit.Id == Empty.Id;

        public static double Convert(double value, Unit from, Unit to) => Units.Convert(value, from, to);

        public override string ToString() => Name;
    }

    public static class UnitValueExtensions
    {
        public static double Convert(this double value, Unit from, Unit to) => Units.Convert(value, from, to);

        public static float Convert(this float value, Unit from, Unit to) => (float)Units.Convert(value, from, to);
    }

    /// <summary>
    /// All registered units, found by id or name.
    /// </summary>
    public static class Units
    {
        private static readonly List<Unit> _All = new List<Unit>();

        internal static void Register(Unit unit)
        {
            lock (_All)
            {
                // Ids are unique across all kinds, so a unit of one kind can replace a unit of
                // another kind that has the same id.
                _All.RemoveAll(o => o.Id == unit.Id);
                _All.Add(unit);
            }
        }

        internal static void Unregister(Func<Unit, bool> match)
        {
            lock (_All)
                _All.RemoveAll(o => match(o));
        }

        /// <summary>
        /// Lookups call this before searching. HumidityUnit is not touched here, so %RH is
        /// registered only after that class has been used.
        /// </summary>
        private static void EnsureLoaded()
        {
            // Touching the classes runs their static constructors, which register the built-in units.
            _ = PressureUnit.kPa;
            _ = TemperatureUnit.C;
            _ = RateUnit._1_s;
        }

        public static Unit GetUnitById(int id)
        {
            EnsureLoaded();
            lock (_All)
                return _All.FirstOrDefault(o => o.Id == id);
        }

        public static Unit GetUnitByName(string name)
        {
            EnsureLoaded();
            lock (_All)
                return _All.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static double Convert(double value, Unit from, Unit to)
        {
            if (from is null || to is null)
                throw new ArgumentNullException(from is null ? nameof(from) : nameof(to));
            // Units with the same id return the value unchanged, before any type check.
            if (ReferenceEquals(from, to) || from.Id == to.Id)
                return value;
            // Units of different classes cannot be converted, for example kPa to ℃.
            if (from.GetType() != to.GetType())
                throw new ArgumentException($"Cannot convert {from.Name} to {to.Name}");
            return to.FromBase(from.ToBase(value));
        }
    }
}
