/*
 * Builds the save record for a pressure switch test, lets the user fill in its text and
 * environment fields with on-screen keyboards, and writes the test to the database. The
 * constructor starts from a Clone() of the test's own SaveInfo, or of the last saved info when the
 * test has none. It converts the stored temperature into the temperature unit selected now, and it
 * works out the 0–50 °C input range in that unit. Each edit command opens a modal keyboard and
 * writes back only when the user confirms. Save checks the name, stores the record as the new last
 * values, inserts the full test row and then the summary row, and closes only if both inserts
 * succeed.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using System.Windows.Input;
using Xmas12.Core;
namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchSaveInfoViewModel : WindowViewModelBase
    {
        #region 属性

        public ICommand EditNameCommand { get; private set; }

        public ICommand EditOperatorCommand { get; private set; }

        public ICommand EditModelCommand { get; private set; }

        public ICommand EditSNCommand { get; private set; }

        public ICommand EditTemperatureCommand { get; private set; }

        public ICommand EditHumidityCommand { get; private set; }

        public ICommand EditRemarkCommand { get; private set; }
        #endregion
        #region 属性
        /// <summary>
        /// 测试信息
        /// </summary>
        public PressureSwitchTestInfo TestInfo { get; set; }

        /// <summary>
        /// 保存信息
        /// </summary>
        public PressureSwitchSaveInfo SaveInfo { get; set; }

        /// <summary>
        /// Lowest temperature the keyboard accepts: 0 °C expressed in the unit selected when the
        /// dialog was built. It is set only once, in the constructor.
        /// </summary>
        private double _TemperatureValueLowwerLimit;

        /// <summary>
        /// Highest temperature the keyboard accepts: 50 °C in the same unit as the lower limit.
        /// </summary>
        private double _TemperatureValueUpperLimit;
        #endregion
        #region 构造函数
        public PressureSwitchSaveInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            TestInfo = testInfo;
            // The edits go to a Clone() result. TestInfo.SaveInfo is reassigned only in Save, so
            // closing without saving leaves the test's reference as it was.
            if (TestInfo.SaveInfo == null)
            {
                SaveInfo = PressureSwitchSaveInfo.LoadFromLast().Clone();
            }
            else
            {
                SaveInfo = testInfo.SaveInfo.Clone();
            }

            // The stored temperature can be in a different unit from the one selected now. The
            // value is converted first and the unit ID is then updated to match, so the value and
            // its unit stay consistent.
            var tUnits = ModuleAPI.GetTUnits();

            var currentUnit = Units.GetUnitById(tUnits.SelectedUnitId);
            var originUnit = Units.GetUnitById(SaveInfo.TemperatureUnitId);
            SaveInfo.Temperature = Unit.Convert(SaveInfo.Temperature, originUnit, currentUnit);
            SaveInfo.TemperatureUnitId = tUnits.SelectedUnitId;
            // Format is called only after the value and unit ID have both changed.
            SaveInfo.Format();

            // Both limits are fixed in Celsius and converted, so the keyboard shows them in the
            // unit the temperature is displayed in.
            _TemperatureValueLowwerLimit = Unit.Convert(0, TemperatureUnit.C, currentUnit);
            _TemperatureValueUpperLimit = Unit.Convert(50, TemperatureUnit.C, currentUnit);

            EditNameCommand = new RelayCommand(EditName);

            EditOperatorCommand = new RelayCommand(EditOperator);

            EditModelCommand = new RelayCommand(EditModel);

            EditSNCommand = new RelayCommand(EditSN);

            EditTemperatureCommand = new RelayCommand(EditTemperature);

            EditHumidityCommand = new RelayCommand(EditHumidity);

            EditRemarkCommand = new RelayCommand(EditRemark);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            var lang = LanguageHelper.LanguageResource;
            // The name is the only field checked. A null or empty name shows a tip and returns
            // without closing, so the user can fill it in.
            if (string.IsNullOrEmpty(SaveInfo.Name))
            {
                var view = new InformationDialog(lang["Tip"].ToString(), lang["NameCannotBeEmpty"].ToString(), true);
                view.ShowDialog();
                return;
            }

            // The assignment and SaveToLast both happen before any insert. They are kept even when
            // a later step fails and the SaveFailed tip is shown.
            TestInfo.SaveInfo = SaveInfo;
            SaveInfo.SaveToLast();
            // A null result skips both inserts and goes straight to the SaveFailed tip.
            var dbTestInfo = TestInfo.ConvertToDB();
            if (dbTestInfo != null)
            {
                // Only a positive Insert result counts as success. The summary row is built from
                // dbTestInfo.ID, so it can only be made after this insert.
                if (dbTestInfo.Insert() > 0)
                {
                    var testSimpleInfo = PressureSwitchTestSimpleInfo.GetDBTestSimpleInfo(dbTestInfo.ID, TestInfo.SaveInfo);
                    if (testSimpleInfo != null)
                    {
                        if (testSimpleInfo.Insert() > 0)
                        {
                            // This is the only path that closes the dialog with a true result.
                            // Every other way out of Save leaves it open.
                            RaiseCloseRequest(true);
                            return;
                        }
                    }
                }
            }

            var view1 = new InformationDialog(lang["Tip"].ToString(), lang["SaveFailed"].ToString(), true);
            view1.ShowDialog();
        }
        #endregion
        #region private
        /// <summary>
        /// 编辑测试名称
        /// </summary>
        private void EditName()
        {
            // Every text keyboard opens with an empty string rather than the current value. The
            // name, operator, model and SN keyboards pass 32 as the third argument, and the remark
            // keyboard passes 255.
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource["ConfigName"], string.Empty, 32);
            var ret = view.ShowDialog();
            // ShowDialog returns bool?. A null or false result means cancelled, and the field is
            // left unchanged.
            if (ret.HasValue && ret.Value)
            {
                SaveInfo.Name = view.Result;
            }
        }

        /// <summary>
        /// 编辑操作人
        /// </summary>
        private void EditOperator()
        {
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource["Operator"], string.Empty, 32);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                SaveInfo.Operator = view.Result;
            }
        }

        /// <summary>
        /// 编辑模型
        /// </summary>
        private void EditModel()
        {
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource["ProductInfo_Model"], string.Empty, 32);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                SaveInfo.Model = view.Result;
            }
        }

        /// <summary>
        /// 编辑SN号
        /// </summary>
        private void EditSN()
        {
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource["ProductInfo_SN"], string.Empty, 32);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                SaveInfo.SN = view.Result;
            }
        }

        /// <summary>
        /// 编辑测试温度
        /// </summary>
        private void EditTemperature()
        {
            // Uses the limits computed in the constructor and the current unit name, and prefills
            // the keyboard with the current temperature string.
            var view = new DigitalKeyboard(LanguageHelper.LanguageResource["EnvironmentTemperature"], new ValueRangeType(_TemperatureValueLowwerLimit, _TemperatureValueUpperLimit, SaveInfo.GetTemperatureUnitName(), true), SaveInfo.GetTemperatureStr(), 2);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                // Text that does not parse as a double is dropped silently and the old temperature
                // is kept.
                if (double.TryParse(view.ReturnValue, out var temperature))
                {
                    SaveInfo.Temperature = temperature;
                    SaveInfo.FormatTemperatureStr_WithUnit();
                }
            }
        }

        /// <summary>
        /// 编辑测试湿度
        /// </summary>
        private void EditHumidity()
        {
            // Humidity has a fixed range of 0 to 100, with no unit conversion.
            var view = new DigitalKeyboard(LanguageHelper.LanguageResource["EnvironmentHumidity"], new ValueRangeType(0, 100, HumidityUnit.RH.Name, true), SaveInfo.GetHumidityStr(), 2);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                if (double.TryParse(view.ReturnValue, out var humidity))
                {
                    SaveInfo.Humidity = humidity;
                    SaveInfo.FormatHumidityStr_WithUnit();
                }
            }
        }

        /// <summary>
        /// 编辑备注
        /// </summary>
        private void EditRemark()
        {
            // The remark is the only text field that passes 255 instead of 32.
            var view = new AlphabetKeyBoard(LanguageHelper.LanguageResource["Remark"], string.Empty, 255);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                SaveInfo.Remark = view.Result;
            }
        }
        #endregion
    }
}
