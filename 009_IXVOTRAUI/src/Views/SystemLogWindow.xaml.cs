/*
 * Code-behind for a setting window whose view model is a new SystemLogViewModel built from the
 * caller's calibration role.
 */
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// SystemLogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SystemLogWindow : SettingWindow
    {
        public SystemLogWindow(NngCalibrationRole role) : base(false)
        {
            InitializeComponent();

            _ViewModel = new SystemLogViewModel(role);
        }
    }
}
