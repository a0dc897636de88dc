/*
 * Draws ink by stamping a brush-tip image instead of drawing the default stroke geometry. When the
 * drawing attributes are replaced, it builds a 90 by 90 bitmap: an embedded pen image acts as an
 * opacity mask over a rectangle of the chosen colour, and the result is frozen. OnDraw then stamps
 * that bitmap along the stylus path. Each stamp's size depends on the distance between successive
 * points, so fast movement gives thin marks and slow movement thick ones.
 */
using System;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input.StylusPlugIns;
using System.IO;
using System.Reflection;
using System.ComponentModel;

namespace Framework
{
    /// <summary>
    /// 自定義動態畫筆
    /// </summary>
    public class ChinesebrushRenderer : DynamicRenderer
    {
        /// <summary>
        /// 用作掩模的筆刷
        /// </summary>
        private ImageSource imageSource;

        /// <summary>
        /// 模擬筆畫的粗細
        /// </summary>
        private readonly double width = 16;

        /// <summary>
        /// 畫筆顏色
        /// </summary>
        private Color _strokeColor = Colors.Black;

        /// <summary>
        /// 自定義動態畫筆類的構造函數
        /// </summary>
        /// <param name="strokeColor">自定義的畫筆顏色</param>
        public ChinesebrushRenderer(Color strokeColor)
        {
            _strokeColor = strokeColor;
        }

        /// <summary>
        /// 屬性發生變化時被調用
        /// </summary>
        protected override void OnDrawingAttributesReplaced()
        {
            // In the designer the pen-tip bitmap is not built, so the external assembly and its
            // embedded resource are never loaded there.
            if (DesignerProperties.GetIsInDesignMode(this.Element)) return;
            base.OnDrawingAttributesReplaced();
            //設置筆刷筆觸形狀
            DrawingVisual drawingVisual = new DrawingVisual();
            int size = 90;
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {

                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                var uri = Path.Combine(appPath, "WES7.dll");
                // The assembly is loaded by file path from the application's base directory, and
                // one of its manifest resources supplies the pen-tip shape.
                var assembly = Assembly.LoadFile(uri);
                using (var stream = assembly.GetManifestResourceStream("WES7.KeyBoard.HandWrite.pen.png"))
                {
                    ImageBrush imgBrush = new ImageBrush();
                    ImageSourceConverter cvt = new ImageSourceConverter();
                    imgBrush.ImageSource = (ImageSource)cvt.ConvertFrom(stream);
                    // The image's alpha becomes the mask, so the coloured rectangle drawn next
                    // shows only where the pen image is opaque.
                    drawingContext.PushOpacityMask(imgBrush);
                }
                drawingContext.DrawRectangle(new SolidColorBrush(_strokeColor), null, new Rect(0, 0, size, size));
                drawingContext.Close();
            }
            RenderTargetBitmap bmp = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(drawingVisual);
            imageSource = BitmapFrame.Create(bmp);
            // Freezing lets the bitmap be used from the rendering thread that calls OnDraw.
            imageSource.Freeze();


        }

        protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {

            // Negative infinity marks that there is no previous point yet, which makes the first
            // vector's length infinite.
            Point lastPt = new Point(double.NegativeInfinity, double.NegativeInfinity);
            Point curPt = new Point(0, 0);
            double defaultPenHeight = width + 20;
            for (int i = 0; i < stylusPoints.Count; i++)
            {
                //当前点
                curPt = (Point)stylusPoints[i];
                Vector v = lastPt - curPt;
                //根据前一个点和当前点判断前进方向X,Y是主向量的方向投影
                double X = (curPt.X - lastPt.X) / v.Length;
                double Y = (curPt.Y - lastPt.Y) / v.Length;
                //動態筆尖大小
                double dPenHeight = width;//默认笔触宽度
                // Stamp size is 36 minus the step length, with a floor of 16. A 5 unit step gives
                // 31, and a 25 unit step gives 16.
                if (defaultPenHeight - v.Length > width)//最大笔触宽度 = 默认宽度 + 20
                    dPenHeight = defaultPenHeight - v.Length;//笔迹越快越细，越慢越粗(V是当前笔点的移动速度)

                //绘制当前笔点包括(无限点(连画)笔点+当前点)
                for (int j = 0; j < v.Length; j++)
                {
                    double x = curPt.X;
                    double y = curPt.Y;
                    //將移動路徑分割成無限個點
                    if (!double.IsInfinity(lastPt.X) && !double.IsInfinity(lastPt.Y))
                    {
                        x = lastPt.X + X;
                        y = lastPt.Y + Y;
                    }
                    drawingContext.DrawImage(imageSource, new Rect(x - (dPenHeight / 2), y - (dPenHeight / 2), dPenHeight, dPenHeight));
                    //獲取吓一個點
                    lastPt = new Point(x, y);
                    //單點拱問題
                    if (double.IsInfinity(v.Length))
                    {
                        break;
                    }
                }


            }
        }
    }
}
