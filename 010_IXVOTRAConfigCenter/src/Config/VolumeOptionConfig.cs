using IXVOTRA.Common.Enum;

namespace IXVOTRA.ConfigCenter.Config;

/// <summary>
/// Default type is Switching. VolumeML_Fixed, in ml, is only meaningful for the Fixed type.
/// </summary>
public class VolumeOptionConfig
{

    /// <summary>
    /// 气体容积类型
    /// </summary>
    public VesselVolumeType VolumeType { get; set; } = VesselVolumeType.Switching;

    /// <summary>
    /// 气体容积体积 当类型为Fixed时有效
    /// </summary>
    public int VolumeML_Fixed { get; set; } = 20;
}
