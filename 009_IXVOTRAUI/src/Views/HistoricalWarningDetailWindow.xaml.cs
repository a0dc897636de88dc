/*
 * Builds a warning detail window whose HistoricalWarningDetailViewModel wraps the given diagnoses,
 * then sets plWarningDetail to start on the page given by startIndex.
 */
using Framework;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.ViewModels;
using System.Collections.Generic;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// HistoricalWarningDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HistoricalWarningDetailWindow : SettingWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public HistoricalWarningDetailWindow(int startIndex,List<NngDiagnosis> nngDiagnoses):base(false)
        {
            InitializeComponent();
            _ViewModel = new HistoricalWarningDetailViewModel(nngDiagnoses);
            // This runs after InitializeComponent because plWarningDetail only exists once the
            // XAML has loaded.
            plWarningDetail.PageIndex = startIndex;
        }
    }
}
