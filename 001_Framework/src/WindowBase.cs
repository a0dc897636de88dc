/*
 * Provides the common behaviour for the styled windows: maximized, borderless and centred, with a
 * style looked up by a key that subclasses override. The constructor hooks mouse and load events
 * and binds Ctrl+OemTilde to a light/dark toggle and Ctrl+P to a full-screen capture. It may also
 * make an open window named HomeWindow the owner. On Loaded, an assigned _ViewModel becomes the
 * DataContext and is wired to close requests and Closed. WindowClosed undoes that wiring, calls
 * OnClosed and clears the field.
 */
namespace Framework
{
    using CommunityToolkit.Mvvm.Input;
    using Configuration;
    using IconPacks;
    using MaterialDesignThemesBase;
    using MaterialDesignThemes.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 窗口基类
    /// </summary>
    public class WindowBase : Window
    {
        /// <summary>
        /// 初始化 <see cref="WindowBase"/> 的新实例类
        /// </summary>        
        public WindowBase() : this(false) { }
        public WindowBase(bool isSourceInitialize = false)
        {
            MouseDown += WindowBase_MouseDown;
            Loaded += WindowBase_Loaded;

            //注册切换皮肤的事件
            InputBindings.Add(new KeyBinding(new RelayCommand(SwitchTheme), Key.OemTilde, ModifierKeys.Control));

            //注册区域截图事件
            InputBindings.Add(new KeyBinding(new RelayCommand(PrintScreen), Key.P, ModifierKeys.Control));

            WindowState = WindowState.Maximized;

            //窗口显示方法重载；标记为true的窗口为非主子窗口,即dialog窗口；标记为false的窗口显示方式为主子窗口
            if (!_IsUpdateWindow)
            {
                //子窗口显示关系标记
                if (!Name.Equals("HomeWindow"))
                {
                    // Takes the first open application window named HomeWindow; when none is open
                    // this window stays unowned, and an owned window is minimized and closed along
                    // with its owner.
                    Window win = Application.Current.Windows.Cast<Window>().ToList().FirstOrDefault(w => w.Name.Equals("HomeWindow"));
                    if (win != null)
                    {
                        Owner = win;
                    }
                }
            }
        }

        /// <summary>
        /// 窗口单击事件
        /// </summary>
        /// <param name="sender">引发此事件的对象</param>
        /// <param name="e">传出参数</param>
        private void WindowBase_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse event promoted from touch or pen carries a StylusDevice, so a non-null value
            // marks touch input; the flag lives in application resources, so the last press in any
            // derived window sets it for all.
            if (e.StylusDevice == null)
            {
                Application.Current.Resources["IsTouch"] = false;
            }
            else
            {
                Application.Current.Resources["IsTouch"] = true;
            }
        }

        /// <summary>
        /// The on initialized.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Applies the style once the window is initialized; Loaded calls InitializeWindowStyle
            // again, and each call appends another copy of the WindowStyle dictionary.
            InitializeWindowStyle();
        }

        /// <summary>
        /// WindowBase_Loaded(窗体加载事件)
        /// </summary>
        /// <param name="sender">The sender.sender：触发事件的对象</param>
        /// <param name="e">The e参数包含事件的数据</param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeWindowStyle();
            //设置焦点
            Focus();

            if (_ViewModel != null)
            {
                // The view model is attached only here, so a _ViewModel assigned after Loaded has
                // fired stays unbound and never gets OnLoaded.
                DataContext = _ViewModel;
                _ViewModel.CloseRequest += CloseViewRequest;
                //关闭时的回调函数
                Closed += WindowClosed;
                //窗体打开事件运行虚事件
                _ViewModel.OnLoaded();
            }
        }

        /// <summary>
        /// 初始化窗体样式
        /// </summary>
        public virtual void InitializeWindowStyle()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Framework;component/Resources/WindowStyle.xaml") });
            // The lookup searches the dictionary merged on the previous line, so the merge must
            // come first; the key comes from the overridable WindowStyleResourcesKey, e.g. a
            // ToolWindow picks the ToolWindow style.
            Style = (Style)Resources[WindowStyleResourcesKey];
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowStyle = WindowStyle.None;
        }

        /// <summary>
        /// 重写WindowStyle资源字典键,
        /// </summary>
        protected virtual string WindowStyleResourcesKey
        {
            get
            {
                return "WindowBase";
            }
        }

        /// <summary>
        /// 切换皮肤事件
        /// </summary>
        public virtual void SwitchTheme()
        {
            // Passes true when the current theme is not Dark, so Dark switches to Light and any
            // other value switches to Dark.
            ApplyLightDarkTheme(UserConfig.Instance.Theme != ThemeType.Dark);

            // 如果有需要同时更换的主题
            if (_ViewModel != null && _ViewModel.RefreshThemeAction != null)
            {
                _ViewModel.RefreshThemeAction();
            }
        }

        /// <summary>
        /// 截屏
        /// </summary>
        public virtual void PrintScreen()
        {
            string imgDir = @"..\..\..\resources/images/screenshot";
            // The relative folder resolves against the current working directory, and names follow
            // yyyyMMdd-HHmmss in UTC, so two captures within the same second get the same path.
            string imgName = System.IO.Path.Combine(imgDir, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + ".png");
            if (!Directory.Exists(imgDir))
            {
                Directory.CreateDirectory(imgDir);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(imgDir);
            int count = directoryInfo.GetFiles().Length;

            //每次截图完，判断截图数量是否超过1000张，超出则删除创建时间最久的一个文件；
            if (count >= 1000)
            {
                // At 1000 or more files, only the one with the oldest creation time is removed per
                // capture, e.g. 1000 files drop to 999 and the new image brings the count back to
                // 1000; every file in the folder counts, and this runs even if the capture returns
                // null.
                string? fullPath = directoryInfo.GetFiles().OrderBy(m => m.CreationTime).FirstOrDefault()?.FullName;
                FileSysHelper.DeleteFile(fullPath);
            }
            Bitmap? img = Gdi32Helper.CaptureFullScreen(imgName);
            if (img != null)
            {
                // The image is saved and the screenshot sound played only when a bitmap comes
                // back.
                img.Save(imgName);
                SoundHelper.PlayScreenShot();
            }
        }

        /// <summary>
        /// ApplyLightDarkTheme
        /// </summary>
        /// <param name="isDark">是否为深色模式</param>
        private static void ApplyLightDarkTheme(bool isDark)
        {
            //设置配置文件
            Task.Run(new Action(delegate
            {
                if (isDark == true)
                {
                    UserConfig.Instance.Theme = ThemeType.Dark;
                }
                else
                {
                    UserConfig.Instance.Theme = ThemeType.Light;
                }

                // Setting and saving the theme run on a thread-pool task, so the file is written
                // after this method returns, while the palette and SVG colours below change on the
                // calling thread.
                UserConfig.Instance.Save();
            }));

            //设置Windows主题
            PaletteHelper paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(isDark);

            //设置svg图片的颜色
            SvgIconHelper svgIconHelper = new SvgIconHelper();
            svgIconHelper.SetLightDark(isDark);
        }

        /// <summary>
        /// 窗体自定义关闭方法
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">传出参数</param>
        private void CloseViewRequest(object? sender, CloseRequestEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoke marshals synchronously to the UI thread, and the return keeps the
                // original off-thread call from touching the window.
                Dispatcher.Invoke(new EventHandler<CloseRequestEventArgs>(CloseViewRequest), sender, e);
                return;
            }
            try
            {
                // Setting DialogResult closes a window shown with ShowDialog; for a window opened
                // with Show it throws InvalidOperationException, and the catch closes it normally
                // instead, dropping e.Result.
                DialogResult = e.Result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }

            if (!_IsUpdateWindow)
            {
                // Reactivates the owner so focus returns to it after this window goes away.
                if (GetWindow(this).Owner is { } owner)
                {
                    owner.Activate();
                }
            }
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">传出参数</param>
        public void WindowClosed(object? sender, EventArgs e)
        {
            Window win = (Window)sender;
            if (_ViewModel != null)
            {
                // Unsubscribing here and nulling the field below keep a closed window from
                // handling later close requests from the same view model.
                _ViewModel.CloseRequest -= CloseViewRequest;
                _ViewModel.OnClosed(e);
            }

            //事件解绑
            win.Closed -= WindowClosed;
            _ViewModel = null;

            if (!_IsUpdateWindow)
            {
                if (GetWindow(this).Owner is { } owner)
                {
                    owner.Activate();
                }
            }
        }

        /// <summary>
        /// MultiLanguageCombine
        /// </summary>
        /// <param name="values">待拼接字符串数组</param>
        /// <returns>返回拼接后的字符串</returns>
        public string CombineMultiLanguage(List<string> values)
        {
            if (values is not null && values.Count > 0)
            {
                string combineResult = string.Empty;

                string space = " ";

                string currentCulture = UserConfig.Instance.CurrentCulture;

                //在中文，日文语言环境中，不需要空格分割，否则会在部分字之间产生间距差异；
                if (currentCulture == "zh-Hans" || currentCulture == "zh-Hant" || currentCulture == "ja-JP")
                {
                    // Chinese and Japanese text is joined with no separator; every other culture
                    // uses one space.
                    space = string.Empty;
                }

                for (int i = 0; i < values.Count; i++)
                {
                    if (i == 0)
                    {
                        // No separator goes before the first item, e.g. ["Open", "File"] gives
                        // "Open File", or "OpenFile" under ja-JP; null or empty input returns an
                        // empty string.
                        combineResult += values[i];
                    }
                    else
                    {
                        combineResult += space + values[i];
                    }
                }

                return combineResult;
            }

            return string.Empty;
        }

        /// <summary>
        /// _ViewModel
        /// </summary>
        public WindowViewModelMainBase _ViewModel;

        /// <summary>
        /// _IsUpdateWindow
        /// </summary>
        public bool _IsUpdateWindow = false;
    }
}
