/*
 * Lets the user pick the pressure switch category from three fixed rows and sends the choice to
 * the device. GetSwitchInfoList builds the rows once in the constructor, checking and highlighting
 * the row that matches the category in the current live data. SelectSwitchType maps the clicked
 * row's tag to a SwitchCategory, calls ServiceAPI.SetPressureSwitchCategory and recolors the rows.
 * RefreshTheme recomputes the text colors from each row's checked state and the current theme.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.Helper;
using IXVOTRA.UI.MasterStyle;
using System.Collections.ObjectModel;
using System.Windows;
using Xmas12.Core.Switch;

namespace IXVOTRA.UI.ViewModels;

public class SelectSwitchTypeViewModel : WindowViewModelBase
{
    /// <summary>
    /// One bindable selector row: Tag links the row to the command parameter, and GetSwitchInfoList
    /// sets the remaining display values per row.
    /// </summary>
    public class SwitchInfo : ObservableObject
    {
        public string Tag
        {
            get { return _Tag; }
            set { SetProperty(ref _Tag, value); }
        }
        private string _Tag = "1";

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
        private bool _IsChecked = false;

        public string SwitchText
        {
            get { return _SwitchText; }
            set { SetProperty(ref _SwitchText, value); }
        }
        private string _SwitchText = string.Empty;

        public string SwitchTextColor
        {
            get { return _SwitchTextColor; }
            set { SetProperty(ref _SwitchTextColor, value); }
        }
        private string _SwitchTextColor = "#111111";

        public string SwitchImageSource
        {
            get { return _SwitchImageSource; }
            set { SetProperty(ref _SwitchImageSource, value); }
        }
        private string _SwitchImageSource = "mechanicalSwitch_MeasureSetting_DrawingImage";

        public string StrCornerRadius
        {
            get { return _StrCornerRadius; }
            set { SetProperty(ref _StrCornerRadius, value); }
        }
        private string _StrCornerRadius = "8,8,0,0";

        public bool IsShowSplitLine
        {
            get { return _IsShowSplitLine; }
            set { SetProperty(ref _IsShowSplitLine, value); }
        }
        private bool _IsShowSplitLine = true;
    }

    public ObservableCollection<SwitchInfo> SwitchInfoList
    {
        get { return _SwitchInfoList; }
        set { SetProperty(ref _SwitchInfoList, value); }
    }
    private ObservableCollection<SwitchInfo> _SwitchInfoList = new ObservableCollection<SwitchInfo>();

    /// <summary>
    /// The parameter is compared with each row's Tag, "1" to "3".
    /// </summary>
    public IRelayCommand<string> SelectSwitchTypeCommand { get; private set; }

    public SelectSwitchTypeViewModel()
    {
        SelectSwitchTypeCommand = new RelayCommand<string>(SelectSwitchType);
        GetSwitchInfoList();

        // RefreshThemeAction comes from the base class, and assigning it here hooks this view
        // model's RefreshTheme into it.
        RefreshThemeAction = () =>
        {
            RefreshTheme();
        };
    }

    private void SelectSwitchType(string type)
    {
        // Every row is visited: the matching row is sent to the device, and every other row is
        // unchecked and recolored whatever the set call returns. A parameter that matches no tag
        // therefore unchecks all rows without calling the service.
        foreach (var item in SwitchInfoList)
        {
            if (string.Equals(type, item.Tag))
            {
                // Tag "3" gives ElectronicSwitchNPN and "2" gives ElectronicSwitchPNP; any other
                // matching tag, which among these rows is only "1", falls to MechanicalSwitch.
                SwitchCategory switchType = string.Equals("3", item.Tag) == true ? SwitchCategory.ElectronicSwitchNPN :
                                            string.Equals("2", item.Tag) == true ? SwitchCategory.ElectronicSwitchPNP : SwitchCategory.MechanicalSwitch;
                bool result = ServiceAPI.SetPressureSwitchCategory(switchType);
                // On failure the matching row keeps its previous IsChecked and color; only success
                // checks it and applies the selection color.
                if (result == false)
                {
                    // "操作失败"
                    LanguageResource languageResource = LanguageHelper.LanguageResource;
                    var ToastDialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new List<string>() { languageResource["Setting"], languageResource["Failed"] }), false);
                    ToastDialog.ShowDialog();
                }
                else
                {
                    item.IsChecked = true;
                    item.SwitchTextColor = "#0053DE";
                }
            }
            else
            {
                item.IsChecked = false;
                // The unselected color depends on the theme: Dark gets one value and every other
                // theme gets the other.
                item.SwitchTextColor = UserConfig.Instance.Theme == ThemeType.Dark ? "#F7F7F7" : "#111111";
            }
        }
    }

    private void GetSwitchInfoList()
    {
        LanguageResource languageResource = LanguageHelper.LanguageResource;
        // The initial selection comes from a single live-data read at construction; later changes
        // to the category don't update these rows.
        SwitchCategory switchType = ControllerAPI.GetLiveData().PressureSwitchCategory;

        SwitchInfoList.Clear();
        // The rows differ in tag, text key, image and shape. In WPF's top-left, top-right,
        // bottom-right, bottom-left order, the first row rounds its top corners, the middle row
        // rounds none, and the last row rounds its bottom corners and hides its split line.
        SwitchInfoList.Add(new SwitchInfo() { Tag = "1", SwitchText = languageResource["MechanicalSwitch"], SwitchTextColor = switchType == SwitchCategory.MechanicalSwitch ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.Dark ? "#F7F7F7" : "#111111", IsChecked = switchType == SwitchCategory.MechanicalSwitch ? true : false,
                                             SwitchImageSource = "mechanicalSwitch_MeasureSetting_DrawingImage", StrCornerRadius = "8,8,0,0", IsShowSplitLine = true });
        SwitchInfoList.Add(new SwitchInfo() { Tag = "2", SwitchText = languageResource["ElectronicSwitchPNP"], SwitchTextColor = switchType == SwitchCategory.ElectronicSwitchPNP ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.Dark ? "#F7F7F7" : "#111111", IsChecked = switchType == SwitchCategory.ElectronicSwitchPNP ? true : false,
                                             SwitchImageSource = "electronicSwitchPNP_MeasureSetting_DrawingImage", StrCornerRadius = "0,0,0,0", IsShowSplitLine = true });
        SwitchInfoList.Add(new SwitchInfo() { Tag = "3", SwitchText = languageResource["ElectronicSwitchNPN"], SwitchTextColor = switchType == SwitchCategory.ElectronicSwitchNPN ? "#0053DE" : UserConfig.Instance.Theme == ThemeType.Dark ? "#F7F7F7" : "#111111", IsChecked = switchType == SwitchCategory.ElectronicSwitchNPN ? true : false,
                                             SwitchImageSource = "electronicSwitchNPN_MeasureSetting_DrawingImage", StrCornerRadius = "0,0,8,8", IsShowSplitLine = false });
    }

    private void RefreshTheme()
    {
        // The copy comes from DeepClone of the collection and is taken before Clear. Each item is
        // then recolored from its IsChecked flag and the current theme and added back, so every
        // row raises a collection-change notification.
        var infoList = ((ObservableCollection<SwitchInfo>)SwitchInfoList.DeepClone()).ToList();
        SwitchInfoList.Clear();
        foreach (var item in infoList)
        {
            if (item.IsChecked)
                item.SwitchTextColor = "#0053DE";
            else
                item.SwitchTextColor = UserConfig.Instance.Theme == ThemeType.Dark ? "#F7F7F7" : "#111111";
            SwitchInfoList.Add(item);
        }
    }
}
