/*
 * Shows live S1 and S2 gas source pressure readings with their units and zeroes either sensor. The
 * constructor derives IsUser from the role, reads pump support once and subscribes
 * ReceiveLiveData, which copies the S1 and S2 entries out of each live frame. Both zeroing methods
 * follow one sequence. With a pump assembly they run an exhaust step the user confirms and set the
 * gas outputs before zeroing; without one they zero directly. IsCalibrationing is a view flag set
 * by StartCalibration. Back and home first clear it, and only a second press unsubscribes, returns
 * the controller to measurement and leaves the page.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.NngClient.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using IXVOTRA.NngClient.Model;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.Views.Diglog;
using Framework;
using IXVOTRA.NngComm.BusinessModel.Controller;

namespace IXVOTRA.UI.ViewModels
{
    public class GasSourceModuleCalibrationViewModel : WindowViewModelMainBase
    {
        NngCalibrationRole Role;
        private bool _IsPumpAssemblySupport;
        private string _S2PressureUnit;
        private string _S1ValueText;
        private string _S2ValueText;
        public ICommand SetS1ClearZeroCommand { get; private set; }
        public ICommand SetS2ClearZeroCommand { get; private set; }
        public ICommand StartCalibrationCommand { get; private set; }
        public ICommand GetGasSourceModuleInfoCommand { get; private set; }

        /// <summary>
        /// 判断是否有真实的对应硬件泵
        /// </summary>
        public bool IsPumpAssemblySupport
        {
            get { return _IsPumpAssemblySupport; }
            set { SetProperty(ref _IsPumpAssemblySupport, value); }
        }
        /// <summary>
        /// 是否是使用者
        /// </summary>
        public bool IsUser
        {
            get { return _IsUser; }
            set { SetProperty(ref _IsUser, value); }
        }
        /// <summary>
        /// 正在校准中
        /// </summary>
        public bool IsCalibrationing
        {
            get { return _IsCalibrationing; }
            set { SetProperty(ref _IsCalibrationing, value); }
        }
        /// <summary>
        /// S1的压力单位
        /// </summary>
        public string S1PressureUnit
        {
            get { return _S1PressureUnit; }
            set { SetProperty(ref _S1PressureUnit, value); }
        }
        /// <summary>
        ///  S2的压力单位
        /// </summary>
        public string S2PressureUnit
        {
            get { return _S2PressureUnit; }
            set { SetProperty(ref _S2PressureUnit, value); }
        }
        /// <summary>
        /// S1显示值
        /// </summary>
        public string S1ValueText
        {
            get { return _S1ValueText; }
            set { SetProperty(ref _S1ValueText, value); }
        }
        /// <summary>
        ///  S2显示值
        /// </summary>
        public string S2ValueText
        {
            get { return _S2ValueText; }
            set { SetProperty(ref _S2ValueText, value); }
        }

        LanguageResource rd = LanguageHelper.LanguageResource;
        private bool _IsUser = true;
        public bool _IsCalibrationing = false;
        private string _S1PressureUnit = string.Empty;



        public GasSourceModuleCalibrationViewModel(NngCalibrationRole role)
        {
            Role = role;
            // Every role other than User clears IsUser.
            IsUser = role == NngCalibrationRole.User ? true : false;
            // Read only here, so a later change in pump support is not seen by this page.
            IsPumpAssemblySupport = ControllerAPI.GetNngLiveData().IsPumpAssemblySupport;
            this.IsCalibrationing = false;
            SetS1ClearZeroCommand = new RelayCommand(this.SetS1ClearZero);
            SetS2ClearZeroCommand = new RelayCommand(this.SetS2ClearZero);
            StartCalibrationCommand = new RelayCommand(StartCalibration);
            GetGasSourceModuleInfoCommand = new RelayCommand(GetGasSourceModuleInfo);
            // Removing before adding keeps this instance's handler registered at most once.
            ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
            ControllerAPI.LiveDataReceived += this.ReceiveLiveData;
        }

        /// <summary>
        /// Only switches the view into its calibration state; no controller call is made here.
        /// </summary>
        private void StartCalibration()
        {
            this.IsCalibrationing = true;
        }

        private void GetGasSourceModuleInfo()
        {
            GasSourceModuleInfoDialog infoDialog = new GasSourceModuleInfoDialog();
            infoDialog.ShowDialog();

        }

        /// <summary>
        /// Zeroes S1 by passing true to SetGasSourcePMZero. With a pump, four steps must all pass:
        /// the exhaust command succeeds, the user confirms the exhaust dialog, live gas control
        /// info is present, and the output change succeeds. Only then does zeroing run. Any failed
        /// or declined step, including cancelling the dialog, leaves isSucc false and shows the
        /// failure message.
        /// </summary>
        private void SetS1ClearZero()
        {
            bool isSucc = false;
            if (this.IsPumpAssemblySupport)
            {
                var result = ControllerAPI.SetExhaust();
                if (result)
                {

                    GasExhaustDialog dialog = new GasExhaustDialog();
                    var dialogResult = dialog.ShowDialog();
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        var livedata = ControllerAPI.GetNngLiveData();
                        NngGasControlInfo controlInfo = livedata?.NngGasCtrlInfo;
                        if (controlInfo != null)
                        {
                            // The current pump and valve states are passed back unchanged, so only
                            // the two leading constants and the two positions given as true differ
                            // from the live outputs.
                            var Rdec = ControllerAPI.SetGasControlOutput_All(1, 1, controlInfo.Pump, true, controlInfo.V1,
                                controlInfo.V2, true, controlInfo.V4, controlInfo.V5, controlInfo.V6, controlInfo.IV);
                            if (Rdec)
                                isSucc = ControllerAPI.SetGasSourcePMZero(true);
                        }
                    }
                }
            }
            else
                isSucc = ControllerAPI.SetGasSourcePMZero(true);

            // One generic message covers every failure point, so it does not say which step
            // failed.
            if (!isSucc)
            {
                var language = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(language["ZeroClearing"], CombineMultiLanguage(new List<string>{language["ZeroClearing"], language["Failed"]}), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same sequence as SetS1ClearZero, but passes false to zero S2.
        /// </summary>
        private void SetS2ClearZero()
        {
            bool isSucc = false;
            if (this.IsPumpAssemblySupport)
            {
                var result = ControllerAPI.SetExhaust();
                if (result)
                {

                    GasExhaustDialog dialog = new GasExhaustDialog();
                    var dialogResult = dialog.ShowDialog();
                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        var livedata = ControllerAPI.GetNngLiveData();
                        NngGasControlInfo controlInfo = livedata?.NngGasCtrlInfo;
                        if (controlInfo != null)
                        {
                            var Rdec = ControllerAPI.SetGasControlOutput_All(1, 1, controlInfo.Pump, true, controlInfo.V1, controlInfo.V2, true, controlInfo.V4, controlInfo.V5, controlInfo.V6, controlInfo.IV);
                            if (Rdec)
                                isSucc = ControllerAPI.SetGasSourcePMZero(false);
                        }
                    }
                }
            }
            else
                isSucc = ControllerAPI.SetGasSourcePMZero(false);

            if (!isSucc)
            {
                var language = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(language["ZeroClearing"], CombineMultiLanguage(new List<string>{language["ZeroClearing"], language["Failed"]}), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Works in two steps. While IsCalibrationing is set, back only clears it and the page
        /// stays. Otherwise the handler is removed, the controller returns to measurement and the
        /// page closes.
        /// </summary>
        public override void GoBack()
        {
            if (IsCalibrationing)
            {
                IsCalibrationing = !IsCalibrationing;
            }
            else
            {
                ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                ControllerAPI.SetMeasure();
                base.GoBack();
            }
        }

        /// <summary>
        /// Same two-step behavior as GoBack, ending at the home page.
        /// </summary>
        public override void GoHomepage()
        {
            if (IsCalibrationing)
            {
                IsCalibrationing = !IsCalibrationing;
            }
            else
            {
                ControllerAPI.LiveDataReceived -= this.ReceiveLiveData;
                ControllerAPI.SetMeasure();
                base.GoHomepage();
            }
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // The null-conditional chain yields null if the frame, its RealTimeInfo list or the S1
            // entry is missing; if several S1 entries exist, the first is used.
            var s1Value = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.S1)?.ValueText;
            var s1Unit = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.S1)?.UnitText;
            // Value and unit change only when a unit is present, so a frame without S1 leaves the
            // last reading on screen.
            if (s1Unit != null)
            {
                this.S1PressureUnit = s1Unit;
                this.S1ValueText = s1Value;
            }
            // S2 is read and applied the same way as S1.
            var s2Value = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.S2)?.ValueText;
            var s2Unit = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.S2)?.UnitText;
            if (s2Unit != null)
            {
                this.S2PressureUnit = s2Unit;
                this.S2ValueText = s2Value;
            }
        }

    }
}
