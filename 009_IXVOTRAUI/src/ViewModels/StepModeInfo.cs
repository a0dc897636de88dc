/*
 * Bindable holder for one step mode, with a selection flag and normal and selected icon sources.
 * ToString returns the mode's Name, so a plain text display of the object shows that name.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class StepModeInfo : ObservableObject
    {
        #region 字段属性

        private bool _IsSelected = false;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }
        private string _IconSource = string.Empty;
        public string IconSource
        {
            get { return _IconSource; }
            set { SetProperty(ref _IconSource, value); }
        }
        private string _SelectedIconSource = string.Empty;
        public string SelectedIconSource
        {
            get { return _SelectedIconSource; }
            set { SetProperty(ref _SelectedIconSource, value); }
        }
        /// <summary>
        /// Starts as StepMode.Unknown until a mode is assigned. RefreshAutoStep switches on its Id
        /// and adds no mode details for an Id outside 1 to 4.
        /// </summary>
        private StepMode _StepMode = StepMode.Unknown;
        public StepMode StepMode
        {
            get { return _StepMode; }
            set { SetProperty(ref _StepMode, value); }
        }

        #endregion

        #region 重写
        public override string ToString()
        {
            return StepMode.Name;
        }
        #endregion
    }
}
