/*
 * Shows system warnings built from diagnoses. On confirmation it opens a pressure relief dialog
 * without waiting for it, then reports every listed exception code to SystemAPI as ignored. Cancel
 * is overridden to do only that reporting, and Confirm reaches it after showing the new dialog.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Framework
{
    /// <summary>
    /// 系统重要警告弹窗ViewModel
    /// </summary>
    public class SystemImportentWarningDialogViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// 重要警告信息集合
        /// </summary>
        public ObservableCollection<SystemWarningInfo> WarningInfoList
        {
            get { return _WarningInfoList; }
            set { SetProperty(ref _WarningInfoList, value); }
        }

        private ObservableCollection<SystemWarningInfo> _WarningInfoList = new ObservableCollection<SystemWarningInfo>();

        /// <summary>
        /// 是否为重要的警告
        /// </summary>
        public bool IsImportentWarning
        {
            get { return _IsImportentWarning; }
            set { SetProperty(ref _IsImportentWarning, value); }
        }
        private bool _IsImportentWarning = false;

        /// <summary>
        /// 命令：确认
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }

        public SystemImportentWarningDialogViewModel()
        {
            ConfirmCommand = new RelayCommand(Confirm);
        }

        /// <summary>
        /// 加载系统警告信息
        /// </summary>
        /// <param name="nngDiagnoses"></param>
        /// <param name="isImportent">是否为重要的警告</param>
        public void LoadSystemWarningInfos(List<NngDiagnosis> nngDiagnoses, bool isImportent = false)
        {
            // Rebuilds the list in diagnosis order, one converted entry per item. An empty input
            // leaves the list empty; a null input throws after the flag is set and the list
            // cleared.
            IsImportentWarning = isImportent;
            WarningInfoList.Clear();
            for (int i = 0; i < nngDiagnoses.Count; i++)
            {
                WarningInfoList.Add(NngMutualInfoHelper.GetSystemWarningInfo(nngDiagnoses[i]));
            }
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void Confirm()
        {
            // Show does not block, so Cancel runs at once while the relief dialog is still open.
            var dialog = new PressureReliefDialog();
            dialog.Show();
            Cancel();
        }
        protected override void Cancel()
        {
            // Codes are gathered in list order and sent as they are, duplicates included. An empty
            // list sends an empty code list.
            List<int> ignoreCodes = new List<int>();
            for (int i = 0; i < WarningInfoList.Count; i++)
            {
                ignoreCodes.Add(WarningInfoList[i].ExceptionCode);
            }
            SystemAPI.SetIgnoreDiagnosisCode(ignoreCodes);
        }
    }
}
