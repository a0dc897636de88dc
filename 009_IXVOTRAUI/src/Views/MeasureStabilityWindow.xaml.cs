/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a MeasureStabilityViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class MeasureStabilityWindow : SettingWindow
    {
        public MeasureStabilityWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new MeasureStabilityViewModel();
        }
    }
}
