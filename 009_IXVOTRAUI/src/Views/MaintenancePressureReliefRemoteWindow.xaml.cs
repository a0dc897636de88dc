using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Shows a process (pressure relief, self calibration, source module calibration) that a
    /// remote command started; MainViewModel closes it on the stop event.
    /// </summary>
    public partial class MaintenancePressureReliefRemoteWindow : ToolWindow
    {
        public MaintenancePressureReliefRemoteWindow(ProcessItem processItem, NngCalibrationRole role)
        {
            InitializeComponent();
            _ViewModel = new MaintenancePressureReliefRemoteViewModel(processItem, role);
        }
    }
}
