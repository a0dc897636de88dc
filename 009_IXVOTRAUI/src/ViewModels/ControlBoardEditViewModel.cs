/*
 * Displays the control board serial number read from ControllerAPI when the view model is built,
 * and lets it be changed through an on-screen keyboard. EditSN sends the typed value to the
 * controller and updates the shown number only when the controller reports success, showing an
 * error dialog otherwise.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 综合板信息查看ViewModel
    /// </summary>
    public class ControlBoardEditViewModel : MasterStyle.WindowViewModelBase
    {

        /// <summary>
        /// 综合板SN
        /// </summary>
        private string _ControlBoardSN;
        public string ControlBoardSN
        {
            get { return _ControlBoardSN; }
            set { SetProperty(ref _ControlBoardSN, value); }
        }

        /// <summary>
        /// EditSN命令，修改综合版SN
        /// </summary>
        public ICommand EditSNCommand { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ControlBoardEditViewModel()
        {
            EditSNCommand = new RelayCommand(EditSN);
            InitProductInfo();
        }

        private void InitProductInfo()
        {
            var controlSN = ControllerAPI.GetControlSerialNumber();
            ControlBoardSN = controlSN;
        }

        /// <summary>
        /// 打开编辑窗口
        /// </summary>
        private void EditSN()
        {
            string result;
            // Nothing is sent when the keyboard is cancelled.
            if (GetInputString(LanguageHelper.LanguageResource["ProductSN"], ControlBoardSN, out result))
            {
                // On failure the shown value is left unchanged, so it still matches what the
                // controller last reported.
                bool ok = ControllerAPI.SetControlSerialNumber(result);
                if (ok)
                    ControlBoardSN = result;
                else
                {
                    ErrorInfoDialog dialog = new ErrorInfoDialog(LanguageHelper.LanguageResource["ProductSN"], LanguageHelper.LanguageResource["SaveFailed"]);
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 获取键盘输入的字符串
        /// </summary>
        private bool GetInputString(string title, string currentValue, out string result)
        {
            // The result stays empty unless the keyboard is confirmed; the returned flag tells the
            // caller whether to use it.
            result = string.Empty;
            AlphabetKeyBoard keyboard = new AlphabetKeyBoard(
                title,
                currentValue,
                255, false, false, true // 确认按键可用
                );
            bool? rst = keyboard.ShowDialog();
            if (rst.HasValue && rst.Value)
            {
                result = keyboard.Result;
            }
            return (bool)rst;
        }
    }
}
