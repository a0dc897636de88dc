// Stand-in for LiveCharts' WPF chart control (LiveChartsCore.SkiaSharpView.WPF), which is not
// served here: the chart control with the series and axes the view models fill. It draws nothing.
using System.Windows.Controls;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;

namespace LiveChartsCore.SkiaSharpView.WPF
{
    public class CartesianChart : Control
    {
        public IEnumerable<ISeries> Series { get; set; }
        public IEnumerable<ICartesianAxis> XAxes { get; set; }
        public IEnumerable<ICartesianAxis> YAxes { get; set; }
    }
}
