/*
 * Display settings for a pressure module: a unit, defaulting to Unit.Empty, and a resolution,
 * defaulting to 5. The copy constructor goes through the two-argument constructor.
 */
using Xmas12.Core;

namespace IXVOTRA.ConfigCenter.Config;

public class PressureModuleConfig
{
    public Xmas12.Core.Unit Unit { get; set; } = Unit.Empty;

    public int Resolution { get; set; } = 5;

    public PressureModuleConfig()
    {
    }

    public PressureModuleConfig(Unit unit, int resolution)
    {
        Unit = unit;
        Resolution = resolution;
    }

    public PressureModuleConfig(PressureModuleConfig config) : this(config.Unit, config.Resolution)
    {
    }
}
