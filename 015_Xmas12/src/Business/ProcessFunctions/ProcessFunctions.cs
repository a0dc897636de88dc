using Xmas12.Business.Config;
using Xmas12.Business.Pressure;
using Xmas12.Core;

namespace Xmas12.Business.ProcessFunctions
{
    public enum StabilityType
    {
        /// <summary>Stable when the values of the dwell time stay within ± the band.</summary>
        Range,
        /// <summary>Stable when their standard deviation stays within the band.</summary>
        Standard,
    }

    public enum FilterType
    {
        /// <summary>Digital first order: fixed factor.</summary>
        First = 0,
        Digial = 0,
        /// <summary>RC (analog) time constant FilterTimeSeconds.</summary>
        RC = 1,
        Analog = 1,
    }

    public enum FilterRemoveExtremumMode
    {
        None,
        Step,
        StabilityValue,
    }

    /// <summary>One step of a functional item's value chain: reads the previous value, writes TargetVar.</summary>
    public abstract class ProcessFunction
    {
        protected ProcessFunction(TPressureVar targetVar)
        {
            TargetVar = targetVar;
        }

        public TPressureVar TargetVar { get; }

        public abstract double Process(double value_kPa);

        /// <summary>Starts the function over; a function without state has nothing to clear.</summary>
        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// First-order filter y += k·(x − y), k = FirstOrderFilterFactor (First) or dt/(FilterTime+dt)
    /// (Analog). A step larger than the extremum limit restarts it at the new value.
    /// </summary>
    public class Filter : ProcessFunction
    {
        private double _Y = double.NaN;
        private DateTime _Last;
        private FilterRemoveExtremumMode _RemoveMode = FilterRemoveExtremumMode.None;
        private double _RemoveValue;
        private double _DeltaReference = double.NaN;

        public Filter(TPressureVar targetVar) : base(targetVar) { }

        public FilterConfig Config { get; set; } = new FilterConfig();

        public void SetRemoveExtremumMode(FilterRemoveExtremumMode mode, double value)
        {
            _RemoveMode = mode;
            _RemoveValue = value;
        }

        /// <summary>Steps within this reference (kPa) are smoothed, larger ones followed at once.</summary>
        public void SetVariableFactorFirstOrderDeltaReference(double delta_kPa)
        {
            _DeltaReference = delta_kPa;
        }

        public override double Process(double x)
        {
            var now = DateTime.UtcNow;
            double dt = _Last == default ? 0 : (now - _Last).TotalSeconds;
            _Last = now;
            if (!Config.Enable || double.IsNaN(_Y) || double.IsNaN(x) || IsJump(x))
                return _Y = x;
            double k = Config.FilterType == FilterType.Analog
                ? (Config.FilterTimeSeconds <= 0 ? 1 : dt / (Config.FilterTimeSeconds + dt))
                : Math.Max(0, Math.Min(1, Config.FirstOrderFilterFactor));
            return _Y += k * (x - _Y);
        }

        private bool IsJump(double x)
        {
            double d = Math.Abs(x - _Y);
            double maxDelta = Unit.Convert(Config.MaxDelta, Config.MaxDeltaUnit ?? PressureUnit.kPa, PressureUnit.kPa);
            if (d > maxDelta) return true;
            switch (_RemoveMode)
            {
                case FilterRemoveExtremumMode.Step:
                    return !double.IsNaN(_DeltaReference) && d > _DeltaReference / Math.Max(_RemoveValue, 1e-9);
                case FilterRemoveExtremumMode.StabilityValue:
                    return d > maxDelta * (1 + _RemoveValue);
                default:
                    return false;
            }
        }
    }

    public class Tare : ProcessFunction
    {
        public Tare(TPressureVar targetVar) : base(targetVar) { }

        public TareConfig Config { get; set; } = new TareConfig();

        /// <summary>Tare in kPa (0 when disabled).</summary>
        public double TareValue_kPa => Config.Enable ? Config.TareValue : 0;

        public override double Process(double value_kPa) => value_kPa - TareValue_kPa;
    }

    /// <summary>Head correction: p + ρ·g·h (liquid column), computed in kPa.</summary>
    public class HeightCorrection : ProcessFunction
    {
        private double _Correction;

        public HeightCorrection(TPressureVar targetVar) : base(targetVar) { }

        public HeightCorrectionConfig Config { get; set; } = new HeightCorrectionConfig();

        /// <summary>Gas boards correct with the gas density at line pressure instead of the medium's.</summary>
        public bool IsGas { get; set; }

        public Unit Unit => PressureUnit.kPa;

        public double Atmosphere_kPa { get; set; } = double.NaN;

        public double GetCorrectionValue() => _Correction;

        public override double Process(double value_kPa)
        {
            if (!Config.Enable) return value_kPa;
            double t = 20;
            if (Config.TemperatureUnit is TemperatureUnit tu) t = TemperatureUnit.ConvertToCelsius(Config.TemperatureValue, tu);
            var r = CalculateHeightCorrection(!IsGas, PressureType.Gauge, value_kPa, Config.GetDensity_SI(), Config.GetGravity_SI(), Config.GetHeight_SI(), t, Atmosphere_kPa, true);
            _Correction = r - value_kPa;
            return r;
        }

        /// <summary>
        /// The pressure at the device under test for value_kPa at the reference: value + ρgh. For gas
        /// the density is that of air at the absolute line pressure and temperatureC.
        /// </summary>
        public static double CalculateHeightCorrection(bool isLiquid, PressureType pType, double value_kPa, double density, double gravity, double height, double temperatureC, double atmosphere_kPa, bool isGauge)
            => value_kPa + HeadPressure_kPa(isLiquid, value_kPa, density, gravity, height, temperatureC, atmosphere_kPa, isGauge);

        /// <summary>The reverse of CalculateHeightCorrection: the reference pressure for a wanted value.</summary>
        public static double CalculateReverseHeightCorrection(bool isLiquid, PressureType pType, double value_kPa, double density, double gravity, double height, double temperatureC, double atmosphere_kPa, bool isGauge)
            => value_kPa - HeadPressure_kPa(isLiquid, value_kPa, density, gravity, height, temperatureC, atmosphere_kPa, isGauge);

        private static double HeadPressure_kPa(bool isLiquid, double value_kPa, double density, double gravity, double height, double temperatureC, double atmosphere_kPa, bool isGauge)
        {
            if (!isLiquid)
            {
                // Ideal gas (air): ρ = p·M/(R·T)
                double pAbs_kPa = isGauge ? value_kPa + (double.IsNaN(atmosphere_kPa) ? 101.325 : atmosphere_kPa) : value_kPa;
                density = pAbs_kPa * 1000 * 0.0289644 / (8.314462 * (temperatureC + 273.15));
            }
            return density * gravity * height / 1000;
        }
    }

    /// <summary>The process functions of one functional item, run in order Filter → Tare → HeightCorrection.</summary>
    public class FunctionManager
    {
        private readonly List<ProcessFunction> _Functions = new List<ProcessFunction>();

        public FunctionManager(VarManager vars)
        {
            _Functions.Add(new Filter(vars.Add("Filtered")));
            _Functions.Add(new Tare(vars.Add("Tared")));
            _Functions.Add(new HeightCorrection(vars.Add("HeightCorrect")));
            configHelper = new ProcessConfigHelper(this);
        }

        public ProcessConfigHelper configHelper { get; }

        public T GetProcessFunction<T>() where T : ProcessFunction => _Functions.OfType<T>().FirstOrDefault();

        internal double Run(double value_kPa)
        {
            foreach (var f in _Functions)
            {
                value_kPa = f.Process(value_kPa);
                f.TargetVar.Value_kPa = value_kPa;
            }
            return value_kPa;
        }
    }

    /// <summary>Reads and writes the configs of a FunctionManager's process functions.</summary>
    public class ProcessConfigHelper
    {
        private readonly FunctionManager _Mgr;
        private StabilityConfig _Stability = new StabilityConfig();

        internal ProcessConfigHelper(FunctionManager mgr)
        {
            _Mgr = mgr;
        }

        public FilterConfig GetFilterConfig() => _Mgr.GetProcessFunction<Filter>().Config;
        public void SetFilterConfig(FilterConfig config) => _Mgr.GetProcessFunction<Filter>().Config = config ?? new FilterConfig();

        public TareConfig GetTareConfig() => _Mgr.GetProcessFunction<Tare>().Config;
        public void SetTareConfig(TareConfig config) => _Mgr.GetProcessFunction<Tare>().Config = config ?? new TareConfig();

        public HeightCorrectionConfig GetHeightCorrectionConfig() => _Mgr.GetProcessFunction<HeightCorrection>().Config;
        public void SetHeightCorrectionConfig(HeightCorrectionConfig config, bool isGas)
        {
            var hc = _Mgr.GetProcessFunction<HeightCorrection>();
            hc.Config = config ?? new HeightCorrectionConfig();
            hc.IsGas = isGas;
        }

        public StabilityConfig GetStabilityConfig() => _Stability;
        public void SetStabilityConfig(StabilityConfig config) => _Stability = config ?? new StabilityConfig();
    }
}
