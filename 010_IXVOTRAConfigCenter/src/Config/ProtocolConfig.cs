/*
 * Names the selected command protocol as text, defaulting to "SCPI".
 */
namespace IXVOTRA.ConfigCenter.Config;

public class ProtocolConfig
{
    public string Selected { get; set; } = "SCPI";
}
