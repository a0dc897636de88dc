/*
 * Hosts six toolbar buttons, btn1 to btn6, and gives each its own slot of bindable properties: a
 * command, an image and a text. Every button's Click goes to one shared handler, which picks the
 * slot by the sender's Name. That handler runs the slot's command only when it is bound and
 * CanExecute(null) is true. The image and text properties are only stored here; no code in this
 * class reads them. A slot with no command bound is a button that does nothing when clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// CommonRightToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class CommonRightToolBar : UserControl
    {
        /// <summary>
        /// InitializeComponent must come first, because it assigns btn1 to btn6 before their Click
        /// events are subscribed.
        /// </summary>
        public CommonRightToolBar()
        {
            InitializeComponent();
            // All six buttons share ToolBarCommand, so adding a seventh slot needs a subscription
            // here, a new case in the switch and its own properties.
            this.btn1.Click += ToolBarCommand;
            this.btn2.Click += ToolBarCommand;
            this.btn3.Click += ToolBarCommand;
            this.btn4.Click += ToolBarCommand;
            this.btn5.Click += ToolBarCommand; 
            this.btn6.Click += ToolBarCommand; 

        }

        /// <summary>
        /// Command run by btn1; default null, in which case btn1 clicks are ignored.
        /// </summary>
        public ICommand RightToolBarCommand1
        {
            get { return (ICommand)GetValue(RightToolBarCommand1Property); }
            set { SetValue(RightToolBarCommand1Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand1Property =
            DependencyProperty.Register("RightToolBarCommand1", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Dispatches a Click by button name. A click on btn4, for example, reaches the btn4 case,
        /// checks RightToolBarCommand4 and executes it with a null parameter only if it is set and
        /// CanExecute(null) returns true. Any other name falls to the default case and nothing
        /// runs.
        /// </summary>
        private void ToolBarCommand(object sender, RoutedEventArgs e)
        {
            #region 判断按钮权限
            var tag = sender as Button;
            // Case labels are compared with the Name strings exactly, so they must stay identical
            // to the buttons' names, including letter case.
            switch (tag.Name)
            {
                case "btn1":
                    // The ?. gives null when no command is bound, and == true turns that into
                    // false, so an unbound slot is skipped without an exception; every case below
                    // follows the same pattern.
                    if (RightToolBarCommand1?.CanExecute(null) == true)
                    {
                        // Execute runs synchronously inside the Click handler, so the UI thread
                        // waits until it returns.
                        RightToolBarCommand1.Execute(null);
                    }
                    break;
                case "btn2":
                    if (RightToolBarCommand2?.CanExecute(null) == true)
                    {
                        RightToolBarCommand2.Execute(null);
                    }
                    break;
                case "btn3":
                    if (RightToolBarCommand3?.CanExecute(null) == true)
                    {
                        RightToolBarCommand3.Execute(null);
                    }
                    break;
                case "btn4":
                    if (RightToolBarCommand4?.CanExecute(null) == true)
                    {
                        RightToolBarCommand4.Execute(null);
                    }
                    break;
                case "btn5":
                    if (RightToolBarCommand5?.CanExecute(null) == true)
                    {
                        RightToolBarCommand5.Execute(null);
                    }
                    break;
                case "btn6":
                    if (RightToolBarCommand6?.CanExecute(null) == true)
                    {
                        RightToolBarCommand6.Execute(null);
                    }
                    break;
                // Names other than btn1 to btn6 are ignored.
                default:
                    break;
            }


            #endregion

        }

        /// <summary>
        /// Command run by btn2, using the same null and CanExecute check as slot 1.
        /// </summary>
        public ICommand RightToolBarCommand2
        {
            get { return (ICommand)GetValue(RightToolBarCommand2Property); }
            set { SetValue(RightToolBarCommand2Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand2Property =
            DependencyProperty.Register("RightToolBarCommand2", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Command for btn3; null until set.
        /// </summary>
        public ICommand RightToolBarCommand3
        {
            get { return (ICommand)GetValue(RightToolBarCommand3Property); }
            set { SetValue(RightToolBarCommand3Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand3Property =
            DependencyProperty.Register("RightToolBarCommand3", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Command for btn4; null until set.
        /// </summary>
        public ICommand RightToolBarCommand4
        {
            get { return (ICommand)GetValue(RightToolBarCommand4Property); }
            set { SetValue(RightToolBarCommand4Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand4Property =
            DependencyProperty.Register("RightToolBarCommand4", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Command for btn5; null until set.
        /// </summary>
        public ICommand RightToolBarCommand5
        {
            get { return (ICommand)GetValue(RightToolBarCommand5Property); }
            set { SetValue(RightToolBarCommand5Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand5Property =
            DependencyProperty.Register("RightToolBarCommand5", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Command for btn6, reached through the btn6 case in ToolBarCommand; null until set.
        /// </summary>
        public ICommand RightToolBarCommand6
        {
            get { return (ICommand)GetValue(RightToolBarCommand6Property); }
            set { SetValue(RightToolBarCommand6Property, value); }
        }
        public static readonly DependencyProperty RightToolBarCommand6Property =
            DependencyProperty.Register("RightToolBarCommand6", typeof(ICommand), typeof(CommonRightToolBar), new PropertyMetadata(null));

        /// <summary>
        /// Image for slot 1, defaulting to null. Like the other image and text properties, it is
        /// only held for binding and never read by this class.
        /// </summary>
        public ImageSource RightToolBarImg1
        {
            get { return (ImageSource)GetValue(RightToolBarImg1Property); }
            set { SetValue(RightToolBarImg1Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg1Property =
            DependencyProperty.Register("RightToolBarImg1", typeof(ImageSource), typeof(CommonRightToolBar), new PropertyMetadata(null));


        /// <summary>
        /// Image for slot 2; default null.
        /// </summary>
        public ImageSource RightToolBarImg2
        {
            get { return (ImageSource)GetValue(RightToolBarImg2Property); }
            set { SetValue(RightToolBarImg2Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg2Property =
            DependencyProperty.Register("RightToolBarImg2", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(null));

        /// <summary>
        /// Image for slot 3; default null.
        /// </summary>
        public ImageSource RightToolBarImg3
        {
            get { return (ImageSource)GetValue(RightToolBarImg3Property); }
            set { SetValue(RightToolBarImg3Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg3Property =
            DependencyProperty.Register("RightToolBarImg3", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(null));

        /// <summary>
        /// Image for slot 4; default null.
        /// </summary>
        public ImageSource RightToolBarImg4
        {
            get { return (ImageSource)GetValue(RightToolBarImg4Property); }
            set { SetValue(RightToolBarImg4Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg4Property =
            DependencyProperty.Register("RightToolBarImg4", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(null));

        /// <summary>
        /// Image for slot 5; default null.
        /// </summary>
        public ImageSource RightToolBarImg5
        {
            get { return (ImageSource)GetValue(RightToolBarImg5Property); }
            set { SetValue(RightToolBarImg5Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg5Property =
            DependencyProperty.Register("RightToolBarImg5", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(null));

        /// <summary>
        /// Image for slot 6; default null.
        /// </summary>
        public ImageSource RightToolBarImg6
        {
            get { return (ImageSource)GetValue(RightToolBarImg6Property); }
            set { SetValue(RightToolBarImg6Property, value); }
        }
        public static readonly DependencyProperty RightToolBarImg6Property =
            DependencyProperty.Register("RightToolBarImg6", typeof(ImageSource), typeof(UserControl), new PropertyMetadata(null));


        #region 文本


        /// <summary>
        /// Text for slot 1, defaulting to string.Empty rather than null, unlike the command and
        /// image properties.
        /// </summary>
        public string RightToolBarText1
        {
            get { return (string)GetValue(RightToolBarText1Property); }
            set { SetValue(RightToolBarText1Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText1Property =
            DependencyProperty.Register("RightToolBarText1", typeof(string), typeof(CommonRightToolBar), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text for slot 2; default string.Empty.
        /// </summary>
        public string RightToolBarText2
        {
            get { return (string)GetValue(RightToolBarText2Property); }
            set { SetValue(RightToolBarText2Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText2Property =
            DependencyProperty.Register("RightToolBarText2", typeof(string), typeof(UserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text for slot 3; default string.Empty.
        /// </summary>
        public string RightToolBarText3
        {
            get { return (string)GetValue(RightToolBarText3Property); }
            set { SetValue(RightToolBarText3Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText3Property =
            DependencyProperty.Register("RightToolBarText3", typeof(string), typeof(UserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text for slot 4; default string.Empty.
        /// </summary>
        public string RightToolBarText4
        {
            get { return (string)GetValue(RightToolBarText4Property); }
            set { SetValue(RightToolBarText4Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText4Property =
            DependencyProperty.Register("RightToolBarText4", typeof(string), typeof(UserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text for slot 5; default string.Empty.
        /// </summary>
        public string RightToolBarText5
        {
            get { return (string)GetValue(RightToolBarText5Property); }
            set { SetValue(RightToolBarText5Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText5Property =
            DependencyProperty.Register("RightToolBarText5", typeof(string), typeof(UserControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Text for slot 6; default string.Empty.
        /// </summary>
        public string RightToolBarText6
        {
            get { return (string)GetValue(RightToolBarText6Property); }
            set { SetValue(RightToolBarText6Property, value); }
        }
        public static readonly DependencyProperty RightToolBarText6Property =
            DependencyProperty.Register("RightToolBarText6", typeof(string), typeof(UserControl), new PropertyMetadata(string.Empty));


        #endregion

    }
}
