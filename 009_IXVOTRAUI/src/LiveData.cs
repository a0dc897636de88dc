/*
 * Bindable snapshot of the controller's live state: readings, range and unit, control status,
 * feature flags, icon paths and the expansion outputs. Every setter uses the toolkit's
 * SetProperty, so a view model can copy a fresh sample into the same instance each time and only
 * properties whose values changed raise PropertyChanged. ExpansionInterfaceStatus is a nested
 * bindable object created with its owner; its members notify on their own instance, and only
 * replacing the whole object notifies on the owner. The class computes nothing: every text, colour
 * and icon value must be supplied by whoever fills it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    /// <summary>
    /// The live readings as the screens bind them: view models copy the published
    /// NngClient.Model.LiveData into one instance field by field, so bindings stay attached.
    /// </summary>
    public class LiveData : ObservableObject
    {
        /// <summary>
        /// Numeric set point; SetPointText is its display form and is not derived from it, so both
        /// are copied together.
        /// </summary>
        private double _SetPoint;
        public double SetPoint
        {
            get => _SetPoint;
            set => SetProperty(ref _SetPoint, value);
        }

        private string _SetPointText;
        public string SetPointText
        {
            get => _SetPointText;
            set => SetProperty(ref _SetPointText, value);
        }

        /// <summary>
        /// Lower and upper range values as numbers; RangeText is held separately and nothing here
        /// checks that LRV is below URV.
        /// </summary>
        private double _LRV;
        public double LRV
        {
            get => _LRV;
            set => SetProperty(ref _LRV, value);
        }

        private double _URV;
        public double URV
        {
            get => _URV;
            set => SetProperty(ref _URV, value);
        }

        private string _RangeText;
        public string RangeText
        {
            get => _RangeText;
            set => SetProperty(ref _RangeText, value);
        }

        /// <summary>
        /// Unit as an id with UnitText beside it; the two are set independently, so both must be
        /// copied.
        /// </summary>
        private int _UnitID;
        public int UnitID
        {
            get => _UnitID;
            set => SetProperty(ref _UnitID, value);
        }

        private string _UnitText;
        public string UnitText
        {
            get => _UnitText;
            set => SetProperty(ref _UnitText, value);
        }

        /// <summary>
        /// Colours are held as strings; nothing here checks their format, so whatever is set
        /// reaches the binding as is.
        /// </summary>
        private string _UnitTextColor;
        public string UnitTextColor
        {
            get => _UnitTextColor;
            set => SetProperty(ref _UnitTextColor, value);
        }

        /// <summary>
        /// The reading as display text only; no numeric reading is kept in this type, so logic
        /// needing the number must take it from the source sample.
        /// </summary>
        private string _ValueText;
        public string ValueText
        {
            get => _ValueText;
            set => SetProperty(ref _ValueText, value);
        }

        private string _ValueTextColor;
        public string ValueTextColor
        {
            get => _ValueTextColor;
            set => SetProperty(ref _ValueTextColor, value);
        }

        /// <summary>
        /// A flag copied from the sample; this class does not work out stability itself.
        /// </summary>
        private bool _IsStabled;
        public bool IsStabled
        {
            get => _IsStabled;
            set => SetProperty(ref _IsStabled, value);
        }

        private ControllerRunningStatus _ControlStatus;
        public ControllerRunningStatus ControlStatus
        {
            get => _ControlStatus;
            set => SetProperty(ref _ControlStatus, value);
        }

        /// <summary>
        /// Progress as a plain int; no bounds are enforced here, so the binding receives whatever
        /// the source sends.
        /// </summary>
        private int _ControlExecutinngProgress;
        public int ControlExecutinngProgress
        {
            get => _ControlExecutinngProgress;
            set => SetProperty(ref _ControlExecutinngProgress, value);
        }

        /// <summary>
        /// Step mode and its value text for manual stepping; the text is not parsed here.
        /// </summary>
        private IXVOTRA.Common.Enum.StepMode _ManualStepMode;
        public IXVOTRA.Common.Enum.StepMode ManualStepMode
        {
            get => _ManualStepMode;
            set => SetProperty(ref _ManualStepMode, value);
        }

        private string _ManualStepValueText;
        public string ManualStepValueText
        {
            get => _ManualStepValueText;
            set => SetProperty(ref _ManualStepValueText, value);
        }

        private ControlWorkingPattern _ControllerMode;
        public ControlWorkingPattern ControllerMode
        {
            get => _ControllerMode;
            set => SetProperty(ref _ControllerMode, value);
        }

        /// <summary>
        /// Independent on/off flags, one per feature; setting one changes none of the others.
        /// </summary>
        private bool _SetPointLimitsEnable;
        public bool SetPointLimitsEnable
        {
            get => _SetPointLimitsEnable;
            set => SetProperty(ref _SetPointLimitsEnable, value);
        }

        private bool _AutoZeroEnable;
        public bool AutoZeroEnable
        {
            get => _AutoZeroEnable;
            set => SetProperty(ref _AutoZeroEnable, value);
        }

        private bool _ZeroEnable;
        public bool ZeroEnable
        {
            get => _ZeroEnable;
            set => SetProperty(ref _ZeroEnable, value);
        }

        private bool _HeightCorrectionEnable;
        public bool HeightCorrectionEnable
        {
            get => _HeightCorrectionEnable;
            set => SetProperty(ref _HeightCorrectionEnable, value);
        }

        private bool _TareEnable;
        public bool TareEnable
        {
            get => _TareEnable;
            set => SetProperty(ref _TareEnable, value);
        }

        private bool _FilterEnable;
        public bool FilterEnable
        {
            get => _FilterEnable;
            set => SetProperty(ref _FilterEnable, value);
        }

        /// <summary>
        /// Icon paths as strings; each must be set explicitly, since none follows from
        /// ControllerMode or the range fields.
        /// </summary>
        private string _ControlModeIconSource;
        public string ControlModeIconSource
        {
            get => _ControlModeIconSource;
            set => SetProperty(ref _ControlModeIconSource, value);
        }

        private string _RangeModeIconSource;
        public string RangeModeIconSource
        {
            get => _RangeModeIconSource;
            set => SetProperty(ref _RangeModeIconSource, value);
        }

        private string _RangeSelectIconSource;
        public string RangeSelectIconSource
        {
            get => _RangeSelectIconSource;
            set => SetProperty(ref _RangeSelectIconSource, value);
        }

        /// <summary>
        /// Created with the owner so bindings through ExpansionInterfaceStatus resolve before the
        /// first copy; copying member by member keeps this instance, while assigning a new one
        /// raises a single change and the bindings re-read from it.
        /// </summary>
        private ExpansionInterfaceStatus _ExpansionInterfaceStatus = new ExpansionInterfaceStatus();
        public ExpansionInterfaceStatus ExpansionInterfaceStatus
        {
            get => _ExpansionInterfaceStatus;
            set => SetProperty(ref _ExpansionInterfaceStatus, value);
        }
    }

    /// <summary>
    /// States and display modes of the extension interface's outputs.
    /// </summary>
    public class ExpansionInterfaceStatus : ObservableObject
    {
        /// <summary>
        /// Vent, DC24V and Switch are plain states with no mode property; DRV1, DRV2 and DO1 to DO3
        /// each pair a state with a mode below.
        /// </summary>
        private bool _Vent;
        public bool Vent
        {
            get => _Vent;
            set => SetProperty(ref _Vent, value);
        }

        private bool _DRV1;
        public bool DRV1
        {
            get => _DRV1;
            set => SetProperty(ref _DRV1, value);
        }

        private bool _DRV2;
        public bool DRV2
        {
            get => _DRV2;
            set => SetProperty(ref _DRV2, value);
        }

        private bool _DO1;
        public bool DO1
        {
            get => _DO1;
            set => SetProperty(ref _DO1, value);
        }

        private bool _DO2;
        public bool DO2
        {
            get => _DO2;
            set => SetProperty(ref _DO2, value);
        }

        private bool _DO3;
        public bool DO3
        {
            get => _DO3;
            set => SetProperty(ref _DO3, value);
        }

        private bool _DC24V;
        public bool DC24V
        {
            get => _DC24V;
            set => SetProperty(ref _DC24V, value);
        }

        private bool _Switch;
        public bool Switch
        {
            get => _Switch;
            set => SetProperty(ref _Switch, value);
        }

        /// <summary>
        /// Mode per output, kept apart from its on/off state; changing a mode does not change the
        /// state.
        /// </summary>
        private ExpansionInterfaceMode _DRV1Mode;
        public ExpansionInterfaceMode DRV1Mode
        {
            get => _DRV1Mode;
            set => SetProperty(ref _DRV1Mode, value);
        }

        private ExpansionInterfaceMode _DRV2Mode;
        public ExpansionInterfaceMode DRV2Mode
        {
            get => _DRV2Mode;
            set => SetProperty(ref _DRV2Mode, value);
        }

        private ExpansionInterfaceMode _DO1Mode;
        public ExpansionInterfaceMode DO1Mode
        {
            get => _DO1Mode;
            set => SetProperty(ref _DO1Mode, value);
        }

        private ExpansionInterfaceMode _DO2Mode;
        public ExpansionInterfaceMode DO2Mode
        {
            get => _DO2Mode;
            set => SetProperty(ref _DO2Mode, value);
        }

        private ExpansionInterfaceMode _DO3Mode;
        public ExpansionInterfaceMode DO3Mode
        {
            get => _DO3Mode;
            set => SetProperty(ref _DO3Mode, value);
        }
    }
}
