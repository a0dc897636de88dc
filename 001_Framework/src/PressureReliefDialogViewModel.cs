/*
 * Drives a pressure relief run on the controller and mirrors its progress into a dialog. The
 * constructor resets progress, reads once whether the controller is liquid or gas, and calls
 * Start. Start sends the exhaust command and subscribes ReceiveLiveData to the controller's
 * live-data event. Each update copies unit and status, refreshes either the liquid or the gas
 * circuit readings, and tracks progress while the status is Exhaust. When progress reaches 100 or
 * more, StopTest switches the controller to measure mode and unsubscribes; the dialog closes with
 * true at exactly 100, or stays open with an error text above 100. Exit runs the same StopTest and
 * closes with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Windows;

namespace Framework
{
    public class PressureReliefDialogViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Stops the run before closing, so the live-data handler is removed even when the run is
        /// abandoned.
        /// </summary>
        public IRelayCommand ExitCommand { get; private set; }

        private string _TipText = string.Empty;
        /// <summary>
        /// 提示文本
        /// </summary>
        public string TipText
        {
            get { return _TipText; }
            set { SetProperty(ref _TipText, value); }
        }

        /// <summary>
        /// ReceiveLiveData writes unit, status and, during Exhaust, progress into this instance
        /// rather than replacing it.
        /// </summary>
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }

        /// <summary>
        /// Fixed at construction from ControllerAPI.IsLiquidControl. It decides which circuit
        /// object ReceiveLiveData refreshes; the other object keeps its initial values.
        /// </summary>
        private bool _IsLiquidControl = false;
        public bool IsLiquidControl
        {
            get { return _IsLiquidControl; }
            set { SetProperty(ref _IsLiquidControl, value); }
        }

        /// <summary>
        /// Both circuit objects exist from construction, so neither property is null before the
        /// first update. Only the one chosen by IsLiquidControl is ever refreshed.
        /// </summary>
        private LiquidCircuitInfoData _LiquidCircuitInfo = new LiquidCircuitInfoData();
        /// <summary>
        /// 液压回路信息
        /// </summary>
        public LiquidCircuitInfoData LiquidCircuitInfo
        {
            get { return _LiquidCircuitInfo; }
            set { SetProperty(ref _LiquidCircuitInfo, value); }
        }

        private GasCircuitInfoData _GasCircuitInfo = new GasCircuitInfoData();
        /// <summary>
        /// 气压回路信息
        /// </summary>
        public GasCircuitInfoData GasCircuitInfo
        {
            get { return _GasCircuitInfo; }
            set { SetProperty(ref _GasCircuitInfo, value); }
        }

        public PressureReliefDialogViewModel()
        {
            ExitCommand = new RelayCommand(Exit);
            // Progress starts at 0, and IsLiquidControl is read before Start subscribes, so even
            // the first update takes the right circuit branch.
            LiveData.ControlExecutinngProgress = 0;
            IsLiquidControl = ControllerAPI.IsLiquidControl;
            Start();
        }

        /// <summary>
        /// Runs on whichever thread raises ControllerAPI.LiveDataReceived. Only the completion
        /// block below is sent to the UI dispatcher; the field copies above it run on the raising
        /// thread.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            // Status is copied before the checks below, because they read it from the local
            // LiveData rather than from the argument.
            LiveData.ControlStatus = liveData.ControlStatus;

            #region 回路信息更新
            // A null circuit block in an update is skipped, so the previous readings stay on
            // screen.
            if (IsLiquidControl)
            {
                if (liveData.LiquidCircuitInfo != null)
                {
                    ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
                }
            }
            else
            {
                if (liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData.GasControlInfo);
                }
            }
            #endregion

            // Progress is copied only while the status is Exhaust. Example: an Exhaust update with
            // 40 shows 40; a following update in another status changes the status but leaves 40
            // shown.
            if (LiveData.ControlStatus == ControllerRunningStatus.Exhaust)
                LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;

            // Completion needs status Exhaust and incoming progress of 100 or more. At exactly 100
            // the run counts as a success and the dialog closes. Above 100, for example 101, the
            // error text is shown and the dialog stays open.
            if (LiveData.ControlStatus == ControllerRunningStatus.Exhaust && liveData.ControlExecutinngProgress >= 100)
            {
                // Dispatcher.Invoke waits until the UI thread has run this block before the
                // handler returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var LR = LanguageHelper.LanguageResource;

                    string Title = LR["SystemPressureRelief"];
                    string Message = string.Empty;
                    // The guard above admits only progress of at least 100, so exactly one of the
                    // two branches applies. FSO then decides whether to close.
                    bool FSO = true;
                    if (LiveData.ControlExecutinngProgress == 100)
                    {
                        Message = LR["DiagnoseSuccessTip"];
                        FSO = true;
                    }
                    else if (LiveData.ControlExecutinngProgress > 100)
                    {
                        Message = LR["ErrorMessage_1001"];
                        FSO = false;
                    }
                    // StopTest must run after the progress check, because it resets progress to 0.
                    // It must also run before TipText is set, because it clears TipText. Reversing
                    // either order would lose the result or the message.
                    StopTest();
                    TipText = Message;
                    if (FSO)
                    {
                        // Closing with true is kept for the exact-100 case. After an error the
                        // handler is already unsubscribed, so the window stays open with the
                        // message and gets no further updates.
                        RaiseCloseRequest(true);
                    }
                }));
            }
        }

        /// <summary>
        /// Copies only the eight pressure texts. The valve, pump and piston members of
        /// LiquidCircuitInfoData are not touched, so they keep their initial null, false or zero.
        /// </summary>
        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            #region 压力信息
            LiquidCircuitInfo.VinH = info.VinHText;
            LiquidCircuitInfo.VoutH = info.VoutHText;

            LiquidCircuitInfo.VinL = info.VinLText;
            LiquidCircuitInfo.VoutL = info.VoutLText;

            LiquidCircuitInfo.Pctl = info.PctlText;

            LiquidCircuitInfo.PMH = info.PMHText;
            LiquidCircuitInfo.PML = info.PMLText;
            LiquidCircuitInfo.Pin = info.PinText;
            #endregion
        }

        /// <summary>
        /// Copies four texts from the gas block. Valve states, barometer, PMLText/PMHText and pump
        /// texts in GasCircuitInfoData stay at their defaults.
        /// </summary>
        private void ReceiveGasCircuitInfo(GasControlInfo info)
        {
            #region 压力信息
            GasCircuitInfo.S1Text = info.S1Text;
            GasCircuitInfo.S2Text = info.S2Text;
            GasCircuitInfo.VInText = info.VInText;
            GasCircuitInfo.VOutText = info.VOutText;
            #endregion
        }

        /// <summary>
        /// 启动
        /// </summary>
        private void Start()
        {
            // Order: exhaust command, then subscription, then the in-progress tip text. Each call
            // adds one more subscription, so it must be matched by a single StopTest.
            var LR = LanguageHelper.LanguageResource;
            ControllerAPI.SetExhaust();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            TipText = LR["MaintenancePressureReliefDoingTip"];
        }

        /// <summary>
        /// isBack chooses the controller's next mode. False, the default and the only value used in
        /// this class, sends SetMeasure; true sends SetVent. In both cases the tip is cleared, the
        /// handler removed and progress reset to 0.
        /// </summary>
        private void StopTest(bool isBack = false)
        {
            if (!isBack)
                ControllerAPI.SetMeasure();
            else ControllerAPI.SetVent();
            TipText = string.Empty;
            // Removing the handler ends all further updates to this view model. Without it,
            // ControllerAPI would keep calling ReceiveLiveData after the run ends.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            LiveData.ControlExecutinngProgress = 0;
        }

        /// <summary>
        /// Stops first, so the controller leaves exhaust mode and the handler is removed. It then
        /// closes with false, unlike the true used after a complete run.
        /// </summary>
        private void Exit()
        {
            StopTest();
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// Display texts of the liquid circuit. The string fields have no initializer, so they are
        /// null until ReceiveLiquidCircuitInfo first fills them.
        /// </summary>
        public class LiquidCircuitInfoData : ObservableObject
        {
            #region 压力信息

            private string _PML;
            /// <summary>
            /// 测量压力 低压.
            /// </summary>
            public string PML
            {
                get { return _PML; }
                set { SetProperty(ref _PML, value); }
            }

            private string _PMH;
            /// <summary>
            /// 测量压力 高压.
            /// </summary>
            public string PMH
            {
                get { return _PMH; }
                set { SetProperty(ref _PMH, value); }
            }

            private string _Pin;
            /// <summary>
            /// 输入压力
            /// </summary>
            public string Pin
            {
                get { return _Pin; }
                set { SetProperty(ref _Pin, value); }
            }

            private string _Pctl;
            /// <summary>
            /// 调节压力
            /// </summary>
            public string Pctl
            {
                get { return _Pctl; }
                set { SetProperty(ref _Pctl, value); }
            }

            private string _VinL;
            /// <summary>
            /// 低压通道输入压力
            /// </summary>
            public string VinL
            {
                get { return _VinL; }
                set { SetProperty(ref _VinL, value); }
            }

            private string _VoutL;
            /// <summary>
            /// 低压通道输出压力
            /// </summary>
            public string VoutL
            {
                get { return _VoutL; }
                set { SetProperty(ref _VoutL, value); }
            }

            private string _VinH;
            /// <summary>
            /// 高压通道输入压力
            /// </summary>
            public string VinH
            {
                get { return _VinH; }
                set { SetProperty(ref _VinH, value); }
            }

            private string _VoutH;
            /// <summary>
            /// 高压通道输出压力
            /// </summary>
            public string VoutH
            {
                get { return _VoutH; }
                set { SetProperty(ref _VoutH, value); }
            }

            /// <summary>
            /// The valve's state and its display text are separate members, and
            /// ReceiveLiquidCircuitInfo sets neither.
            /// </summary>
            private bool _Viso;
            /// <summary>
            /// 截止阀开关
            /// </summary>
            public bool Viso
            {
                get { return _Viso; }
                set { SetProperty(ref _Viso, value); }
            }

            private string _VisoText;
            /// <summary>
            /// 截止阀开关
            /// </summary>
            public string VisoText
            {
                get { return _VisoText; }
                set { SetProperty(ref _VisoText, value); }
            }

            private string _PumpOut;
            /// <summary>
            /// 液压泵输出
            /// </summary>
            public string PumpOut
            {
                get { return _PumpOut; }
                set { SetProperty(ref _PumpOut, value); }
            }

            /// <summary>
            /// PumpRpm and PistonRpm are the only float members; the rest are display strings or a
            /// bool.
            /// </summary>
            private float _PumpRpm;
            /// <summary>
            /// 液压泵转速
            /// </summary>
            public float PumpRpm
            {
                get { return _PumpRpm; }
                set { SetProperty(ref _PumpRpm, value); }
            }

            private string _PumpCurrent;
            /// <summary>
            /// 液压泵电流
            /// </summary>
            public string PumpCurrent
            {
                get { return _PumpCurrent; }
                set { SetProperty(ref _PumpCurrent, value); }
            }

            private string _PistonOut;
            /// <summary>
            /// 伺服活塞输出
            /// </summary>
            public string PistonOut
            {
                get { return _PistonOut; }
                set { SetProperty(ref _PistonOut, value); }
            }

            private string _PistonPos;
            /// <summary>
            /// 伺服活塞位置
            /// </summary>
            public string PistonPos
            {
                get { return _PistonPos; }
                set { SetProperty(ref _PistonPos, value); }
            }

            private float _PistonRpm;
            /// <summary>
            /// 伺服活塞速度
            /// </summary>
            public float PistonRpm
            {
                get { return _PistonRpm; }
                set { SetProperty(ref _PistonRpm, value); }
            }

            #endregion
        }

        /// <summary>
        /// Display texts and valve states of the gas circuit. Unlike the liquid class, every string
        /// here starts as string.Empty, so no text is null before an update.
        /// </summary>
        public class GasCircuitInfoData : ObservableObject
        {
            #region 压力信息

            private bool _IsPumpAssemblySupport;
            /// <summary>
            /// 是否支持泵组件
            /// </summary>
            public bool IsPumpAssemblySupport
            {
                get { return _IsPumpAssemblySupport; }
                set { SetProperty(ref _IsPumpAssemblySupport, value); }
            }

            private string _PMLText = string.Empty;
            /// <summary>
            /// 气泵回路压力 低量
            /// </summary>
            public string PMLText
            {
                get { return _PMLText; }
                set { SetProperty(ref _PMLText, value); }
            }

            private string _PMHText = string.Empty;
            /// <summary>
            /// 气泵回路压力 高量
            /// </summary>
            public string PMHText
            {
                get { return _PMHText; }
                set { SetProperty(ref _PMHText, value); }
            }

            /// <summary>
            /// 气压计压力
            /// </summary>
            public string BaroText {
                // From here on, backing fields are declared below their properties; that order has
                // no effect on behaviour.
                get { return _BaroText; }
                set { SetProperty(ref _BaroText, value); }
            }
            private string _BaroText = string.Empty;

            /// <summary>
            /// 气压计单位
            /// </summary>
            public string BaroUnit {
                get { return _BaroUnit; }
                set { SetProperty(ref _BaroUnit, value); }
            }
            private string _BaroUnit = string.Empty;

            /// <summary>
            /// 传感器1压力
            /// </summary>
            public string S1Text
            {
                get { return _S1Text; }
                set { SetProperty(ref _S1Text, value); }
            }
            private string _S1Text = string.Empty;
            /// <summary>
            /// 传感器2压力
            /// </summary>
            public string S2Text
            {
                get { return _S2Text; }
                set { SetProperty(ref _S2Text, value); }
            }
            private string _S2Text = string.Empty;
            /// <summary>
            /// 调节阀输入压力
            /// </summary>
            public string VInText
            {
                get { return _VInText; }
                set { SetProperty(ref _VInText, value); }
            }
            private string _VInText = string.Empty;
            /// <summary>
            /// 调节阀输出压力
            /// </summary>
            public string VOutText
            {
                get { return _VOutText; }
                set { SetProperty(ref _VOutText, value); }
            }
            private string _VOutText = string.Empty;
            /// <summary>
            /// 泵回路输出压力
            /// </summary>
            public string PumpText
            {
                get { return _PumpText; }
                set { SetProperty(ref _PumpText, value); }
            }
            private string _PumpText = string.Empty;

            /// <summary>
            /// Each valve is held as a bool state plus a separate text. The two are independent, so
            /// setting one does not update the other.
            /// </summary>
            private bool _VVent;
            /// <summary>
            /// 放大阀
            /// </summary>
            public bool VVent
            {
                get { return _VVent; }
                set { SetProperty(ref _VVent, value); }
            }
            private string _VVentText = string.Empty;
            /// <summary>
            /// 放大阀
            /// </summary>
            public string VVentText
            {
                get { return _VVentText; }
                set { SetProperty(ref _VVentText, value); }
            }

            private bool _V1;
            /// <summary>
            /// 阀门1是否启
            /// </summary>
            public bool V1
            {
                get { return _V1; }
                set { SetProperty(ref _V1, value); }
            }
            private string _V1Text = string.Empty;
            /// <summary>
            /// 阀门1的通断状态
            /// </summary>
            public string V1Text
            {
                get { return _V1Text; }
                set { SetProperty(ref _V1Text, value); }
            }

            private bool _V2;
            /// <summary>
            /// 阀门2是否启
            /// </summary>
            public bool V2
            {
                get { return _V2; }
                set { SetProperty(ref _V2, value); }
            }
            private string _V2Text = string.Empty;
            /// <summary>
            /// 阀门2的通断状态
            /// </summary>
            public string V2Text
            {
                get { return _V2Text; }
                set { SetProperty(ref _V2Text, value); }
            }

            private bool _V3;
            /// <summary>
            /// 阀门3是否启
            /// </summary>
            public bool V3
            {
                get { return _V3; }
                set { SetProperty(ref _V3, value); }
            }
            private string _V3Text = string.Empty;
            /// <summary>
            /// 阀门3的通断状态
            /// </summary>
            public string V3Text
            {
                get { return _V3Text; }
                set { SetProperty(ref _V3Text, value); }
            }

            private bool _V4;
            /// <summary>
            /// 阀门4是否启
            /// </summary>
            public bool V4
            {
                get { return _V4; }
                set { SetProperty(ref _V4, value); }
            }
            private string _V4Text = string.Empty;
            /// <summary>
            /// 阀门4的通断状态
            /// </summary>
            public string V4Text
            {
                get { return _V4Text; }
                set { SetProperty(ref _V4Text, value); }
            }

            private bool _V5;
            /// <summary>
            /// 阀门5是否启
            /// </summary>
            public bool V5
            {
                get { return _V5; }
                set { SetProperty(ref _V5, value); }
            }
            private string _V5Text = string.Empty;
            /// <summary>
            /// 阀门5的通断状态
            /// </summary>
            public string V5Text
            {
                get { return _V5Text; }
                set { SetProperty(ref _V5Text, value); }
            }

            private bool _V6;
            /// <summary>
            /// 阀门6是否启
            /// </summary>
            public bool V6
            {
                get { return _V6; }
                set { SetProperty(ref _V6, value); }
            }
            private string _V6Text = string.Empty;
            /// <summary>
            /// 阀门6的通断状态
            /// </summary>
            public string V6Text
            {
                get { return _V6Text; }
                set { SetProperty(ref _V6Text, value); }
            }

            private bool _IV;
            /// <summary>
            /// 进气阀
            /// </summary>
            public bool IV
            {
                get { return _IV; }
                set { SetProperty(ref _IV, value); }
            }
            private string _IVText = string.Empty;
            /// <summary>
            /// 进气阀的通断状态
            /// </summary>
            public string IVText
            {
                get { return _IVText; }
                set { SetProperty(ref _IVText, value); }
            }

            /// <summary>
            /// This valve has only a text form, with no matching bool.
            /// </summary>
            private string _VExtVentText = string.Empty;
            /// <summary>
            /// 外部放空阀
            /// </summary>
            public string VExtVentText
            {
                get { return _VExtVentText; }
                set { SetProperty(ref _VExtVentText, value); }
            }
            #endregion
        }
    }
}
