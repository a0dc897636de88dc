/*
 * Builds the module-change dialog and attaches a new ModuleChangingDialogViewModel to it as
 * _ViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// 模块变化对话框
    /// </summary>
    public partial class ModuleChangingDialog : WindowBase
    {
        public ModuleChangingDialog():base(false)
        {
            InitializeComponent();
            _ViewModel = new ModuleChangingDialogViewModel();
        }
    }
}
