/*
 * A content control that carries bindable values for an item row (name, left icon, sub content,
 * switch and open flags, corner radius text) and turns a left mouse-button release inside it into
 * an ICommand call. The constructor subscribes to the tunnelling PreviewMouseLeftButtonUp event.
 * The handler passes CommandParameter to CanExecute and, only if that returns true, to Execute.
 * None of the registered properties has a change callback or coercion, so they only hold values
 * for bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public class ParamInfoControl : ContentControl
    {
        /// <summary>
        /// Null by default, so a mouse release does nothing until a command is bound.
        /// </summary>
        public static readonly DependencyProperty MouseUpCommandProperty =
            DependencyProperty.Register(nameof(MouseUpCommand), typeof(ICommand), typeof(ParamInfoControl), new PropertyMetadata(default(ICommand)));

        public ICommand MouseUpCommand
        {
            get => (ICommand)GetValue(MouseUpCommandProperty);
            set => SetValue(MouseUpCommandProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string rather than null; the same value is handed to both
        /// CanExecute and Execute.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(string), typeof(ParamInfoControl), new PropertyMetadata(string.Empty));

        public string CommandParameter
        {
            get => (string)GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Held as text with default "8,8,8,8"; this class never converts it to a CornerRadius, so
        /// whatever consumes it sets the format.
        /// </summary>
        public static readonly DependencyProperty StrCornerRadiusProperty =
            DependencyProperty.Register(nameof(StrCornerRadius), typeof(string), typeof(ParamInfoControl), new PropertyMetadata("8,8,8,8"));

        public string StrCornerRadius
        {
            get => (string)GetValue(StrCornerRadiusProperty);
            set => SetValue(StrCornerRadiusProperty, value);
        }

        public static readonly DependencyProperty LeftIconProperty =
            DependencyProperty.Register(nameof(LeftIcon), typeof(FrameworkElement), typeof(ParamInfoControl), new PropertyMetadata(default(FrameworkElement)));

        public FrameworkElement LeftIcon
        {
            get => (FrameworkElement)GetValue(LeftIconProperty);
            set => SetValue(LeftIconProperty, value);
        }

        /// <summary>
        /// Defaults to true, unlike the other bool flags here, which all start false.
        /// </summary>
        public static readonly DependencyProperty IsShowLeftIconProperty =
            DependencyProperty.Register(nameof(IsShowLeftIcon), typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(true));

        public bool IsShowLeftIcon
        {
            get => (bool)GetValue(IsShowLeftIconProperty);
            set => SetValue(IsShowLeftIconProperty, value);
        }

        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(ParamInfoControl), new PropertyMetadata(string.Empty));

        public string ItemName
        {
            get => (string)GetValue(ItemNameProperty);
            set => SetValue(ItemNameProperty, value);
        }

        public static readonly DependencyProperty IsShowSplitOfflineProperty =
            DependencyProperty.Register(nameof(IsShowSplitOffline), typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(false));

        public bool IsShowSplitOffline
        {
            get => (bool)GetValue(IsShowSplitOfflineProperty);
            set => SetValue(IsShowSplitOfflineProperty, value);
        }

        public static readonly DependencyProperty SubContentProperty =
            DependencyProperty.Register(nameof(SubContent), typeof(FrameworkElement), typeof(ParamInfoControl), new PropertyMetadata(default(FrameworkElement)));

        public FrameworkElement SubContent
        {
            get => (FrameworkElement)GetValue(SubContentProperty);
            set => SetValue(SubContentProperty, value);
        }

        public static readonly DependencyProperty IsShowSwitchProperty =
            DependencyProperty.Register(nameof(IsShowSwitch), typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(false));

        public bool IsShowSwitch
        {
            get => (bool)GetValue(IsShowSwitchProperty);
            set => SetValue(IsShowSwitchProperty, value);
        }

        /// <summary>
        /// Plain stored flag; nothing in this class toggles it, including the mouse handler.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(false));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public ParamInfoControl()
        {
            // The preview event tunnels from the root down, so this control sees the release
            // before its children, and a child marking the bubbling MouseLeftButtonUp handled
            // cannot stop it.
            PreviewMouseLeftButtonUp += ParamInfoControl_PreviewMouseLeftButtonUp;
        }

        private void ParamInfoControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The null-conditional call yields null when no command is bound, and comparing with
            // true treats that as not executable. e.Handled is never set, so children still
            // receive the release afterwards.
            if (MouseUpCommand?.CanExecute(CommandParameter) == true)
            {
                MouseUpCommand.Execute(CommandParameter);
            }
        }
    }
}
