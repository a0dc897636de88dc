namespace IXVOTRA.BLL.NngService
{
    // Values the handlers give ControlBoard.LiveDataRunningMode: 0 reads the whole live data on every
    // pass, 1 cycles through the live data blocks (calibration, live board data, selected modules).
    internal static class LiveDataRunningMode
    {
        internal const int NORMAL = 0;
        internal const int CALIBRATION = 1;
        /// <summary>Publishing leaves the raw board blocks out.</summary>
        internal const int ForDebug = 2;
    }

    internal static class BoardLiveDataRunningMode
    {
        internal const int Idle = 0;
        internal const int Live = 1;
    }

    internal static class RequestLiveDataRunningMode
    {
        internal const int AllPressureModules = 0;
        internal const int SelectedPressureModules = 1;
    }
}
