/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * AccumulatorInflationHintViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AccumulatorInflationHintWindow : SettingWindow
    {
        public AccumulatorInflationHintWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AccumulatorInflationHintViewModel();
        }
    }
}
