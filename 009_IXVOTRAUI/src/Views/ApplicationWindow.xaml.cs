/*
 * Builds the XAML-defined content, then creates an ApplicationViewModel that is given this window
 * and stores it in _ViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// Interaction logic for ApplicationWindow.xaml
    /// </summary>
    public partial class ApplicationWindow : ToolWindow
    {
        public ApplicationWindow()
        {
            InitializeComponent();
            _ViewModel = new ApplicationViewModel(this);
        }
    }
}
