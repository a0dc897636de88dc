/*
 * Window view model that adds no members to WindowViewModelBase.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class AccumulatorInflationHintViewModel : WindowViewModelBase
    {
    }
}
