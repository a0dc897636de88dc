/*
 * Loads the window's XAML, then sets the inherited _ViewModel to a PersonalizationViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class PersonalizationWindow : SettingWindow
    {
        public PersonalizationWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new PersonalizationViewModel();
        }
    }
}
