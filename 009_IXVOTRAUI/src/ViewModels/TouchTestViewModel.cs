/*
 * A view model with no state or commands beyond those of WindowViewModelBase.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class TouchTestViewModel : MasterStyle.WindowViewModelBase
    {
        public TouchTestViewModel()
        {

        }
    }
}
