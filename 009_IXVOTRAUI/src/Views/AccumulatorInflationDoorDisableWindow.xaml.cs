using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class AccumulatorInflationDoorDisableWindow : SettingWindow
    {
        /// <summary>
        /// Each instance of this window creates its own view model.
        /// </summary>
        public AccumulatorInflationDoorDisableWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new AccumulatorInflationDoorDisableViewModel();
        }
    }
}
