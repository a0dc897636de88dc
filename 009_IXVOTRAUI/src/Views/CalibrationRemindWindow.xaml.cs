/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new CalibrationRemindViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class CalibrationRemindWindow : SettingWindow
    {
        public CalibrationRemindWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new CalibrationRemindViewModel();
        }
    }
}
