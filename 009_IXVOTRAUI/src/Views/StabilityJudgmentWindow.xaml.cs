/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new StabilityJudgmentViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class StabilityJudgmentWindow : SettingWindow
    {
        public StabilityJudgmentWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new StabilityJudgmentViewModel();
        }
    }
}
