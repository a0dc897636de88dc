namespace Framework
{
    /// <summary>
    /// System pressure relief dialog: its view model starts exhaust and closes it at 100 % progress.
    /// </summary>
    public partial class PressureReliefDialog : WindowBase
    {
        public PressureReliefDialog()
        {
            InitializeComponent();
            _ViewModel = new PressureReliefDialogViewModel();
        }
    }
}
