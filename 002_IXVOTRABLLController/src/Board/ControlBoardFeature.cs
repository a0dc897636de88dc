/*
 * Holds a control board's identity and limits: firmware and hardware versions, board category,
 * pressure medium, slew-rate bounds, supply-ability range, module enables, the external module's
 * controllable range and front-door settings. The constructor derives BoardCategory from the
 * firmware version through ParseCategory, so the category follows the version passed in unless a
 * subclass later sets it through the protected setter. The CRC and build-time strings start empty
 * and are filled afterwards by SetFirmwareMoreInfo. Most other values are plain settable defaults,
 * and no member checks one against another.
 */
using IXVOTRA.BLL.Controller.Enums;
using IXVOTRA.Common.Enum;
using System;
using Xmas12.Core;

namespace IXVOTRA.BLL.Controller.Board
{
    public class ControlBoardFeature
    {
        public XVersion FirmwareVersion { get; private set; } = XVersion.Default;

        public XVersion HardwareVersion { get; private set; } = XVersion.Default;

        public string FirmwareCrcCheckCode { get; private set; } = string.Empty;

        public string FirmwareBuildTime { get; private set; } = string.Empty;
         
        public ControlBoardCategory BoardCategory { get; protected set; }

        private PressureMedium _Medium = PressureMedium.Water;
        public PressureMedium Medium
        {
            get => _Medium;
            set => _Medium = value;
        }

        /// <summary>
        /// Slew-rate bounds in kPa per second default to 7100 and 0.001; both setters accept any
        /// value, so nothing here keeps Min below Max.
        /// </summary>
        public double SlewRatekPaPerSecond_Max { get; set; } = 7100;

        public double SlewRatekPaPerSecond_Min { get; set; } = 0.001;
 
        private double _PressureSupplyAbility_Lower_kPa_Abs  = 0;
        
        public double PressureSupplyAbility_Lower_kPa_Abs
        {
            get => _PressureSupplyAbility_Lower_kPa_Abs;

            set
            {
                // Negative input is clamped to 0, e.g. -5 is stored as 0; the upper bound below
                // has no clamp and is never compared with this one.
                if (value < 0) value = 0;
                _PressureSupplyAbility_Lower_kPa_Abs = value;
            }
        }

        /// <summary>
        /// Defaults to 100,100 kPa absolute.
        /// </summary>
        private double _PressureSupplyAbility_Upper_kPa_Abs  = 100_000 + 100;

        public double PressureSupplyAbility_Upper_kPa_Abs
        {
            get => _PressureSupplyAbility_Upper_kPa_Abs;

            set
            {
                _PressureSupplyAbility_Upper_kPa_Abs = value;
            }
        }

        bool _HPMEnable = true;
        /// <summary>
        /// IPMHEnable reads and writes _HPMEnable, and IPMLEnable further down reads and writes
        /// _LPMEnable; both default to true.
        /// </summary>
        public bool IPMHEnable
        {
            get
            {
                return _HPMEnable;
            }
            set
            {
                _HPMEnable = value;
            }
        }

        /// <summary>
        /// Backed by a field declared further down that defaults to 6000 kPa; the high limit's
        /// field defaults to 70000 kPa, and neither setter checks their order.
        /// </summary>
        public double ExternalPressureModuleContrableRange_LowLimit_kPa
        {
            get
            {
                return _ExternalPressureModuleContrableRange_LowLimit_kPa;
            }
            set
            {
                _ExternalPressureModuleContrableRange_LowLimit_kPa = value;
            }
        }

        public double ExternalPressureModuleContrableRange_HighLimit_kPa
        {
            get
            {
                return _ExternalPressureModuleContrableRange_HighLimit_kPa;
            }
            set
            {
                _ExternalPressureModuleContrableRange_HighLimit_kPa = value;
            }
        }

        bool _LPMEnable = true;
        public bool IPMLEnable
        {
            get
            {
                return _LPMEnable;
            }
            set
            {
                _LPMEnable = value;
            }
        }
         
        /// <summary>
        /// 每个腔体的正常控制压力范围（默认）的下限kPa值（正常：所有压力传感器共用、自动选择传感器从设置读取、自动缓慢OR超快）
        /// </summary>
        public double NominalControlPressureLower { get; set; }

        /// <summary>
        /// 每个腔体的正常控制压力范围（默认）的上限kPa值（正常：所有压力传感器共用、自动选择传感器从设置读取、自动缓慢OR超快）
        /// </summary>
        public double NominalControlPressureUpper { get; set; }

        public PressureUnit NominalControlPressureUnit { get; set; }

        /// <summary>
        /// 外置表可控制压力值下限
        /// </summary>
        private double _ExternalPressureModuleContrableRange_LowLimit_kPa = 60 * 100;


        /// <summary>
        /// 外置表可控制压力值上限
        /// </summary>
        private double _ExternalPressureModuleContrableRange_HighLimit_kPa = 700 * 100;

        

        /// <summary>
        /// Front-door defaults are checking off, 1000 ms damping and a 10 second open wait.
        /// </summary>
        public bool FrontDoor_CheckEnable { get; set; } = false;
         

        public int FrontDoor_DampingWithMilliseconds { get; set; } = 1000;
        
        public int FrontDoor_OpenWaitingTimeSeconds { get; set; } = 10;


        /// <summary>
        /// Delegates with XVersion.Default for both versions, so the category is whatever
        /// ParseCategory returns for the default version.
        /// </summary>
        public ControlBoardFeature() : this(XVersion.Default, XVersion.Default)
        {

        }
        
        public ControlBoardFeature(XVersion firmwareVersion, XVersion hardwareVersion)
        {
            this.FirmwareVersion = firmwareVersion;
            this.HardwareVersion = hardwareVersion;

            this.BoardCategory = ParseCategory(firmwareVersion); //MPC_HP / MPC_MP / MPC_DP / MPC_LP
        }

        /// <summary>
        /// Returns Unkown unless the version is valid and has a non-empty Category. Hyphens become
        /// underscores and parsing ignores case, so "mpc-hp" yields MPC_HP; a name matching no
        /// member makes Enum.Parse throw, and the empty catch turns that into Unkown. Enum.Parse
        /// also accepts numeric text, so "3" yields MPC_DP.
        /// </summary>
        public static ControlBoardCategory ParseCategory(XVersion firmwareVersion)
        {
            var boardCategory = ControlBoardCategory.Unkown;

            try
            {
                if (XVersion.IsValid(firmwareVersion) && !string.IsNullOrEmpty(firmwareVersion.Category))
                {
                    string strCategory = firmwareVersion.Category.Replace("-", "_");

                    boardCategory = Enum.Parse<ControlBoardCategory>(strCategory, true);
                }
            }
            catch (Exception)
            {

            }

            return boardCategory;
        }

        /// <summary>
        /// Because both setters are private, code outside the class fills the CRC and build time
        /// through this method; a null feature is ignored and the strings are stored as given.
        /// </summary>
        public static void SetFirmwareMoreInfo(ControlBoardFeature feature, string crcCheck, string buildTimeStr)
        {
            if (feature != null)
            {
                feature.FirmwareCrcCheckCode = crcCheck;
                feature.FirmwareBuildTime = buildTimeStr;
            }
        }
    }
}
