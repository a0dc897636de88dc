/*
 * Builds a generic selection dialog around whatever WindowViewModelMainBase the caller passes in,
 * and stops touch pans at the list box's ends from moving the window.
 */
using Framework;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// SelectItemDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SelectItemDialog : WindowBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="vm"></param>
        public SelectItemDialog(WindowViewModelMainBase vm) : base(false)
        {
            InitializeComponent();
            _ViewModel = vm;
        }

        private void ListBox_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling boundary feedback keeps the dialog from moving when a touch scroll reaches
            // the list's end.
            e.Handled = true;
        }
    }
}
