/*
 * Holds the auto-step run settings as bindable properties, mostly pairing each numeric value with
 * a display string. AutoStepViewModel.GetAutoStepInfo fills both forms from the settings it reads.
 * RefreshAutoStep then builds its summary from the text forms, Range.UnitRangDesc and
 * PointListText. The last three properties are plain auto-properties and raise no change
 * notifications.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Framework;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class AutoStepModel : ObservableObject
    {
        #region 字段属性

        /// <summary>
        /// GetAutoStepInfo assigns StepMode on this existing instance rather than replacing it. The
        /// mode's Id decides which details RefreshAutoStep adds.
        /// </summary>
        private StepModeInfo _StepModeInfo = new StepModeInfo();
        public StepModeInfo StepModeInfo
        {
            get { return _StepModeInfo; }
            set { SetProperty(ref _StepModeInfo, value); }
        }
        private StepTripMode _CurrentTripMode;
        public StepTripMode CurrentTripMode
        {
            get { return _CurrentTripMode; }
            set { SetProperty(ref _CurrentTripMode, value); }
        }
        private string _TripModeText = string.Empty;
        public string TripModeText
        {
            get { return _TripModeText; }
            set { SetProperty(ref _TripModeText, value); }
        }
        /// <summary>
        /// Zero here is shown as "+∞" in CycleCountText, and any other count as its number.
        /// </summary>
        private int _CycleCount;
        public int CycleCount
        {
            get { return _CycleCount; }
            set { SetProperty(ref _CycleCount, value); }
        }
        private string _CycleCountText = string.Empty;
        public string CycleCountText
        {
            get { return _CycleCountText; }
            set { SetProperty(ref _CycleCountText, value); }
        }
        /// <summary>
        /// Dwell and interval times are whole seconds; their text forms add " s", so 5 becomes "5
        /// s".
        /// </summary>
        private int _DwellTime;
        public int DwellTime
        {
            get { return _DwellTime; }
            set { SetProperty(ref _DwellTime, value); }
        }
        private string _DwellTimeText = string.Empty;
        public string DwellTimeText
        {
            get { return _DwellTimeText; }
            set { SetProperty(ref _DwellTimeText, value); }
        }
        private int _CycleInterval;
        public int CycleInterval
        {
            get { return _CycleInterval; }
            set { SetProperty(ref _CycleInterval, value); }
        }
        private string _CycleIntervalText = string.Empty;
        public string CycleIntervalText
        {
            get { return _CycleIntervalText; }
            set { SetProperty(ref _CycleIntervalText, value); }
        }
        private int _PointCount;
        public int PointCount
        {
            get { return _PointCount; }
            set { SetProperty(ref _PointCount, value); }
        }
        private double _PercentageValue;
        public double PercentageValue
        {
            get { return _PercentageValue; }
            set { SetProperty(ref _PercentageValue, value); }
        }
        /// <summary>
        /// Starts as null, unlike most other text fields, until GetAutoStepInfo fills it.
        /// </summary>
        private string _PercentageValueText;
        public string PercentageValueText
        {
            get { return _PercentageValueText; }
            set { SetProperty(ref _PercentageValueText, value); }
        }
        private double _StepValue;
        public double StepValue
        {
            get { return _StepValue; }
            set { SetProperty(ref _StepValue, value); }
        }
        /// <summary>
        /// Also null at first; the unit name is appended with no space, so 2.5 with "bar" becomes
        /// "2.5bar".
        /// </summary>
        private string _StepValueText;
        public string StepValueText
        {
            get { return _StepValueText; }
            set { SetProperty(ref _StepValueText, value); }
        }
        /// <summary>
        /// GetAutoStepInfo changes Lower, Upper and Symbol on this instance and then calls
        /// RefreshDesc, so this setter is not used by that reload.
        /// </summary>
        private KeyboardUnitRange _Range = new KeyboardUnitRange();
        public KeyboardUnitRange Range
        {
            get { return _Range; }
            set { SetProperty(ref _Range, value); }
        }
        /// <summary>
        /// Null until GetAutoStepInfo runs, which replaces it with a new collection holding only
        /// the enabled points.
        /// </summary>
        private ObservableCollection<StepPointInformation> _PointList;
        public ObservableCollection<StepPointInformation> PointList
        {
            get { return _PointList; }
            set { SetProperty(ref _PointList, value); }
        }
        /// <summary>
        /// Enabled point values joined with "; ", for example "10; 30". It is empty when no point
        /// is enabled.
        /// </summary>
        private string _PointListText = string.Empty;
        public string PointListText
        {
            get { return _PointListText; }
            set { SetProperty(ref _PointListText, value); }
        }

        //下面参数Page不用绑定，代码设置就可以
        public double CustomPointLower { get; set; }
        public double CustomPointUpper { get; set; }
        public PressureType PType { get; set; }

        #endregion

        public AutoStepModel()
        {

        }
    }
}
