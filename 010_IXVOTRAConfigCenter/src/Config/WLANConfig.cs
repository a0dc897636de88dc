/*
 * Wi-Fi settings: whether WLAN is enabled (default true) and the name of the last network joined
 * (default empty). The copy constructor forwards both values.
 */
namespace IXVOTRA.ConfigCenter.Config;
public class WLANConfig
{
    public bool Enable { get; set; } = true;

    public string LastConnectWifiName { get; set; } = string.Empty;

    public WLANConfig()
    {

    }
    public WLANConfig(WLANConfig config) : this(config.Enable, config.LastConnectWifiName)
    {
    }

    public WLANConfig(bool enable, string lastConnectWifiName)
    {
        LastConnectWifiName = lastConnectWifiName;
        Enable = enable;
    }
}
