/*
 * Item model for one settings tile. Tag, Name and IsChecked raise change notification through
 * ObservableObject, while Icon, SettingPageCommand and CommandParameter are plain properties set
 * when the tile is built. The menu view models switch on SettingPageCommand to decide which window
 * a click opens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public class ShowSetting : ObservableObject
    {

        /// <summary>
        /// Each instance starts with its own two-element array. Replacing the array through Tag
        /// notifies bindings; changing its elements in place does not.
        /// </summary>
        string[] _Tag = { "-1", "0" };
        /// <summary>
        /// 同时出现控件的对应标识
        /// </summary>
        public string[] Tag
        {
            get { return _Tag; }
            set
            {
                SetProperty(ref _Tag, value, nameof(Tag));
            }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        string _Name = string.Empty;
        public string Name
        {
            get { return _Name; }
            set
            {
                SetProperty(ref _Name, value, nameof(Name));
            }
        }

        bool _IsChecked;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                SetProperty(ref _IsChecked, value, nameof(IsChecked));
            }
        }

        /// <summary>
        /// 命令
        /// </summary>
        public SettingPageCommand SettingPageCommand { get; set; }

        /// <summary>
        /// 命令携带的参数
        /// </summary>
        public object CommandParameter { get; set; }



    }
}
