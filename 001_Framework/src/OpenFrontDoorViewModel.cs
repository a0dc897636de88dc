/*
 * Holds display data for a front-door view: two pressure strings and a list of three modules, all
 * filled with literal values in the constructor. Each module has a tag, serial, version, a
 * pressure value and one or more ranges. The nested ModuleInfo and RangeInfo types raise change
 * notifications, so bound views update when any of these values change. The only command, Vent,
 * sends nothing to a controller; it just raises a close request with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Framework
{
    public class OpenFrontDoorViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Both pressure strings are ready-made display text with the unit included, so nothing
        /// here parses or converts them.
        /// </summary>
        private string _TestPressure = string.Empty;
        /// <summary>
        /// 测试气压
        /// </summary>
        public string TestPressure
        {
            get { return _TestPressure; }
            set { SetProperty(ref _TestPressure, value); }
        }

        private string _SupplyPressure = string.Empty;
        /// <summary>
        /// 供应气压
        /// </summary>
        public string SupplyPressure
        {
            get { return _SupplyPressure; }
            set { SetProperty(ref _SupplyPressure, value); }
        }

        /// <summary>
        /// The constructor adds items to the existing collection. Assigning a new collection
        /// through the setter raises a property change, so bindings move to the new instance.
        /// </summary>
        private ObservableCollection<ModuleInfo> _ModuleInfoList = new ObservableCollection<ModuleInfo>();
        /// <summary>
        /// 模块列表
        /// </summary>
        public ObservableCollection<ModuleInfo> ModuleInfoList
        {
            get { return _ModuleInfoList; }
            set { SetProperty(ref _ModuleInfoList, value); }
        }

        /// <summary>
        /// 放气命令
        /// </summary>
        public ICommand VentCommand { get; private set; }

        public OpenFrontDoorViewModel()
        {
            VentCommand = new RelayCommand(Vent);

            // Range titles come from the localized "InstrumentRange" text. The second and third
            // modules append "1", "2" and "3" to tell their ranges apart, while the first module's
            // single range keeps the bare title.
            var LR = LanguageHelper.LanguageResource;
            TestPressure = "126.66 kPa";
            SupplyPressure = "120.00 kPa";

            // First module: one range of (0~60) kPa, and its PressureValue of 60 kPa matches that
            // range's upper bound.
            ModuleInfo MIFirst = new ModuleInfo();
            MIFirst.Tag = "Int";
            MIFirst.SN = "888A20220801";
            MIFirst.Version = "1.1.0.11";
            RangeInfo RIFirst = new RangeInfo();
            RIFirst.Title = LR["InstrumentRange"];
            RIFirst.Error = "0.01%FS";
            RIFirst.Range = "(0~60) kPa";
            MIFirst.RangeInfoList.Add(RIFirst);
            MIFirst.PressureValue = "60 kPa";
            this.ModuleInfoList.Add(MIFirst);

            // Second module: same "Int" tag as the first, but with two ranges, 0~60 and 0~100 kPa.
            // PressureValue is the larger bound, 100 kPa.
            ModuleInfo MI = new ModuleInfo();
            MI.Tag = "Int";
            MI.SN = "888A20220802";
            MI.Version = "1.1.0.22";
            RangeInfo RI = new RangeInfo();
            RI.Title = LR["InstrumentRange"] + "1";
            RI.Error = "0.01%FS";
            RI.Range = "(0~60) kPa";
            MI.RangeInfoList.Add(RI);
            RangeInfo RITwo = new RangeInfo();
            RITwo.Title = LR["InstrumentRange"] + "2";
            RITwo.Error = "0.01%FS";
            RITwo.Range = "(0~100) kPa";
            MI.RangeInfoList.Add(RITwo);
            MI.PressureValue = "100 kPa";
            this.ModuleInfoList.Add(MI);

            // Third module, tagged "ATM": three ranges up to 60, 100 and 120 kPa. In each of the
            // three modules, PressureValue equals the top of the widest range.
            ModuleInfo MITwo = new ModuleInfo();
            MITwo.Tag = "ATM";
            MITwo.SN = "888A20220803";
            MITwo.Version = "1.1.0.33";
            RangeInfo RIDownOne = new RangeInfo();
            RIDownOne.Title = LR["InstrumentRange"] + "1";
            RIDownOne.Error = "0.01%FS";
            RIDownOne.Range = "(0~60) kPa";
            MITwo.RangeInfoList.Add(RIDownOne);
            RangeInfo RIDownTwo = new RangeInfo();
            RIDownTwo.Title = LR["InstrumentRange"] + "2";
            RIDownTwo.Error = "0.01%FS";
            RIDownTwo.Range = "(0~100) kPa";
            MITwo.RangeInfoList.Add(RIDownTwo);
            RangeInfo RIDownThree = new RangeInfo();
            RIDownThree.Title = LR["InstrumentRange"] + "3";
            RIDownThree.Error = "0.01%FS";
            RIDownThree.Range = "(0~120) kPa";
            MITwo.RangeInfoList.Add(RIDownThree);
            MITwo.PressureValue = "120 kPa";
            this.ModuleInfoList.Add(MITwo);
        }

        /// <summary>
        /// Only raises a close request with false; no vent or exhaust call to a controller is made
        /// here.
        /// </summary>
        private void Vent()
        {
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// One row of the module list. Every property goes through ObservableObject.SetProperty,
        /// which raises no notification when the new value equals the old one.
        /// </summary>
        public class ModuleInfo : ObservableObject
        {
            private string _Tag = string.Empty;
            /// <summary>
            /// TAG
            /// </summary>
            public string Tag
            {
                get { return _Tag; }
                set { SetProperty(ref _Tag, value); }
            }

            private string _SN = string.Empty;
            /// <summary>
            /// SN
            /// </summary>
            public string SN
            {
                get { return _SN; }
                set { SetProperty(ref _SN, value); }
            }

            private string _Version = string.Empty;
            /// <summary>
            /// 版本
            /// </summary>
            public string Version
            {
                get { return _Version; }
                set { SetProperty(ref _Version, value); }
            }

            /// <summary>
            /// Created with each instance, so callers can Add ranges at once, as the constructor
            /// does, without assigning a list first.
            /// </summary>
            private ObservableCollection<RangeInfo> _RangeInfoList = new ObservableCollection<RangeInfo>();
            /// <summary>
            /// 量程列表
            /// </summary>
            public ObservableCollection<RangeInfo> RangeInfoList
            {
                get { return _RangeInfoList; }
                set { SetProperty(ref _RangeInfoList, value); }
            }

            private string _PressureValue = string.Empty;
            /// <summary>
            /// 压力值
            /// </summary>
            public string PressureValue
            {
                get { return _PressureValue; }
                set { SetProperty(ref _PressureValue, value); }
            }
        }

        /// <summary>
        /// One measuring range. Title, error and range are all preformatted text such as "0.01%FS"
        /// and "(0~60) kPa".
        /// </summary>
        public class RangeInfo : ObservableObject
        {
            private string _Title = string.Empty;
            /// <summary>
            /// 标题
            /// </summary>
            public string Title
            {
                get { return _Title; }
                set { SetProperty(ref _Title, value); }
            }

            private string _Error = string.Empty;
            /// <summary>
            /// 误差
            /// </summary>
            public string Error
            {
                get { return _Error; }
                set { SetProperty(ref _Error, value); }
            }

            private string _Range = string.Empty;
            /// <summary>
            /// 量程
            /// </summary>
            public string Range
            {
                get { return _Range; }
                set { SetProperty(ref _Range, value); }
            }
        }
    }
}
