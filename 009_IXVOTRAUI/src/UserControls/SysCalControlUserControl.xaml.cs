/*
 * Holds the texts, images, flags, button contents, tags and commands of a composite control as
 * dependency properties that a host can set or bind. Clicks from five buttons are turned into
 * calls on commands the host supplies. The constructor attaches one shared Click handler to all
 * five buttons. BtnCommand then picks the command by the clicked button's Name, so those names,
 * the XAML element names and the switch cases must stay in step. Each property is registered
 * without a change callback, so assigning one runs no code here. The commands and the right-hand
 * parameter are read only when a click happens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace IXVOTRA.UI.UserControls;

public partial class SysCalControlUserControl
{
    /// <summary>
    ///     构造函数
    /// </summary>
    public SysCalControlUserControl()
    {
        // InitializeComponent must run first because it creates btn1, btn2, btn3, btnR and
        // Btn_Main from the XAML, and the Click subscriptions below need those fields to be
        // assigned.
        InitializeComponent();

        //绑定事件
        btn1.Click += BtnCommand;
        btn2.Click += BtnCommand;
        btn3.Click += BtnCommand;
        btnR.Click += BtnCommand;
        // All five buttons share one handler, which tells them apart only by Name. A button added
        // here also needs a case in BtnCommand, or its clicks fall into the empty default branch
        // and do nothing.
        Btn_Main.Click += BtnCommand;
    }

    /// <summary>
    /// Forwards each click on the five wired buttons to the matching command property. When that
    /// property is null, or its CanExecute(null) returns false, the click is dropped silently. For
    /// example, a click on btnR with BtnCommandRight set and BtnCommandRightParameter holding 5
    /// ends in BtnCommandRight.Execute(5), while btn1, btn2, btn3 and Btn_Main always call Execute
    /// with null.
    /// </summary>
    private void BtnCommand(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;

        // These strings must match the buttons' XAML names exactly, including case. Renaming a
        // button there without changing its case label here sends its clicks to default.
        switch (button.Name)
        {
            case "btn1":
                // The command is read from its dependency property at click time, so a binding
                // that later replaces BtnCommand1 takes effect on the next click without any
                // re-subscription.
                if (BtnCommand1 is not null && BtnCommand1.CanExecute(null)) BtnCommand1.Execute(null);
                break;
            case "btn2":
                if (BtnCommand2 is not null && BtnCommand2.CanExecute(null)) BtnCommand2.Execute(null);
                break;
            case "btn3":
                if (BtnCommand3 is not null && BtnCommand3.CanExecute(null)) BtnCommand3.Execute(null);
                break;
            case "btnR":
                // Only this branch passes an argument to Execute. The CanExecute check still
                // receives null, so a command whose availability depends on its parameter decides
                // as if none were given.
                if (BtnCommandRight is not null && BtnCommandRight.CanExecute(null)) BtnCommandRight.Execute(BtnCommandRightParameter);
                break;
            case "Btn_Main":
                if (BtnCommandMain is not null && BtnCommandMain.CanExecute(null)) BtnCommandMain.Execute(null);
                break;
            default:
                break;
        }
    }

    #region 设置自身宽高

    /// <summary>
    ///     高 - 依赖属性 - 外部设置
    /// </summary>
    public static readonly DependencyProperty HeightProperty =
        DependencyProperty.Register("Height", typeof(string), typeof(SysCalControlUserControl), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Typed as a string rather than a number, and starts as an empty string. This code-behind does
    /// not convert it or apply it to the control's layout.
    /// </summary>
    public string Height
    {
        get => (string)GetValue(HeightProperty);
        set => SetValue(HeightProperty, value);
    }

    /// <summary>
    ///     宽 - 依赖属性 - 外部设置
    /// </summary>
    public static readonly DependencyProperty WidthProperty =
        DependencyProperty.Register("Width", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// Same shape as Height: a string value that starts empty and is not converted here.
    /// </summary>
    public string Width
    {
        get => (string)GetValue(WidthProperty);
        set => SetValue(WidthProperty, value);
    }

    #endregion

    #region 主页面图片、文本绑定依赖属性

    /// <summary>
    ///     依赖属性 - 图片
    /// </summary>
    public static readonly DependencyProperty RightImgProperty =
        DependencyProperty.Register("RightImg", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(default));

    /// <summary>
    ///     依赖属性 - 图片
    /// </summary>
    public ImageSource RightImg
    {
        get => (ImageSource)GetValue(RightImgProperty);
        set => SetValue(RightImgProperty, value);
    }

    /// <summary>
    ///     依赖属性 - 图片
    /// </summary>
    public static readonly DependencyProperty LeftImgProperty =
        DependencyProperty.Register("LeftImg", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(default));

    /// <summary>
    ///     依赖属性 - 图片
    /// </summary>
    public ImageSource LeftImg
    {
        get => (ImageSource)GetValue(LeftImgProperty);
        set => SetValue(LeftImgProperty, value);
    }

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public static readonly DependencyProperty LeftTextProperty =
        DependencyProperty.Register("LeftText", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public string LeftText
    {
        // Reads return an empty string rather than null until a value is assigned.
        get => (string)GetValue(LeftTextProperty);
        set => SetValue(LeftTextProperty, value);
    }

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public static readonly DependencyProperty RightTextProperty =
        DependencyProperty.Register("RightText", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public string RightText
    {
        get => (string)GetValue(RightTextProperty);
        set => SetValue(RightTextProperty, value);
    }

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public static readonly DependencyProperty MainTextProperty =
        DependencyProperty.Register("MainText", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     依赖属性 - 文本
    /// </summary>
    public string MainText
    {
        // Starts as an empty string, like LeftText and RightText. Setting it triggers no code in
        // this class.
        get => (string)GetValue(MainTextProperty);
        set => SetValue(MainTextProperty, value);
    }

    #endregion

    #region 显示隐藏动态按钮

    /// <summary>
    /// Starts false and has no change callback, so toggling it runs no logic in this code-behind.
    /// </summary>
    public static readonly DependencyProperty IsShowCommandProperty =
        DependencyProperty.Register("IsShowCommand", typeof(bool), typeof(SysCalControlUserControl), new PropertyMetadata(false));

    public bool IsShowCommand
    {
        get => (bool)GetValue(IsShowCommandProperty);
        set => SetValue(IsShowCommandProperty, value);
    }

    /// <summary>
    /// An independent flag that also starts false. Nothing here keeps it and IsShowCommand mutually
    /// exclusive.
    /// </summary>
    public static readonly DependencyProperty IsShowFetchCommandProperty =
        DependencyProperty.Register("IsShowFetchCommand", typeof(bool), typeof(SysCalControlUserControl), new PropertyMetadata(false));

    /// <summary>
    ///     是否展示动态按钮
    /// </summary>
    public bool IsShowFetchCommand
    {
        get => (bool)GetValue(IsShowFetchCommandProperty);
        set => SetValue(IsShowFetchCommandProperty, value);
    }

    #endregion

    /// <summary>
    /// Starts false. Like the other flags, a host toggling it triggers no code here.
    /// </summary>
    public static readonly DependencyProperty IsStableProperty =
        DependencyProperty.Register("IsStable", typeof(bool), typeof(SysCalControlUserControl), new PropertyMetadata(false));

    /// <summary>
    ///     稳定状态
    /// </summary>
    public bool IsStable
    {
        get => (bool)GetValue(IsStableProperty);
        set => SetValue(IsStableProperty, value);
    }

    #region 左中右按钮绑定事件

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommand1Property =
        DependencyProperty.Register("BtnCommand1", typeof(ICommand), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public ICommand BtnCommand1
    {
        // Read by BtnCommand on every btn1 click. A null value is allowed and makes btn1 clicks do
        // nothing.
        get => (ICommand)GetValue(BtnCommand1Property);
        set => SetValue(BtnCommand1Property, value);
    }

    /// <summary>   
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommand2Property =
        DependencyProperty.Register("BtnCommand2", typeof(ICommand), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public ICommand BtnCommand2
    {
        // Read on each btn2 click. Null means btn2 clicks are ignored.
        get => (ICommand)GetValue(BtnCommand2Property);
        set => SetValue(BtnCommand2Property, value);
    }

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommand3Property =
        DependencyProperty.Register("BtnCommand3", typeof(ICommand), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public ICommand BtnCommand3
    {
        // Read on each btn3 click. Null means btn3 clicks are ignored.
        get => (ICommand)GetValue(BtnCommand3Property);
        set => SetValue(BtnCommand3Property, value);
    }
    
    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommandMainProperty =
        DependencyProperty.Register("BtnCommandMain", typeof(ICommand), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public ICommand BtnCommandMain
    {
        // Read when Btn_Main is clicked and executed with a null argument, like the three numbered
        // buttons.
        get => (ICommand)GetValue(BtnCommandMainProperty);
        set => SetValue(BtnCommandMainProperty, value);
    }

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommandRightParameterProperty =
        DependencyProperty.Register("BtnCommandRightParameter", typeof(object), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public object BtnCommandRightParameter
    {
        // Passed unchanged to BtnCommandRight.Execute when btnR is clicked. If it is null, Execute
        // receives null.
        get => GetValue(BtnCommandRightParameterProperty);
        set => SetValue(BtnCommandRightParameterProperty, value);
    }

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public static readonly DependencyProperty BtnCommandRightProperty =
        DependencyProperty.Register("BtnCommandRight", typeof(ICommand), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮点击事件
    /// </summary>
    public ICommand BtnCommandRight
    {
        // Unlike the other four commands, it is executed with BtnCommandRightParameter as its
        // argument rather than with null.
        get => (ICommand)GetValue(BtnCommandRightProperty);
        set => SetValue(BtnCommandRightProperty, value);
    }

    #endregion

    #region 左中右按钮绑定内容

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnContent1Property =
        DependencyProperty.Register("BtnContent1", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnContent1
    {
        // Starts as an empty string. This code-behind does not copy it onto btn1's own Content.
        get => (string)GetValue(BtnContent1Property);
        set => SetValue(BtnContent1Property, value);
    }

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnContent2Property =
        DependencyProperty.Register("BtnContent2", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnContent2
    {
        get => (string)GetValue(BtnContent2Property);
        set => SetValue(BtnContent2Property, value);
    }

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnContent3Property =
        DependencyProperty.Register("BtnContent3", typeof(string), typeof(SysCalControlUserControl),
            new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnContent3
    {
        get => (string)GetValue(BtnContent3Property);
        set => SetValue(BtnContent3Property, value);
    }
    
    #endregion

    #region 左中右按钮绑定Tag

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag1Property =
        DependencyProperty.Register("BtnTag1", typeof(string), typeof(SysCalControlUserControl), new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnTag1
    {
        // Starts as an empty string and is kept apart from btn1's own Tag property. This
        // code-behind does not copy one into the other.
        get => (string)GetValue(BtnTag1Property);
        set => SetValue(BtnTag1Property, value);
    }
    
    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag1ParameterProperty =
        DependencyProperty.Register("BtnTag1Parameter", typeof(object), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public object BtnTag1Parameter
    {
        // Typed as object, so any value, null included, is stored without conversion.
        get => GetValue(BtnTag1ParameterProperty);
        set => SetValue(BtnTag1ParameterProperty, value);
    }

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag2Property =
        DependencyProperty.Register("BtnTag2", typeof(string), typeof(SysCalControlUserControl), new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnTag2
    {
        get => (string)GetValue(BtnTag2Property);
        set => SetValue(BtnTag2Property, value);
    }
    
    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag2ParameterProperty =
        DependencyProperty.Register("BtnTag2Parameter", typeof(object), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public object BtnTag2Parameter
    {
        get => GetValue(BtnTag2ParameterProperty);
        set => SetValue(BtnTag2ParameterProperty, value);
    }

    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag3Property =
        DependencyProperty.Register("BtnTag3", typeof(string), typeof(SysCalControlUserControl), new PropertyMetadata(string.Empty));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public string BtnTag3
    {
        // Same empty-string default as BtnTag1 and BtnTag2. The three tag and parameter pairs are
        // registered alike apart from their names.
        get => (string)GetValue(BtnTag3Property);
        set => SetValue(BtnTag3Property, value);
    }
    
    /// <summary>
    ///     按钮内容
    /// </summary>
    public static readonly DependencyProperty BtnTag3ParameterProperty =
        DependencyProperty.Register("BtnTag3Parameter", typeof(object), typeof(SysCalControlUserControl),
            new PropertyMetadata(default));

    /// <summary>
    ///     按钮内容
    /// </summary>
    public object BtnTag3Parameter
    {
        // The last of the per-button object slots. Like the others it has no change callback, so
        // assigning it runs no code here.
        get => GetValue(BtnTag3ParameterProperty);
        set => SetValue(BtnTag3ParameterProperty, value);
    }

    #endregion
}
