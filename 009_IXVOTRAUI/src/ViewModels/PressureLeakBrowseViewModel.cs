/*
 * Shows the stored per-second pressure points of one test, one page at a time. The constructor
 * keeps the test info and record id, then builds the paging configuration from the test's start
 * and end times, and only then loads the current page. The page count comes from the elapsed
 * seconds between start and end pressure, at one point per second. Each page is read from the
 * point-data table using the id with its hyphens removed. Each point's timestamp is rebuilt as the
 * start time plus its overall index in seconds. Both flip commands wrap around at the first and
 * last page.
 */
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.UI.MasterStyle;
using Framework;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性测试查看窗口视图模型
    /// </summary>
    public class PressureLeakBrowseViewModel: WindowViewModelBase
    {
        /// <summary>
        /// Set only in InitPagingConfig; it is true when the page count is above 3.
        /// </summary>
        private bool _IsGreater3Pages = false;
        
        private PagingConfig _PagingConfig;
        
        private ObservableCollection<PressureLeakPointData> _ItemList;
        
        public ICommand SlideFlipUpCommand { get; private set; }

        public ICommand SlideFlipDownCommand { get; private set; }

        /// <summary>
        /// 测试信息
        /// </summary>
        public PressureLeakTestInfo TestInfo { get; set; }
        
        /// <summary>
        /// 记录Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 分页配置
        /// </summary>
        public PagingConfig PagingConfig
        {
            get => _PagingConfig;
            set => SetProperty(ref _PagingConfig,value);
        }

        /// <summary>
        /// 大于3页
        /// </summary>
        public bool IsGreater3Pages
        {
            get => _IsGreater3Pages;
            set => SetProperty(ref _IsGreater3Pages,value);
        }
        
        /// <summary>
        /// 项列表
        /// </summary>
        public ObservableCollection<PressureLeakPointData> ItemList
        {
            get => _ItemList;
            set=>SetProperty(ref _ItemList,value);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="testInfo"></param>
        /// <param name="id"></param>
        public PressureLeakBrowseViewModel(PressureLeakTestInfo testInfo,string id)
        {
            TestInfo = testInfo;
            Id = id;

            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);

            // InitPagingConfig must run before Refresh, because Refresh reads PageNumber and
            // ItemsCountPerPage from PagingConfig.
            InitPagingConfig();
            Refresh();
        }

        /// <summary>
        /// 前一页
        /// </summary>
        private void SlideFlipUp()
        {
            // From page 1 this wraps to the last page. For example, with 5 pages, flipping up from
            // page 1 shows page 5.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber=PagingConfig.PageCount;
                Refresh();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber -= 1;
                Refresh();
            }
        }

        /// <summary>
        /// 后一页
        /// </summary>
        private void SlideFlipDown()
        {
            // From the last page this wraps back to page 1, so repeated flips cycle through every
            // page.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                Refresh();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber += 1;
                Refresh();
            }
        }

        /// <summary>
        /// 初始化分页配置
        /// </summary>
        private void InitPagingConfig()
        {
            // The callback passed in sets the chosen page number and reloads the list. The paging
            // control uses it to jump straight to a page.
            PagingConfig = new PagingConfig(1, 7, (int pageNumber) =>
            {
                PagingConfig.PageNumber = pageNumber;
                Refresh();
            });
            
            var diff=TestInfo.TestData.EndPressure.DateTime-TestInfo.TestData.StartPressure.DateTime;
            double seconds = diff.TotalSeconds;
            // A test whose end time equals its start time has exactly one point, so it is shown as
            // a single page.
            if (seconds == 0)
            {
                PagingConfig.PageCount = 1;
                PagingConfig.PageNumber = 1;
                IsGreater3Pages = false;
            }
            else
            {
                //注意因为是数组，每秒截取一个值,因此实际需要+1
                PagingConfig.PageCount =(int)System.Math.Ceiling((seconds+1)/ PagingConfig.ItemsCountPerPage);
                // PageCount above is ceiling((seconds + 1) / ItemsCountPerPage). With 7 items per
                // page, a 20-second test holds 21 points and gives 3 pages, so this flag stays
                // false.
                IsGreater3Pages = PagingConfig.PageCount > 3;
                // Keeps the current page within range when the computed count is smaller than the
                // page number.
                if (PagingConfig.PageNumber > PagingConfig.PageCount)
                {
                    PagingConfig.PageNumber = PagingConfig.PageCount;
                }
            }
        }
        
        
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // The page index passed to the query is zero-based, hence PageNumber - 1. The id is
            // queried with its hyphens stripped.
            var list= DBPressureLeakTestPointData.Get(Id.Replace("-", ""),
                PagingConfig.PageNumber - 1, PagingConfig.ItemsCountPerPage);
            // A null or empty result still produces an empty collection, so the view never binds
            // to null.
            if (list== null || list.Count == 0)
            {
                ItemList = new ObservableCollection<PressureLeakPointData>();
            }
            else
            {
                ObservableCollection<PressureLeakPointData> newItemList=new ObservableCollection<PressureLeakPointData>();
                // Index of this page's first point across the whole test. With 7 per page, page 3
                // starts at 14, so item i is timed at start + (14 + i) seconds.
                int startIndex = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
                for (int i = 0; i < list.Count; i++)
                {
                    PressureLeakPointData r = new PressureLeakPointData();
                    r.Value = list[i].Value;
                    TimeSpan timeSpan = TimeSpan.FromSeconds(startIndex + i);
                    r.DateTime = TestInfo.TestData.StartPressure.DateTime.Add(timeSpan);
                    // Each point is formatted against the test data, the same way the summary
                    // points are formatted in PressureLeakTestData.Format.
                    r.Format(TestInfo.TestData);
                    newItemList.Add(r);
                }

                // The finished collection is assigned in one step, so SetProperty raises a single
                // change notification for the whole page.
                ItemList = newItemList;
            }
        }
    }
}
