/*
 * Runs a repeated open/close cycling test on selected controller valves, in either liquid-circuit
 * or gas-circuit mode, chosen once from ControllerAPI.IsLiquidControl in the constructor. On
 * construction it starts an exhaust step and polls live data until that step reports completion.
 * It also builds the DataList rows from the valve selections saved in UserConfig, creating those
 * lists on first use. Start launches a background loop that, each cycle, sets the checked valves
 * on, waits OpenDelayTime seconds, sets them off, then waits CloseDelayTime seconds. Unchecked
 * valves are resent with the latest values held in LiquidCircuitInfo or GasCircuitInfo, which the
 * start step and live-data events keep updated. StopTest cancels the shared token source and
 * unsubscribes from live data, and edits are refused while IsInProgress is true.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class ElectromagneticValveAgingTestViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Shared by the running loop and StopTest, and replaced with a new instance on every
        /// start. Once a test has run it stays non-null, and that makes the next start wait one
        /// full delay before replacing it.
        /// </summary>
        private CancellationTokenSource _TestCancelTokenSource;

        #region 属性

        /// <summary>
        /// Read once in the constructor and never changed. It selects ValveList or GasValveList in
        /// UserConfig, the liquid or gas loop, and which section of live data is shown.
        /// </summary>
        private bool _IsLiquidControl = false;

        /// <summary>
        /// Set true when a test starts and false by StopTest. SelectItem and the delay and cycle
        /// editors read this backing field and return without doing anything while it is true.
        /// </summary>
        private bool _IsInProgress;
        public bool IsInProgress
        {
            get => _IsInProgress;
            set => SetProperty(ref _IsInProgress, value);
        }

        /// <summary>
        /// One row per valve. Tag names the valve, IsChecked marks it for cycling, and Value shows
        /// its state. Rows are only ever appended, so a DataList.ToList() copy has the same
        /// indexes, and RefreshDataList and GetDataList rely on that.
        /// </summary>
        private ObservableCollection<ExtendInfo> _DataList = new ObservableCollection<ExtendInfo>();
        public ObservableCollection<ExtendInfo> DataList
        {
            get => _DataList;
            set => SetProperty(ref _DataList, value);
        }

        /// <summary>
        /// The 1-based number of the cycle now running. The loop sets it from a pool thread, and
        /// StopTest resets it to 1.
        /// </summary>
        private int _CurrentCycle = 1;
        public int CurrentCycle
        {
            get => _CurrentCycle;
            set => SetProperty(ref _CurrentCycle, value);
        }

        /// <summary>
        /// Number of cycles to run. 0 means the loop only ends when it is cancelled.
        /// </summary>
        private int _CycleCount = 1000;
        public int CycleCount
        {
            get => _CycleCount;
            set => SetProperty(ref _CycleCount, value);
        }

        /// <summary>
        /// Display form of CycleCount: 0 shows as "+∞" and 1000 shows as "1000".
        /// </summary>
        private string _CycleCountText = "1000";
        public string CycleCountText
        {
            get => _CycleCountText;
            set => SetProperty(ref _CycleCountText, value);
        }

        /// <summary>
        /// Seconds the selected valves stay in the on phase. The loop sleeps for OpenDelayTime *
        /// 1000 ms, so 5 gives a 5000 ms sleep.
        /// </summary>
        private int _OpenDelayTime = 5;
        public int OpenDelayTime
        {
            get => _OpenDelayTime;
            set => SetProperty(ref _OpenDelayTime, value);
        }

        /// <summary>
        /// Seconds the selected valves stay in the off phase before the next cycle starts.
        /// </summary>
        private int _CloseDelayTime = 5;
        public int CloseDelayTime
        {
            get => _CloseDelayTime;
            set => SetProperty(ref _CloseDelayTime, value);
        }

        /// <summary>
        /// Liquid outputs as strings, with null texts stored as "0". The liquid loop parses these
        /// with float.Parse for every output that is not selected.
        /// </summary>
        private LiquidCircuitInfo _LiquidCircuitInfo = new LiquidCircuitInfo();
        public LiquidCircuitInfo LiquidCircuitInfo
        {
            get => _LiquidCircuitInfo;
            set => SetProperty(ref _LiquidCircuitInfo, value);
        }

        /// <summary>
        /// Gas valve states and analog texts. The gas loop resends these for every valve that is
        /// not selected.
        /// </summary>
        private GasCircuitInfo _GasCircuitInfo = new GasCircuitInfo();
        public GasCircuitInfo GasCircuitInfo
        {
            get => _GasCircuitInfo;
            set => SetProperty(ref _GasCircuitInfo, value);
        }

        /// <summary>
        /// True from the exhaust request until live data reports that exhaust has finished.
        /// </summary>
        private bool _IsLoading = false;
        public bool IsLoading
        {
            get => _IsLoading;
            set => SetProperty(ref _IsLoading, value);
        }

        /// <summary>
        /// Gas sensor line, for example "S1: 1.2、S2: 3.4 (unit)". It is rebuilt on each live-data
        /// event and cleared when a gas test reaches its cycle count.
        /// </summary>
        private string _S1S2Text = string.Empty;
        public string S1S2Text
        {
            get => _S1S2Text;
            set => SetProperty(ref _S1S2Text, value);
        }

        /// <summary>
        /// Stays true unless GetDataList finds S2 too low in gas mode without a pump assembly. When
        /// false, the V3 row is disabled and the loop keeps V3 at its current state instead of
        /// toggling it.
        /// </summary>
        private bool _V3IsEnable = true;
        public bool V3IsEnable
        {
            get => _V3IsEnable;
            set => SetProperty(ref _V3IsEnable, value);
        }

        /// <summary>
        /// Counterpart of V3IsEnable for the "in" row, based on S1 against its upper range. When
        /// false, "in" is sent its current VInText in both phases.
        /// </summary>
        private bool _InIsEnable = true;
        public bool InIsEnable
        {
            get => _InIsEnable;
            set => SetProperty(ref _InIsEnable, value);
        }

        #endregion

        #region 命令

        public IRelayCommand StartCommand { get; private set; }

        public IRelayCommand StopCommand { get; private set; }

        /// <summary>
        /// Receives the clicked row and toggles its selection through SelectItem.
        /// </summary>
        public IRelayCommand<ExtendInfo> SelectItemCommand { get; private set; }

        public IRelayCommand OpenDelayCommand { get; private set; }

        public IRelayCommand CloseDelayCommand { get; private set; }

        public IRelayCommand EditCycleCountCommand { get; private set; }

        #endregion

        public ElectromagneticValveAgingTestViewModel()
        {
            //命令初始化
            StartCommand = new RelayCommand(Start);
            StopCommand = new RelayCommand(Stop);
            SelectItemCommand = new RelayCommand<ExtendInfo>(SelectItem);
            OpenDelayCommand = new RelayCommand(OpenDelay);
            CloseDelayCommand = new RelayCommand(CloseDelay);
            EditCycleCountCommand = new RelayCommand(EditCycleCount);

            // The mode must be known before LoadingProcess and GetDataList run, because both
            // branch on it. A failed EntryLiquidCircuitInfo is only logged, and construction
            // continues. GoBack and GoHomepage call ExitLiquidCircuitInfo to pair with it.
            _IsLiquidControl = IXVOTRA.NngClient.API.ControllerAPI.IsLiquidControl;
            if (_IsLiquidControl)
            {
                if (!ControllerAPI.EntryLiquidCircuitInfo())
                {
                    LogHelper.Warn("ControllerAPI.EntryLiquidCircuitInfo Error");
                }
            }

            // LoadingProcess is async void and returns at its first await, so GetDataList runs
            // while the exhaust wait is still polling.
            LoadingProcess();

            GetDataList();
        }

        /// <summary>
        /// Calls SetExhaust synchronously, then checks GetLiveData on a pool thread once a second.
        /// The loop ends only when the status is Exhaust and progress is 100, and only then is
        /// IsLoading cleared. The first check happens one second after the request.
        /// </summary>
        private async void LoadingProcess()
        {
            IsLoading = true;

            IXVOTRA.NngClient.API.ControllerAPI.SetExhaust();

            await Task.Run(() =>
            {
                while (true)
                {
                    Thread.Sleep(1000);

                    IXVOTRA.NngClient.Model.LiveData liveData = ControllerAPI.GetLiveData();
                    if (liveData.ControlStatus == ControllerRunningStatus.Exhaust && liveData.ControlExecutinngProgress == 100)
                    {
                        return;
                    }
                }
            });

            IsLoading = false;
        }

        /// <summary>
        /// Loads the delays and cycle count from UserConfig, then builds the rows for the current
        /// mode. When the mode's config list is null, GetValveInfoIsChecked returns false for every
        /// tag, so the new list is seeded with all valves unchecked and saved. The rows then show
        /// those same states.
        /// </summary>
        private void GetDataList()
        {
            OpenDelayTime = Configuration.UserConfig.Instance.OpenDelayTime;
            CloseDelayTime = Configuration.UserConfig.Instance.CloseDelayTime;
            CycleCount = Configuration.UserConfig.Instance.CycleCount;
            CycleCountText = CycleCount == 0 ? "+∞" : CycleCount.ToString();

            if (_IsLiquidControl)
            {
                bool vinH = GetValveInfoIsChecked("VinH");
                bool voutH = GetValveInfoIsChecked("VoutH");
                bool vinL = GetValveInfoIsChecked("VinL");
                bool voutL = GetValveInfoIsChecked("VoutL");
                bool viso = GetValveInfoIsChecked("Viso");

                // Runs only on first use. Every flag read above is false here, so the seeded
                // config has every valve unchecked.
                if (Configuration.UserConfig.Instance.ValveList == null)
                {
                    Configuration.UserConfig.Instance.ValveList = new List<ValveInfo>();
                    AddValveInfoToConfig("VinH", vinH);
                    AddValveInfoToConfig("VoutH", voutH);
                    AddValveInfoToConfig("VinL", vinL);
                    AddValveInfoToConfig("VoutL", voutL);
                    AddValveInfoToConfig("Viso", viso);
                    Configuration.UserConfig.Instance.Save();
                }

                // Liquid mode always gets these five rows, in this order.
                AddValveInfoToDataList("VinH", vinH);
                AddValveInfoToDataList("VoutH", voutH);
                AddValveInfoToDataList("VinL", vinL);
                AddValveInfoToDataList("VoutL", voutL);
                AddValveInfoToDataList("Viso", viso);
            }
            else
            {
                bool u1 = GetValveInfoIsChecked("V1");
                bool vent = GetValveInfoIsChecked("Vent");
                bool u2 = GetValveInfoIsChecked("V2");
                bool input = GetValveInfoIsChecked("in");
                bool u3 = GetValveInfoIsChecked("V3");
                bool output = GetValveInfoIsChecked("out");
                bool u4 = GetValveInfoIsChecked("V4");
                bool iv = GetValveInfoIsChecked("IV");
                bool v5 = GetValveInfoIsChecked("V5");
                bool pump = GetValveInfoIsChecked("Pump");

                if (Configuration.UserConfig.Instance.GasValveList == null)
                {
                    Configuration.UserConfig.Instance.GasValveList = new List<ValveInfo>();
                    AddValveInfoToConfig("V1", u1);
                    AddValveInfoToConfig("Vent", vent);
                    AddValveInfoToConfig("V2", u2);
                    AddValveInfoToConfig("in", input);
                    AddValveInfoToConfig("V3", u3);
                    AddValveInfoToConfig("out", output);
                    AddValveInfoToConfig("V4", u4);
                    AddValveInfoToConfig("IV", iv);
                    AddValveInfoToConfig("V5", v5);
                    AddValveInfoToConfig("Pump", pump);
                    Configuration.UserConfig.Instance.Save();
                }

                // The pump-assembly flag from live data chooses the layout. With it, all ten
                // valves appear in V1..Pump order. Without it, there are seven rows in a different
                // order and no V1, V2 or Pump. A valve with no row can never be selected, so the
                // loop only resends its current state.
                bool isSupport = ControllerAPI.GetLiveData().IsPumpAssemblySupport;
                if (isSupport)
                {
                    AddValveInfoToDataList("V1", u1);
                    AddValveInfoToDataList("Vent", vent);
                    AddValveInfoToDataList("V2", u2);
                    AddValveInfoToDataList("in", input);
                    AddValveInfoToDataList("V3", u3);
                    AddValveInfoToDataList("out", output);
                    AddValveInfoToDataList("V4", u4);
                    AddValveInfoToDataList("IV", iv);
                    AddValveInfoToDataList("V5", v5);
                    AddValveInfoToDataList("Pump", pump);
                }
                else
                {
                    AddValveInfoToDataList("V3", u3);
                    AddValveInfoToDataList("Vent", vent);
                    AddValveInfoToDataList("V4", u4);
                    AddValveInfoToDataList("in", input);
                    AddValveInfoToDataList("V5", v5);
                    AddValveInfoToDataList("out", output);
                    AddValveInfoToDataList("IV", iv);

                    // V3 stays enabled only when S2 ≥ S2RangeLrv × 1.01, for example S2RangeLrv =
                    // 10 requires S2 ≥ 10.1. "in" stays enabled only when S1 ≤ S1RangeUrv × 1.01,
                    // for example 200 allows S1 up to 202. double.Parse throws FormatException on
                    // non-numeric text, and that exception leaves the constructor.
                    NngGasSourcePMs bean = ModuleAPI.GetGasSourceModule();
                    GasControlInfo gasControlInfo = ControllerAPI.GetLiveData().GasControlInfo;
                    V3IsEnable = double.Parse(gasControlInfo.S2Text) >= bean.S2RangeLrv + bean.S2RangeLrv * 0.01;
                    InIsEnable = double.Parse(gasControlInfo.S1Text) <= bean.S1RangeUrv + bean.S1RangeUrv * 0.01;
                    if (!V3IsEnable)
                    {
                        // The index from the copy is valid for DataList because both lists share
                        // the same order. A disabled row ignores clicks in SelectItem, but a saved
                        // IsChecked on it still counts in the loop.
                        int index = DataList.ToList().FindIndex(o => string.Equals(o.Tag, "V3"));
                        if (index >= 0)
                            DataList[index].IsEnable = false;
                    }
                    if (!InIsEnable)
                    {
                        int index = DataList.ToList().FindIndex(o => string.Equals(o.Tag, "in"));
                        if (index >= 0)
                            DataList[index].IsEnable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the saved checked state for a tag from the list for the current mode. It returns
        /// false when that list is null or the tag is not in it.
        /// </summary>
        private bool GetValveInfoIsChecked(string tag)
        {
            if (_IsLiquidControl)
            {
                if (Configuration.UserConfig.Instance.ValveList != null)
                {
                    ValveInfo valveInfo = Configuration.UserConfig.Instance.ValveList.FirstOrDefault(o => string.Equals(o.Tag, tag));
                    if (valveInfo != null)
                        return valveInfo.IsChecked;
                }
            }
            else
            {
                if (Configuration.UserConfig.Instance.GasValveList != null)
                {
                    ValveInfo valveInfo = Configuration.UserConfig.Instance.GasValveList.FirstOrDefault(o => string.Equals(o.Tag, tag));
                    if (valveInfo != null)
                        return valveInfo.IsChecked;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to the list for the current mode only when that list exists. GetDataList creates
        /// the list just before it calls this method.
        /// </summary>
        private void AddValveInfoToConfig(string tag, bool isChecked)
        {
            if (_IsLiquidControl && Configuration.UserConfig.Instance.ValveList != null)
            {
                Configuration.UserConfig.Instance.ValveList.Add(new ValveInfo() { IsChecked = isChecked, Tag = tag });
            }
            else if (!_IsLiquidControl && Configuration.UserConfig.Instance.GasValveList != null)
            {
                Configuration.UserConfig.Instance.GasValveList.Add(new ValveInfo() { IsChecked = isChecked, Tag = tag });
            }
        }

        /// <summary>
        /// Builds a display row whose Name and Tag are both the tag. On/off valves start with Value
        /// "off". Analog rows (in, out, Pump, VinH, VoutH, VinL, VoutL) start empty until live data
        /// fills them in.
        /// </summary>
        private void AddValveInfoToDataList(string tag, bool isChecked)
        {
            string value = string.Empty;
            if (string.Equals(tag, "Viso") || string.Equals(tag, "Vent")
               || string.Equals(tag, "IV") || string.Equals(tag, "V1") || string.Equals(tag, "V2") || string.Equals(tag, "V3")
               || string.Equals(tag, "V4") || string.Equals(tag, "V5"))
            {
                value = "off";
            }

            DataList.Add(new ExtendInfo() { Name = tag, Value = value, IsChecked = isChecked, Tag = tag });
        }

        /// <summary>
        /// Subscribed only while a test runs. Dispatcher.Invoke runs the update synchronously on
        /// the UI thread, so the bound properties and DataList items change there. A snapshot
        /// without the section for the current mode is ignored.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_IsLiquidControl && liveData.LiquidCircuitInfo != null)
                {
                    ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
                }
                else if (!_IsLiquidControl && liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData.GasControlInfo, liveData.UnitText);
                }
            });
        }

        /// <summary>
        /// Null texts become "0" in LiquidCircuitInfo so that the loop's float.Parse calls get a
        /// number. The rows receive the raw text, which may be null. Viso is shown as "on" or
        /// "off".
        /// </summary>
        private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
        {
            this.LiquidCircuitInfo.Viso = info.Viso;
            this.LiquidCircuitInfo.VinH = info.VinHText ?? "0";
            this.LiquidCircuitInfo.VoutH = info.VoutHText ?? "0";
            this.LiquidCircuitInfo.VinL = info.VinLText ?? "0";
            this.LiquidCircuitInfo.VoutL = info.VoutLText ?? "0";
            this.LiquidCircuitInfo.PistonOut = info.PistonOutText ?? "0";
            this.LiquidCircuitInfo.PumpOut = info.PumpOutText ?? "0";

            // This copy is used only for FindIndex lookups, and RefreshDataList writes to the
            // matching DataList row.
            List<ExtendInfo> tempDataList = DataList.ToList();
            RefreshDataList(tempDataList, "VinH", info.VinHText);
            RefreshDataList(tempDataList, "VoutH", info.VoutHText);
            RefreshDataList(tempDataList, "VinL", info.VinLText);
            RefreshDataList(tempDataList, "VoutL", info.VoutLText);
            RefreshDataList(tempDataList, "Viso", info.Viso ? "on" : "off");
        }

        /// <summary>
        /// Copies the live gas state so the loop resends it for unselected valves, and null texts
        /// become "0". It then updates the sensor line and the row values. Booleans become "on" or
        /// "off", while analog rows get the raw text.
        /// </summary>
        private void ReceiveGasCircuitInfo(GasControlInfo info, string unit)
        {
            this.GasCircuitInfo.V1 = info.V1;
            this.GasCircuitInfo.V2 = info.V2;
            this.GasCircuitInfo.V3 = info.V3;
            this.GasCircuitInfo.V4 = info.V4;
            this.GasCircuitInfo.V5 = info.V5;
            this.GasCircuitInfo.VVent = info.VVent;
            this.GasCircuitInfo.VInText = info.VInText ?? "0";
            this.GasCircuitInfo.VOutText = info.VOutText ?? "0";
            this.GasCircuitInfo.IV = info.IV;
            this.GasCircuitInfo.PumpText = info.PumpText ?? "0";

            S1S2Text = "S1: " + info.S1Text + "、S2: " + info.S2Text + $" ({unit})";

            List<ExtendInfo> tempDataList = DataList.ToList();
            RefreshDataList(tempDataList, "V1", info.V1 ? "on" : "off");
            RefreshDataList(tempDataList, "V2", info.V2 ? "on" : "off");
            RefreshDataList(tempDataList, "V3", info.V3 ? "on" : "off");
            RefreshDataList(tempDataList, "V4", info.V4 ? "on" : "off");
            RefreshDataList(tempDataList, "V5", info.V5 ? "on" : "off");
            RefreshDataList(tempDataList, "Vent", info.VVent ? "on" : "off");
            RefreshDataList(tempDataList, "IV", info.IV ? "on" : "off");
            RefreshDataList(tempDataList, "in", info.VInText);
            RefreshDataList(tempDataList, "out", info.VOutText);
            RefreshDataList(tempDataList, "Pump", info.PumpText);
        }

        /// <summary>
        /// A tag without a row is skipped, for example V1 or Pump when there is no pump assembly.
        /// </summary>
        private void RefreshDataList(List<ExtendInfo> tempDataList, string tag, string value)
        {
            int index = tempDataList.FindIndex(o => string.Equals(o.Tag, tag));
            if (index >= 0)
                DataList[index].Value = value;
        }

        /// <summary>
        /// Requires at least one checked row. Otherwise it shows a warning dialog and starts
        /// nothing.
        /// </summary>
        private void Start()
        {
            if (DataList.Where(o => o.IsChecked).Count() <= 0)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                WarningInfoDialog dialog = new WarningInfoDialog(lang["Tip"], lang["SelectedItemIsEmpty"], false);
                dialog.ShowDialog();
                return;
            }

            if (_IsLiquidControl)
                StartTest();
            else
                StartGasTest();
        }

        /// <summary>
        /// Stops only after the user confirms. ShowDialog() returns a nullable bool, and .Value
        /// reads it.
        /// </summary>
        private void Stop()
        {
            LanguageResource lang = LanguageHelper.LanguageResource;
            QuestionDialog dialog = new QuestionDialog(lang["Tip"], lang["DiagnoseReturnTip"]);
            if (dialog.ShowDialog().Value)
            {
                StopTest();
            }
        }

        /// <summary>
        /// First copies the current liquid state so unselected outputs have values before any event
        /// arrives, then subscribes and marks the test running. When an earlier token source
        /// exists, it first waits max(OpenDelayTime, CloseDelayTime) seconds, for example 8 s with
        /// delays of 5 and 8. An old loop checks the field after each sleep, and once the field
        /// holds a new uncancelled source, that old loop would not see a cancellation.
        /// </summary>
        private async void StartTest()
        {
            IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo liquidCircuitInfo = ControllerAPI.GetLiveData().LiquidCircuitInfo;
            this.LiquidCircuitInfo.Viso = liquidCircuitInfo.Viso;
            this.LiquidCircuitInfo.VinH = liquidCircuitInfo.VinHText ?? "0";
            this.LiquidCircuitInfo.VoutH = liquidCircuitInfo.VoutHText ?? "0";
            this.LiquidCircuitInfo.VinL = liquidCircuitInfo.VinLText ?? "0";
            this.LiquidCircuitInfo.VoutL = liquidCircuitInfo.VoutLText ?? "0";
            this.LiquidCircuitInfo.PistonOut = liquidCircuitInfo.PistonOutText ?? "0";
            this.LiquidCircuitInfo.PumpOut = liquidCircuitInfo.PumpOutText ?? "0";

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IsInProgress = true;

            if (_TestCancelTokenSource != null)
            {
                await Task.Run(() =>
                {
                    Thread.Sleep(Math.Max(OpenDelayTime, CloseDelayTime) * 1000);
                });
            }

            _TestCancelTokenSource = new CancellationTokenSource();

            // The copy holds the same row objects. SelectItem refuses changes while a test runs,
            // so the selection stays fixed for the whole run.
            List<ExtendInfo> tempDataList = DataList.ToList();
            int curCycle = 1;
            await Task.Run(() =>
            {
                while (true)
                {
                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    // With CycleCount 3, cycles 1, 2 and 3 run, and when curCycle reaches 4
                    // StopTest is called from this pool thread. With 0 this branch never triggers.
                    if (curCycle > CycleCount && CycleCount != 0)
                    {
                        StopTest();
                        return;
                    }

                    CurrentCycle = curCycle;
                    curCycle++;

                    // On phase: a selected analog output gets 1 and a selected Viso gets byte 1.
                    // Unselected outputs are resent with their current LiquidCircuitInfo value.
                    // pumpOut and pistonOut always keep their current values. The call takes viso,
                    // vinL, vinH, voutL, voutH in that order.
                    float vinH = GetValveInfoIsExistByTag(tempDataList, "VinH") ? 1 : float.Parse(this.LiquidCircuitInfo.VinH);
                    float voutH = GetValveInfoIsExistByTag(tempDataList, "VoutH") ? 1 : float.Parse(this.LiquidCircuitInfo.VoutH);
                    float vinL = GetValveInfoIsExistByTag(tempDataList, "VinL") ? 1 : float.Parse(this.LiquidCircuitInfo.VinL);
                    float voutL = GetValveInfoIsExistByTag(tempDataList, "VoutL") ? 1 : float.Parse(this.LiquidCircuitInfo.VoutL);
                    byte viso = GetValveInfoIsExistByTag(tempDataList, "Viso") ? (byte)1 : (byte)(this.LiquidCircuitInfo.Viso ? 1 : 0);
                    float pumpOut = float.Parse(this.LiquidCircuitInfo.PumpOut);
                    float pistonOut = float.Parse(this.LiquidCircuitInfo.PistonOut);
                    ControllerAPI.SetControllerValveStatus(viso, vinL, vinH, voutL, voutH, pumpOut, pistonOut);

                    // Cancellation is checked after every command and sleep, so a stop takes
                    // effect within at most one delay period.
                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    Thread.Sleep(OpenDelayTime * 1000);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    // Off phase: the selected outputs become 0 (Viso byte 0), and all other
                    // outputs are resent unchanged from the on phase.
                    vinH = GetValveInfoIsExistByTag(tempDataList, "VinH") ? 0 : float.Parse(this.LiquidCircuitInfo.VinH);
                    voutH = GetValveInfoIsExistByTag(tempDataList, "VoutH") ? 0 : float.Parse(this.LiquidCircuitInfo.VoutH);
                    vinL = GetValveInfoIsExistByTag(tempDataList, "VinL") ? 0 : float.Parse(this.LiquidCircuitInfo.VinL);
                    voutL = GetValveInfoIsExistByTag(tempDataList, "VoutL") ? 0 : float.Parse(this.LiquidCircuitInfo.VoutL);
                    viso = GetValveInfoIsExistByTag(tempDataList, "Viso") ? (byte)0 : (byte)(this.LiquidCircuitInfo.Viso ? 1 : 0);
                    ControllerAPI.SetControllerValveStatus(viso, vinL, vinH, voutL, voutH, pumpOut, pistonOut);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    Thread.Sleep(CloseDelayTime * 1000);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;
                }
            });
        }

        /// <summary>
        /// Gas counterpart of StartTest. It copies GasCircuitInfo, subscribes, waits out any
        /// earlier loop, and replaces the token source in the same order.
        /// </summary>
        private async void StartGasTest()
        {
            GasControlInfo gasControlInfo = ControllerAPI.GetLiveData().GasControlInfo;
            this.GasCircuitInfo.V1 = gasControlInfo.V1;
            this.GasCircuitInfo.V2 = gasControlInfo.V2;
            this.GasCircuitInfo.V3 = gasControlInfo.V3;
            this.GasCircuitInfo.V4 = gasControlInfo.V4;
            this.GasCircuitInfo.V5 = gasControlInfo.V5;
            this.GasCircuitInfo.VVent = gasControlInfo.VVent;
            this.GasCircuitInfo.VInText = gasControlInfo.VInText ?? "0";
            this.GasCircuitInfo.VOutText = gasControlInfo.VOutText ?? "0";
            this.GasCircuitInfo.IV = gasControlInfo.IV;
            this.GasCircuitInfo.PumpText = gasControlInfo.PumpText ?? "0";

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
            IsInProgress = true;

            if (_TestCancelTokenSource != null)
            {
                await Task.Run(() =>
                {
                    Thread.Sleep(Math.Max(OpenDelayTime, CloseDelayTime) * 1000);
                });
            }

            _TestCancelTokenSource = new CancellationTokenSource();

            List<ExtendInfo> tempDataList = DataList.ToList();
            int curCycle = 1;
            await Task.Run(() =>
            {
                while (true)
                {
                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    if (curCycle > CycleCount && CycleCount != 0)
                    {
                        StopTest();
                        // Cleared only when the run completes by count. A manual stop leaves the
                        // last sensor line shown.
                        S1S2Text = string.Empty;
                        return;
                    }

                    CurrentCycle = curCycle;
                    curCycle++;

                    // A selected "in" gets 1 only while InIsEnable is true. Otherwise, and for an
                    // unselected "in", its current VInText is parsed. "out" and Pump get 1 when
                    // selected.
                    float vIn = GetValveInfoIsExistByTag(tempDataList, "in") ? (InIsEnable ? 1 : float.Parse(this.GasCircuitInfo.VInText)) : float.Parse(this.GasCircuitInfo.VInText);
                    float vOut = GetValveInfoIsExistByTag(tempDataList, "out") ? 1 : float.Parse(this.GasCircuitInfo.VOutText);
                    float pump = GetValveInfoIsExistByTag(tempDataList, "Pump") ? 1 : float.Parse(this.GasCircuitInfo.PumpText);
                    // Switch valves are forced on when selected and otherwise keep their current
                    // state. A selected V3 is forced on only when V3IsEnable is true. V6 never has
                    // a row, so it is always the current GasCircuitInfo.V6, which this class never
                    // assigns.
                    bool vVent = GetValveInfoIsExistByTag(tempDataList, "Vent") || this.GasCircuitInfo.VVent;
                    bool v1 = GetValveInfoIsExistByTag(tempDataList, "V1") || this.GasCircuitInfo.V1;
                    bool v2 = GetValveInfoIsExistByTag(tempDataList, "V2") || this.GasCircuitInfo.V2;
                    bool v3 = GetValveInfoIsExistByTag(tempDataList, "V3") ? V3IsEnable || this.GasCircuitInfo.V3 : this.GasCircuitInfo.V3;
                    bool v4 = GetValveInfoIsExistByTag(tempDataList, "V4") || this.GasCircuitInfo.V4;
                    bool v5 = GetValveInfoIsExistByTag(tempDataList, "V5") || this.GasCircuitInfo.V5;
                    bool v6 = GetValveInfoIsExistByTag(tempDataList, "V6") || this.GasCircuitInfo.V6;
                    bool iv = GetValveInfoIsExistByTag(tempDataList, "IV") || this.GasCircuitInfo.IV;

                    ControllerAPI.SetGasControlOutput_All(vIn, vOut, pump, vVent, v1, v2, v3, v4, v5, v6, iv);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    Thread.Sleep(OpenDelayTime * 1000);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    // Off phase mirrors the on phase. Selected analog outputs get 0, except "in"
                    // while InIsEnable is false, which keeps its current text.
                    vIn = GetValveInfoIsExistByTag(tempDataList, "in") ? (InIsEnable ? 0 : float.Parse(this.GasCircuitInfo.VInText)) : float.Parse(this.GasCircuitInfo.VInText);
                    vOut = GetValveInfoIsExistByTag(tempDataList, "out") ? 0 : float.Parse(this.GasCircuitInfo.VOutText);
                    pump = GetValveInfoIsExistByTag(tempDataList, "Pump") ? 0 : float.Parse(this.GasCircuitInfo.PumpText);
                    // "!selected && current" gives false for a selected valve and the current
                    // state for the rest. A selected V3 stays at its current state when V3IsEnable
                    // is false.
                    vVent = !GetValveInfoIsExistByTag(tempDataList, "Vent") && this.GasCircuitInfo.VVent;
                    v1 = !GetValveInfoIsExistByTag(tempDataList, "V1") && this.GasCircuitInfo.V1;
                    v2 = !GetValveInfoIsExistByTag(tempDataList, "V2") && this.GasCircuitInfo.V2;
                    v3 = GetValveInfoIsExistByTag(tempDataList, "V3") ? !V3IsEnable && this.GasCircuitInfo.V3 : this.GasCircuitInfo.V3;
                    v4 = !GetValveInfoIsExistByTag(tempDataList, "V4") && this.GasCircuitInfo.V4;
                    v5 = !GetValveInfoIsExistByTag(tempDataList, "V5") && this.GasCircuitInfo.V5;
                    v6 = !GetValveInfoIsExistByTag(tempDataList, "V6") && this.GasCircuitInfo.V6;
                    iv = !GetValveInfoIsExistByTag(tempDataList, "IV") && this.GasCircuitInfo.IV;

                    ControllerAPI.SetGasControlOutput_All(vIn, vOut, pump, vVent, v1, v2, v3, v4, v5, v6, iv);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;

                    Thread.Sleep(CloseDelayTime * 1000);

                    if (_TestCancelTokenSource.IsCancellationRequested)
                        return;
                }
            });
        }

        /// <summary>
        /// Returns true only when the tag has a row and that row is checked. Tags without a row,
        /// such as V6, return false.
        /// </summary>
        private bool GetValveInfoIsExistByTag(List<ExtendInfo> tempDataList, string tag)
        {
            bool isChecked = false;
            int index = tempDataList.FindIndex(o => string.Equals(o.Tag, tag));
            if (index >= 0 && tempDataList[index].IsChecked)
            {
                isChecked = true;
            }
            return isChecked;
        }

        /// <summary>
        /// Expects a test to have created the token source. The loop sees Cancel at its next check,
        /// not immediately. It is also called from the loop's pool thread when the cycle count is
        /// reached, so CurrentCycle and IsInProgress can change off the UI thread.
        /// </summary>
        private void StopTest()
        {
            _TestCancelTokenSource.Cancel();

            CurrentCycle = 1;

            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            IsInProgress = false;
        }

        /// <summary>
        /// Ignored while a test runs, for a null row, or for a disabled row. Otherwise it toggles
        /// the row and writes the new state to the matching entry in the list for the current mode,
        /// saving UserConfig only when a match is found.
        /// </summary>
        private void SelectItem(ExtendInfo info)
        {
            if (_IsInProgress) return;

            if (info != null)
            {
                if (!info.IsEnable) return;

                info.IsChecked = !info.IsChecked;
                if(_IsLiquidControl && Configuration.UserConfig.Instance.ValveList != null)
                {
                    int index = Configuration.UserConfig.Instance.ValveList.FindIndex(o => string.Equals(o.Tag, info.Tag));
                    if(index >= 0)
                    {
                        Configuration.UserConfig.Instance.ValveList[index].IsChecked = info.IsChecked;
                        Configuration.UserConfig.Instance.Save();
                    }
                }
                else if(!_IsLiquidControl && Configuration.UserConfig.Instance.GasValveList != null)
                {
                    int index = Configuration.UserConfig.Instance.GasValveList.FindIndex(o => string.Equals(o.Tag, info.Tag));
                    if(index >= 0)
                    {
                        Configuration.UserConfig.Instance.GasValveList[index].IsChecked = info.IsChecked;
                        Configuration.UserConfig.Instance.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a numeric keyboard limited to 0–1000 seconds. A confirmed value is parsed as an
        /// int, shown, and saved to UserConfig. The cast reads the nullable ShowDialog result.
        /// </summary>
        private void OpenDelay()
        {
            if (_IsInProgress)
                return;

            ValueRangeType type = new ValueRangeType(0, 1000, " s", true, true);
            DigitalKeyboard dialog2 = new DigitalKeyboard(LanguageHelper.LanguageResource["Open"], type, OpenDelayTime.ToString());
            if ((bool)dialog2.ShowDialog())
            {
                OpenDelayTime = int.Parse(dialog2.ReturnValue);
                Configuration.UserConfig.Instance.OpenDelayTime = OpenDelayTime;
                Configuration.UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// Same as OpenDelay, for the off-phase delay.
        /// </summary>
        private void CloseDelay()
        {
            if (_IsInProgress)
                return;

            ValueRangeType type = new ValueRangeType(0, 1000, " s", true, true);
            DigitalKeyboard dialog2 = new DigitalKeyboard(LanguageHelper.LanguageResource["Close"], type, CloseDelayTime.ToString());
            if ((bool)dialog2.ShowDialog())
            {
                CloseDelayTime = int.Parse(dialog2.ReturnValue);
                Configuration.UserConfig.Instance.CloseDelayTime = CloseDelayTime;
                Configuration.UserConfig.Instance.Save();
            }
        }

        private void EditCycleCount()
        {
            if (_IsInProgress)
                return;

            // Accepts 0 to 100000000 cycles, where 0 shows as "+∞" and means the test runs until
            // it is stopped.
            ValueRangeType type = new ValueRangeType(0, 100000000, string.Empty, true, true);
            DigitalKeyboard dialog2 = new DigitalKeyboard(LanguageHelper.LanguageResource["CycleCount"], type, CycleCount.ToString());
            if ((bool)dialog2.ShowDialog())
            {
                CycleCount = int.Parse(dialog2.ReturnValue);
                CycleCountText = CycleCount == 0 ? "+∞" : CycleCount.ToString();
                Configuration.UserConfig.Instance.CycleCount = CycleCount;
                Configuration.UserConfig.Instance.Save();
            }
        }

        /// <summary>
        /// While a test runs, it leaves only after the user confirms, then stops the test and exits
        /// liquid mode first. Declining keeps both the page and the test running. When idle, it
        /// exits liquid mode and navigates straight away. A failed exit is only logged.
        /// </summary>
        public override void GoBack()
        {
            if (_IsInProgress)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(lang["Tip"], lang["DiagnoseReturnTip"]);
                if (dialog.ShowDialog().Value)
                {
                    StopTest();
                    if (_IsLiquidControl)
                    {
                        if (!ControllerAPI.ExitLiquidCircuitInfo())
                        {
                            LogHelper.Warn("ControllerAPI.ExitLiquidCircuitInfo Error");
                        }
                    }
                    base.GoBack();
                }
            }
            else
            {
                if (_IsLiquidControl)
                {
                    if (!ControllerAPI.ExitLiquidCircuitInfo())
                    {
                        LogHelper.Warn("ControllerAPI.ExitLiquidCircuitInfo Error");
                    }
                }
                base.GoBack();
            }
        }

        /// <summary>
        /// Same flow as GoBack, but it navigates to the home page instead.
        /// </summary>
        public override void GoHomepage()
        {
            if (_IsInProgress)
            {
                LanguageResource lang = LanguageHelper.LanguageResource;
                QuestionDialog dialog = new QuestionDialog(lang["Tip"], lang["DiagnoseReturnTip"]);
                if (dialog.ShowDialog().Value)
                {
                    StopTest();
                    if (_IsLiquidControl)
                    {
                        if (!ControllerAPI.ExitLiquidCircuitInfo())
                        {
                            LogHelper.Warn("ControllerAPI.ExitLiquidCircuitInfo Error");
                        }
                    }
                    base.GoHomepage();
                }
            }
            else
            {
                if (_IsLiquidControl)
                {
                    if (!ControllerAPI.ExitLiquidCircuitInfo())
                    {
                        LogHelper.Warn("ControllerAPI.ExitLiquidCircuitInfo Error");
                    }
                }
                base.GoHomepage();
            }
        }
    }
}
