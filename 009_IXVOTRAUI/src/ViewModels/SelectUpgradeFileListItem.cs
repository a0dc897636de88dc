/*
 * Bindable description of one upgrade package found on removable storage, shown as a row in the
 * package list. SelectUpgradeFileViewModel fills it while scanning, sorts the list by
 * LastWriteTime and passes the chosen item to the decompression window. Every property raises
 * change notification through SetProperty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class SelectUpgradeFileListItem : ObservableObject
    {
        #region 属性
        #region MajorVersion
        /// <summary>
        /// Numeric version parts; items created by SelectUpgradeFileViewModel.FindUpgradeFile keep
        /// the default 0 here and carry their version as text in Version.
        /// </summary>
        private int _MajorVersion;

        public int MajorVersion
        {
            get { return _MajorVersion; }
            set { SetProperty(ref _MajorVersion, value); }
        }
        #endregion

        #region MinorVersion
        private int _MinorVersion;

        public int MinorVersion
        {
            get { return _MinorVersion; }
            set { SetProperty(ref _MinorVersion, value); }
        }
        #endregion

        #region BuildVersion
        private int _BuildVersion;

        public int BuildVersion
        {
            get { return _BuildVersion; }
            set { SetProperty(ref _BuildVersion, value); }
        }
        #endregion

        #region RevisionVersion
        private int _RevisionVersion;

        public int RevisionVersion
        {
            get { return _RevisionVersion; }
            set { SetProperty(ref _RevisionVersion, value); }
        }
        #endregion

        #region LastWriteTime
        /// <summary>
        /// File modification time, used to order the list newest first.
        /// </summary>
        private DateTime _LastWriteTime;

        public DateTime LastWriteTime
        {
            get { return _LastWriteTime; }
            set { SetProperty(ref _LastWriteTime, value); }
        }
        #endregion

        #region Size
        /// <summary>
        /// Size text in megabytes with up to two decimals, for example 1.43MB.
        /// </summary>
        private string _Size;

        public string Size
        {
            get { return _Size; }
            set { SetProperty(ref _Size, value); }
        }
        #endregion

        #region Version
        /// <summary>
        /// File name with the .mpcupdate extension and the MPC.FIRMWARE. text removed.
        /// </summary>
        private string _Version;

        public string Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value); }
        }
        #endregion

        #region PackageName
        /// <summary>
        /// File name followed by the localized package type in parentheses.
        /// </summary>
        private string _PackageName;

        public string PackageName
        {
            get { return _PackageName; }
            set { SetProperty(ref _PackageName, value); }
        }
        #endregion

        #region PackageTypeName
        private string _PackageTypeName;

        public string PackageTypeName
        {
            get { return _PackageTypeName; }
            set { SetProperty(ref _PackageTypeName, value); }
        }
        #endregion

        #region PackagePath
        /// <summary>
        /// Full path of the package file on the drive.
        /// </summary>
        private string _PackagePath;

        public string PackagePath
        {
            get { return _PackagePath; }
            set { SetProperty(ref _PackagePath, value); }
        }
        #endregion

        #region PackageType
        /// <summary>
        /// Set to Firmware for every package the scan finds.
        /// </summary>
        private UpgradePackageType _PackageType;

        public UpgradePackageType PackageType
        {
            get { return _PackageType; }
            set { SetProperty(ref _PackageType, value); }
        }
        #endregion

        #endregion
    }
}
