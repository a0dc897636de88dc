/*
 * Captures the window's chart area as a PNG byte array. The constructor stores the view model and
 * gives it a reference back to this window, so the view model can call GetChartImage. During the
 * capture IsShowData is set to false, and afterwards it is set back to its earlier value.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVOTRA.UI;

public partial class PressureSwitchRunningWindow : SettingWindow
{
    public PressureSwitchRunningWindow(UI.ViewModels.PressureSwitchRunningViewModel viewModel) : base(false)
    {
        InitializeComponent();
        _ViewModel = viewModel;
        viewModel.RunningWindow = this;
    }

    public byte[] GetChartImage()
    {
        // Dispatcher.Invoke runs the whole capture on the UI thread and blocks the caller until
        // the bytes are ready.
        return Application.Current.Dispatcher.Invoke(() =>
        {
            var vm = _ViewModel as UI.ViewModels.PressureSwitchRunningViewModel;
            var isShowData = vm.IsShowData;
            vm.IsShowData = false;

            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            var vb = new VisualBrush(chartGrid);
            vb.Stretch = Stretch.None;
            drawingContext.DrawRectangle(vb, null,
                new Rect(0, 0, chartGrid.ActualWidth, chartGrid.ActualHeight));

            drawingContext.Close();


            // Pixel size is ActualWidth and ActualHeight cut down to whole numbers. At 96 DPI one
            // device-independent unit is one pixel, so a grid 800.6 wide gives a bitmap 800 pixels
            // wide.
            var bmp = new RenderTargetBitmap((int)chartGrid.ActualWidth, (int)chartGrid.ActualHeight, 96, 96,
                PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);

            using var stream = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            encoder.Save(stream);
            var bytes = stream.ToArray();
            vm.IsShowData = isShowData;
            return bytes;
        });
    }
}
