/*
 * Code-behind for a settings window that loads its XAML and keeps the caller's
 * SelectRangeViewModel as its inherited _ViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Framework;


namespace IXVOTRA.UI
{
    /// <summary>
    /// SelectRange.xaml 的交互逻辑
    /// </summary>
    public partial class SelectRangeWindow : SettingWindow
    {
        public SelectRangeWindow(ViewModels.SelectRangeViewModel viewModel) : base(false)
        {
            InitializeComponent();
            this._ViewModel = viewModel;
        }
    }
}
