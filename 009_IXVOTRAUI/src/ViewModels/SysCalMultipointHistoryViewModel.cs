/*
 * Shows the stored calibration points of one pressure module as a read-only table and lets the
 * user open the point editor. InitCalibrationPoint reads the points through
 * ModuleAPI.ReadCalPointList and rebuilds MultipointCalInfos, the date and the unit. It runs once
 * in the constructor and again each time the edit dialog closes. When nothing is read, the table
 * shows a single placeholder row of dashes. The single-calibration flag given at construction is
 * only forwarded to the edit window.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 校准历史记录页面VM
    /// </summary>
    class SysCalMultipointHistoryViewModel : WindowViewModelBase
    {
        private bool IsSingleCalibration = false; // 为了理解方便，定义为在校准历史记录页面，根据页面属性字段，是否为单点校准页面，如果是页面的相关属性均不能进行修改
        public CalibrationRole Role = CalibrationRole.Admin;
        /// <summary>
        /// 能设计内容的VM对象
        /// </summary>
        private SysCalibrationModuleInfo _SysCalibrationInfo;
        public SysCalibrationModuleInfo SysCalibrationInfo
        {
            get => _SysCalibrationInfo;
            set { SetProperty(ref _SysCalibrationInfo, value); }
        }
        private string _Unit;
        public string Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value); }
        }
        private ObservableCollection<MultipointCalInfo> _MultipointCalInfos;

        public ObservableCollection<MultipointCalInfo> MultipointCalInfos
        {
            get => _MultipointCalInfos;
            set { SetProperty(ref _MultipointCalInfos, value); }
        }

        /// <summary>
        /// This dash placeholder is shown until a read supplies a date, and it is restored whenever
        /// no points are found.
        /// </summary>
        private string _CalibrationDate = "----------";
        public string CalibrationDate
        {
            get { return _CalibrationDate; }
            set { SetProperty(ref _CalibrationDate, value); }
        }

        /// <summary>
        /// 编辑校准点命令
        /// </summary>
        public ICommand EditCalPointCommand { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SysCalMultipointHistoryViewModel(SysCalibrationModuleInfo info, CalibrationRole role, bool isSingleCal = false)
        {
            SysCalibrationInfo = info;
            Role= role;
            IsSingleCalibration = isSingleCal;
            EditCalPointCommand = new RelayCommand(EditCalPoint);
            InitCalibrationPoint();
        }

        /// <summary>
        /// 编辑校准点
        /// </summary>
        private void EditCalPoint()
        {
            // Any exception from opening the editor or reloading is caught and dropped without a
            // message.
            try
            {
                if (SysCalibrationInfo is null) return;
                var dialogWindow = new Views.SysCalPointEditWindow(SysCalibrationInfo, Role, IsSingleCalibration);
                dialogWindow.ShowDialog();
                // Reloading after the modal editor closes shows whatever points the editor saved.
                InitCalibrationPoint();
            }
            catch
            { }
        }

        /// <summary>
        /// 初始化校准点
        /// </summary>
        private bool InitCalibrationPoint()
        {
            // Without a module, the method returns false and leaves the table as it was, which is
            // null before the first successful load.
            if (_SysCalibrationInfo is null) return false;
            try
            {
                // A new collection replaces the old one on every load, so the property setter
                // notifies the view instead of rows being removed one by one.
                MultipointCalInfos = new ObservableCollection<MultipointCalInfo>();

                var records = ModuleAPI.ReadCalPointList(SysCalibrationInfo.ModuleIndex, Role, SysCalibrationInfo.IsMultiRange);
                if (records != null)
                {
                    CalibrationDate = records.CalDate;
                    Unit = records.UnitText;

                    // 1.3 将历史数据填入其中
                    for (int i = 0; i < records.PointList.Count; i++)
                    {
                        // Each stored point becomes one read-only row whose ID is its index, so
                        // three points give IDs 0, 1 and 2. CalValue fills the real value and
                        // RefValue the standard value.
                        MultipointCalInfos.Add(new MultipointCalInfo()
                        {
                            ID = i,
                            CalibrationPoint = "---",
                            RealCalValue = records.PointList[i].CalValue,
                            StandardCalValue = records.PointList[i].RefValue,
                            IsActive = false,
                            CanEdit = false,//单点校准禁止编辑
                            IsStable = false,
                        }) ;
                    }
                }
            }
            catch (Exception) { return false; }
                
            // A null result or an empty point list leaves the new collection empty here. If
            // reading threw, the method has already returned false and no placeholder row is
            // added.
            if (MultipointCalInfos.Count == 0)
            {
                MultipointCalInfos.Add(new MultipointCalInfo()
                {
                    ID = 0, // 定义为第一个
                    CalibrationPoint = "---",
                    RealCalValue = "---",
                    StandardCalValue = "---",
                    IsActive = false,
                    CanEdit = false,//单点校准禁止编辑
                    IsStable = false,
                });
                CalibrationDate = "----------";
            }
            // True means the table was rebuilt, either from stored points or with the placeholder
            // row.
            return true;
        }
    }
}
