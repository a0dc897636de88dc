/*
 * A base view model that adds a command opening the control center window as a modal dialog. It
 * plays the key tone first when button tones are enabled in the user configuration.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using Framework;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using IXVOTRA.UI.Views;
using System.Windows.Input;

namespace IXVOTRA.UI.MasterStyle
{
    public class WindowViewModelBase: WindowViewModelMainBase
    {
        public ICommand ControlCenterCommand { get; private set; }

        public WindowViewModelBase()
        {
            ControlCenterCommand = new RelayCommand(ControlCenter);
        }

        /// <summary>
        /// 描述信息：控制中心
        /// </summary>       
        public virtual void ControlCenter()
        {
            if (UserConfig.Instance.IsEnableButtonTone)
                SoundHelper.PlayKeyTone();

            ControlCenterWindow systemConfig = new ControlCenterWindow();
            // ShowDialog blocks the calling command until the window is closed.
            systemConfig.ShowDialog();
        }
    }
}
