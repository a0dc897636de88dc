/*
 * Searches removable drives for .mpcupdate upgrade packages and shows them as a paged,
 * newest-first list; any one can be opened in the decompression window. The constructor wires the
 * commands and paging, then runs FindUpgradeFile on the thread pool while IsSearchingPackage stays
 * true. The scan builds one firmware item per matching file and sorts by LastWriteTime. If any
 * were found, it hands them to RefreshData, which fills AllDatas, works out the page count and
 * slices the current page into ShowDatas. Page changes from the pager or the flip commands go
 * through RefreshShowDataList, which does nothing while IsHavePackage is false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.DataCenter;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Xmas12.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class SelectUpgradeFileViewModel : WindowViewModelBase
    {
        public const string _LanguagePackageMark = "LANG";
        public const string _FirmwarePackageMark = "FIRMWARE";
        private const string _MBFormat = "{0}MB";
        /// <summary>
        /// Matched against the bare file name. .NET regex is case-sensitive by default, so only the
        /// lower-case extension passes, even though the directory search already filtered by it.
        /// </summary>
        private string _UpgradePackageNameFormat = @"(.*)(\.mpcupdate)$";
        private const string _VersionFormat = "{0}.{1}.{2}.{3}";
        private const string _PackageNameFormat = "{0}({1})";

        /// <summary>
        /// Result of the latest scan, rebuilt from empty on each FindUpgradeFile call.
        /// </summary>
        private List<SelectUpgradeFileListItem> _UpgradePackageList;

        public SelectUpgradeFileViewModel()
        {
            SelectUpgradePackageCommand = new RelayCommand<SelectUpgradeFileListItem>(SelectUpgradePackage);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);
            IsSearchingPackage = true;

            // The pager callback receives the chosen page index, stores it as PageNumber and
            // redraws that page.
            PagingConfig = new PagingConfig(1, 9, (pageIndex) =>
            {
                this.PagingConfig.PageNumber = pageIndex;
                RefreshShowDataList();
            });

            // Scanning runs off the UI thread, so the constructor returns before any drive is
            // read.
            Task.Run(() =>
            {
                FindUpgradeFile();
            });
        }

        private void RefreshData(List<SelectUpgradeFileListItem> fileList)
        {
            AllDatas = new ObservableCollection<SelectUpgradeFileListItem>(fileList);
            // Page count rounds up, so 20 items at 9 per page give 3 pages; a page number beyond
            // the new count is pulled back to the last page.
            this.PagingConfig.PageCount = (int)Math.Ceiling((double)AllDatas.Count / (double)PagingConfig.ItemsCountPerPage);
            if (this.PagingConfig.PageNumber > this.PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber = this.PagingConfig.PageCount;
            }
            RefreshShowDataList();
        }

        private void RefreshShowDataList()
        {
            if (!this.IsHavePackage)
                return;

            List<SelectUpgradeFileListItem> showDataList = new List<SelectUpgradeFileListItem>();
            // Pages are 1-based; page 2 at 9 per page covers indexes 9 through 17, and a short
            // last page simply yields fewer items.
            int startIndex = (this.PagingConfig.PageNumber - 1) * this.PagingConfig.ItemsCountPerPage;
            int endIndex = this.PagingConfig.PageNumber * this.PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < this.AllDatas.Count; i++)
            {
                if (i >= startIndex && i < endIndex)
                {
                    showDataList.Add(this.AllDatas[i]);
                }
            }
            this.ShowDatas = new ObservableCollection<SelectUpgradeFileListItem>(showDataList);
        }

        private void SlideFlipUp()
        {
            // Flipping up from the first page wraps to the last one.
            if (PagingConfig.PageNumber == 1)
            {
                this.PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowDataList();
            }
            else if (this.PagingConfig.PageNumber > 1)
            {
                this.PagingConfig.PageNumber -= 1;
                RefreshShowDataList();
            }
        }
        private void SlideFlipDown()
        {
            // Flipping down from the last page wraps to the first; with a single page both flips
            // stay on page 1.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber = 1;
                RefreshShowDataList();
            }
            else if (this.PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                this.PagingConfig.PageNumber += 1;
                RefreshShowDataList();
            }
        }

        public void FindUpgradeFile()
        {
            _UpgradePackageList = new List<SelectUpgradeFileListItem>();
            List<string> uPathList = SystemAPI.GetUDisks();
            uPathList.OrderBy(o => o);

            for (int i = 0; i < uPathList.Count; i++)
            {
                if (!string.IsNullOrEmpty(uPathList[i]))
                {
                    // Items already added from a drive before an IOException stay in the list, and
                    // the scan continues with the next path.
                    try
                    {
                    // Only the top level of each drive is searched, not subfolders.
                    string[] files = Directory.GetFiles(uPathList[i], "*.mpcupdate", SearchOption.TopDirectoryOnly);
                    Regex rePackageName = new Regex(_UpgradePackageNameFormat);
                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        if (rePackageName.IsMatch(fileName))
                        {
                            FileInfo fileInfo = new FileInfo(file);

                            // Bytes are divided by 1048576 and rounded to two decimals, so
                            // 1,500,000 bytes gives 1.43MB.
                            string size = string.Format(_MBFormat, Math.Round((decimal)fileInfo.Length / (1048576), 2).ToString());
                            
                            var item = new SelectUpgradeFileListItem()
                            {
                                LastWriteTime = fileInfo.LastWriteTime,
                                Size = size,
                                PackagePath = file
                             };

                            var strings = LanguageHelper.LanguageResource;

                            // Replace removes every occurrence of both texts; for example,
                            // MPC.FIRMWARE.1.2.3.4.mpcupdate becomes 1.2.3.4.
                            item.Version= fileName.Replace(".mpcupdate","").Replace("MPC.FIRMWARE.","");
                            item.PackageTypeName = strings["Firmware"];
                            item.PackageName = string.Format(_PackageNameFormat,fileName, strings["Firmware"]);
                            item.PackageType = UpgradePackageType.Firmware;
                           
                            _UpgradePackageList.Add(item);
                        }

                    }
                    }
                    catch (IOException)
                    {
                        // A drive that is not ready or was removed is skipped.
                    }
                }
            }

            // LINQ ordering is stable, so files with equal write times keep their scan order.
            _UpgradePackageList = _UpgradePackageList.OrderByDescending(p=>p.LastWriteTime).ToList();

            // The searching flag is cleared before IsHavePackage is set, whether or not anything
            // was found.
            IsSearchingPackage = false;

            if (_UpgradePackageList.Count > 0)
            {
                IsHavePackage = true;
                RefreshData(_UpgradePackageList);
            }
            else
            {
                IsHavePackage = false;
            };
        }

        private void SelectUpgradePackage(SelectUpgradeFileListItem obj)
        {
            // Opens the decompression window for the chosen item and blocks until it closes.
            DecompressionWindow version = new DecompressionWindow(obj);
            version.ShowDialog();
        }

        private bool CheckVersion(int majorVersion, int minorVersion, int buildVersion, int revisionVersion)
        {
            var productInfo = SystemAPI.GetProductInfo();
            var hwVersion = productInfo.Host.FirmwareVersion.Split('.');
            for (int i = 0; i < hwVersion.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        // When a part does not parse, TryParse leaves the out value 0, so the else
                        // branch compares against 0.
                        if (int.TryParse(hwVersion[i], out int major) && majorVersion > major)
                            return true;
                        else if (majorVersion < major)
                            return false;
                        break;
                    case 1:
                        if (int.TryParse(hwVersion[i], out int minor) && minorVersion > minor)
                            return true;
                        else if (minorVersion < minor)
                            return false;
                        break;
                    case 2:
                        if (int.TryParse(hwVersion[i], out int build) && buildVersion > build)
                            return true;
                        else if (buildVersion < build)
                            return false;
                        break;
                    case 3:
                        // Only the last part accepts equality, which is what lets an identical
                        // version return true; a host version with fewer than four parts that
                        // matches fully falls through to false.
                        if (int.TryParse(hwVersion[i], out int revision) && revisionVersion >= revision)
                            return true;
                        break;
                }
            }
            return false;
        }

        #region 属性

        #region IsHavePackage

        private bool _IsHavePackage;
        public bool IsHavePackage
        {
            get { return _IsHavePackage; }
            set { SetProperty(ref _IsHavePackage, value); }
        }

        #endregion

        #region IsSearchingPackage

        private bool _IsSearchingPackage;
        public bool IsSearchingPackage
        {
            get { return _IsSearchingPackage; }
            set { this.SetProperty(ref _IsSearchingPackage, value); }
        }

        #endregion

        #region AllDatas
        private ObservableCollection<SelectUpgradeFileListItem> _AllDatas;

        public ObservableCollection<SelectUpgradeFileListItem> AllDatas
        {
            get { return _AllDatas; }
            set { SetProperty(ref _AllDatas, value); }
        }
        #endregion

        #region ShowDatas
        private ObservableCollection<SelectUpgradeFileListItem> _ShowDatas;

        public ObservableCollection<SelectUpgradeFileListItem> ShowDatas
        {
            get { return _ShowDatas; }
            set { SetProperty(ref _ShowDatas, value); }
        }
        #endregion

        #region PagingConfig
        private PagingConfig _PagingConfig;

        public PagingConfig PagingConfig
        {
            get { return _PagingConfig; }
            set { SetProperty(ref _PagingConfig, value); }
        }
        #endregion
        #endregion

        #region 命令
        public ICommand SelectUpgradePackageCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        #endregion
    }
}
