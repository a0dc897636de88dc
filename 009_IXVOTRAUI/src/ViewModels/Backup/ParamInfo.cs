/*
 * Bindable row of a parameter preview: name, unit and value text, each starting as an empty
 * string, plus an enabled flag that starts true. Every setter goes through SetProperty, so
 * PropertyChanged is raised only when the value differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;

namespace IXVOTRA.UI.ViewModels.Backup
{
    public class ParamInfo : ObservableObject
    {
        private string _Name = string.Empty;
        public string Name
        {
            get => _Name;
            set { SetProperty(ref _Name, value); }
        }

        private string _Unit = string.Empty;
        public string Unit
        {
            get => _Unit;
            set { SetProperty(ref _Unit, value); }
        }

        private string _Value = string.Empty;
        public string Value
        {
            get => _Value;
            set { SetProperty(ref _Value, value); }
        }

        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get => _IsEnabled;
            set { SetProperty(ref _IsEnabled, value); }
        }
    }
}
