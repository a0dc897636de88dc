/*
 * Keeps a list of name/value settings loaded from a JSON file and writes them back to the same
 * path.
 */
using IXVOTRA.Common;
using Newtonsoft.Json;

namespace IXVOTRA.ConfigCenter;

public class SettingCollections
{
    /// <summary>
    /// Excluded from JSON so the file holds only the settings array.
    /// </summary>
    [JsonIgnore]
    public string FilePath { get; set; }
    public List<Setting> Settings { get; set; } = new();

    /// <summary>
    /// Returns null when the file is missing or its text fails to deserialize. On success the path
    /// is stored so that Save writes back to it.
    /// </summary>
    public static SettingCollections Load(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        string text = CommonMethod.ReadFile(path);
        SettingCollections settingCollections = new SettingCollections();
        try
        {
            settingCollections.Settings = JsonConvert.DeserializeObject<List<Setting>>(text);
            settingCollections.FilePath = path;
            return settingCollections;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Locks on this instance so that concurrent saves do not interleave writes. Returns false
    /// instead of throwing if serialization or writing fails.
    /// </summary>
    public bool Save()
    {
        Monitor.Enter(this);
        try
        {
            CommonMethod.WriteFile(FilePath, JsonConvert.SerializeObject(Settings));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            Monitor.Exit(this);
        }
    }
}
