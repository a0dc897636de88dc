/*
 * Shows a finished pressure-switch test and lets the user switch between a data table and a chart,
 * save, restart or go back. Save opens the save-info dialog on the same TestInfo. Only when that
 * dialog returns true does it set IsSaved and close with a true result. Restart also closes with
 * true but leaves IsSaved false, so an opener can tell the two apart by checking IsSaved. GoBack
 * and Restart both ask the user to confirm discarding the data first.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.UI.MasterStyle;
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemesBase = MaterialDesignThemes.Wpf;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 压力开关测试结果界面的视图模型
    /// </summary>
    public class PressureSwitchResultInfoViewModel : WindowViewModelBase
    {
        #region private field

        public ICommand ShowDataCommand { get; private set; }
        public ICommand ShowChartCommand { get; private set; }
        public ICommand RestartCommand { get; private set; }

        #endregion

        #region property

        public PressureSwitchTestInfo TestInfo { get; set; }

        public bool IsShowData
        {
            get { return _IsShowData; }
            set { SetProperty<bool>(ref _IsShowData, value, nameof(IsShowData)); }
        }
        /// <summary>
        /// False by default, so the chart is the first view shown.
        /// </summary>
        public bool _IsShowData = false;

        /// <summary>
        /// Only Save sets this, which distinguishes a saved close from a restart close.
        /// </summary>
        public bool IsSaved { get; set; } = false;

        #endregion

        #region action

        public PressureSwitchResultInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            TestInfo = testInfo;
            ShowDataCommand = new RelayCommand(ShowData);
            ShowChartCommand = new RelayCommand(ShowChart);
            RestartCommand = new RelayCommand(Restart);
        }

        #region private method

        /// <summary>
        /// 返回上一界面
        /// </summary>
        public override void GoBack()
        {
            LanguageResource Lan = LanguageHelper.LanguageResource;
            QuestionDialog questionDialog = new QuestionDialog(Lan["Tip"], Lan["DiscardDataTip"]);
            bool? result = questionDialog.ShowDialog();

            // A null or false result, meaning the dialog was dismissed or declined, keeps this
            // window open.
            if (result == true && result.Value)
            {
                // Base navigation runs only after the user agrees to discard the data.
                base.GoBack();
            }
        }

        public override void Save()
        {
            var viewModel = new PressureSwitchSaveInfoViewModel(TestInfo);
            var window = new PressureSwitchSaveInfoWindow(viewModel);
            bool? result = window.ShowDialog();
            // Saving counts only when the save dialog itself is confirmed; cancelling it leaves
            // this window open and IsSaved false.
            if (result == true && (bool)result)
            {
                IsSaved = true;
                RaiseCloseRequest(true);
            }
        }
        /// <summary>
        /// 显示数据表格
        /// </summary>
        private void ShowData()
        {
            // True shows the data table; ShowChart sets it back to false.
            this.IsShowData = true;
        }

        /// <summary>
        /// 显示曲线图
        /// </summary>
        private void ShowChart()
        {
            this.IsShowData = false;
        }

        /// <summary>
        /// 重新测试开关压力
        /// </summary>
        private void Restart()
        {
            LanguageResource Lan = LanguageHelper.LanguageResource;
            QuestionDialog questionDialog = new QuestionDialog(Lan["Tip"], Lan["DiscardDataTip"]);
            bool? result = questionDialog.ShowDialog();
            if (result == true && result.Value)
            {
                // This closes with true just as Save does, but IsSaved stays false.
                RaiseCloseRequest(true);
            }
        }
        #endregion
        #endregion
    }
}
