/*
 * Builds a role-dependent list of system log entries and opens the system operation log window. An
 * Engineer sees three entries and any other role sees only the operation log. Only the
 * "SystemOperationLog" parameter has an action in Click, so the two overpressure entries do
 * nothing when pressed.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemLogViewModel : WindowViewModelBase
    {
        #region dependency properity
        private NngCalibrationRole _Role;

        #endregion

        public ICommand ClickCommand { get; private set; }

        #region 属性
        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();
        /// <summary>
        /// 显示部分的设置项
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get => _SystemShowSettings;
            set => SetProperty(ref _SystemShowSettings, value);
        }
        #endregion

        public SystemLogViewModel(NngCalibrationRole role) : base()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            _Role = role;
            RefreshShowContent();
        }

        #region private function
        /// <summary>
        /// 刷新显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            var res = LanguageHelper.LanguageResource;
            // The list is cleared before refilling, so calling this again does not duplicate
            // entries.
            if (SystemShowSettings.Count > 0) SystemShowSettings.Clear();
            if(_Role== NngCalibrationRole.Engineer)
            {
                SystemShowSettings.Add(new ShowSetting() { Name = res["SystemOperationLog"], CommandParameter = "SystemOperationLog" });
                // These names are literal text rather than language resource lookups.
                SystemShowSettings.Add(new ShowSetting() { Name = "Overpressure_PML", CommandParameter = "Overpressure_PML" });
                SystemShowSettings.Add(new ShowSetting() { Name = "Overpressure_PMH", CommandParameter = "Overpressure_PMH" });
            }
            else
            {
                SystemShowSettings.Add(new ShowSetting() { Name = res["SystemOperationLog"], CommandParameter = "SystemOperationLog" });
            }
        }

        /// <summary>
        /// Expects a non-null item, because obj.CommandParameter is read directly. Unmatched
        /// parameters fall through with no action.
        /// </summary>
        private void Click(ShowSetting? obj)
        {
            switch (obj.CommandParameter)
            {
                case "SystemOperationLog":
                    OpenSystemOperationLog();
                    break;
            }
        }

        /// <summary>
        /// 打开系统操作日志
        /// </summary>
        private void OpenSystemOperationLog()
        {
            // Only the Engineer branch passes the role on and calls GetDiagnosisInfoList before
            // showing the window. The other branch sets only the title and the log flag.
            if(_Role==NngCalibrationRole.Engineer)
            {
                var window = new HistoricalNotificationsWindow();
                (window._ViewModel as HistoricalNotificationsViewModel).Title = LanguageHelper.LanguageResource["SystemOperationLog"];
                (window._ViewModel as HistoricalNotificationsViewModel)._Role = _Role;
                (window._ViewModel as HistoricalNotificationsViewModel)._IsSystemOperationLog = true;
                (window._ViewModel as HistoricalNotificationsViewModel).GetDiagnosisInfoList();
                window.ShowDialog();
            }
            else
            {
                var window = new HistoricalNotificationsWindow();
                (window._ViewModel as HistoricalNotificationsViewModel).Title = LanguageHelper.LanguageResource["SystemOperationLog"];
                (window._ViewModel as HistoricalNotificationsViewModel)._IsSystemOperationLog = true;
                window.ShowDialog();
            }
        }
        #endregion
    }
}
