/*
 * Carries no LAN values; the copy constructor ignores its argument.
 */
namespace IXVOTRA.ConfigCenter.Config;

public class LANConfig
{
    public LANConfig()
    {
    }

    public LANConfig(LANConfig config) : this()
    {
    }
}
