using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class InterfaceTestWindow : ToolWindow
    {
        public InterfaceTestWindow()
        {
            InitializeComponent();
            _ViewModel = new InterfaceTestViewModel();
        }
    }
}
