/*
 * Lists every pressure unit the back end knows, checked when its ID is in the saved unit
 * configuration, and a tap toggles a unit. Save sends the checked IDs as text in list order and
 * closes only when that succeeds. Reset asks the back end to restore its unit configuration and
 * reloads the list only when that succeeds.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Chooses which pressure units the unit lists offer: every unit, checked when it is in the
    /// saved collection. Save stores the checked ids in list order; Reset restores all units.
    /// </summary>
    public class UnitCollectionConfigViewModel : WindowViewModelBase
    {
        private ObservableCollection<UnitDataInfo> _ItemList = new ObservableCollection<UnitDataInfo>();
        public ObservableCollection<UnitDataInfo> ItemList { get => _ItemList; set => SetProperty(ref _ItemList, value); }

        public ICommand ItemClickCommand { get; }
        public ICommand ResetCommand { get; }

        public UnitCollectionConfigViewModel()
        {
            // A tap only flips the flag; nothing is sent until Save.
            ItemClickCommand = new RelayCommand<UnitDataInfo>(item => item.IsChecked = !item.IsChecked);
            ResetCommand = new RelayCommand(() =>
            {
                if (SystemAPI.ResetPressureUnitsConfig()) Load();
            });
            Load();
        }

        private void Load()
        {
            // A null configuration leaves every unit unchecked, and a null unit list shows
            // nothing.
            var configured = SystemAPI.GetPressureUnitsConfig()?.Units.Select(u => u.Id).ToList();
            var all = SystemAPI.GetAllPressureUnits()?.Units;
            // Replaces the whole collection, so the setter notifies bindings of the new list.
            ItemList = new ObservableCollection<UnitDataInfo>((all ?? new()).Select(u => new UnitDataInfo()
            {
                Id = u.Id,
                Unit = u.Name,
                IsEnabled = true,
                IsCustom = u.IsCustomized,
                IsChecked = configured?.Contains(u.Id) ?? false,
            }));
        }

        public override void Save()
        {
            // After a failed save the window stays open with the current choices.
            if (SystemAPI.SetPressureUnitsConfig(ItemList.Where(u => u.IsChecked).Select(u => u.Id.ToString()).ToList()))
            {
                RaiseCloseRequest(true);
            }
        }
    }
}
