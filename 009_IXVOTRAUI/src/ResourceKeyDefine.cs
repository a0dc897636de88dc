namespace IXVOTRA.UI
{
    /// <summary>
    /// Names of the language resource keys the configuration screens look up (through nameof).
    /// </summary>
    public enum ResourceKeyDefine
    {
        Backup, BackupConfigComplete, BackupConfigFailed, BackupRestore, ConfigName, CurrentConfig, Delete, Deleting, Export, Exporting, Failed, FileExistTip, FileNumberIsFull, FilesNotExits, Import, Importing, IsRestoreConfig, LastConfig, Name, NameAlreadyExists, NameContainsInvalidCharacters, Restore, RestoreConfigFailed, Save, SelectedItemIsEmpty, Tip, TooManyItemsSelected, UDiskDoesNotExist
    }
}
