/*
 * Defines a maximized, borderless window styled by the SettingWindow entry of the shared window
 * resources. It adds bindable properties for a title, a right-hand toolbar element, a hint flag
 * and a hint command. These properties only hold values for the style's template to bind to, and
 * this class reads none of them itself. Style lookup, owner wiring, shortcuts and view-model
 * hookup all run in WindowBase.
 */
namespace Framework
{
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// 系统窗口类
	/// </summary>
	public class SettingWindow : WindowBase
	{
		#region 自定义属性
		/// <summary>
		/// 绑定title属性
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(SettingWindow), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定title属性绑定值
		/// </summary>
		public string Title
		{
			// This Title is a separate dependency property registered on SettingWindow and hides
			// Window.Title, so code holding the object through a Window reference reads and writes
			// the inherited title, not this one.
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		/// <summary>
		/// 绑定RightToolBar属性
		/// </summary>
		public static readonly DependencyProperty RightToolBarProperty =
			DependencyProperty.Register("RightToolBar", typeof(FrameworkElement), typeof(SettingWindow), new PropertyMetadata(null));

		/// <summary>
		/// 绑定RightToolBar属性绑定值
		/// </summary>
		public FrameworkElement RightToolBar
		{
			get => (FrameworkElement)GetValue(RightToolBarProperty);
			set => SetValue(RightToolBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowRightToolBar属性
		/// </summary>
		public static readonly DependencyProperty IsShowRightToolBarProperty =
			DependencyProperty.Register("IsShowRightToolBar", typeof(bool), typeof(SettingWindow), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowRightToolBar属性绑定值
		/// </summary>
		public bool IsShowRightToolBar
		{
			// Defaults to true, while IsShowHint defaults to false, so the toolbar area is on
			// unless a caller turns it off.
			get => (bool)GetValue(IsShowRightToolBarProperty);
			set => SetValue(IsShowRightToolBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowHint属性
		/// </summary>
		public static readonly DependencyProperty IsShowHintProperty =
			DependencyProperty.Register("IsShowHint", typeof(bool), typeof(SettingWindow), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowHint属性绑定值
		/// </summary>
		public bool IsShowHint
		{
			get => (bool)GetValue(IsShowHintProperty);
			set => SetValue(IsShowHintProperty, value);
		}

		/// <summary>
		/// 绑定ShowHintCommand属性
		/// </summary>
		public static readonly DependencyProperty ShowHintCommandProperty =
			DependencyProperty.Register("ShowHintCommand", typeof(ICommand), typeof(SettingWindow), new PropertyMetadata(null));

		/// <summary>
		/// 绑定ShowHintCommand属性绑定值
		/// </summary>
		public ICommand ShowHintCommand
		{
			// Stored only; this class never calls CanExecute or Execute on it, so any invocation
			// comes from the template's binding.
			get => (ICommand)GetValue(ShowHintCommandProperty);
			set => SetValue(ShowHintCommandProperty, value);
		}
		#endregion

		/// <summary>
		/// 初始化 <see cref="SettingWindow"/> 的新实例类
		/// </summary>
		/// <param name="isSourceInitialize">is source initialize</param>
		public SettingWindow(bool isSourceInitialize = false)
			: base(isSourceInitialize)
		{
		}

		/// <summary>
		///  重写资源字典键
		/// </summary>
		protected override string WindowStyleResourcesKey
		{
			get
			{
				// WindowBase.InitializeWindowStyle indexes the merged window resources with this
				// key, so a style with exactly this key must exist there or the window's Style is
				// set to null.
				return "SettingWindow";
			}
		}
	}
}
