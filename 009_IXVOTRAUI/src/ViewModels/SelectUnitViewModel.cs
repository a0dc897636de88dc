/*
 * Backs a paged unit picker. The constructor loads the units of the current range, or of rangeId
 * when one is given, through ModuleAPI. It optionally drops customized units and marks as checked
 * the unit matching unitId, or the range's SelectedUnitId when unitId is Int32.MinValue. The list
 * goes into AllDatas, and the current page's slice goes into ShowDatas. Clicking a unit copies its
 * name and Id into SelectUnit and SelectUnitID and raises a close request with true. Adding a
 * custom unit reloads the list for the current range.
 */
using Configuration;

using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using System;


using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Xmas12.Core;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class SelectUnitViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Set by Click and copied into SelectUnit by SaveUnit; it stays null until a unit is
        /// clicked.
        /// </summary>
        private string _TempUnit;

        public string SelectUnit { get; set; }

        private int _TempUnitID;

        public int SelectUnitID { get; set; }

        private List<UnitDataInfo> unitDataInfos;

        private ObservableCollection<UnitDataInfo> _AllDatas;
        public ObservableCollection<UnitDataInfo> AllDatas
        {
            get
            {
                return _AllDatas;
            }
            set
            {
                SetProperty(ref _AllDatas, value);
            }
        }

        private ObservableCollection<UnitDataInfo> _ShowDatas;
        public ObservableCollection<UnitDataInfo> ShowDatas
        {
            get
            {
                return _ShowDatas;
            }
            set
            {
                SetProperty(ref _ShowDatas, value);
            }
        }

        private PagingConfig _PagingConfig;
        public PagingConfig PagingConfig
        {
            get
            {
                return _PagingConfig;
            }
            set
            {
                SetProperty(ref _PagingConfig, value);
            }
        }

        private bool _IsShowCustomUnitButton = true;
        /// <summary>
        /// 是否显示自定义单位按钮
        /// </summary>
        public bool IsShowCustomUnitButton
        {
            get
            {
                return _IsShowCustomUnitButton;
            }
            set
            {
                SetProperty(ref _IsShowCustomUnitButton, value);
            }
        }

        private bool _IsShowPagingButton = true;
        /// <summary>
        /// 是否显示翻页按钮
        /// </summary>
        public bool IsShowPagingButton
        {
            get
            {
                return _IsShowPagingButton;
            }
            set
            {
                SetProperty(ref _IsShowPagingButton, value);
            }
        }

        /// <summary>
        /// 是否显示自定义压力
        /// </summary>
        private bool _IsShowCustPUnit { get; set; }

        /// <summary>
        /// Int32.MinValue means no unit was given, and InitMethodUnits then checks the range's
        /// SelectedUnitId instead.
        /// </summary>
        private int _UnitId = Int32.MinValue;

        public ICommand CustomUnitCommand { get; set; }
        public ICommand ClickCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        public SelectUnitViewModel(string rangeId = "",int unitId = Int32.MinValue, bool isShowCustPUnit = true)
        {

            CustomUnitCommand = new RelayCommand(CustomUnit);
            ClickCommand = new RelayCommand<UnitDataInfo>(Click);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);

            RefreshThemeAction = RefreshTheme;

            // Both fields are set before InitMethodUnits runs, because it reads them.
            this._IsShowCustPUnit = isShowCustPUnit;

            this._UnitId = unitId;

            int defaultIndex = 0;

            this.unitDataInfos = InitMethodUnits(ref defaultIndex, rangeId);

            // Integer division gives the 1-based page that holds the checked unit: index 45 gives
            // 45 / 20 + 1 = 3. The page-change callback stores the new page number and re-slices
            // ShowDatas.
            var totalCount = defaultIndex / 20 + 1;
            PagingConfig = new PagingConfig(totalCount, 20, pageIndex =>
            {
                PagingConfig.PageNumber = pageIndex;

                RefreshShowDataList();
            });

            // RefreshData recomputes PageCount from the real item count and pulls PageNumber back
            // if it exceeds that count.
            RefreshData(this.unitDataInfos);
        }

        /// <summary>
        /// An empty rangeId reads the current range. A null result is logged and returns an empty
        /// list, leaving selectIndex unchanged. Customized units are removed before indexes are
        /// assigned, so selectIndex counts positions in the filtered list. If no unit matches,
        /// selectIndex keeps the caller's value.
        /// </summary>
        private List<UnitDataInfo> InitMethodUnits(ref int selectIndex, string rangeId)
        {
            List<UnitDataInfo> pressureDataInfos = new List<UnitDataInfo>();
            var unitInfo = rangeId == "" ? ModuleAPI.GetCurrentRangeUnits() : ModuleAPI.GetRangeUnits(rangeId);

            if (unitInfo == null)
            {
                LogHelper.Warn($"CommonAPI.GetPressureUnits Error");
                return pressureDataInfos;
            }

            if (unitInfo.Units.Count > 0)
            {
                if (!this._IsShowCustPUnit)
                {
                    var alias = unitInfo.Units.Where(o => o.IsCustomized).ToList();
                    foreach (var o in alias)
                    {
                        unitInfo.Units.Remove(o);
                    }
                }
            }

            var unitId = this._UnitId;
            if (unitId == Int32.MinValue)
                unitId = unitInfo.SelectedUnitId;

            var unitList = unitInfo.Units;
            for (int i = 0; i < unitInfo.Units.Count; i++)
            {
                pressureDataInfos.Add(new UnitDataInfo()
                {
                    Id = unitList[i].Id,
                    Unit = unitList[i].Name,
                    IsChecked = unitId == unitList[i].Id,
                    IsEnabled = unitList[i].Enable,
                    IsCustom = unitList[i].IsCustomized,
                    Color = GetUnitColor(unitList[i].IsCustomized)
                });

                if (pressureDataInfos[i].IsChecked)
                    selectIndex = i;
            }

            return pressureDataInfos;
        }

        /// <summary>
        /// Custom units are green in both themes, and other units use the theme's text colour. The
        /// initial value is overwritten on every path.
        /// </summary>
        public string GetUnitColor(bool isCustom)
        {
            string color = "#333333";

            if(UserConfig.Instance.Theme == ThemeType.Dark)
            {
                color = isCustom ? "#02803C" : "#F7F7F7";
            }
            else
            {
                color = isCustom ? "#02803C" : "#333333";
            }

            return color;
        }

        /// <summary>
        /// Keeps items whose index is in [(page − 1) × size, page × size). For example, page 2 with
        /// 20 per page keeps indexes 20 to 39. A new collection is assigned, so the binding sees
        /// the change.
        /// </summary>
        private void RefreshShowDataList()
        {
            List<UnitDataInfo> pList = new();
            int intBegin = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int intNumber = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < AllDatas.Count; i++)
            {
                if ((intBegin <= i) && (i < intNumber))
                {
                    pList.Add(AllDatas[i]);
                }
            }
            ShowDatas = new ObservableCollection<UnitDataInfo>(pList);
        }

        private void RefreshData(List<UnitDataInfo> pressureUnits)
        {
            AllDatas = new ObservableCollection<UnitDataInfo>(pressureUnits);

            // Rounds up: 41 units at 20 per page give 3 pages. An empty list gives 0 pages, the
            // clamp then sets PageNumber to 0, and no item falls in the slice.
            PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / PagingConfig.ItemsCountPerPage);
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }

            RefreshShowDataList();
        }

        /// <summary>
        /// Only a true dialog result reloads. The reload always reads the current range, applies
        /// the same customized-unit filter, and discards the new selection index.
        /// </summary>
        private void CustomUnit()
        {
            CustomUnitWindow custUnitWin = new CustomUnitWindow();
            if (custUnitWin.ShowDialog().Value)
            {
                int selectInox = 0;

                this.unitDataInfos = this.InitMethodUnits(ref selectInox, "");

                this.RefreshData(this.unitDataInfos);
            }
        }

        private void SaveUnit()
        {
            this.SelectUnit = _TempUnit;
            this.SelectUnitID = _TempUnitID;
            this.RaiseCloseRequest(true);
        }

        /// <summary>
        /// A click commits the choice and closes the window immediately; there is no separate
        /// confirm step.
        /// </summary>
        private void Click(UnitDataInfo unitDataInfo)
        {
            _TempUnit = unitDataInfo.Unit;
            _TempUnitID = unitDataInfo.Id;
            this.SaveUnit();
        }

        /// <summary>
        /// Wraps around from the first page to the last.
        /// </summary>
        private void SlideFlipUp()
        {
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber -= 1;
                RefreshShowDataList();
            }
        }
        /// <summary>
        /// Wraps around from the last page to the first.
        /// </summary>
        private void SlideFlipDown()
        {
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowDataList();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber += 1;
                RefreshShowDataList();
            }
        }

        
        /// <summary>
        /// Installed as RefreshThemeAction by the constructor. It recolours every item in AllDatas
        /// with the same rule as GetUnitColor.
        /// </summary>
        private void RefreshTheme()
        {
            foreach (var unit in AllDatas)
            {
                if (UserConfig.Instance.Theme == ThemeType.Dark)
                {
                    unit.Color = unit.IsCustom ? "#02803C" : "#F7F7F7";
                }
                else
                {
                    unit.Color = unit.IsCustom ? "#02803C" : "#333333";
                }
            }
        }
    }
}
