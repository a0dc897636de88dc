/*
 * Serves as the configuration menu. Each command opens a modal window for the current
 * configuration, the last configuration or the backup list, passing on the role this model was
 * built with.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class ConfigurationManagementViewModel : WindowViewModelBase
    {
        private PasswordRole _Role = PasswordRole.User;

        public ICommand CurrentConfigCommand { get; private set; }
        public ICommand LastConfigCommand { get; private set; }
        public ICommand BackupRestoreCommand { get; private set; }

        public ConfigurationManagementViewModel(PasswordRole role)
        {
            _Role = role;
            CurrentConfigCommand = new RelayCommand(CurrentConfig);
            LastConfigCommand = new RelayCommand(LastConfig);
            BackupRestoreCommand = new RelayCommand(BackupRestore);
        }

        private void CurrentConfig()
        {
            // The backup name only matters for BackupConfig, so it is left empty here.
            ConfigBrowseWindow configBrowseWindow = new(new ConfigBrowseViewModel(_Role, ConfigType.CurrentConfig, string.Empty));
            configBrowseWindow.ShowDialog();
        }

        private void LastConfig()
        {
            ConfigBrowseWindow configBrowseWindow = new(new ConfigBrowseViewModel(_Role, ConfigType.LastConfig, string.Empty));
            configBrowseWindow.ShowDialog();
        }

        private void BackupRestore()
        {
            BackupRestoreWindow backupRestoreWindow = new(_Role);
            backupRestoreWindow.ShowDialog();
        }
    }
}
