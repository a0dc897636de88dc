/*
 * Points the static manufacturer config path at a fresh temporary directory for each test. It
 * writes a board feature config through MfrConfigManager, reloads it and reads it back, then edits
 * the saved file as text and reloads again. Dispose puts the previous path back and deletes the
 * directory.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using Xmas12.Core;

namespace IXVOTRA.Tests;

/// <summary>
/// Tests in one xUnit collection don't run in parallel, so sharing this collection keeps other
/// tests that change the static path from interleaving with this one.
/// </summary>
[Collection("MfrConfigPath")]
public class ConfigCenterTests : IDisposable
{
    private readonly string _Dir = Path.Combine(Path.GetTempPath(), "cfgtest_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Read when the field initialiser runs, before the constructor overwrites the path, so Dispose
    /// can restore it.
    /// </summary>
    private readonly string _OldMfr = ConfigDefine.ConfigPath_Current_Mfr;

    public ConfigCenterTests()
    {
        ConfigDefine.ConfigPath_Current_Mfr = _Dir;
    }

    public void Dispose()
    {
        ConfigDefine.ConfigPath_Current_Mfr = _OldMfr;
        if (Directory.Exists(_Dir)) Directory.Delete(_Dir, true);
    }

    [Fact]
    public void WrittenValuesAreReadBackAndMalformedOnesKeepTheDefault()
    {
        MfrConfigManager.SetCommonBoardFeatureConfig(new CommonBoardFeatureConfig
        {
            Medium = PressureMedium.Oil,
            CheckFrontDoorEnable = true,
            NominalControlPressureLower = -12.5,
            NominalControlPressureUpper = 250,
            NominalControlPressureUnit = PressureUnit.MPa,
        });
        string file = Path.Combine(_Dir, "BoardFeature", "CommonBoardFeature.config");
        Assert.True(File.Exists(file));

        MfrConfigManager.LoadProduct();
        var read = MfrConfigManager.GetCommonBoardFeatureConfig();
        Assert.Equal(PressureMedium.Oil, read.Medium);
        Assert.True(read.CheckFrontDoorEnable);
        Assert.Equal(-12.5, read.NominalControlPressureLower);
        Assert.Equal(250, read.NominalControlPressureUpper);
        Assert.Same(PressureUnit.MPa, read.NominalControlPressureUnit);

        // The upper bound's quoted value becomes text that is not a number, and the medium's
        // quoted name becomes a number. The lower bound is left untouched, which shows that one
        // bad entry leaves the others loaded.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"250\"", "\"25O.x\"").Replace("\"Oil\"", "\"99\""));
        MfrConfigManager.LoadProduct();
        read = MfrConfigManager.GetCommonBoardFeatureConfig();
        Assert.True(double.IsNaN(read.NominalControlPressureUpper));
        Assert.Equal(PressureMedium.None, read.Medium);
        Assert.Equal(-12.5, read.NominalControlPressureLower);
    }
}
