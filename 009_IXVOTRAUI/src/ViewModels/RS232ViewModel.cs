/*
 * Edits the device's serial-port settings. The constructor loads them once through
 * CommunicationAPI.GetRS232 and keeps stop bits and parity in two forms: the enum name ("One",
 * "Odd") and a display text ("1", localized "ParityOdd"). The enum name is handed to the picker
 * dialogs and parsed back on save. Each Set* command opens a modal picker window seeded with the
 * current value and copies the choice back only when that window returns true. Save, GoBack and
 * GoHomepage all build an NngRS232 from the current fields and send it with
 * CommunicationAPI.SetRS232. Only Save keeps the window open when that call fails.
 */
using System.Reflection;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using Xmas12.Business;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using MaterialDesignThemes.Wpf;
using Xmas12.Log;
using System.IO.Ports;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232ViewModel : WindowViewModelBase
    {
        public RS232ViewModel()
        {
            BaudRateCommand = new RelayCommand(SetBaudRate);
            DataBitsCommand = new RelayCommand(SetDataBits);
            StopBitsCommand = new RelayCommand(SetStopBits);
            ParityCommand = new RelayCommand(SetParity);

            // The commands are created before this call, so the buttons work even when loading
            // fails. On null the fields keep their initializers (9600, 8, One, None), and
            // COMParityText stays empty because GetParityText is never reached.
            var rs232 = CommunicationAPI.GetRS232();
            if (rs232 == null)
            {
                LogHelper.Warn("CommunicationAPI.GetRS232 Error");
                return;
            }

            BaudRate = rs232.BaudRate;
            DataBits = rs232.DataBits;
            // Stored as enum names: StopBits.OnePointFive becomes "OnePointFive", which matches
            // the case labels in SetStopBits and what Enum.TryParse accepts in SaveData and Save.
            COMStopBits = rs232.COMStopBits.ToString();
            COMParity = rs232.COMParity.ToString();

            COMStopBitsText = GetStopBitsText(rs232.COMStopBits);
            COMParityText = GetParityText(rs232.COMParity);
        }

        private int _BaudRate = 9600;
        public int BaudRate
        {
            get => _BaudRate;
            set => SetProperty(ref _BaudRate, value);
        }

        private int _DataBits = 8;
        public int DataBits
        {
            get => _DataBits;
            set => SetProperty(ref _DataBits, value);
        }

        private string _COMStopBits = StopBits.One.ToString();
        public string COMStopBits
        {
            get => _COMStopBits;
            set => SetProperty(ref _COMStopBits, value);
        }

        /// <summary>
        /// Display form of COMStopBits; its default "1" matches the default StopBits.One.
        /// </summary>
        private string _COMStopBitsText = "1";
        public string COMStopBitsText
        {
            get => _COMStopBitsText;
            set => SetProperty(ref _COMStopBitsText, value);
        }

        private string _COMParity = Parity.None.ToString();
        public string COMParity
        {
            get => _COMParity;
            set => SetProperty(ref _COMParity, value);
        }

        private string _COMParityText = string.Empty;
        public string COMParityText
        {
            get => _COMParityText;
            set => SetProperty(ref _COMParityText, value);
        }

        public IRelayCommand BaudRateCommand { get; private set; }
        public IRelayCommand DataBitsCommand { get; private set; }
        public IRelayCommand StopBitsCommand { get; private set; }
        public IRelayCommand ParityCommand { get; private set; }

        /// <summary>
        /// Maps a StopBits value to a short label such as "1.5". StopBits.None and any undefined
        /// value give an empty string.
        /// </summary>
        private string GetStopBitsText(StopBits stopBits)
        {
            string text = string.Empty;
            switch (stopBits)
            {
                case System.IO.Ports.StopBits.None:
                    break;

                case System.IO.Ports.StopBits.One:
                    text = "1";
                    break;

                case System.IO.Ports.StopBits.Two:
                    text = "2";
                    break;

                case System.IO.Ports.StopBits.OnePointFive:
                    text = "1.5";
                    break;

                default:
                    break;
            }

            return text;
        }

        /// <summary>
        /// Looks up localized labels for None, Odd and Even. Mark, Space and any other value leave
        /// the text empty.
        /// </summary>
        private string GetParityText(Parity parity)
        {
            string text = string.Empty;
            LanguageResource rd = LanguageHelper.LanguageResource;
            switch (parity)
            {
                case System.IO.Ports.Parity.None:
                    text = rd["ParityNone"];
                    break;

                case System.IO.Ports.Parity.Odd:
                    text = rd["ParityOdd"];
                    break;

                case System.IO.Ports.Parity.Even:
                    text = rd["ParityEven"];
                    break;

                case System.IO.Ports.Parity.Mark:
                    break;

                case System.IO.Ports.Parity.Space:
                    break;
            }

            return text;
        }

        #region 设置按钮事件

        /// <summary>
        /// 设置波特率
        /// </summary>
        public void SetBaudRate()
        {
            // The dialog is seeded with the current rate as text. Its view model exposes
            // COMBaudRate, which is copied only when ShowDialog returns true.
            RS232BaudRateWindow dialog = new RS232BaudRateWindow(this.BaudRate.ToString());
            var result = dialog.ShowDialog();
            if (result.Value)
            {
                var viewModel = dialog.DataContext as RS232BaudRateViewModel;
                this.BaudRate = viewModel.COMBaudRate;
            }
        }

        /// <summary>
        /// 设置数据位
        /// </summary>
        public void SetDataBits()
        {
            RS232DataBitsWindow dialog = new RS232DataBitsWindow(this.DataBits.ToString());
            var result = dialog.ShowDialog();
            if (result.Value)
            {
                var viewModel = dialog.DataContext as RS232DataBitsViewModel;
                // A non-numeric choice is ignored, and DataBits keeps its previous value.
                if (int.TryParse(viewModel.DataBitsStr, out int dataBits))
                {
                    this.DataBits = dataBits;
                }
            }
        }

        /// <summary>
        /// 设置停止位
        /// </summary>
        public void SetStopBits()
        {
            RS232StopBitsWindow dialog = new RS232StopBitsWindow(COMStopBits);
            var result = dialog.ShowDialog();
            if (result.Value)
            {
                var viewModel = dialog.DataContext as RS232StopBitsViewModel;
                this.COMStopBits = viewModel.StopbitsStr;

                // Only the three names below update the label. Any other string is still stored in
                // COMStopBits but leaves COMStopBitsText as it was.
                switch (COMStopBits)
                {
                    case "One":
                        this.COMStopBitsText = "1";
                        break;

                    case "Two":
                        this.COMStopBitsText = "2";
                        break;

                    case "OnePointFive":
                        this.COMStopBitsText = "1.5";
                        break;
                }
            }
        }

        /// <summary>
        /// 设置奇偶位
        /// </summary>
        public void SetParity()
        {
            RS232ParityWindow dialog = new RS232ParityWindow(COMParity);
            var result = dialog.ShowDialog();
            if (result.Value)
            {
                var viewModel = dialog.DataContext as RS232ParityViewModel;
                this.COMParity = viewModel.ParityStr;

                // Same mapping as GetParityText, but here an unmatched name such as "Mark" leaves
                // the previous label in place instead of clearing it.
                LanguageResource rd = LanguageHelper.LanguageResource;
                switch (COMParity)
                {
                    case "None":
                        this.COMParityText = rd["ParityNone"];
                        break;

                    case "Odd":
                        this.COMParityText = rd["ParityOdd"];
                        break;

                    case "Even":
                        this.COMParityText = rd["ParityEven"];
                        break;
                }
            }
        }

        #endregion 设置按钮事件

        /// <summary>
        /// Sends the current fields without closing the window. GoBack and GoHomepage call it and
        /// then navigate away whatever the result.
        /// </summary>
        private void SaveData()
        {
            NngRS232 rs232 = new NngRS232();
            rs232.BaudRate = BaudRate;
            rs232.DataBits = DataBits;
            // IsDefined is needed because Enum.TryParse also accepts numeric strings: "7" parses
            // to an undefined StopBits. That case, like an unparsable name, leaves the field as a
            // new NngRS232 holds it.
            if (Enum.TryParse(COMStopBits, out StopBits outStopBits) && Enum.IsDefined(typeof(StopBits), outStopBits))
            {
                rs232.COMStopBits = outStopBits;
            }
            if (Enum.TryParse(COMParity, out Parity outParity) && Enum.IsDefined(typeof(Parity), outParity))
            {
                rs232.COMParity = outParity;
            }

            // A false result shows a modal "Save" + "Failed" notice; the caller carries on after
            // it is dismissed.
            var result = CommunicationAPI.SetRS232(rs232);
            if (result == false)
            {
                LanguageResource rd = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(rd["Tip"],
                CombineMultiLanguage(new List<string>() { rd["Save"], rd["Failed"]}), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same request as SaveData, but the window closes only when SetRS232 reports success, so
        /// after a failed save the user stays on this page and can retry.
        /// </summary>
        public override void Save()
        {
            NngRS232 rs232 = new NngRS232();
            rs232.BaudRate = BaudRate;
            rs232.DataBits = DataBits;
            if (Enum.TryParse(COMStopBits, out StopBits outStopBits) && Enum.IsDefined(typeof(StopBits), outStopBits))
            {
                rs232.COMStopBits = outStopBits;
            }
            if (Enum.TryParse(COMParity, out Parity outParity) && Enum.IsDefined(typeof(Parity), outParity))
            {
                rs232.COMParity = outParity;
            }

            var result = CommunicationAPI.SetRS232(rs232);
            if (result == false)
            {
                LanguageResource rd = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(rd["Tip"],
                CombineMultiLanguage(new List<string>() { rd["Save"], rd["Failed"]}), false);
                dialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }

        /// <summary>
        /// Leaving by Back still sends the settings, and the close request follows even after a
        /// failed save.
        /// </summary>
        public override void GoBack()
        {
            SaveData();
            base.RaiseCloseRequest(true);
        }

        /// <summary>
        /// Also saves before navigating home, with the same failure notice as SaveData.
        /// </summary>
        public override void GoHomepage()
        {
            SaveData();
            base.GoHomepage();
        }
    }
}
