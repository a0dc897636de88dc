/*
 * Backs a user control whose XAML shows a name, an icon, extra content and several visibility
 * flags, and which runs a bound command when the left mouse button is released over its grid. The
 * host sets Command and CommandParameter. On release, the handler checks CanExecute with the
 * string parameter, plays a key tone if the user configuration enables button tones, and then
 * executes. Nothing runs when no command is bound or CanExecute returns false.
 */
namespace Framework
{
	using Configuration;
	using MaterialDesignThemesBase;
	using System.Windows;
	using System.Windows.Input;
	
	/// <summary>
	/// SplitOfflineButtonUserControl.xaml 的交互逻辑
	/// </summary>
	public partial class SplitOfflineButtonUserControl
	{
		#region 自定义属性

		/// <summary>
		/// 绑定Command属性
		/// </summary>
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(null));

		/// <summary>
		/// 绑定Command属性绑定值
		/// </summary>
		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		/// <summary>
		/// 绑定CommandParameter属性
		/// </summary>
		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.Register("CommandParameter", typeof(string), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定CommandParameter属性绑定值
		/// </summary>
		public string CommandParameter
		{
			// Typed as string, so a binding that supplies another type needs conversion; it
			// defaults to an empty string, and that same value goes to both CanExecute and
			// Execute.
			get => (string)GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		/// <summary>
		/// 绑定StrCornerRadius属性
		/// </summary>
		public static readonly DependencyProperty StrCornerRadiusProperty =
			DependencyProperty.Register("StrCornerRadius", typeof(string), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定StrCornerRadius属性绑定值
		/// </summary>
		public string StrCornerRadius
		{
			// Kept as a string rather than a CornerRadius, so any conversion to a radius happens
			// in the XAML binding, not here.
			get => (string)GetValue(StrCornerRadiusProperty);
			set => SetValue(StrCornerRadiusProperty, value);
		}
		
		/// <summary>
		/// 绑定ItemName属性
		/// </summary>
		public static readonly DependencyProperty ItemNameProperty =
			DependencyProperty.Register("ItemName", typeof(string), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(string.Empty));

		/// <summary>
		/// 绑定ItemName属性绑定值
		/// </summary>
		public string ItemName
		{
			get => (string)GetValue(ItemNameProperty);
			set => SetValue(ItemNameProperty, value);
		}

		/// <summary>
		/// 绑定LeftIcon属性
		/// </summary>
		public static readonly DependencyProperty LeftIconProperty =
			DependencyProperty.Register("LeftIcon", typeof(FrameworkElement), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(null));

		/// <summary>
		/// 绑定LeftIcon属性绑定值
		/// </summary>
		public FrameworkElement LeftIcon
		{
			get => (FrameworkElement)GetValue(LeftIconProperty);
			set => SetValue(LeftIconProperty, value);
		}

		/// <summary>
		/// 绑定ContentControl属性
		/// </summary>
		public static readonly DependencyProperty ContentControlProperty =
			DependencyProperty.Register("ContentControl", typeof(FrameworkElement), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(null));

		/// <summary>
		/// 绑定ContentControl属性绑定值
		/// </summary>
		public FrameworkElement ContentControl
		{
			get => (FrameworkElement)GetValue(ContentControlProperty);
			set => SetValue(ContentControlProperty, value);
		}

		/// <summary>
		/// 绑定IsShowLeftIcon属性
		/// </summary>
		public static readonly DependencyProperty IsShowLeftIconProperty =
			DependencyProperty.Register("IsShowLeftIcon", typeof(bool), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowLeftIcon属性绑定值
		/// </summary>
		public bool IsShowLeftIcon
		{
			get => (bool)GetValue(IsShowLeftIconProperty);
			set => SetValue(IsShowLeftIconProperty, value);
		}

		/// <summary>
		/// 绑定IsShowRightArrow属性
		/// </summary>
		public static readonly DependencyProperty IsShowRightArrowProperty =
			DependencyProperty.Register("IsShowRightArrow", typeof(bool), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowRightArrow属性绑定值
		/// </summary>
		public bool IsShowRightArrow
		{
			get => (bool)GetValue(IsShowRightArrowProperty);
			set => SetValue(IsShowRightArrowProperty, value);
		}

		/// <summary>
		/// 绑定IsShowStar属性
		/// </summary>
		public static readonly DependencyProperty IsShowStarProperty =
			DependencyProperty.Register("IsShowStar", typeof(bool), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(false));

		/// <summary>
		/// 绑定IsShowStar属性绑定值
		/// </summary>
		public bool IsShowStar
		{
			get => (bool)GetValue(IsShowStarProperty);
			set => SetValue(IsShowStarProperty, value);
		}

		/// <summary>
		/// 绑定IsShowSplitOffline属性
		/// </summary>
		public static readonly DependencyProperty IsShowSplitOfflineProperty =
			DependencyProperty.Register("IsShowSplitOffline", typeof(bool), typeof(SplitOfflineButtonUserControl), new PropertyMetadata(true));

		/// <summary>
		/// 绑定IsShowSplitOffline属性绑定值
		/// </summary>
		public bool IsShowSplitOffline
		{
			// The only flag in this control that defaults to true; IsShowLeftIcon,
			// IsShowRightArrow and IsShowStar all start false.
			get => (bool)GetValue(IsShowSplitOfflineProperty);
			set => SetValue(IsShowSplitOfflineProperty, value);
		}
		#endregion
		
		
		/// <summary>
		/// 初始化 <see cref="SplitOfflineButtonUserControl"/> 类
		/// </summary>
		public SplitOfflineButtonUserControl()
		{
			// Loads the paired XAML, whose bindings read the dependency properties registered
			// above.
			InitializeComponent();
		}

		#region 鼠标响应按钮事件
		/// <summary>
		/// 鼠标单击响应按钮事件
		/// </summary>
		/// <param name="sender">引发此时间的对象</param>
		/// <param name="e">传出参数</param>
		private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// This is a preview (tunneling) mouse-up, so it runs before child elements see the
			// release; with no command bound, a click does nothing.
			if (Command == null)
			{
				return;
			}

			// CanExecute is checked first so that a disabled command neither runs nor plays the
			// tone.
			if (Command.CanExecute(CommandParameter))
			{
				// The tone plays before Execute, so it is heard even if the command then throws or
				// takes long; UserConfig.Instance is read on each click, so a changed setting
				// applies at once.
				if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
				Command.Execute(CommandParameter);
			}
		}
		#endregion
	}
}
