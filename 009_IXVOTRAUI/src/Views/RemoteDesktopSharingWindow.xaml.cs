using Framework;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Opened from the advanced configuration's "Remote desktop sharing" entry, which passes nothing:
    /// a titled window with Back only.
    /// </summary>
    public partial class RemoteDesktopSharingWindow : WindowBase
    {
        public RemoteDesktopSharingWindow() : base(false)
        {
            InitializeComponent();
        }
    }
}
