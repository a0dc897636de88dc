/*
 * Code-behind that loads its XAML, then builds a SelectUnitViewModel from the arguments, whose
 * defaults are an empty range id, int.MinValue and true.
 */
using Framework;
using IXVOTRA.UI.ViewModels;

namespace IXVOTRA.UI.Views
{
    public partial class SelectUnitWindow : SettingWindow
    {
        public SelectUnitWindow(string rangeId = "", int unitId = int.MinValue, bool isShowCustPUnit = true) : base(false)
        {
            InitializeComponent();
            _ViewModel = new SelectUnitViewModel(rangeId, unitId, isShowCustPUnit);
        }
    }
}
