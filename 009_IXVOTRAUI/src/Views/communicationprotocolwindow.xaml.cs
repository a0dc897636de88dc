/*
 * Code-behind that loads its XAML and sets a new CommunicationProtocolViewModel as the window's
 * view model.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Windows;

namespace IXVOTRA.UI.Views
{
    public partial class CommunicationProtocolWindow : SettingWindow
    {
        public CommunicationProtocolWindow() : base(false)
        {
            InitializeComponent();
            _ViewModel = new CommunicationProtocolViewModel();
        }
    }
}
