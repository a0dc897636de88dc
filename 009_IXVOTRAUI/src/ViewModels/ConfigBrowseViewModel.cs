/*
 * Browses a configuration tree as a folder list. The root is the current, last or a named backup
 * folder, chosen from ConfigType, and Paths records the folders entered below it so GoBack can
 * climb one level at a time. Engineers see the tree under the root directly. Other roles see a
 * merge of a default and a custom subtree, where custom entries appear only where the default side
 * lacks them. Opening a file loads its entries into ConfigDetailWindow and, when that window
 * returns true, writes them back to the role's own location.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LanguageHelper = Configuration.LanguageHelper;

namespace IXVOTRA.UI.ViewModels
{
    public class ConfigBrowseViewModel : WindowViewModelBase
    {
        private PasswordRole _Role = PasswordRole.User;
        private string _BackupName = string.Empty;
        private string _Title;
        private ObservableCollection<ConfigFileInfo> _ItemList;
        /// <summary>
        /// Chosen in the constructor from ConfigType. It stays empty for any other ConfigType
        /// value.
        /// </summary>
        private string _RootPath = string.Empty;
        /// <summary>
        /// Set only for roles other than Engineer, as the default and custom subfolders of
        /// _RootPath. Engineers leave these empty and use _RootPath instead.
        /// </summary>
        private string _UserDefaultPath = string.Empty;
        private string _UserCustomPath = string.Empty;
        public ICommand BackupCommand { get; private set; }
        public ICommand RestoreCommand { get; private set; }
        public ICommand ItemClickCommand { get; private set; }

        /// <summary>
        /// Folder names entered below the root, outermost first. Each level is joined onto the base
        /// path in this order.
        /// </summary>
        private ObservableCollection<string> _Paths = new ObservableCollection<string>();
        public ObservableCollection<string> Paths
        {
            get => _Paths;
            private set => SetProperty(ref _Paths, value);
        }

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        public ObservableCollection<ConfigFileInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }

        private ConfigType _ConfigType = ConfigType.CurrentConfig;
        public ConfigType ConfigType
        {
            get => _ConfigType;
            set => SetProperty(ref _ConfigType, value);
        }

        /// <summary>
        /// Passed on to ConfigDetailViewModel; when false, the detail window ignores clicks.
        /// </summary>
        private bool _IsEdit = false;
        public bool IsEdit
        {
            get => _IsEdit;
            set => SetProperty(ref _IsEdit, value);
        }

        /// <summary>
        /// backupName serves the BackupConfig type, as the title and as the folder under
        /// ConfigPath_Backup, and is the name Restore passes for any type other than LastConfig.
        /// The item list is loaded at the end, after the role paths are set.
        /// </summary>
        public ConfigBrowseViewModel(PasswordRole role, ConfigType configType, string backupName, bool isEdit = false)
        {
            _Role = role;
            ConfigType = configType;
            _BackupName = backupName;
            IsEdit = isEdit;
            BackupCommand = new RelayCommand(Backup);
            RestoreCommand = new RelayCommand(Restore);
            ItemClickCommand = new RelayCommand<ConfigFileInfo>(ItemClick);
            LanguageResource resource = LanguageHelper.LanguageResource;
            if (ConfigType == ConfigType.CurrentConfig)
            {
                Title = resource[nameof(ResourceKeyDefine.CurrentConfig)].ToString();
                _RootPath = ConfigDefine.ConfigPath_Current;
            }
            else if (ConfigType == ConfigType.LastConfig)
            {
                Title = resource[nameof(ResourceKeyDefine.LastConfig)].ToString();
                _RootPath = ConfigDefine.ConfigPath_Last;
            }
            else if(ConfigType == ConfigType.BackupConfig)
            {
                Title = _BackupName;
                _RootPath = Path.Combine(ConfigDefine.ConfigPath_Backup, _BackupName);
            }
            if (_Role != PasswordRole.Engineer)
            {
                _UserDefaultPath = Path.Combine(_RootPath, ConfigDefine.Config_Directory_User_Default);
                _UserCustomPath = Path.Combine(_RootPath, ConfigDefine.Config_Directory_User_Custom);
            }

            GetItemList();
        }

        public override void GoBack()
        {
            // Example: with Paths [A, B], Back removes B and reloads A's contents. With Paths
            // empty, the window closes.
            if (Paths.Count == 0)
            {
                base.GoBack();
            }
            else
            {
                Paths.RemoveAt(Paths.Count - 1);
                GetItemList();
            }
        }

        private void Backup()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            // An empty list at the current level stops the backup before any name is asked for.
            if (ItemList.Count < 1)
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Backup)].ToString(), resource[nameof(ResourceKeyDefine.FilesNotExits)].ToString());
                dialog.ShowDialog();
                return;
            }
            int count = BackupHelper.GetBackupCount();

            // Refuses once BackupHelper counts 20 or more backups.
            if (count >= 20)
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Backup)].ToString(), resource[nameof(ResourceKeyDefine.FileNumberIsFull)].ToString());
                dialog.ShowDialog();
                return;
            }

            AlphabetKeyBoard dialogInput = new AlphabetKeyBoard(resource[nameof(ResourceKeyDefine.ConfigName)], string.Empty);
            var dialogResult = dialogInput.ShowDialog();
            // Cancelling the keyboard or entering nothing ends silently.
            if (!(dialogResult.HasValue && dialogResult.Value) || string.IsNullOrEmpty(dialogInput.Result))
            {
                return;
            }
            string name = dialogInput.Result;
            // Names with characters that are invalid in a file name are refused before the
            // duplicate check.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Backup)].ToString(), resource[nameof(ResourceKeyDefine.NameContainsInvalidCharacters)].ToString());
                dialog.ShowDialog();
                return;
            }
            if (BackupHelper.IsExist(name))
            {
                InformationDialog dialog = new(resource[nameof(ResourceKeyDefine.Backup)].ToString(), resource[nameof(ResourceKeyDefine.NameAlreadyExists)].ToString());
                dialog.ShowDialog();
                return;
            }
            // The result dialog shows on success as well as failure.
            bool backupResult = BackupHelper.Backup(name, _Role);
            string text = resource[nameof(ResourceKeyDefine.BackupConfigFailed)].ToString();
            if (backupResult) text = resource[nameof(ResourceKeyDefine.BackupConfigComplete)].ToString();
            InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Backup)].ToString(), text);
            informationDialog.ShowDialog();
        }

        private void Restore()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new(resource[nameof(ResourceKeyDefine.Restore)].ToString(), resource[nameof(ResourceKeyDefine.IsRestoreConfig)].ToString());
            // Nothing happens unless the user confirms. LastConfig restores through
            // RestoreFromLast; every other type passes _BackupName to Restore. Only a failure is
            // reported.
            if (dialog.ShowDialog().Value)
            {
                bool restoreResult = false;
                if (ConfigType == ConfigType.LastConfig)
                {
                    restoreResult = BackupHelper.RestoreFromLast(_Role);
                }
                else
                {
                    restoreResult = BackupHelper.Restore(_BackupName, _Role);
                }
                if (!restoreResult)
                {
                    string text = resource[nameof(ResourceKeyDefine.RestoreConfigFailed)].ToString();
                    InformationDialog informationDialog = new(resource[nameof(ResourceKeyDefine.Restore)].ToString(), text);
                    informationDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// A folder is entered by pushing its name and reloading. A file's entries are loaded into
        /// one collection that the detail window edits in place, and that same collection is saved
        /// when the window returns true.
        /// </summary>
        private void ItemClick(ConfigFileInfo configFileInfo)
        {
            if (configFileInfo.Type == ConfigFileType.Folder)
            {
                Paths.Add(configFileInfo.Name);
                GetItemList();
                return;
            }
            ObservableCollection<ConfigFileDetailInfo> configFileDetailInfos = GetFileDetailList(configFileInfo.Name);
            ConfigDetailWindow configDetailWindow = new(new ConfigDetailViewModel(configFileInfo.Name, configFileDetailInfos, IsEdit));
            var dialogResult = configDetailWindow.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                var saveFileDetailResult = SaveFileDetailInfo(configFileInfo.Name, configFileDetailInfos);
                if (!saveFileDetailResult)
                {
                    LanguageResource resource = LanguageHelper.LanguageResource;
                    // The message joins the Save and Failed texts into one.
                    InformationDialog dialog = new InformationDialog(resource[nameof(ResourceKeyDefine.Tip)], CombineMultiLanguage(new List<string> { resource[nameof(ResourceKeyDefine.Save)], resource[nameof(ResourceKeyDefine.Failed)] }), false);
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Engineers list the folder under the root plus Paths. Other roles append a custom item
        /// only when no default item has the same name and type. Example: default [a, b folder] and
        /// custom [b file, c] give [a, b folder, b file, c].
        /// </summary>
        private void GetItemList()
        {
            if (_Role == PasswordRole.Engineer)
            {
                string path = _RootPath;
                foreach (var item in Paths)
                {
                    path = Path.Combine(path, item);

                }
                var itemList = BackupHelper.LoadDirectory(path);
                ItemList = new ObservableCollection<ConfigFileInfo>(itemList);
            }
            else
            {
                string pathDefault = _UserDefaultPath;
                string pathCustom = _UserCustomPath;
                foreach (var item in Paths)
                {
                    pathDefault = Path.Combine(pathDefault, item);
                    pathCustom = Path.Combine(pathCustom, item);
                }
                var itemDefault = BackupHelper.LoadDirectory(pathDefault);
                var itemCustom = BackupHelper.LoadDirectory(pathCustom);
                // items is the list LoadDirectory returned, and custom entries are appended to it
                // directly.
                var items = itemDefault;
                foreach (var item in itemCustom)
                {
                    if (items.Find(t => t.Name == item.Name && t.Type == item.Type) == null)
                    {
                        items.Add(item);
                    }
                }
                ItemList = new ObservableCollection<ConfigFileInfo>(items);
            }
        }

        /// <summary>
        /// Files are read with a .config extension. For other roles, custom values override default
        /// ones matched by entry name, and custom-only entries are appended. Example: default {x=1,
        /// y=2} and custom {y=5, z=3} give {x=1, y=5, z=3}.
        /// </summary>
        private ObservableCollection<ConfigFileDetailInfo> GetFileDetailList(string fileName)
        {
            if (_Role == PasswordRole.Engineer)
            {
                string path = _RootPath;
                foreach (var item in Paths)
                {
                    path = Path.Combine(path, item);

                }
                path = Path.Combine(path, fileName + ".config");
                var list = BackupHelper.LoadFile(path);

                return new ObservableCollection<ConfigFileDetailInfo>(list);
            }
            else
            {
                string pathDefault = _UserDefaultPath;
                string pathCustom = _UserCustomPath;
                foreach (var item in Paths)
                {
                    pathDefault = Path.Combine(pathDefault, item);
                    pathCustom = Path.Combine(pathCustom, item);

                }
                pathDefault = Path.Combine(pathDefault, fileName + ".config");
                pathCustom = Path.Combine(pathCustom, fileName + ".config");
                var listDefault = BackupHelper.LoadFile(pathDefault);
                var listCustom = BackupHelper.LoadFile(pathCustom);
                var items = listDefault;
                foreach (var item in listCustom)
                {
                    var itemExist = items.Find(t => t.Name == item.Name);
                    if (itemExist == null)
                    {
                        items.Add(item);
                    }
                    else
                    {
                        itemExist.Value = item.Value;
                    }
                }
                return new ObservableCollection<ConfigFileDetailInfo>(items);
            }
        }

        /// <summary>
        /// Roles other than Engineer save into the custom subtree, never the default one, so on the
        /// next load the edited values override the defaults by name. Engineers save under the
        /// root.
        /// </summary>
        private bool SaveFileDetailInfo(string fileName, ObservableCollection<ConfigFileDetailInfo> configFileDetailInfos)
        {
            string path;
            if (_Role == PasswordRole.Engineer)
            {
                path = _RootPath;
            }
            else
            {
                path = _UserCustomPath;
            }
            foreach (var item in Paths)
            {
                path = Path.Combine(path, item);
            }
            path = Path.Combine(path, fileName + ".config");
            return BackupHelper.SaveFile(path, configFileDetailInfos);
        }
    }
}
