using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;

namespace Xmas12.Business.Pressure
{
    /// <summary>
    /// One range of a pressure channel. Readings go in through SetProcessValues and run
    /// SensorTrimmed → Filtered → Tared → HeightCorrect; Ref.PV is the last one. InnerRange is the
    /// module's range (kPa); Range/PRange is it shown in PUnit with PType.
    /// </summary>
    public partial class PressureFunctionalItem
    {
        private static int s_NextId;
        private double _AbsDelta_kPa;
        private readonly Stability _Stability = new Stability(PressureUnit.kPa) { Enable = true };

        public PressureFunctionalItem(PressureChannel channel, string name, TPressureRange innerRange)
        {
            Id = Interlocked.Increment(ref s_NextId);
            Channel = channel;
            Name = name;
            InnerRange = innerRange;
            PType = innerRange.PType;
            PUnit = PressureUnit.kPa;
            Digits = innerRange.Digits;
            InitializeProcessVariableManager();
            InitializeProcessFunctionManager();
        }

        /// <summary>An item of no channel (such as a module's union range while it is calibrated), named by uid when name is null.</summary>
        public PressureFunctionalItem(Guid uid, string name, TPressureRange innerRange) : this(null, name ?? uid.ToString("N"), innerRange)
        {
        }

        /// <summary>Starts the item's variables afresh; InitializeProcessFunctionManager must follow.</summary>
        public void InitializeProcessVariableManager()
        {
            VarMgr = new VarManager();
            VarMgr.Add("Raw");
            VarMgr.Add("Atm");
            VarMgr.Add("SensorTrimmed");
        }

        /// <summary>Starts the process functions afresh over the variables, with their default configs.</summary>
        public void InitializeProcessFunctionManager()
        {
            FuncMgr = new FunctionManager(VarMgr);
            VarMgr.Ref.PV = VarMgr["HeightCorrect"];
            ApplyDisplay();
        }

        public int Id { get; }
        public int LogicalId { get; set; }
        public string Name { get; }
        public PressureChannel Channel { get; }
        public TPressureRange InnerRange { get; }
        public PressureType PType { get; private set; }
        public PressureUnit PUnit { get; private set; }
        public int Digits { get; private set; }
        public int Decimals => Digits;
        public VarManager VarMgr { get; private set; }
        public FunctionManager FuncMgr { get; private set; }

        /// <summary>The inner range in PUnit; an absolute range shown as gauge is shifted by the atmosphere.</summary>
        public TPressureRange Range => PRange;
        public TPressureRange PRange { get; private set; }
        public double LRV => PRange.LRV;
        public double URV => PRange.URV;
        public string RangeText => PRange.RangeText;
        public string RangeTextWithoutUnit => PRange.RangeTextWithoutUnit;

        /// <summary>True when the last reading (in the inner range's type) is outside the inner range.</summary>
        public bool IsOverRange { get; private set; }

        public bool SetParameters(PressureType pType, PressureUnit pUnit, int digits)
        {
            PType = pType;
            if (pUnit != null) PUnit = pUnit;
            Digits = digits;
            ApplyDisplay();
            return true;
        }

        /// <summary>Zero offset of an absolute reading, subtracted from every reading (kPa).</summary>
        public void SetAbsDelta_kPa(double delta_kPa)
        {
            _AbsDelta_kPa = double.IsNaN(delta_kPa) ? 0 : delta_kPa;
        }

        public void SetAtmosphere_kPa(double atm_kPa)
        {
            VarMgr["Atm"].Value_kPa = atm_kPa;
            FuncMgr.GetProcessFunction<HeightCorrection>().Atmosphere_kPa = atm_kPa;
        }

        /// <summary>Feeds a reading of type pType in unit; raw is the sensor's untrimmed reading.</summary>
        public void SetProcessValues(PressureType pType, PressureUnit unit, double value, double raw = double.NaN)
        {
            double v = PressureUnit.ConverttoKPa(value, unit ?? PressureUnit.kPa);
            VarMgr["Raw"].Value_kPa = double.IsNaN(raw) ? v : PressureUnit.ConverttoKPa(raw, unit ?? PressureUnit.kPa);
            double atm = VarMgr["Atm"].Value_kPa;
            double inInner = ToType(v, pType, InnerRange.PType, atm) - (InnerRange.IsAbsolute ? _AbsDelta_kPa : 0);
            IsOverRange = !double.IsNaN(inInner) && !InnerRange.Contains_kPa(inInner);
            if (Channel?.SelectedPressureFunctionalItem == this) Channel.SoundOverRange(IsOverRange);
            double shown = ToType(inInner, InnerRange.PType, PType, atm);
            VarMgr["SensorTrimmed"].Value_kPa = shown;
            double pv = FuncMgr.Run(shown);
            var c = FuncMgr.configHelper.GetStabilityConfig();
            double band = c.IsStabilityValueInPercent ? InnerRange.Span_kPa * c.StabilityValueInPercent / 100
                : Unit.Convert(c.StabilityValue, c.StabilityUnit ?? PressureUnit.kPa, PressureUnit.kPa);
            _Stability.SetConfig(c.StabilityType, band, c.StabilityTimeSeconds);
            _Stability.Execute(pv);
        }

        /// <summary>Feeds several readings in turn.</summary>
        public void SetProcessValues(PressureType pType, PressureUnit unit, double[] values)
        {
            foreach (var v in values)
                SetProcessValues(pType, unit, v);
        }

        /// <summary>True when the value has stayed within the band of the stability config for its dwell time.</summary>
        public bool IsStabled => _Stability.IsStabled;

        internal static double ToType(double v_kPa, PressureType from, PressureType to, double atm_kPa)
        {
            if (from == to) return v_kPa;
            if (double.IsNaN(atm_kPa)) return v_kPa;
            return to == PressureType.Absolute ? v_kPa + atm_kPa : v_kPa - atm_kPa;
        }

        private void ApplyDisplay()
        {
            PRange = InnerRange.ConvertTo(PUnit);
            foreach (var v in VarMgr.Vars)
            {
                v.PUnit = PUnit;
                v.Digits = Digits;
            }
        }
    }
}
