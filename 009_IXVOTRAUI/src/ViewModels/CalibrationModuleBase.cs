/*
 * Defines the abstract base for calibration modules. It stores the module id and role once, at
 * construction, and leaves every calibration operation declared here abstract for subclasses to
 * implement. Some reads return MultipointCalInfo rows and pass extra results back through out
 * parameters.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public abstract class CalibrationModuleBase : ICalibrationModule
    {
        /// <summary>
        /// These are set only by the constructor and are read by subclasses to address the module.
        /// </summary>
        protected string ModuleId;
        protected NngCalibrationRole Role;

        public abstract bool AborbCalibration();
        public abstract bool ConfirmCalibration();
        public abstract CalibrationPointMode GetCalibrationPointMode();
        public abstract List<MultipointCalInfo> ReadCalibrationPoint(out string date, out string unit);
        /// <summary>
        /// The reference and calibrated values for a single point come back through the ref
        /// arguments.
        /// </summary>
        public abstract bool ReadCalibrationPoint(int index, ref float refVal, ref float calVal);
        public abstract List<MultipointCalInfo> ReadDefaultCalibrationPoint(out string unit, out double low, out double high);
        public abstract bool ResetStableTempPara();
        public abstract bool SetStableTempPara();
        public abstract bool StartCalibration();
        public abstract bool WriteCalibrationPoint(int index, int count, float refVal, float calVal);

        public CalibrationModuleBase(string moduleId, NngCalibrationRole role)
        {
            ModuleId = moduleId;
            Role = role;
        }
    }
}
