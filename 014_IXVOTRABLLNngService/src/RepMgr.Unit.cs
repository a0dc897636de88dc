/*
 * Answers a pressure unit conversion request by filling in unit names and converting the reference
 * coefficient into each listed unit.
 */
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.APP;
using Xmas12.Core;
using System;
using System.Text;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
    private static void InitHandler_APP_PressureUnitConverter()
    {
        RepService.RegisterMessageHandler(MethodName.GetPressureUnitsConvert, GetPressureUnitsConvert);
    }

    /// <summary>
    /// 获取压力单位换算值
    /// </summary>
    private static NngPressureUnitConvert GetPressureUnitsConvert(NngCommMsg msg)
    {
        var result = new NngPressureUnitConvert();

        // The deserialized request itself is filled in and returned as the reply.
        result = msg.GetNngModel<NngPressureUnitConvert>();

        var refUnit = Units.GetUnitById(result.RefUnit.UnitId);
        result.RefUnit.UnitName = refUnit.Name;
        for (int i = 0; i < result.Units.Count; i++)
        {
            var bUnit = Units.GetUnitById(result.Units[i].UnitId);
            // Each entry gets the reference coefficient expressed in its own unit. For example, a
            // reference of 1 kPa gives 1000 for a Pa entry.
            result.Units[i].Coefficient = Units.Convert(result.RefUnit.Coefficient, refUnit, bUnit);
            result.Units[i].UnitName = bUnit.Name;
        }

        return result;
    }

}
