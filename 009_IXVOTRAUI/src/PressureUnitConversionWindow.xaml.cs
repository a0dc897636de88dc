/*
 * Tool window that creates its own unit conversion view model when constructed.
 */
namespace IXVOTRA.UI;

public partial class PressureUnitConversionWindow : ToolWindow
{
    public PressureUnitConversionWindow()
    {
        InitializeComponent();
        _ViewModel = new UI.ViewModels.PressureUnitConversionViewModel();
    }
}
