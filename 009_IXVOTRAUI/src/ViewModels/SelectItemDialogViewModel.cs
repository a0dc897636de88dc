/*
 * A generic dialog model that holds a copied list, the current selection and a title. Save copies
 * the selection into Result and asks the window to close with true.
 */
using Framework;
using System.Collections.Generic;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Picks one item of a list in SelectItemDialog; Save confirms the selection as Result.
    /// </summary>
    public class SelectItemDialogViewModel<T> : WindowViewModelMainBase
    {
        public SelectItemDialogViewModel(IEnumerable<T> items, T selectedItem, string title)
        {
            Items = new List<T>(items);
            // Set through the field, so no change is announced for the initial selection.
            _SelectedItem = selectedItem;
            Title = title;
        }

        public string Title { get; }

        public List<T> Items { get; }

        private T _SelectedItem;
        public T SelectedItem
        {
            get => _SelectedItem;
            set => SetProperty(ref _SelectedItem, value);
        }

        /// <summary>
        /// Keeps default(T) until Save, so a cancelled dialog leaves it unset.
        /// </summary>
        public T Result { get; private set; }

        public override void Save()
        {
            Result = SelectedItem;
            RaiseCloseRequest(true);
        }
    }
}
