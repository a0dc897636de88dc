/*
 * Holds product feature settings: supported language codes, whether the pressure type may be
 * switched, the default pressure type, and the ImportanceUsersDiagnosis integer list.
 */
using IXVOTRA.ConfigCenter.Config;
using Xmas12.Core;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// 产品特性配置类
    /// </summary>
    public class ProductFeatureConfig
    {
        /// <summary>
        /// 产品特性配置类
        /// </summary>
        public ProductFeatureConfig() { }

        public ProductFeatureConfig(List<string> languages, bool isSupportPressureTypeChange, PressureType defaultPressureType)
        {
            // Stores the caller's list reference, so the copy constructor leaves both objects
            // sharing one Languages list, and a change made through either shows in the other.
            this.Languages = languages;
            this.IsSupportPressureTypeChange = isSupportPressureTypeChange;
            this.DefaultPressureType = defaultPressureType;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public ProductFeatureConfig(ProductFeatureConfig config) : this(config.Languages, config.IsSupportPressureTypeChange, config.DefaultPressureType)
        { }


        /// <summary>
        /// 产品支持的语言列表。默认是ATM12支持的四种语言
        /// </summary>
        public List<string> Languages { get; set; } = new List<string>() { "en-US", "zh-CN", "zh-TW", "ja-JP" };

        /// <summary>
        /// 对象是否支持切换压力类型。默认为支持
        /// </summary>
        public bool IsSupportPressureTypeChange { get; set; } = true;

        /// <summary>
        /// 产品默认的压力类型。默认为PSIA
        /// 此项存储在ExtensionConfig.isetting文件中
        /// </summary>
        public PressureType DefaultPressureType { get; set; } = PressureType.PSIA;

        /// <summary>
        /// Not a constructor parameter, so the copy constructor gives the new object its own {200,
        /// 300} default list rather than the source's values.
        /// </summary>
        public List<int> ImportanceUsersDiagnosis { get; set; } = new List<int>() { 200, 300 };
    }
}
