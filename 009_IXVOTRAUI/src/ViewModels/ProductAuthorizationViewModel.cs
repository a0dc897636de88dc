/*
 * Shows the license expiry status and lets the user enter an authorization code. The constructor
 * gets the product's identification code from SystemAPI, asks SystemAPI whether the license has
 * expired, and fills three reminder strings. While the license is still valid, the day count sits
 * between two localized fragments; once it has expired, only the middle string holds a message.
 * EnterAuthorization computes the expected code from the identification code and opens a numeric
 * keyboard that is given that code and the boot-up password. On a true result it records the
 * remind date and then closes the window through the same path as ignoring.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 产品授权详情
    /// </summary>
    public class ProductAuthorizationViewModel : WindowViewModelBase
    {
        public ProductAuthorizationViewModel(NngAuthorizationInfo info) : base()
        {
            EnterAuthorizationCommand = new RelayCommand(EnterAuthorization);
            IgnoreAuthorizationCommand = new RelayCommand(IgnoreAuthorization);

            //识别码
            var mpcProductInfo = SystemAPI.GetProductInfo();
            // The identification code is derived from the host's serial number and model, as
            // reported by the product info.
            IdentificationCode = SystemAPI.GetAuthorizationIDCode(false, mpcProductInfo.Host.SN, mpcProductInfo.Host.Model);

            // The expired state comes from SystemAPI, not from info.minLeftDays, which only
            // supplies the day count that is shown.
            IsExpired = SystemAPI.IsNeedAuthorizationPassword();
            ExpirationDays = info.minLeftDays;
            // For example, with minLeftDays equal to 5 and the license not expired, the three tips
            // become the first localized text, then "5", then the second localized text.
            if (!IsExpired)
            {
                ExpirationReminderTip1 = LanguageHelper.LanguageResource["ExpirationReminderTip1"].ToString();
                ExpirationReminderTip2 = ExpirationDays.ToString();
                ExpirationReminderTip3 = LanguageHelper.LanguageResource["ExpirationReminderTip2"].ToString();
            }
            else
            {
                // Once the license has expired, the first and third tips are blanked so that only
                // the middle expiry message shows.
                ExpirationReminderTip1 = string.Empty;
                ExpirationReminderTip2 = LanguageHelper.LanguageResource["ExpirationReminderTip3"].ToString();
                ExpirationReminderTip3 = string.Empty;
            }
        }

        #region ICommand
        public ICommand EnterAuthorizationCommand { get; set; }
        public ICommand IgnoreAuthorizationCommand { get; set; }
        #endregion

        private string _IdentificationCode;
        /// <summary>
        /// 识别码
        /// </summary>
        public string IdentificationCode
        {
            get { return _IdentificationCode; }
            set { SetProperty(ref _IdentificationCode, value); }
        }

        private int _ExpirationDays;
        /// <summary>
        /// 过期剩余天数
        /// </summary>
        public int ExpirationDays
        {
            get { return _ExpirationDays; }
            set { SetProperty(ref _ExpirationDays, value); }
        }

        private bool _IsExpired;
        /// <summary>
        /// 是否已过期
        /// </summary>
        public bool IsExpired
        {
            get { return _IsExpired; }
            set { SetProperty(ref _IsExpired, value); }
        }

        private string _ExpirationReminderTip1;

        public string ExpirationReminderTip1
        {
            get { return _ExpirationReminderTip1; }
            set { SetProperty(ref _ExpirationReminderTip1, value); }
        }

        private string _ExpirationReminderTip2;

        public string ExpirationReminderTip2
        {
            get { return _ExpirationReminderTip2; }
            set { SetProperty(ref _ExpirationReminderTip2, value); }
        }

        private string _ExpirationReminderTip3;

        public string ExpirationReminderTip3
        {
            get { return _ExpirationReminderTip3; }
            set { SetProperty(ref _ExpirationReminderTip3, value); }
        }

        /// <summary>
        /// 默认启动密码
        /// </summary>
        public static readonly string BootUpPassword = "<BOOT_UP_PASSWORD>";

        /// <summary>
        /// 输入授权码
        /// </summary>
        private void EnterAuthorization()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            //输入授权码错误
            var warningTip = languageResource["EnterAuthorizationCodeError"];
            //计算授权码
            var authorCode = SystemAPI.GetAuthorizationCode(IdentificationCode);
            List<string> pws = new List<string>() { authorCode, BootUpPassword };
            // The keyboard receives the list of accepted codes as validPws and the localized error
            // text as warningTip.
            DigitalKeyboard digitalKeyboard = new(languageResource["AuthorizationCode"], string.Empty, 0, false, enableOk: true, false, false, validPws: pws, enableEq: false, warningTip: warningTip);
            // Only a true dialog result records the remind date and closes the window; otherwise
            // the window stays open.
            if (digitalKeyboard.ShowDialog().Value)
            {
                // The remind date is recorded before the close request, so it is stored before the
                // window goes away.
                SystemAPI.AuthorizeRemindDate();
                IgnoreAuthorization();
            }
        }

        /// <summary>
        /// 忽略授权
        /// </summary>
        private void IgnoreAuthorization()
        {
            // Sends a close request with true to whatever listens on the base class; it is used
            // both when the user ignores the reminder and after a successful entry.
            RaiseCloseRequest(true);
        }
    }
}
