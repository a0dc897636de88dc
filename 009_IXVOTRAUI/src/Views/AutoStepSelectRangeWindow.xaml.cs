/*
 * Code-behind for a range picker that lists auto-step ranges grouped under menu items and lets the
 * user choose one range and a range selection mode. MenuItemList supplies the groups, and each
 * range carries a string CommandParameter. SelectItemCommand receives that string, checks the
 * matching range, unchecks all the others, and copies the matching range's index and text into
 * CurrentSelectRange. EditRangeSelectionModeCommand parses a mode name into
 * CurrentRangeSelectionMode. Both commands live on the window rather than on the
 * AutoStepSelectRangeViewModel that the constructor creates.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// AutoStepSelectRangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoStepSelectRangeWindow : SettingWindow
    {
        /// <summary>
        /// 自动步进量程项
        /// </summary>
        public static readonly DependencyProperty MenuItemListProperty =
            DependencyProperty.Register("MenuItemList", typeof(ObservableCollection<ModuleMenuItem>), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(new ObservableCollection<ModuleMenuItem>()));

        /// <summary>
        /// 自动步进量程项
        /// </summary>
        public ObservableCollection<ModuleMenuItem> MenuItemList
        {
            get { return (ObservableCollection<ModuleMenuItem>)GetValue(MenuItemListProperty); }
            set { SetValue(MenuItemListProperty, value); }
        }

        /// <summary>
        /// 当前选择项
        /// </summary>
        public StepRangeInfo CurrentSelectRange;

        /// <summary>
        /// 范围选择模式
        /// </summary>
        public RangeSelectionMode CurrentRangeSelectionMode
        {
            // The stored value is cast back from object, so it is only ever a RangeSelectionMode;
            // if nothing has set it, the getter returns the enum's default.
            get { return (RangeSelectionMode)GetValue(CurrentRangeSelectionModeProperty); }
            set { SetValue(CurrentRangeSelectionModeProperty, value); }
        }

        /// <summary>
        /// 范围选择模式
        /// </summary>
        public static readonly DependencyProperty CurrentRangeSelectionModeProperty =
            DependencyProperty.Register("CurrentRangeSelectionMode", typeof(RangeSelectionMode), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(default(RangeSelectionMode)));

        /// <summary>
        /// 选择选择项命令
        /// </summary>
        public ICommand SelectItemCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 编辑范围选择模式命令
        /// </summary>
        public ICommand EditRangeSelectionModeCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AutoStepSelectRangeWindow() : base(false)
        {
            InitializeComponent();

            // Both commands take their parameter as a string, so the range index and the mode name
            // reach the handlers as text.
            SelectItemCommand = new RelayCommand<string>(SelectItem);
            EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
            _ViewModel = new AutoStepSelectRangeViewModel();
        }

        /// <summary>
        /// 选择选择项
        /// </summary>
        /// <param name="tagIndex"></param>
        private void SelectItem(string tagIndex)
        {
            // The tag is parsed before the loop, so a non-numeric or null tag throws before any
            // IsChecked flag changes.
            var index = int.Parse(tagIndex);
            // Every range in every group is visited, so a selection in one group also clears
            // checks left in the other groups.
            foreach (var item in MenuItemList)
            {
                foreach (var range in item.RangeList)
                {
                    // This is an exact string comparison against the raw tag, not the parsed
                    // number, so a tag of "03" sets RangeIndex to 3 but only matches a
                    // CommandParameter of "03". With ranges whose parameters are "1", "3" and "5",
                    // a tag of "3" checks only the middle range.
                    if (string.Equals(range.CommandParameter, tagIndex))
                    {
                        range.IsChecked = true;
                        // If several ranges share the same parameter, all of them are checked, and
                        // the last one visited decides RangeText.
                        CurrentSelectRange.RangeIndex = index;
                        CurrentSelectRange.RangeText = range.Range;
                    }
                    else
                    {
                        range.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// 编辑范围选择模式
        /// </summary>
        /// <param name="strMode"></param>
        private void EditRangeSelectionMode(string strMode)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name; a
            // numeric string is also accepted and converted to that enum value.
            var mode = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
            CurrentRangeSelectionMode = mode;
        }
    }
}
