/*
 * Four view models over diagnosis and controller data. RealTimeWarningViewModel and
 * ModuleChangingDialogViewModel take a snapshot in their constructor, subscribe to a static API
 * event and unsubscribe in OnClosed. HistoricalNotificationsViewModel loads the factory or user
 * record by role on its first OnLoaded. It keeps the sorted raw diagnoses beside their display
 * rows, so a row index picks the matching diagnosis for the detail window, which turns that list
 * into pages. It also copies the record's export file or folder to a drive.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xmas12.Log;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The warnings active now, as the back end publishes them; the list follows each change
    /// while the window is open.
    /// </summary>
    public class RealTimeWarningViewModel : WindowViewModelBase
    {
        private ObservableCollection<SystemWarningInfo> _WarningInfoList = new ObservableCollection<SystemWarningInfo>();
        public ObservableCollection<SystemWarningInfo> WarningInfoList { get => _WarningInfoList; set => SetProperty(ref _WarningInfoList, value); }

        public RealTimeWarningViewModel()
        {
            // The snapshot comes before subscribing, so the window shows the current warnings
            // without waiting for the next change.
            Load(SystemAPI.GetLiveDiagnosisCollections());
            SystemAPI.LiveDiagnosisCollectionsChange += LiveDiagnosisCollectionsChange;
        }

        private void LiveDiagnosisCollectionsChange(NngDiagnosisCollections collections)
        {
            // The event may be raised off the UI thread, so the rebuild is marshalled to the
            // dispatcher. With no Application.Current the update is dropped.
            Application.Current?.Dispatcher.Invoke(() => Load(collections));
        }

        private void Load(NngDiagnosisCollections? collections)
        {
            // Null collections, or a null DiagnosisList, give an empty list instead of an
            // exception.
            WarningInfoList = new ObservableCollection<SystemWarningInfo>(
                (collections?.DiagnosisList ?? new List<NngDiagnosis>()).Select(NngMutualInfoHelper.GetSystemWarningInfo));
        }

        public override void OnClosed(EventArgs e)
        {
            // Without this the static event would keep this view model alive and rebuilding its
            // list after the window closes.
            SystemAPI.LiveDiagnosisCollectionsChange -= LiveDiagnosisCollectionsChange;
            base.OnClosed(e);
        }
    }

    /// <summary>
    /// The recorded diagnoses, newest first: the factory record for engineers, the user record
    /// otherwise. Copy puts the record's export file on a USB stick.
    /// </summary>
    public class HistoricalNotificationsViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Engineer selects the factory record and path in both GetDiagnosisInfoList and Copy;
        /// every other role selects the user record.
        /// </summary>
        public NngCalibrationRole _Role = NngCalibrationRole.User;

        /// <summary>Set when the window shows the system operation log.</summary>
        public bool _IsSystemOperationLog;

        private string _Title;
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        private ObservableCollection<SystemWarningInfo> _DiagnosisInfoList = new ObservableCollection<SystemWarningInfo>();
        public ObservableCollection<SystemWarningInfo> DiagnosisInfoList { get => _DiagnosisInfoList; set => SetProperty(ref _DiagnosisInfoList, value); }

        private bool _IsLoaded;

        private List<NngDiagnosis> _Diagnoses = new List<NngDiagnosis>();

        /// <summary>A row opens the detail window at that row's diagnosis.</summary>
        public ICommand OpenDetailCommand { get; }

        public HistoricalNotificationsViewModel()
        {
            // The row's index in DiagnosisInfoList equals its diagnosis's index in _Diagnoses,
            // because both are built from the same ordering. A row that is not in the list gives
            // -1.
            OpenDetailCommand = new RelayCommand<SystemWarningInfo>(info => new Views.HistoricalWarningDetailWindow(DiagnosisInfoList.IndexOf(info), _Diagnoses).ShowDialog());
        }

        public void GetDiagnosisInfoList()
        {
            var collections = _Role == NngCalibrationRole.Engineer ? SystemAPI.GetFactorysDiagnosis() : SystemAPI.GetUsersDiagnosis();
            // Newest first by ExceptionDateTime; the display rows below keep this order.
            _Diagnoses = (collections?.DiagnosisList ?? new List<NngDiagnosis>()).OrderByDescending(d => d.ExceptionDateTime).ToList();
            DiagnosisInfoList = new ObservableCollection<SystemWarningInfo>(_Diagnoses.Select(NngMutualInfoHelper.GetSystemWarningInfo));
            _IsLoaded = true;
        }

        public override void OnLoaded()
        {
            // _IsLoaded stops a second OnLoaded from reloading, including when
            // GetDiagnosisInfoList was already called before the window showed.
            if (!_IsLoaded) GetDiagnosisInfoList();
            base.OnLoaded();
        }

        /// <summary>
        /// Copies the record's export file (or folder) to the root of the given USB drive.
        /// </summary>
        public void Copy(string uDisk)
        {
            var lang = LanguageHelper.LanguageResource;
            bool ok;
            try
            {
                string source = _Role == NngCalibrationRole.Engineer ? SystemAPI.GetFactoryDiagnosisPath() : SystemAPI.GetUsersDiagnosisPath();
                // TrimEnd makes GetFileName return the last folder name. For example, source
                // "C:\data\Diag\" with uDisk "E:\" gives target "E:\Diag", where the untrimmed
                // path would yield an empty name.
                string target = Path.Combine(uDisk, Path.GetFileName(source.TrimEnd('\\', '/')));
                if (Directory.Exists(source))
                {
                    // Each file is recreated under target at its relative path, so
                    // source\sub\a.log becomes target\sub\a.log, and any missing subfolders are
                    // created first.
                    foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                    {
                        string dest = Path.Combine(target, Path.GetRelativePath(source, file));
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        File.Copy(file, dest, true);
                    }
                }
                else
                {
                    // Overwrites a file of the same name on the drive.
                    File.Copy(source, target, true);
                }
                ok = true;
            }
            catch (Exception ex)
            {
                // Any failure reports Failed, yet files copied before the error stay on the drive.
                LogHelper.Error(ex);
                ok = false;
            }
            // The result dialog shows in both cases, and its last argument follows the outcome.
            new InformationDialog(lang["Tip"], CombineMultiLanguage(new List<string>() { lang["Copy"], lang[ok ? "Successful" : "Failed"] }), ok).ShowDialog();
        }
    }

    /// <summary>
    /// The given diagnoses one per page, with their remedy steps.
    /// </summary>
    public class HistoricalWarningDetailViewModel : WindowViewModelBase
    {
        public List<SystemWarningInfo> DiagnosisList { get; }

        public HistoricalWarningDetailViewModel(List<NngDiagnosis> nngDiagnoses)
        {
            // The conversion happens once here; later changes to the given list are not reflected.
            DiagnosisList = nngDiagnoses.Select(NngMutualInfoHelper.GetSystemWarningInfo).ToList();
        }
    }

    /// <summary>
    /// The wait shown while the controller changes its module; MainViewModel opens and closes it
    /// from live data.
    /// </summary>
    public class ModuleChangingDialogViewModel : WindowViewModelBase
    {
        private int _Progress;
        public int Progress { get => _Progress; set => SetProperty(ref _Progress, value); }

        public ModuleChangingDialogViewModel()
        {
            // Starts from the current live data, or 0 when none has arrived yet.
            Progress = ControllerAPI.GetLiveData()?.ControlExecutinngProgress ?? 0;
            ControllerAPI.LiveDataReceived += LiveDataReceived;
        }

        private void LiveDataReceived(NngClient.Model.LiveData liveData)
        {
            // Follows every live data packet until the window closes.
            Progress = liveData.ControlExecutinngProgress;
        }

        public override void OnClosed(EventArgs e)
        {
            // Detaches the static handler so a closed dialog no longer receives live data.
            ControllerAPI.LiveDataReceived -= LiveDataReceived;
            base.OnClosed(e);
        }
    }
}
