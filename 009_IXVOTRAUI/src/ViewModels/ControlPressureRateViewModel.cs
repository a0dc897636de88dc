/*
 * Shows and edits the pressure-control slew rate on the ControlSetupInfo object that the
 * constructor takes from CommonData. The toggle command flips SlewRate.Enabled and then rebuilds
 * the display text from the new state. The edit command opens a bounded numeric keypad and, when
 * confirmed, writes the typed value and its text back into SlewRate. Neither command calls the
 * controller, so every change lives only in that object. Save does nothing, and GoBack closes with
 * a false result.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 控制压力速率视图模型
    /// </summary>
    public class ControlPressureRateViewModel : WindowViewModelBase
    {
        #region 属性成员

        /// <summary>
        /// Set once in the constructor; both commands change this object's SlewRate in place rather
        /// than replacing it.
        /// </summary>
        private ControlSetupInfo _ControlSetupInfo;

        /// <summary>
        /// 控制
        /// </summary>
        public ControlSetupInfo ControlSetupInfo
        {
            get { return _ControlSetupInfo; }
            set { SetProperty(ref _ControlSetupInfo, value); }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 修改压力控制速率限开关命令
        /// </summary>
        public ICommand ChangePressureControlRateLimitCommand { get; private set; }

        /// <summary>
        /// 修改压力控制速率命令
        /// </summary>
        public ICommand EditPressureControlRateCommand { get; private set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ControlPressureRateViewModel() : base()
        {
            #region 命令初始化

            // Both commands take no parameter and are always executable.
            ChangePressureControlRateLimitCommand = new RelayCommand(ChangePressureControlRateLimit);
            EditPressureControlRateCommand = new RelayCommand(EditPressureControlRate);

            #endregion

            //初始化获取控制相关信息
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
        #endregion

        #region 私有函数

        /// <summary>
        /// 修改压力控制速率限制
        /// </summary>
        private void ChangePressureControlRateLimit()
        {
            // The flag is flipped first, so the branch below formats text for the new state, not
            // the old one.
            ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
            if (ControlSetupInfo.SlewRate.Enabled)
            {
                // With the limit on, the text is the rate plus its unit; a rate of 2.5 with unit
                // text "kPa/s" gives "2.5 kPa/s".
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString() + " " + ControlSetupInfo.SlewRate.UnitText;
            }
            else
            {
                LanguageResource l = LanguageHelper.LanguageResource;
                // With the limit off, the localized "Closed" string replaces the numeric text.
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = l["Closed"];
            }
        }

        /// <summary>
        /// 修改压力控制速率
        /// </summary>
        private void EditPressureControlRate()
        {
            LanguageResource l = LanguageHelper.LanguageResource;
            // The leading space lets the unit be appended straight onto the keypad's returned
            // string.
            string strUnit = " " + ControlSetupInfo.SlewRate.UnitText;
            // The keypad range is SlewRateLower to SlewRateUpper, and it starts with the current
            // rate as text.
            DigitalKeyboard dlg = new DigitalKeyboard(l["PressureControlRate"], new ValueRangeType(ControlSetupInfo.SlewRate.SlewRateLower, ControlSetupInfo.SlewRate.SlewRateUpper, strUnit, true, true), ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString(), -1);
            // Nothing changes unless the keypad dialog is confirmed.
            if (dlg.ShowDialog().Value)
            {
                // The returned text is parsed with the current culture and stored as the new rate.
                ControlSetupInfo.SlewRate.SlewRatePerSeconds = double.Parse(dlg.ReturnValue);
                // The display text reuses the typed string as entered rather than reformatting the
                // parsed number.
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = dlg.ReturnValue + strUnit;
            }
        }

        #endregion

        #region 重写函数

        /// <summary>
        /// Closes the window with a false result.
        /// </summary>
        public override void GoBack()
        {
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// Left empty; edits already sit on the shared ControlSetupInfo object.
        /// </summary>
        public override void Save()
        {
        }
        #endregion
    }
}
