/*
 * Provides the same title, right-toolbar and hint properties as SettingWindow, plus a
 * loading-animation flag, on a ContentControl so the layout can sit inside another window instead
 * of being one. It carries only dependency properties with their defaults and no logic, so what
 * each flag does depends wholly on the template bound to it.
 */
namespace Framework
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// 系统窗口类
	/// </summary>
	public class SettingWindowControl : ContentControl
	{
		#region 自定义属性
		/// <summary>
		/// 绑定Title属性
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(SettingWindowControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定Title属性绑定值
		/// </summary>
		public string Title
		{
			// Unlike on SettingWindow, this Title hides nothing, since ContentControl has no Title
			// of its own; it starts as an empty string rather than null.
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		/// <summary>
		/// 绑定RightToolBar属性
		/// </summary>
		public static readonly DependencyProperty RightToolBarProperty =
			DependencyProperty.Register("RightToolBar", typeof(FrameworkElement), typeof(SettingWindowControl), new PropertyMetadata(null));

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
			DependencyProperty.Register("IsShowRightToolBar", typeof(bool), typeof(SettingWindowControl), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowRightToolBar属性绑定值
		/// </summary>
		public bool IsShowRightToolBar
		{
			// Defaults to true while every other flag here defaults to false, so only the right
			// toolbar is on by default.
			get => (bool)GetValue(IsShowRightToolBarProperty);
			set => SetValue(IsShowRightToolBarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowLoadingAnimation属性
		/// </summary>
		public static readonly DependencyProperty IsShowLoadingAnimationProperty =
			DependencyProperty.Register("IsShowLoadingAnimation", typeof(bool), typeof(SettingWindowControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowLoadingAnimation属性绑定值
		/// </summary>
		public bool IsShowLoadingAnimation
		{
			// Present only on this control, not on SettingWindow; it starts false and nothing in
			// this class changes it, so the hosting view must set and clear it.
			get => (bool)GetValue(IsShowLoadingAnimationProperty);
			set => SetValue(IsShowLoadingAnimationProperty, value);
		}

		/// <summary>
		/// 绑定IsShowHint属性
		/// </summary>
		public static readonly DependencyProperty IsShowHintProperty =
			DependencyProperty.Register("IsShowHint", typeof(bool), typeof(SettingWindowControl), new PropertyMetadata(false));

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
			DependencyProperty.Register("ShowHintCommand", typeof(ICommand), typeof(SettingWindowControl), new PropertyMetadata(null));

		/// <summary>
		/// 绑定ShowHintCommand属性绑定值
		/// </summary>
		public ICommand ShowHintCommand
		{
			// Held as a plain value; this class never calls CanExecute or Execute, so any
			// invocation comes from the template's binding.
			get => (ICommand)GetValue(ShowHintCommandProperty);
			set => SetValue(ShowHintCommandProperty, value);
		}
		#endregion
	}
}
