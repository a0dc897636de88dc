using System.Collections.Generic;
using System.Linq;
using Xmas12.Business.Pressure;

namespace IXVOTRA.BLL.NngService
{
    internal static class PressureHelper
    {
        /// <summary>The points a calibration offers first: 0, 25, 50, 75 and 100 % of the channel's whole range, in kPa.</summary>
        internal static List<double> GetDefaultCalibrationPointsWithkPa(PressureChannel channel)
        {
            var range = channel.UnionRange;
            return new[] { 0, 0.25, 0.5, 0.75, 1 }.Select(f => range.LRV_kPa + f * range.Span_kPa).ToList();
        }
    }
}
