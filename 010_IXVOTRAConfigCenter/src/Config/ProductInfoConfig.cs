/*
 * Carries a product's identity fields: serial number, model, tag, name, board ID, manufacture date
 * and factory name. The copy constructor forwards through the six-argument constructor, so
 * FactoryName is not copied and a copy starts with an empty one. Defaults differ by field: SN
 * starts as "?", the other strings start empty, and ManufactureDate starts at the moment of
 * construction.
 */
using IXVOTRA.ConfigCenter.Config;
using Serilog;
using System;
using Xmas12.DotNetEx;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// 产品信息配置
    /// </summary>
    public class ProductInfoConfig
    {
        /// <summary>
        /// 默认构造函数，需要给出各个字段默认值
        /// </summary>
        public ProductInfoConfig() { }

        /// <summary>
        /// 构造函数，超参数一定要和MfrConfigManager.UpdateProductInfo方法的参数一一对应
        /// </summary>
        public ProductInfoConfig(string sn, string model,string tag, string name, string board, DateTime manufactureDate)
        {
            // The body assigns in a different order from the parameter list; since four of the
            // parameters are strings, swapping tag and name at a call site compiles without
            // complaint.
            this.SN = sn;
            this.Model = model;
            this.Tag = tag;
            this.Name = name;
            this.ManufactureDate = manufactureDate;
            // BoardID is the fifth parameter, ahead of manufactureDate, even though it is assigned
            // last.
            this.BoardID = board;
        }

        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        public ProductInfoConfig(ProductInfoConfig config):this(config.SN, config.Model, config.Tag, config.Name, config.BoardID, config.ManufactureDate)
        { }


        /// <summary>
        /// 序列号
        /// </summary>
        public string SN { get; set; } = "?";


        /// <summary>
        /// 获取或设置MODEL(型号)
        /// </summary>
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// 保存产品名称。这两个属性都是读取自MVC/ATMDLL Memory
        /// </summary>
        public string Name { get; set; } = string.Empty;

        
        /// <summary>
        /// 工厂名，由于ATM-5设备未使用，不存储
        /// </summary>
        public string FactoryName { get; set; } = string.Empty;

        
        /// <summary>
        /// 获取或设置产品标签(版本类型)
        /// </summary>
        public string Tag { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置产品的出厂日期
        /// </summary>
        public DateTime ManufactureDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 获取或设置产品主板ID，即原“序列号”
        /// </summary>
        public string BoardID { get; set; } = string.Empty;
    }
}
