/*
 * Holds one row of a multipoint calibration table for data binding. A row carries its sequence
 * number, the calibration point, and the standard and actual values. It also has flags for whether
 * the point has been calibrated, whether it can be edited and whether it is stable. Every setter
 * goes through SetProperty, which raises PropertyChanged only when the value actually changes, so
 * a bound view refreshes field by field.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 多点校准信息类
    /// </summary>
    public class MultipointCalInfo : ObservableObject
    {
        private int _ID;
        /// <summary>
        /// 校准序号
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }

        /// <summary>
        /// The point and both values are stored as text, so any parsing to numbers and any
        /// formatting happen outside this class.
        /// </summary>
        private string _CalibrationPoint;
        /// <summary>
        /// 校准点
        /// </summary>
        public string CalibrationPoint
        {
            get { return _CalibrationPoint; }
            set { SetProperty(ref _CalibrationPoint, value); }
        }

        private string _StandardCalValue;
        /// <summary>
        /// 标准校准值
        /// </summary>
        public string StandardCalValue
        {
            get { return _StandardCalValue; }
            set { SetProperty(ref _StandardCalValue, value); }
        }

        private string _RealCalValue;
        /// <summary>
        /// 实际校准值
        /// </summary>
        public string RealCalValue
        {
            get { return _RealCalValue; }
            set { SetProperty(ref _RealCalValue, value); }
        }

        /// <summary>
        /// IsActive, CanEdit and IsStable are independent flags, and nothing here ties one to
        /// another.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// 是否已标定数据
        /// </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            set { SetProperty(ref _IsActive, value); }
        }

        private bool _CanEdit;
        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool CanEdit
        {
            get { return _CanEdit; }
            set { SetProperty(ref _CanEdit, value); }
        }

        private bool _IsStable;
        /// <summary>
        /// 是否稳定
        /// </summary>
        public bool IsStable
        {
            get { return _IsStable; }
            set { SetProperty(ref _IsStable, value); }
        }
    }
}
