/*
 * Shows a chosen pressure switch test in a dialog with four pages, whose paging commands wrap
 * around at both ends. The start test command only closes the dialog with a true result, and the
 * caller decides what happens next.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchTestInfoViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 测试信息
        /// </summary>
        public PressureSwitchTestInfo TestInfo { get; set; }

        private PagingConfig _PagingConfig;
        /// <summary>
        /// 分页属性
        /// </summary>
        public PagingConfig PagingConfig { get => _PagingConfig; set => SetProperty(ref _PagingConfig, value); }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand StartTestCommand { get; private set; }

        /// <summary>
        /// 上翻页
        /// </summary>
        public ICommand SlideFlipUpCommand { get; private set; }

        /// <summary>
        /// 下翻页
        /// </summary>
        public ICommand SlideFlipDownCommand { get; private set; }

        public PressureSwitchTestInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            TestInfo = testInfo;

            StartTestCommand = new RelayCommand(StartTest);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);

            // The page callback only records the chosen page, with no reload. The page count is
            // fixed at 4, whatever the test contains.
            PagingConfig = new PagingConfig(1, 1, (pageNumber) =>
            {
                PagingConfig.PageNumber = pageNumber;
            });
            PagingConfig.PageCount = 4;
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        private void StartTest()
        {
            RaiseCloseRequest(true);
        }

        /// <summary>
        /// 上翻页
        /// </summary>
        private void SlideFlipUp()
        {
            // Going up from page 1 wraps to the last page: with 4 pages, 1 goes to 4.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber -= 1;
            }
        }

        /// <summary>
        /// 下翻页
        /// </summary>
        private void SlideFlipDown()
        {
            // Going down from the last page wraps to page 1: with 4 pages, 4 goes to 1.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber += 1;
            }
        }
    }
}
