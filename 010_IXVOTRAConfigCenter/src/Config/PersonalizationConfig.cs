/*
 * User display and sound preferences. The date and time formats are .NET custom format strings,
 * with "/" kept separately as the date separator. Brightness and volume default to 80, all four
 * tones are on, temperature is in °C and rate uses the per-second unit.
 */
using Xmas12.Core;

namespace IXVOTRA.ConfigCenter.Config;
public class PersonalizationConfig
{
    public string DateFormat { get; set; } = "yyyy/MM/dd";
    public string DateSeparator { get; set; } = "/";
    public string TimeFormat { get; set; } = "HH:mm:ss";
    public string Language { get; set; } = "en";

    public int BrightValue { get; set; } = 80;

    public int VolumeValue { get; set; } = 80;

    public bool EnableTouchTone { get; set; } = true;

    public bool EnablePromptTone { get; set; } = true;

    public bool EnableAlarmTone { get; set; } = true;
    public bool EnablePressureSwitchTone { get; set; } = true;

    public TemperatureUnit TUnit { get; set; } = TemperatureUnit.C;

    public RateUnit RUnit { get; set; } = RateUnit._1_s;

    /// <summary>
    /// Starts empty; filled with pressure unit names as strings.
    /// </summary>
    public List<string> PUnitCollection { get; set; } = new();
}
