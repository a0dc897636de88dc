/*
 * Lets the user pick an RS232 baud rate from fixed choices or type a custom one, then closes the
 * window. Writing COMBaudRate also sets CustomIsChecked, so the custom option shows as chosen
 * whenever the rate is not one of the standard values.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using System;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// RS232波特率页面ViewModel
    /// </summary>
    public class RS232BaudRateViewModel : WindowViewModelBase
    {
        #region Field

        /// <summary>
        /// 自定义选中状态
        /// </summary>
        private bool _CustomIsChecked;

        /// <summary>
        /// 波特率
        /// </summary>
        private int _COMBaudRate = 9600;
        #endregion Field

        #region Property

        /// <summary>
        /// 自定义选中状态
        /// </summary>
        public bool CustomIsChecked
        {
            get
            {
                return _CustomIsChecked;
            }
            set
            {
                SetProperty(ref _CustomIsChecked, value);
            }
        }
        /// <summary>
        /// 波特率
        /// </summary>
        public int COMBaudRate
        {
            get
            {
                return _COMBaudRate;
            }
            set
            {
                // 9600, 19200, 38400, 57600 and 115200 clear the custom flag, and any other rate
                // sets it; for example, 14400 marks the rate as custom. The flag is written
                // straight to its field, with no separate change notification for CustomIsChecked.
                switch (value)
                {
                    case 9600:
                    case 19200:
                    case 38400:
                    case 57600:
                    case 115200:
                        _CustomIsChecked = false;
                        break;
                    default:
                        _CustomIsChecked = true;
                        break;
                }
                SetProperty(ref _COMBaudRate, value);
            }
        }

        /// <summary>
        /// 设置波特率命令
        /// </summary>
        public IRelayCommand SetBaudRateCommand { get; private set; }

        /// <summary>
        /// 设置自定义波特率命令
        /// </summary>
        public IRelayCommand SetCustomBaudRateCommand { get; private set; }

        #endregion Property

        #region Method
        /// <summary>
        /// 构造函数
        /// </summary>
        public RS232BaudRateViewModel(string baudRate)
        {
            SetBaudRateCommand = new RelayCommand<string>(SetBaudRate);
            SetCustomBaudRateCommand = new RelayCommand(SetCustomBaudRate);
            // The incoming string goes through the setter, so CustomIsChecked is correct from the
            // start. int.Parse accepts only whole-number text.
            COMBaudRate = int.Parse(baudRate);
        }

        /// <summary>
        /// 设置波特率
        /// </summary>
        /// <param name="baudRate">波特率</param>
        public void SetBaudRate(string baudRate)
        {
            // The command parameter is the rate as text, converted with Convert.ToInt32; the
            // window closes straight after.
            COMBaudRate = Convert.ToInt32(baudRate);
            GoBack();
        }
        /// <summary>
        /// 设置自定义波特率
        /// </summary>
        public void SetCustomBaudRate()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            var digitalKeyboard = new Framework.DigitalKeyboard(languageResource["BaudRate"]);
            var result = digitalKeyboard.ShowDialog();
            if (result.Value)
            {
                // The text is parsed as a double and then truncated toward zero, so a typed 9600.7
                // becomes 9600. Cancelling leaves both the rate and the window as they were.
                COMBaudRate = (int)double.Parse(digitalKeyboard.ReturnValue);
                GoBack();
            }
           
        }

        /// <summary>
        /// 返回
        /// </summary>
        public override void GoBack()
        {
            // Closes with a true result whether the rate was picked from the list or typed in.
            RaiseCloseRequest(true);
        }

        #endregion Method
    }
}
