/*
 * Bindable row for one step point. It holds the point's index and value as strings, plus a
 * selection flag and a value color; ToString returns the value text.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class StepPointInformation : ObservableObject
    {
        #region 字段属性

        private bool _IsSelected = false;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value); }
        }
        /// <summary>
        /// GetAutoStepInfo sets this to the 1-based position in the full point list, counting
        /// disabled points. The indexes shown can therefore skip numbers.
        /// </summary>
        private string _PointIndex = string.Empty;
        public string PointIndex
        {
            get { return _PointIndex; }
            set { SetProperty(ref _PointIndex, value); }
        }
        private string _PointValue = string.Empty;
        public string PointValue
        {
            get { return _PointValue; }
            set { SetProperty(ref _PointValue, value); }
        }
        /// <summary>
        /// Gray by default until a caller assigns another color.
        /// </summary>
        private string _PointValueColor = "#666666";
        public string PointValueColor
        {
            get { return _PointValueColor; }
            set { SetProperty(ref _PointValueColor, value); }
        }
        #endregion

        #region 重写
        public override string ToString()
        {
            return PointValue;
        }
        #endregion
    }
}
