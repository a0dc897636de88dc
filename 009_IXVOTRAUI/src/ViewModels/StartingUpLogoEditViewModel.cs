/*
 * Lists the startup logos reported by the controller, loading each one's image from the logo
 * directory, and marks the one matching the current logo name. SelectLogo asks SystemAPI to switch
 * the background logo by name and, on success, sets IsChecked on the matching list entry; on
 * failure it shows a save-failed dialog and changes nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using System;
using System.Linq;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// LOGO编辑
    /// </summary>
    public class StartingUpLogoEditViewModel : MasterStyle.WindowViewModelBase
    {
        /// <summary>
        /// 常规控制参数
        /// </summary>
        private ControlParameters _ControlParameters = new ControlParameters();
        public ControlParameters ControlParameters
        {
            get { return _ControlParameters; }
            set { SetProperty(ref _ControlParameters, value); }
        }

        /// <summary>
        /// 选择logo命令
        /// </summary>
        public IRelayCommand<string> SelectLogoCommand { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public StartingUpLogoEditViewModel()
        {
            SelectLogoCommand = new RelayCommand<string>(SelectLogo);
            GetControlParameterInfo();
        }

        private void GetControlParameterInfo()
        {
            var param = ControllerAPI.GetControlParameters();
            ControlParameters.CurrentLogoName = param.CurrentLogoName;
            // With no LogoNames the list stays empty and only CurrentLogoName is set.
            if (param.LogoNames != null)
            {
                string logoDirectory = ConfigDefine.LogoDirectory;
                string logoSuffix = ConfigDefine.LogoFileSuffix;
                for (int i = 0; i < param.LogoNames.Count; i++)
                {
                    LogoParamInfo info = new LogoParamInfo();
                    info.Name = param.LogoNames[i];
                    // The file name is the logo name plus the configured suffix, joined to the
                    // logo directory.
                    string logoPath = System.IO.Path.Combine(logoDirectory, info.Name + logoSuffix);
                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad makes EndInit read the whole file at once, so the file is not held
                    // open afterwards and a missing file fails here.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    // The Uri constructor needs an absolute path here, so LogoDirectory must be
                    // absolute or it throws.
                    bitmapImage.UriSource = new Uri(logoPath);
                    bitmapImage.EndInit();
                    info.Image = bitmapImage;
                    // Names are compared with ordinal, case-sensitive equality.
                    info.IsChecked = String.Equals(info.Name, ControlParameters.CurrentLogoName);
                    ControlParameters.LogoInfoList.Add(info);
                }
            }
        }

        /// <summary>
        /// 选择logo
        /// </summary>
        /// <param name="logo"></param>
        private void SelectLogo(string logo)
        {
            if (SystemAPI.SetBgLogo(logo))
            {
                // The entry is found by exact name; if none matches, the system change still
                // stands but nothing is marked.
                var selLogo = ControlParameters.LogoInfoList.FirstOrDefault(o => string.Equals(o.Name, logo));
                if (selLogo != null)
                {
                    selLogo.IsChecked = true;
                }
            }
            else
            {
                LanguageResource resource = LanguageHelper.LanguageResource;
                InformationDialog dialog = new InformationDialog(resource["Tip"], CombineMultiLanguage(new() { resource["Save"], resource["Failed"] }));
                dialog.ShowDialog();
                return;
            }
        }
    }
}
