/*
 * Loads the window's XAML, then sets _ViewModel to a BackupRestoreViewModel built for the caller's
 * PasswordRole.
 */
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class BackupRestoreWindow : SettingWindow
    {
        public BackupRestoreWindow(PasswordRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new BackupRestoreViewModel(role);
        }
    }
}
