using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// One saved configuration backup in the backup/restore list.
    /// </summary>
    public class BackupConfigInfo : ObservableObject
    {
        public BackupConfigInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        private bool _IsChecked;
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }
    }

    public enum ConfigFileType { File, Folder }

    /// <summary>
    /// A folder or a .config file (named without its extension) in the configuration browser.
    /// </summary>
    public class ConfigFileInfo
    {
        public string Name { get; set; }
        public ConfigFileType Type { get; set; }
    }

    /// <summary>
    /// One setting (name = value) of a .config file (a JSON list of these); the detail list draws the first and last
    /// rows with rounded corners and no separator.
    /// </summary>
    public class ConfigFileDetailInfo : ObservableObject
    {
        public string Name { get; set; }

        private string _Value;
        public string Value
        {
            get => _Value;
            set => SetProperty(ref _Value, value);
        }

        [JsonIgnore]
        public bool IsShowSplitOffline { get; set; } = true;

        [JsonIgnore]
        public string StrCornerRadius { get; set; } = "0,0,0,0";
    }

    /// <summary>
    /// A unit in a unit list (personalization): checked when it is the current one, coloured by
    /// whether it is customized.
    /// </summary>
    public class UnitDataInfo : ObservableObject
    {
        public int Id { get; set; }
        public string Unit { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsCustom { get; set; }
        public string Color { get; set; }

        private bool _IsChecked;
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }
    }

    public interface ICalibrationModule
    {
    }
}
