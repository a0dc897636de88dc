/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a new
 * LiquidCircuitExhaustViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class LiquidCircuitExhaustWindow : SettingWindow
    {
        public LiquidCircuitExhaustWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new LiquidCircuitExhaustViewModel();
        }
    }
}
