/*
 * Code-behind for the running pressure-leak window, which also captures its chart area as PNG
 * bytes. The constructor stores the caller's view model and hands this window back to it through
 * RunningWindow, so the view model holds a reference to the window that owns GetChartImage.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Framework;

namespace IXVOTRA.UI
{
    /// <summary>
    /// PressureLeakRunning.xaml 的交互逻辑
    /// </summary>
    public partial class PressureLeakRunningWindow : SettingWindow
    {
        public PressureLeakRunningWindow(IXVOTRA.UI.ViewModels.PressureLeakRunningViewModel viewModel) : base(false)
        {
            this.InitializeComponent();

            this._ViewModel = viewModel;
            viewModel.RunningWindow = this;
        }

        public byte[] GetChartImage()
        {
            // All the work runs synchronously on the UI thread through the dispatcher, so the
            // method can be called from any thread and returns only once the PNG is built.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var context = this._ViewModel as IXVOTRA.UI.ViewModels.PressureLeakRunningViewModel;
                bool isShowData = context.IsShowData;
                // The current IsShowData value is saved and switched off for the capture, then
                // restored just before the bytes are returned.
                context.IsShowData = false;

                var visual = new DrawingVisual();
                using (var drawingContext = visual.RenderOpen())
                {
                    // 绘制Grid的视觉效果
                    VisualBrush visualBrush = new VisualBrush(this.chartGrid) { Stretch = Stretch.None };
                    // The grid is painted through a VisualBrush into a separate DrawingVisual at
                    // its actual width and height, so the grid itself is not moved in the visual
                    // tree.
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(0, 0, chartGrid.ActualWidth, chartGrid.ActualHeight));
                    drawingContext.Close();
                }

                // 创建截图
                var bitmap = new RenderTargetBitmap((int)chartGrid.ActualWidth,
                    (int)chartGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                // The bitmap takes the grid's actual size truncated to whole pixels at 96 DPI: a
                // 640.7 by 480.2 grid gives a 640 by 480 image.
                bitmap.Render(visual);

                // 将截图编码为PNG字节
                byte[] buffer;
                using (var stream = new MemoryStream())
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    encoder.Save(stream);
                    // ToArray copies the encoded PNG out of the stream before the stream is
                    // disposed.
                    buffer = stream.ToArray();
                }

                context.IsShowData = isShowData;
                return buffer;
            });
        }
    }
}
