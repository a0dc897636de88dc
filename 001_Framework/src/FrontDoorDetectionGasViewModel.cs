/*
 * Shows live pressure readings while the front door is open: system pressure, accumulator pressure
 * with an over-range colour, and one row per pressure module listed by SystemAPI. The constructor
 * builds the module rows and subscribes to live data. Each update either closes the window, when
 * the door is reported closed, or refreshes the texts. When a PMH, PML or ATM module's online
 * state differs from its row, the whole list is rebuilt. VentCommand vents the controller.
 * IgnoreFrontDoorCommand takes taps on module tags and, after a fixed tap pattern and
 * confirmation, turns off the front-door check. Both commands share the tap-progress list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Framework
{
    public class FrontDoorDetectionGasViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Holds the last reported door state; it is written and read only in ReceiveLiveData.
        /// </summary>
        bool _IsFrontDoorOpened = false;
        /// <summary>
        /// Records the user's progress through the tap pattern as positions "1" to "6", not as raw
        /// tags: the second taps of 3 and 2 are stored as "5" and "6". The list's content therefore
        /// equals the number of correct taps so far.
        /// </summary>
        List<string> _IgnoreFrontDoorCodeList = new List<string>();

        private string _RealTimePressure = string.Empty;
        public string RealTimePressure
        {
            get { return _RealTimePressure; }
            set { SetProperty(ref _RealTimePressure, value); }
        }
        private string _AccumulatorPressure = string.Empty;
        public string AccumulatorPressure
        {
            get { return _AccumulatorPressure; }
            set { SetProperty(ref _AccumulatorPressure, value); }
        }
        private string _AccumulatorPressureUnit = string.Empty;
        public string AccumulatorPressureUnit
        {
            get { return _AccumulatorPressureUnit; }
            set { SetProperty(ref _AccumulatorPressureUnit, value); }
        }
        /// <summary>
        /// Default colour string; ReceiveLiveData switches to the other string when the accumulator
        /// is over range and back here when it is not.
        /// </summary>
        private string _AccumulatorPressureColor = "#0053DE";
        public string AccumulatorPressureColor
        {
            get { return _AccumulatorPressureColor; }
            set { SetProperty(ref _AccumulatorPressureColor, value); }
        }
        /// <summary>
        /// Filled only by GetModuleInfo, which appends; every rebuild is preceded by Clear.
        /// </summary>
        private ObservableCollection<ModuleInfo> _ModuleInfoList = new ObservableCollection<ModuleInfo>();
        public ObservableCollection<ModuleInfo> ModuleInfoList
        {
            get { return _ModuleInfoList; }
            set { SetProperty(ref _ModuleInfoList, value); }
        }

        public ICommand VentCommand { get; private set; }
        /// <summary>
        /// The parameter is a module's Tag string, so the tap pattern is entered on module rows
        /// numbered from 1.
        /// </summary>
        public IRelayCommand<string> IgnoreFrontDoorCommand { get; private set; }

        public FrontDoorDetectionGasViewModel()
        {
            VentCommand = new RelayCommand(Vent);
            IgnoreFrontDoorCommand = new RelayCommand<string>(IgnoreFrontDoor);

            GetModuleInfo();

            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void ReceiveLiveData(LiveData liveData)
        {
            _IsFrontDoorOpened = liveData.FrontDoorIsOpened;

            if (!_IsFrontDoorOpened)
            {
                // No background work runs in this view, so closing and unsubscribing are the only
                // cleanup needed.
                this.RaiseCloseRequest(false);
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            }
            else
            {
                RealTimePressure = liveData.ValueText + " " + liveData.UnitText;
                // Takes the first accumulator-type entry. If there is none, the accumulator texts
                // and colour keep their previous values.
                var accumulatoValue = liveData.RealTimeInfo.FirstOrDefault(o => o.Type == ExtendInfoType.Accumulator);
                if (accumulatoValue != null)
                {
                    AccumulatorPressure = accumulatoValue.ValueText;
                    AccumulatorPressureUnit = accumulatoValue.UnitText;
                    if (liveData.AccumulatorOverRange)
                    {
                        AccumulatorPressureColor = "#C9353F";
                    }
                    else
                    {
                        AccumulatorPressureColor = "#0053DE";
                    }
                }

                //IPMH摸块状态
                var IPMHData = ModuleInfoList.FirstOrDefault(o => o.ModuleType == BoardPMType.PMH);
                //存在在线状态的重新加载
                if (IPMHData != null && IPMHData.IsOnline != liveData.IPMHIsOnline)
                {
                    // GetModuleInfo only appends, so Clear is needed or every module would appear
                    // twice. The PML and ATM lookups below then search the rebuilt list, so one
                    // update can trigger more than one rebuild.
                    ModuleInfoList.Clear();
                    this.GetModuleInfo();
                }
                else if (IPMHData != null)
                {
                    // Otherwise the existing row is updated in place; ModuleInfo raises change
                    // notifications, so the view refreshes without a rebuild.
                    IPMHData.PressureValue = liveData.IPMH_PValueText;
                    IPMHData.PressureUnit = liveData.IPMH_UnitText;
                }
                //IPML摸块状态
                var IPMLData = ModuleInfoList.FirstOrDefault(o => o.ModuleType == BoardPMType.PML);
                //存在在线状态的重新加载
                if (IPMLData != null && IPMLData.IsOnline != liveData.IPMLIsOnline)
                {
                    ModuleInfoList.Clear();
                    this.GetModuleInfo();
                }
                else if (IPMLData != null)
                {
                    IPMLData.PressureValue = liveData.IPML_PValueText;
                    IPMLData.PressureUnit = liveData.IPML_UnitText;
                }
                //ATM摸块状态
                var ATMData = ModuleInfoList.FirstOrDefault(o => o.ModuleType == BoardPMType.ATM);
                //存在在线状态的重新加载
                if (ATMData != null && liveData.ATMType == BoardPMType.ATM && ATMData.IsOnline != liveData.ATMIsOnline)
                {
                    // An ATM online change triggers a rebuild only when the live data also reports
                    // the ATM type; otherwise an existing ATM row just gets the new pressure
                    // texts.
                    ModuleInfoList.Clear();
                    this.GetModuleInfo();
                }
                else if (ATMData != null)
                {
                    ATMData.PressureValue = liveData.ATMPM_PValueText;
                    ATMData.PressureUnit = liveData.ATMPM_UnitText;
                }
            }
        }

        /// <summary>
        /// Builds one row per module in SystemAPI.GetPMCabinInfo, with Index and Tag set to the
        /// 1-based position, so the third module gets Index 3 and Tag "3".
        /// </summary>
        private void GetModuleInfo()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            NngPMCollection pmCabinInfo = SystemAPI.GetPMCabinInfo();
            for (int i = 0; i < pmCabinInfo.PModules.Count; i++)
            {
                ModuleInfo moduleInfo = new ModuleInfo();
                moduleInfo.Index = i + 1;
                moduleInfo.Tag = (i + 1).ToString();
                moduleInfo.ModuleType = pmCabinInfo.PModules[i].PMType;
                moduleInfo.SN = pmCabinInfo.PModules[i].SN;
                moduleInfo.Version = pmCabinInfo.PModules[i].Version;
                moduleInfo.IsOnline = pmCabinInfo.PModules[i].IsOnline;
                // A single range gets the plain title. With several ranges, the number is appended
                // directly: three ranges give the resource text followed by 1, 2 and 3. With zero
                // ranges, the loop below adds nothing and the range list stays empty.
                if (pmCabinInfo.PModules[i].Ranges.Count == 1)
                {
                    RangeInfo rangeInfo = new RangeInfo();
                    rangeInfo.Title = languageResource["InstrumentRange"];
                    rangeInfo.Error = pmCabinInfo.PModules[i].Ranges[0].Accuracy;
                    rangeInfo.Range = pmCabinInfo.PModules[i].Ranges[0].RangeText;
                    moduleInfo.RangeInfoList.Add(rangeInfo);
                }
                else
                {
                    for (int j = 0; j < pmCabinInfo.PModules[i].Ranges.Count; j++)
                    {
                        RangeInfo rangeInfo = new RangeInfo();
                        rangeInfo.Title = languageResource["InstrumentRange"] + (j + 1);
                        rangeInfo.Error = pmCabinInfo.PModules[i].Ranges[j].Accuracy;
                        rangeInfo.Range = pmCabinInfo.PModules[i].Ranges[j].RangeText;
                        moduleInfo.RangeInfoList.Add(rangeInfo);
                    }
                }

                ModuleInfoList.Add(moduleInfo);
            }
        }

        private void Vent()
        {
            // Venting resets any partly entered tap pattern.
            _IgnoreFrontDoorCodeList.Clear();
            var res = ControllerAPI.SetVent();
            if (!res)
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                // Shows a failure message built from the "Evacuate" and "Failed" texts, joined by
                // the culture-dependent separator of CombineMultiLanguage.
                InformationDialog eventHintDialog = new InformationDialog(languageResource["Evacuate"], CombineMultiLanguage(new List<string> { languageResource["Evacuate"], languageResource["Failed"] }), false);
                eventHintDialog.ShowDialog();
            }
        }

        /// <summary>
        /// 逻辑：按照 Tag1 - Tag2 - Tag3 - Tag4 - Tag3 - Tag2 - Tag1 的顺序凿击，
        /// 依次凿击完成后确认，即关闭前门检测；顺序错误则重新开始
        /// </summary>
        /// <param name="tag"></param>
        private void IgnoreFrontDoor(string tag)
        {
            // Trace of the full pattern 1-2-3-4-3-2-1: the list grows as ["1"], ["1","2"],
            // ["1","2","3"], ["1","2","3","4"], then ["1".."5"] and ["1".."6"]. The final tap of 1
            // leaves the switch and reaches the completion check below. A wrong tap of 2, 3 or 4
            // clears the list.
            switch (tag)
            {
                case "1":
                    // Tap 1 starts the pattern only on an empty list; otherwise it falls out of
                    // the switch to the checks after it.
                    if (_IgnoreFrontDoorCodeList.Count == 0)
                    {
                        _IgnoreFrontDoorCodeList.Add(tag);
                        return;
                    }
                    break;
                case "2":
                    // Tag 2 is valid as the second tap or as the sixth (stored as "6").
                    if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1" }))
                    {
                        _IgnoreFrontDoorCodeList.Add(tag);
                    }
                    else if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1", "2", "3", "4", "5" }))
                    {
                        _IgnoreFrontDoorCodeList.Add("6");
                    }
                    else
                    {
                        _IgnoreFrontDoorCodeList.Clear();
                    }
                    return;
                case "3":
                    // Tag 3 is valid as the third tap or as the fifth (stored as "5").
                    if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1", "2" }))
                    {
                        _IgnoreFrontDoorCodeList.Add(tag);
                    }
                    else if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1", "2", "3", "4" }))
                    {
                        _IgnoreFrontDoorCodeList.Add("5");
                    }
                    else
                    {
                        _IgnoreFrontDoorCodeList.Clear();
                    }
                    return;
                case "4":
                    if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1", "2", "3" }))
                    {
                        _IgnoreFrontDoorCodeList.Add(tag);
                    }
                    else
                    {
                        _IgnoreFrontDoorCodeList.Clear();
                    }
                    return;
                default:
                    // Any other tag is ignored and leaves the progress untouched.
                    return;
            }
            // Reached only by a tap of 1 on a non-empty list: a repeated first tap keeps the
            // progress.
            if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1" }))
            {
                return;
            }
            else if (_IgnoreFrontDoorCodeList.SequenceEqual(new List<string> { "1", "2", "3", "4", "5", "6" }))
            {
                LanguageResource languageResource = LanguageHelper.LanguageResource;
                QuestionDialog businessDialog = new QuestionDialog(languageResource["Tip"], languageResource["CloseFrontDoorTip"], "", "");
                if (businessDialog.ShowDialog().Value)
                {
                    // The front-door check is turned off only if the user confirms; the list is
                    // cleared either way.
                    SystemAPI.SetIsCheckFrontDoor(false);
                }
                _IgnoreFrontDoorCodeList.Clear();
            }
            else
            {
                // A tap of 1 in the middle of the pattern clears the list without starting a new
                // one, so the next tap of 1 begins again.
                _IgnoreFrontDoorCodeList.Clear();
            }
        }

        /// <summary>
        /// One display row per pressure module; its observable properties let ReceiveLiveData
        /// update pressure texts in place.
        /// </summary>
        public class ModuleInfo : ObservableObject
        {
            /// <summary>
            /// 按钮序号
            /// </summary>
            private string _Tag = string.Empty;
            public string Tag
            {
                get { return _Tag; }
                set { SetProperty(ref _Tag, value); }
            }
            /// <summary>
            /// 摸块正序
            /// </summary>
            private int _Index = -1;
            public int Index
            {
                get { return _Index; }
                set { SetProperty(ref _Index, value); }
            }
            /// <summary>
            /// 摸块类型
            /// </summary>
            private BoardPMType _ModuleType;
            public BoardPMType ModuleType
            {
                get { return _ModuleType; }
                set { SetProperty(ref _ModuleType, value); }
            }
            private string _SN = string.Empty;
            /// <summary>
            /// 模块SN
            /// </summary>
            public string SN
            {
                get { return _SN; }
                set { SetProperty(ref _SN, value); }
            }
            /// <summary>
            /// 版本号
            /// </summary>
            private string _Version = string.Empty;
            public string Version
            {
                get { return _Version; }
                set { SetProperty(ref _Version, value); }
            }
            /// <summary>
            /// 量程
            /// </summary>
            private ObservableCollection<RangeInfo> _RangeInfoList = new ObservableCollection<RangeInfo>();
            public ObservableCollection<RangeInfo> RangeInfoList
            {
                get { return _RangeInfoList; }
                set { SetProperty(ref _RangeInfoList, value); }
            }
            /// <summary>
            /// 压力值
            /// </summary>
            private string _PressureValue = string.Empty;
            public string PressureValue
            {
                get { return _PressureValue; }
                set { SetProperty(ref _PressureValue, value); }
            }
            /// <summary>
            /// 压力单位
            /// </summary>
            private string _PressureUnit = string.Empty;
            public string PressureUnit
            {
                get { return _PressureUnit; }
                set { SetProperty(ref _PressureUnit, value); }
            }
            /// <summary>
            /// 在线状态
            /// </summary>
            private bool _IsOnline = true;
            /// <summary>
            /// Starts true but is overwritten from the cabin info in GetModuleInfo. ReceiveLiveData
            /// compares it with the live online flag to decide whether to rebuild the list.
            /// </summary>
            public bool IsOnline
            {
                get { return _IsOnline; }
                set { SetProperty(ref _IsOnline, value); }
            }
        }

        /// <summary>
        /// One range line of a module. GetModuleInfo builds the title and takes Error from the
        /// range's Accuracy.
        /// </summary>
        public class RangeInfo : ObservableObject
        {
            private string _Title = string.Empty;
            public string Title
            {
                get { return _Title; }
                set { SetProperty(ref _Title, value); }
            }
            private string _Error = string.Empty;
            public string Error
            {
                get { return _Error; }
                set { SetProperty(ref _Error, value); }
            }
            private string _Range = string.Empty;
            public string Range
            {
                get { return _Range; }
                set { SetProperty(ref _Range, value); }
            }
        }
    }
}
