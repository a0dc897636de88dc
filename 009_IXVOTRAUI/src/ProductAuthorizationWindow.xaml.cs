/*
 * Authorization dialog whose view model is built from the authorization info passed to the
 * constructor.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.UI
{
    public partial class ProductAuthorizationWindow : SettingWindow
    {
        public ProductAuthorizationWindow(NngAuthorizationInfo info) : base(false)
        {
            InitializeComponent();
            _ViewModel = new ProductAuthorizationViewModel(info);
        }
    }
}
