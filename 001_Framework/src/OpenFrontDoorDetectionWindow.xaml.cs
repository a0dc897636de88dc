namespace Framework
{
    /// <summary>
    /// Shows how far venting has come while the front door is open.
    /// </summary>
    public partial class OpenFrontDoorDetectionWindow : WindowBase
    {
        public OpenFrontDoorDetectionWindow()
        {
            InitializeComponent();
            _ViewModel = new OpenFrontDoorDetectionViewModel();
        }
    }
}
