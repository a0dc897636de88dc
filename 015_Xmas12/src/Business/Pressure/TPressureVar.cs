using System.Globalization;
using Xmas12.Core;

namespace Xmas12.Business.Pressure
{
    /// <summary>A named pressure value, kept in kPa and shown in PUnit with Digits decimals.</summary>
    public class TPressureVar
    {
        public double Value_kPa { get; set; } = double.NaN;
        public PressureUnit PUnit { get; set; } = PressureUnit.kPa;
        public int Digits { get; set; } = 3;
        public int MaxDigits { get; set; } = 7;
        public double Value => PressureUnit.ConvertFromKPa(Value_kPa, PUnit);
        public string ValueText => double.IsNaN(Value_kPa) ? "--" : Value.ToString("F" + Digits, CultureInfo.InvariantCulture);
        public string UnitText => PUnit?.Name ?? string.Empty;
    }

    /// <summary>The reference variable: PV is the value a functional item reports.</summary>
    public class RefVar
    {
        public TPressureVar PV { get; internal set; }
    }

    /// <summary>Variables of a functional item by name ("Raw", "SensorTrimmed", "Atm", "Filtered", "Tared", "HeightCorrect").</summary>
    public class VarManager
    {
        private readonly Dictionary<string, TPressureVar> _Vars = new Dictionary<string, TPressureVar>();

        public RefVar Ref { get; } = new RefVar();

        public TPressureVar this[string name] => _Vars.TryGetValue(name, out var v) ? v : null;

        public IEnumerable<TPressureVar> Vars => _Vars.Values;

        internal TPressureVar Add(string name)
        {
            var v = new TPressureVar();
            _Vars[name] = v;
            return v;
        }
    }
}
