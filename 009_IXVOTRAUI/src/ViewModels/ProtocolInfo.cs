/*
 * Bindable row for one communication protocol, holding its name, displayed content, whether it is
 * the selected protocol, an enabled flag and a text color string. CommunicationProtocolViewModel
 * creates these rows and rewrites Color when the theme changes; each setter raises PropertyChanged
 * through SetProperty when the value changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class ProtocolInfo : ObservableObject
    {
        #region Field

        /// <summary>
        /// 名称
        /// </summary>
        private string _Name = string.Empty;

        /// <summary>
        /// 选中状态
        /// </summary>
        private bool _IsChecked = false;

        /// <summary>
        /// 可用状态
        /// </summary>
        private bool _IsEnabled = false;

        /// <summary>
        /// 项内容
        /// </summary>
        private string _Content = string.Empty;

        /// <summary>
        /// 颜色
        /// </summary>
        private string _Color = "#333333";

        #endregion Field

        #region Property

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }

        /// <summary>
        /// 可用状态
        /// </summary>
        public bool IsEnabled
        {
            // IsEnabled starts as false and keeps that value unless a caller assigns it.
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        /// <summary>
        /// 项内容
        /// </summary>
        public string Content
        {
            get { return _Content; }
            set { SetProperty(ref _Content, value); }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public string Color
        {
            // Starts at the same value that CommunicationProtocolViewModel assigns for the Light
            // theme.
            get { return _Color; }
            set { SetProperty(ref _Color, value); }
        }

        #endregion Property
    }
}
