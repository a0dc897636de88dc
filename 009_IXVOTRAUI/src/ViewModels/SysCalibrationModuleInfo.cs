/*
 * Holds the bindable display state of one calibration module. Properties backed by SetProperty
 * raise change notifications, and their text fields show "---" until a value is assigned. UnitId,
 * Lrv, Urv, CorrectionAltitude, StrCornerRadius and IsMultiRange are plain auto-properties that
 * raise no notification. A view bound to one of those does not update when it changes after
 * binding.
 */
using Configuration;

using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public class SysCalibrationModuleInfo : ObservableObject
    {
        private string _RangWithoutUnit = "---";
        public string RangWithoutUnit
        {
            get
            {
                return _RangWithoutUnit;
            }
            set
            {
                SetProperty(ref _RangWithoutUnit, value);
            }
        }

        private string _ID = "";
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                SetProperty(ref _ID, value);
            }
        }

        /// <summary>
        /// CalModuleType and PMType each have their own backing field, so assigning one never
        /// changes the other.
        /// </summary>
        private BoardPMType _CalModuleType;
        public BoardPMType CalModuleType
        {
            get
            {
                return _CalModuleType;
            }
            set
            {
                SetProperty(ref _CalModuleType, value);
            }
        }

        private int _ModuleIndex;
        public int ModuleIndex
        {
            get
            {
                return _ModuleIndex;
            }
            set
            {
                SetProperty(ref _ModuleIndex, value);
            }
        }

        private string _Unit= "---";
        public string Unit
        {
            get
            {
                return _Unit;
            }
            set
            {
                SetProperty(ref _Unit, value);
            }
        }

        public int UnitId { get; set; }

        private string _PressureValue= "---";

        public string PressureValue
        {
            get
            {
                return _PressureValue;
            }
            set
            {
                SetProperty(ref _PressureValue, value);
            }
        }

        /// <summary>
        /// Lrv and Urv raise no change notification, unlike the text fields such as RangText and
        /// PressureValue.
        /// </summary>
        public double Lrv { get; set; }

        public double Urv { get; set; }

        public float CorrectionAltitude { get; set; }

        public string StrCornerRadius { get; set; }

        public bool IsMultiRange { get; set; }

        /// <summary>
        /// Starts false, so single-point calibration is unavailable until a caller sets it.
        /// </summary>
        private bool _IsSupportSinglePointCalibration = false;

        public bool IsSupportSinglePointCalibration
        {
            get { return _IsSupportSinglePointCalibration; }
            set
            {
                SetProperty(ref _IsSupportSinglePointCalibration, value);
            }
        }

        private BoardPMType _PMType;

        public BoardPMType PMType
        {
            get { return _PMType; }
            set
            {
                SetProperty(ref _PMType, value);
            }
        }

        private string _RangText = "---"; 

        public string RangText
        {
            get
            {
                return _RangText;
            }
            set
            {
                SetProperty(ref _RangText, value);
            }
        }

        /// <summary>
        /// Starts true, unlike the other flags here, which start false.
        /// </summary>
        private bool _IsShowSplitOffline = true;
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set 
            {
                SetProperty(ref _IsShowSplitOffline, value);
            }
        }

    }

}
