/*
 * Holds the bindable fields of one list item: title, content and time text, a corner radius kept
 * as a string, and a split flag that starts true. Each of these raises change notification through
 * SetProperty. Index is a plain auto-property that raises no notification and starts at -1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Controls;

namespace IXVOTRA.UI.ViewModels.Backup
{
    public class CCItemInfo : ObservableObject
    {
        private string _Title;
        public string Title
        {
            get => _Title;
            set { SetProperty(ref _Title, value); }
        }

        private string _Content;
        public string Content
        {
            get => _Content;
            set { SetProperty(ref _Content, value); }
        }

        private string _Time;
        public string Time
        {
            get => _Time;
            set { SetProperty(ref _Time, value); }
        }

        public int Index { get; set; } = -1;

        private string _StrCornerRadius;
        public string StrCornerRadius
        {
            get => _StrCornerRadius;
            set { SetProperty(ref _StrCornerRadius, value); }
        }

        private bool _IsShowSplitOffline = true;
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set { SetProperty(ref _IsShowSplitOffline, value); }
        }
    }
}
