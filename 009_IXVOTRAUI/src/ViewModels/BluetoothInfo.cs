/*
 * Holds one Bluetooth list entry as a bindable item: its MAC text, whether it is connected, a
 * corner-radius style string for the row and whether the offline pairing separator shows. Each
 * setter goes through SetProperty, which stores the value and raises PropertyChanged only when it
 * differs from the current one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public class BluetoothInfo : ObservableObject
    {
        #region Field

        /// <summary>
        /// 蓝牙MAC地址
        /// </summary>
        private string _MAC = string.Empty;

        /// <summary>
        /// 蓝牙是否连接
        /// </summary>
        private bool _IsConnected;

        /// <summary>
        /// 列表项圆角样式
        /// </summary>
        private string _StrCornerRadius = string.Empty;

        /// <summary>
        /// 是否显示离线配对
        /// </summary>
        private bool _IsShowSplitOffline = true;

        #endregion Field

        #region Property

        /// <summary>
        /// 蓝牙MAC地址
        /// </summary>
        public string MAC
        {
            get { return _MAC; }
            set { SetProperty(ref _MAC, value); }
        }

        /// <summary>
        /// 蓝牙是否连接
        /// </summary>
        public bool IsConnected
        {
            get { return _IsConnected; }
            set { SetProperty(ref _IsConnected, value); }
        }
        /// <summary>
        /// 列表项圆角样式
        /// </summary>
        public string StrCornerRadius
        {
            get { return _StrCornerRadius; }
            set { SetProperty(ref _StrCornerRadius, value); }
        }
        /// <summary>
        /// 是否显示离线配对
        /// </summary>
        public bool IsShowSplitOffline
        {
            get { return _IsShowSplitOffline; }
            // The field starts as true, so a new entry shows the offline separator until a caller
            // sets it to false.
            set { SetProperty(ref _IsShowSplitOffline, value); }
        }
        #endregion Property


    }
}
