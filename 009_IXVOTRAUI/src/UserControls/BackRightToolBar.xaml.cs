namespace IXVOTRA.UI.UserControls;

/// <summary>
///     BackRightToolBar.xaml  的交互逻辑
/// </summary>
public partial class BackRightToolBar
{
    public BackRightToolBar()
    {
        // Loads the companion XAML. This toolbar has no other code-behind logic.
        InitializeComponent();
    }
}
