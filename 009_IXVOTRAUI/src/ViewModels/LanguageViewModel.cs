/*
 * Backs a language picker with two lists: built-in cultures from SystemConfig and user-defined
 * ones from UserConfig.ExCultureInfos. ReloadLanguageList builds the LanguageInfo rows at
 * construction. It marks a row selected when its code equals the saved culture and its list
 * matches the saved custom flag, so a built-in and a custom entry with the same code are told
 * apart. It also sets corner radius and divider flags so each list draws as a rounded group.
 * ItemSelected applies a clicked entry through LanguageHelper, saves the custom flag, and
 * recomputes IsSelected across both lists from UserConfig.CurrentCulture.
 */
using Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 语言管理界面ViewModal
    /// </summary>
    public class LanguageViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 切换语言
        /// </summary>
        public IRelayCommand ItemSelectedCommand { get; private set; }

        /// <summary>
        /// These are plain List&lt;T&gt;, so Clear and Add in ReloadLanguageList change the
        /// existing instances without raising collection-change notifications.
        /// </summary>
        private List<LanguageInfo> _LanguageList = new List<LanguageInfo>();
        /// <summary>
        /// 语言列表数据
        /// </summary>
        public List<LanguageInfo> LanguageList
        {
            get { return _LanguageList; }
            set { SetProperty(ref _LanguageList, value); }
        }
        private List<LanguageInfo> _CustomLanguageList = new List<LanguageInfo>();
        /// <summary>
        /// 自定义语言
        /// </summary>
        public List<LanguageInfo> CustomLanguageList
        {
            get { return _CustomLanguageList; }
            set { SetProperty(ref _CustomLanguageList, value); }
        }

        public LanguageViewModel()
        {
            ItemSelectedCommand = new RelayCommand<LanguageInfo>(ItemSelected);

            //加载语言选项
            ReloadLanguageList();
        }
        /// <summary>
        /// 语言选项
        /// </summary>
        /// <param name="obj"></param>
        private void ItemSelected(LanguageInfo obj)
        {
            // lock(this) serializes concurrent selections on the same instance.
            lock (this)
            {
                // Clicking an entry that is already selected does nothing, and a null argument
                // throws NullReferenceException here.
                if (!obj.IsSelected)
                {
                    obj.IsSelected = true;

                    //切换和保存语言设置
                    LanguageHelper.SetCurrentLanguage(obj.Code, obj.IsCustom);
                    // Only the custom flag is written here. The loops below read CurrentCulture
                    // back from UserConfig after SetCurrentLanguage has run.
                    UserConfig.Instance.IsCustomCulture = obj.IsCustom;
                    UserConfig.Instance.Save();
                    //刷新语言列表
                    foreach (var item in LanguageList)
                    {
                        // A built-in row is selected only when the chosen item is not custom, so
                        // picking a custom language clears every built-in row even if one shares
                        // its code.
                        item.IsSelected = (item.Code == UserConfig.Instance.CurrentCulture) && (!obj.IsCustom);
                    }


                    foreach (var item in CustomLanguageList)
                    {
                        // The same rule mirrored: custom rows can be selected only when the chosen
                        // item is custom.
                        item.IsSelected = (item.Code == UserConfig.Instance.CurrentCulture) && obj.IsCustom;
                    }
                }
            }

        }
        /// <summary>
        /// 初始化语言列表
        /// </summary>
        private void ReloadLanguageList()
        {
            string defaultCulture = UserConfig.Instance.CurrentCulture;
            bool isCustomCulture = UserConfig.Instance.IsCustomCulture;
            // With no saved culture, the system default is used, while isCustomCulture is still
            // taken from the user config.
            if (defaultCulture == null)
            {
                defaultCulture = SystemConfig.Instance.DefaultCulture;
            }
            LanguageList.Clear();
            List<ExCultureInfo> list = SystemConfig.Instance.Cultures;
            foreach (var item in list)
            {
                // ShortName is the first character of Name, or empty when Name is null or empty.
                // For example, a name "English" gives "E".
                LanguageInfo l = new LanguageInfo()
                {
                    Code = item.SystemCode,//项目中存储的语言类别
                    Name = item.Name ?? "",//语言名称
                    ShortName = string.IsNullOrEmpty(item.Name) ? "" : item.Name.Substring(0, 1),
                    IsCustom = false,
                    IsSelected = (item.SystemCode == defaultCulture) && (!isCustomCulture)//是否是项目中存储的语言类别
                };
                LanguageList.Add(l);
            }
            // When ExCultureInfos is null, the custom list is neither cleared nor refilled, so it
            // keeps whatever it held, which on first load is the empty list from the field
            // initializer.
            if (UserConfig.Instance.ExCultureInfos != null) 
            {
                CustomLanguageList.Clear();
                List<ExCultureInfo> customlist = UserConfig.Instance.ExCultureInfos;
                foreach (var item in customlist)
                {
                    LanguageInfo l = new LanguageInfo()
                    {
                        Code = item.SystemCode,//项目中存储的语言类别
                        Name = item.Name ?? "",//语言名称
                        ShortName = string.IsNullOrEmpty(item.Name) ? "" : item.Name.Substring(0, 1),
                        IsCustom = true,
                        IsSelected = (item.SystemCode == defaultCulture)&& isCustomCulture//是否是项目中存储的语言类别
                    };
                    CustomLanguageList.Add(l);
                }
            }

            if (LanguageList != null && LanguageList.Count > 0)
            {
                // Example: a single row gets "5,5,5,5" and no divider. With three rows, the first
                // gets "5,5,0,0", the last gets "0,0,5,5" and no divider, and the middle keeps an
                // empty radius and its divider.
                if (LanguageList.Count == 1)
                {
                    LanguageList[0].IsShowSplitOffline = false;
                    LanguageList[0].StrCornerRadius = "5,5,5,5";
                }
                else
                {
                    LanguageList[0].StrCornerRadius = "5,5,0,0";
                    LanguageList[LanguageList.Count - 1].IsShowSplitOffline = false;
                    LanguageList[LanguageList.Count - 1].StrCornerRadius = "0,0,5,5";
                }
            }
            // Same grouping rule for the custom list.
            if (CustomLanguageList != null && CustomLanguageList.Count > 0)
            {
                if (CustomLanguageList.Count == 1)
                {
                    CustomLanguageList[0].IsShowSplitOffline = false;
                    CustomLanguageList[0].StrCornerRadius = "5,5,5,5";
                }
                else
                {
                    CustomLanguageList[0].StrCornerRadius = "5,5,0,0";
                    CustomLanguageList[CustomLanguageList.Count - 1].IsShowSplitOffline = false;
                    CustomLanguageList[CustomLanguageList.Count - 1].StrCornerRadius = "0,0,5,5";
                }
            }
        }

        public override void GoBack()
        {
            // Closes with true; PersonalizationViewModel.OpenLanguage rebuilds its localized
            // captions only when ShowDialog returns true.
            RaiseCloseRequest(true);
        }
    }
    /// <summary>
    /// 语言信息
    /// </summary>
    public class LanguageInfo : ObservableObject
    {
        /// <summary>
        /// Only IsSelected and IsShowSplitOffline raise change notifications. The other properties
        /// are plain auto-properties, set once when ReloadLanguageList builds the row.
        /// </summary>
        private bool _IsSelected;
        /// <summary>
        /// 是否选中当前
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }
        /// <summary>
        /// 语言代码
        /// </summary>
        public string Code { get; set; } = string.Empty;
        /// <summary>
        /// 语言名称
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 语言简称
        /// </summary>
        public string ShortName { get; set; } = string.Empty;
        /// <summary>
        /// 显示分割线
        /// </summary>
        private bool _IsShowSplitOffline = true;
        /// <summary>
        /// Defaults to true so rows show a divider, and ReloadLanguageList turns it off on the last
        /// row of each list.
        /// </summary>
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set => SetProperty(ref _IsShowSplitOffline, value);
        }
        public bool IsCustom { get; set; } = false;
        /// <summary>
        /// 边框圆角样式
        /// </summary>
        public string StrCornerRadius { get; set; } = string.Empty;
        public LanguageInfo() { }
    }
}
