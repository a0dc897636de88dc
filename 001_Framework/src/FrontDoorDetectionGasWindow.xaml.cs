namespace Framework
{
    /// <summary>
    /// The front-door result of a gas controller: live pressures and modules.
    /// </summary>
    public partial class FrontDoorDetectionGasWindow : WindowBase
    {
        public FrontDoorDetectionGasWindow()
        {
            InitializeComponent();
            _ViewModel = new FrontDoorDetectionGasViewModel();
        }
    }
}
