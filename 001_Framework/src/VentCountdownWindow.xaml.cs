using Configuration;
using System.Windows.Threading;

namespace Framework
{
    /// <summary>
    /// Counts down while the controller gets ready to vent for the open front door; the status
    /// manager closes it when the stage moves on.
    /// </summary>
    public partial class VentCountdownWindow : WindowBase
    {
        private const int CountdownSeconds = 10;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int _seconds = CountdownSeconds;

        public VentCountdownWindow()
        {
            InitializeComponent();
            txbMessage.Text = LanguageHelper.LanguageResource["FrontDoorVentCountdown"];
            txbSeconds.Text = _seconds.ToString();
            _timer.Tick += (s, e) =>
            {
                if (_seconds > 0)
                    _seconds--;
                txbSeconds.Text = _seconds.ToString();
            };
            _timer.Start();
            Closed += (s, e) => _timer.Stop();
        }
    }
}
