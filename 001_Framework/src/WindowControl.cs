/*
 * Carries the same title, identify-bar and navigation properties as ToolWindow, with the same
 * defaults, on a ContentControl so the layout can be placed inside a window rather than being one.
 * It holds values only and no method reads them, so their effect is set entirely by the template
 * bound to them.
 */
namespace Framework
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// 系统窗口类
	/// </summary>
	public class WindowControl : ContentControl
	{
		#region 自定义属性

		/// <summary>
		/// 绑定title属性
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(WindowControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定title属性绑定值
		/// </summary>
		public string Title
		{
			// ContentControl has no Title, so this property hides nothing; it starts as an empty
			// string rather than null.
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		/// <summary>
		/// 绑定IsShowTitle属性
		/// </summary>
		public static readonly DependencyProperty IsShowTitleProperty =
			DependencyProperty.Register("IsShowTitle", typeof(bool), typeof(WindowControl), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowTitle属性绑定值
		/// </summary>
		public bool IsShowTitle
		{
			// Starts true, like IsShowGoHomepage and IsShowGoBack; every other flag here starts
			// false.
			get => (bool)GetValue(IsShowTitleProperty);
			set => SetValue(IsShowTitleProperty, value);
		}

		/// <summary>
		/// 绑定IdentifyBar属性
		/// </summary>
		public static readonly DependencyProperty IdentifyBarProperty =
			DependencyProperty.Register("IdentifyBar", typeof(FrameworkElement), typeof(WindowControl), new PropertyMetadata(null));

		/// <summary>
		/// 绑定IdentifyBar属性绑定值
		/// </summary>
		public FrameworkElement IdentifyBar
		{
			// Accepts any FrameworkElement and starts null, so the identify bar has nothing to
			// show until one is supplied.
			get => (FrameworkElement)GetValue(IdentifyBarProperty);
			set => SetValue(IdentifyBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowIdentifyBar属性
		/// </summary>
		public static readonly DependencyProperty IsShowIdentifyBarProperty =
			DependencyProperty.Register("IsShowIdentifyBar", typeof(bool), typeof(WindowControl), new PropertyMetadata(false));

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
			DependencyProperty.Register("IsShowAppSettings", typeof(bool), typeof(WindowControl), new PropertyMetadata(false));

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
			DependencyProperty.Register("IsShowGoHomepage", typeof(bool), typeof(WindowControl), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowGoHomepage属性绑定值
		/// </summary>
		public bool IsShowGoHomepage
		{
			// Each class registers its own metadata, so changing a default here leaves the
			// matching ToolWindow default untouched; keep both in step where the two are meant to
			// look alike.
			get => (bool)GetValue(IsShowGoHomepageProperty);
			set => SetValue(IsShowGoHomepageProperty, value);
		}

		/// <summary>
		/// 绑定IsShowSystemSettings属性
		/// </summary>
		public static readonly DependencyProperty IsShowSystemSettingsProperty =
			DependencyProperty.Register("IsShowSystemSettings", typeof(bool), typeof(WindowControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowSystemSettings属性绑定值
		/// </summary>
		public bool IsShowSystemSettings
		{
			// Independent of IsShowAppSettings; both start false and are set separately.
			get => (bool)GetValue(IsShowSystemSettingsProperty);
			set => SetValue(IsShowSystemSettingsProperty, value);
		}

		/// <summary>
		/// 绑定IsShowGoBack属性
		/// </summary>
		public static readonly DependencyProperty IsShowGoBackProperty =
			DependencyProperty.Register("IsShowGoBack", typeof(bool), typeof(WindowControl), new PropertyMetadata(true));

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
			DependencyProperty.Register("IsShowWindowClose", typeof(bool), typeof(WindowControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowWindowClose属性绑定值
		/// </summary>
		public bool IsShowWindowClose
		{
			// Starts false, so a close control gated on this flag stays hidden until a caller
			// enables it.
			get => (bool)GetValue(IsShowWindowCloseProperty);
			set => SetValue(IsShowWindowCloseProperty, value);
		}
		#endregion
	}
}
