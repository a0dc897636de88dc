using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class MeasureSettingWindow : ToolWindow
    {
        public MeasureSettingWindow()
        {
            InitializeComponent();
            _ViewModel = new MeasureSettingViewModel();
        }
    }
}
