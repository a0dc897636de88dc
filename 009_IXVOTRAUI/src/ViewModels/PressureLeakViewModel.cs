/*
 * The start page of the leak test, listing saved tests nine per page from the database. Browse
 * mode opens a saved test, which can be rerun with its settings. Delete and Export modes instead
 * toggle rows into a selection that survives page flips, and Confirm processes that selection on a
 * worker task behind a cancellable progress dialog. A new test goes through the run settings
 * dialog and then the running dialog, and a successful run reloads the first page.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The leak test's start page: saved tests page by page, a new test (run settings, running,
    /// result, save), and browse, delete or export to the USB stick, as the switch test does.
    /// </summary>
    public class PressureLeakViewModel : WindowViewModelBase
    {
        /// <summary>
        /// The selection is kept by ID outside ItemList because Refresh rebuilds the rows on every
        /// page change; Refresh checks again the rows whose ID is in here.
        /// </summary>
        private readonly List<PressureLeakTestSimpleInfo> _SelectedItems = new List<PressureLeakTestSimpleInfo>();

        private string _Title;
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        public ICommand StartTestCommand { get; private set; }
        public ICommand ItemClickCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand ConfirmCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public ICommand UnselectAllCommand { get; private set; }
        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        private PagingConfig _PagingConfig;
        public PagingConfig PagingConfig { get => _PagingConfig; set => SetProperty(ref _PagingConfig, value); }

        private ObservableCollection<PressureLeakTestSimpleInfo> _ItemList;
        public ObservableCollection<PressureLeakTestSimpleInfo> ItemList { get => _ItemList; set => SetProperty(ref _ItemList, value); }

        /// <summary>
        /// In Browse a tap opens the test, while in Delete or Export a tap toggles the row.
        /// </summary>
        private PressureSwitchOperateMode _OperateMode = PressureSwitchOperateMode.Browse;
        public PressureSwitchOperateMode OperateMode { get => _OperateMode; set => SetProperty(ref _OperateMode, value); }

        private bool _IsSelectedAll;
        public bool IsSelectedAll { get => _IsSelectedAll; set => SetProperty(ref _IsSelectedAll, value); }

        public PressureLeakViewModel()
        {
            StartTestCommand = new RelayCommand(() => ShowRunInfoWindow(new PressureLeakTestInfo()));
            ItemClickCommand = new RelayCommand<PressureLeakTestSimpleInfo>(ItemClick);
            DeleteCommand = new RelayCommand(() => SetMode(PressureSwitchOperateMode.Delete, "Delete"));
            ExportCommand = new RelayCommand(() => SetMode(PressureSwitchOperateMode.Export, "Export"));
            ConfirmCommand = new RelayCommand(Confirm);
            SelectAllCommand = new RelayCommand(() => SetAllCheck(true));
            UnselectAllCommand = new RelayCommand(() => SetAllCheck(false));
            // Wraps around, so going up from page 1 lands on the last page.
            SlideFlipUpCommand = new RelayCommand(() => FlipTo(PagingConfig.PageNumber <= 1 ? PagingConfig.PageCount : PagingConfig.PageNumber - 1));
            SlideFlipDownCommand = new RelayCommand(() => FlipTo(PagingConfig.PageNumber >= PagingConfig.PageCount ? 1 : PagingConfig.PageNumber + 1));
            Title = LanguageHelper.LanguageResource["PressureLeakTest"];
            // Nine rows per page, and every page change goes through FlipTo, which reloads from
            // the database.
            PagingConfig = new PagingConfig(1, 9, FlipTo);
            Refresh();
        }

        private void SetMode(PressureSwitchOperateMode mode, string titleKey)
        {
            Title = LanguageHelper.LanguageResource[titleKey];
            OperateMode = mode;
        }

        private void FlipTo(int pageNumber)
        {
            PagingConfig.PageNumber = pageNumber;
            Refresh();
        }

        /// <summary>
        /// Browsing opens the saved test; in delete or export mode a tap toggles the row.
        /// </summary>
        private void ItemClick(PressureLeakTestSimpleInfo item)
        {
            if (OperateMode == PressureSwitchOperateMode.Browse)
            {
                // A record that is gone or does not parse reloads the list instead of opening.
                var dbInfo = DBPressureLeakTestInfo.GetByID(item.ID);
                var info = dbInfo == null ? null : PressureLeakTestInfo.Parse(dbInfo);
                if (info == null)
                {
                    Refresh();
                    return;
                }
                info.Init();
                ShowTestInfoWindow(info, item.ID);
                return;
            }
            item.IsChecked = !item.IsChecked;
            // Removing by ID before adding keeps each test in the selection at most once.
            _SelectedItems.RemoveAll(t => t.ID == item.ID);
            if (item.IsChecked) _SelectedItems.Add(item);
            // IsSelectedAll reflects only the rows on the current page.
            IsSelectedAll = ItemList.All(t => t.IsChecked);
        }

        public override void GoBack()
        {
            if (OperateMode == PressureSwitchOperateMode.Browse)
            {
                base.GoBack();
                return;
            }
            // Leaving Delete or Export unchecks the current page and drops the whole selection,
            // even on other pages.
            SetAllCheck(false);
            _SelectedItems.Clear();
            SetMode(PressureSwitchOperateMode.Browse, "PressureLeakTest");
        }

        /// <summary>
        /// Exports or deletes the checked tests one by one behind a progress dialog that can
        /// cancel between items.
        /// </summary>
        private void Confirm()
        {
            var lang = LanguageHelper.LanguageResource;
            if (_SelectedItems.Count == 0)
            {
                new InformationDialog(Title, lang["SelectedItemIsEmpty"], true).ShowDialog();
                return;
            }
            string des;
            Action<string> operateAction;
            if (OperateMode == PressureSwitchOperateMode.Export)
            {
                // The drive is checked, and its path read, when Confirm is pressed; the closure
                // keeps that path.
                if (!SystemStatusManager.Instance.UDiskIsOnline)
                {
                    new InformationDialog(lang["Export"], lang["UDiskDoesNotExist"], true).ShowDialog();
                    return;
                }
                string path = SystemStatusManager.Instance.UDiskDrive;
                des = lang["Exporting"];
                operateAction = id => PressureLeakTestInfo.Export(id, path);
            }
            else
            {
                des = lang["Deleting"];
                operateAction = id =>
                {
                    DBPressureLeakTestSimpleInfo.Delete(id);
                    DBPressureLeakTestInfo.Delete(id);
                    // Removes the summary row, the stored test and its points table, whose name
                    // uses the id without hyphens.
                    DBPressureLeakTestPointData.Delete(id.Replace("-", ""));
                };
            }
            // Copies the selection so the worker's list is fixed while it runs.
            var items = _SelectedItems.ToList();
            var dialog = new ProgressDialog(Title, des, items.Count);
            var cancellation = new CancellationTokenSource();
            var task = Task.Run(() =>
            {
                // Cancellation is checked between items, so an item that has already started
                // finishes.
                for (int i = 0; i < items.Count && !cancellation.IsCancellationRequested; i++)
                {
                    // Invoke is synchronous, so the shared loop variable i still holds this
                    // iteration's value while the dialog updates.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dialog.CurrentNumber = i + 1;
                        dialog.Name = items[i].Name;
                    });
                    operateAction(items[i].ID);
                }
                if (!cancellation.IsCancellationRequested)
                {
                    // The dialog is marked complete only when all items ran without cancellation.
                    Application.Current.Dispatcher.Invoke(dialog.SetCompleted);
                }
            });
            // A false result means the user cancelled, and the worker stops before its next item.
            var ret = dialog.ShowDialog();
            if (ret == false) cancellation.Cancel();
            // The frame keeps the dispatcher pumping until the task ends. A plain task.Wait() on
            // this thread would block the worker's Dispatcher.Invoke calls forever.
            var frame = new DispatcherFrame();
            task.ContinueWith(_ => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            // The task has already ended here; Wait rethrows any exception from the work as an
            // AggregateException.
            task.Wait();
            // Only Delete clears the selection and reloads; Export keeps the mode and the checked
            // rows.
            if (OperateMode == PressureSwitchOperateMode.Delete)
            {
                _SelectedItems.Clear();
                Refresh();
            }
        }

        private void SetAllCheck(bool isChecked)
        {
            foreach (var item in ItemList)
            {
                item.IsChecked = isChecked;
                _SelectedItems.RemoveAll(t => t.ID == item.ID);
                if (isChecked) _SelectedItems.Add(item);
            }
            IsSelectedAll = isChecked;
        }

        private void Refresh()
        {
            int total = DBPressureLeakTestSimpleInfo.GetCount();
            // Rounds up, with at least one page: 19 tests give 3 pages and 0 tests give 1.
            PagingConfig.PageCount = Math.Max(1, (int)Math.Ceiling((double)total / PagingConfig.ItemsCountPerPage));
            // Clamps the page after deletions shrink the count, so 3 pages falling to 2 while on
            // page 3 moves to page 2.
            if (PagingConfig.PageNumber > PagingConfig.PageCount) PagingConfig.PageNumber = PagingConfig.PageCount;
            var list = new ObservableCollection<PressureLeakTestSimpleInfo>();
            // The page index passed is zero-based.
            var dbInfos = total == 0 ? null : DBPressureLeakTestSimpleInfo.Get(PagingConfig.PageNumber - 1, PagingConfig.ItemsCountPerPage);
            foreach (var dbInfo in dbInfos ?? new List<DBPressureLeakTestSimpleInfo>())
            {
                var info = PressureLeakTestSimpleInfo.Parse(dbInfo);
                if (info == null) continue;
                // In Browse no row shows as checked, even when the selection is not empty.
                info.IsChecked = OperateMode != PressureSwitchOperateMode.Browse && _SelectedItems.Any(t => t.ID == info.ID);
                list.Add(info);
            }
            ItemList = list;
        }

        private void ShowTestInfoWindow(PressureLeakTestInfo testInfo, string id)
        {
            var view = new PressureLeakTestInfoWindow(new PressureLeakTestInfoViewModel(testInfo, id));
            if (view.ShowDialog() == true)
            {
                // The rerun uses a fresh test info with the same RunInfo and SaveInfo instances
                // and no results.
                ShowRunInfoWindow(new PressureLeakTestInfo() { RunInfo = testInfo.RunInfo, SaveInfo = testInfo.SaveInfo });
            }
        }

        private void ShowRunInfoWindow(PressureLeakTestInfo testInfo)
        {
            var view = new PressureLeakRunInfoWindow(new PressureLeakRunInfoViewModel(testInfo));
            if (view.ShowDialog() == true)
            {
                // The test runs only when the run settings dialog is confirmed.
                var running = new PressureLeakRunningWindow(new PressureLeakRunningViewModel(testInfo));
                if (running.ShowDialog() == true)
                {
                    // After a successful run the list goes back to page 1.
                    PagingConfig.PageNumber = 1;
                    Refresh();
                }
            }
        }
    }
}
