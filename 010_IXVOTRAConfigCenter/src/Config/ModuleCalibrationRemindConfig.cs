/*
 * Groups three RemindTime reminder settings for inner, external and ATM-Remote modules. The
 * default constructor gives each a fresh RemindTime of type FixedDateTime. The setters are
 * private, so only the constructors assign them.
 */
using IXVOTRA.ConfigCenter.Config;
using Serilog;
using Xmas12.DotNetEx;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// 模块校准提醒配置类，本类的属性在首次访问时被动查询初始化
    /// </summary>
    public class ModuleCalibrationRemindConfig
    {
        /// <summary>
        /// 内置模块提醒配置
        /// </summary>
        public RemindTime InnerModuleRemindTime { get; private set; } = new RemindTime(); 
       
        /// <summary>
        /// 外置模块提醒配置
        /// </summary>
        public RemindTime ExterModuleRemindTime { get; private set; } = new RemindTime();
        
        /// <summary>
        /// ATM-Remote模块提醒配置
        /// </summary>
        public RemindTime ATMModuleRemindTime { get; private set; } = new RemindTime();

        public ModuleCalibrationRemindConfig()
        {
        }

        /// <summary>
        /// Stores the given references as they are, with no null check, so callers sharing one
        /// RemindTime across slots see changes in all of them.
        /// </summary>
        public ModuleCalibrationRemindConfig(RemindTime inner, RemindTime exter, RemindTime atm)
        {
            InnerModuleRemindTime = inner;
            ExterModuleRemindTime = exter;
            ATMModuleRemindTime = atm;
        }
    }
}
