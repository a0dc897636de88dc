/*
 * Shows one configuration file's entries as a list and, when editing is on, lets each value be
 * replaced through the on-screen keyboard. The collection is the caller's own, so edits change the
 * caller's objects directly. Both Save and GoBack close the window with a true result, so the
 * caller saves in either case.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Windows.Input;
using LanguageHelper = Configuration.LanguageHelper;

namespace IXVOTRA.UI.ViewModels
{
    public class ConfigDetailViewModel : WindowViewModelBase
    {
        private string _Title;
        private ObservableCollection<ConfigFileDetailInfo> _ItemList;
        public ICommand ItemClickCommand { get; private set; }

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        public ObservableCollection<ConfigFileDetailInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }

        private bool _IsEdit = false;
        public bool IsEdit
        {
            get => _IsEdit;
            set => SetProperty(ref _IsEdit, value);
        }

        public ConfigDetailViewModel(string fileName, ObservableCollection<ConfigFileDetailInfo> list, bool isEdit)
        {
            Title = fileName;
            ItemList = list;
            IsEdit = isEdit;
            ItemClickCommand = new RelayCommand<ConfigFileDetailInfo>(ItemClick);
            // Only the list ends get rounded outer corners, and the last row hides its split line.
            // A single row gets all four corners rounded.
            if (list != null && list.Count > 0)
            {
                if (list.Count == 1)
                {
                    list[0].IsShowSplitOffline = false;
                    list[0].StrCornerRadius = "5,5,5,5";
                }
                else
                {
                    list[0].StrCornerRadius = "5,5,0,0";
                    list[list.Count - 1].IsShowSplitOffline = false;
                    list[list.Count - 1].StrCornerRadius = "0,0,5,5";
                }
            }
        }

        private void ItemClick(ConfigFileDetailInfo configFileInfo)
        {
            // Read-only mode ignores clicks. The keyboard opens with the current value; a
            // cancelled or empty input keeps the old value.
            if (!IsEdit) return;
            LanguageResource resource = LanguageHelper.LanguageResource;
            AlphabetKeyBoard dialogInput = new AlphabetKeyBoard(resource[nameof(ResourceKeyDefine.Name)], configFileInfo.Value, 255, false, true);
            var dialogResult = dialogInput.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value && !string.IsNullOrEmpty(dialogInput.Result))
            {
                configFileInfo.Value = dialogInput.Result;
            }
        }

        public override void Save()
        {
            RaiseCloseRequest(true);
        }

        public override void GoBack()
        {
            RaiseCloseRequest(true);
        }
    }
}
