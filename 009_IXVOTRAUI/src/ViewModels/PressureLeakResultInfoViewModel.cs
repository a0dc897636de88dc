/*
 * Backs the window that shows a finished test's result. IsShowData switches between the data view
 * and the chart view. GoBack and Restart each ask for confirmation with the discard-data prompt.
 * After confirmation, GoBack falls through to the base navigation, while Restart closes the window
 * with true. Save opens the save-info window and, if that is confirmed, sets IsSaved and also
 * closes with true. IsSaved is therefore what tells a saved close apart from a restart.
 */
using Configuration;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.UI.MasterStyle;
using Framework;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性压力测试结果窗口视图模型
    /// </summary>
    public class PressureLeakResultInfoViewModel: WindowViewModelBase
    {
        public ICommand ShowDataCommand { get; private set; }

        public ICommand ShowChartCommand { get; private set; }

        public ICommand RestartCommand { get; private set; }

        public PressureLeakTestInfo TestInfo { get; set; }
        
        /// <summary>
        /// Becomes true only after a confirmed save. Save and Restart both close with true, so
        /// callers need this flag to tell them apart.
        /// </summary>
        public bool IsSaved { get; set; } = false;

        public bool _IsShowData = false;
        public bool IsShowData
        {
            get => _IsShowData;
            set => SetProperty(ref _IsShowData,value);
        }

        public PressureLeakResultInfoViewModel(PressureLeakTestInfo testInfo)
        {
            TestInfo = testInfo;
            
            ShowDataCommand = new RelayCommand(ShowData);
            ShowChartCommand = new RelayCommand(ShowChart);
            RestartCommand = new RelayCommand(Restart);
        }

        public override void GoBack()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            QuestionDialog questionDialog =
                new QuestionDialog(language["Tip"], language["DiscardDataTip"], "", "");
            var dialogResult = questionDialog.ShowDialog();
            // A cancelled or dismissed prompt (null or false) keeps the window and its data as
            // they are.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                base.GoBack();
            }
        }

        public override void Save()
        {
            PressureLeakSaveInfoViewModel vm = new PressureLeakSaveInfoViewModel(TestInfo);
            PressureLeakSaveInfoWindow window = new PressureLeakSaveInfoWindow(vm);
            var dialogResult = window.ShowDialog();
            // The window closes only when the save dialog returns true. If that dialog is
            // cancelled, the unsaved result stays on screen.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                IsSaved = true;
                RaiseCloseRequest(true);
            }
        }

        private void ShowData()
        {
            IsShowData = true;
        }

        private void ShowChart()
        {
            IsShowData = false;
        }

        private void Restart()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            QuestionDialog questionDialog = new QuestionDialog(language["Tip"], 
                language["DiscardDataTip"], "","");
            var dialogResult = questionDialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Closes with the same true result as Save but leaves IsSaved false.
                RaiseCloseRequest(true);
            }
        }
    }
}
