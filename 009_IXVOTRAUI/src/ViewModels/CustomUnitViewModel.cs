/*
 * Loads the custom pressure units from the module API and shows each one as a row of four editable
 * cells: factor, name, base factor and base unit. Each row is a CustomUnitItem whose InfoList
 * holds four CustomUnitInfo cells, told apart by TypeId 1 to 4 and tied to the row by a shared
 * GroupId. SelectCustomInfo runs when a cell is clicked. It opens a keyboard or a unit picker for
 * that cell, sends the whole unit record to SetCustomPressurUnit, and changes the cell only if the
 * call succeeds. Rows marked IsUsed cannot be edited. A theme change rebuilds the whole list so
 * the theme-dependent cell colors are computed again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 自定义单位
    /// </summary>
    public class CustomUnitViewModel : WindowViewModelMainBase
    {
        #region 成员

        /// <summary>
        /// Kept from the constructor so that RefreshTheme can call GetNngData again with the same
        /// argument.
        /// </summary>
        private int _UnitId = int.MinValue;

        #endregion

        #region 属性

        /// <summary>
        /// 选中的ID
        /// </summary>
        public int SelectUnitID { get; set; }


        /// <summary>
        /// 自定义单位列表
        /// </summary>
        private ObservableCollection<CustomUnitItem> _ItemList;
        /// <summary>
        /// Each load assigns a new collection through SetProperty, so bound views rebind instead of
        /// receiving item-by-item changes.
        /// </summary>
        public ObservableCollection<CustomUnitItem> ItemList
        {
            get { return _ItemList; }
            set { SetProperty(ref _ItemList, value); }
        }


        /// <summary>
        /// 选择子项目命令
        /// </summary>
        public ICommand SelectCustomInfoCommand { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomUnitViewModel(int unitId = int.MinValue)
        {
            // The command parameter is the clicked cell, so the handler knows both the row
            // (through GroupId) and the field (through TypeId).
            SelectCustomInfoCommand = new RelayCommand<CustomUnitInfo>(SelectCustomInfo);
            // The colors are fixed when the cells are built, so the theme refresh hook must
            // rebuild the list for them to follow the new theme.
            RefreshThemeAction = RefreshTheme;

            _UnitId = unitId;

            // Loads the list in the constructor, so it is filled before the view first binds to
            // it.
            GetNngData(unitId);
        }

        /// <summary>
        /// 获取自定义单位
        /// </summary>
        /// <param name="unitId"></param>
        private void GetNngData(int unitId)
        {
            // Starting from a new collection means a reload drops the old rows, along with any Tag
            // selection on their cells.
            ItemList = new ObservableCollection<CustomUnitItem>();
            // A null result is treated as a failed request: it is only logged, and ItemList stays
            // empty.
            var nngData = NngClient.API.Module.ModuleAPI.GetCustomPressurUnitList();
            if (nngData != null)
            {
                // 单位列表
                for (int i = 0; i < nngData.List.Count; i++)
                {
                    var item = new CustomUnitItem();
                    // GroupId is the 1-based list position; for example, the third unit gets 3.
                    // SelectCustomInfo finds a cell's row by this value, so it is unique only
                    // within one load.
                    item.GroupId = i + 1; // 按1开始
                    // This is the server-side id of the unit, sent back as the first argument of
                    // every SetCustomPressurUnit call.
                    item.UnitId = nngData.List[i].Id;
                    item.RefId = nngData.List[i].RefId;
                    item.RefName = nngData.List[i].RefName;
                    // A used unit is refused in SelectCustomInfo before any dialog opens.
                    item.IsUsed = nngData.List[i].IsUsed;
                    item.InfoList = new ObservableCollection<CustomUnitInfo>();

                    // 系数
                    var customInfo = new CustomUnitInfo();
                    customInfo.GroupId = i + 1;
                    // TypeId 1 is the factor, stored as text; every save converts it back with
                    // double.Parse.
                    customInfo.TypeId = 1;
                    customInfo.Content = nngData.List[i].Factor.ToString();
                    // The color depends on the theme at load time; the cell does not react to a
                    // later theme change by itself.
                    customInfo.Color = UserConfig.Instance.Theme == ThemeType.Light ? "#FFFFFF" : "#1A1A1A";
                    item.InfoList.Add(customInfo);

                    // 单位名称
                    var customInfo1 = new CustomUnitInfo();
                    customInfo1.GroupId = i + 1;
                    customInfo1.TypeId = 2;
                    customInfo1.Content = nngData.List[i].Name;
                    customInfo1.TypeId = 2;
                    // The name cell has one fixed color whatever the theme.
                    customInfo1.Color = "#02803C";
                    item.InfoList.Add(customInfo1);

                    // 基础系数
                    var customInfo2 = new CustomUnitInfo();
                    customInfo2.GroupId = i + 1;
                    customInfo2.TypeId = 3;
                    // Both base cells carry RefId in UnitId, which no other cell sets.
                    customInfo2.UnitId = nngData.List[i].RefId;
                    customInfo2.Content = nngData.List[i].RefFactor.ToString();
                    customInfo2.Color = UserConfig.Instance.Theme == ThemeType.Light ? "#FFFFFF" : "#1A1A1A";
                    item.InfoList.Add(customInfo2);

                    // 基础单位
                    var customInfo3 = new CustomUnitInfo();
                    customInfo3.GroupId = i + 1;
                    customInfo3.TypeId = 4;
                    customInfo3.UnitId = nngData.List[i].RefId;
                    customInfo3.Content = nngData.List[i].RefName;
                    customInfo3.Color = UserConfig.Instance.Theme == ThemeType.Light ? "#FFFFFF" : "#1A1A1A";
                    item.InfoList.Add(customInfo3);
                    // The row is added only after all four cells exist, in TypeId order 1, 2, 3,
                    // 4.
                    ItemList.Add(item);
                }
            }
            else
            {
                // No dialog is shown here; the user sees an empty list.
                Xmas12.Log.LogHelper.Warn($"Get custom pressure unit failed.");
            }
        }

        /// <summary>
        /// 切换自定义的单位信息
        /// </summary>
        /// <param name="customInfo"></param>
        private void SelectCustomInfo(CustomUnitInfo customInfo)
        {
            //正在使用
            var unitItem = ItemList.FirstOrDefault(x => x.GroupId == customInfo.GroupId);
            // A unit in use shows a tip made from the "Being" and "Use" resources, then returns
            // before any Tag is cleared, so the earlier highlight stays.
            if (unitItem.IsUsed)
            {
                InformationDialog informationDialog = new InformationDialog(LanguageHelper.LanguageResource["Tip"], CombineMultiLanguage(new List<string>()
                    {
                        LanguageHelper.LanguageResource["Being"],
                        LanguageHelper.LanguageResource["Use"],
                    }));
                informationDialog.ShowDialog();
                return;
            }

            // Clears the Tag on every cell of every row, so that after the final step only the
            // clicked cell carries "Select".
            foreach (var item in ItemList)
            {
                foreach (var info in item.InfoList)
                {
                    info.Tag = string.Empty;
                }
            }

            var language = LanguageHelper.LanguageResource;
            var selectItem = ItemList.FirstOrDefault(x => x.GroupId == customInfo.GroupId);
            // TypeId 1 edits the factor on a numeric keyboard, prefilled with the current text and
            // limited to the range 0 to 1000000.
            if (customInfo.TypeId == 1)
            {
                string factor = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content;
                var type = new MaterialDesignThemesBase.ValueRangeType(0, 1000000, "", true, false);
                var digitalWindow = new Framework.DigitalKeyboard(language["Coefficient"], type, factor);
                var result = digitalWindow.ShowDialog();
                // ShowDialog returns a nullable bool; only an explicit true continues, and a
                // cancel changes nothing.
                if (result != null && result.Value)
                {
                    string name = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 4).Content;
                    // The save always sends the full record: unit id, base id, name, factor and
                    // base factor. Only the edited value comes from the dialog; the rest come from
                    // the current cells. For example, entering 2.5 for a unit named "A" with base
                    // factor "1" sends (UnitId, RefId, "A", 2.5, 1).
                    var nngResult = NngClient.API.Module.ModuleAPI.SetCustomPressurUnit(selectItem.UnitId, selectItem.RefId, selectItem.InfoList.FirstOrDefault(y => y.TypeId == 2).Content,
                        double.Parse(digitalWindow.ReturnValue),
                        double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3).Content));
                    if (!nngResult.IsSuccess)
                    {
                        // On failure the cell keeps its old text, and the error code is turned
                        // into a readable message.
                        ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(LanguageHelper.LanguageResource["Tip"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code));
                        errorInfoDialog.ShowDialog();
                    }
                    else
                    {
                        // The cell changes only after the server accepts the value, so the display
                        // matches what was stored.
                        selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content = digitalWindow.ReturnValue;
                    }
                }
            }
            else if (customInfo.TypeId == 2)
            {
                // TypeId 2 edits the name on the alphabet keyboard, prefilled with the current
                // name.
                string name = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 2).Content;
                var alphbatWindow = new AlphabetKeyBoard(language["Name"], name);
                var result = alphbatWindow.ShowDialog();
                if (result != null && result.Value)
                {
                    // An empty name is ignored: no save is sent and the old name stays.
                    if (!string.IsNullOrEmpty(alphbatWindow.Result))
                    {
                        var nngResult = NngClient.API.Module.ModuleAPI.SetCustomPressurUnit(selectItem.UnitId, selectItem.RefId, alphbatWindow.Result,
                            double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content),
                            double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3).Content));
                        if (!nngResult.IsSuccess)
                        {
                            // Failures in this branch show an InformationDialog, called with a
                            // third argument of true, instead of the ErrorInfoDialog the other
                            // branches use.
                            InformationDialog informationDialog = new InformationDialog(LanguageHelper.LanguageResource["Tip"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code), true);
                            informationDialog.ShowDialog();
                        }
                        else
                        {
                            selectItem.InfoList.FirstOrDefault(y => y.TypeId == 2).Content = alphbatWindow.Result;
                        }
                    }
                }
            }
            else if (customInfo.TypeId == 3)
            {
                // TypeId 3 edits the base factor with the same 0 to 1000000 keyboard; the new
                // value goes in the last save argument.
                string baseFactor = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3).Content;
                var type = new MaterialDesignThemesBase.ValueRangeType(0, 1000000, "", true, false);
                var digitalWindow = new Framework.DigitalKeyboard(language["Coefficient"], type, baseFactor);
                var result = digitalWindow.ShowDialog();
                if (result != null && result.Value)
                {
                    var nngResult = NngClient.API.Module.ModuleAPI.SetCustomPressurUnit(selectItem.UnitId, selectItem.RefId, selectItem.InfoList.FirstOrDefault(y => y.TypeId == 2).Content,
                       double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content),
                       double.Parse(digitalWindow.ReturnValue));
                    if (!nngResult.IsSuccess)
                    {
                        ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(LanguageHelper.LanguageResource["Tip"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code));
                        errorInfoDialog.ShowDialog();
                    }
                    else
                    {
                        selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3).Content = digitalWindow.ReturnValue;
                    }
                }
            }
            else if (customInfo.TypeId == 4)
            {
                var currentItem = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3); // 当前的值
                // TypeId 4 opens the unit picker with the current RefId. Its custom-unit button is
                // hidden before the picker is shown.
                var selectUnitDialog = new Views.SelectUnitWindow("", selectItem.RefId, false);
                (selectUnitDialog._ViewModel as SelectUnitViewModel).IsShowCustomUnitButton = false;
                var dialogResult = selectUnitDialog.ShowDialog();
                if (dialogResult.Value)
                {
                    // After the picker closes, the chosen id and name are read from its
                    // DataContext.
                    SelectUnitViewModel selectUnitModel = selectUnitDialog.DataContext as SelectUnitViewModel;
                    // The SetCustomPressurUnit call below sends the base unit id from the picker;
                    // RefId and RefName change only after a successful save.
                    string unitName = selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content;

                    var nngResult = NngClient.API.Module.ModuleAPI.SetCustomPressurUnit(selectItem.UnitId, selectUnitModel.SelectUnitID, selectItem.InfoList.FirstOrDefault(y => y.TypeId == 2).Content,
                                     double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 1).Content),
                                     double.Parse(selectItem.InfoList.FirstOrDefault(y => y.TypeId == 3).Content));
                    if (!nngResult.IsSuccess)
                    {
                        ErrorInfoDialog errorInfoDialog = new ErrorInfoDialog(LanguageHelper.LanguageResource["Tip"], Framework.NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code));
                        errorInfoDialog.ShowDialog();
                    }
                    else
                    {
                        // Updating RefId here means later saves from the other branches send the
                        // new base unit.
                        selectItem.RefId = selectUnitModel.SelectUnitID;
                        selectItem.RefName = selectUnitModel.SelectUnit;
                        // The base-unit cell text follows the new RefName, so the row shows the
                        // saved base unit.
                        selectItem.InfoList.FirstOrDefault(y => y.TypeId == 4).Content = selectItem.RefName;
                    }
                }
            }            
            // Set even after a cancel or a failed save, so it marks the last clicked cell rather
            // than the last edited one.
            customInfo.Tag = "Select";
        }

        /// <summary>
        /// 离开页面
        /// </summary>
        public override void GoBack()
        {
            // Leaving the page asks the host window to close, passing true.
            RaiseCloseRequest(true);
        }

        private void RefreshTheme()
        {
            // Rebuilds every row, which recomputes the theme-dependent colors.
            GetNngData(_UnitId);
        }

        #endregion
    }

    /// <summary>
    /// One custom unit row. Its four cells share its GroupId, and saves use its UnitId and RefId.
    /// </summary>
    public class CustomUnitItem : ObservableObject
    {
        private int _GroupId;
        /// <summary>
        /// 自定义Id
        /// </summary>
        public int GroupId
        {
            get { return _GroupId; }
            set { SetProperty(ref _GroupId, value); }
        }

        /// <summary>
        /// The server id of the custom unit, as opposed to GroupId, which is only its list
        /// position.
        /// </summary>
        private int _UnitId;
        /// <summary>
        /// 自定义Id
        /// </summary>
        public int UnitId
        {
            get { return _UnitId; }
            set { SetProperty(ref _UnitId, value); }
        }

        private int _RefId;
        /// <summary>
        /// 基础单位Id
        /// </summary>
        public int RefId
        {
            get { return _RefId; }
            set { SetProperty(ref _RefId, value); }
        }

        private string _RefName;
        /// <summary>
        /// 基础单位名称
        /// </summary>
        public string RefName
        {
            get { return _RefName; }
            set { SetProperty(ref _RefName, value); }
        }

        /// <summary>
        /// When true, SelectCustomInfo refuses to open any editor for this row.
        /// </summary>
        private bool _IsUsed;
        /// <summary>
        /// 是否算使用过
        /// </summary>
        public bool IsUsed
        {
            get { return _IsUsed; }
            set { SetProperty(ref _IsUsed, value); }
        }

        /// <summary>
        /// Holds four cells in TypeId order. Cells are always looked up by TypeId with
        /// FirstOrDefault, not by index.
        /// </summary>
        private ObservableCollection<CustomUnitInfo> _InfoList;
        /// <summary>
        /// 信息列表
        /// </summary>
        public ObservableCollection<CustomUnitInfo> InfoList
        {
            get { return _InfoList; }
            set { SetProperty(ref _InfoList, value); }
        }
    }

    /// <summary>
    /// One displayed and editable field of a custom unit. TypeId chooses which editor
    /// SelectCustomInfo opens.
    /// </summary>
    public class CustomUnitInfo : ObservableObject
    {
        private int _TypeId;
        /// <summary>
        /// 类型ID 1系数 2名称 3基础系数 4基础单位
        /// </summary>
        public int TypeId
        {
            get { return _TypeId; }
            set { SetProperty(ref _TypeId, value); }
        }

        private int _GroupId;
        /// <summary>
        /// 自定义单位的Id
        /// </summary>
        public int GroupId
        {
            get { return _GroupId; }
            set { SetProperty(ref _GroupId, value); }
        }

        /// <summary>
        /// Stays -1 except on the base factor and base unit cells, which are given the row's RefId.
        /// </summary>
        private int _UnitId = -1;
        /// <summary>
        /// 自定义单位
        /// </summary>
        public int UnitId
        {
            get { return _UnitId; }
            set { SetProperty(ref _UnitId, value); }
        }

        private bool _IsChecked = false;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }

        private string _Content;
        /// <summary>
        /// 显示的内容
        /// </summary>
        public string Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }

        /// <summary>
        /// Every cell built in GetNngData overwrites this default.
        /// </summary>
        private string _Color = "#333333";
        /// <summary>
        /// 字体颜色
        /// </summary>
        public string Color
        {
            get { return _Color; }
            set { SetProperty(ref _Color, value); }
        }

        /// <summary>
        /// "Select" marks the last clicked cell; all other cells hold an empty string.
        /// </summary>
        private string _Tag = string.Empty;
        /// <summary>
        /// 选中的项
        /// </summary>
        public string Tag
        {
            get { return _Tag; }
            set { SetProperty(ref _Tag, value); }
        }
    }
}
