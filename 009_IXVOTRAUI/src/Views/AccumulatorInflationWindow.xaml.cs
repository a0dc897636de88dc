/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * AccumulatorInflationViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AccumulatorInflationWindow : SettingWindow
    {
        public AccumulatorInflationWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AccumulatorInflationViewModel();
        }
    }
}
