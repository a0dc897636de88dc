/*
 * Lists the configuration files with explicit values 0 to 31, so reordering members keeps their
 * numbers. ConfigDefine.ConfigFileName_RelativePath maps most members to a path under the config
 * tree.
 */
namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 配置文件名字
    /// </summary>
    public enum ConfigFileName
    {
        //系统配置参数
        ProductInfo = 0,
        Instruction = 1,

        Controller = 2,
        RangeSelection = 3,

        //--------Personalization-------------
        Personalization = 4,             //气压计单位、精度、测量周期等           
        CustomPressureUnit = 5,            //自定义气压单位  

        //---------Communication---------------
        LAN = 6,
        WLAN = 7,
        RS232 = 8,
        Protocol = 9,
        GPIB = 10,

        //--------SystemService----------------
        SystemService = 11,
        AutoStep = 12,                    //自动升降压配置
        /// <summary>
        /// AuthorizationExpirationConfig, ModuleCalibrationRecord, ScreenState and SystemBoard have
        /// no entry in ConfigFileName_RelativePath, so indexing that map with them throws
        /// KeyNotFoundException.
        /// </summary>
        AuthorizationExpirationConfig = 13,
        ModuleCalibrationRecord = 14,
        ModuleCalibrationRemind = 15,
        ScreenState = 16,
        SystemBoard = 17,
        CommonBoardFeature = 18,
        Default_BoardFeatureConfig = 19,
        HP_BoardFeatureConfig = 20,
        MP_BoardFeatureConfig = 21,
        DP_BoardFeatureConfig = 22,
        LP_BoardFeatureConfig = 23,
        HPL_BoardFeatureConfig = 24,

        //Extension Interface
        CPS = 25,
        DRV1 = 26,
        DRV2 = 27,
        DO1 = 28,
        DO2 = 29,
        DO3 = 30,
        Switch = 31
    }
}
