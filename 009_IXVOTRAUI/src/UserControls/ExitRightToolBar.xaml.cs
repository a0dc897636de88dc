/*
 * Code-behind for a toolbar control with no logic of its own; the constructor only loads its
 * markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// ExitRightToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class ExitRightToolBar : UserControl
    {
        public ExitRightToolBar()
        {
            InitializeComponent();
        }
    }
}
