/*
 * Lists nearby wireless networks and lets the user connect, disconnect or forget them.
 * RefreshWifiList fetches the scan through CommunicationAPI.GetWlanPoints on a worker thread and
 * rebuilds WifiPointList as WifiPoint items, each turning a signal strength into an icon name.
 * ItemClick picks an action from the item's state. The connect, disconnect and delete helpers each
 * run their request off the UI thread, then either refresh the list or show a failure notice.
 * IsRefresh is true whenever a request or scan is in progress.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using Xmas12.Business;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views.Diglog;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class WifiListViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts true because the constructor begins a scan immediately.
        /// </summary>
        private bool _IsRefresh = true;
        public bool IsRefresh
        {
            get => _IsRefresh;
            set => SetProperty(ref _IsRefresh, value);
        }

        private ObservableCollection<WifiPoint> _WifiPointList;
        public ObservableCollection<WifiPoint> WifiPointList
        {
            get => _WifiPointList;
            set => SetProperty(ref _WifiPointList, value);
        }

        public WifiListViewModel()
        {
            ItemClickCommand = new RelayCommand<WifiPoint>(ItemClick);
            RefreshCommand = new RelayCommand(RefreshWifiList);

            // async void: the constructor returns at the first await, and WifiPointList stays null
            // until the scan completes.
            RefreshWifiList();
        }

        public IRelayCommand ItemClickCommand { get; private set; }

        public IRelayCommand RefreshCommand { get; private set; }

        public async void RefreshWifiList()
        {
            IsRefresh = true;

            var wlanPoints = await Task.Run(() =>
            {
                return CommunicationAPI.GetWlanPoints();
            });

            // A null scan keeps whatever list was shown before. Otherwise the whole collection is
            // replaced rather than updated in place.
            if (wlanPoints != null)
            {
                WifiPointList = new ObservableCollection<WifiPoint>();
                foreach (var item in wlanPoints.WlanPoints)
                {
                    WifiPointList.Add(new WifiPoint(item.SignalStrength, item.IsConnecting, item.WIFIName, item.HasProfile, item.IsPasswordRequired));
                }

                // Styles the ends so the first and last rows carry the outer radius. A single item
                // gets "5,5,5,5" and no separator. With three items, [0] gets "5,5,0,0", [1] keeps
                // "0,0,0,0", and [2] gets "0,0,5,5" with its separator hidden.
                if (WifiPointList.Count > 0)
                {
                    if (WifiPointList.Count == 1)
                    {
                        WifiPointList[0].StrCornerRadius = "5,5,5,5";
                        WifiPointList[0].IsShowSplitOffline = false;
                    }
                    else
                    {
                        WifiPointList[0].StrCornerRadius = "5,5,0,0";
                        WifiPointList[WifiPointList.Count - 1].StrCornerRadius = "0,0,5,5";
                        WifiPointList[WifiPointList.Count - 1].IsShowSplitOffline = false;
                    }
                }
            }

            IsRefresh = false;
        }

        /// <summary>
        /// Read once when the instance is created, unlike the other view models here, which fetch
        /// LanguageHelper.LanguageResource inside each method.
        /// </summary>
        private LanguageResource rd = LanguageHelper.LanguageResource;

        /// <summary>
        /// Chooses by state: a connected network asks to disconnect, and one with a saved profile
        /// offers connect or delete. Otherwise the user enters a password if one is required.
        /// </summary>
        private void ItemClick(WifiPoint point)
        {
            if (point.IsConnecting)
            {
                var dialogDis = new QuestionDialog(point.WifiName,
                string.Format(rd["DisHotSpot"].ToString(), point.WifiName), "", "");
                // Disconnects only on an explicit true from the confirmation dialog.
                if (dialogDis.ShowDialog() == true)
                    DisConnectPoint(point.WifiName);
            }
            else
            {
                if (point.HasProfile)
                {
                    WifiConnectDialog dialog = new WifiConnectDialog(point.WifiName, point.WifiName);
                    if (dialog.ShowDialog() == true)
                    {
                        // IsConnect tells the two dialog choices apart. Connecting uses
                        // point.Password, which this class leaves at its empty default.
                        if (dialog.IsConnect)
                            ConnectPoint(point.WifiName, point.Password);
                        else
                            DeleteProfilePoint(point.WifiName);
                    }
                }
                else
                {
                    if (point.IsPasswordRequired)
                    {
                        // Password-mode keyboard limited to 255 characters; an empty entry or a
                        // cancelled dialog starts no connection.
                        AlphabetKeyBoard dialog = new AlphabetKeyBoard(point.WifiName, string.Empty, 255, 
                            isPassWord: true, isOnlyEnglish: false, isUseHand: true, isBytesLength: false, 
                            KeyboardMemoryType.Close, null);
                        if (dialog.ShowDialog() == true)
                        {
                            if (!string.IsNullOrEmpty(dialog.Result))
                            {
                                ConnectPoint(point.WifiName, dialog.Result);
                            }
                        }
                    }
                    else
                        ConnectPoint(point.WifiName,string.Empty);
                }
            }
        }

        /// <summary>
        /// The three request helpers share one pattern. IsRefresh goes true and the call runs on
        /// the thread pool. On success, RefreshWifiList takes over and clears IsRefresh when its
        /// scan ends. On failure, IsRefresh is cleared here and a "Setting" + "Failed" notice is
        /// shown.
        /// </summary>
        private async void DeleteProfilePoint(string name)
        {
            IsRefresh = true;

            var result = await Task.Run(() =>
            {
                return CommunicationAPI.DeleteProfilePoint(name);
            });

            if (result)
                RefreshWifiList();
            else
            {
                IsRefresh = false;
                InformationDialog inform = new InformationDialog(rd["Tip"],
                  CombineMultiLanguage(new List<string>() { rd["Setting"], rd["Failed"]}), false);
                inform.ShowDialog();
            }
        }

        private async void DisConnectPoint(string name)
        {
            IsRefresh = true;

            var result = await Task.Run(() =>
            {
                return CommunicationAPI.DisConnectPoint(name);
            });

            if (result)
            {
                RefreshWifiList();
            }
            else
            {
                IsRefresh = false;
                InformationDialog inform = new InformationDialog(rd["Tip"],
                  CombineMultiLanguage(new List<string>() { rd["Setting"], rd["Failed"]}), false);
                inform.ShowDialog();
            }
        }

        private async void ConnectPoint(string name, string password)
        {
            IsRefresh = true;

            var result = await Task.Run(() =>
            {
                return CommunicationAPI.ConnectPoint(name, password);
            });

            if (result)
                RefreshWifiList();
            else
            {
                IsRefresh = false;
                InformationDialog inform = new InformationDialog(rd["Tip"],
                  CombineMultiLanguage(new List<string>() { rd["Setting"], rd["Failed"]}), false);
                inform.ShowDialog();
            }
        }

        /// <summary>
        /// Nested row model; it uses WindowViewModelBase's SetProperty for change notification on
        /// its bindable fields.
        /// </summary>
        public class WifiPoint : WindowViewModelBase
        {
            public WifiPoint(uint signalStrength, bool isConnecting, string name, bool hasProfile, bool isPasswordRequired)
            {
                // Buckets the strength into five icon names: 0 gives Strength0, 1–25 Strength1,
                // 26–50 Strength2, 51–75 Strength3, and anything above 75 Strength4. For example,
                // 60 picks Strength3.
                if (signalStrength == 0)
                    SignalStrengthIcon = "wifi_Open_Strength0_DrawingImage";
                else if (signalStrength > 0 && signalStrength <= 25)
                    SignalStrengthIcon = "wifi_Open_Strength1_DrawingImage";
                else if (signalStrength > 25 && signalStrength <= 50)
                    SignalStrengthIcon = "wifi_Open_Strength2_DrawingImage";
                else if (signalStrength > 50 && signalStrength <= 75)
                    SignalStrengthIcon = "wifi_Open_Strength3_DrawingImage";
                else
                    SignalStrengthIcon = "wifi_Open_Strength4_DrawingImage";

                IsConnecting = isConnecting;
                WifiName = name;
                HasProfile = hasProfile;
                IsPasswordRequired = isPasswordRequired;
            }

            private string _WifiName;
            public string WifiName
            {
                get => _WifiName; set => SetProperty(ref _WifiName, value);
            }

            public string Domain { get; set; } = string.Empty;
            public string Username { get; set; } = string.Empty;
            public string Password { get; set; } = string.Empty;

            private bool _HasProfile;
            public bool HasProfile
            {
                get => _HasProfile;
                set => SetProperty(ref _HasProfile, value);
            }

            private bool _IsPasswordRequired;
            public bool IsPasswordRequired
            {
                get => _IsPasswordRequired;
                set => SetProperty(ref _IsPasswordRequired, value);
            }

            private string _SignalStrengthIcon;
            public string SignalStrengthIcon
            {
                get => _SignalStrengthIcon;
                set => SetProperty(ref _SignalStrengthIcon, value);
            }

            private bool _IsConnecting;
            public bool IsConnecting
            {
                get => _IsConnecting;
                set => SetProperty(ref _IsConnecting, value);
            }

            /// <summary>
            /// Separator shown by default; RefreshWifiList hides it only on the last row.
            /// </summary>
            private bool _IsShowSplitOffline = true;
            public bool IsShowSplitOffline
            {
                get => _IsShowSplitOffline;
                set => SetProperty(ref _IsShowSplitOffline, value);
            }

            /// <summary>
            /// Square corners by default; RefreshWifiList rounds only the first and last rows.
            /// </summary>
            private string _StrCornerRadius = "0,0,0,0";
            public string StrCornerRadius
            {
                get => _StrCornerRadius;
                set => SetProperty(ref _StrCornerRadius, value);
            }
        }
    }
}
