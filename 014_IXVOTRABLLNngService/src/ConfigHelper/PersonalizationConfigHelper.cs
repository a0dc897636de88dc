/*
 * Applies the stored personalization settings to the device: volume with mute cleared, backlight
 * brightness clamped to a safe range, and the two alert-tone switches.
 */
namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    using IXVOTRA.ConfigCenter;
    using Xmas12.OS.Audio;
    using Xmas12.Platform.Aaeon;


    public class PersonalizationConfigHelper
    {
        internal static void LoadingPersonalizationConfig()
        {
            var scofig = UserConfigManager.GetPersonalizationConfig();
            // Mute is cleared before the volume is set, so the stored volume is audible right
            // away.
            VolumeHelper.Mute = false;
            VolumeHelper.SetSystemVolume(scofig.VolumeValue);
            // Brightness is clamped to 10..100, so 150 becomes 100, 5 becomes 10 and 60 stays 60.
            Backlight.SetBrightness(scofig.BrightValue > 100 ? 100 : (scofig.BrightValue < 10 ? 10 : scofig.BrightValue));
            SoundManager.OverRangeAlarmEnable = scofig.EnableAlarmTone;
            SoundManager.SwitchActionPromptEnable = scofig.EnablePressureSwitchTone;
        }
    }
}
