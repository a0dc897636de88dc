/*
 * Lists saved pressure switch test summaries one page at a time and switches between browse,
 * delete and export modes. In browse mode, clicking an item loads the full test record and opens a
 * chain of dialogs: test info, then run settings, then the running window. In delete or export
 * mode, clicks toggle check marks, which are tracked by ID in _SelectedItems across pages. Confirm
 * runs the chosen operation on each selected ID in a background task, while a progress dialog is
 * shown. Refresh takes the record count from the database, recomputes the page count, clamps the
 * current page, reloads that page and restores check marks.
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
    public class PressureSwitchViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Selections from every page visited. Refresh builds new item objects each time, so
        /// entries are matched by ID, not by reference. The list is emptied by ClearSelectedItem,
        /// by the delete finish action, and by Refresh when the table is empty.
        /// </summary>
        private List<PressureSwitchTestSimpleInfo> _SelectedItems = new List<PressureSwitchTestSimpleInfo>();

        private string _Title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        /// <summary>
        /// 开始测试
        /// </summary>
        public ICommand StartTestCommand { get; private set; }

        /// <summary>
        /// 项点击
        /// </summary>
        public ICommand ItemClickCommand { get; private set; }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// 导出
        /// </summary>
        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand ConfirmCommand { get; private set; }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand SelectAllCommand { get; private set; }

        /// <summary>
        /// 反选
        /// </summary>
        public ICommand UnselectAllCommand { get; private set; }

        /// <summary>
        /// 上翻页
        /// </summary>
        public ICommand SlideFlipUpCommand { get; private set; }

        /// <summary>
        /// 下翻页
        /// </summary>
        public ICommand SlideFlipDownCommand { get; private set; }

        private PagingConfig _PagingConfig;
        /// <summary>
        /// 分页属性
        /// </summary>
        public PagingConfig PagingConfig { get => _PagingConfig; set => SetProperty(ref _PagingConfig, value); }

        /// <summary>
        /// Set by Refresh whenever it computes a page count above 3, and set to false when the
        /// table is empty.
        /// </summary>
        private bool _IsGreater3Pages = false;
        /// <summary>
        /// 当前页数是否大于3页
        /// </summary>
        public bool IsGreater3Pages
        {
            get
            {
                return _IsGreater3Pages;
            }
            set
            {
                SetProperty(ref _IsGreater3Pages, value);
            }
        }

        private ObservableCollection<PressureSwitchTestSimpleInfo> _ItemList;
        /// <summary>
        /// 显示的项集合
        /// </summary>
        public ObservableCollection<PressureSwitchTestSimpleInfo> ItemList { get => _ItemList; set => SetProperty(ref _ItemList, value); }

        private PressureSwitchOperateMode _PressureSwitchOperateMode = PressureSwitchOperateMode.Browse;
        /// <summary>
        /// 操作模式
        /// </summary>
        public PressureSwitchOperateMode PressureSwitchOperateMode { get => _PressureSwitchOperateMode; set => SetProperty(ref _PressureSwitchOperateMode, value); }

        private bool _IsSelectedAll = false;
        /// <summary>
        /// 是否选择了全部的
        /// </summary>
        public bool IsSelectedAll { get => _IsSelectedAll; set => SetProperty(ref _IsSelectedAll, value); }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PressureSwitchViewModel()
        {
            StartTestCommand = new RelayCommand(StartTest);
            ItemClickCommand = new RelayCommand<PressureSwitchTestSimpleInfo>(ItemClick);
            DeleteCommand = new RelayCommand(Delete);
            ExportCommand = new RelayCommand(Export);
            ConfirmCommand = new RelayCommand(Confirm);
            SelectAllCommand = new RelayCommand(SelectAll);
            UnselectAllCommand = new RelayCommand(UnselectAll);
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);

            Title = LanguageHelper.LanguageResource["PressureSwitchTest"];
            // Unlike the test-info dialog, choosing a page here also reloads the list.
            PagingConfig = new PagingConfig(1, 9, (pageNumber) =>
            {
                PagingConfig.PageNumber = pageNumber;
                Refresh();
            });
            // Loads the first page as soon as the view model is built.
            Refresh();
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        private void StartTest()
        {
            var info = new PressureSwitchTestInfo();
            ShowRunInfoWindow(info);
        }

        /// <summary>
        /// 点击某一项
        /// </summary>
        /// <param name="pressureSwitchTestSimpleInfo"></param>
        private void ItemClick(PressureSwitchTestSimpleInfo pressureSwitchTestSimpleInfo)
        {
            // Browse mode reloads the full record by ID. If the record is gone, the list is
            // refreshed instead of opening a window.
            if (this.PressureSwitchOperateMode == PressureSwitchOperateMode.Browse)
            {
                var dBInfo = DBPressureSwitchTestInfo.GetByID(pressureSwitchTestSimpleInfo.ID);
                if (dBInfo == null)
                {
                    Refresh();
                    return;
                }

                var info = PressureSwitchTestInfo.Parse(dBInfo);
                // A record that fails to parse is ignored with no message.
                if (info == null)
                {
                    return;
                }
                info.Init();
                ShowTestInfoWindow(info);
            }
            else
            {
                // Unchecking an item always clears IsSelectedAll.
                if (pressureSwitchTestSimpleInfo.IsChecked)
                {
                    pressureSwitchTestSimpleInfo.IsChecked = false;
                    var t = _SelectedItems.FirstOrDefault(t => t.ID == pressureSwitchTestSimpleInfo.ID);
                    if (t != null)
                    {
                        _SelectedItems.Remove(t);
                    }

                    SetSelectedAll(false);
                }
                else
                {
                    pressureSwitchTestSimpleInfo.IsChecked = true;
                    _SelectedItems.Add(pressureSwitchTestSimpleInfo);

                    // Select-all is set only when every item on the current page is checked. It
                    // reflects the visible page, not the whole table.
                    var allSelected = true;
                    foreach (var item in ItemList)
                    {
                        if (!item.IsChecked)
                        {
                            allSelected = false;
                            break;
                        }
                    }
                    if (allSelected)
                    {
                        SetSelectedAll(true);
                    }
                }
            }
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        public override void GoBack()
        {
            // In delete or export mode, going back does not leave the view. It clears the
            // selection, restores the title and returns to browse mode.
            if (this.PressureSwitchOperateMode == PressureSwitchOperateMode.Browse)
            {
                base.GoBack();
                return;
            }

            ClearSelectedItem();
            Title = LanguageHelper.LanguageResource["PressureSwitchTest"];
            this.PressureSwitchOperateMode = PressureSwitchOperateMode.Browse;
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            // Delete and Export only change the title and mode. The work itself happens in
            // Confirm.
            Title = LanguageHelper.LanguageResource["Delete"];
            this.PressureSwitchOperateMode = PressureSwitchOperateMode.Delete;
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            Title = LanguageHelper.LanguageResource["Export"];
            this.PressureSwitchOperateMode = PressureSwitchOperateMode.Export;
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void Confirm()
        {
            var lang = LanguageHelper.LanguageResource;
            // An empty selection only shows a tip, using the current mode's title.
            if (_SelectedItems.Count == 0)
            {
                var view = new InformationDialog(Title, lang["SelectedItemIsEmpty"].ToString(), true);
                view.ShowDialog();
                return;
            }

            var des = string.Empty;
            Action<string> operateAction = null;
            Action finshAction = null;
            if (this.PressureSwitchOperateMode == PressureSwitchOperateMode.Export)
            {
                // Export needs the USB drive to be online. Its drive path is read once here,
                // before the loop, and used for every ID.
                if (!SystemStatusManager.Instance.UDiskIsOnline)
                {
                    var view = new InformationDialog(lang["Export"].ToString(), lang["UDiskDoesNotExist"].ToString(), true);
                    view.ShowDialog();
                    return;
                }

                var path = SystemStatusManager.Instance.UDiskDrive;
                des = lang["Exporting"].ToString();
                operateAction = (id) =>
                {
                    PressureSwitchTestInfo.Export(id, path);
                };
                // Export has no finish step, so the selection and list stay as they are
                // afterwards.
                finshAction = () => { };
            }
            else if (this.PressureSwitchOperateMode == PressureSwitchOperateMode.Delete)
            {
                des = lang["Deleting"].ToString();
                operateAction = (id) =>
                {
                    // Exceptions are swallowed so that one failed ID does not stop the loop. The
                    // summary row is deleted before the full test row.
                    try
                    {
                        DBPressureSwitchTestSimpleInfo.Delete(id);

                        DBPressureSwitchTestInfo.Delete(id);
                    }
                    catch { }
                };
                // After deleting, the selection is cleared and the list reloaded. Refresh also
                // clamps the page if there are now fewer pages.
                finshAction = () =>
                {
                    _SelectedItems.Clear();
                    Refresh();
                };
            }


            var dialog = new ProgressDialog(Title, des, _SelectedItems.Count);
            var cancellationTokenSource = new CancellationTokenSource();
            // The loop runs off the UI thread, and dialog updates go through Dispatcher.Invoke.
            // Invoke is synchronous, so the lambda reads i before the loop moves on. Cancellation
            // is checked only after each item, so the item in progress always finishes.
            var task = new Task(() =>
            {
                for (var i = 0; i < _SelectedItems.Count; i++)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        dialog.CurrentNumber = i + 1;
                        dialog.Name = _SelectedItems[i].Name;
                    }));

                    operateAction?.Invoke(_SelectedItems[i].ID);

                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                }

                // When cancelled, SetCompleted is not called.
                if (cancellationTokenSource.IsCancellationRequested) return;
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    dialog.SetCompleted();
                }));
            }, cancellationTokenSource.Token);
            // The task starts before ShowDialog, which blocks the UI thread until the progress
            // dialog closes.
            task.Start();
            var ret = dialog.ShowDialog();
            // A null dialog result returns at once, without waiting for the task or running the
            // finish action.
            if (!ret.HasValue) return;

            // A false result asks the loop to stop after the item it is on.
            if (!ret.Value) cancellationTokenSource.Cancel();
            // Calling task.Wait directly on the UI thread could deadlock, because the task calls
            // Dispatcher.Invoke. PushFrame keeps messages pumping until the continuation ends the
            // frame, so the Wait that follows returns at once.
            var frame = new DispatcherFrame();
            task.ContinueWith(_ => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            task.Wait();
            // Runs on the UI thread after the task has ended, whether it finished or was
            // cancelled.
            finshAction?.Invoke();
        }

        private void SelectAll()
        {
            SetAllCheck(true);
        }

        private void UnselectAll()
        {
            SetAllCheck(false);
        }

        /// <summary>
        /// Affects only the items on the current page. Checking adds an item unless its ID is
        /// already selected, and unchecking removes the entry with that ID, so selections on other
        /// pages are kept.
        /// </summary>
        private void SetAllCheck(bool isChecked)
        {
            foreach (var item in ItemList)
            {
                item.IsChecked = isChecked;
                if (isChecked)
                {
                    if (!_SelectedItems.Any(t => t.ID == item.ID))
                    {
                        _SelectedItems.Add(item);
                    }
                }
                else
                {
                    var t = _SelectedItems.FirstOrDefault(t => t.ID == item.ID);
                    if (t != null)
                    {
                        _SelectedItems.Remove(t);
                    }
                }
            }
            SetSelectedAll(isChecked);
        }

        /// <summary>
        /// 清空已选择的项
        /// </summary>
        private void ClearSelectedItem()
        {
            // Items on other pages are not touched here. They come back unchecked because
            // _SelectedItems is emptied.
            foreach (var item in ItemList)
            {
                item.IsChecked = false;
            }
            _SelectedItems.Clear();
            SetSelectedAll(false);
        }

        private void SetSelectedAll(bool isSelectedAll)
        {
            IsSelectedAll = isSelectedAll;
        }

        /// <summary>
        /// 上翻页
        /// </summary>
        private void SlideFlipUp()
        {
            // Going up from page 1 wraps to the last page and reloads. Every page change here
            // calls Refresh.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                Refresh();
            }
            else if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber -= 1;
                Refresh();
            }
        }

        /// <summary>
        /// 下翻页
        /// </summary>
        private void SlideFlipDown()
        {
            // Going down from the last page wraps to page 1. With 3 pages, 3 goes to 1.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                Refresh();
            }
            else if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber += 1;
                Refresh();
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            var totalRecordCount = DBPressureSwitchTestSimpleInfo.GetCount();
            // An empty table resets to a single empty page and drops every selection.
            if (totalRecordCount == 0)
            {
                PagingConfig.PageCount = 1;
                PagingConfig.PageNumber = 1;
                IsGreater3Pages = false;
                ItemList = new ObservableCollection<PressureSwitchTestSimpleInfo>();
                _SelectedItems.Clear();
                return;
            }

            // Example: 20 records at 9 per page gives Ceiling(2.22), so 3 pages.
            PagingConfig.PageCount = (int)Math.Ceiling((double)totalRecordCount / (double)PagingConfig.ItemsCountPerPage);

            IsGreater3Pages = PagingConfig.PageCount > 3;

            // Keeps the page in range after records shrink. On page 3 of 3, if deletes leave 2
            // pages, the view moves to page 2.
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }

            // The first argument is zero based, so page 1 is passed as 0.
            var dBInfos = DBPressureSwitchTestSimpleInfo.Get(PagingConfig.PageNumber - 1, PagingConfig.ItemsCountPerPage);
            if (dBInfos == null || dBInfos.Count == 0)
            {
                ItemList = new ObservableCollection<PressureSwitchTestSimpleInfo>();
                return;
            }

            var itemList = new ObservableCollection<PressureSwitchTestSimpleInfo>();
            foreach (var dbInfo in dBInfos)
            {
                var info = PressureSwitchTestSimpleInfo.Parse(dbInfo);
                if (info != null)
                {
                    itemList.Add(info);

                    // Items start unchecked in browse mode. In the other modes, check marks come
                    // back by matching IDs in _SelectedItems.
                    if (this.PressureSwitchOperateMode != PressureSwitchOperateMode.Browse)
                    {
                        if (_SelectedItems.Count > 0)
                        {
                            var t = _SelectedItems.FirstOrDefault(t => t.ID == info.ID);
                            info.IsChecked = t != null;
                        }
                    }
                }
            }
            // The whole collection is replaced at once, so the view gets one property change.
            ItemList = itemList;
        }

        /// <summary>
        /// 显示测试信息窗口
        /// </summary>
        private void ShowTestInfoWindow(PressureSwitchTestInfo testInfo)
        {
            var vm = new PressureSwitchTestInfoViewModel(testInfo);
            var view = new PressureSwitchTestInfoWindow(vm);
            var ret = view.ShowDialog();
            // On confirm, a new test object is built from the viewed test's RunInfo and SaveInfo,
            // and it goes to the run settings dialog.
            if (ret.HasValue && ret.Value)
            {
                var info = new PressureSwitchTestInfo()
                {
                    RunInfo = testInfo.RunInfo,
                    SaveInfo = testInfo.SaveInfo,
                };

                ShowRunInfoWindow(info);
            }
        }

        /// <summary>
        /// 显示运行前配置窗口
        /// </summary>
        private void ShowRunInfoWindow(PressureSwitchTestInfo testInfo)
        {
            // Run settings come first. The running window opens only if this dialog returns true.
            var vm = new PressureSwitchRunInfoViewModel(testInfo);
            var view = new PressureSwitchRunInfoWindow(vm);
            var ret = view.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                ShowRunningWindow(testInfo);
            }
        }

        private void ShowRunningWindow(PressureSwitchTestInfo testInfo)
        {
            var vm = new PressureSwitchRunningViewModel(testInfo);
            var view = new PressureSwitchRunningWindow(vm);
            var ret = view.ShowDialog();
            // After a run returns true, the list goes back to page 1 and reloads.
            if (ret.HasValue && ret.Value)
            {
                PagingConfig.PageNumber = 1;
                Refresh();
            }
        }
    }
}
