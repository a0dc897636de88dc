/*
 * Bindable range entry that pairs a selection position with its display text. ToString returns
 * that text.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class StepRangeInfo : ObservableObject
    {
        #region 字段属性
        /// <summary>
        /// 选择的位置
        /// </summary>
        public int RangeIndex { get; set; }
        /// <summary>
        /// Starts empty and raises change notifications, unlike RangeIndex, which is a plain
        /// auto-property.
        /// </summary>
        private string _RangeText = string.Empty;
        /// <summary>
        /// 量程文字
        /// </summary>
        public string RangeText
        {
            get { return _RangeText; }
            set { SetProperty(ref _RangeText, value); }
        }
        #endregion

        #region 重写
        public override string ToString()
        {
            return RangeText;
        }
        #endregion
    }
}
