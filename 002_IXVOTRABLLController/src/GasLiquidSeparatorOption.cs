/*
 * Holds a single switch, on by default, that enables or disables the gas-liquid separator for the
 * fixed-volume liquid module; it copies itself memberwise.
 */
using Newtonsoft.Json;
using System;

namespace IXVOTRA.BLL.Controller
{
    public class GasLiquidSeparatorOption : ICloneable
    {
        /// <summary>
        /// 启用/停用[固定体积液体模块]气液分离器功能
        /// </summary>
        public bool Enable { get; set; } = true;

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        public GasLiquidSeparatorOption Clone()
        {
            return (GasLiquidSeparatorOption)this.MemberwiseClone();
        }
        #endregion
    }
}
