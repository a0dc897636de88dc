/*
 * Holds one calibration point as a pair of doubles, a standard (reference) value and an indicated
 * reading, and raises change notification through SetProperty whenever either is set, so bound
 * views follow edits.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{

    //校准的数据点，如0:0
    public class CalibrationRecordData : ObservableObject
    {
        private double _StandardPoint;
        /// <summary>
        /// 基准值
        /// </summary>
        public double StandardPoint
        {
            get => _StandardPoint;
            set
            {
                SetProperty(ref _StandardPoint, value);
            }
        }

        private double _IndicatingPoint;
        /// <summary>
        /// 示值
        /// </summary>
        public double IndicatingPoint
        {
            get => _IndicatingPoint;
            set
            {
                SetProperty(ref _IndicatingPoint, value);
            }
        }

        /// <summary>
        /// Assignments go through the property setters, so construction also runs SetProperty; the
        /// argument order is standard then indicated, although the indicated value is assigned
        /// first.
        /// </summary>
        public CalibrationRecordData(double standard, double indicate)
        {
            IndicatingPoint = indicate;
            StandardPoint = standard;
        }
    }
}
