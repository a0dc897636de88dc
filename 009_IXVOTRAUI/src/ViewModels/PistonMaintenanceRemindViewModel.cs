/*
 * Holds a piston's periodic maintenance cycle as display text, a number followed by the localized
 * day unit and starting at 30. It lets the user edit the number on a numeric keypad limited to 1
 * to 180 days.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class PistonMaintenanceRemindViewModel : WindowViewModelBase
    {
        #region dependency properity
        public ICommand EditPeriodicMaintenanceCycleCommand { get; private set; }     
        #endregion


        #region attribute
        private string _PeriodicMaintenanceCycle = 30 + LanguageHelper.LanguageResource["Days"];
        public string PeriodicMaintenanceCycle
        {
            get => _PeriodicMaintenanceCycle;
            set => SetProperty(ref _PeriodicMaintenanceCycle, value);
        }
        #endregion



        #region Life cycle
        public PistonMaintenanceRemindViewModel() : base()
        {
            EditPeriodicMaintenanceCycleCommand = new RelayCommand(EditPeriodicMaintenanceCycle);
        }
        #endregion


        #region private function
        private void EditPeriodicMaintenanceCycle()
        {
            var res = LanguageHelper.LanguageResource;
            var dayUnitStr = res["Days"];
            // Removing the unit and trimming leaves only the number, so the keypad opens
            // prefilled. For example, "30" plus the unit becomes "30".
            var keyboard = new DigitalKeyboard(res["UpperLimitOfTestedRange"], new ValueRangeType(1, 180, " " + dayUnitStr), PeriodicMaintenanceCycle.Replace(dayUnitStr, "").Trim(), tipEnum: AltitudeTipInfoType.Unknow);
            var result = keyboard.ShowDialog()!.Value;
            if (result)
            {
                // On confirm, the keypad's value and the unit are joined through the base class
                // helper. On cancel, the previous text is kept.
                PeriodicMaintenanceCycle = CombineMultiLanguage(new List<string>() { keyboard.ReturnValue, dayUnitStr });
            }
        }
        #endregion
    }
}
