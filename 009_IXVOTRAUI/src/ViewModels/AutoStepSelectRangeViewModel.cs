/*
 * Declares a window view model whose constructor is empty, so all of its state and behaviour come
 * from WindowViewModelBase.
 */
using Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.DataCenter;
using IXVOTRA.NngClient.API;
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
