/*
 * Shows the available communication protocols as a paged list of 15 rows and applies the one the
 * user taps. The constructor loads all protocols once into protocolInfos and works out which page
 * holds the currently selected protocol. RefreshData then copies the list into AllDatas, computes
 * the page count and fills ShowDatas with the current page. Paging comes from the PagingConfig
 * callback or the slide commands, each of which changes PageNumber and calls RefreshShowDataList.
 * A successful selection closes the window; a failed one leaves it open with an error dialog.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 通讯协议 ViewModel
    /// </summary>
    public class CommunicationProtocolViewModel : WindowViewModelMainBase
    {
        #region Field

        /// <summary>
        /// 缓存数据
        /// </summary>
        List<ProtocolInfo> protocolInfos;

        /// <summary>
        /// 总数据
        /// </summary>
        private ObservableCollection<ProtocolInfo> _AllDatas;

        /// <summary>
        /// 显示的数据
        /// </summary>
        private ObservableCollection<ProtocolInfo> _ShowDatas;

        /// <summary>
        /// 页数
        /// </summary>
        private PagingConfig _PagingConfig;

        #endregion Field

        #region Property

        /// <summary>
        /// 总数据
        /// </summary>
        public ObservableCollection<ProtocolInfo> AllDatas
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

        /// <summary>
        /// 显示的数据
        /// </summary>
        public ObservableCollection<ProtocolInfo> ShowDatas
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

        /// <summary>
        /// 页数
        /// </summary>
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

        /// <summary>
        /// 单击命令
        /// </summary>
        public IRelayCommand ClickCommand { get; private set; }

        /// <summary>
        /// 上滑命令
        /// </summary>
        public IRelayCommand SlideFlipUpCommand { get; private set; }

        /// <summary>
        /// 下滑命令
        /// </summary>
        public IRelayCommand SlideFlipDownCommand { get; private set; }

        #endregion Property

        #region Constructor

        /// <summary>
        /// 构造
        /// </summary>
        public CommunicationProtocolViewModel()
        {
            ClickCommand = new RelayCommand<ProtocolInfo>(Click);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            RefreshThemeAction = RefreshTheme;
            //初始化数据
            int selectIndex = 0;
            // selectIndex is passed by reference and stays 0 when no protocol matches the current
            // selection, so the first page is shown.
            protocolInfos = InitData(ref selectIndex);
            //计算选中项所在页
            int pageNumber = (selectIndex / 15) + 1;
            // Page numbers are one-based. With 15 rows per page, a selection at index 20 gives 20
            // / 15 + 1 = 2, and index 14 stays on page 1. The callback stores the page chosen in
            // the pager and redraws that page.
            PagingConfig = new PagingConfig(pageNumber, 15, (pageIndex) =>
            {
                PagingConfig.PageNumber = pageIndex;
                RefreshShowDataList();
            });
            //刷新数据
            RefreshData(protocolInfos);
        }

        #endregion Constructor

        #region Method

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        private List<ProtocolInfo> InitData(ref int selectIndex)
        {
            var list = new List<ProtocolInfo>();
            var commuProtocolList = CommunicationAPI.GetCommunicationProtocolList();
            // A null reply, or a reply without a protocol list, is logged and yields an empty
            // list, which later gives zero pages.
            if (commuProtocolList == null || commuProtocolList.ProtocolList == null)
            {
                LogHelper.Warn("CommonAPI.GetCommunicationProtocolList Error");
                return list;
            }
            for (int i = 0; i < commuProtocolList.ProtocolList.Count; i++)
            {
                list.Add(new ProtocolInfo
                {
                    Name = commuProtocolList.ProtocolList[i],
                    Content = GetItemContent(commuProtocolList.ProtocolList[i]),
                    IsChecked = string.Equals(commuProtocolList.Selected, commuProtocolList.ProtocolList[i]) ? true : false,
                    Color = GetItemColor()
                });
                // Exactly one item is added per loop pass, so list[i] is the item just added. If
                // several names equal the selected one, the last match sets selectIndex.
                if (list[i].IsChecked)
                    selectIndex = i;
            }
            return list;
        }

        /// <summary>
        /// 获取项内容
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetItemContent(string name)
        {
            // Returns the name unchanged, so a row's content text equals its protocol name.
            return name;
        }

        /// <summary>
        /// 获取项颜色
        /// </summary>
        public string GetItemColor()
        {
            // The Dark theme gets its own text color; Light and any other theme value share the
            // default.
            string color = "#333333";
            switch (UserConfig.Instance.Theme)
            {
                case ThemeType.Light:
                    color = "#333333";
                    break;
                case ThemeType.Dark:
                    color = "#F7F7F7";
                    break;
                default:
                    color = "#333333";
                    break;
            }
            return color;
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshShowDataList()
        {
            var list = new List<ProtocolInfo>();
            // start is inclusive and end is exclusive: page 2 with 15 rows per page keeps indices
            // 15 through 29.
            int start = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int end = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < AllDatas.Count; i++)
            {
                if (start <= i && i < end)
                {
                    list.Add(AllDatas[i]);
                }
            }
            // A new collection is assigned rather than edited, so SetProperty tells the view that
            // ShowDatas changed.
            ShowDatas = new ObservableCollection<ProtocolInfo>(list);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshData(List<ProtocolInfo> protocolInfoList)
        {
            // The new collection holds the same ProtocolInfo instances as the list, so a later
            // change to an item's Color shows in both AllDatas and ShowDatas.
            AllDatas = new ObservableCollection<ProtocolInfo>(protocolInfoList);
            // The count is rounded up so a partial last page counts: 31 items at 15 per page give
            // 3 pages, and no items give 0.
            PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / (double)PagingConfig.ItemsCountPerPage);
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                // Pulls the page back when it lies past the end. With zero pages this sets
                // PageNumber to 0, and RefreshShowDataList then selects nothing.
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            RefreshShowDataList();
        }

        /// <summary>
        /// 项单击事件
        /// </summary>
        /// <param name="protocolInfo">当前项</param>
        private void Click(ProtocolInfo protocolInfo)
        {
            var languageResource = LanguageHelper.LanguageResource;
            // The protocol is identified by its Name. The list is not reloaded here, so IsChecked
            // on the rows does not change after a tap.
            var result = CommunicationAPI.SetCommunicationProtocol(protocolInfo.Name);
            if (!result)
            {
                var dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new List<string>()
                    {
                        languageResource["Setting"],
                        languageResource["Failed"]
                    }), false);
                dialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
            
        }

        /// <summary>
        /// 向上翻页
        /// </summary>
        private void SlideFlipUp()
        {
            // Going up from page 1 wraps to the last page; every other page steps back by one.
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
        /// 向下翻页
        /// </summary>
        private void SlideFlipDown()
        {
            // Going down from the last page wraps to page 1; every earlier page steps forward by
            // one.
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
        /// 刷新皮肤
        /// </summary>
        private void RefreshTheme()
        {
            // Uses the same color mapping as GetItemColor. Because each row raises PropertyChanged
            // for Color, visible rows repaint without rebuilding ShowDatas.
            foreach (var item in AllDatas)
            {
                switch (UserConfig.Instance.Theme)
                {
                    case ThemeType.Light:
                        item.Color = "#333333";
                        break;
                    case ThemeType.Dark:
                        item.Color = "#F7F7F7";
                        break;
                    default:
                        item.Color = "#333333";
                        break;
                }
            }
        }
        #endregion Method
    }
}
