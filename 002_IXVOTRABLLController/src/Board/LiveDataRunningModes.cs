namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>Values of ControlBoard.LiveDataRunningMode: Single reads the whole live data on every pass.</summary>
    public static class LiveDataRunningModes
    {
        public const int Single = 0;
    }
}
