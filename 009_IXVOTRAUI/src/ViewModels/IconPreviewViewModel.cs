/*
 * Loads two WPF resource dictionaries, the light and dark icon themes, by pack URI and merges
 * their entries by key into one observable list for the icon preview window. The constructor calls
 * InitializeDrawingImageVMs, which hands both paths to the static factory on the nested
 * ResourceDisplayViewModel. The order of the paths fixes the slot order in each item's SourceList:
 * slot 0 holds the light value and slot 1 the dark value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class IconPreviewViewModel : MasterStyle.WindowViewModelBase
    {
        #region 属性
        private ObservableCollection<ResourceDisplayViewModel> _DrawingImageVMs;
        /// <summary>
        /// UI上的预览结果
        /// </summary>
        public ObservableCollection<ResourceDisplayViewModel> DrawingImageVMs
        {
            get => _DrawingImageVMs;
            set => SetProperty(ref _DrawingImageVMs, value);
        }

        #endregion

        #region 生命周期函数

        public IconPreviewViewModel()
        {
            InitializeDrawingImageVMs();
        }

        #endregion

        #region 私有函数
        /// <summary>
        /// 拿到DrawingImage数组
        /// </summary>
        private void InitializeDrawingImageVMs()
        {
            string lightModeSourcePath = "pack://application:,,,/IconPacks;component/Themes/SVGIcons.Light.xaml";
            string darkModeSourcePath = "pack://application:,,,/IconPacks;component/Themes/SVGIcons.Dark.xaml";
            // This assigns the backing field directly, so no PropertyChanged is raised. It runs
            // from the constructor. Swapping the two arguments would swap which theme sits in slot
            // 0.
            _DrawingImageVMs = ResourceDisplayViewModel.CreateResourceDisplayViewModel(lightModeSourcePath,darkModeSourcePath);
        }
        #endregion

        /// <summary>
        /// One resource key together with its value from each source file, indexed in the same
        /// order as the paths given to the factory.
        /// </summary>
        public class ResourceDisplayViewModel : ObservableObject
        {
            #region 静态方法
            /// <summary>
            /// 拿到不同资源文件的相同key对应的值
            /// </summary>
            /// <param name="sourcePaths">文件路径列表</param>
            public static ObservableCollection<ResourceDisplayViewModel> CreateResourceDisplayViewModel(params string[] sourcePaths)
            {
                // For each path i, the factory loads the dictionary and finds or creates the item
                // for every key. The value is stored at slot i. A key missing from a file leaves
                // null in that slot. For example, a key found only in the dark file gives
                // SourceList = [null, value].
                ObservableCollection<ResourceDisplayViewModel> rdvms = new ObservableCollection<ResourceDisplayViewModel>();
                for (int i = 0; i < sourcePaths.Length; i++)
                {
                    ResourceDictionary resource;
                    resource = new ResourceDictionary();
                    // Setting Source loads the XAML at once. A bad URI or a missing resource
                    // throws here and ends the whole build.
                    resource.Source = new Uri(sourcePaths[i]);
                    foreach (var item in resource)
                    {
                        if (item is DictionaryEntry dekv)
                        {
                            // Keys are matched by their ToString text with a linear search. Two
                            // keys of different types that print the same text merge into one
                            // item.
                            ResourceDisplayViewModel rdvm = rdvms.FirstOrDefault(t => t.Key == dekv.Key.ToString());
                            if (rdvm == null)
                            {
                                rdvm = new ResourceDisplayViewModel()
                                {
                                    Key = dekv.Key.ToString(),
                                    SourceList = new object[sourcePaths.Length]
                                };
                                rdvms.Add(rdvm);
                            }
                            rdvm.SourceList[i] = dekv.Value;
                        }
                    }
                }
                return rdvms;
            }
            #endregion

            #region 属性
            private string _Key;
            public string Key
            {
                get => _Key;
                set => SetProperty(ref _Key, value);
            }
            private object[] _SourceList;
            public object[] SourceList
            {
                get => _SourceList;
                set => SetProperty(ref _SourceList, value);
            }
            #endregion
        }
    }
}
