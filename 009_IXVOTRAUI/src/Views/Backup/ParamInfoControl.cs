/*
 * Content control that carries the display data for one parameter entry as dependency properties,
 * so each value can be bound or styled: name, value and unit text, an optional left icon with its
 * own visibility flag, a corner radius given as text, a second content element and two flags. It
 * holds no logic of its own; how these values appear is decided by whatever template or style is
 * applied to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views.Backup;

public class ParamInfoControl : ContentControl
{
    #region
    /// <summary>
    /// Kept as a string, defaulting to "8,8,8,8" for four corners, rather than a CornerRadius, so
    /// converting it into a radius is left to whatever consumes it.
    /// </summary>
    public static readonly DependencyProperty StrCornerRadiusProperty = DependencyProperty.Register(
       "StrCornerRadius", typeof(string), typeof(ParamInfoControl), new PropertyMetadata("8,8,8,8"));

    public string StrCornerRadius
    {
        get { return (string)GetValue(StrCornerRadiusProperty); }
        set { SetValue(StrCornerRadiusProperty, value); }
    }

    public static readonly DependencyProperty LeftIconProperty = DependencyProperty.Register(
        "LeftIcon", typeof(FrameworkElement), typeof(ParamInfoControl), new PropertyMetadata(null));

    public FrameworkElement LeftIcon
    {
        get { return (FrameworkElement)GetValue(LeftIconProperty); }
        set { SetValue(LeftIconProperty, value); }
    }

    /// <summary>
    /// Defaults to true while LeftIcon defaults to null, so the flag and the icon are set
    /// independently.
    /// </summary>
    public static readonly DependencyProperty IsShowLeftIconProperty = DependencyProperty.Register(
    "IsShowLeftIcon", typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(true));

    public bool IsShowLeftIcon
    {
        get { return (bool)GetValue(IsShowLeftIconProperty); }
        set { SetValue(IsShowLeftIconProperty, value); }
    }

    /// <summary>
    /// ItemName, ItemUnit and ItemValue all default to an empty string rather than null, and
    /// ItemValue is text, so numbers must be formatted before they are set.
    /// </summary>
    public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register(
    "ItemName", typeof(string), typeof(ParamInfoControl), new PropertyMetadata(string.Empty));

    public string ItemName
    {
        get { return (string)GetValue(ItemNameProperty); }
        set { SetValue(ItemNameProperty, value); }
    }

    public static readonly DependencyProperty ItemUnitProperty = DependencyProperty.Register(
    "ItemUnit", typeof(string), typeof(ParamInfoControl), new PropertyMetadata(string.Empty));

    public string ItemUnit
    {
        get { return (string)GetValue(ItemUnitProperty); }
        set { SetValue(ItemUnitProperty, value); }
    }

    public static readonly DependencyProperty ItemValueProperty = DependencyProperty.Register(
    "ItemValue", typeof(string), typeof(ParamInfoControl), new PropertyMetadata(string.Empty));

    public string ItemValue
    {
        get { return (string)GetValue(ItemValueProperty); }
        set { SetValue(ItemValueProperty, value); }
    }

    public static readonly DependencyProperty IsShowSplitOfflineProperty = DependencyProperty.Register(
    "IsShowSplitOffline", typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(false));

    public bool IsShowSplitOffline
    {
        get { return (bool)GetValue(IsShowSplitOfflineProperty); }
        set { SetValue(IsShowSplitOfflineProperty, value); }
    }

    /// <summary>
    /// Registered on this type under the name IsEnabled, it is a separate property that hides
    /// UIElement.IsEnabled; setting it leaves the inherited IsEnabled, and so input handling,
    /// unchanged unless the template ties the two together.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
    "IsEnabled", typeof(bool), typeof(ParamInfoControl), new PropertyMetadata(true));
    public bool IsEnabled
    {
        get { return (bool)GetValue(IsEnabledProperty); }
        set { SetValue(IsEnabledProperty, value); }
    }

    public static readonly DependencyProperty SubContentProperty = DependencyProperty.Register(
    "SubContent", typeof(FrameworkElement), typeof(ParamInfoControl), new PropertyMetadata(null));

    public FrameworkElement SubContent
    {
        get { return (FrameworkElement)GetValue(SubContentProperty); }
        set { SetValue(SubContentProperty, value); }
    }
    #endregion
}
