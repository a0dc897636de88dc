/*
 * Code-behind for a settings window that loads its XAML and creates its own PressureLeakViewModel
 * as the inherited _ViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureLeak.xaml 的交互逻辑
    /// </summary>
    public partial class PressureLeakWindow : SettingWindow
    {
        public PressureLeakWindow() : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = new IXVOTRA.UI.ViewModels.PressureLeakViewModel();
        }
    }
}
