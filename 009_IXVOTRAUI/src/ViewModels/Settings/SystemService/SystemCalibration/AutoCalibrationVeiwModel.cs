/*
 * Drives an automatic multi-point calibration of one module on a dedicated background thread.
 * Start creates the thread once. The thread opens the calibration, then works through CalpointList
 * from GridSelIndex on: it sets the controller target, waits until live data reports the value
 * stable, and writes the point, advancing the index only when both steps succeed. Pause and Resume
 * gate the loop through a manual reset event, and Cancel ends it. When every point is written the
 * calibration is submitted, otherwise it is aborted; the start, submit and abort results are each
 * shown in a dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Linq;
using NngLiveData = IXVOTRA.NngClient.Model.LiveData;
using System.Collections.ObjectModel;
using System.Threading;
using Xmas12.Core;
using System.Windows;

namespace IXVOTRA.UI.ViewModels.Settings.SystemService.SystemCalibration
{
    public class AutoCalibrationVeiwModel : WindowViewModelBase
    {
        /// <summary>
        /// 取消线程
        /// </summary>

        CancellationTokenSource _CancellationToken;
        /// <summary>
        /// Null until the first Start; later Start calls reuse the existing thread.
        /// </summary>
        Thread? _AutoCalibrationThread = null;
        /// <summary>
        /// Starts unsignalled; Start and Resume set it, Pause resets it, and the loop waits on it
        /// once per pass.
        /// </summary>
        ManualResetEvent _PauseEvent = new(false);
        /// <summary>
        /// Passed to every calibration call on ModuleAPI, so start, writes, submit and abort all
        /// use the same role.
        /// </summary>
        readonly CalibrationRole Role;

        /// <summary>
        /// Index of the next point to write. It advances only after a successful write, so a failed
        /// point is retried on the next pass.
        /// </summary>
        int _GridSelIndex = 0;

        /// <summary>
        /// Only IsStabled is kept current, by ReceiveLiveData; SyncSetTarget polls it from the
        /// calibration thread.
        /// </summary>
        LiveData _LiveData = new();

        SysCalibrationModuleInfo _CalibrationModule;

        public SysCalibrationModuleInfo CalibrationModule
        {
            get => _CalibrationModule;
            set
            {
                SetProperty(ref _CalibrationModule, value, nameof(CalibrationModule));
            }
        }

        /// <summary>
        /// 表格记录下标
        /// </summary>
        public int GridSelIndex
        {
            get { return _GridSelIndex; }
            set
            {
                SetProperty(ref _GridSelIndex, value, nameof(GridSelIndex));
            }
        }

        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value, nameof(LiveData)); }
        }


        /// <summary>
        /// Must be assigned before Start, because the loop reads its Count without a null check.
        /// </summary>
        ObservableCollection<MultipointCalInfo> _CalpointList;
        /// <summary>
        /// 标校点
        /// </summary>
        public ObservableCollection<MultipointCalInfo> CalpointList
        {
            get => _CalpointList;
            set
            {
                SetProperty(ref _CalpointList, value, nameof(CalpointList));
            }
        }
        /// <summary>
        /// 是否完成自动标校
        /// </summary>
        private bool _IsCalibratFinished = false;
        /// <summary>
        /// Set after the submit attempt, whether or not the submit succeeded.
        /// </summary>
        public bool IsCalibratFinished
        {
            get { return _IsCalibratFinished; }
            set { SetProperty(ref _IsCalibratFinished, value, nameof(IsCalibratFinished)); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="module">定标类型</param>

        public AutoCalibrationVeiwModel(SysCalibrationModuleInfo module, CalibrationRole role)
        {
            CalibrationModule = module;
            Role = role;
            _CancellationToken = new();
            // Subscribing here, before Start, means the stability flag is already being updated
            // when the first target is set.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }


        /// <summary>
        /// 是否可以自动校准
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public static bool CanAutoCalibration(SysCalibrationModuleInfo module)
        {
            // Returns true when another fitted detecting element's range covers this module's
            // range.
            var exclusiveType = GetExclusiveType(module.CalModuleType);
            return exclusiveType != BoardPMType.Unknown;
        }



        private void AutoCalibrationExecute()
        {

            // A failed start shows the failure dialog and ends the thread without touching any
            // point.
            if (!CheckCalibrationRes(ModuleAPI.CalStart(CalibrationModule.ModuleIndex, Role, false), true))
                return;

            // Cancellation is checked only here, after the pause wait, so a paused run notices
            // Cancel only once it is resumed.
            while (!_CancellationToken.IsCancellationRequested && GridSelIndex < CalpointList.Count)
            {
                // Parsed with the current culture; text that is not a number throws on the
                // calibration thread.
                double target = double.Parse(CalpointList[GridSelIndex].CalibrationPoint);
                if (SyncSetTarget(target))
                {
                    if (WriteCalPointByStep(GridSelIndex))
                    {
                        GridSelIndex++;
                    }
                }
                _PauseEvent.WaitOne();
            }

            // Example: with 3 points, a cancel after 2 writes leaves the index at 2, so the
            // calibration is aborted instead of submitted.
            if (GridSelIndex == CalpointList.Count)
            {
                string date = System.DateTime.Now.ToString("yyyy-MM-dd");
                CheckCalibrationRes(ModuleAPI.CalSubmitWithDate(CalibrationModule.ModuleIndex, Role, date, CalibrationModule.IsMultiRange), true);
                IsCalibratFinished = true;

            }
            else
            {
                CheckCalibrationRes(ModuleAPI.CalAbort(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange), true);
            }
        }

        /// <summary>
        /// 启动线程
        /// </summary>
        public void Start()
        {
            // The thread is a background thread, so it does not keep the process alive, and it
            // runs above normal priority.
            if (_AutoCalibrationThread == null)
            {
                _AutoCalibrationThread = new(AutoCalibrationExecute) { IsBackground = true, Priority = ThreadPriority.AboveNormal };
                _AutoCalibrationThread.Start();
            }

            _PauseEvent.Set();
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            // This only requests the stop. The worker still finishes the pass it is on, then
            // submits if that pass wrote the last point, otherwise aborts.
            if (_CancellationToken != null)
                _CancellationToken.Cancel();
        }
        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            _PauseEvent.Reset();
        }
        /// <summary>
        /// 恢复
        /// </summary>
        public void Resume()
        {
            _PauseEvent.Set();

        }

        /// <summary>
        /// 接收实时数据的方法
        /// </summary>
        /// <param name="liveData"></param>
        private void ReceiveLiveData(NngLiveData liveData)
        {
            // Runs on whatever thread raises the controller event; only the stability flag is
            // copied.
            LiveData.IsStabled = liveData.IsStabled;
        }

        /// <summary>
        /// 获取有重叠量程的检测元件类型
        /// </summary>    
        /// 
        /// <param name="pMType"></param>
        /// <returns>量程覆盖该元件的检测元件类型，没有则返回 Unknown</returns>
        private static BoardPMType GetExclusiveType(BoardPMType pMType)
        {
            // Each GetCalibrationPM call queries ModuleAPI again, and a type with no module comes
            // back as a default-constructed instance. A module counts as fitted below only when
            // its Id is non-empty.
            NngCalibrationPM PM1 = GetCalibrationPM(BoardPMType.Controlling);
            NngCalibrationPM PM2 = GetCalibrationPM(BoardPMType.PML);
            NngCalibrationPM PM3 = GetCalibrationPM(BoardPMType.PMH);
            NngCalibrationPM pMCal = GetCalibrationPM(pMType);

            double calLrv = pMCal.Lrv;
            double calUrv = pMCal.Urv;
            // PML or PMH is checked against Controlling. For Controlling, PMH is tried first, and
            // PML only when no PMH is fitted. Example: a range of 0–100 covered by a PMH of 0–200
            // returns PMH.
            if (pMType == BoardPMType.PML || pMType == BoardPMType.PMH)
            {
                // Coverage means the other element's Lrv is not above this range's Lrv and its Urv
                // is not below this range's Urv. Any type other than PML, PMH or Controlling gives
                // Unknown.
                if (!string.IsNullOrEmpty(PM1.Id))
                {
                    if (PM1.Lrv <= calLrv && PM1.Urv >= calUrv)
                    {
                        return BoardPMType.Controlling;
                    }

                }
            }
            else if (pMType == BoardPMType.Controlling)
            {
                if (!string.IsNullOrEmpty(PM3.Id))
                {
                    double forwardLrv = PM3.Lrv;
                    double forwardUrv = PM3.Urv;
                    if (forwardLrv <= calLrv && forwardUrv >= calUrv)
                    {
                        return BoardPMType.PMH;
                    }
                }
                else if (!string.IsNullOrEmpty(PM2.Id))
                {
                    double backwardLrv = PM2.Lrv;
                    double backwardUrv = PM2.Urv;
                    if (backwardLrv <= calLrv && backwardUrv >= calUrv)
                    {
                        return BoardPMType.PML;
                    }
                }
            }
            return BoardPMType.Unknown;
        }
        /// <summary>
        /// 获取对应的检测元件模块信息
        /// </summary>
        /// <param name="pMType">检测元件类型</param>
        /// <returns></returns>
        private static NngCalibrationPM GetCalibrationPM(BoardPMType pMType)
        {
            // Returned unchanged when the API gives null or no module has the requested type;
            // otherwise the first match wins.
            NngCalibrationPM result = new();
            var pms = ModuleAPI.GetCalibrationPMs();
            if (pms != null)
            {
                foreach (var pm in pms.Modules)
                {
                    if (pm.PMType == pMType)
                    {
                        result = pm;
                        break;
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// 设置目标值
        /// </summary>
        /// <param name="target">目标值</param>
        /// <returns></returns>
        bool SetTareget(double target)
        {
            try
            {
                // The current unit and PType are reused, so only the target value changes. Any
                // exception, including one from a null target info, yields false.
                NngTargetInfo? process = ControllerAPI.GetTargetInfo();
                var value = ControllerAPI.SetTarget(target, process.UnitId, process.PType);
                return value.IsSuccess;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// 等待稳定
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        bool SyncSetTarget(double target)
        {
            // The 10 s limit counts from before the set command, so it includes the 1 s settle
            // delay.
            DateTime start = DateTime.Now;
            if (!SetTareget(target))
                return false;
            Thread.Sleep(1000);
            bool target_IsStable = false;
            // Polls the flag continuously without sleeping. Example: target set at 0 s and flag
            // seen true at 4 s gives true; no stable flag by just over 10 s gives false.
            while (!target_IsStable)
            {
                target_IsStable = this.LiveData.IsStabled;

                TimeSpan span = DateTime.Now.Subtract(start);
                if (span.TotalSeconds > 10)
                {
                    return false;
                }
            }
            return target_IsStable;
        }

        /// <summary>
        /// 根据下标写定标点
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        bool WriteCalPointByStep(int index)
        {
            // An out-of-range index or a null list writes nothing and reports false.
            if (CalpointList != null && index < CalpointList.Count)
            {
                NngWritePoint input = new()
                {
                    ModuleIndex = CalibrationModule.ModuleIndex,
                    Role = Role,
                    PointIndex = index,
                    PointsCount = CalpointList.Count,
                    RefValue = CalpointList.ElementAt(index).RealCalValue,
                    CalValue = CalpointList.ElementAt(index).StandardCalValue,
                    IsMultiRange = CalibrationModule.IsMultiRange
                };
                var value = ModuleAPI.WriteCalPoint(input, false);
                return value;
            }
            else
                return false;
        }


        /// <summary>
        /// 检查定标结果
        /// </summary>
        /// <param name="res"></param>
        /// <param name="isShowSuc"></param>
        private bool CheckCalibrationRes(bool res, bool isShowSuc = true)
        {
            // Only a success with isShowSuc false is silent. Every failure shows a modal dialog
            // through the UI dispatcher, and so does every success here because all callers pass
            // true. Invoke blocks the calibration thread until the dialog is closed.
            if (res && isShowSuc is false)
                return res;
            var language = Configuration.LanguageHelper.LanguageResource;
            var str = res ? language["Successful"].ToString() : language["Failed"].ToString();
            Application.Current.Dispatcher.Invoke(() =>
            {
                InformationDialog dialog = new(language["Calibration"].ToString(), language["Calibration"].ToString() + str.ToString(), true);
                dialog.ShowDialog();
            });
            return res;
        }
    }
}
