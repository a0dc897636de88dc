using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using System;
using System.Collections.ObjectModel;

namespace IXVOTRA.UI
{
    /// <summary>
    /// A pressure module in the range menu, with its ranges.
    /// </summary>
    public class ModuleMenuItem
    {
        public ObservableCollection<RangeMenuItem> RangeList { get; } = new ObservableCollection<RangeMenuItem>();
    }

    /// <summary>
    /// One range in the range menu; CommandParameter is the controller's range index as text,
    /// Tag is "Manual" or "Auto".
    /// </summary>
    public class RangeMenuItem : ObservableObject
    {
        public string Unit { get; set; }
        public string Range { get; set; }
        public string RangeTag { get; set; }
        public string CommandParameter { get; set; }
        public string Tag { get; set; }
        public string IconSource { get; set; }
        public string SelectedIconSource { get; set; }

        private bool _IsChecked;
        public bool IsChecked
        {
            get => _IsChecked;
            set => SetProperty(ref _IsChecked, value);
        }
    }

    /// <summary>
    /// The calibration reminder of one module group (internal, external, barometer) as the
    /// reminder screen edits it.
    /// </summary>
    public class CalibrationRemindConfigModel : ObservableObject
    {
        public CalibrationRemindConfigModel(NngRemindTime remindTime, string name)
        {
            Name = name;
            _Enable = remindTime.Enable;
            _Type = remindTime.Type;
            _RemindDays = remindTime.RemindDays;
            _RemindDate = remindTime.RemindDate;
        }

        public string Name { get; }

        private bool _Enable;
        public bool Enable { get => _Enable; set => SetProperty(ref _Enable, value); }

        private RemindType _Type;
        public RemindType Type { get => _Type; set => SetProperty(ref _Type, value); }

        private ushort _RemindDays;
        public ushort RemindDays { get => _RemindDays; set => SetProperty(ref _RemindDays, value); }

        private DateTime _RemindDate;
        public DateTime RemindDate { get => _RemindDate; set => SetProperty(ref _RemindDate, value); }

        public NngRemindTime ToRemindTimeConfig()
        {
            return new NngRemindTime() { Enable = Enable, Type = Type, RemindDays = RemindDays, RemindDate = RemindDate };
        }
    }
}
