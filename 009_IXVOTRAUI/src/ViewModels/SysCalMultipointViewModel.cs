/*
 * Runs one module calibration session on a pressure controller. The operator steps through a grid
 * of MultipointCalInfo rows, and each row pairs a target CalibrationPoint with a standard value
 * (typed or fetched) and a live indicated value. The constructor starts the session on the module,
 * builds the reference-module panels and an altitude pressure correction, then subscribes to
 * ControllerAPI.LiveDataReceived so ReceiveLiveData keeps the active row and panels current.
 * NextPoint and SaveCal check each row's deviation against the module span and write it with
 * WriteCalPoint, with GridSelIndex as the shared cursor and CalibrationMode as the view state.
 * SaveCal submits, records and exits, while ExitCalibration aborts an unsaved session; both
 * unsubscribe and return the controller to measure mode.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Xmas12.Business;
using Xmas12.Core;
using Xmas12.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The collection passed in becomes MultipointCalInfos by reference, so row values and flags
    /// changed here are seen by any other holder of that collection.
    /// </summary>
    public class SysCalMultipointViewModel : WindowViewModelBase
    {
        public SysCalMultipointViewModel(SysCalibrationModuleInfo module,
                                         ObservableCollection<MultipointCalInfo> Calinfo,
                                         CalibrationRole role,
                                         bool internalPs,
                                         bool isSingleCal)
        {
            // CalibrationModule and ControlModule are the same object, so ReceiveLiveData writing
            // ControlModule.PressureValue also changes CalibrationModule.PressureValue.
            CalibrationModule = module;
            ControlModule = module;
            // The limits are copied once here, so the keypad bounds in StandardValueSel do not
            // follow later changes to the module's Lrv or Urv.
            LowLimit = CalibrationModule.Lrv;
            HighLimit = CalibrationModule.Urv;
            Unit = CalibrationModule.Unit;
            Role = role;
            MultipointCalInfos = Calinfo;
            IsInternalPressureSouce = internalPs;
            // IsSingleCalibration must be set before InitCalibrationPoint and InitValidModules
            // below, because both branch on it.
            IsSingleCalibration = isSingleCal;

            #region Command
            StadardValueSelCommand = new RelayCommand<MultipointCalInfo>(StandardValueSel);
            NextPointCommand = new RelayCommand(NextPoint);
            LastPointCommand = new RelayCommand(LastPoint);
            SaveCalCommand = new RelayCommand(SaveCal);
            VentCommand = new RelayCommand(Vent);
            MeasureCommand = new RelayCommand(Measure);
            ControlCommand = new RelayCommand(Control);
            FetchPointCommand = new RelayCommand<string>(Fetch);
            ExitCommand = new RelayCommand(ExitCalibration);
            SetTargetControlCommand = new RelayCommand(SetTargetControl);
            #endregion

            // The order matters. InitCalibrationPoint fixes _CalPointMode and sends CalStart
            // before InitValidModules builds the reference panels. The live-data handler is
            // attached last, so it cannot run before ReferenceModuleInfoA and ReferenceModuleInfoB
            // are final.
            InitCalibrationPoint();

            InitValidModules();
            InitCorrectionAltitudePressure();
            // The event keeps a reference to this instance until ExitCalibration removes the
            // handler.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void SetTargetControl()
        {
            // Only an internal pressure source can be driven to a set point; with an external
            // source the command does nothing.
            if (!IsInternalPressureSouce)
            {
                return;
            }

            LanguageResource language = LanguageHelper.LanguageResource;
            NngTargetInfo info = ControllerAPI.GetTargetInfo();
            string unit = " " + info.UnitText;

            // The keypad is bounded by the controller's own Lrv..Urv and unit text, not by the
            // module under calibration. It is prefilled with the current target text.
            var digitalKeyboard = new DigitalKeyboard(language["SetPoint"],
                                                      new ValueRangeType(info.Lrv, info.Urv, unit, true, true),
                                                      info.TargetValueText);
            if ((bool)digitalKeyboard.ShowDialog())
            {
                // The typed value is sent in the unit id and pressure type read from GetTargetInfo
                // just above, without conversion.
                NngResultModel nngResult = ControllerAPI.SetTarget(double.Parse(digitalKeyboard.ReturnValue), info.UnitId, info.PType);
                if (!nngResult.IsSuccess)
                {
                    ErrorInfoDialog window = new ErrorInfoDialog(language["SetPoint"], NngMutualInfoHelper.GetSystemErrorMessage(nngResult.Code));
                    window.ShowDialog();
                }
            }
        }

        private void InitCorrectionAltitudePressure()
        {
            int bar = SystemAPI.GetPressureMedium();
            // The integer from GetPressureMedium is turned into the enum through its string form.
            // A numeric string parses even when no member has that value, and such a value falls
            // to the default case.
            IXVOTRA.Common.Enum.PressureMedium medium = (IXVOTRA.Common.Enum.PressureMedium)Enum.Parse(typeof(IXVOTRA.Common.Enum.PressureMedium), bar.ToString());
            float fakeAirDensity = 0f;
            switch (medium)
            {
                case IXVOTRA.Common.Enum.PressureMedium.Water:
                    fakeAirDensity = 1000.0f;
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Oil:
                    fakeAirDensity = 915.0f;
                    break;
                // Any medium other than Water or Oil gets density 0, which makes
                // CorrectionAltitudePressure 0.
                default:
                    fakeAirDensity = 0f;
                    break;
            }

            float realAirDensity = fakeAirDensity * 9.8f;
            // The density times 9.8 is scaled by CorrectionAltitude, 0.01 and 0.001 into kPa. For
            // example, Water with CorrectionAltitude 100 gives 1000*9.8 = 9800, then
            // 9800*100*0.01*0.001 = 9.8 kPa.
            var pressureAt10MCorrection = realAirDensity * CalibrationModule.CorrectionAltitude * 0.01f * 0.001f;
            PressureUnit pressureUnit = Units.GetUnitById(CalibrationModule.UnitId) as PressureUnit;
            // The kPa value is converted to the module's unit because NextPoint and SaveCal add it
            // directly to every standard value they send as RefValue.
            CorrectionAltitudePressure = Convert.ToSingle(PressureUnit.ConvertFromKPa(pressureAt10MCorrection, pressureUnit));
        }

        /// <summary>
        /// Copies the last live pressure text of the panel whose ID matches into the selected row's
        /// standard value. A is checked first, then B, then the control module; with no match the
        /// row is left unchanged.
        /// </summary>
        private void Fetch(string ID)
        {
            if (ID.Equals(ReferenceModuleInfoA.ID))
            {
                MultipointCalInfos[GridSelIndex].StandardCalValue = ReferenceModuleInfoA.PressureValue;

                return;
            }

            if (ID.Equals(ReferenceModuleInfoB.ID))
            {
                MultipointCalInfos[GridSelIndex].StandardCalValue = ReferenceModuleInfoB.PressureValue;

                return;
            }

            if (ID.Equals(ControlModule.ID))
            {
                MultipointCalInfos[GridSelIndex].StandardCalValue = ControlModule.PressureValue;
            }
        }

        private void Control()
        {
            NngResultModel result = ControllerAPI.SetControl();
            // The target is set whether or not SetControl succeeded, and only the SetControl
            // result decides the error dialog. The bound check skips retargeting when GridSelIndex
            // is past the last row.
            if (GridSelIndex < MultipointCalInfos.Count) SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            if (!result.IsSuccess)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                ErrorInfoDialog window = new ErrorInfoDialog(language["Control"], NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                window.ShowDialog();
            }
        }

        private void Measure()
        {
            bool res = ControllerAPI.SetMeasure();
            if (!res)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                // The failure text is built from the "Measure" and "Failed" resource strings.
                InformationDialog informationDialog = new InformationDialog(language["Measure"], CombineMultiLanguage(new List<string> { language["Measure"], language["Failed"] }), false);
                informationDialog.ShowDialog();
            }
        }

        private void Vent()
        {
            bool res = ControllerAPI.SetVent();
            if (!res)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                // The Vent command uses the "Evacuate" resource key for both the title and the
                // combined failure text.
                InformationDialog informationDialog = new InformationDialog(language["Evacuate"], CombineMultiLanguage(new List<string> { language["Evacuate"], language["Failed"] }), false);
                informationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Returns false for a null module or any exception from GetCalState. In either case
        /// CalStart is not sent.
        /// </summary>
        private bool InitCalibrationPoint()
        {
            if (CalibrationModule == null)
            {
                return false;
            }
            try
            {
                if (IsSingleCalibration)
                {
                    // Single calibration forces view mode 5 and one-point mode before the module
                    // state is read.
                    CalibrationMode = 5;
                    _CalPointMode = CalibrationPointMode.OnePointCal;
                }
                NngCalibrationState nngCalibrationState = ModuleAPI.GetCalState(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange);

                // When the module reports 1 to FivePointsCal points, the point mode is taken from
                // the grid row count, not from the reported count; 3 rows give
                // (CalibrationPointMode)3. This also replaces the OnePointCal set above. Otherwise
                // the TwoPointsCal default stays.
                if (nngCalibrationState.CalPointCount > 0 && nngCalibrationState.CalPointCount <= (int)CalibrationPointMode.FivePointsCal)
                {
                    _CalPointMode = (CalibrationPointMode)MultipointCalInfos.Count;
                }

                StartCal();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            if (liveData == null)
            {
                return;
            }

            // Only active rows receive the indicated value. Rows deactivated by NextPoint or
            // SaveCal keep the value they had then, and SaveCalibrationRecord stores that value.
            foreach (var item in MultipointCalInfos)
            {
                if (item.IsActive)
                {
                    item.RealCalValue = liveData.CalibrationPMValueText;
                }
            }

            ControlModule.PressureValue = liveData.ValueText;
            // Each reference panel gets the reading that matches its CalModuleType, picked by
            // GetModuleLiveData.
            ReferenceModuleInfoA.PressureValue = GetModuleLiveData(liveData, ReferenceModuleInfoA.CalModuleType);
            ReferenceModuleInfoB.PressureValue = GetModuleLiveData(liveData, ReferenceModuleInfoB.CalModuleType);
            // The existing LiveData object is updated field by field instead of being replaced, so
            // the LiveData property setter is not involved.
            LiveData.RangeText = liveData.RangeText;
            LiveData.SetPoint = liveData.TargetValue;
            LiveData.SetPointText = liveData.TargetValueText;
            LiveData.UnitID = liveData.UnitID;
            LiveData.UnitText = liveData.UnitText;
            LiveData.ValueText = liveData.ValueText;
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.IsStabled = liveData.IsStabled;
        }

        /// <summary>
        /// ExtA and ExtB share the external PM reading. Any other type, such as Controlling, yields
        /// an empty string.
        /// </summary>
        private string GetModuleLiveData(IXVOTRA.NngClient.Model.LiveData liveData, BoardPMType moduleType)
        {
            if (moduleType == BoardPMType.PMH)
            {
                return liveData.IPMH_PValueText;
            }

            if (moduleType == BoardPMType.PML)
            {
                return liveData.IPML_PValueText;
            }

            if (moduleType == BoardPMType.ExtA || moduleType == BoardPMType.ExtB)
            {
                return liveData.ExtPM_PValueText;
            }

            return string.Empty;
        }

        private void SaveCal()
        {
            LanguageResource language = LanguageHelper.LanguageResource;

            MultipointCalInfo info = MultipointCalInfos[GridSelIndex];
            // Both texts must parse as float, and float.Parse throws otherwise, for example on the
            // "---" that LastPoint writes.
            float standard = float.Parse(info.StandardCalValue);
            float refVal = float.Parse(info.RealCalValue);
            if (!CheckStandardDeviation(standard, refVal))
            {
                return;
            }
            // Once IsCalibratFinished is true, the row was already written on an earlier call, so
            // only the save question is asked again. Single calibration writes no points and uses
            // AbsZero_kp below instead.
            if (!IsCalibratFinished && !IsSingleCalibration)
            {
                // This mirrors NextPoint. RefValue adds the altitude correction, PointIndex is
                // 1-based (GridSelIndex 2 sends point 3), and PointsCount is the mode fixed in
                // InitCalibrationPoint.
                NngWritePoint cPoint = new NngWritePoint
                {
                    RefValue = (float.Parse(info.StandardCalValue) + CorrectionAltitudePressure).ToString(),
                    CalValue = info.RealCalValue,
                    PointIndex = GridSelIndex + 1,
                    ModuleIndex = CalibrationModule.ModuleIndex,
                    Role = Role,
                    PointsCount = (int)_CalPointMode,
                    IsMultiRange = CalibrationModule.IsMultiRange
                };

                bool result = ModuleAPI.WriteCalPoint(cPoint, false);
                if (!CheckCalibrationRes(result, false))
                {
                    return;
                }

                // The written row is locked so StandardValueSel no longer edits it.
                MultipointCalInfos[GridSelIndex].IsActive = false;
                MultipointCalInfos[GridSelIndex].CanEdit = false;
            }

            QuestionDialog mb = new QuestionDialog(language["Save"].ToString(), language["IsSaveData"].ToString(), "", "");
            bool? messageBoxResult = mb.ShowDialog();
            if (messageBoxResult == true)
            {
                // The local date in yyyy-MM-dd form goes both to the submit and to the stored
                // record.
                string date = DateTime.Today.ToString("yyyy-MM-dd");

                // This is set before the submit and cleared again if the multipoint submit fails,
                // so ExitCalibration can still send CalAbort.
                IsCalibratSaved = true;

                if (IsSingleCalibration)
                {
                    // For single calibration, the standard value is converted from the module's
                    // unit to kPa and passed to AbsZero_kp instead of submitting points.
                    var pressureUnit = Units.GetUnitById(CalibrationModule.UnitId) as PressureUnit;
                    float activePressValue = float.Parse(info.StandardCalValue);
                    float pressureInKpa = PressureUnit.ConverttoKPa(activePressValue, pressureUnit);
                    ModuleAPI.AbsZero_kp(CalibrationModule.ModuleIndex, pressureInKpa);
                }
                else
                {
                    // This uses the default isShowSuc of true, so a dialog appears on success as
                    // well as on failure.
                    if (!CheckCalibrationRes(ModuleAPI.CalSubmitWithDate(CalibrationModule.ModuleIndex, Role, date, CalibrationModule.IsMultiRange)))
                    {
                        IsCalibratSaved = false;
                        return;
                    }
                }

                // With IsCalibratSaved still true, ExitCalibration skips the abort prompt and
                // CalAbort.
                SaveCalibrationRecord(date);
                ExitCalibration();
               
            }
            else
            {
                // Declining the save keeps the session open: the mode becomes 4, and the next
                // SaveCal goes straight back to this question.
                IsCalibratFinished = true;
                UpdateCalibrationMode();
            }
        }

        /// <summary>
        /// Stores one entry per grid row in grid order, using the texts shown without the altitude
        /// correction. IsMfr is true for every role except User. Returns the result of
        /// ModuleAPI.SaveCalibrationRecord.
        /// </summary>
        private bool SaveCalibrationRecord(string date)
        {
            NngCalibrationRecord record = new NngCalibrationRecord();
            foreach (var item in MultipointCalInfos)
            {
                record.CalibrationValues.Add(new NngCalibrationValues
                {
                    IndicatingValues = item.RealCalValue,
                    StandardValues = item.StandardCalValue
                });
            }

            record.RecordType.Value = CalibrationRecordType.Module;
            record.RecordType.IsMfr = Role != CalibrationRole.User;
            record.CalibrationDate = date;
            record.ID = CalibrationModule.ID;
            record.Name = CalibrationModule.RangText;

            return ModuleAPI.SaveCalibrationRecord(record);
        }

        private void StartCal()
        {
            if (CalibrationModule == null)
            {
                return;
            }
            try
            {
                // When CalStart succeeds no dialog is shown; when it fails a failure dialog
                // appears and no target is set. For a multi-point run with an internal source, the
                // controller is then driven to the selected row's point.
                if (CheckCalibrationRes(ModuleAPI.CalStart(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange), false))
                {
                    if (IsInternalPressureSouce && !IsSingleCalibration)
                    {
                        SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are logged and swallowed, so construction continues.
                LogHelper.Warn("Start calibration faild!");
            }
        }

        private void LastPoint()
        {
            // Does nothing on a grid of one row or when the first row is selected.
            if (MultipointCalInfos.Count <= 1 || GridSelIndex < 1)
            {
                return;
            }
            // The current row is cleared to "---" and left editable. The previous row reopens for
            // editing, and the next NextPoint sends that row's PointIndex again.
            MultipointCalInfos[GridSelIndex].RealCalValue = "---";
            MultipointCalInfos[GridSelIndex].IsActive = false;
            MultipointCalInfos[GridSelIndex].CanEdit = true;

            MultipointCalInfos[--GridSelIndex].IsActive = true;
            MultipointCalInfos[GridSelIndex].CanEdit = true;
            // The mode is recalculated after the cursor has moved back.
            UpdateCalibrationMode();

            if (IsInternalPressureSouce && !IsSingleCalibration)
            {
                SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            }
        }

        private void NextPoint()
        {
            MultipointCalInfo info = MultipointCalInfos[GridSelIndex];
            // Same float.Parse precondition and span check as SaveCal; a failed check leaves the
            // row active and writes nothing.
            float standard = float.Parse(info.StandardCalValue);
            float refVal = float.Parse(info.RealCalValue);
            if (!CheckStandardDeviation(standard, refVal))
            {
                return;
            }

            NngWritePoint calPoint = new NngWritePoint
            {
                RefValue = (float.Parse(info.StandardCalValue) + CorrectionAltitudePressure).ToString(),
                CalValue = info.RealCalValue,
                PointIndex = GridSelIndex + 1,
                ModuleIndex = CalibrationModule.ModuleIndex,
                Role = Role,
                PointsCount = (int)_CalPointMode,
                IsMultiRange = CalibrationModule.IsMultiRange
            };

            // The point is written before any cursor check, so the last row is also sent to the
            // module.
            bool result = ModuleAPI.WriteCalPoint(calPoint, false);

            if (!CheckCalibrationRes(result, false))
            {
                return;
            }

            // On the last row, or in a one-row grid, the cursor and the active row stay put, and
            // SaveCal finishes from there. With 3 rows, index 2 returns here.
            if (MultipointCalInfos.Count <= 1 || GridSelIndex >= MultipointCalInfos.Count - 1)
            {
                return;
            }

            MultipointCalInfos[GridSelIndex].IsActive = false;
            MultipointCalInfos[GridSelIndex].CanEdit = false;

            // Only IsActive is set on the next row; its CanEdit stays as the collection holds it.
            MultipointCalInfos[++GridSelIndex].IsActive = true;

            if (IsInternalPressureSouce && !IsSingleCalibration)
            {
                SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            }
            // With 3 rows, moving from 0 to 1 gives mode 2, and moving from 1 to 2 gives mode 4.
            UpdateCalibrationMode();
        }

        private void StandardValueSel(MultipointCalInfo info)
        {
            // Locked rows and mode 0 refuse edits.
            if (!info.CanEdit || CalibrationMode == 0)
            {
                return;
            }
            string unit = "";
            // The keypad allows 5% of the span beyond each limit. LowLimit 0 and HighLimit 100
            // give a range of -5 to 105.
            double timesCount = (HighLimit - LowLimit) * 0.05;
            ValueRangeType type = new ValueRangeType(LowLimit - timesCount, HighLimit + timesCount, unit, true, true);
            var digitalKeyboard = new DigitalKeyboard("", type, info.StandardCalValue.ToString(), 6, false);
            if ((bool)digitalKeyboard.ShowDialog())
            {
                info.StandardCalValue = digitalKeyboard.ReturnValue;
            }
        }

        /// <summary>
        /// A finished session gives 4. Otherwise the first row gives 1, the last row 4, and any
        /// middle row 2. The first-row test wins, so a one-row grid gives 1.
        /// </summary>
        private void UpdateCalibrationMode()
        {
            if (IsCalibratFinished)
            {
                CalibrationMode = 4;
            }
            else if (GridSelIndex == 0)
            {
                CalibrationMode = 1;
            }
            else if (GridSelIndex == MultipointCalInfos.Count - 1)
            {
                CalibrationMode = 4;
            }
            else
            {
                CalibrationMode = 2;
            }
        }

        /// <summary>
        /// Returns res unchanged. With isShowSuc false a success is silent and only a failure shows
        /// a dialog. With the default true, both outcomes show "Calibration" followed by Successful
        /// or Failed.
        /// </summary>
        private bool CheckCalibrationRes(bool res, bool isShowSuc = true)
        {
            if (res && !isShowSuc)
                return res;

            LanguageResource language = LanguageHelper.LanguageResource;
            string msgStr = res ? language["Successful"].ToString() : language["Failed"].ToString();
            InformationDialog informationDialog = new InformationDialog(language["Calibration"].ToString(), "" + language["Calibration"].ToString() + msgStr, true);
            informationDialog.ShowDialog();
            return res;
        }

        private void InitValidModules()
        {
            BoardPMType rearPmType = BoardPMType.Unknown;
            // On these early returns, both reference panels keep their empty initial instances and
            // the Show flags stay false.
            if (CalibrationModule.CalModuleType == BoardPMType.Controlling || CalibrationModule.CalModuleType == BoardPMType.BPM || IsSingleCalibration)
            {
                return;
            }
            // GridSelIndex is still 0 here, so the target is the first row's point. An external
            // source instead puts the controller into measure mode.
            if (IsInternalPressureSouce)
            {
                SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            }
            else
            {
                ControllerAPI.SetMeasure();
            }

            NngCalibrationPM onboardPM = ModuleAPI.GetCurrentPM();
            NngCalibrationPM extPM = GetCalibrationPM(BoardPMType.ExtA);
            // Unit is replaced by the onboard PM's unit text, overriding the module unit set in
            // the constructor.
            Unit = onboardPM.UnitText;

            // PMH and PML are paired so that each skips the other as a reference. Other module
            // types leave rearPmType at Unknown.
            if (CalibrationModule.CalModuleType == BoardPMType.PMH)
                rearPmType = BoardPMType.PML;
            else if (CalibrationModule.CalModuleType == BoardPMType.PML)
                rearPmType = BoardPMType.PMH;

            if (!ControllerAPI.IsLiquidControl)
            {
                // Outside liquid control, an internal source calibrating ExtA is compared only
                // with the onboard PM as panel A, fetched from the control panel. No B panel is
                // built.
                if (IsInternalPressureSouce && CalibrationModule.CalModuleType == BoardPMType.ExtA)
                {
                    IsShowControlControlModule = true;
                    ReferenceModuleInfoA = GetSysCalibrationModuleInfoFromNngPM(onboardPM);
                    IsShowFetchButtonOnControlPannel = true;
                    return;
                }
            }

            if (IsInternalPressureSouce)
            {
                #region List refence PM values
                ReferenceModuleInfoA = GetSysCalibrationModuleInfoFromNngPM(onboardPM);
                NngCalibrationPMs calibrationPMs = ModuleAPI.GetCalibrationPMs();
                IsShowControlControlModule = true;
                // Every qualifying PM overwrites ReferenceModuleInfoB, so the last one in the list
                // wins. Calibrating PMH skips PMH, PML, Controlling and BPM.
                foreach (NngCalibrationPM item in calibrationPMs.Modules)
                {
                    if (item.PMType == BoardPMType.Controlling || item.PMType == BoardPMType.BPM)
                    {
                        continue;
                    }
                    else if (item.PMType != CalibrationModule.CalModuleType && item.PMType != rearPmType)
                    {
                        IsShowReferModule = true;
                        ReferenceModuleInfoB = new SysCalibrationModuleInfo
                        {
                            ID = item.Id,
                            RangText = item.InnerRangText,
                            Lrv = item.Lrv,
                            Urv = item.Urv,
                            CalModuleType = item.PMType,
                            Unit = item.UnitText,
                            RangWithoutUnit = $"({item.Lrv}~{item.Urv})"
                        };
                    }
                }
                #endregion
            }
            else
            {
                #region Rear module
                NngCalibrationPM rearPM = new NngCalibrationPM();
                // With an external source, ExtA is referenced against PMH, and every other module
                // against the ExtA PM.
                if (CalibrationModule.CalModuleType == BoardPMType.ExtA)
                    ReferenceModuleInfoB = GetSysCalibrationModuleInfoFromNngPM(GetCalibrationPM(BoardPMType.PMH));
                else
                {
                    ReferenceModuleInfoB = GetSysCalibrationModuleInfoFromNngPM(extPM);
                }

                // GetCalibrationPM returns a fresh NngCalibrationPM when no type matches, so the
                // panel is shown only when a non-empty ID came back.
                if (!string.IsNullOrEmpty(ReferenceModuleInfoB.ID))
                {
                    IsShowReferModule = true;
                }
                #endregion
            }
        }

        /// <summary>
        /// RangWithoutUnit is built from the raw limits; Lrv 0 and Urv 2.5 give "(0~2.5)".
        /// </summary>
        private SysCalibrationModuleInfo GetSysCalibrationModuleInfoFromNngPM(NngCalibrationPM nngPM)
        {
            return new SysCalibrationModuleInfo
            {
                ID = nngPM.Id,
                RangText = nngPM.InnerRangText,
                Lrv = nngPM.Lrv,
                Urv = nngPM.Urv,
                CalModuleType = nngPM.PMType,
                Unit = nngPM.UnitText,
                RangWithoutUnit = $"({nngPM.Lrv}~{nngPM.Urv})"
            };
        }

        private NngCalibrationPM GetCalibrationPM(BoardPMType pMType)
        {
            NngCalibrationPM nngCalibrationPM = new NngCalibrationPM();
            if (pMType == BoardPMType.Controlling)
            {
                ModuleAPI.GetModuleInfoByIndex(1);
            }
            // Returns the first PM of the requested type, or the new empty object when the list is
            // null or has no match.
            NngCalibrationPMs nngCalibrationPMs = ModuleAPI.GetCalibrationPMs();
            if (nngCalibrationPMs != null)
            {
                foreach (NngCalibrationPM item in nngCalibrationPMs.Modules)
                {
                    if (item.PMType == pMType)
                    {
                        nngCalibrationPM = item;
                        break;
                    }
                }
            }
            return nngCalibrationPM;
        }

        /// <summary>
        /// Reads the controller's current unit id and pressure type and sends the target in them
        /// without conversion. Any exception yields false.
        /// </summary>
        private bool SetTarget(double target)
        {
            try
            {
                NngTargetInfo info = ControllerAPI.GetTargetInfo();
                var result = ControllerAPI.SetTarget(target, info.UnitId, info.PType);
                return result.IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CheckStandardDifference(float standardVal, float lastStandard)
        {
            if (((CalibrationModule.Urv - CalibrationModule.Lrv) * AllowedCalibrationDifferencen) < Math.Abs(lastStandard - standardVal))
            {
                return true;
            }

            LanguageResource language = LanguageHelper.LanguageResource;
            WarningInfoDialog calibrationVal = new WarningInfoDialog(language["Warning"].ToString(), language["CalibratedPointDifferenceTooSmallWarning"].ToString(), false);
            calibrationVal.ShowDialog();
            return false;
        }

        private bool CheckStandardDeviation(float standardVal, float refVal)
        {
            // The check passes only while the difference is strictly below 10% of the span. With
            // Lrv 0 and Urv 100, a difference of 8 passes and 10 shows the warning and fails.
            if (((CalibrationModule.Urv - CalibrationModule.Lrv) * AllowedCalibrationDeviation) > Math.Abs(refVal - standardVal))
            {
                return true;
            }

            LanguageResource language = LanguageHelper.LanguageResource;
            WarningInfoDialog calibrationVal = new WarningInfoDialog(language["Warning"].ToString(), language["IndicatingValueDeviationTooLargeWarning"].ToString(), false);
            calibrationVal.ShowDialog();
            return false;
        }

        private void ExitCalibration()
        {
            if (!IsCalibratSaved)
            {
                LanguageResource language = LanguageHelper.LanguageResource;
                QuestionDialog mb = new QuestionDialog(language["Warning"].ToString(), language["CalAbortWarningMsg"].ToString(), "", "");
                // Only an explicit false from the dialog keeps the session open; a null result
                // proceeds to abort.
                if (mb.ShowDialog() == false)
                {

                    return;
                }

                // CalAbort is sent only for a session that was never saved.
                ModuleAPI.CalAbort(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange);
            }
            // The handler is removed before the controller is set back to measure mode and the
            // window is asked to close.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            bool constant = ControllerAPI.SetMeasure();
            RaiseCloseRequest(false);
        }

        #region Property
        /// <summary>
        /// LowLimit and HighLimit snapshot the module's Lrv and Urv and are used only for the
        /// keypad bounds in StandardValueSel.
        /// </summary>
        private double LowLimit;

        private double HighLimit;

        /// <summary>
        /// The fraction of the module span that CheckStandardDeviation allows between the indicated
        /// and standard values.
        /// </summary>
        private const double AllowedCalibrationDeviation = 0.1f;

        private const double AllowedCalibrationDifferencen = 0.2f;
        private SysCalibrationModuleInfo _CalibrationModule;

        /// <summary>
        /// The module under calibration. Its ModuleIndex, Role and IsMultiRange accompany every
        /// ModuleAPI session call.
        /// </summary>
        public SysCalibrationModuleInfo CalibrationModule
        {
            get => _CalibrationModule; set
            {
                SetProperty(ref _CalibrationModule, value);
            }
        }

        private SysCalibrationModuleInfo _ControlModule;

        public SysCalibrationModuleInfo ControlModule
        {
            get => _ControlModule; set
            {
                SetProperty(ref _ControlModule, value);
            }
        }

        /// <summary>
        /// This starts as an empty instance so ReceiveLiveData and Fetch can read ID and
        /// CalModuleType even when InitValidModules assigns nothing.
        /// </summary>
        private SysCalibrationModuleInfo _ReferenceModuleInfoA = new SysCalibrationModuleInfo();

        public SysCalibrationModuleInfo ReferenceModuleInfoA
        {
            get => _ReferenceModuleInfoA; set
            {
                SetProperty(ref _ReferenceModuleInfoA, value);
            }
        }

        private SysCalibrationModuleInfo _ReferenceModuleInfoB = new SysCalibrationModuleInfo();

        public SysCalibrationModuleInfo ReferenceModuleInfoB
        {
            get => _ReferenceModuleInfoB; set
            {
                SetProperty(ref _ReferenceModuleInfoB, value);
            }
        }

        /// <summary>
        /// Starts as "MPa" and is replaced by the module unit in the constructor, and possibly by
        /// the onboard PM unit in InitValidModules.
        /// </summary>
        private string _Unit = "MPa";

        public string Unit
        {
            get
            {
                return _Unit;
            }
            set
            {
                SetProperty(ref _Unit, value);
            }
        }

        private bool _IsExternalPressureSouce;

        /// <summary>
        /// Set once in the constructor. It gates SetTargetControl and the SetTarget calls in
        /// StartCal, NextPoint, LastPoint and InitValidModules.
        /// </summary>
        public bool IsInternalPressureSouce
        {
            get
            {
                return _IsExternalPressureSouce;
            }
            set
            {
                SetProperty(ref _IsExternalPressureSouce, value);
            }
        }

        private int _CalibrationMode = 1;

        /// <summary>
        /// Starts at 1. UpdateCalibrationMode sets 1, 2 or 4, single calibration sets 5, and
        /// StandardValueSel refuses edits at 0.
        /// </summary>
        public int CalibrationMode
        {
            get => _CalibrationMode; set
            {
                SetProperty(ref _CalibrationMode, value);
            }
        }

        private int _GridSelIndex = 0;

        /// <summary>
        /// The cursor into MultipointCalInfos, which every command indexes with directly, so it
        /// must stay within 0..Count-1. Here only NextPoint and LastPoint move it.
        /// </summary>
        public int GridSelIndex
        {
            get
            {
                return _GridSelIndex;
            }
            set
            {
                SetProperty(ref _GridSelIndex, value);
            }
        }

        private bool _IsCalibratFinished = false;

        /// <summary>
        /// Set only when the user declines the save question. It makes SaveCal skip the point write
        /// and UpdateCalibrationMode return 4.
        /// </summary>
        public bool IsCalibratFinished
        {
            get
            {
                return _IsCalibratFinished;
            }
            set
            {
                SetProperty(ref _IsCalibratFinished, value);
            }
        }

        public bool IsSingleCalibration
        {
            get;
        }

        /// <summary>
        /// True only between a confirmed save and a failed submit. It decides whether
        /// ExitCalibration prompts and sends CalAbort.
        /// </summary>
        private bool IsCalibratSaved = false;

        private ObservableCollection<MultipointCalInfo> _MultipointCalInfos;

        public ObservableCollection<MultipointCalInfo> MultipointCalInfos
        {
            get => _MultipointCalInfos; set
            {
                SetProperty(ref _MultipointCalInfos, value);
            }
        }

        /// <summary>
        /// Sent as PointsCount with every written point. It keeps this default unless
        /// InitCalibrationPoint changes it.
        /// </summary>
        private CalibrationPointMode _CalPointMode = CalibrationPointMode.TwoPointsCal;

        /// <summary>
        /// In the module's unit. It is added to every RefValue written, but not to the stored
        /// record.
        /// </summary>
        private float CorrectionAltitudePressure = 0f;

        private LiveData _LiveData = new LiveData();

        /// <summary>
        /// A single instance that ReceiveLiveData mutates in place on each event.
        /// </summary>
        public LiveData LiveData
        {
            get
            {
                return _LiveData;
            }
            set
            {
                SetProperty(ref _LiveData, value);
            }
        }

        public ICommand NextPointCommand { get; set; }

        public ICommand LastPointCommand { get; set; }

        public ICommand SaveCalCommand { get; set; }

        public ICommand StadardValueSelCommand { get; set; }

        public ICommand VentCommand { get; set; }

        public ICommand MeasureCommand { get; set; }

        public ICommand ControlCommand { get; set; }

        public ICommand FetchPointCommand { get; set; }

        public ICommand ExitCommand { get; set; }

        private string _CalibrationDate = "----------";

        public string CalibrationDate
        {
            get
            {
                return _CalibrationDate;
            }
            set
            {
                SetProperty(ref _CalibrationDate, value);
            }
        }

        public ICommand SetTargetControlCommand { get; set; }

        /// <summary>
        /// A public field that the constructor overwrites. Every role except User is recorded as a
        /// manufacturer calibration.
        /// </summary>
        public CalibrationRole Role = CalibrationRole.Factory;

        private bool _IsShowControlControlModule;

        /// <summary>
        /// Set only in InitValidModules, for an internal pressure source.
        /// </summary>
        public bool IsShowControlControlModule
        {
            get
            {
                return _IsShowControlControlModule;
            }
            set
            {
                SetProperty(ref _IsShowControlControlModule, value);
            }
        }

        private bool _IsShowReferModule;

        /// <summary>
        /// Set only in InitValidModules, when a B reference panel was found.
        /// </summary>
        public bool IsShowReferModule
        {
            get
            {
                return _IsShowReferModule;
            }
            set
            {
                SetProperty(ref _IsShowReferModule, value);
            }
        }

        private bool _IsShowFetchButtonOnControlPannel = false;

        /// <summary>
        /// Set only in InitValidModules, for the ExtA case outside liquid control.
        /// </summary>
        public bool IsShowFetchButtonOnControlPannel
        {
            get
            {
                return _IsShowFetchButtonOnControlPannel;
            }
            set
            {
                SetProperty(ref _IsShowFetchButtonOnControlPannel, value);
            }
        }
        #endregion
    }
}
