/*
 * Sources of an atmospheric reference pressure, with 0 meaning none and two external choices.
 */
namespace IXVOTRA.BLL.Controller.Liquid
{
    /// <summary>
    /// 大气压（ATM）参考值类型
    /// </summary>
    public enum ATMReferenceType
    {
        None = 0,

        //数据在板卡上
        InternalBMP = 1,
        InternalHighPrecision = 2,

        ExtA = 3,

        ExtB = 4
    }
}
