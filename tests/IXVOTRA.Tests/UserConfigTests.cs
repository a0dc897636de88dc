/*
 * Points every configuration folder path in ConfigDefine at a fresh temporary tree, seeds it with
 * a user default Personalization file setting volume 30, and loads the user configuration from it.
 * Tests then write user values through UserConfigManager and reset, restore and back them up
 * through ConfigBackupHelper. Dispose puts the saved paths back, reloads from them and deletes the
 * tree. The xUnit collection runs these tests one at a time with the others in it, since all of
 * them change the same static paths.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using Xmas12.Core;

namespace IXVOTRA.Tests;

[Collection("MfrConfigPath")]
public class UserConfigTests : IDisposable
{
    /// <summary>
    /// A new folder per test instance, so no test sees another's files.
    /// </summary>
    private readonly string _Dir = Path.Combine(Path.GetTempPath(), "usercfg_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so this array holds the paths as they
    /// were before the constructor redirects them.
    /// </summary>
    private readonly string[] _Old =
    {
        ConfigDefine.ConfigPath, ConfigDefine.ConfigPath_Current, ConfigDefine.ConfigPath_Backup, ConfigDefine.ConfigPath_Last,
        ConfigDefine.ConfigPath_Current_Mfr, ConfigDefine.ConfigPath_Current_User_Default, ConfigDefine.ConfigPath_Current_User_Custom,
    };

    public UserConfigTests()
    {
        ConfigDefine.ConfigPath = _Dir;
        ConfigDefine.ConfigPath_Current = Path.Combine(_Dir, "Current");
        ConfigDefine.ConfigPath_Backup = Path.Combine(_Dir, "Backup");
        ConfigDefine.ConfigPath_Last = Path.Combine(_Dir, "Last");
        // These three are built from ConfigPath_Current, so they must be set after it.
        ConfigDefine.ConfigPath_Current_Mfr = Path.Combine(ConfigDefine.ConfigPath_Current, "Mfr");
        ConfigDefine.ConfigPath_Current_User_Default = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Default");
        ConfigDefine.ConfigPath_Current_User_Custom = Path.Combine(ConfigDefine.ConfigPath_Current, "User", "Custom");
        // The shipped default: volume 30.
        var file = Path.Combine(ConfigDefine.ConfigPath_Current_User_Default, "Personalization", "Personalization.config");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        // The file holds a JSON array of Name/Value pairs; only VolumeValue is given here.
        File.WriteAllText(file, "[{\"Name\":\"VolumeValue\",\"Value\":\"30\"}]");
        // Loading after the file is written makes 30 the starting volume that the first test
        // asserts.
        UserConfigManager.LoadUser();
    }

    public void Dispose()
    {
        (ConfigDefine.ConfigPath, ConfigDefine.ConfigPath_Current, ConfigDefine.ConfigPath_Backup, ConfigDefine.ConfigPath_Last,
            ConfigDefine.ConfigPath_Current_Mfr, ConfigDefine.ConfigPath_Current_User_Default, ConfigDefine.ConfigPath_Current_User_Custom)
            = (_Old[0], _Old[1], _Old[2], _Old[3], _Old[4], _Old[5], _Old[6]);
        // Reloading from the original paths keeps the temporary values out of later tests.
        UserConfigManager.LoadUser();
        if (Directory.Exists(_Dir)) Directory.Delete(_Dir, true);
    }

    /// <summary>
    /// A read-modify-write, so every other Personalization field keeps its current value.
    /// </summary>
    private static void SetVolume(int volume)
    {
        var config = UserConfigManager.GetPersonalizationConfig();
        config.VolumeValue = volume;
        UserConfigManager.SetPersonalizationConfig(config);
    }

    [Fact]
    public void UserValuesOverrideTheDefaultsSurviveReloadAndFactoryResetDropsThem()
    {
        Assert.Equal(30, UserConfigManager.GetPersonalizationConfig().VolumeValue);

        var config = UserConfigManager.GetPersonalizationConfig();
        config.VolumeValue = 55;
        config.TUnit = TemperatureUnit.F;
        config.PUnitCollection = new List<string> { "3", "7" };
        UserConfigManager.SetPersonalizationConfig(config);
        UserConfigManager.SetCustomPressureUnitConfig(new CustomPressureUnitConfig(
            new List<CustomPressureUnit> { new CustomPressureUnit(101, "myU", PressureUnit.bar, 2, 1) }));
        UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, new DRVConfig { VacuumPumpParameter = { Setpoint_kPa = 12.5 } });

        // Reloading from disk shows that the values were written to files, not just held in
        // memory.
        UserConfigManager.LoadUser();
        var read = UserConfigManager.GetPersonalizationConfig();
        Assert.Equal(55, read.VolumeValue);
        // Assert.Same checks that reloading yields the same static unit instances, not equal
        // copies.
        Assert.Same(TemperatureUnit.F, read.TUnit);
        Assert.Equal(new[] { "3", "7" }, read.PUnitCollection);
        Assert.Same(PressureUnit.bar, UserConfigManager.GetCustomPressureUnitConfig().CustomUnits.Single().RefUnit);
        Assert.Equal(12.5, UserConfigManager.GetDRVConfig(ConfigFileName.DRV2).VacuumPumpParameter.Setpoint_kPa);
        // DRV1 was never written and still gives 5, which shows the DRV2 write went to its own
        // file.
        Assert.Equal(5, UserConfigManager.GetDRVConfig(ConfigFileName.DRV1).VacuumPumpParameter.Setpoint_kPa);

        // The reset drops the user values back to the default 30. The restore from Last then
        // brings 55 back, so the reset must have kept a copy there.
        Assert.True(ConfigBackupHelper.Reset(false, true));
        Assert.Equal(30, UserConfigManager.GetPersonalizationConfig().VolumeValue);
        Assert.True(ConfigBackupHelper.RestoreFormLast(false, true, true));
        Assert.Equal(55, UserConfigManager.GetPersonalizationConfig().VolumeValue);
    }

    [Fact]
    public void RestoreBringsBackTheBackupAndRefusesAnUnknownOne()
    {
        SetVolume(40);
        Assert.True(ConfigBackupHelper.Backup("b1", false, true, true));
        // A second backup under the same name is refused when the last argument is false.
        Assert.False(ConfigBackupHelper.Backup("b1", false, true, false));
        SetVolume(90);

        // Restoring b1 replaces the current 90 with the backed-up 40.
        Assert.True(ConfigBackupHelper.Restore("b1", false, true, true));
        Assert.Equal(40, UserConfigManager.GetPersonalizationConfig().VolumeValue);
        // The backup keeps the user custom tree under the backup's name.
        Assert.True(File.Exists(Path.Combine(ConfigDefine.ConfigPath_Backup, "b1", "User", "Custom", "Personalization", "Personalization.config")));
        Assert.False(ConfigBackupHelper.Restore("nope", false, true, true));
    }
}
