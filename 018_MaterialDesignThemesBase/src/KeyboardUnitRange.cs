using CommunityToolkit.Mvvm.ComponentModel;

namespace MaterialDesignThemesBase
{
    /// <summary>
    /// A lower and upper value with their unit symbol, as a range keyboard edits them.
    /// </summary>
    public class KeyboardUnitRange : ObservableObject
    {
        private double _Lower;
        private double _Upper;
        private string _Symbol = string.Empty;
        private string _UnitRangDesc = string.Empty;

        public double Lower { get => _Lower; set => SetProperty(ref _Lower, value); }
        public double Upper { get => _Upper; set => SetProperty(ref _Upper, value); }
        public string Symbol { get => _Symbol; set => SetProperty(ref _Symbol, value); }

        /// <summary>
        /// The text shown for the range, e.g. "0 ~ 100 kPa"; RefreshDesc rebuilds it.
        /// </summary>
        public string UnitRangDesc { get => _UnitRangDesc; set => SetProperty(ref _UnitRangDesc, value); }

        public void RefreshDesc()
        {
            UnitRangDesc = $"{Lower} ~ {Upper} {Symbol?.Trim()}".TrimEnd();
        }
    }
}
