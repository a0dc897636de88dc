/*
 * Backs the Bluetooth settings screen. The constructor wires the two commands and fills the device
 * name, MAC addresses and connection flag from GetBluetoothData. OpenBluetoothCommand flips the
 * on/off flag, and ConnectBluetoothCommand asks the user before clearing the connected state. Both
 * ways out of the screen, GoBack and GoHomepage, call SaveData before leaving.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using System.Windows;
namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 蓝牙功能 ViewModel
    /// </summary>
    public class BluetoothViewModel : WindowViewModelMainBase
    {
        #region Field

        /// <summary>
        /// 蓝牙设备名称
        /// </summary>
        private string _BluetoothName = string.Empty;

        /// <summary>
        /// 蓝牙设备MAC地址
        /// </summary>
        private string _BluetoothMAC = string.Empty;

        /// <summary>
        /// 是否打开蓝牙功能
        /// </summary>
        private bool _IsOpenBluetooth;

        /// <summary>
        /// 是否已连接手机端
        /// </summary>
        private bool _IsConnected;

        /// <summary>
        /// 已连接手机端的MAC地址
        /// </summary>
        private string _DeviceMAC = string.Empty;

        #endregion Field

        #region Property

        /// <summary>
        /// 是否打开蓝牙功能
        /// </summary>
        public bool IsOpenBluetooth
        {
            get { return _IsOpenBluetooth; }
            set { SetProperty(ref _IsOpenBluetooth, value); }
        }

        /// <summary>
        /// 蓝牙设备名称
        /// </summary>
        public string BluetoothName
        {
            get { return _BluetoothName; }
            set { SetProperty(ref _BluetoothName, value); }
        }

        /// <summary>
        /// 蓝牙设备MAC地址
        /// </summary>
        public string BluetoothMAC
        {
            get { return _BluetoothMAC; }
            set { SetProperty(ref _BluetoothMAC, value); }
        }

        /// <summary>
        /// 是否已连接手机端
        /// </summary>
        public bool IsConnected
        {
            get { return _IsConnected; }
            set { SetProperty(ref _IsConnected, value); }
        }

        /// <summary>
        /// 已连接手机端的MAC地址
        /// </summary>
        public string DeviceMAC
        {
            get { return _DeviceMAC; }
            set { SetProperty(ref _DeviceMAC, value); }
        }
        /// <summary>
        /// 打开蓝牙Command
        /// </summary>
        public IRelayCommand OpenBluetoothCommand { get; private set; }
        /// <summary>
        /// 连接蓝牙Command
        /// </summary>
        public IRelayCommand ConnectBluetoothCommand { get; private set; }
        #endregion Property

        /// <summary>
        /// 构造方法
        /// </summary>
        public BluetoothViewModel()
        {
            OpenBluetoothCommand = new RelayCommand(OpenBluetooth);
            ConnectBluetoothCommand = new RelayCommand(ConnectBluetooth);
            GetBluetoothData();
        }


        #region Private Method
        /// <summary>
        /// 获得蓝牙信息
        /// </summary>
        private void GetBluetoothData()
        {
            // Assigns fixed strings and marks a phone as connected, so the screen opens in the
            // connected state with the disconnect prompt available.
            BluetoothName = "Device860-MPC";
            BluetoothMAC = "98:90:96:D0:4A:67";
            IsConnected = true;
            DeviceMAC = "98:90:96:D0:4A:99";
        }

        /// <summary>
        /// 打开蓝牙
        /// </summary>
        private void OpenBluetooth()
        {
            // Each call inverts the current value, so two presses return to the starting state;
            // nothing besides this flag changes here.
            IsOpenBluetooth = !IsOpenBluetooth;
        }

        /// <summary>
        /// 连接蓝牙
        /// </summary>
        private void ConnectBluetooth()
        {
            // When no phone is connected the command does nothing, so this method can only offer
            // to disconnect, never to connect.
            if (!IsConnected) return;

            var lang = LanguageHelper.LanguageResource;
            // The title and the question are looked up by key in the current language resources.
            var dg = new QuestionDialog(lang["Tip"], lang["DoYouWantToDisconnectTheConnectedDevice"], "", "");
            // Only an affirmative dialog result clears IsConnected; dismissing the dialog leaves
            // the connection flag as it was.
            if ((bool)dg.ShowDialog())
            {
                IsConnected = false;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveData()
        {
            
        }
        #endregion Private Method

        #region 继承方法
       
        public override void GoBack()
        {
            // SaveData runs before the close request, so any saving happens while this view model
            // still backs the window.
            SaveData();
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            SaveData();
            // Uses the same save-then-leave order as GoBack, but leaves navigation to the home
            // page to the base implementation.
            base.GoHomepage();
        }
        #endregion 继承方法
    }
}
