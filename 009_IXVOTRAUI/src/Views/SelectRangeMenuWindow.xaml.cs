using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// The range menu the main window drops below its identify bar: a tap on a range makes it the
    /// controller's range (manual selection) and closes the menu.
    /// </summary>
    public partial class SelectRangeMenuWindow : WindowBase
    {
        public static readonly DependencyProperty MenuItemListProperty =
            DependencyProperty.Register("MenuItemList", typeof(ObservableCollection<ModuleMenuItem>), typeof(SelectRangeMenuWindow), new PropertyMetadata(null));

        public ObservableCollection<ModuleMenuItem> MenuItemList
        {
            get { return (ObservableCollection<ModuleMenuItem>)GetValue(MenuItemListProperty); }
            set { SetValue(MenuItemListProperty, value); }
        }

        /// <summary>Distance of the menu from the window top (the identify bar's height).</summary>
        public double TopMargin { get; set; }

        /// <summary>Width of one range entry (the range button's width).</summary>
        public double RangeItemWidth { get; set; }

        public ICommand SelectItemCommand { get; }

        public SelectRangeMenuWindow() : base(false)
        {
            MenuItemList = new ObservableCollection<ModuleMenuItem>();
            SelectItemCommand = new RelayCommand<string>(SelectItem);
            InitializeComponent();
            Loaded += (s, e) => menuPanel.Margin = new Thickness(0, TopMargin, 0, 0);
        }

        private void SelectItem(string rangeIndex)
        {
            if (ControllerAPI.SetRangeSelectionMode(RangeSelectionMode.Manual))
            {
                ControllerAPI.SetRangeSelectedIndex(int.Parse(rangeIndex));
            }
            Close();
        }
    }
}
