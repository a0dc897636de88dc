/*
 * Shows controller status and exhaust progress for a process item started with a calibration role.
 * It subscribes to live data on construction and copies status and progress on every report.
 * GoBack closes the process item through SystemAPI, detaches the handler and navigates back.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenancePressureReliefRemoteViewModel:WindowViewModelBase
    {
        private ProcessItem _ProcessItem;
        private NngCalibrationRole _Role;

        #region Title
        private string _Title = string.Empty;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }
        #endregion
       
        #region LiveData
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty(ref _LiveData, value); }
        }
        #endregion

        public MaintenancePressureReliefRemoteViewModel(ProcessItem processItem,NngCalibrationRole role)
        {
            _ProcessItem = processItem;
            _Role = role;
            LiveData.ControlExecutinngProgress = 0;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // No dispatcher is used here; values are written on whatever thread raises
            // LiveDataReceived.
            LiveData.ControlStatus = liveData.ControlStatus;

            LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;
        }

        /// <summary>
        /// isBack selects venting instead of returning to measure; either way the handler is
        /// detached and progress is reset.
        /// </summary>
        private void StopTest(bool isBack = false)
        {
            if (!isBack)
                ControllerAPI.SetMeasure();
            else
                ControllerAPI.SetVent();

            ControllerAPI.LiveDataReceived -= ReceiveLiveData;

            LiveData.ControlExecutinngProgress = 0;
        }

        public override void GoBack()
        {
            // The process item is closed before the handler is removed.
            SystemAPI.CloseProcessItem(_ProcessItem, _Role);
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            base.GoBack();
        }
    }
}
