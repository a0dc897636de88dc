/*
 * Loads the window's XAML, then sets _ViewModel to a DiagnoseTestViewModel built for the caller's
 * NngCalibrationRole.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.Views
{
    public partial class DiagnoseTestWindow : SettingWindow
    {
        public DiagnoseTestWindow(NngCalibrationRole role) : base(false)
        {
            InitializeComponent();
            _ViewModel = new DiagnoseTestViewModel(role);
        }
    }
}
