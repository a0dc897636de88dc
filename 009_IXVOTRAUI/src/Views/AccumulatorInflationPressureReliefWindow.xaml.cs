/*
 * Builds the window from its XAML, then gives it a new AccumulatorInflationPressureReliefViewModel
 * through the inherited _ViewModel member.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AccumulatorInflationPressureReliefWindow : SettingWindow
    {
        public AccumulatorInflationPressureReliefWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AccumulatorInflationPressureReliefViewModel();
        }
    }
}
