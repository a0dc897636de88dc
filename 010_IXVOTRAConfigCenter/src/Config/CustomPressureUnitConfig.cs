/*
 * Holds the user-defined pressure units, seeded with five entries "User1" to "User5" that have ids
 * -1 to -5, reference kPa, and factor and reference factor both 1. The list can be replaced
 * through the constructors.
 */
using Xmas12.Core;

namespace IXVOTRA.ConfigCenter.Config;

public class CustomPressureUnitConfig
{
    public List<CustomPressureUnit> CustomUnits { get; set; } = new()
    {
        new CustomPressureUnit(-1, "User1", PressureUnit.kPa, 1, 1),
        new CustomPressureUnit(-2, "User2", PressureUnit.kPa, 1, 1),
        new CustomPressureUnit(-3, "User3", PressureUnit.kPa, 1, 1),
        new CustomPressureUnit(-4, "User4", PressureUnit.kPa, 1, 1),
        new CustomPressureUnit(-5, "User5", PressureUnit.kPa, 1, 1),
    };

    public CustomPressureUnitConfig()
    {
    }

    /// <summary>
    /// The given list is stored as is, not copied.
    /// </summary>
    public CustomPressureUnitConfig(List<CustomPressureUnit> customUnits)
    {
        CustomUnits = customUnits;
    }



    /// <summary>
    /// Passes the source's CustomUnits list object on, so both configs share one list and edits to
    /// its units show in both.
    /// </summary>
    public CustomPressureUnitConfig(CustomPressureUnitConfig config) : this(config.CustomUnits)
    {
    }
}

public class CustomPressureUnit
{
    /// <summary>
    /// 预设的Id。
    /// </summary>
    public short Id { get; set; }

    public string Name { get; set; }

    public PressureUnit RefUnit { get; set; }

    /// <summary>
    /// 基于参考单位的系数。
    /// </summary>
    public double Factor { get; set; }

    public double RefFactor { get; set; }

    public CustomPressureUnit(short id, string name, PressureUnit refUnit, double factor, double refFactor)
    {
        Id = id;
        Name = name;
        RefUnit = refUnit;
        Factor = factor;
        RefFactor = refFactor;
    }
}
