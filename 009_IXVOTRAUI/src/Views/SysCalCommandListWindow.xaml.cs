using Framework;
using IXVOTRA.UI.ViewModels;
using Xmas12.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalCommandListWindow : SettingWindow
    {
        public SysCalCommandListWindow(CalibrationRole role, SysCalibrationModuleInfo info) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalCommandListViewModel(role, info);
        }
    }
}
