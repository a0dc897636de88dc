/*
 * Small view types and helpers. PagingConfig holds paging state and raises change notifications
 * through SetProperty. TimeNumberList maps a number to and from the selected list item.
 * PaginationLazy hides leading items by filtering its item view when its source changes. The USB
 * event argument classes only carry a drive string, FileSysHelper deletes a file only if it
 * exists, and Gdi32Helper copies the area of all monitors into one new bitmap.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections;
using System.IO;
using System.Windows.Controls;

namespace Framework
{
    /// <summary>
    /// One warning as the warning dialogs list it.
    /// </summary>
    public class SystemWarningInfo
    {
        public int ExceptionCode { get; set; }
        public string TitleText { get; set; }
        public string StatusText { get; set; }
        public string TimeText { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add lines without checking for null.
        /// </summary>
        public List<string> DisposalTextList { get; set; } = new List<string>();
        public bool IsShowStatus { get; set; } = true;
        public bool IsShowDisposal { get; set; } = true;
    }

    /// <summary>
    /// The page a paged list shows. PageChanged is called with the page the user goes to.
    /// </summary>
    public class PagingConfig : ObservableObject
    {
        private int _PageNumber;
        /// <summary>
        /// Starts at 1, so a pager whose count was never set still shows one page.
        /// </summary>
        private int _PageCount = 1;
        private int _ItemsCountPerPage;

        public PagingConfig(int pageNumber, int itemsCountPerPage, Action<int> pageChanged)
        {
            _PageNumber = pageNumber;
            _ItemsCountPerPage = itemsCountPerPage;
            PageChanged = pageChanged;
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually differs.
        /// </summary>
        public int PageNumber { get => _PageNumber; set => SetProperty(ref _PageNumber, value); }
        public int PageCount { get => _PageCount; set => SetProperty(ref _PageCount, value); }
        public int ItemsCountPerPage { get => _ItemsCountPerPage; set => SetProperty(ref _ItemsCountPerPage, value); }
        /// <summary>
        /// Set once in the constructor; nothing in this class calls it.
        /// </summary>
        public Action<int> PageChanged { get; }
    }

    public class UDiskInfo
    {
        public string Guid { get; set; }
        public string Drive { get; set; }
    }

    public class UDiskInstertedEventArgs : EventArgs
    {
        public UDiskInstertedEventArgs(string drive)
        {
            Drive = drive;
        }

        public string Drive { get; }
    }

    public class UDiskRemovedEventArgs : EventArgs
    {
        public UDiskRemovedEventArgs(string drive)
        {
            Drive = drive;
        }

        public string Drive { get; }
    }

    public class TimeNumber
    {
        public int Number { get; set; }
        public string NumberText { get; set; }
    }

    /// <summary>
    /// A scrolling list of hour, minute or second numbers; SelectNumber is the chosen one.
    /// </summary>
    public class TimeNumberList : ListBox
    {
        public TimeNumberList()
        {
            DisplayMemberPath = nameof(TimeNumber.NumberText);
            Height = 200;
        }

        public List<TimeNumber> NumberList
        {
            // Null when ItemsSource is of any other type.
            get => ItemsSource as List<TimeNumber>;
            set => ItemsSource = value;
        }

        public int SelectNumber
        {
            // Gives 0 when nothing is selected, which is the same result as selecting the number
            // 0.
            get => (SelectedItem as TimeNumber)?.Number ?? 0;
            set
            {
                // Picks the first matching number. With no match the selection is cleared and no
                // scrolling happens.
                SelectedItem = NumberList?.FirstOrDefault(n => n.Number == value);
                if (SelectedItem != null)
                    ScrollIntoView(SelectedItem);
            }
        }
    }

    /// <summary>
    /// The list of remembered keyboard entries; it shows AllItemsSource from PageIndex on.
    /// </summary>
    public class PaginationLazy : ItemsControl
    {
        public IEnumerable AllItemsSource
        {
            get => ItemsSource;
            set => ItemsSource = value;
        }

        /// <summary>The index of the first item shown; the items before it are left out.</summary>
        public int PageIndex { get; set; }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The filter is built only here, so PageIndex must be set before AllItemsSource; later
            // changes to PageIndex do not refilter. With PageIndex 2 and items a, b, c, d, only c
            // and d show.
            if (newValue != null && PageIndex > 0)
            {
                // The set matches items by Equals and hash code.
                var shown = new HashSet<object>(newValue.Cast<object>().Skip(PageIndex));
                Items.Filter = shown.Contains;
            }
        }
    }

    public static class FileSysHelper
    {
        public static void DeleteFile(string path)
        {
            // A null, empty or missing path does nothing instead of throwing.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                File.Delete(path);
        }
    }

    public static class Gdi32Helper
    {
        /// <summary>
        /// A picture of the whole screen (all monitors).
        /// </summary>
        public static System.Drawing.Bitmap CaptureFullScreen(string fileName)
        {
            // The virtual screen can start at negative coordinates when a monitor sits left of or
            // above the primary one. Copying from Left and Top to 0,0 maps that corner onto the
            // bitmap origin.
            var bounds = System.Windows.Forms.SystemInformation.VirtualScreen;
            var bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
            // The Graphics is disposed before returning; the returned bitmap belongs to the
            // caller, who disposes it.
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(bounds.Left, bounds.Top, 0, 0, bounds.Size);
            }
            return bitmap;
        }
    }
}
