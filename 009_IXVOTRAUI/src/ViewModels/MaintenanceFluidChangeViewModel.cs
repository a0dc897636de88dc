/*
 * Exposes one bindable flag for the fluid-change maintenance window, set once in the constructor
 * from the pressure medium reported by SystemAPI.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.Views;
using System.Text.Json;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenanceFluidChangeViewModel : WindowViewModelBase
    {
        private bool _IsWaterMedium = default(bool);
        public bool IsWaterMedium
        {
            get
            {
                return _IsWaterMedium;
            }
            set
            {
                SetProperty(ref _IsWaterMedium, value);
            }
        }

        public MaintenanceFluidChangeViewModel() 
        { 
            // True only when GetPressureMedium returns exactly 1; any other value leaves the flag
            // false.
            IsWaterMedium = SystemAPI.GetPressureMedium() == 1;
        }
    }
}
