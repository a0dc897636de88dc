/*
 * Lists each range of each controller module as a checkable item, and tapping one unchecks all the
 * others. On Save it switches the controller to manual range selection and selects the checked
 * range by its index. The window closes with true only when both controller calls succeed.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Chooses the range a leak or switch test runs in: the controller's modules with their
    /// ranges; Save sets that range manually and closes with true.
    /// </summary>
    public class SelectRangeViewModel : WindowViewModelBase
    {
        public ObservableCollection<ModuleMenuItem> MenuItemList { get; } = new ObservableCollection<ModuleMenuItem>();

        public ICommand SelectItemCommand { get; }

        public SelectRangeViewModel()
        {
            SelectItemCommand = new RelayCommand<RangeMenuItem>(SelectItem);
            var rangeInfo = ControllerAPI.GetRangeInfo();
            // A null reply is replaced by an empty list, so no menu items are shown.
            foreach (var module in rangeInfo?.Modules ?? new System.Collections.Generic.List<NngComm.BusinessModel.NngControlPM>())
            {
                var moduleMenu = new ModuleMenuItem();
                foreach (var range in module.Ranges)
                {
                    moduleMenu.RangeList.Add(new RangeMenuItem()
                    {
                        Unit = range.UnitText,
                        Range = range.RangeTextWithoutUnit,
                        RangeTag = range.RangeIndexName,
                        IsChecked = range.IsSelected,
                        CommandParameter = range.ControlRangeIndex.ToString(),
                        Tag = "Manual",
                    });
                }
                MenuItemList.Add(moduleMenu);
            }
        }

        private void SelectItem(RangeMenuItem item)
        {
            foreach (var range in MenuItemList.SelectMany(m => m.RangeList))
            {
                // Clears every other range in every module, so after a tap only the tapped item is
                // checked.
                range.IsChecked = range == item;
            }
        }

        public override void Save()
        {
            // Takes the first checked item; nothing happens when none is checked.
            var selected = MenuItemList.SelectMany(m => m.RangeList).FirstOrDefault(r => r.IsChecked);
            if (selected == null) return;
            // Manual mode is set first. If that fails, && skips setting the index and the window
            // stays open.
            if (ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Manual)
                && ControllerAPI.SetRangeSelectedIndex(int.Parse(selected.CommandParameter)))
            {
                RaiseCloseRequest(true);
            }
        }
    }
}
