/*
 * Backs a display settings page that reads the device brightness through PersonalizationAPI, lets
 * the user step it by 5 within 0 to 100, and switches between a light and a dark theme. The
 * BrightValue setter stores a new value only after SetBright reports success, so the bound value
 * follows what the device accepted. Choosing a theme parses a string into ThemeType and updates
 * CurrentTheme. It then saves the choice to UserConfig on a background task, recolours the palette
 * and SVG icons, and swaps the two image resource keys so the chosen theme shows as checked.
 */
using Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemes.Wpf;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using System;
using System.Threading.Tasks;
using IconPacks;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 显示亮度设置界面ViewModal
    /// </summary>
    public class DisplayViewModel : WindowViewModelBase
    {
        private int _BrightValue = 0;

        /// <summary>
        /// 显示亮度
        /// </summary>
        public int BrightValue
        {
            get => _BrightValue;
            set
            {
                // An equal value skips the device call. A different value is sent through
                // SetBright, and the field changes only if that returns true, so a failed call
                // keeps the old value and raises no change notification.
                if (_BrightValue != value)
                {
                    //设置亮度成功
                    if (SetBright(value))
                        SetProperty(ref _BrightValue, value);
                }
                    
            }
        }

        


        /// <summary>
        /// 增高亮度
        /// </summary>
        public IRelayCommand IncreaseBrightCommand { get; private set; }
        /// <summary>
        /// 降低亮度
        /// </summary>
        public IRelayCommand ReduceBrightCommand { get; private set; }


        /// <summary>
        /// 主题配置
        /// </summary>
        private ThemeType _CurrentTheme = ThemeType.Light;

        public ThemeType CurrentTheme
        {
            get { return _CurrentTheme; }
            set 
            { 
                SetProperty(ref _CurrentTheme, value);
            }
        }

        /// <summary>
        /// 编辑主题
        /// </summary>
        public IRelayCommand EditThemeCommand { get; private set; }

        private string _LightThemeSource = string.Empty;

        /// <summary>
        /// 白色高亮主题索引
        /// </summary>
        public string LightThemeSource
        {
            get { return _LightThemeSource; }
            set
            {
                SetProperty(ref _LightThemeSource, value);
            }
        }
        private string _DarkThemeSource = string.Empty;

        /// <summary>
        /// 黑色高亮主题索引
        /// </summary>
        public string DarkThemeSource
        {
            get { return _DarkThemeSource; }
            set
            {
                SetProperty(ref _DarkThemeSource, value);
            }
        }

        public DisplayViewModel()
        {
            IncreaseBrightCommand = new RelayCommand(IncreaseBright);
            ReduceBrightCommand = new RelayCommand(ReduceBright);
            EditThemeCommand = new RelayCommand<string>(EditTheme);
            // The field starts at 0, so a nonzero reading goes through the setter and is sent back
            // to the device via SetBright. A reading of 0 is not sent.
            BrightValue = GetBright();
            CurrentTheme = UserConfig.Instance.Theme;
            // This runs after CurrentTheme is set, so the image keys match the saved theme from
            // the start.
            RefreshThemeSource();
        }
        /// <summary>
        /// 降低亮度
        /// </summary>
        private void ReduceBright()
        {
            //下调5个单位，下限为0
            int blightValue = this.BrightValue - 5;
            // Example: at 3, 3 - 5 = -2, which is clamped to 0.
            if (blightValue < 0)
            {
                blightValue = 0;
            }
            // On success, assigning BrightValue goes through the setter, which calls SetBright
            // again with the same value because the field still holds the old one.
            if (SetBright(blightValue))
            {
                this.BrightValue = blightValue;
            }
        }
        /// <summary>
        /// 增高亮度
        /// </summary>
        private void IncreaseBright()
        {
            //上调5个单位，上限为100
            int blightValue = this.BrightValue + 5;
            // Example: at 97, 97 + 5 = 102, which is clamped to 100.
            if (blightValue > 100)
            {
                blightValue = 100;
            }
            if (SetBright(blightValue))
            {
                this.BrightValue = blightValue;
            }
        }
        /// <summary>
        /// 设置亮度
        /// </summary>
        /// <param name="brightness">0到100</param>
        public bool SetBright(int brightness)
        {
            var result = PersonalizationAPI.SetBrightness(brightness);
            return result;
        }
        /// <summary>
        /// 获取当前亮度
        /// </summary>
        /// <returns>0到100</returns>
        public int GetBright()
        {
            // A null reply leaves 0, and readings outside the range are clamped, so 130 becomes
            // 100 and -4 becomes 0.
            int value = default;

            NngBrightness model = PersonalizationAPI.GetBrightness();
            if (model != null)
            {
                value = model.BrightValue;
            }
            if (value < 0) value = 0;
            if (value > 100) value = 100;
            return value;
        }

        /// <summary>
        /// 改变主题
        /// </summary>
        /// <param name="strTheme">主题设置值</param>
        private void EditTheme(string strTheme)
        {
            // strTheme must match a ThemeType member name exactly, because Enum.Parse is
            // case-sensitive here. Any other string throws ArgumentException, and null throws
            // ArgumentNullException.
            ThemeType theme = (ThemeType)Enum.Parse(typeof(ThemeType), strTheme);

            // Only the exact string "Dark" selects dark colouring below. Any other valid member is
            // applied as light.
            CurrentTheme = theme;
            //更改主题
            ApplyLightDarkTheme(string.Equals(strTheme, "Dark"));
            //刷新主题图像
            RefreshThemeSource();

        }
        /// <summary>
        /// 刷新主题图像
        /// </summary>
        private void RefreshThemeSource()
        {
            // A ThemeType other than Light or Dark leaves both image keys as they were.
            if (CurrentTheme == ThemeType.Light)
            {
                //修改白色高亮主题索引图
                LightThemeSource = "checkedLightTheme_SysSet_DrawingImage";
                //修改黑色高亮主题索引图
                DarkThemeSource = "uncheckedDarkTheme_SysSet_DrawingImage";

            }
            else if (CurrentTheme == ThemeType.Dark)
            {
                //修改白色高亮主题索引图
                LightThemeSource = "uncheckedLightTheme_SysSet_DrawingImage";
                //修改黑色高亮主题索引图
                DarkThemeSource = "checkedDarkTheme_SysSet_DrawingImage";
            }
        }
        /// <summary>
        /// 更改主题
        /// </summary>
        /// <param name="isDark"></param>
        private void ApplyLightDarkTheme(bool isDark)
        {
            // The save runs on a thread-pool task that is not awaited. The colour changes below
            // proceed at once, and a failure in Save is not reported here.
            Task.Run(() =>
            {
                if (isDark)
                {
                    //保存暗色主题
                    UserConfig.Instance.Theme = ThemeType.Dark;
                }
                else
                {
                    //保存亮色主题
                    UserConfig.Instance.Theme = ThemeType.Light;
                }
                UserConfig.Instance.Save();
            });

            //修改颜色
            PaletteHelper paletteHelper = new PaletteHelper();
            // Palette and icon colours are switched on the calling thread, independently of
            // whether the background save has finished.
            paletteHelper.SetLightDark(isDark);

            //修改svgIcon图标的颜色
            SvgIconHelper svgIconHelper = new SvgIconHelper();
            svgIconHelper.SetLightDark(isDark);
        }
    }
}
