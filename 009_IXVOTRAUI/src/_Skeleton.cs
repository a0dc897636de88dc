using CommunityToolkit.Mvvm.ComponentModel;
namespace IXVOTRA.UI
{
    public class CalibrationRemindConfigModel : ObservableObject { }
}
namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchTestInfo { }
    public class PressureSwitchRunInfo : ObservableObject { }
    public class PressureSwitchAccuracyModel : ObservableObject { }
    public class PressureSwitchCustomAccuracy : ObservableObject { }
    public class BackupConfigInfo : ObservableObject { }
    public class ConfigFileInfo : ObservableObject { }
    public class ConfigFileDetailInfo : ObservableObject { }
    public interface ICalibrationModule { }
    public class UnitDataInfo : ObservableObject { }
    public class ModuleMenuItem : ObservableObject { }
    public class SelectRangeViewModel : IXVOTRA.UI.MasterStyle.WindowViewModelBase { }
    public class PressureLeakSaveInfoViewModel : IXVOTRA.UI.MasterStyle.WindowViewModelBase { }
    public class PressureLeakTestInfoViewModel : IXVOTRA.UI.MasterStyle.WindowViewModelBase { }
}
