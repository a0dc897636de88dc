namespace Framework
{
    /// <summary>
    /// The front-door result of a liquid controller: modules, test and supply pressure.
    /// </summary>
    public partial class FrontDoorDetectionLiquidWindow : WindowBase
    {
        public FrontDoorDetectionLiquidWindow()
        {
            InitializeComponent();
            _ViewModel = new OpenFrontDoorViewModel();
        }
    }
}
