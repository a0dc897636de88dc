/*
 * Drives the backup list screen. In browse mode it shows the stored backups, and the Restore,
 * Export, Import and Delete commands switch to a selection mode with its own title, where the user
 * ticks items before Confirm carries out the operation. BackupConfigList holds the local backups
 * from BackupHelper. ConfigList is what the view shows: it is the same collection except in import
 * mode, when it holds the backups found on the U disk reported by SystemStatusManager. Confirm
 * runs export, import and delete one name at a time on a worker task behind a modal progress
 * dialog, then refreshes the local list where needed. GoBack leaves a selection mode before it
 * closes the window.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LanguageHelper = Configuration.LanguageHelper;

namespace IXVOTRA.UI.ViewModels
{
    public class BackupRestoreViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 用于区分还原、导出、导入、删除操作
        /// </summary>
        private PasswordRole _Role = PasswordRole.User;
        private string _Title;
        /// <summary>
        /// What the list view binds to. It points at BackupConfigList except during import, when it
        /// holds entries read from the U disk.
        /// </summary>
        private ObservableCollection<BackupConfigInfo> _ConfigList;
        /// <summary>
        /// Local backups, rebuilt by GetBackupConfigList at construction and after import or
        /// delete. Both import limit checks count this list.
        /// </summary>
        private ObservableCollection<BackupConfigInfo> _BackupConfigList;
        /// <summary>
        /// Browse means a click opens a backup. Any other value means clicks toggle IsChecked and
        /// Confirm acts on the checked items.
        /// </summary>
        private BackupConfigOperateMode _BackupConfigOperateMode = BackupConfigOperateMode.Browse;
        /// <summary>
        /// Kept in step with whether every item in ConfigList is checked, by ItemClick and
        /// SetAllCheck.
        /// </summary>
        private bool _IsSelectedAll = false;


        public ICommand RestoreCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand ImportCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ItemClickCommand { get; private set; }
        public ICommand ConfirmCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public ICommand UnselectAllCommand { get; private set; }

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        public ObservableCollection<BackupConfigInfo> ConfigList
        {
            get => _ConfigList;
            set => SetProperty(ref _ConfigList, value);
        }

        public ObservableCollection<BackupConfigInfo> BackupConfigList
        {
            get => _BackupConfigList;
            set => SetProperty(ref _BackupConfigList, value);
        }

        public BackupConfigOperateMode BackupConfigOperateMode
        {
            get => _BackupConfigOperateMode;
            set => SetProperty(ref _BackupConfigOperateMode, value);
        }

        /// <summary>
        /// 是否选择全部
        /// </summary>
        public bool IsSelectedAll
        {
            get => _IsSelectedAll;
            set => SetProperty(ref _IsSelectedAll, value);
        }

        /// <summary>
        /// The role is kept to pass into restore and into the browse window. The list is loaded
        /// last, while the mode is still Browse, so ConfigList gets filled too.
        /// </summary>
        public BackupRestoreViewModel(PasswordRole role)
        {
            _Role = role;
            RestoreCommand = new RelayCommand(Restore);
            ExportCommand = new RelayCommand(Export);
            ImportCommand = new RelayCommand(Import);
            DeleteCommand = new RelayCommand(Delete);
            ItemClickCommand = new RelayCommand<BackupConfigInfo>(ItemClick);
            ConfirmCommand = new RelayCommand(Confirm);
            SelectAllCommand = new RelayCommand(SelectAll);
            UnselectAllCommand = new RelayCommand(UnselectAll);
            LanguageResource resource = LanguageHelper.LanguageResource;
            Title = resource[nameof(ResourceKeyDefine.BackupRestore)].ToString();
            GetBackupConfigList();
        }

        /// <summary>
        /// In a selection mode, Back only returns to browse. ConfigList is pointed back at the
        /// local list first so the check reset below clears those items, then the title and mode
        /// return to their browse values.
        /// </summary>
        public override void GoBack()
        {
            if (BackupConfigOperateMode == BackupConfigOperateMode.Browse)
            {
                base.GoBack();
            }
            else
            {
                ConfigList = BackupConfigList;
                SetAllCheck(false);
                LanguageResource resource = LanguageHelper.LanguageResource;
                Title = resource[nameof(ResourceKeyDefine.BackupRestore)].ToString();
                BackupConfigOperateMode = BackupConfigOperateMode.Browse;
            }
        }

        /// <summary>
        /// 还原
        /// </summary>
        private void Restore()
        {
            // Only switches mode and title. The backup is picked by clicks and restored in
            // Confirm.
            LanguageResource resource = LanguageHelper.LanguageResource;
            Title = resource[nameof(ResourceKeyDefine.Restore)].ToString();
            BackupConfigOperateMode = BackupConfigOperateMode.Restore;
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            Title = resource[nameof(ResourceKeyDefine.Export)].ToString();
            BackupConfigOperateMode = BackupConfigOperateMode.Export;
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void Import()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            // Import is refused outright when the local list has already reached
            // ConfigBackupMaxNumber, and next when no U disk is online.
            if (BackupConfigList.Count >= ConfigDefine.ConfigBackupMaxNumber)
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Import)].ToString(), resource[nameof(ResourceKeyDefine.FileNumberIsFull)].ToString());
                dialog.ShowDialog();
                return;
            }

            if (!SystemStatusManager.Instance.UDiskIsOnline)
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Import)].ToString(), resource[nameof(ResourceKeyDefine.UDiskDoesNotExist)].ToString());
                dialog.ShowDialog();
                return;
            }
            string path = SystemStatusManager.Instance.UDiskDrive;
            var names = BackupHelper.GetBackupNameList(path);
            // A new collection rather than BackupConfigList, so the local list stays intact for
            // the limit check and for GoBack.
            ConfigList = new ObservableCollection<BackupConfigInfo>();
            foreach (var item in names)
            {
                ConfigList.Add(new BackupConfigInfo(item));
            }
            Title = resource[nameof(ResourceKeyDefine.Import)].ToString();
            BackupConfigOperateMode = BackupConfigOperateMode.Import;
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            Title = resource[nameof(ResourceKeyDefine.Delete)].ToString();
            BackupConfigOperateMode = BackupConfigOperateMode.Delete;
        }

        /// <summary>
        /// Browse mode opens the clicked backup. Restore mode keeps at most one item checked.
        /// Export, import and delete allow several checked items and keep IsSelectedAll in step.
        /// </summary>
        private void ItemClick(BackupConfigInfo backupConfigInfo)
        {
            if (BackupConfigOperateMode == BackupConfigOperateMode.Browse)
            {
                // UnZip runs with the same name that ConfigBrowseViewModel joins onto
                // ConfigPath_Backup as its root folder, before that window reads it.
                BackupHelper.UnZip(backupConfigInfo.Name);
                ConfigBrowseWindow configBrowseWindow = new(new ConfigBrowseViewModel(_Role, ConfigType.BackupConfig, backupConfigInfo.Name));
                configBrowseWindow.ShowDialog();
            }
            else if (BackupConfigOperateMode == BackupConfigOperateMode.Restore)
            {
                if (backupConfigInfo.IsChecked)
                {
                    backupConfigInfo.IsChecked = false;
                }
                else
                {
                    // Clearing every item first makes the clicked one the only checked item, so
                    // Confirm restores a single backup.
                    SetAllCheck(false);
                    backupConfigInfo.IsChecked = true;
                }
            }
            else
            {
                if (backupConfigInfo.IsChecked)
                {
                    backupConfigInfo.IsChecked = false;
                    // One unchecked item means not all are selected.
                    SetSelectedAll(false);
                }
                else
                {
                    backupConfigInfo.IsChecked = true;
                    // Example: with three items and two already checked, checking the third leaves
                    // none unchecked, so IsSelectedAll becomes true. If one is still unchecked,
                    // the loop stops at it and the flag is left unchanged.
                    var allChecked = true;
                    foreach (var item in ConfigList)
                    {
                        if (!item.IsChecked)
                        {
                            allChecked = false;
                            break;
                        }
                    }
                    if (allChecked)
                    {
                        SetSelectedAll(true);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects an empty selection. Restore then runs synchronously on the one checked backup;
        /// the other modes build a per-name action and run it over the checked names behind a
        /// progress dialog.
        /// </summary>
        private void Confirm()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            if (GetSelectedCount() == 0)
            {
                InformationDialog dialog = new(Title, resource[nameof(ResourceKeyDefine.SelectedItemIsEmpty)].ToString());
                dialog.ShowDialog();
                return;
            }
            if (BackupConfigOperateMode == BackupConfigOperateMode.Restore)
            {
                // ItemClick keeps only one item checked in restore mode, so this loop yields that
                // item's name.
                string backupName = string.Empty;
                foreach (var item in ConfigList)
                {
                    if (item.IsChecked)
                    {
                        backupName = item.Name;
                    }
                }
                // Only a failed restore is reported to the user.
                bool restoreResult = BackupHelper.Restore(backupName, _Role);
                if (!restoreResult)
                {
                    string text = resource[nameof(ResourceKeyDefine.RestoreConfigFailed)].ToString();
                    InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Restore)].ToString(), text);
                    dialog.ShowDialog();
                }
            }
            else
            {
                List<string> names = new List<string>();
                foreach (var item in ConfigList)
                {
                    if (item.IsChecked)
                    {
                        names.Add(item.Name);
                    }
                }
                if (names.Count == 0)
                {
                    InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Tip)].ToString(), resource[nameof(ResourceKeyDefine.SelectedItemIsEmpty)].ToString());
                    informationDialog.ShowDialog();
                    return;
                }
                // Each mode branch fills these three: the progress text, the action applied to one
                // name, and endAction. endAction runs on the UI thread after the dialog closes and
                // the worker has stopped.
                string doingAction = string.Empty;
                Action<string> operateAction = null;
                /// 以下三种情况要求ProgressBox结束后再执行的操作
                Action endAction = null;
                Task task;
                if (BackupConfigOperateMode == BackupConfigOperateMode.Export)
                {
                    if (!SystemStatusManager.Instance.UDiskIsOnline)
                    {
                        InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Export)].ToString(), resource[nameof(ResourceKeyDefine.UDiskDoesNotExist)].ToString());
                        informationDialog.ShowDialog();
                        return;
                    }
                    string path = SystemStatusManager.Instance.UDiskDrive;
                    // Names whose .MPCConfig file already exists on the drive are collected. If
                    // the user declines the question they are dropped from the batch, and when
                    // none remain the export ends without further dialogs. If the user agrees,
                    // they stay in the batch.
                    List<string> existFileNames = new List<string>();
                    foreach (var name in names)
                    {
                        var filePath = Path.Combine(path, $"{name}.MPCConfig");
                        if (File.Exists(filePath)) existFileNames.Add(name);
                    }
                    if (existFileNames.Count > 0)
                    {
                        var question = string.Format(resource[nameof(ResourceKeyDefine.FileExistTip)], string.Join("、", existFileNames.ToArray()));
                        QuestionDialog questionDialog = new(resource[nameof(ResourceKeyDefine.Tip)], question);
                        if (!questionDialog.ShowDialog().Value)
                        {
                            names.RemoveAll(p => existFileNames.Contains(p));
                            if (names.Count == 0) return;
                        }
                    }
                    doingAction = resource[nameof(ResourceKeyDefine.Exporting)].ToString();
                    operateAction = (name) =>
                    {

                        BackupHelper.Export(name, path);
                    };
                    // Export leaves the local list unchanged, so nothing is reloaded afterwards.
                    endAction = () => { };
                }
                else if (BackupConfigOperateMode == BackupConfigOperateMode.Import)
                {
                    // Checked against the local count, not ConfigList. Example: with a limit of 20
                    // and 18 local backups, three checked items make 21 and are refused, while two
                    // make exactly 20 and pass.
                    if (GetSelectedCount() + BackupConfigList.Count > ConfigDefine.ConfigBackupMaxNumber)
                    {
                        InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Import)].ToString(), resource[nameof(ResourceKeyDefine.TooManyItemsSelected)].ToString());
                        informationDialog.ShowDialog();
                        return;
                    }
                    if (!SystemStatusManager.Instance.UDiskIsOnline)
                    {
                        InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Import)].ToString(), resource[nameof(ResourceKeyDefine.UDiskDoesNotExist)].ToString());
                        informationDialog.ShowDialog();
                        return;
                    }
                    string path = SystemStatusManager.Instance.UDiskDrive;
                    List<string> existFileNames = new List<string>();
                    foreach (var name in names)
                    {
                        // Unlike export, clashes are looked for in ConfigPath_Backup rather than
                        // on the drive.
                        var filePath = Path.Combine(ConfigDefine.ConfigPath_Backup, $"{name}.MPCConfig");
                        if (File.Exists(filePath)) existFileNames.Add(name);
                    }
                    if (existFileNames.Count > 0)
                    {
                        var question = string.Format(resource[nameof(ResourceKeyDefine.FileExistTip)], string.Join("、", existFileNames.ToArray()));
                        QuestionDialog questionDialog = new(resource[nameof(ResourceKeyDefine.Tip)], question);
                        if (!questionDialog.ShowDialog().Value)
                        {
                            names.RemoveAll(p => existFileNames.Contains(p));
                            if (names.Count == 0)
                            {
                                return;
                            }
                        }
                    }
                    doingAction = resource[nameof(ResourceKeyDefine.Importing)].ToString();
                    operateAction = (name) =>
                    {
                        BackupHelper.Import(name, path);
                    };
                    // Reloads the local list. ConfigList keeps showing the U disk entries, because
                    // GetBackupConfigList leaves it alone while the mode is Import.
                    endAction = () =>
                    {
                        GetBackupConfigList();
                    };
                }
                else if (BackupConfigOperateMode == BackupConfigOperateMode.Delete)
                {
                    // Delete asks no further question here; the checked names go straight to the
                    // worker.
                    doingAction = resource[nameof(ResourceKeyDefine.Deleting)].ToString();
                    operateAction = (name) =>
                    {
                        BackupHelper.Delete(name);
                    };
                    endAction = () =>
                    {
                        GetBackupConfigList();
                    };
                }

                // The total shown is the count after any declined names were removed.
                ProgressDialog dialog = new ProgressDialog(Title, doingAction, names.Count);
                CancellationTokenSource _CancellationTokenSource = new CancellationTokenSource();
                // Each file is handled on a worker task while the modal progress dialog runs on
                // the UI thread. Updates are posted with BeginInvoke so the worker never waits on
                // the UI thread; the index and name are copied before each update is posted.
                task = new Task(() =>
                {
                    // Cancellation is tested only after each name's action returns, so the name in
                    // progress is always finished. The counter sent to the dialog starts at 1.
                    for (int i = 0; i < names.Count; i++)
                    {
                        int currentNumber = i + 1;
                        string currentName = names[i];
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            dialog.CurrentNumber = currentNumber;
                            dialog.Name = currentName;
                        }));
                        operateAction?.Invoke(names[i]);
                        if (_CancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                    }

                    // After a cancel, SetCompleted is not posted, so the dialog is never marked
                    // complete.
                    if (_CancellationTokenSource.IsCancellationRequested) return;

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dialog.SetCompleted();
                    }));
                }, _CancellationTokenSource.Token);
                task.Start();
                // Blocks here on the UI thread while the worker runs.
                var dialogResult = dialog.ShowDialog();
                if (dialogResult.HasValue)
                {
                    // A false result requests cancellation. Wait then holds the UI thread until
                    // the current name finishes, and only then does endAction refresh the list. A
                    // null result skips all three steps.
                    if (!dialogResult.Value) _CancellationTokenSource.Cancel();
                    task.Wait();
                    endAction?.Invoke();
                }
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            SetAllCheck(true);
        }

        /// <summary>
        /// 取消全选
        /// </summary>
        private void UnselectAll()
        {
            SetAllCheck(false);
        }

        private void GetBackupConfigList()
        {
            // Builds a fresh collection from BackupHelper's local names, so bindings see a
            // property change rather than item edits.
            var names = BackupHelper.GetBackupNameList();
            BackupConfigList = new ObservableCollection<BackupConfigInfo>();
            foreach (var item in names)
            {
                BackupConfigList.Add(new BackupConfigInfo(item));
            }
            // In import mode ConfigList holds the U disk entries and must not be swapped for the
            // local list.
            if (BackupConfigOperateMode != BackupConfigOperateMode.Import) ConfigList = BackupConfigList;
        }

        private void SetAllCheck(bool isChecked)
        {
            // Acts on whichever list ConfigList currently holds, then sets IsSelectedAll to the
            // same value.
            foreach (var item in ConfigList)
            {
                item.IsChecked = isChecked;
            }
            SetSelectedAll(isChecked);
        }

        private void SetSelectedAll(bool isSelectedAll)
        {
            IsSelectedAll = isSelectedAll;
        }

        private int GetSelectedCount()
        {
            // Counts checked entries in ConfigList. Confirm uses it for the empty-selection check
            // and the import limit.
            int selectedCount = 0;
            foreach (var item in ConfigList)
            {
                if (item.IsChecked) selectedCount++;
            }
            return selectedCount;
        }
    }
}
