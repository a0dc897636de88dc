/*
 * Loads the window's XAML content, then stores a new AccumulatorChargingViewModel in the
 * _ViewModel field inherited from RangeWindowBase.
 */
using System.Windows;
using System.Windows.Controls;

namespace Framework
{
    /// <summary>
    /// AccumulatorChargingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AccumulatorChargingWindow : RangeWindowBase
    {
        public AccumulatorChargingWindow()
        {
            InitializeComponent();
            _ViewModel = new AccumulatorChargingViewModel();
        }
    }
}
