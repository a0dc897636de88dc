/*
 * Code-behind that only loads its XAML-defined content when the control is constructed.
 */
namespace IXVOTRA.UI.UserControls;

/// <summary>
///     BackHomeRightToolBar.xaml  的交互逻辑
/// </summary>
public partial class BackHomeRightToolBar
{
    public BackHomeRightToolBar()
    {
        InitializeComponent();
    }
}
