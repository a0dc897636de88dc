/*
 * Service window for the liquid circuit. It mirrors live controller data into two bound objects
 * and lets the user set individual circuit parts. The constructor enters the controller's
 * liquid-circuit view and subscribes ReceiveLiveData to ControllerAPI.LiveDataReceived. Each event
 * refreshes LiveData and, when the payload carries circuit data, LiquidCircuitInfo. The button
 * handlers take their keyboard defaults from those objects, send values through ControllerAPI and
 * show a dialog only when a call fails; the shown values change only when later live data reports
 * them.
 */
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using System.Windows;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// FluidCircuitInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FluidCircuitInfoWindow 
    {
        /// <summary>
        /// The default LiveData in the metadata is created once for the class, so every window that
        /// never sets this property shares that one object, and ReceiveLiveData updates it in
        /// place.
        /// </summary>
        public static readonly DependencyProperty LiveDataProperty = DependencyProperty.Register("LiveData", typeof(LiveData), typeof(FluidCircuitInfoWindow), new PropertyMetadata(new LiveData()));
        public LiveData LiveData
        {
            get { return (LiveData)GetValue(LiveDataProperty); }
            set { SetValue(LiveDataProperty, value); }
        }


        /// <summary>
        /// As with LiveData, the default LiquidCircuitInfo object is shared by all windows that
        /// leave the property unset, and ReceiveLiquidCircuitInfo changes its members rather than
        /// replacing it.
        /// </summary>
        public static readonly DependencyProperty LiquidCircuitInfoProperty =
            DependencyProperty.Register("LiquidCircuitInfo", typeof(LiquidCircuitInfo), typeof(FluidCircuitInfoWindow), new PropertyMetadata(new LiquidCircuitInfo()));

        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get { return (LiquidCircuitInfo)GetValue(LiquidCircuitInfoProperty); }
            set { SetValue(LiquidCircuitInfoProperty, value); }
        }

        /// <summary>
        /// Switches the controller into the liquid-circuit view and subscribes to live data;
        /// btnGoBack_Click undoes both steps, and so does any other close. A failed entry is only
        /// logged, so the window still opens.
        /// </summary>
        public FluidCircuitInfoWindow()
        {
            InitializeComponent();

            if (!ControllerAPI.EntryLiquidCircuitInfo())
            {
                Xmas12.Log.LogHelper.Warn("ControllerAPI.EntryLiquidCircuitInfo Error");
            }
            // Subscribing after the entry call means live data is only handled once the controller
            // has been asked to switch views; the handler stays attached until go back or Closed
            // removes it.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
            // A window closed other than by go back (a home-screen change closes them all) leaves
            // the view and the live data too.
            Closed += (s, e) => { ControllerAPI.ExitLiquidCircuitInfo(); ControllerAPI.LiveDataReceived -= ReceiveLiveData; };

            // Firmware build time and check code are read once here and are not refreshed while
            // the window stays open.
            var info = SystemAPI.GetFirmwareBuildInfo();
            tbBuidTime.Text = info.FirmwareBuildTime;
            tbCheckCode.Text = info.FirmwareCrcCheckCode;
        }

        /// <summary>
        /// Runs on whatever thread raises LiveDataReceived and moves all work onto the window's
        /// dispatcher.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Invoke runs the copy on the dispatcher thread and blocks the raising thread until it
            // finishes, so the bound objects are only changed on the UI thread.
            Dispatcher.Invoke(new System.Action(() =>
            {
                // The set point arrives as text and is parsed with the current culture; unit and
                // control status are copied unchanged.
                LiveData.SetPoint = double.Parse(liveData.TargetValueText);
                LiveData.UnitID = liveData.UnitID;
                LiveData.UnitText = liveData.UnitText;
                LiveData.ControlStatus = liveData.ControlStatus;

                // Payloads without circuit data leave LiquidCircuitInfo untouched, so the panel
                // keeps showing the last values it received.
                if (liveData.LiquidCircuitInfo != null)
                {
                    ReceiveLiquidCircuitInfo(liveData);
                }


            }));
        }

        /// <summary>
        /// Copies the circuit fields member by member into the existing bound object, mostly using
        /// the controller's preformatted text rather than the raw numbers.
        /// </summary>
        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            var liquidCircuitInfo = liveData.LiquidCircuitInfo;
            LiquidCircuitInfo.PistonOut = liquidCircuitInfo.PistonOutText;
            LiquidCircuitInfo.PistonPos = liquidCircuitInfo.PistonPosText;
            LiquidCircuitInfo.PistonRpm = liquidCircuitInfo.PistonRpm;

            LiquidCircuitInfo.PumpOut = liquidCircuitInfo.PumpOutText;
            LiquidCircuitInfo.PumpRpm = liquidCircuitInfo.PumpRpm;
            LiquidCircuitInfo.PumpCurrent = liquidCircuitInfo.PumpCurrentText;

            // The raw Viso flag is kept alongside its text because btnViso_Click sends its inverse
            // to toggle the valve state.
            LiquidCircuitInfo.Viso = liquidCircuitInfo.Viso;
            LiquidCircuitInfo.VisoText = liquidCircuitInfo.Viso ? "on" : "off";
            LiquidCircuitInfo.VinH = liquidCircuitInfo.VinHText;
            LiquidCircuitInfo.VoutH = liquidCircuitInfo.VoutHText;
            LiquidCircuitInfo.VinL = liquidCircuitInfo.VinLText;
            LiquidCircuitInfo.VoutL = liquidCircuitInfo.VoutLText;

            LiquidCircuitInfo.Pctl = liquidCircuitInfo.PctlText;
            LiquidCircuitInfo.PMH = liquidCircuitInfo.PMHText;
            LiquidCircuitInfo.PML = liquidCircuitInfo.PMLText;

            LiquidCircuitInfo.Pin = liquidCircuitInfo.PinText;
            // Value and unit are joined with a space, for example "1.25" and "bar" give "1.25
            // bar".
            LiquidCircuitInfo.Ext = liveData.ExtPM_PValueText + " " + liveData.ExtPM_UnitText;

            // Drive outputs use capitalised "On"/"Off", unlike the lowercase text used for Viso.
            LiquidCircuitInfo.DRV1 = liveData.ExtendInterfaceStatus.DRV1 ? "On" : "Off";
            LiquidCircuitInfo.DRV2 = liveData.ExtendInterfaceStatus.DRV2 ? "On" : "Off";


            // Stored as plain text through interpolation, so a progress of 42 displays as "42".
            LiquidCircuitInfo.ControlExecutinngProgress = $"{liveData.ControlExecutinngProgress}";

        }

        /// <summary>
        /// Sets DialogResult before closing, so the result is what the caller's ShowDialog returns.
        /// </summary>
        private void CloseWindow(bool result)
        {
            DialogResult = result;
            this.Close();
        }

        /// <summary>
        /// Asks for a new piston output on the numeric keyboard, within a 0 to 1 range with no
        /// unit, starting from the displayed text.
        /// </summary>
        private void btnPiston_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("PistonOut",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.PistonOut);

            // Nothing is sent if the keyboard dialog is not confirmed.
            if (digitalKeyboard.ShowDialog().Value)
            {
                // ReturnValue is parsed as a float with the current culture before it goes to the
                // controller.
                bool bResult = ControllerAPI.SetLiquidCircuitPistonOut(float.Parse(digitalKeyboard.ReturnValue));
                // A false return only shows a localized "Setting" / "Failed" dialog; the displayed
                // value is not reverted or changed here.
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same flow as btnPiston_Click, but the confirmed value goes to SetLiquidCircuitPumpOut.
        /// </summary>
        private void btnPump_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("PumpOut",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.PumpOut);

            if (digitalKeyboard.ShowDialog().Value)
            {
                bool bResult = ControllerAPI.SetLiquidCircuitPumpOut(float.Parse(digitalKeyboard.ReturnValue));
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Toggles Viso without a keyboard by sending the inverse of the last reported state; until
        /// live data arrives, that is whatever the bound object already holds.
        /// </summary>
        private void btnViso_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;


            // The new state is not written back locally; the button text changes only when the
            // next live data reports it.
            bool bResult = ControllerAPI.SetLiquidCircuitViso(!this.LiquidCircuitInfo.Viso);

            if (!bResult)
            {
                InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                    CombineMultiLanguage(new System.Collections.Generic.List<string>()
                    {
                        Multi_language["Setting"], Multi_language["Failed"]
                    }), false);

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same keyboard flow as the piston, with the VinH text as default and SetLiquidCircuitVInH
        /// as the target.
        /// </summary>
        private void btnVinH_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("VinH",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.VinH);

            if (digitalKeyboard.ShowDialog().Value)
            {
                bool bResult = ControllerAPI.SetLiquidCircuitVInH(float.Parse(digitalKeyboard.ReturnValue));
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same keyboard flow as the piston, sending the confirmed value through
        /// SetLiquidCircuitVOutH.
        /// </summary>
        private void btnVoutH_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("VoutH",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.VoutH);

            if (digitalKeyboard.ShowDialog().Value)
            {
                bool bResult = ControllerAPI.SetLiquidCircuitVOutH(float.Parse(digitalKeyboard.ReturnValue));
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same keyboard flow as the piston, sending the confirmed value through
        /// SetLiquidCircuitVInL.
        /// </summary>
        private void btnVinL_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("VinL",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.VinL);

            if (digitalKeyboard.ShowDialog().Value)
            {
                bool bResult = ControllerAPI.SetLiquidCircuitVInL(float.Parse(digitalKeyboard.ReturnValue));
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same keyboard flow as the piston, sending the confirmed value through
        /// SetLiquidCircuitVOutL.
        /// </summary>
        private void btnVoutL_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;


            string unit = "";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("VoutL",
                new MaterialDesignThemesBase.ValueRangeType(0, 1, unit, true, true), this.LiquidCircuitInfo.VoutL);

            if (digitalKeyboard.ShowDialog().Value)
            {
                bool bResult = ControllerAPI.SetLiquidCircuitVOutL(float.Parse(digitalKeyboard.ReturnValue));
                if (!bResult)
                {
                    InformationDialog dialog = new InformationDialog(Multi_language["Setting"],
                        CombineMultiLanguage(new System.Collections.Generic.List<string>()
                        {
                            Multi_language["Setting"], Multi_language["Failed"]
                        }), false);

                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Leaves the liquid-circuit view, unsubscribes, and closes with a false result. A failed
        /// exit is only logged.
        /// </summary>
        private void btnGoBack_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!ControllerAPI.ExitLiquidCircuitInfo())
            {
                Xmas12.Log.LogHelper.Warn("ControllerAPI.ExitLiquidCircuitInfo Error");
            }
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;

            // Closing raises Closed, whose handler repeats the exit call and the unsubscribe;
            // removing a handler that is already gone does nothing.
            CloseWindow(false);
        }

        /// <summary>
        /// Unlike the circuit buttons, the set point range, unit and default come from the
        /// controller's current target rather than from the bound objects.
        /// </summary>
        private void btnSetPoint_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            var target = ControllerAPI.GetTargetInfo();

            // The leading space separates the unit from the number on the keyboard, for example
            // "bar" becomes " bar".
            string unit = $" {target.UnitText}";

            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(Multi_language["SetPoint"], new MaterialDesignThemesBase.ValueRangeType(target.Lrv, target.Urv, unit, true, true), target.TargetValueText);

            if (digitalKeyboard.ShowDialog().Value)
            {
                // Unit id and pressure type are passed back as read, so only the value changes.
                var result = ControllerAPI.SetTarget(double.Parse(digitalKeyboard.ReturnValue), target.UnitId, target.PType);
                // This call returns a result with a code, so a failure shows the system error
                // message for that code instead of a generic "Failed" text.
                if (!result.IsSuccess)
                {
                    ErrorInfoDialog dialog = new ErrorInfoDialog(Multi_language["SetPoint"],
                        NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Sends the vent command directly, with no keyboard or confirmation; a false return shows
        /// the localized "Evacuate" failure dialog.
        /// </summary>
        private void btnEvacuate_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            bool bResult = ControllerAPI.SetVent();
            if (!bResult)
            {
                InformationDialog dialog = new InformationDialog(Multi_language["Evacuate"],
                    CombineMultiLanguage(new System.Collections.Generic.List<string>()
                    {
                        Multi_language["Evacuate"], Multi_language["Failed"]
                    }), false);

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the controller to measuring with one call, reporting only a false return.
        /// </summary>
        private void btnMeasure_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;


            bool bResult = ControllerAPI.SetMeasure();
            if (!bResult)
            {
                InformationDialog dialog = new InformationDialog(Multi_language["Measure"],
                    CombineMultiLanguage(new System.Collections.Generic.List<string>()
                    {
                        Multi_language["Measure"], Multi_language["Failed"]
                    }), false);

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Like btnSetPoint_Click, failure is reported by error code through ErrorInfoDialog rather
        /// than with a generic failure text.
        /// </summary>
        private void btnControl_Click(object sender, RoutedEventArgs e)
        {
            var Multi_language = LanguageHelper.LanguageResource;

            var result = ControllerAPI.SetControl();
            if (!result.IsSuccess)
            {
                ErrorInfoDialog dialog = new ErrorInfoDialog(Multi_language["Control"],
                    NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                dialog.ShowDialog();
            }
        }
    }
}
