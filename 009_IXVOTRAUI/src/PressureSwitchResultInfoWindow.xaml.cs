/*
 * Code-behind for a settings window that loads its XAML and keeps the
 * PressureSwitchResultInfoViewModel supplied by the caller as its inherited _ViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureSwitchResultInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PressureSwitchResultInfoWindow : SettingWindow
    {
        public PressureSwitchResultInfoWindow(IXVOTRA.UI.ViewModels.PressureSwitchResultInfoViewModel viewModel) : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = viewModel;
        }
    }
}
