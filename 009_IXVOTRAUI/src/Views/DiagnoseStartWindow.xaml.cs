using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Runs one diagnosis, named by the type string the back end or a test tile passes.
    /// </summary>
    public partial class DiagnoseStartWindow : ToolWindow
    {
        public DiagnoseStartWindow(string param)
        {
            InitializeComponent();
            _ViewModel = new DiagnoseStartViewModel(param);
        }
    }
}
