/*
 * Moves settings folders between the current configuration, zip backups and the Last snapshot.
 * Backup stages the chosen Mfr and User parts in a temp folder and zips them. Restore unpacks a
 * backup beside its zip and copies its parts over the current ones. Reset and Restore first copy
 * the whole current tree into Last, while RestoreFormLast copies back from Last without taking a
 * new snapshot. When reload is true, Reload runs after the lock is released: it reloads the
 * product and user settings, then calls Reloaded.
 */
using ZipFile = System.IO.Compression.ZipFile;
using Xmas12.Log;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// Backups of the current settings: each is a zip named &lt;name&gt;.MPCConfig in the backup folder
    /// holding the Mfr and/or User folders. Before a restore or reset the current settings are
    /// copied to the Last folder, so RestoreFormLast can undo it. Only the factory role includes Mfr.
    /// </summary>
    public static class ConfigBackupHelper
    {
        /// <summary>
        /// Taken by Backup, UnZip, Reset and RestoreFrom, so no two of them touch the temp, backup,
        /// Last or current folders at the same time.
        /// </summary>
        private static readonly object _Lock = new object();

        public static bool Backup(string name, bool includeMfr, bool includeUser, bool overwrite)
        {
            // Empty or whitespace names, and names holding a character not allowed in a file name
            // (such as a path separator), return false before any file is touched.
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            var zipFile = GetBackupFile(name);
            lock (_Lock)
            {
                // An existing backup of that name is kept unless overwrite is true; in that case
                // nothing is changed and the result is false.
                if (File.Exists(zipFile) && !overwrite)
                    return false;
                var temp = Path.Combine(ConfigDefine.ConfigPath, ConfigDefine.Config_Directory_Temp);
                try
                {
                    // Clears anything left in the temp folder by an earlier run, so the zip holds
                    // only the parts copied now.
                    DeleteDirectory(temp);
                    // A requested part missing from current is skipped. If neither part is copied,
                    // temp does not exist, CreateFromDirectory throws, and the catch returns
                    // false.
                    CopyParts(ConfigDefine.ConfigPath_Current, temp, includeMfr, includeUser);
                    Directory.CreateDirectory(ConfigDefine.ConfigPath_Backup);
                    // CreateFromDirectory throws when the zip already exists, so an overwritten
                    // backup must be deleted first; deleting a missing file does not throw.
                    File.Delete(zipFile);
                    ZipFile.CreateFromDirectory(temp, zipFile);
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return false;
                }
                finally
                {
                    // Runs on both success and failure, so the staging folder never outlives the
                    // call.
                    DeleteDirectory(temp);
                }
            }
        }

        /// <summary>Unpacks a backup beside it (a folder of its name) so its files can be browsed.</summary>
        public static bool UnZip(string name)
        {
            var zipFile = GetBackupFile(name);
            // A missing backup returns false without taking the lock.
            if (!File.Exists(zipFile))
                return false;
            lock (_Lock)
            {
                try
                {
                    var dir = Path.Combine(ConfigDefine.ConfigPath_Backup, name);
                    // Removes any earlier unpack first, so the folder matches this zip and
                    // extraction does not collide with existing files.
                    DeleteDirectory(dir);
                    ZipFile.ExtractToDirectory(zipFile, dir);
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return false;
                }
            }
        }

        public static bool Restore(string name, bool includeMfr, bool includeUser, bool reload)
        {
            if (!UnZip(name))
                return false;
            // Passes saveLast true, so the settings being replaced go to Last first. The unpacked
            // folder stays beside the zip.
            return RestoreFrom(Path.Combine(ConfigDefine.ConfigPath_Backup, name), includeMfr, includeUser, reload, true);
        }

        public static bool RestoreFormLast(bool includeMfr, bool includeUser, bool reload)
        {
            if (!Directory.Exists(ConfigDefine.ConfigPath_Last))
                return false;
            // saveLast is false because SaveLast would delete Last, the very source being
            // restored, before the copy.
            return RestoreFrom(ConfigDefine.ConfigPath_Last, includeMfr, includeUser, reload, false);
        }

        /// <summary>Factory reset: drops the user's own settings (and the Mfr ones when asked), so the defaults apply again.</summary>
        public static bool Reset(bool includeMfr, bool reload)
        {
            lock (_Lock)
            {
                try
                {
                    // Snapshots the settings before anything is deleted, so RestoreFormLast can
                    // bring them back.
                    SaveLast();
                    DeleteDirectory(ConfigDefine.ConfigPath_Current_User_Custom);
                    if (includeMfr)
                        DeleteDirectory(ConfigDefine.ConfigPath_Current_Mfr);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return false;
                }
            }
            // Reload runs only after a successful reset and outside the lock; a failure returns
            // false without reloading.
            if (reload)
                Reload();
            return true;
        }

        private static bool RestoreFrom(string source, bool includeMfr, bool includeUser, bool reload, bool saveLast)
        {
            lock (_Lock)
            {
                try
                {
                    if (saveLast)
                        SaveLast();
                    // A current part is cleared only when the source has that part, so a backup
                    // with no User folder leaves the current User settings alone even when
                    // includeUser is true. Without this delete, files missing from the source
                    // would survive the copy.
                    if (includeUser && Directory.Exists(Path.Combine(source, ConfigDefine.Config_Directory_User)))
                        DeleteDirectory(Path.Combine(ConfigDefine.ConfigPath_Current, ConfigDefine.Config_Directory_User));
                    if (includeMfr && Directory.Exists(Path.Combine(source, ConfigDefine.Config_Directory_Mfr)))
                        DeleteDirectory(ConfigDefine.ConfigPath_Current_Mfr);
                    CopyParts(source, ConfigDefine.ConfigPath_Current, includeMfr, includeUser);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return false;
                }
            }
            if (reload)
                Reload();
            return true;
        }

        private static void SaveLast()
        {
            // Last holds only the newest snapshot, and it is the whole current tree, not just the
            // Mfr and User parts.
            DeleteDirectory(ConfigDefine.ConfigPath_Last);
            CopyDirectory(ConfigDefine.ConfigPath_Current, ConfigDefine.ConfigPath_Last);
        }

        /// <summary>Applies the reloaded settings to the running program (MPC.BLL sets it).</summary>
        public static Action Reloaded { get; set; }

        private static void Reload()
        {
            // Product settings load first, then user settings, then the callback, so the callback
            // sees both. A null Reloaded is skipped.
            MfrConfigManager.LoadProduct();
            UserConfigManager.LoadUser();
            Reloaded?.Invoke();
        }

        /// <summary>
        /// For the name "daily", this is the backup folder combined with "daily" followed by
        /// ConfigBackupSuffix.
        /// </summary>
        private static string GetBackupFile(string name) => Path.Combine(ConfigDefine.ConfigPath_Backup, name + ConfigDefine.ConfigBackupSuffix);

        private static void CopyParts(string sourceRoot, string targetRoot, bool includeMfr, bool includeUser)
        {
            if (includeMfr)
                CopyDirectory(Path.Combine(sourceRoot, ConfigDefine.Config_Directory_Mfr), Path.Combine(targetRoot, ConfigDefine.Config_Directory_Mfr));
            if (includeUser)
                CopyDirectory(Path.Combine(sourceRoot, ConfigDefine.Config_Directory_User), Path.Combine(targetRoot, ConfigDefine.Config_Directory_User));
        }

        private static void CopyDirectory(string source, string target)
        {
            if (!Directory.Exists(source))
                return;
            // Creates every subfolder first, including empty ones, so each File.Copy below has its
            // target folder; the next line covers a source that has no subfolders.
            foreach (var dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Path.Combine(target, Path.GetRelativePath(source, dir)));
            Directory.CreateDirectory(target);
            // Files with the same name are overwritten. Files that exist only in the target are
            // kept, which is why RestoreFrom clears a part before copying into it.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(target, Path.GetRelativePath(source, file)), true);
        }

        private static void DeleteDirectory(string dir)
        {
            // Deletes recursively, and does nothing when the folder is missing, so callers can
            // clear a folder without checking it first.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }
    }
}
