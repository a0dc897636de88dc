/*
 * Shows and changes the IEEE488 (GPIB) address. The constructor reads the current address from
 * CommunicationAPI.GetGPIBInfo. EditAddressCommand opens a numeric keyboard, sends the accepted
 * number to the device and then reads the address back.
 */
using Framework;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using System.Collections.Generic;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// IEEE488设置ViewModel
    /// </summary>
    public class IEEE488ViewModel : WindowViewModelMainBase
    {
        #region Field

        /// <summary>
        /// 地址
        /// </summary>
        private string _Address = string.Empty;

        #endregion Field

        #region Property

        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                SetProperty(ref _Address, value);
            }
        }
        /// <summary>
        /// 编辑命令
        /// </summary>
        public IRelayCommand EditAddressCommand { get; private set; }

        #endregion Property

        /// <summary>
        /// 构造函数
        /// </summary>
        public IEEE488ViewModel()
        {
            EditAddressCommand = new RelayCommand(EditAddress);
            GetCurrentAddress();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void GetCurrentAddress()
        {
            var gpibInfo = CommunicationAPI.GetGPIBInfo();
            // When no GPIB information is returned, Address keeps its previous value, which is
            // empty on first load.
            if (gpibInfo != null)
            {
                Address = gpibInfo.Address.ToString();
            }
        }

        /// <summary>
        /// 编辑地址
        /// </summary>
        private void EditAddress()
        {
            var languageResource = LanguageHelper.LanguageResource;
            // The keyboard is given a range of 1 to 30 and starts from the current address text.
            var digitalKeyboard = new DigitalKeyboard("IEEE488", new MaterialDesignThemesBase.ValueRangeType(1, 30, string.Empty, true, true), Address);
            var dialogResult = digitalKeyboard.ShowDialog();
            if (dialogResult.Value)
            {
                // The accepted text is parsed as an int before it is sent.
                var result = CommunicationAPI.SetGPIBInfo(int.Parse(digitalKeyboard.ReturnValue));
                if (!result)
                {
                    var dialog = new InformationDialog(languageResource["Tip"], CombineMultiLanguage(new List<string>()
                        {
                            languageResource["Setting"],
                            languageResource["Failed"]
                        }), false);
                    dialog.ShowDialog();
                }
                else
                {
                    // On success the address is read back from the device instead of copying the
                    // typed text, so the screen shows what the device now reports.
                    GetCurrentAddress();
                }
            }
        }
    }
}
