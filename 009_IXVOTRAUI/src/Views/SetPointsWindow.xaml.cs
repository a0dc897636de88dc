/*
 * Builds the set points window and passes the set point strings, the lower and upper limits and
 * the unit text to a new SetPointsViewModel.
 */
using Framework;
using IXVOTRA.UI.ViewModels;
using System.Collections.Generic;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// SetPointsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetPointsWindow : SettingWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SetPointsWindow(List<string> setPoints, double lower, double upper, string unitText):base(false)
        {
            InitializeComponent();
            _ViewModel = new SetPointsViewModel(setPoints, lower, upper, unitText);
        }
    }
}
