/*
 * Bindable snapshot of a liquid circuit for display. It holds pressure readings, low- and
 * high-side inlet and outlet values, the Viso valve state and its text, pump and piston output,
 * position, speed and current, the Ext and DRV1/DRV2 values, and the text of a running control's
 * progress. Every property goes through ObservableObject.SetProperty, which raises PropertyChanged
 * only when a value changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    public class LiquidCircuitInfo: ObservableObject
    {
        /// <summary>
        /// Pml
        /// </summary>
        public string PML { get => _PML; set => SetProperty(ref _PML, value); }

        /// <summary>
        /// Pmh
        /// </summary>
        public string PMH { get => _PMH; set => SetProperty(ref _PMH, value); }

        /// <summary>
        /// 大气压
        /// </summary>
        public string Pin { get => _Pin; set => SetProperty(ref _Pin, value); }

        /// <summary>
        /// P控
        /// </summary>
        public string Pctl { get => _Pctl; set => SetProperty(ref _Pctl, value); }

        public string VinL { get => _VinL; set => SetProperty(ref _VinL, value); }

        public string VoutL { get => _VoutL; set => SetProperty(ref _VoutL, value); }

        public string VinH { get => _VinH; set => SetProperty(ref _VinH, value); }

        public string VoutH { get => _VoutH; set => SetProperty(ref _VoutH, value); }

        /// <summary>
        /// 助力阀
        /// </summary>
        public bool Viso { get => _Viso; set => SetProperty(ref _Viso, value); }

        public string VisoText { get => _VisoText; set => SetProperty(ref _VisoText, value); }

        /// <summary>
        /// 进口阀状态
        /// </summary>
        public string PumpOut { get => _PumpOut; set => SetProperty(ref _PumpOut, value); }

        /// <summary>
        /// 泵转速
        /// </summary>
        public float PumpRpm { get => _PumpRpm; set => SetProperty(ref _PumpRpm, value); }

        /// <summary>
        /// 泵电流
        /// </summary>
        public string PumpCurrent { get => _PumpCurrent; set => SetProperty(ref _PumpCurrent, value); }

        public string PistonOut { get => _PistonOut; set => SetProperty(ref _PistonOut, value); }

        public string PistonPos { get => _PistonPos; set => SetProperty(ref _PistonPos, value); }

        /// <summary>
        /// 泵转速
        /// </summary>
        public float PistonRpm { get => _PistonRpm; set => SetProperty(ref _PistonRpm, value); }

        /// <summary>
        /// Vext
        /// </summary>
        public string Ext { get => _Ext; set => SetProperty(ref _Ext, value); }

        public string DRV1 { get => _DRV1; set => SetProperty(ref _DRV1, value); }

        public string DRV2 { get => _DRV2; set => SetProperty(ref _DRV2, value); }

        /// <summary>
        /// 控制执行中 进度
        /// </summary>
        public string ControlExecutinngProgress { get => _ControlExecutinngProgress; set => SetProperty(ref _ControlExecutinngProgress, value); }


        /// <summary>
        /// Unlike the fields of GasCircuitInfo, these string fields have no initializer, so they
        /// are null until first assigned. The two float fields start at 0 and Viso starts false.
        /// </summary>
        private string _PML;
        private string _PMH;
        private string _Pin;
        private string _Pctl;
        private string _VinL;
        private string _VoutL;
        private string _VinH;
        private string _VoutH;
        private bool _Viso;
        private string _VisoText;
        private string _PumpOut;
        private float _PumpRpm;
        private string _PumpCurrent;
        private string _PistonOut;
        private string _PistonPos;
        private float _PistonRpm;
        private string _Ext;
        private string _DRV1;
        private string _DRV2;

        private string _ControlExecutinngProgress;
    }
}
