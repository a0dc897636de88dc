/*
 * Edits the tare setting, an enabled flag and a tare value, in the unit carried by the
 * ControlSetupInfo that CommonData.GetControlSetupInfo returns at construction. Edits change that
 * object in memory only. ControllerAPI.SetTare later sends the enabled flag, value and unit id.
 * GoBack and GoHomepage save and then leave even if saving failed, while Save keeps the window
 * open and shows a message on failure.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 皮重设置页面ViewModal
    /// </summary>
    public class TareSettingViewModel : WindowViewModelBase
    {
        /// <summary>
        /// This holds the ControlSetupInfo from CommonData, and only its Tare part is read or
        /// written here.
        /// </summary>
        private ControlSetupInfo _MeasureSetupInfo;
        /// <summary>
        /// 当前保存的测量模块设置界面信息
        /// </summary>
        public ControlSetupInfo MeasureSetupInfo
        {
            get { return _MeasureSetupInfo; }
            set
            {
                SetProperty(ref _MeasureSetupInfo, value);
            }
        }
        /// <summary>
        /// 打开启用或停用界面
        /// </summary>
        public ICommand ChangeEnabledCommand { get; private set; }
        /// <summary>
        /// 编辑皮值
        /// </summary>
        public ICommand EditTareValueCommand { get; private set; }
        public TareSettingViewModel()
        {
            ChangeEnabledCommand = new RelayCommand(ChangeEnabled);
            EditTareValueCommand = new RelayCommand(EditTareValue);
            MeasureSetupInfo = CommonData.GetControlSetupInfo();
        }
        /// <summary>
        /// 改变皮重启用或停用状态
        /// </summary>
        private void ChangeEnabled()
        {
            // The toggle is in memory only until a save runs.
            MeasureSetupInfo.Tare.Enabled = !MeasureSetupInfo.Tare.Enabled;
        }
        /// <summary>
        /// 编辑皮重值
        /// </summary>
        private void EditTareValue()
        {
            LanguageResource language = LanguageHelper.LanguageResource;
            string strUnit = " " + MeasureSetupInfo.Tare.TareUnitText;
            // The value is offered from -999999 to 999999 with the unit text as suffix.
            var valueRageType = new ValueRangeType(-999999, 999999, strUnit, true);
            DigitalKeyboard keyboard = new DigitalKeyboard(language["TareValue"], valueRageType, MeasureSetupInfo.Tare.TareValue.ToString());

            bool? result = keyboard.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                // double.Parse uses the current culture. The display text keeps the raw input
                // followed by a space and TareUnitText.
                MeasureSetupInfo.Tare.TareValue = double.Parse(keyboard.ReturnValue);
                MeasureSetupInfo.Tare.TareValueText = keyboard.ReturnValue + strUnit;
            }
        }
        /// <summary>
        /// 返回操作
        /// </summary>
        public override void GoBack()
        {
            // SaveData reports a failure but does not stop the close.
            SaveData();
            RaiseCloseRequest(true);
        }
        /// <summary>
        /// 返回首页操作
        /// </summary>
        public override void GoHomepage()
        {
            SaveData();
            base.GoHomepage();
        }
        /// <summary>
        /// 保存皮重设置数据
        /// </summary>
        private void SaveData()
        {
            //调用NNG接口保存皮重数据
            bool result = ControllerAPI.SetTare(MeasureSetupInfo.Tare.Enabled, MeasureSetupInfo.Tare.TareValue, MeasureSetupInfo.Tare.TareUnitId);
            // A failed save shows a Tip dialog built from the localized "Save" and "Failed"
            // strings.
            if (!result)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                InformationDialog information = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Save"], language["Failed"] }));
                information.ShowDialog();
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        public override void Save()
        {
            //调用NNG接口保存皮重数据
            bool result = ControllerAPI.SetTare(MeasureSetupInfo.Tare.Enabled, MeasureSetupInfo.Tare.TareValue, MeasureSetupInfo.Tare.TareUnitId);
            // Unlike SaveData, a failure here also leaves the window open so the user can retry.
            if (!result)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                InformationDialog information = new InformationDialog(language["Tip"], CombineMultiLanguage(new System.Collections.Generic.List<string>() { language["Save"], language["Failed"] }));
                information.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }
    }
}
