/*
 * Runs a bound ICommand when its Behaviors trigger fires, by default on Click for buttons and
 * MouseLeftButtonDown for other UI elements. Invoke chooses the argument, checks CanExecute with
 * it, and then executes.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace IXVOTRA.UI.Helper
{
    /// <summary>
    /// 执行Command的Action
    /// </summary>
    [DefaultTrigger(typeof(ButtonBase), typeof(EventTrigger), "Click")]
    [DefaultTrigger(typeof(UIElement), typeof(EventTrigger), "MouseLeftButtonDown")]
    public class InvokeCommand : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// A dependency property, so the command can be data-bound from XAML; it defaults to null,
        /// and then Invoke does nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
           DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommand), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to null. A binding or a local value, even a local null, still overrides the
        /// event argument in Invoke.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
           DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommand), new PropertyMetadata(null));

        /// <summary>
        /// 要执行的命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// 要传递给命令的参数。
        /// 如果设置了参数（绑定或其他静态源），它仍将使用此值，而不会被EventArgs替换
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // A binding or locally set value on CommandParameter takes precedence. Without either, the trigger's
            // event argument is passed instead.
            object actualParameter = BindingOperations.IsDataBound(this, CommandParameterProperty) || ReadLocalValue(CommandParameterProperty) != DependencyProperty.UnsetValue ? CommandParameter : parameter;
            ICommand command = Command;
            // CanExecute gets the same argument as Execute, so a command that rejects the chosen
            // argument is skipped without notice.
            if (command != null && command.CanExecute(actualParameter)) command.Execute(actualParameter);
        }
    }
}
