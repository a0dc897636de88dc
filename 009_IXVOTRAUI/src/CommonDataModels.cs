/*
 * Bindable settings for one measurement range: MeasureSetupInfo groups range, unit, resolution, a
 * Filter and a MeasureStability, while HeightCorrection and Tare stand on their own. Every setter
 * goes through the toolkit's SetProperty, which stores the value and raises PropertyChanged only
 * when it differs from the stored one, so screens refresh on real changes only. Numbers and their
 * display texts (UnitId/UnitText, FilterTime/FilterTimeText and the like) are separate fields that
 * nothing here derives from each other, so whoever fills a model must set both.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    /// <summary>
    /// 测量设置信息: the measurement setup of one range, as CommonData.GetMeasureSetupInfo fills it from the module.
    /// </summary>
    public class MeasureSetupInfo : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Range as display text only; this type keeps no numeric bounds for it.
        /// </summary>
        private string _RangeText;
        public string RangeText
        {
            get => _RangeText;
            set => SetProperty(ref _RangeText, value);
        }
        /// <summary>
        /// Unit as a number with UnitText beside it; changing UnitId leaves the old UnitText
        /// showing until UnitText is set too.
        /// </summary>
        private int _UnitId;
        public int UnitId
        {
            get => _UnitId;
            set => SetProperty(ref _UnitId, value);
        }
        private string _UnitText;
        public string UnitText
        {
            get => _UnitText;
            set => SetProperty(ref _UnitText, value);
        }
        /// <summary>
        /// Stored as given; no bounds are checked here.
        /// </summary>
        private int _Resolution;
        public int Resolution
        {
            get => _Resolution;
            set => SetProperty(ref _Resolution, value);
        }
        /// <summary>
        /// Null until assigned, because the field has no initializer, so bindings through Filter
        /// show nothing until then. Replacing the object raises a change for Filter, while editing
        /// its members raises changes only on that Filter instance.
        /// </summary>
        private Filter _Filter;
        public Filter Filter
        {
            get => _Filter;
            set => SetProperty(ref _Filter, value);
        }
        private string _FilterText;
        public string FilterText
        {
            get => _FilterText;
            set => SetProperty(ref _FilterText, value);
        }
        /// <summary>
        /// Like Filter, null until assigned; SetProperty compares class instances by reference, so
        /// assigning the same instance again raises no notification.
        /// </summary>
        private MeasureStability _Stability;
        public MeasureStability Stability
        {
            get => _Stability;
            set => SetProperty(ref _Stability, value);
        }
    }

    /// <summary>
    /// 滤波: first-order (factor) or average (time in s) filtering of a range.
    /// </summary>
    public class Filter : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Range key as text; nothing here checks that it matches the MeasureSetupInfo it is
        /// assigned to.
        /// </summary>
        private string _RangeId;
        public string RangeId
        {
            get => _RangeId;
            set => SetProperty(ref _RangeId, value);
        }
        private bool _Enabled;
        public bool Enabled
        {
            get => _Enabled;
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// Picks which of the next two values applies; both are kept whatever type is set, so
        /// switching the type back brings back the earlier value.
        /// </summary>
        private NngFilterType _FilterType;
        public NngFilterType FilterType
        {
            get => _FilterType;
            set => SetProperty(ref _FilterType, value);
        }
        private double _FirstOrderFilterFactor;
        public double FirstOrderFilterFactor
        {
            get => _FirstOrderFilterFactor;
            set => SetProperty(ref _FirstOrderFilterFactor, value);
        }
        /// <summary>
        /// Time as an int, with FilterTimeText as its separately set display form.
        /// </summary>
        private int _FilterTime;
        public int FilterTime
        {
            get => _FilterTime;
            set => SetProperty(ref _FilterTime, value);
        }
        private string _FilterTimeText;
        public string FilterTimeText
        {
            get => _FilterTimeText;
            set => SetProperty(ref _FilterTimeText, value);
        }
    }

    /// <summary>
    /// 测量稳定判定: the control stability fields, per range and switchable.
    /// </summary>
    public class MeasureStability : Stability
    {
        /// <summary>
        /// Key and switch on top of the inherited stability fields; Enabled is independent of
        /// Filter.Enabled.
        /// </summary>
        private string _RangeId;
        public string RangeId
        {
            get => _RangeId;
            set => SetProperty(ref _RangeId, value);
        }
        private bool _Enabled;
        public bool Enabled
        {
            get => _Enabled;
            set => SetProperty(ref _Enabled, value);
        }
    }

    /// <summary>
    /// 高度修正: head height, medium density and gravity, metric (cm, kg/m³, m/s²) or imperial (in, lb/ft³, ft/s²).
    /// </summary>
    public class HeightCorrection : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Switching off keeps the stored height, density, gravity and temperature.
        /// </summary>
        private bool _Enabled;
        public bool Enabled
        {
            get => _Enabled;
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// Only a flag: setting it converts none of the stored numbers, so a caller switching
        /// systems must rewrite Height, Density and Gravity, e.g. 10 cm becomes 3.937 in (10 /
        /// 2.54).
        /// </summary>
        private bool _IsMetric;
        public bool IsMetric
        {
            get => _IsMetric;
            set => SetProperty(ref _IsMetric, value);
        }
        private double _Height;
        public double Height
        {
            get => _Height;
            set => SetProperty(ref _Height, value);
        }
        private string _HeightText;
        public string HeightText
        {
            get => _HeightText;
            set => SetProperty(ref _HeightText, value);
        }
        private double _Density;
        public double Density
        {
            get => _Density;
            set => SetProperty(ref _Density, value);
        }
        private string _DensityText;
        public string DensityText
        {
            get => _DensityText;
            set => SetProperty(ref _DensityText, value);
        }
        private string _DensityName;
        public string DensityName
        {
            get => _DensityName;
            set => SetProperty(ref _DensityName, value);
        }
        private double _Gravity;
        public double Gravity
        {
            get => _Gravity;
            set => SetProperty(ref _Gravity, value);
        }
        private string _GravityText;
        public string GravityText
        {
            get => _GravityText;
            set => SetProperty(ref _GravityText, value);
        }
        /// <summary>
        /// Temperature carries its own unit id and text, apart from the metric/imperial flag.
        /// </summary>
        private double _Temperature;
        public double Temperature
        {
            get => _Temperature;
            set => SetProperty(ref _Temperature, value);
        }
        private string _TemperatureText;
        public string TemperatureText
        {
            get => _TemperatureText;
            set => SetProperty(ref _TemperatureText, value);
        }
        /// <summary>
        /// Plain fields; nothing here checks that Temperature lies between them or that the lower
        /// limit is below the upper.
        /// </summary>
        private double _TemperatureLowerLimit;
        public double TemperatureLowerLimit
        {
            get => _TemperatureLowerLimit;
            set => SetProperty(ref _TemperatureLowerLimit, value);
        }
        private double _TemperatureUpperLimit;
        public double TemperatureUpperLimit
        {
            get => _TemperatureUpperLimit;
            set => SetProperty(ref _TemperatureUpperLimit, value);
        }
        private int _TemperatureUnitId;
        public int TemperatureUnitId
        {
            get => _TemperatureUnitId;
            set => SetProperty(ref _TemperatureUnitId, value);
        }
        private string _TemperatureUnitText;
        public string TemperatureUnitText
        {
            get => _TemperatureUnitText;
            set => SetProperty(ref _TemperatureUnitText, value);
        }
    }

    /// <summary>
    /// Tare: the value subtracted from the reading, in its unit.
    /// </summary>
    public class Tare : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// Switching off keeps the stored tare value.
        /// </summary>
        private bool _Enabled;
        public bool Enabled
        {
            get => _Enabled;
            set => SetProperty(ref _Enabled, value);
        }
        /// <summary>
        /// Held in TareUnitId, which need not match the range's UnitId; nothing here converts
        /// between them.
        /// </summary>
        private double _TareValue;
        public double TareValue
        {
            get => _TareValue;
            set => SetProperty(ref _TareValue, value);
        }
        private string _TareValueText;
        public string TareValueText
        {
            get => _TareValueText;
            set => SetProperty(ref _TareValueText, value);
        }
        /// <summary>
        /// Numeric unit with TareUnitText beside it; the two must be set together.
        /// </summary>
        private int _TareUnitId;
        public int TareUnitId
        {
            get => _TareUnitId;
            set => SetProperty(ref _TareUnitId, value);
        }
        private string _TareUnitText;
        public string TareUnitText
        {
            get => _TareUnitText;
            set => SetProperty(ref _TareUnitText, value);
        }
    }

    /// <summary>
    /// How the stability band is entered: relative to full scale (%FS) or as a fluctuation value.
    /// </summary>
    public enum StabilitySetting { RelativeError, FluctuationValue }
}
