/*
 * Hint window whose picture, text and reference-level visibility are chosen from an
 * AltitudeTipInfoType passed to the constructor. InitShowInfo fills three dependency properties
 * from localized strings and application resources before the XAML is loaded, and the close button
 * ends the dialog with DialogResult true.
 */
using Configuration;
using IXVOTRA.Common.Enum;
using System.Windows;
using System.Windows.Media;

namespace Framework
{
    /// <summary>
    /// HeadHeightHintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HeadHeightHintWindow : WindowBase
    {
        /// <summary>
        /// Fixed at construction; InitShowInfo reads it once, so changing it later would not change
        /// what is shown.
        /// </summary>
        private AltitudeTipInfoType _TipInfoType;

        public static readonly DependencyProperty TipImageProperty = DependencyProperty.Register(
            "TipImage", typeof(ImageSource), typeof(HeadHeightHintWindow), new PropertyMetadata(default(ImageSource)));


        public static readonly DependencyProperty TipTextProperty = DependencyProperty.Register(
            "TipText", typeof(string), typeof(HeadHeightHintWindow), new PropertyMetadata(string.Empty));


        /// <summary>
        /// Defaults to false, which the AltitudeDiff case keeps and both pressure-source cases
        /// override.
        /// </summary>
        public static readonly DependencyProperty IsReferenceLevelVisibleProperty = DependencyProperty.Register(
            "IsReferenceLevelVisible", typeof(bool), typeof(HeadHeightHintWindow), new PropertyMetadata(false));

        public HeadHeightHintWindow(AltitudeTipInfoType infoType = AltitudeTipInfoType.AltitudeDiff) : base(false)
        {
            _TipInfoType = infoType;
            // Runs before InitializeComponent, so the properties already hold their values when
            // the XAML bindings are created.
            InitShowInfo();
            InitializeComponent();
            // Subscribed after InitializeComponent because btnClose exists only once the XAML has
            // been loaded.
            btnClose.Click += BtnClose_Click;
        }

        private void InitShowInfo()
        {
            var langRes = LanguageHelper.LanguageResource;
            var app = Application.Current;
            // A value that matches no case leaves the defaults: empty text, no image, and the
            // reference level hidden.
            switch (_TipInfoType)
            {
                case AltitudeTipInfoType.AltitudeDiff:
                    IsReferenceLevelVisible = false;
                    TipText = langRes["AltitudeDiffHint"];
                    // FindResource throws if the key is missing from the application resources, so
                    // each image key must exist there.
                    TipImage = (ImageSource)app.FindResource("module_Hint_AltitudeDiff_DrawingImage");
                    break;

                case AltitudeTipInfoType.InnerPressureSource:
                    IsReferenceLevelVisible = true;
                    TipText = langRes["InnerAltitudeDiffHint"];
                    TipImage = (ImageSource)app.FindResource("In_Altitude_DrawingImage");
                    break;

                case AltitudeTipInfoType.ExternPressureSource:
                    IsReferenceLevelVisible = true;
                    TipText = langRes["ExtAltitudeDiffHint"];
                    TipImage = (ImageSource)app.FindResource("Ext_Altitude_DrawingImage");
                    break;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            WindowClosed(this, null);
        }

        public ImageSource TipImage
        {
            get { return (ImageSource)GetValue(TipImageProperty); }
            set { SetValue(TipImageProperty, value); }
        }

        public string TipText
        {
            get { return (string)GetValue(TipTextProperty); }
            set { SetValue(TipTextProperty, value); }
        }

        public bool IsReferenceLevelVisible
        {
            get { return (bool)GetValue(IsReferenceLevelVisibleProperty); }
            set { SetValue(IsReferenceLevelVisibleProperty, value); }
        }
    }
}
