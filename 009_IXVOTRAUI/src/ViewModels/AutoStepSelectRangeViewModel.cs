using Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter;
using MPC.Device;
using MPC.DeviceData.Command.MPRT.Automatic;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.NngData;
using IXVOTRA.NngComm.BusinessModel.SysData.Board;
using IXVOTRA.NngComm.BusinessModel.SysData.Step;
using MPC.Tools;
using IXVOTRA.UI.BusinessControl;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Windows;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    public class AutoStepSelectRangeViewModel : WindowViewModelBase
    {
        public AutoStepSelectRangeViewModel()
        {
        }
    }
}
