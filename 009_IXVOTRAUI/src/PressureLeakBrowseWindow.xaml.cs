/*
 * Code-behind for a settings window that loads its XAML and keeps the PressureLeakBrowseViewModel
 * supplied by the caller as its inherited _ViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureLeakBrowse.xaml 的交互逻辑
    /// </summary>
    public partial class PressureLeakBrowseWindow : SettingWindow
    {
        public PressureLeakBrowseWindow(IXVOTRA.UI.ViewModels.PressureLeakBrowseViewModel viewModel) : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = viewModel;
        }
    }
}
