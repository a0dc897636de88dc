/*
 * Backs the maintenance "more" menu. It provides a fixed list of six items, each with a Tag used
 * for dispatch and a Name looked up in the language resource under the same key, plus a command
 * that runs the action for the chosen item. The actions are: start a screen check, open a log
 * viewer or the icon preview as modal dialogs, or, after confirmation, kill processes whose name
 * contains "MPC.UI" and then notify the exit watcher.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenanceMoreViewModel : WindowViewModelBase
    {
        #region dependency properity
        private NngCalibrationRole _Role;
        #endregion
        #region command
        public ICommand ItemSelectedCommand { get; private set; }
        #endregion

        public MaintenanceMoreViewModel(NngCalibrationRole role) : base()
        {
            // The view passes the tapped ItemInfo as the command parameter.
            ItemSelectedCommand = new RelayCommand<ItemInfo>(ItemSelected);

            _Role = role;


            InitItemList();
        }

        #region 属性

        private List<ItemInfo> _ItemList;

        public List<ItemInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }

        #endregion

        #region private function
        /// <summary>
        /// Each Tag must match a case label in ItemSelected exactly, or selecting that item does
        /// nothing.
        /// </summary>
        private void InitItemList()
        {
            var res = LanguageHelper.LanguageResource;

            ItemList = new List<ItemInfo>();
            ItemList.Add(new ItemInfo() { Tag = "ScreenTest", Name = res["ScreenTest"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_UI", Name = res["ProgramLog_UI"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_BLL", Name = res["ProgramLog_BLL"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_Remote", Name = res["ProgramLog_Remote"] });
            ItemList.Add(new ItemInfo() { Tag = "IconPreview", Name = res["IconPreview"] });
            ItemList.Add(new ItemInfo() { Tag = "ReturnToTheSystemDesktop", Name = res["ReturnToTheSystemDesktop"] });
        }

        /// <summary>
        /// Expects a non-null item, because info.Tag is read directly. An unknown tag falls through
        /// the switch with no action.
        /// </summary>
        private void ItemSelected(ItemInfo? info)
        {
            switch (info.Tag)
            {
                case "ScreenTest":
                    NngClient.ScreenCheckAPI.StartUpScreenCheck();
                    break;
                case "ProgramLog_UI":
                case "ProgramLog_BLL":
                case "ProgramLog_Remote":

                    // The three log tags share one dialog. The title and the tag are set on its
                    // view model before ShowDialog, and the tag tells it which program log to
                    // show.
                    var debugLogDialog = new DebugLogWindow();
                    (debugLogDialog._ViewModel as DebugLogViewModel).Title = info.Name;
                    (debugLogDialog._ViewModel as DebugLogViewModel).SetProgramLogType(info.Tag);
                    debugLogDialog.ShowDialog();

                    break;
                case "IconPreview":
                    var ipw = new IXVOTRA.UI.Views.IconPreviewWindow();
                    ipw.ShowDialog();
                    break;
                case "ReturnToTheSystemDesktop":
                    var res = LanguageHelper.LanguageResource;
                    var questionDialog = new QuestionDialog(res["ExitToDesktop"].ToString(), res["ExitToDesktopTip"].ToString(), "", "");
                    // If the user does not confirm, the method returns with nothing killed or
                    // notified.
                    if (!questionDialog.ShowDialog()!.Value) return;

                    KillProcess("MPC.UI");
                    Xmas12.OS.ApplicationExitWatcher.NotifyAppExit("MPC.UI");
                    break;
            }
        }
        /// <summary>
        /// 杀死进程
        /// </summary>
        private void KillProcess(string strProcessesByName)
        {
            // Matching is a case-insensitive substring test, so "MPC.UI" also matches a name such
            // as "MPC.UI.Host". A failure on one process is logged and the loop goes on.
            foreach (Process thisProc in Process.GetProcesses())
            {
                if (thisProc.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    try
                    {
                        thisProc.Kill();
                        // WaitForExit blocks until the killed process has ended, before the exit
                        // notification is sent.
                        thisProc.WaitForExit();//这行防止ui显示残留
                    }
                    catch (Exception ex)
                    {
                        Xmas12.Log.LogHelper.Error(ex);
                    }
                }
            }
        }
        #endregion

        #region override
        public override void GoBack()
        {
            RaiseCloseRequest(true);
        }
        #endregion
        /// <summary>
        /// A menu entry. Tag drives dispatch and Name is the localized text shown; both default to
        /// empty strings.
        /// </summary>
        public class ItemInfo : ObservableObject
        {
            private string _Tag = string.Empty;
            public string Tag
            {
                get => _Tag;
                set => SetProperty(ref _Tag, value);
            }
            private string _Name = string.Empty;
            public string Name
            {
                get => _Name;
                set => SetProperty(ref _Name, value);
            }
        }
    }
}
