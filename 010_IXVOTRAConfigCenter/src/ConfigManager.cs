namespace IXVOTRA.ConfigCenter;

/// <summary>
/// The settings files of one config folder, loaded into collections keyed by their
/// ConfigFileName member name. Getters read the collections; setters change them and save.
/// </summary>
public class ConfigManager
{
    /// <summary>Loads every settings file directly in the folder; a missing folder loads nothing.</summary>
    protected static void LoadDirectory(string directory, Dictionary<string, SettingCollections> configs)
    {
        if (!Directory.Exists(directory))
            return;
        foreach (var file in Directory.GetFiles(directory, "*" + ConfigDefine.ConfigFileSuffix))
        {
            var collection = SettingCollections.Load(file);
            if (collection == null)
                continue;
            lock (configs)
                configs[GetKey(Path.GetFileNameWithoutExtension(file))] = collection;
        }
    }

    // A file named after a ConfigFileName member is keyed by that member's name, as its getters look it up.
    private static string GetKey(string name)
    {
        return System.Enum.TryParse(name, out IXVOTRA.Common.Enum.ConfigFileName fileName) ? fileName.ToString() : name;
    }

    protected static Setting GetSetting(Dictionary<string, SettingCollections> configs, string key, string keyName)
    {
        lock (configs)
        {
            if (!configs.TryGetValue(key, out var collection))
                return null;
            return collection.Settings.FirstOrDefault(o => o.Name == keyName);
        }
    }

    protected static void SetSetting(Dictionary<string, SettingCollections> configs, string key, string keyName, string value, Lazy<string> filePath, bool saveFlag)
    {
        SettingCollections collection;
        lock (configs)
        {
            if (!configs.TryGetValue(key, out collection))
                configs[key] = collection = new SettingCollections { FilePath = filePath.Value };
            var setting = collection.Settings.FirstOrDefault(o => o.Name == keyName);
            if (setting == null)
                collection.Settings.Add(setting = new Setting { Name = keyName });
            setting.Value = value;
        }
        if (saveFlag)
            collection.Save();
    }

    protected static bool SaveConfig(Dictionary<string, SettingCollections> configs, string key)
    {
        SettingCollections collection;
        lock (configs)
        {
            if (!configs.TryGetValue(key, out collection))
                return false;
        }
        return collection.Save();
    }

    /// <summary>The file of a config under a root folder; one without a relative path lies in the root.</summary>
    protected static string GetFilePath(IXVOTRA.Common.Enum.ConfigFileName fileName, string rootPath)
    {
        var relative = ConfigDefine.ConfigFileName_RelativePath.TryGetValue(fileName, out var r) ? r : fileName.ToString();
        return Path.Combine(rootPath, relative) + ConfigDefine.ConfigFileSuffix;
    }
}
