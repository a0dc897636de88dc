/*
 * Forwards pressure-switch test settings to the control board. The requested lower and upper
 * pressures are each reverse-corrected to kPa for height and tare, using the selected function
 * item and current atmosphere. A third value of one tenth of their gap is sent along with them.
 */
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Controller;
using System;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
    private static void InitHandler_APP_PressureSwitchTest()
    {
        RepService.RegisterMessageHandler(MethodName.SetPressureSwichTestParameters, SetPressureSwichTestParameters);
    }

    /// <summary>
    /// 设置压力开关测试参数
    /// </summary>
    private static NngBooleanModel SetPressureSwichTestParameters(NngCommMsg msg)
    {
        var para = msg.GetNngModel<NngPressureSwitchTestInfo>();

        var v1 = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(ServiceManager.Controller.Board.IsLiquidControl,
           ServiceManager.Controller.PressureType,
           ServiceManager.Controller.SelectedControllingFuncItem,
           para.pressureLower, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());
        var v2 = ControllerHelper.CalculateReverseCorrectedValue_kPa_ForHeightAndTare(ServiceManager.Controller.Board.IsLiquidControl,
            ServiceManager.Controller.PressureType,
            ServiceManager.Controller.SelectedControllingFuncItem,
            para.PressureUpper, ServiceManager.Controller.Board.GetAtmosphere_kPa_Abs());

        // Example: corrected values of 100 and 300 give a third parameter of 20. Order does not
        // matter because of the absolute value.
        var bu = (float)(Math.Abs(v2 - v1) / 10);

        bool bRet;
        // The board type picks the liquid or gas command set, and that command's success flag is
        // returned as the reply.
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            bRet = LiquidControlBoard.Commands.SetSwichTestParameters(para.state, para.mode, (float)v1, (float)v2, bu);
        }
        else
        {
            bRet = GasControlBoard.Commands.SetSwichTestParameters(para.state, para.mode, (float)v1, (float)v2, bu);
        }
        return new NngBooleanModel(bRet);
    }
}
