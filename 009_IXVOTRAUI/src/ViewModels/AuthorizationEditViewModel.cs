/*
 * Shows and edits the per-slot authorization expiry dates and the global enable flag, reading and
 * writing them through SystemAPI. The constructor loads localized labels and then builds one row
 * per entry of AuthorizedDates with 1-based IDs, so row ID n maps to list index n-1. Each edit
 * re-reads the full authorization record, changes one field and writes the whole record back. A
 * date equal to DateTime.MaxValue is treated as no date and shown with dash placeholders.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 授权编辑ViewModel
    /// </summary>
    class AuthorizationEditViewModel: MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// 日期格式化显示
        /// </summary>
        const string dateFormat = "yyyy/MM/dd";
        /// <summary>
        /// 默认日期时间格式化
        /// </summary>
        const string DefaultDateFormat = "------";
        /// <summary>
        /// 默认剩余天数
        /// </summary>
        const string DefaultLeftDateFormat = "---";

        /// <summary>
        /// 授权信息
        /// </summary>
        private string Unauthorized = string.Empty;
        /// <summary>
        /// Localized labels filled in the constructor; Unauthorized is also written into a row when
        /// that row is reset.
        /// </summary>
        private string Authorized = string.Empty;

        /// <summary>
        /// 是否授权
        /// </summary>
        private bool _Enable;
        public bool Enable
        {
            get { return _Enable; }
            set { SetProperty(ref _Enable, value); }
        }


        /// <summary>
        /// 授权信息
        /// </summary>
        private ObservableCollection<AuthorizationEditInfo> _AuthorizationEditInfos;
        public ObservableCollection<AuthorizationEditInfo> AuthorizationEditInfos
        {
            get { return _AuthorizationEditInfos; }
            set { SetProperty(ref _AuthorizationEditInfos, value); }
        }


        /// <summary>
        /// Reset命令，重置
        /// </summary>
        public ICommand ResetCommand { get; set; }
        /// <summary>
        /// EnableAuthorization命令，启用授权
        /// </summary>
        public ICommand EnableAuthorizationCommand { get; set; }
        /// <summary>
        /// EditExpirationDate命令，编辑时限
        /// </summary>
        public ICommand EditExpirationDateCommand { get; set; }

        public AuthorizationEditViewModel()
        {
            ResetCommand = new RelayCommand<AuthorizationEditInfo>(Reset);
            EnableAuthorizationCommand = new RelayCommand(EnableAuthorization);
            EditExpirationDateCommand = new RelayCommand<AuthorizationEditInfo>(EditExpirationDate);
            Unauthorized = LanguageHelper.LanguageResource["Unauthorized"].ToString();
            Authorized = LanguageHelper.LanguageResource["Authorized"].ToString();

            // The labels are read first because the rows take their IsAuthorized text from them.
            InitAuthorizationEditInfo();
        }

        private void EditExpirationDate(AuthorizationEditInfo info)
        {
            DatePickerDialog dialog = new DatePickerDialog();
            dialog.SelectDate = SystemAPI.GetDateTime().DateTimeNow;
            // The picker opens on the system's current date; nothing changes unless the dialog
            // returns true with a date selected.
            if (dialog.ShowDialog() == true && dialog.SelectDate != null)
            {
                // Passing the same value as new and old date clears the row's old-date text.
                SetDateInfo(dialog.SelectDate, dialog.SelectDate, info);
                // The record is re-read so its other fields are kept when it is written back.
                var sysInfo = SystemAPI.ReadAuthorizationInfo();
                // IDs are 1-based, so the row with ID 1 updates index 0; the current and old lists
                // both get the new date.
                sysInfo.AuthorizedDates[info.ID-1] = (DateTime)dialog.SelectDate;
                sysInfo.Old_AuthorizedDates[info.ID - 1] = (DateTime)dialog.SelectDate;
                info.ExpirationLeftDays = GetLeftDays((DateTime)dialog.SelectDate);
                SystemAPI.SetAuthorizationInfo(sysInfo);
            }
        }

        private void EnableAuthorization()
        {
            // Writes the current value of Enable into the record; the read-modify-write keeps the
            // other fields.
            var sysInfo = SystemAPI.ReadAuthorizationInfo();
            sysInfo.Enabled = Enable;
            SystemAPI.SetAuthorizationInfo(sysInfo);
        }

        private void Reset(AuthorizationEditInfo info)
        {
            // SystemAPI resets the stored date, then the row is set to the no-date state locally
            // with placeholders and the Unauthorized label.
            SystemAPI.ResetAuthorizationDate(info.ID);
            SetDateInfo(DateTime.MaxValue, DateTime.MaxValue, info);
            info.ExpirationLeftDays = DefaultLeftDateFormat;
            info.IsAuthorized = Unauthorized;
        }

        private void InitAuthorizationEditInfo()
        {
            AuthorizationEditInfos = new ObservableCollection<AuthorizationEditInfo>();
            var authorizationInfo = SystemAPI.ReadAuthorizationInfo();
            var resource = Application.Current.Resources;
            // AuthorizedList and Old_AuthorizedDates are read with the same index, so they need at
            // least as many entries as AuthorizedDates.
            for (int i = 0; i < authorizationInfo.AuthorizedDates.Count; i++)
            {
                var date = authorizationInfo.AuthorizedDates[i];
                var old = authorizationInfo.Old_AuthorizedDates[i];
                AuthorizationEditInfos.Add(new AuthorizationEditInfo
                {
                    ID = i + 1,
                    ExpirationLeftDays = GetLeftDays(date),
                    IsAuthorized = authorizationInfo.AuthorizedList[i]? Authorized :Unauthorized,
                    AuthorizedColor = authorizationInfo.AuthorizedList[i]? (System.Windows.Media.Brush)resource["CommonTextContentColor"]
                        : (System.Windows.Media.Brush)resource["CommonTextNameColor"],
                });
                // The collection started empty, so the row just added sits at index i.
                SetDateInfo(date, old, AuthorizationEditInfos[i]);
            }
            Enable= authorizationInfo.Enabled;
        }

        private string GetLeftDays(DateTime AuthorizedDate)
        {
            // A MaxValue date means none is set and gives the placeholder. Otherwise the
            // difference from today is truncated toward zero: 3.5 days ahead gives 3, half a day
            // past gives 0, and 1.5 days past gives -1.
            if (AuthorizedDate.Date == DateTime.MaxValue.Date)
                return DefaultLeftDateFormat;
            var left = AuthorizedDate - DateTime.Today;
            int leftDay = (int)left.TotalDays;
            return leftDay.ToString();
        }

        private void SetDateInfo(DateTime date, DateTime old, AuthorizationEditInfo info)
        {
            info.ExpirationDate =
                date.Date == DateTime.MaxValue.Date ? DefaultDateFormat : date.ToString(dateFormat);
            // The old date is shown only when it differs from the current one and is itself set; a
            // MaxValue old date gives empty text.
            if (date == old)
            {
                info.Old_ExpirationDate = string.Empty;
            }
            else
            {
                info.Old_ExpirationDate =
                old.Date == DateTime.MaxValue.Date ? string.Empty : old.ToString(dateFormat);
            }
        }
    }
}
