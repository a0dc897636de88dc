/*
 * Shows the host's product model, serial number, factory name and tag read from
 * SystemAPI.GetProductInfo and lets each be changed through an on-screen keyboard. All four edit
 * commands follow one pattern: open the keyboard on the current value and, if confirmed, store the
 * typed text in the bound property, then pass it to the matching SystemAPI setter. Unlike the
 * control board editor, the displayed value is changed before the save call and nothing that call
 * returns is read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using System.Windows.Input;
using static MaterialDesignThemes.Wpf.Theme;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 主机信息查看ViewModel
    /// </summary>
    class HostEditViewModel: MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// 产品型号
        /// </summary>
        private string _ProductInfoModel;
        public string ProductInfoModel
        {
            get { return _ProductInfoModel; }
            set { SetProperty(ref _ProductInfoModel, value); }
        }

        /// <summary>
        /// 产品SN
        /// </summary>
        private string _ProductSN;
        public string ProductSN
        {
            get { return _ProductSN; }
            set { SetProperty(ref _ProductSN, value); }
        }

        /// <summary>
        /// 产品工厂名称
        /// </summary>
        private string _ProductFactoryName;
        public string ProductFactoryName
        {
            get { return _ProductFactoryName; }
            set { SetProperty(ref _ProductFactoryName, value); }
        }


        /// <summary>
        /// 产品标记
        /// </summary>
        private string _ProductTag;
        public string ProductTag
        {
            get { return _ProductTag; }
            set { SetProperty(ref _ProductTag, value); }
        }


        /// <summary>
        /// EditSN命令，修改产品SN
        /// </summary>
        public ICommand EditSNCommand { get; set; }

        /// <summary>
        /// EditModel命令，修改产品型号
        /// </summary>
        public ICommand EditModelCommand { get; set; }

        /// <summary>
        /// EditTag命令，修改产品标记
        /// </summary>
        public ICommand EditTagCommand { get; set; }

        /// <summary>
        /// EditFactoryName命令，修改产品工厂名称
        /// </summary>
        public ICommand EditFactoryNameCommand { get; set; }

        public HostEditViewModel()
        {
            // Each command takes no parameter; which field is edited is fixed by the command the
            // view binds.
            EditSNCommand = new RelayCommand(EditSN);
            EditModelCommand = new RelayCommand(EditModel);
            EditTagCommand = new RelayCommand(EditTag);
            EditFactoryNameCommand = new RelayCommand(EditFactoryName);

            InitProductInfo();
        }

        /// <summary>
        /// Runs once from the constructor; values are not re-read afterwards, only changed by the
        /// edit commands.
        /// </summary>
        private void InitProductInfo()
        {
            var prInfo = SystemAPI.GetProductInfo();
            // With no product info the four properties stay null.
            if (prInfo == null)
                return;
            // All values come from the Host part of the product info.
            ProductFactoryName = prInfo.Host.FactoryName;
            ProductInfoModel = prInfo.Host.Model;
            ProductSN = prInfo.Host.SN;
            ProductTag = prInfo.Host.Tag;
        }

        /// <summary>
        /// 打开编辑工厂名称窗口
        /// </summary>
        private void EditFactoryName()
        {
            string result;
            // Cancelling the keyboard leaves both the property and the stored value unchanged.
            if (GetInputString(LanguageHelper.LanguageResource["FactoryName"], ProductFactoryName, out result))
            {
                ProductFactoryName = result;
                SystemAPI.SetProductFactory(ProductFactoryName);
            }
        }

        /// <summary>
        /// 打开编辑产品标记窗口
        /// </summary>
        private void EditTag()
        {
            string result;
            if (GetInputString(LanguageHelper.LanguageResource["Tag"], ProductTag, out result))
            {
                ProductTag = result;
                SystemAPI.SetProductTag(ProductTag);
            }
        }

        /// <summary>
        /// 打开编辑产品型号窗口
        /// </summary>
        private void EditModel()
        {
            string result;
            if (GetInputString(LanguageHelper.LanguageResource["ProductModel"], ProductInfoModel, out result))
            {
                ProductInfoModel = result;
                SystemAPI.SetProductMode(ProductInfoModel);
            }
        }

        /// <summary>
        /// 打开编辑软件序列号窗口
        /// </summary>
        private void EditSN()
        {
            string result;
            if (GetInputString(LanguageHelper.LanguageResource["ProductSN"], ProductSN, out result))
            {
                ProductSN = result;
                SystemAPI.SetProductSN(ProductSN);
            }
        }

        /// <summary>
        /// 获取键盘输入的字符串内容
        /// </summary>
        private bool GetInputString(string title, string currentValue, out string result)
        {
            // The result stays empty unless the keyboard is confirmed; the returned flag tells the
            // caller whether to apply it. It matches GetInputString in ControlBoardEditViewModel.
            result = string.Empty;
            AlphabetKeyBoard keyboard = new AlphabetKeyBoard(
                title,
                currentValue,
                255,false,false,true// 确认按键可用
                );
            bool? rst= keyboard.ShowDialog();
            if (rst.HasValue && rst.Value)
            {
                result = keyboard.Result;
            }
            return (bool)rst;
        }
    }
}
