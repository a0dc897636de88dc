using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class ExpansionInterfaceWindow : ToolWindow
    {
        public ExpansionInterfaceWindow()
        {
            InitializeComponent();
            _ViewModel = new ExpansionInterfaceViewModel();
        }
    }
}
