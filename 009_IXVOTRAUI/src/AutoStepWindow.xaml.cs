/*
 * Code-behind for a tool window: it loads its XAML, then creates its own AutoStepViewModel and
 * stores it in the inherited _ViewModel field.
 */
using IXVOTRA.UI.ViewModels;

using Framework;
using Xmas12.Core;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI
{
    /// <summary>
    /// AutoStepWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoStepWindow : ToolWindow
    {
        public AutoStepWindow()
        {
            InitializeComponent();
            _ViewModel = new AutoStepViewModel();
        }
    }
}
