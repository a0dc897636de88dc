namespace Framework
{
    /// <summary>
    /// The list of important user warnings from the live diagnosis.
    /// </summary>
    public partial class SystemImportentWarningDialog : WindowBase
    {
        public SystemImportentWarningDialog()
        {
            InitializeComponent();
            _ViewModel = new SystemImportentWarningDialogViewModel();
        }
    }
}
