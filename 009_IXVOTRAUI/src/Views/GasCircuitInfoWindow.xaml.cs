/*
 * Shows a gas circuit service screen that mirrors live controller data and lets the operator drive
 * each gas output by hand. The constructor subscribes ReceiveLiveData to
 * ControllerAPI.LiveDataReceived and fills the firmware build fields once. Each live update is
 * moved onto the UI thread and copied into the LiveData and GasCircuitInfo objects that the XAML
 * binds to. Button handlers send commands straight to ControllerAPI and never change the displayed
 * state themselves, so the screen only changes when the next live update reports the new state. A
 * failed command opens a modal dialog, and the go-back button closes the window through
 * CloseWindow with a false result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.Models;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// GasCircuitInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GasCircuitInfoWindow : RangeWindowBase
    {
        #region PL

        #region LiveData
        /// <summary>
        /// WPF creates the default LiveData instance once, when the property is registered, and
        /// shares that default value across instances, so a window that never assigns LiveData
        /// writes its updates into that shared object.
        /// </summary>
        public static readonly DependencyProperty LiveDataProperty = DependencyProperty.Register("LiveData", typeof(LiveData), typeof(FluidCircuitInfoWindow), new PropertyMetadata(new LiveData()));
        public LiveData LiveData
        {
            get { return (LiveData)GetValue(LiveDataProperty); }
            set { SetValue(LiveDataProperty, value); }
        }
        #endregion

        #region GasCircuitInfo
        /// <summary>
        /// ReceiveGasCircuitInfo changes this object's members in place rather than assigning a new
        /// object, so unless the property is set from outside, the shared default instance is the
        /// one that receives the values.
        /// </summary>
        public static readonly DependencyProperty GasCircuitInfoProperty = DependencyProperty.Register("GasCircuitInfo", typeof(GasCircuitInfo), typeof(GasCircuitInfoWindow), new PropertyMetadata(new GasCircuitInfo()));
        public GasCircuitInfo GasCircuitInfo
        {
            get { return (GasCircuitInfo)GetValue(GasCircuitInfoProperty); }
            set { SetValue(GasCircuitInfoProperty, value); }
        }
        #endregion

        #region LiquidCircuitInfo
        public static readonly DependencyProperty LiquidCircuitInfoProperty = DependencyProperty.Register("LiquidCircuitInfo", typeof(LiquidCircuitInfo), typeof(GasCircuitInfoWindow), new PropertyMetadata(new LiquidCircuitInfo()));
        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return (LiquidCircuitInfo)GetValue(LiquidCircuitInfoProperty); }
            set { SetValue(LiquidCircuitInfoProperty, value); }
        }
        #endregion

        #endregion

        #region Ctor & Public

        public GasCircuitInfoWindow()
        {
            this.InitializeComponent();
            // The handler is removed in btnGoBack_Click or when the window closes otherwise, so
            // updates keep arriving for as long as the window stays open.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            Closed += (s, e) => ControllerAPI.LiveDataReceived -= ReceiveLiveData;

            // Firmware build time and CRC text are read once here and are not refreshed while the
            // window stays open.
            NngFirmwareBuildInfo fwInfo = SystemAPI.GetFirmwareBuildInfo();

            tbBuidTime.Text = fwInfo.FirmwareBuildTime;
            tbCheckCode.Text = fwInfo.FirmwareCrcCheckCode;
        }

        #endregion

        #region Server Event

        /// <summary>
        /// Dispatcher.Invoke runs the copy on the window's UI thread and blocks the thread that
        /// raised the event until it finishes, so the bound objects are only touched on the UI
        /// thread.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            this.Dispatcher.Invoke(() =>
            {
                // TargetValueText must be numeric text in the current culture; double.Parse throws
                // on anything else, and Invoke passes that exception back to the code that raised
                // LiveDataReceived.
                this.LiveData.SetPoint = double.Parse(liveData.TargetValueText);
                this.LiveData.UnitID = liveData.UnitID;
                this.LiveData.UnitText = liveData.UnitText;
                this.LiveData.ControlStatus = liveData.ControlStatus;
                this.GasCircuitInfo.BaroText = liveData.ATMPM_PValueText;
                this.GasCircuitInfo.BaroUnit = liveData.ATMPM_UnitText;

                this.GasCircuitInfo.IsPumpAssemblySupport = liveData.IsPumpAssemblySupport;

                // When an update has no GasControlInfo, the valve and text fields keep the values
                // from the last update that had one.
                if (liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData.GasControlInfo);
                }


            });
        }

        /// <summary>
        /// Each valve flag is stored together with an "on"/"off" label, so V3 true gives V3Text
        /// "on" and V3 false gives "off"; the remaining text fields are copied unchanged.
        /// </summary>
        private void ReceiveGasCircuitInfo(GasControlInfo info)
        {
            // The valve button handlers negate these stored flags, so each flag must hold the
            // controller's last reported state.
            GasCircuitInfo.V1 = info.V1;
            GasCircuitInfo.V1Text = info.V1 ? "on" : "off";

            GasCircuitInfo.V2 = info.V2;
            GasCircuitInfo.V2Text = info.V2 ? "on" : "off";

            GasCircuitInfo.V3 = info.V3;
            GasCircuitInfo.V3Text = info.V3 ? "on" : "off";

            GasCircuitInfo.V4 = info.V4;
            GasCircuitInfo.V4Text = info.V4 ? "on" : "off";

            GasCircuitInfo.V5 = info.V5;
            GasCircuitInfo.V5Text = info.V5 ? "on" : "off";

            GasCircuitInfo.VVent = info.VVent;
            GasCircuitInfo.VVentText = info.VVent ? "on" : "off";

            GasCircuitInfo.IV = info.IV;
            GasCircuitInfo.IVText = info.IV ? "on" : "off";

            GasCircuitInfo.PumpText = info.PumpText;
            GasCircuitInfo.VInText = info.VInText;
            GasCircuitInfo.VOutText = info.VOutText;
            GasCircuitInfo.S1Text = info.S1Text;
            GasCircuitInfo.S2Text = info.S2Text;
            GasCircuitInfo.PMHText = info.PMHText;
            GasCircuitInfo.PMLText = info.PMLText;

        }

        #endregion

        #region Event

        /// <summary>
        /// DialogResult can only be set when the window was opened with ShowDialog, and WPF throws
        /// InvalidOperationException otherwise, so this window has to be shown modally.
        /// </summary>
        private void CloseWindow(bool result)
        {
            this.DialogResult = result;
            this.Close();
        }

        /// <summary>
        /// Sends the opposite of the last reported V2 state: V2 false sends true. If the user
        /// clicks again before a new update arrives, the same value is sent again.
        /// </summary>
        private void btnV2_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            var result = ControllerAPI.SetGasControlOutput_V2(!GasCircuitInfo.V2);
            if (!result)
            {
                // The failure dialog uses the localized "Setting" text as its title and builds its
                // message from the "Setting" and "Failed" resources; the command is not retried.
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens a numeric keypad limited to GasControlDef.Pump Lrv to Urv, with an empty format
        /// string and the current pump text as its start value. Nothing is sent if the keypad is
        /// cancelled.
        /// </summary>
        private void btnPump_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            string formatStr = string.Empty;
            var vrt = new MaterialDesignThemesBase.ValueRangeType(IXVOTRA.NngClient.Const.GasControlDef.Pump.Lrv, IXVOTRA.NngClient.Const.GasControlDef.Pump.Urv, formatStr);

            var win = new DigitalKeyboard("Pump", vrt, GasCircuitInfo.PumpText);

            if (win.ShowDialog() == true)
            {
                // float.Parse uses the current culture, so ReturnValue has to be numeric text;
                // this handler does no further range check before sending.
                var result = ControllerAPI.SetGasControlOutput_Pump(float.Parse(win.ReturnValue));
                if (!result)
                {
                    var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// V1 uses the same toggle and failure pattern as btnV2_Click.
        /// </summary>
        private void btnV1_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            var result = ControllerAPI.SetGasControlOutput_V1(!GasCircuitInfo.V1);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Sends the negation of the last reported IV flag.
        /// </summary>
        private void btnIV_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            var result = ControllerAPI.SetGasControlOutput_IV(!GasCircuitInfo.IV);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The vent valve is driven through SetGasControlOutput_Vent by negating the last reported
        /// VVent flag.
        /// </summary>
        private void btnVVent_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            var result = ControllerAPI.SetGasControlOutput_Vent(!GasCircuitInfo.VVent);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        private void btnV3_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            var result = ControllerAPI.SetGasControlOutput_V3(!GasCircuitInfo.V3);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// VIn and VOut share the GasControlDef.VOutVIn range, so changing that range affects both
        /// keypads.
        /// </summary>
        private void btnVIn_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            string formatStr = string.Empty;
            var vrt = new MaterialDesignThemesBase.ValueRangeType(IXVOTRA.NngClient.Const.GasControlDef.VOutVIn.Lrv, IXVOTRA.NngClient.Const.GasControlDef.VOutVIn.Urv, formatStr);

            var win = new DigitalKeyboard("VIn", vrt, GasCircuitInfo.VInText);

            if (win.ShowDialog() == true)
            {
                var result = ControllerAPI.SetGasControlOutput_VIn(float.Parse(win.ReturnValue));
                if (!result)
                {
                    var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Uses the same flow as btnVIn_Click, but starts from VOutText and sends through
        /// SetGasControlOutput_VOut.
        /// </summary>
        private void btnVOut_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            string formatStr = string.Empty;
            var vrt = new MaterialDesignThemesBase.ValueRangeType(IXVOTRA.NngClient.Const.GasControlDef.VOutVIn.Lrv, IXVOTRA.NngClient.Const.GasControlDef.VOutVIn.Urv, formatStr);

            var win = new DigitalKeyboard("VOut", vrt, GasCircuitInfo.VOutText);

            if (win.ShowDialog() == true)
            {
                var result = ControllerAPI.SetGasControlOutput_VOut(float.Parse(win.ReturnValue));
                if (!result)
                {
                    var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        private void btnV4_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            var result = ControllerAPI.SetGasControlOutput_V4(!GasCircuitInfo.V4);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// V5 goes through SetSafetyGasControlOutPut_V5 rather than the SetGasControlOutput_ calls
        /// used by the other valves; the toggle and the failure handling are the same.
        /// </summary>
        private void btnV5_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            var result = ControllerAPI.SetSafetyGasControlOutPut_V5(!GasCircuitInfo.V5);
            if (!result)
            {
                var dialog = new InformationDialog(res["Setting"], CombineMultiLanguage(new List<string>() { res["Setting"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Closes through CloseWindow with false, so the caller's ShowDialog returns false.
        /// </summary>
        private void btnGoBack_Click(object sender, MouseButtonEventArgs e)
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            CloseWindow(false);
        }

        /// <summary>
        /// Reads the range, unit, UnitId and PType fresh from the controller rather than from the
        /// bound LiveData, so the keypad limits follow the controller's current settings. The
        /// format string puts a space before the unit, so a unit text of kPa gives " kPa".
        /// </summary>
        private void btnSetPoint_Click(object sender, RoutedEventArgs e)
        {
            LanguageResource res = LanguageHelper.LanguageResource;

            var controllerTargetInfo = ControllerAPI.GetTargetInfo();

            string formatStr = " " + controllerTargetInfo.UnitText;
            var vrt = new MaterialDesignThemesBase.ValueRangeType(controllerTargetInfo.Lrv, controllerTargetInfo.Urv, formatStr);
            var win = new DigitalKeyboard(res["SetPoint"], vrt, controllerTargetInfo.TargetValueText);

            if (win.ShowDialog() == true)
            {
                // The UnitId and PType from GetTargetInfo are sent back unchanged, so only the
                // value is edited here; double.Parse needs numeric text in the current culture.
                var result = ControllerAPI.SetTarget(double.Parse(win.ReturnValue), controllerTargetInfo.UnitId, controllerTargetInfo.PType);

                if (!result.IsSuccess)
                {
                    // The failure code is turned into message text by NngMutualInfoHelper and
                    // shown in an ErrorInfoDialog, not the generic InformationDialog used by the
                    // valve buttons.
                    var errorMsg = Framework.NngMutualInfoHelper.GetSystemErrorMessage(result.Code);
                    var dialog1 = new ErrorInfoDialog(res["SetPoint"], errorMsg);
                    dialog1.ShowDialog();
                    return;
                }
            }
        }

        /// <summary>
        /// Only a false result from SetVent opens a dialog, titled with the localized "Evacuate"
        /// text.
        /// </summary>
        private void btnEvacuate_Click(object sender, RoutedEventArgs e)
        {
            bool result = ControllerAPI.SetVent();
            if (!result)
            {
                LanguageResource res = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(res["Evacuate"], CombineMultiLanguage(new List<string>() { res["Evacuate"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Measure follows the same pattern through SetMeasure.
        /// </summary>
        private void btnMeasure_Click(object sender, RoutedEventArgs e)
        {
            bool result = ControllerAPI.SetMeasure();
            if (!result)
            {
                LanguageResource res = LanguageHelper.LanguageResource;
                var dialog = new InformationDialog(res["Measure"], CombineMultiLanguage(new List<string>() { res["Measure"], res["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// SetControl returns a result with a code, like SetTarget does, so its failure message
        /// also comes from NngMutualInfoHelper.
        /// </summary>
        private void btnControl_Click(object sender, RoutedEventArgs e)
        {
            var result = ControllerAPI.SetControl();
            if (!result.IsSuccess)
            {
                LanguageResource res = LanguageHelper.LanguageResource;
                var errorMsg = Framework.NngMutualInfoHelper.GetSystemErrorMessage(result.Code);
                var dialog = new ErrorInfoDialog(res["Control"], errorMsg);
                dialog.ShowDialog();
                return;
            }
        }
        #endregion
    }

}
