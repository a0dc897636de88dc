using System;
using System.Windows;
using System.Windows.Media;

namespace IXVOTRA.UI
{
    /// <summary>
    /// Fits the screens, laid out for a 1280 x 800 panel, to the screen the program runs on: the
    /// content of every window that loads is scaled by the screen-to-design ratio.
    /// </summary>
    public class ResizeService
    {
        private const double DESIGN_WIDTH = 1280;
        private const double DESIGN_HEIGHT = 800;

        private static ResizeService _Instance;

        public static ResizeService Instance(Application app)
        {
            return _Instance ??= new ResizeService();
        }

        private ResizeService()
        {
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(Window_Loaded));
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            double scale = Math.Min(SystemParameters.PrimaryScreenWidth / DESIGN_WIDTH, SystemParameters.PrimaryScreenHeight / DESIGN_HEIGHT);
            if (Math.Abs(scale - 1) > 0.01 && sender is Window { Content: FrameworkElement content })
            {
                content.LayoutTransform = new ScaleTransform(scale, scale);
            }
        }
    }
}
