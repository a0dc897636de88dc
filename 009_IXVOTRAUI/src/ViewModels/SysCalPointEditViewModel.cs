/*
 * Edits the calibration point list for one pressure module and then hands the points to the
 * multipoint calibration window. The constructor decides which pressure source and height controls
 * show, from the module type and the controller board type. InitSysCalPoint then loads the points,
 * limits, unit and stored pressure altitude. EditPoint and PressureAltitudeEdit change values
 * through a numeric keyboard dialog. SavePoint removes duplicate points, sorts them, turns them
 * into MultipointCalInfo rows and opens SysCalMultipointWindow with the module, role and chosen
 * source.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
	public class SysCalPointEditViewModel : WindowViewModelBase
	{
		public int ModuleIndex { get; set; }
		/// <summary>
		/// Used to read the stored point list and passed on to the multipoint window; the
		/// constructor overwrites this MFR default.
		/// </summary>
		public CalibrationRole Role = CalibrationRole.MFR;
		/// <summary>
		/// When true, one point equal to 100 kPa in the module's unit replaces the stored point
		/// list.
		/// </summary>
		private bool IsSingleCalibration;
        /// <summary>
        /// Selected grid row; EditPoint writes its result at this index.
        /// </summary>
        private int _GridSelIndex;
        private string _PressureSouce;
        private string _Unit;
        private ObservableCollection<float> _Calpoints;
        private SysCalibrationModuleInfo _CalModule;
        /// <summary>
        /// LowLim and HighLim come from the stored point list and bound the keyboard in EditPoint.
        /// </summary>
        public double LowLim { get; set; }
        public double HighLim { get; set; }

        public int GridSelIndex
        {
            get { return _GridSelIndex; }
            set { SetProperty(ref _GridSelIndex, value); }
        }

        private bool _IsShowHeight = true;
        public bool IsShowHeight
        {
            get { return _IsShowHeight; }
            set { SetProperty(ref _IsShowHeight, value); }
        }        

        private string _PressureAltitude = "0";
        public string PressureAltitude
        {
            get { return _PressureAltitude; }
            set { SetProperty(ref _PressureAltitude, value); }
        }

        private string _AltitudeTip = "∆H=0";
        public string AltitudeTip
        {
            get { return _AltitudeTip; }
            set { SetProperty(ref _AltitudeTip, value); }
        }

        public string CurrentPressureSource
        {
            get { return _PressureSouce; }
            set { SetProperty(ref _PressureSouce, value); }
        }

        private List<string> _PressureSouceList = new List<string>();
        public List<string> PressureSouceList
        {
            get { return _PressureSouceList; }
            set { SetProperty(ref _PressureSouceList, value); }
        }
        public MeasureSetupInfo CalMeasureSetupInfo { get; set; }
        private bool _IsShowHeightAndSource = true;
        public bool IsShowHeightAndSource
        {
            get { return _IsShowHeightAndSource; }
            set { SetProperty(ref _IsShowHeightAndSource, value); }
        }
        public string Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value); }
        }
        public ObservableCollection<float> Calpoints
        {
            get => _Calpoints;
            set
            {
                SetProperty(ref _Calpoints, value);
            }
        }
        public SysCalibrationModuleInfo CalModule
        {
            get => _CalModule;
            set => SetProperty(ref _CalModule, value);
        }
        /// <summary>
        /// 528 by default; widened to 1066 on gas boards, where the height field is hidden.
        /// </summary>
        private int _PressureSourceWidth = 528;

        public int PressureSourceWidth
        {
            get { return _PressureSourceWidth; }
            set { SetProperty(ref _PressureSourceWidth, value); }
        }
        public ICommand SavePointCommand { get; set; }
        public ICommand EditPointCommand { get; set; }        
        public ICommand PressureAltitudeEditCommand { get; set; }

       
        /// <summary>
        /// Controlling and ExtA modules hide both height and source and are fixed to the external
        /// source; all other modules default to the internal source. Gas boards additionally hide
        /// only the height field. Points are loaded last, after the commands are wired.
        /// </summary>
        public SysCalPointEditViewModel(SysCalibrationModuleInfo module, CalibrationRole role, bool isSingleCal = false)
        {
            this.ModuleIndex = module.ModuleIndex;
            this.CalModule = module;
            this.Role = role;
            this.IsSingleCalibration = isSingleCal;
            var resource = LanguageHelper.LanguageResource;
            var boardType = ControllerAPI.GetLiveData().BoardType;
            this.PressureSouceList.AddRange(new string[] { resource["ExternalPressure"], resource["InternalPressure"] });
            if (module.CalModuleType == BoardPMType.Controlling || module.CalModuleType == BoardPMType.ExtA)
            {
                this.IsShowHeightAndSource = false;
                this.CurrentPressureSource = resource["ExternalPressure"];             
            }
            else 
            { 
                this.CurrentPressureSource = resource["InternalPressure"];             
            }
            if (boardType == ControllerBoardType.Gas)
            {
                this.IsShowHeight = false;
                this.PressureSourceWidth = 1066;
            }
            

            var module_curr = ModuleAPI.GetModuleInfoByIndex(ModuleIndex);
            CalMeasureSetupInfo = null;
           
                       
            EditPointCommand = new RelayCommand<float>(EditPoint);
            SavePointCommand = new RelayCommand(SavePoint);
            PressureAltitudeEditCommand = new RelayCommand(PressureAltitudeEdit);
            InitSysCalPoint();

        }

        public void InitSysCalPoint()
        {
            Calpoints = new ObservableCollection<float>();
            var point = ModuleAPI.ReadModuleCalPointList(ModuleIndex, Role);
            Unit = point.UnitText;
            LowLim = point.Low;
            HighLim = point.High;
            // The stored altitude is shown with two decimals, for example 1.5 becomes "1.50".
            PressureAltitude = ServiceAPI.GetPressureAltitude().ToString("f2");
            if (IsSingleCalibration)
            {
                PressureUnit unit = Units.GetUnitById(CalModule.UnitId) as PressureUnit;
                // Converts 100 kPa into the module's unit; for a psi unit this would be about
                // 14.5.
                float sigleValue = PressureUnit.ConvertFromKPa(100, unit);
                Calpoints.Add(sigleValue);
            }
            else
            {
                // Each stored point string is parsed to a float, keeping list order.
                foreach (string pointStr in point.PointList)
                {
                    Calpoints.Add(float.Parse(pointStr));
                }
            }

        }

        /// <summary>
        /// The keyboard accepts -100 to 100 cm, with the tip type chosen by whether the external
        /// source is selected. On confirm, the sign of the value sets AltitudeTip, so -2.5 gives
        /// "∆H&lt;0" and 0 gives "∆H=0". The value is then written to CalModule.CorrectionAltitude
        /// and to the service.
        /// </summary>
        private void PressureAltitudeEdit()
        {
            ValueRangeType seting = new ValueRangeType(-100, 100, "cm", true, true);
            AltitudeTipInfoType altitudeTip = CurrentPressureSource == LanguageHelper.LanguageResource["ExternalPressure"] ?
            AltitudeTipInfoType.ExternPressureSource : AltitudeTipInfoType.InnerPressureSource;
            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("", seting, PressureAltitude, 6, true, false, altitudeTip);
            bool? result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                PressureAltitude = digitalKeyboard.ReturnValue;
                float alt = float.Parse(PressureAltitude);
                if (alt == 0) AltitudeTip = "∆H=0";
                else if (alt < 0) AltitudeTip = "∆H<0";
                else AltitudeTip = "∆H>0";
                this.CalModule.CorrectionAltitude = alt;
                ServiceAPI.SetPressureAltitude(float.Parse(PressureAltitude));
            }
        }


        /// <summary>
        /// pressureSource is true when the internal source is selected. CorrectionAltitude is set
        /// again from the shown text, so the window receives it even if the altitude was not
        /// edited. Cancel is called only after the modal window closes.
        /// </summary>
        private void SavePoint()
        {
            var calPointlist = ConvertMultipointCalInfo();
            bool pressureSource = CurrentPressureSource.Equals(LanguageHelper.LanguageResource["InternalPressure"]);
            CalModule.CorrectionAltitude = float.Parse(PressureAltitude);
            SysCalMultipointWindow sysCal = new SysCalMultipointWindow(CalModule, calPointlist, Role, pressureSource, IsSingleCalibration);
            sysCal.ShowDialog();
            this.Cancel();
        }

        /// <summary>
        /// The HashSet removes duplicates but does not keep order, so the points are sorted
        /// afterwards; for example 50, 10, 50 become row 10 with ID 0 and row 50 with ID 1. Every
        /// row starts with "---" as its measured value, and only the first (lowest) row is active.
        /// First() throws InvalidOperationException when the list is empty.
        /// </summary>
        private ObservableCollection<MultipointCalInfo> ConvertMultipointCalInfo()
        {
            //去重
            this.Calpoints = new ObservableCollection<float>(DelRepeat(Calpoints.ToList()));
            this.Calpoints = new ObservableCollection<float>(Calpoints.OrderBy(p => p));
            ObservableCollection<MultipointCalInfo> pointInfoList = new ObservableCollection<MultipointCalInfo>();
            for (int i = 0; i < Calpoints.Count; i++)
            {
                pointInfoList.Add(new MultipointCalInfo
                {
                    CalibrationPoint = Calpoints[i].ToString(),
                    ID = i,
                    RealCalValue = "---",
                    StandardCalValue = Calpoints[i].ToString(),
                    IsActive = false,
                    CanEdit = true,
                    IsStable = false,
                });
            }
            pointInfoList.First().IsActive = true;
            return pointInfoList;
        }

        /// <summary>
        /// The value only seeds the keyboard text; the confirmed result replaces the point at
        /// GridSelIndex, which must therefore be the row being edited. Input is limited to
        /// LowLim..HighLim and shown with no unit label.
        /// </summary>
        private void EditPoint(float value)
        {
            string unit = "";
            ValueRangeType seting = new ValueRangeType(LowLim, HighLim, unit, true, true);
            var digitalKeyboard = new DigitalKeyboard("", seting, value.ToString(), 6, false, false, AltitudeTipInfoType.Unknow);
            var result = digitalKeyboard.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.Calpoints[GridSelIndex] = float.Parse(digitalKeyboard.ReturnValue);
            }
        }

        private List<float> DelRepeat(List<float> list)
        {
            List<float> resultlist = new List<float>(new HashSet<float>(list));
            return resultlist;
        }
    
    }
}
