/*
 * Bindable snapshot of a gas circuit for display. It holds gauge readings as text (vacuum,
 * differential, barometric, S1 and S2), inlet and outlet text, pump state text, a flag for the
 * pump assembly, and open states for the vent valve, valves V1–V6 and IV. Every property goes
 * through ObservableObject.SetProperty, so the view is notified only when a value actually
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    public class GasCircuitInfo : ObservableObject
    {
        /// <summary>
        /// Every text field starts as string.Empty rather than null, so bound text shows blank
        /// until the first update.
        /// </summary>
        private string _PMLText = string.Empty;
        private string _PMHText = string.Empty;
        private string _BaroText = string.Empty;
        private string _BaroUnit = string.Empty;
        private string _S1Text = string.Empty;
        private string _S2Text = string.Empty;
        private string _VInText = string.Empty;
        private string _VOutText = string.Empty;
        private string _PumpText = string.Empty;

        /// <summary>
        /// The boolean valve states start false. No code in this class links them to their matching
        /// text fields.
        /// </summary>
        private bool _IsPumpAssemblySupport;
        private bool _VVent;
        private bool _V1; 
        private bool _V2; 
        private bool _V3; 
        private bool _V4; 
        private bool _V5; 
        private bool _V6; 
        private bool _IV; 
        private string _VVentText = string.Empty;
        private string _V1Text = string.Empty;
        private string _V2Text = string.Empty;
        private string _V3Text = string.Empty;
        private string _V4Text = string.Empty;
        private string _V5Text = string.Empty;
        private string _V6Text = string.Empty;
        private string _IVText = string.Empty;
        private string _VExtVentText = string.Empty;


        /// <summary>
        /// 泵排气口是否显示
        /// </summary>
        public bool IsPumpAssemblySupport { get => _IsPumpAssemblySupport; set => SetProperty(ref _IsPumpAssemblySupport, value); }

        /// <summary>
        /// 真空计读数
        /// </summary>
        public string PMLText { get => _PMLText; set => SetProperty(ref _PMLText, value); }

        /// <summary>
        /// 差压计读数
        /// </summary>
        public string PMHText { get => _PMHText; set => SetProperty(ref _PMHText, value); }

        /// <summary>
        /// 大气压读数
        /// </summary>
        public string BaroText { get => _BaroText; set => SetProperty(ref _BaroText, value); }

        /// <summary>
        /// 大气压单位
        /// </summary>
        public string BaroUnit { get => _BaroUnit; set => SetProperty(ref _BaroUnit, value); }

        /// <summary>
        /// S1压力读数
        /// </summary>
        public string S1Text { get => _S1Text; set => SetProperty(ref _S1Text, value); }

        /// <summary>
        /// S2压力读数
        /// </summary>
        public string S2Text { get => _S2Text; set => SetProperty(ref _S2Text, value); }

        /// <summary>
        /// VInText and VOutText are plain strings. Like the other readings, any formatting and
        /// units are applied before the value is set.
        /// </summary>
        public string VInText { get => _VInText; set => SetProperty(ref _VInText, value); }
        public string VOutText { get => _VOutText; set => SetProperty(ref _VOutText, value); }
        /// <summary>
        /// 泵工作状态
        /// </summary>
        public string PumpText { get => _PumpText; set => SetProperty(ref _PumpText, value); }

        // 放气阀
        public bool VVent { get => _VVent; set => SetProperty(ref _VVent, value); }

        //S1输出管路开关量状态 
        // V1
        public bool V1 { get => _V1; set => SetProperty(ref _V1, value); }

        //S2输出管路开关量状态
        // V2
        public bool V2 { get => _V2; set => SetProperty(ref _V2, value); }

        // V3
        public bool V3 { get=> _V3; set => SetProperty(ref _V3, value); }

        // V4
        public bool V4 { get => _V4; set => SetProperty(ref _V4, value); }

        // V5
        public bool V5 { get => _V5; set => SetProperty(ref _V5, value); }

        // V6
        public bool V6 { get => _V6; set => SetProperty(ref _V6, value); }

        // IV
        public bool IV { get => _IV; set => SetProperty(ref _IV, value); }

        /// <summary>
        /// 放气阀开关量值
        /// </summary>
        public string VVentText { get => _VVentText; set => SetProperty(ref _VVentText, value); }
        /// <summary>
        /// S1输出管路开关量状态
        /// </summary>
        public string V1Text { get => _V1Text; set => SetProperty(ref _V1Text, value); }
        /// <summary>
        /// S2输出管路开关量状态
        /// </summary>
        public string V2Text { get => _V2Text; set => SetProperty(ref _V2Text, value); }

        /// <summary>
        /// These texts pair with V3–V6 and IV above. They start empty and change only when set
        /// directly.
        /// </summary>
        public string V3Text { get => _V3Text; set => SetProperty(ref _V3Text, value); }
        public string V4Text { get => _V4Text; set => SetProperty(ref _V4Text, value); }
        public string V5Text { get => _V5Text; set => SetProperty(ref _V5Text, value); }
        public string V6Text { get => _V6Text; set => SetProperty(ref _V6Text, value); }
        public string IVText { get => _IVText; set => SetProperty(ref _IVText, value); }

        /// <summary>
        /// 泵排气测放气阀开关量值
        /// </summary>
        public string VExtVentText { get => _VExtVentText; set => SetProperty(ref _VExtVentText, value); }
    }
}
