/*
 * One named string setting, kept in a SettingCollections list.
 */
namespace IXVOTRA.ConfigCenter;

public class Setting
{
    public string Name { get; set; }
    public string Value { get; set; }
}
