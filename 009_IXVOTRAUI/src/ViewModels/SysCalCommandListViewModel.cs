/*
 * Offers the calibration actions for one pressure module: cancelling the zero, single-point
 * calibration, the multi-point calibration history, and restoring or clearing calibration data.
 * The constructor wires the four commands, stores the module and role, and decides which button
 * shows and how the restore button is labelled. The two calibration commands open modal windows
 * with the module and role. Cancel-zero and restore first ask for confirmation, then call
 * ModuleAPI with the module's ModuleIndex and report the outcome in a dialog. A confirmed action
 * with no module set shows the same failure warning as a failed call.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PressureType = Xmas12.Core.PressureType;
using CalibrationRole = Xmas12.Core.CalibrationRole;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 系统校准命令列表视图类
    /// </summary>
    public class SysCalCommandListViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts as Admin, but the constructor always overwrites it with the role passed in.
        /// </summary>
        public CalibrationRole Role = CalibrationRole.Admin;

        /// <summary>
        /// 系统校准信息
        /// </summary>
        private SysCalibrationModuleInfo _SysCalibrationInfo;
        public SysCalibrationModuleInfo SysCalibrationInfo
        {
            get { return _SysCalibrationInfo; }
            set { SetProperty(ref _SysCalibrationInfo, value); }
        }

        private bool _IsCancelZeroShow = false;
        public bool IsCancelZeroShow
        {
            get { return _IsCancelZeroShow ; }
            set { SetProperty(ref _IsCancelZeroShow, value); }
        }

        private string _RestoreCommandName;
        public string RestoreCommandName
        {
            get { return _RestoreCommandName; }
            set { SetProperty(ref _RestoreCommandName, value); }
        }

        /// <summary>
        /// 取消零点
        /// </summary>
        public ICommand CancelZeroCommand { get; set; }

        /// <summary>
        /// 单点校准
        /// </summary>
        public ICommand SinglePointCalCommand { get; set; }

        /// <summary>
        /// 多点校准
        /// </summary>
        public ICommand MultiPointCalCommand { get; set; }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        public ICommand RecoverFactoryCommand { get; set; }
       

        /// <summary>
        /// 构造方法
        /// </summary>
        public SysCalCommandListViewModel(CalibrationRole role, SysCalibrationModuleInfo info)
        {
            CancelZeroCommand = new RelayCommand(CancelZero);
            SinglePointCalCommand = new RelayCommand(SinglePointCal);
            MultiPointCalCommand = new RelayCommand(MultiPointCal);
            RecoverFactoryCommand = new RelayCommand(RecoverFactory);
            SysCalibrationInfo = info;
            Role = role;
            // Cancel zero is offered only for modules whose board type is neither BPM nor ATM. For
            // example, a BPM module hides the button.
            IsCancelZeroShow = (info.PMType != BoardPMType.BPM) && (info.PMType != BoardPMType.ATM);
            // A Factory role labels the restore button with the ClearCalibrationData text, and
            // every other role gets RestoreCalibrationData. Either way the button runs the same
            // RecoverFactory command.
            RestoreCommandName = Role == CalibrationRole.Factory ? LanguageHelper.LanguageResource["ClearCalibrationData"].ToString():LanguageHelper.LanguageResource["RestoreCalibrationData"].ToString();
        }


        /// <summary>
        /// 单点校准
        /// </summary>
        private void SinglePointCal()
        {
            // The third argument is true here. It sits in the same position where the history view
            // passes its single-calibration flag.
            var cal = new SysCalPointEditWindow(SysCalibrationInfo, Role, true);
            cal.ShowDialog();
        }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        private void RecoverFactory()
        {
            LanguageResource multiLG = LanguageHelper.LanguageResource;

            QuestionDialog questionDialog = new QuestionDialog(multiLG["RestoreCalibrationData"].ToString(), multiLG["IsRestoreSettings"].ToString());
            // ShowDialog returns a nullable bool, and only an explicit true continues, so closing
            // the question dialog counts as a no.
            if (questionDialog.ShowDialog() == true)
            {
                // Restore receives the role along with the module index, whereas ResetZero in
                // CancelZero takes only the index.
                if (SysCalibrationInfo != null)
                {
                    // Only a true result shows the done dialog. The failure warning is shown
                    // when the restore returns false or no module is set.
                    if (ModuleAPI.Restore(SysCalibrationInfo.ModuleIndex, Role))
                    {
                        new InformationDialog(multiLG["RestoreFactory"].ToString(), multiLG["RestoreIsDone"].ToString()).ShowDialog();
                    }
                    else
                    {
                        // The warning body is CombineMultiLanguage applied to the RestoreFactory
                        // and Failed strings, in that order.
                        new WarningInfoDialog(multiLG["Failed"].ToString(), CombineMultiLanguage(new List<string>() { multiLG["RestoreFactory"].ToString(), multiLG["Failed"].ToString() })).ShowDialog();
                    }
                }
                else
                {
                    new WarningInfoDialog(multiLG["Failed"].ToString(), CombineMultiLanguage(new List<string>() { multiLG["RestoreFactory"].ToString(), multiLG["Failed"].ToString() })).ShowDialog();
                }
            }
        }

        /// <summary>
        /// 多点校准
        /// </summary>
        private void MultiPointCal()
        {
            // Unlike SinglePointCal, no single-calibration flag is passed when opening the history
            // window.
            var recoder = new SysCalMultipointHistoryWindow(SysCalibrationInfo, Role);
            recoder.ShowDialog();
        }


        /// <summary>
        /// 取消零点
        /// </summary>
        private void CancelZero()
        {
            LanguageResource multiLG = LanguageHelper.LanguageResource;

            QuestionDialog questionDialog = new QuestionDialog(multiLG["CancelZero"].ToString(), multiLG["IsCancelZero"].ToString());
            if (questionDialog.ShowDialog() == true)
            {
                if (SysCalibrationInfo != null)
                {
                    // ResetZero gets only the module index. Success shows CancelZeroDone, and
                    // failure shows the warning built from ZeroClearing and Failed.
                    if (ModuleAPI.ResetZero(SysCalibrationInfo.ModuleIndex))
                    {
                        new InformationDialog(multiLG["CancelZero"].ToString(), multiLG["CancelZeroDone"].ToString()).ShowDialog();
                    }
                    else
                    {
                        new WarningInfoDialog(multiLG["Failed"].ToString(), CombineMultiLanguage(new List<string>() { multiLG["ZeroClearing"].ToString(), multiLG["Failed"].ToString() })).ShowDialog();
                    }
                }
                else
                {
                    // This is the same warning as a failed reset, shown here when no module is
                    // set.
                    new WarningInfoDialog(multiLG["Failed"].ToString(), CombineMultiLanguage(new List<string>() { multiLG["ZeroClearing"].ToString(), multiLG["Failed"].ToString() })).ShowDialog();
                }
            }
        }
    }
}
