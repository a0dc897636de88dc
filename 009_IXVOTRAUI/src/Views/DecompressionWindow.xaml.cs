using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Opened for the upgrade package picked in the firmware upgrade list. No code names a folder
    /// to unpack it into, so the window shows the package only.
    /// </summary>
    public partial class DecompressionWindow : WindowBase
    {
        public DecompressionWindow(SelectUpgradeFileListItem item) : base(false)
        {
            InitializeComponent();
            DataContext = item;
        }
    }
}
