/*
 * Code-behind for a settings window that loads its XAML and keeps the
 * PressureLeakResultInfoViewModel supplied by the caller as its inherited _ViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureLeakResultInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PressureLeakResultInfoWindow : SettingWindow
    {
        public PressureLeakResultInfoWindow(IXVOTRA.UI.ViewModels.PressureLeakResultInfoViewModel viewModel) : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = viewModel;
        }
    }
}
