/*
 * Defines a maximized, borderless window styled by the ToolWindow entry of the shared window
 * resources. It exposes bindable flags for a title, an identify bar element and navigation
 * controls for home, back, app settings, system settings and close. The flags are plain storage
 * for the template. The class itself only picks its style key and passes false to the WindowBase
 * constructor, which handles style loading, the theme and screenshot shortcuts and the view-model
 * lifecycle.
 */
namespace Framework
{
	using System.Windows;
	/// <summary>
	/// ToolWindow类
	/// </summary>
	public class ToolWindow : WindowBase
	{
		#region 自定义属性

		/// <summary>
		/// 绑定Title属性
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(ToolWindow), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定Title属性绑定值
		/// </summary>
		public string Title
		{
			// Declares its own Title dependency property with an empty-string default, hiding
			// Window.Title; a caller holding a Window reference reads and writes the inherited
			// title, not this one.
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		/// <summary>
		/// 绑定IsShowTitle属性
		/// </summary>
		public static readonly DependencyProperty IsShowTitleProperty =
			DependencyProperty.Register("IsShowTitle", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowTitle属性绑定值
		/// </summary>
		public bool IsShowTitle
		{
			// Defaults match WindowControl: title, home and back start true, while the identify
			// bar, app settings, system settings and close flags start false.
			get => (bool)GetValue(IsShowTitleProperty);
			set => SetValue(IsShowTitleProperty, value);
		}

		/// <summary>
		/// 绑定IdentifyBar属性
		/// </summary>
		public static readonly DependencyProperty IdentifyBarProperty =
			DependencyProperty.Register("IdentifyBar", typeof(FrameworkElement), typeof(ToolWindow), new PropertyMetadata(null));

		/// <summary>
		/// 绑定IdentifyBar属性绑定值
		/// </summary>
		public FrameworkElement IdentifyBar
		{
			// Starts null, and its companion flag IsShowIdentifyBar starts false, so a template
			// that honours that flag keeps this element hidden until both are set.
			get => (FrameworkElement)GetValue(IdentifyBarProperty);
			set => SetValue(IdentifyBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowIdentifyBar属性
		/// </summary>
		public static readonly DependencyProperty IsShowIdentifyBarProperty =
			DependencyProperty.Register("IsShowIdentifyBar", typeof(bool), typeof(ToolWindow), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowIdentifyBar属性绑定值
		/// </summary>
		public bool IsShowIdentifyBar
		{
			get => (bool)GetValue(IsShowIdentifyBarProperty);
			set => SetValue(IsShowIdentifyBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowAppSettings属性
		/// </summary>
		public static readonly DependencyProperty IsShowAppSettingsProperty =
			DependencyProperty.Register("IsShowAppSettings", typeof(bool), typeof(ToolWindow), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowAppSettings属性绑定值
		/// </summary>
		public bool IsShowAppSettings
		{
			get => (bool)GetValue(IsShowAppSettingsProperty);
			set => SetValue(IsShowAppSettingsProperty, value);
		}

		/// <summary>
		/// 绑定IsShowGoHomepage属性
		/// </summary>
		public static readonly DependencyProperty IsShowGoHomepageProperty =
			DependencyProperty.Register("IsShowGoHomepage", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));
        
		/// <summary>
		/// 绑定IsShowGoHomepage属性绑定值
		/// </summary>
		public bool IsShowGoHomepage
		{
			get => (bool)GetValue(IsShowGoHomepageProperty);
			set => SetValue(IsShowGoHomepageProperty, value);
		}

		/// <summary>
		/// 绑定IsShowSystemSettings属性
		/// </summary>
		public static readonly DependencyProperty IsShowSystemSettingsProperty =
			DependencyProperty.Register("IsShowSystemSettings", typeof(bool), typeof(ToolWindow), new PropertyMetadata(false));
        
		/// <summary>
		/// 绑定IsShowSystemSettings属性绑定值
		/// </summary>
		public bool IsShowSystemSettings
		{
			get => (bool)GetValue(IsShowSystemSettingsProperty);
			set => SetValue(IsShowSystemSettingsProperty, value);
		}

		/// <summary>
		/// 绑定IsShowGoBack属性
		/// </summary>
		public static readonly DependencyProperty IsShowGoBackProperty =
			DependencyProperty.Register("IsShowGoBack", typeof(bool), typeof(ToolWindow), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowGoBack属性绑定值
		/// </summary>
		public bool IsShowGoBack
		{
			get => (bool)GetValue(IsShowGoBackProperty);
			set => SetValue(IsShowGoBackProperty, value);
		}

		/// <summary>
		/// 绑定IsShowWindowClose属性
		/// </summary>
		public static readonly DependencyProperty IsShowWindowCloseProperty =
			DependencyProperty.Register("IsShowWindowClose", typeof(bool), typeof(ToolWindow), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowWindowClose属性绑定值
		/// </summary>
		public bool IsShowWindowClose
		{
			// Starts false, unlike the home and back flags, so a close control gated on this flag
			// stays hidden until a caller enables it.
			get => (bool)GetValue(IsShowWindowCloseProperty);
			set => SetValue(IsShowWindowCloseProperty, value);
		}
		#endregion

		/// <summary>
		/// 初始化 <see cref="ToolWindow"/> 的新实例类
		/// </summary>
		public ToolWindow()
			: base(false)
		{ }

		/// <summary>
		///  重写资源字典键
		/// </summary>
		protected override string WindowStyleResourcesKey
		{
			get
			{
				// Read by WindowBase.InitializeWindowStyle after the shared dictionary is merged;
				// a further subclass can override it again to pick another style.
				return "ToolWindow";
			}
		}
	}
}
