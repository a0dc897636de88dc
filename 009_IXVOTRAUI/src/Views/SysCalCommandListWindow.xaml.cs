using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using Xmas12.Core;

namespace IXVOTRA.UI.Views
{
    public partial class SysCalCommandListWindow : SettingWindow
    {
        /// <summary>
        /// The user calibrates as owner, every other role as factory, as the back end maps them.
        /// </summary>
        public SysCalCommandListWindow(NngCalibrationRole role, SysCalibrationModuleInfo info) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SysCalCommandListViewModel(role == NngCalibrationRole.User ? CalibrationRole.User : CalibrationRole.Factory, info);
        }
    }
}
