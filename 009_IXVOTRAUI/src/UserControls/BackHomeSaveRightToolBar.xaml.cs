/*
 * Code-behind with no logic of its own: the constructor only loads the XAML-defined content.
 */
namespace IXVOTRA.UI.UserControls;

/// <summary>
///     BackHomeSaveRightToolBar.xaml  的交互逻辑
/// </summary>
public partial class BackHomeSaveRightToolBar
{
    public BackHomeSaveRightToolBar()
    {
        InitializeComponent();
    }
}
