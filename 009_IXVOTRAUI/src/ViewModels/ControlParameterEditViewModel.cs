/*
 * Loads the controller's general control parameters into a ControlParameters object and lets the
 * user change the front-door check, pressure medium, adaptive or fixed cavity volume, control
 * pressure range and startup logo. Each edit first sends the new value to SystemAPI or
 * ControllerAPI and updates the bound state only if that call returns true, otherwise showing a
 * save-failed dialog. The medium is chosen from three PressureMedium wrappers held in MediumList.
 * ControlParameters and LogoParamInfo are also used by StartingUpLogoEditViewModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using Microsoft.Win32;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.Views;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The wrapper class PressureMedium in this namespace shares its name with the enum, so the
    /// enum is written with its full namespace throughout this file.
    /// </summary>
    public class ControlParameterEditViewModel : MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// 通用控制参数
        /// </summary>
        private ControlParameters _ControlParameters = new ControlParameters();
        public ControlParameters ControlParameters
        {
            get { return _ControlParameters; }
            set { SetProperty(ref _ControlParameters, value); }
        }

        /// <summary>
        /// 介质集合
        /// </summary>
        private List<PressureMedium> _MediumList = new List<PressureMedium>();
        public List<PressureMedium> MediumList
        {
            get { return _MediumList; }
            set { SetProperty(ref _MediumList, value); }
        }

        /// <summary>
        /// 当前压力介质
        /// </summary>
        private PressureMedium _CurrentMedium = new PressureMedium();
        public PressureMedium CurrentMedium
        {
            get { return _CurrentMedium; }
            set
            {
                // The value is sent to SystemAPI before it is stored: on success the selection and
                // ControlParameters.PressureMedium.Medium are both updated, on failure the old
                // selection stays and a dialog is shown.
                if (SystemAPI.SetPressureMedium((int)value.Medium))
                {
                    SetProperty(ref _CurrentMedium, value);
                    this.ControlParameters.PressureMedium.Medium = _CurrentMedium.Medium;
                }
                else
                {
                    LanguageResource resource = LanguageHelper.LanguageResource;
                    InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 编辑前门检测命令
        /// </summary>
        public IRelayCommand EditCheckFrontDoorCommand { get; private set; }

        /// <summary>
        /// 编辑自适应腔室命令
        /// </summary>
        public IRelayCommand EditAdaptiveCavityCommand { get; private set; }

        /// <summary>
        /// 编辑腔室容积命令
        /// </summary>
        public IRelayCommand EditVolumeOfCavityCommand { get; private set; }

        /// <summary>
        /// 编辑压力控制量程命令
        /// </summary>
        public IRelayCommand EditControlPressureRangeCommand { get; private set; }

        /// <summary>
        /// 开机logo命令
        /// </summary>
        public IRelayCommand StartingUpLogoCommand { get; private set; }

        public ControlParameterEditViewModel()
        {
            EditCheckFrontDoorCommand = new RelayCommand(EditCheckFrontDoor);
            EditAdaptiveCavityCommand = new RelayCommand(EditAdaptiveCavity);
            EditVolumeOfCavityCommand = new RelayCommand(EditVolumeOfCavity);
            EditControlPressureRangeCommand = new RelayCommand(EditControlPressureRange);
            StartingUpLogoCommand = new RelayCommand(StartingUpLogo);
            // The switch in GetControlParameterInfo picks items by index, so this order (Water 0,
            // Gas 1, Oil 2) must stay in step with it.
            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Water });
            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Gas });
            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Oil });
            GetControlParameterInfo();
        }

        /// <summary>
        /// 获取控制参数
        /// </summary>
        private void GetControlParameterInfo()
        {
            NngControlParameters _infoControl = ControllerAPI.GetControlParameters();
            ControlParameters.CheckFrontDoor = _infoControl.CheckFrontDoor;
            // Assigning CurrentMedium runs its setter, so loading also sends the read medium back
            // through SetPressureMedium and shows the failure dialog if that returns false. A
            // medium outside the three cases leaves CurrentMedium unchanged.
            switch (_infoControl.Medium)
            {
                case IXVOTRA.Common.Enum.PressureMedium.Gas:
                    CurrentMedium = MediumList[1];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Water:
                    CurrentMedium = MediumList[0];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Oil:
                    CurrentMedium = MediumList[2];
                    break;
            }
            // The controller reports a fixed-volume flag and the view keeps its inverse, so fixed
            // false shows as adaptive true.
            ControlParameters.VolumeTypeIsAdaption = !_infoControl.VolumeTypeIsFixed;
            ControlParameters.VolumeML = _infoControl.VolumeML;
            // The range object is written field by field, relying on ControlParameters creating it
            // in its initializer.
            ControlParameters.ControlPressureRange.Lower = _infoControl.SystemControlPressureRange.ControlPressureLower;
            ControlParameters.ControlPressureRange.Upper = _infoControl.SystemControlPressureRange.ControlPressureUpper;
            ControlParameters.ControlPressureRange.Symbol = _infoControl.SystemControlPressureRange.ControlPressureUnitText;
            ControlParameters.ControlPressureUnitId = _infoControl.SystemControlPressureRange.ControlPressureUnitId;
            ControlParameters.CurrentLogoName = _infoControl.CurrentLogoName;

        }

        /// <summary>
        /// 编辑前门检测
        /// </summary>
        private void EditCheckFrontDoor()
        {
            // The new state is the inverse of the shown one; the shown flag is flipped only after
            // the system accepts it.
            bool value = !ControlParameters.CheckFrontDoor;
            if (SystemAPI.SetIsCheckFrontDoor(value))
            {
                this.ControlParameters.CheckFrontDoor = !this.ControlParameters.CheckFrontDoor;
            }
            else
            {
                LanguageResource resource = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 编辑自适应腔室
        /// </summary>
        private void EditAdaptiveCavity()
        {
            // The adaptive flag is sent as it stands and inverted locally on success. With the
            // read mapping adaptive = !fixed, the first argument acts as the fixed flag: adaptive
            // true sends true and so requests fixed mode, keeping VolumeML.
            bool isOk = ControllerAPI.SetVolumeOption(ControlParameters.VolumeTypeIsAdaption, ControlParameters.VolumeML);
            if (isOk)
            {
                ControlParameters.VolumeTypeIsAdaption = !ControlParameters.VolumeTypeIsAdaption;
            }
            else
            {
                LanguageResource resource = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 编辑腔室容积
        /// </summary>
        private void EditVolumeOfCavity()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            // The keyboard limits entry to 0 through 2000 with a mL unit and starts from the
            // current volume.
            DigitalKeyboard input = new DigitalKeyboard(resource["VolumeOfCavity"], new MaterialDesignThemesBase.ValueRangeType(
                0, 2000, " mL", true,
                true), ControlParameters.VolumeML.ToString());
            bool? rst = input.ShowDialog();
            if (rst.Value)
            {
                int intInput = int.Parse(input.ReturnValue);
                // The parsed value is sent with the negated adaptive flag, which is the current
                // fixed flag, so the volume mode stays as it is.
                bool isOk = ControllerAPI.SetVolumeOption(!ControlParameters.VolumeTypeIsAdaption, intInput);
                if (isOk)
                {
                    ControlParameters.VolumeML = intInput;
                }
                else
                {
                    InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 编辑控制压力范围
        /// </summary>
        private void EditControlPressureRange()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;
            // The keyboard starts from the current range, unit id and unit symbol, and may return
            // a different unit.
            SwitchRangeKeyboard input = new SwitchRangeKeyboard(resource["ProductInfo_PressureRange"], this.ControlParameters.ControlPressureRange, this.ControlParameters.ControlPressureUnitId, this.ControlParameters.ControlPressureRange.Symbol);
            input.MaxLength = 6;
            if ((bool)input.ShowDialog())
            {
                if (ControllerAPI.SetSystemControlPressureRange(input.RangeUnitKeyBoardReturnValue.Lower, input.RangeUnitKeyBoardReturnValue.Upper, input.UnitId))
                {
                    // All four values are copied only after the controller accepts them, and
                    // RefreshDesc is called last so it sees the new lower, upper and symbol.
                    ControlParameters.ControlPressureRange.Lower = input.RangeUnitKeyBoardReturnValue.Lower;
                    ControlParameters.ControlPressureRange.Upper = input.RangeUnitKeyBoardReturnValue.Upper;
                    ControlParameters.ControlPressureUnitId = input.UnitId;
                    ControlParameters.ControlPressureRange.Symbol = input.UnitText;
                    ControlParameters.ControlPressureRange.RefreshDesc();
                }
                else
                {
                    InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 开机logo
        /// </summary>
        private void StartingUpLogo()
        {
            StartingUpLogoEditWindow window = new StartingUpLogoEditWindow();
            window.ShowDialog();
            // Parameters are re-read after the logo window closes so CurrentLogoName reflects any
            // choice made there; this also re-assigns CurrentMedium and so calls SetPressureMedium
            // again.
            GetControlParameterInfo();
        }
    }

    /// <summary>
    /// 压力介质
    /// </summary>
    public class PressureMedium : ObservableObject
    {
        /// <summary>
        /// 压力介质
        /// </summary>
        private IXVOTRA.Common.Enum.PressureMedium _Medium;
        public IXVOTRA.Common.Enum.PressureMedium Medium
        {
            get { return _Medium; }
            set { SetProperty(ref _Medium, value); }
        }

        /// <summary>
        /// 重写ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the localized name of the medium, or an empty string for any value other
            // than Gas, Water and Oil.
            string str = string.Empty;
            LanguageResource resource = LanguageHelper.LanguageResource;
            switch (Medium)
            {
                case IXVOTRA.Common.Enum.PressureMedium.Gas:
                    str = resource["Gas"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Water:
                    str = resource["Water"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Oil:
                    str = resource["Oil"];
                    break;
            }
            return str;
        }
    }

    /// <summary>
    /// 订制参数
    /// </summary>
    public class ControlParameters : ObservableObject
    {
        /// <summary>
        /// 介质
        /// </summary>
        private PressureMedium _PressureMedium = new PressureMedium();
        /// <summary>
        /// Every reference-type member of this class starts with a new instance or an empty string,
        /// so callers write nested fields and add logos without null checks.
        /// </summary>
        public PressureMedium PressureMedium
        {
            get { return _PressureMedium; }
            set { SetProperty(ref _PressureMedium, value); }
        }

        /// <summary>
        /// 启动检测前门
        /// </summary>
        private bool _CheckFrontDoor;
        public bool CheckFrontDoor
        {
            get { return _CheckFrontDoor; }
            set { SetProperty(ref _CheckFrontDoor, value); }
        }

        /// <summary>
        /// 启用自适应腔室
        /// </summary>
        private bool _VolumeTypeIsAdaption;
        /// <summary>
        /// True means adaptive; it holds the inverse of the controller's fixed-volume flag.
        /// </summary>
        public bool VolumeTypeIsAdaption
        {
            get { return _VolumeTypeIsAdaption; }
            set { SetProperty(ref _VolumeTypeIsAdaption, value); }
        }

        /// <summary>
        /// 腔室容积(ml)
        /// </summary>
        private int _VolumeML;
        /// <summary>
        /// Volume in mL; the edit keyboard allows 0 through 2000.
        /// </summary>
        public int VolumeML
        {
            get { return _VolumeML; }
            set { SetProperty(ref _VolumeML, value); }
        }

        /// <summary>
        /// 控制压力量程
        /// </summary>
        private KeyboardUnitRange _ControlPressureRange = new();
        public KeyboardUnitRange ControlPressureRange
        {
            get { return _ControlPressureRange; }
            set { SetProperty(ref _ControlPressureRange, value); }
        }

        /// <summary>
        /// 量程单位ID
        /// </summary>
        private int _ControlPressureUnitId;
        /// <summary>
        /// Unit id sent to the controller together with the range; ControlPressureRange.Symbol
        /// holds its display text.
        /// </summary>
        public int ControlPressureUnitId
        {
            get { return _ControlPressureUnitId; }
            set { SetProperty(ref _ControlPressureUnitId, value); }
        }

        /// <summary>
        /// 当前Logo名称
        /// </summary>
        private string _CurrentLogoName = string.Empty;
        public string CurrentLogoName
        {
            get { return _CurrentLogoName; }
            set { SetProperty(ref _CurrentLogoName, value); }
        }

        /// <summary>
        /// Logo列表
        /// </summary>
        private List<LogoParamInfo> _LogoInfoList = new();
        /// <summary>
        /// Filled by StartingUpLogoEditViewModel; GetControlParameterInfo in this file does not
        /// touch it.
        /// </summary>
        public List<LogoParamInfo> LogoInfoList
        {
            get { return _LogoInfoList; }
            set { SetProperty(ref _LogoInfoList, value); }
        }
    }

    /// <summary>
    /// LOGO参数
    /// </summary>
    public class LogoParamInfo : ObservableObject
    {
        /// <summary>
        /// 名称
        /// </summary>
        private string _Name = string.Empty;
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        /// <summary>
        /// Bitmap图片
        /// </summary>
        private BitmapImage _Image = new();
        /// <summary>
        /// Starts as an empty BitmapImage and is replaced by the image loaded from the logo file.
        /// </summary>
        public BitmapImage Image
        {
            get { return _Image; }
            set { SetProperty(ref _Image, value); }
        }

        /// <summary>
        /// 显示使用
        /// </summary>
        private bool _IsChecked;
        /// <summary>
        /// Set for the entry whose Name equals the current logo name.
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }
    }
}
