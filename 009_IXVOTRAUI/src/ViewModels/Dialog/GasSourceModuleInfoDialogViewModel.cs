/*
 * Shows the serial number, version and range text of the two gas source components. The
 * constructor reads the module info once through ModuleAPI. It copies a component's three values
 * only when that component reports itself online, so an offline component keeps empty strings.
 * Each property raises change notification through SetProperty, so later assignments update bound
 * views.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using System.Windows;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class GasSourceModuleInfoDialogViewModel : WindowViewModelMainBase
    {

        /// <summary>
        /// 组件1序列号
        /// </summary>
        string _S1SN = string.Empty;
        /// <summary>
        /// Stays empty unless the constructor finds component 1 online.
        /// </summary>
        public string S1SN { get { return _S1SN; } set { SetProperty(ref _S1SN, value, nameof(S1SN)); } }

        /// <summary>
        /// 组件1版本号
        /// </summary>
        string _S1Version = string.Empty;
        public string S1Version { get { return _S1Version; } set { SetProperty(ref _S1Version, value, nameof(S1Version)); } }
        /// <summary>
        /// 气源量程
        /// </summary>
        string _S1Range = string.Empty;
        public string S1Range { get { return _S1Range; } set { SetProperty(ref _S1Range, value, nameof(S1Range)); } }

        /// <summary>
        /// 组件2序列号
        /// </summary>
        string _S2SN = string.Empty;
        public string S2SN { get { return _S2SN; } set { SetProperty(ref _S2SN, value, nameof(S2SN)); } }

        /// <summary>
        /// 组件2版本号
        /// </summary>
        string _S2Version = string.Empty;
        public string S2Version { get { return _S2Version; } set { SetProperty(ref _S2Version, value, nameof(S2Version)); } }
        /// <summary>
        /// 气源量程
        /// </summary>
        string _S2Range = string.Empty;
        public string S2Range { get { return _S2Range; } set { SetProperty(ref _S2Range, value, nameof(S2Range)); } }


        public GasSourceModuleInfoDialogViewModel()
        {


            // Read once per dialog; the values are not refreshed while it stays open.
            NngGasSourcePMs info = ModuleAPI.GetGasSourceModule();
            // Components 1 and 2 are checked separately, so one can be shown while the other stays
            // blank.
            if (info.S1Online)
            {
                S1SN = info.S1SN;
                S1Version = info.S1Version;
                S1Range = info.S1RangeText;
            }

            if (info.S2Online)
            {
                S2SN = info.S2SN;
                S2Version = info.S2Version;
                S2Range = info.S2RangeText;
            }

        }
    }
}
