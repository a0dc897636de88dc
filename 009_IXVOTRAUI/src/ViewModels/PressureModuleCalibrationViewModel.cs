/*
 * Builds the list of pressure modules offered for calibration and opens a command window for the
 * one the user picks. The constructor stores the role, wires the command and fills the list once
 * from ModuleAPI.GetCalibrationPMs. Each fetched module becomes a SysCalibrationModuleInfo
 * carrying its range, unit and single-point flag. After filling, the first and last rows get
 * corner-radius and split-line settings so the list draws as one rounded block. Clicking a row
 * runs SysCalibrationCommand with that row's item, which opens a modal SysCalCommandListWindow
 * with the same role.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 系统校准视图类
    /// </summary>
    public class PressureModuleCalibrationViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 権限グループ
        /// </summary>
        private NngCalibrationRole Role;

        /// <summary>
        /// 系统校准属性
        /// </summary>
        private ObservableCollection<SysCalibrationModuleInfo> _SysCalibrationInfoList = new ObservableCollection<SysCalibrationModuleInfo>();
        public ObservableCollection<SysCalibrationModuleInfo> SysCalibrationInfoInfoList
        {
            get { return _SysCalibrationInfoList; }
            set { SetProperty(ref _SysCalibrationInfoList, value); }
        }


        /// <summary>
        /// 系统校准
        /// </summary>
        public ICommand SysCalibrationCommand { get; set; }

       

        /// <summary>
        /// 构造方法
        /// </summary>
        public PressureModuleCalibrationViewModel(NngCalibrationRole role)
        {
            Role = role;
            // The generic command receives the clicked row's SysCalibrationModuleInfo as its
            // parameter and hands it straight to SysCalibration.
            SysCalibrationCommand = new RelayCommand<SysCalibrationModuleInfo>(SysCalibration);
            // The list is filled here, synchronously, and nothing in this view model fills it
            // again.
            InitSysCalibrationInfo();
        }


        /// <summary>
        /// 系统校准
        /// </summary>
        private void SysCalibration(SysCalibrationModuleInfo obj)
        {
            // ShowDialog blocks until the command window closes. The role held by this view model
            // is passed through unchanged, together with the row.
            SysCalCommandListWindow SysCommanWindow = new SysCalCommandListWindow(Role, obj);
            SysCommanWindow.ShowDialog();
        }


        /// <summary>
        /// 初始化系统校准信息
        /// </summary>
        private void InitSysCalibrationInfo()
        {
            var moduleCalibrationVM = IXVOTRA.NngClient.API.Module.ModuleAPI.GetCalibrationPMs();


            // When the API returns null, the list stays empty and no corner settings are applied.
            if (moduleCalibrationVM != null)
            {
                foreach (var item in moduleCalibrationVM.Modules)
                {
                    // Decided for each module on its own.
                    bool IsSupportSinglePointCalibration = false;
                    // A module supports single-point calibration when its inner pressure type is
                    // Gauge or its board type is ATM or BPM. For example, an ATM module gets true
                    // whatever its pressure type.
                    if (((item.InnerPType == Xmas12.Core.PressureType.Gauge) || item.PMType == BoardPMType.ATM) || item.PMType == BoardPMType.BPM)
                    {
                        IsSupportSinglePointCalibration = true;
                    }
                    // RangWithoutUnit is built from the raw limits, so Lrv 0 and Urv 100 give
                    // "(0~100)".
                    SysCalibrationInfoInfoList.Add(new SysCalibrationModuleInfo()
                    {
                        ID = item.Id,
                        RangText = item.InnerRangText,
                        CalModuleType = item.PMType,
                        ModuleIndex = item.ModuleIndex,
                        Unit = item.UnitText,
                        Lrv = item.Lrv,
                        Urv = item.Urv,
                        UnitId = item.UnitID,
                        IsSupportSinglePointCalibration = IsSupportSinglePointCalibration,
                        IsMultiRange = item.IsMultiRange,
                        RangWithoutUnit = $"({item.Lrv}~{item.Urv})",
                        PMType = item.PMType,
                    });
                    if (item.PMType == BoardPMType.BPM)
                    {
                        // LastOrDefault returns the entry just added for this BPM module, so only
                        // that entry's range text changes: a RangText of "X" becomes "Inner&X".
                        var modulesInfo = SysCalibrationInfoInfoList.LastOrDefault();
                        modulesInfo.RangText = modulesInfo.RangText.Insert(0, "Inner&");
                    }
                }
                if (SysCalibrationInfoInfoList != null && SysCalibrationInfoInfoList.Count>0)
                {
                    // With one row, that row is both first and last, so all four corners are
                    // rounded and no split line is drawn below it.
                    if (SysCalibrationInfoInfoList.Count==1)
                    {
                        SysCalibrationInfoInfoList[0].IsShowSplitOffline = false;
                        SysCalibrationInfoInfoList[0].StrCornerRadius = "5,5,5,5";
                    }
                    else
                    {
                        // With two or more rows, only the first gets rounded top corners and only
                        // the last gets rounded bottom corners and loses its split line. Middle
                        // rows keep their default settings.
                        SysCalibrationInfoInfoList[0].StrCornerRadius = "5,5,0,0";
                        SysCalibrationInfoInfoList[SysCalibrationInfoInfoList.Count - 1].IsShowSplitOffline = false;
                        SysCalibrationInfoInfoList[SysCalibrationInfoInfoList.Count - 1].StrCornerRadius = "0,0,5,5";
                    }
                }
            }
        }
    }

}
