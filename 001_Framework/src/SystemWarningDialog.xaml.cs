namespace Framework
{
    /// <summary>
    /// The list of common user warnings from the live diagnosis.
    /// </summary>
    public partial class SystemWarningDialog : WindowBase
    {
        public SystemWarningDialog()
        {
            InitializeComponent();
            _ViewModel = new SystemWarningDialogViewModel();
        }
    }
}
