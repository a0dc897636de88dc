/*
 * Edits the calibration reminder settings of the internal, external and barometer modules. The
 * constructor reads the current settings once and wraps each in a CalibrationRemindConfigModel
 * with a localized caption. Leaving the page by either GoBack or GoHomepage converts all three
 * back and writes them in one call before navigating, so there is no separate save step.
 */
using Configuration;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRemindViewModel : WindowViewModelBase
    {
        public CalibrationRemindConfigModel InnerCalibrationRemindConfigModel { get; set; }

        public CalibrationRemindConfigModel ExterCalibrationRemindConfigModel { get; set; }

        public CalibrationRemindConfigModel ATMCalibrationRemindConfigModel { get; set; }

        public CalibrationRemindViewModel()
        {
            var remindConfig=ModuleAPI.GetModuleCalibrationRemindConfig();
            LanguageResource language = LanguageHelper.LanguageResource;
            this.InnerCalibrationRemindConfigModel = new CalibrationRemindConfigModel(remindConfig.InnerModuleRemindTime,language["RunningInfo_Int"]);
            this.ExterCalibrationRemindConfigModel =new CalibrationRemindConfigModel(remindConfig.ExterModuleRemindTime, language["RunningInfo_Ext"]);
            this.ATMCalibrationRemindConfigModel = new CalibrationRemindConfigModel(remindConfig.ATMModuleRemindTime, language["BarometerModule"]);
        }

        public override void GoBack()
        {
            // All three settings are sent together, so an unchanged module is written back with
            // the value it was loaded with; the write is issued before base.GoBack closes the
            // page.
            var remindConfig = new NngComm.BusinessModel.NngModuleCalibrationRemind(){InnerModuleRemindTime= this.InnerCalibrationRemindConfigModel.ToRemindTimeConfig(), ExterModuleRemindTime = this.ExterCalibrationRemindConfigModel.ToRemindTimeConfig(), ATMModuleRemindTime = this.ATMCalibrationRemindConfigModel.ToRemindTimeConfig() };
            ModuleAPI.SetModuleCalibrationRemindConfig(remindConfig);
            base.GoBack();
        }

        public override void GoHomepage()
        {
            // Same save as GoBack, so leaving through the home button keeps edits too.
            var remindConfig = new NngComm.BusinessModel.NngModuleCalibrationRemind() { InnerModuleRemindTime = this.InnerCalibrationRemindConfigModel.ToRemindTimeConfig(), ExterModuleRemindTime = this.ExterCalibrationRemindConfigModel.ToRemindTimeConfig(), ATMModuleRemindTime = this.ATMCalibrationRemindConfigModel.ToRemindTimeConfig() };
            ModuleAPI.SetModuleCalibrationRemindConfig(remindConfig);
            base.GoHomepage();
        }
    }
}
