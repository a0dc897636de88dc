/*
 * Holds the GPIB bus address, which defaults to 10.
 */
namespace IXVOTRA.ConfigCenter.Config;

public class GPIBConfig
{
    public int Address { get; set; } = 10;
}
