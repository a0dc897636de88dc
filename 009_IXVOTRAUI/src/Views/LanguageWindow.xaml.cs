/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a LanguageViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class LanguageWindow : SettingWindow
    {
        public LanguageWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new LanguageViewModel();
        }
    }
}
