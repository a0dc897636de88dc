using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Configuration backups for the configuration screens. Backing up, restoring and unpacking
    /// are done by the back end; the backup files (name + ConfigBackupSuffix in
    /// ConfigPath_Backup) and the JSON setting files are listed, copied and edited here.
    /// </summary>
    public static class BackupHelper
    {
        public static bool Backup(string name, PasswordRole role) =>
            ConfigurationManagementAPI.ConfigBackup(new NngConfigBackup() { Name = name, Role = role });

        public static bool Restore(string name, PasswordRole role) =>
            ConfigurationManagementAPI.ConfigRestore(new NngConfigBackup() { Name = name, Role = role });

        public static bool RestoreFromLast(PasswordRole role) =>
            ConfigurationManagementAPI.ConfigRestoreFromLast(new NngConfigBackup() { Name = string.Empty, Role = role });

        /// <summary>Unpacks a backup beside it so ConfigBrowse can show its files.</summary>
        public static bool UnZip(string name) =>
            ConfigurationManagementAPI.ConfigUnZip(new NngConfigBackup() { Name = name });

        private static string GetBackupFile(string directory, string name) => Path.Combine(directory, name + ConfigDefine.ConfigBackupSuffix);

        /// <summary>The backups' names (without suffix) in a folder, the backup folder by default.</summary>
        public static List<string> GetBackupNameList(string directory = null)
        {
            directory ??= ConfigDefine.ConfigPath_Backup;
            if (!Directory.Exists(directory)) return new List<string>();
            return Directory.GetFiles(directory, "*" + ConfigDefine.ConfigBackupSuffix)
                .Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
        }

        public static int GetBackupCount() => GetBackupNameList().Count;

        public static bool IsExist(string name) => File.Exists(GetBackupFile(ConfigDefine.ConfigPath_Backup, name));

        /// <summary>Copies a backup to a folder (the USB stick).</summary>
        public static bool Export(string name, string path) =>
            Copy(GetBackupFile(ConfigDefine.ConfigPath_Backup, name), GetBackupFile(path, name));

        /// <summary>Copies a backup from a folder (the USB stick) into the backups.</summary>
        public static bool Import(string name, string path) =>
            Copy(GetBackupFile(path, name), GetBackupFile(ConfigDefine.ConfigPath_Backup, name));

        /// <summary>Removes a backup and the folder it was unpacked to.</summary>
        public static bool Delete(string name)
        {
            try
            {
                File.Delete(GetBackupFile(ConfigDefine.ConfigPath_Backup, name));
                string dir = Path.Combine(ConfigDefine.ConfigPath_Backup, name);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        private static bool Copy(string source, string target)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>The sub folders and the setting files (named without ".config") of a folder.</summary>
        public static List<ConfigFileInfo> LoadDirectory(string path)
        {
            var list = new List<ConfigFileInfo>();
            if (!Directory.Exists(path)) return list;
            list.AddRange(Directory.GetDirectories(path).Select(d => new ConfigFileInfo() { Name = Path.GetFileName(d), Type = ConfigFileType.Folder }));
            list.AddRange(Directory.GetFiles(path, "*" + ConfigDefine.ConfigFileSuffix).Select(f => new ConfigFileInfo() { Name = Path.GetFileNameWithoutExtension(f), Type = ConfigFileType.File }));
            return list;
        }

        /// <summary>The settings of a file; a missing or unreadable file has none.</summary>
        public static List<ConfigFileDetailInfo> LoadFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    return JsonConvert.DeserializeObject<List<ConfigFileDetailInfo>>(File.ReadAllText(path)) ?? new List<ConfigFileDetailInfo>();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new List<ConfigFileDetailInfo>();
        }

        public static bool SaveFile(string path, IEnumerable<ConfigFileDetailInfo> settings)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(settings));
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }
    }
}
