using Xmas12.Business.ProcessFunctions;
using Xmas12.Core;

namespace Xmas12.Business.Pressure
{
    /// <summary>A measuring channel of a module: its functional items and the selected one.</summary>
    public abstract class BaseChannel
    {
        protected BaseChannel(BaseModule module)
        {
            Module = module;
        }

        public BaseModule Module { get; }

        public abstract TPressureRange Range { get; }
    }

    /// <summary>
    /// The pressure channel: one functional item per module range. With auto range on, each reading
    /// selects the smallest range that holds it.
    /// </summary>
    public class PressureChannel : BaseChannel
    {
        private readonly List<PressureFunctionalItem> _Items = new List<PressureFunctionalItem>();
        private PressureFunctionalItem _Selected;
        private bool _IsAutoRange;
        private bool _IsOverRangeSounding;

        public PressureChannel(PressureModule.PressureModule module, bool isAutoRange) : base(module)
        {
            _IsAutoRange = isAutoRange;
            // An empty channel still answers with one 0..0 kPa item until the module's ranges are read.
            SetRanges(new[] { new TPressureRange(0, 0, PressureType.Gauge, 3) });
        }

        public new PressureModule.PressureModule Module => (PressureModule.PressureModule)base.Module;

        public IReadOnlyList<PressureFunctionalItem> PressureFunctionalItems => _Items;
        public IReadOnlyList<PressureFunctionalItem> FunctionalItems => _Items;
        public PressureFunctionalItem SelectedPressureFunctionalItem => _Selected;
        public PressureFunctionalItem SelectedFunctionalItem => _Selected;
        public VarManager VarMgr => _Selected.VarMgr;
        public FunctionManager FuncMgr => _Selected.FuncMgr;
        public PressureType PType => _Selected.PType;
        public PressureUnit PUnit => _Selected.PUnit;
        public override TPressureRange Range => _Selected.PRange;
        public bool IsMultirange => _Items.Count > 1;
        public bool IsOverRange => _Selected.IsOverRange;

        /// <summary>All items' ranges as one, in the selected item's unit and type.</summary>
        public TPressureRange UnionRange
        {
            get
            {
                var r = new TPressureRange(_Items.Min(i => i.InnerRange.LRV_kPa), _Items.Max(i => i.InnerRange.URV_kPa),
                    _Items[0].InnerRange.PType, _Items.Min(i => i.InnerRange.Decimals), _Items.Max(i => i.InnerRange.Accuracy));
                return r.ConvertTo(PUnit);
            }
        }

        /// <summary>Replaces the items by one per range (keeps type, unit and digits of the selected one).</summary>
        public void SetRanges(IEnumerable<TPressureRange> ranges)
        {
            var old = _Selected;
            _Items.Clear();
            int i = 0;
            foreach (var r in ranges)
                _Items.Add(new PressureFunctionalItem(this, $"{Module?.Name}.{i++}", r));
            _Selected = _Items[0];
            if (old != null)
                foreach (var item in _Items) item.SetParameters(old.PType, old.PUnit, item.InnerRange.ConvertTo(old.PUnit).Digits);
        }

        public void SetIsAutoRangeEnabled(bool enabled)
        {
            _IsAutoRange = enabled;
        }

        public bool SetFunctionalItem(PressureFunctionalItem item)
        {
            if (item == null || !_Items.Contains(item)) return false;
            _Selected = item;
            return true;
        }

        public void SetParameters(PressureType pType, PressureUnit pUnit, int digits)
        {
            foreach (var item in _Items) item.SetParameters(pType, pUnit, item == _Selected ? digits : item.InnerRange.ConvertTo(pUnit).Digits);
        }

        public void UpdateAtmosphere(double value, PressureUnit unit)
        {
            double atm = PressureUnit.ConverttoKPa(value, unit ?? PressureUnit.kPa);
            foreach (var item in _Items) item.SetAtmosphere_kPa(atm);
        }

        /// <summary>Feeds a reading to every item; with auto range the smallest fitting range is selected.</summary>
        public void SetProcessValues(PressureType pType, PressureUnit unit, double value, double raw = double.NaN)
        {
            foreach (var item in _Items) item.SetProcessValues(pType, unit, value, raw);
            if (_IsAutoRange && _Items.Count > 1)
            {
                var fit = _Items.Where(i => !i.IsOverRange).OrderBy(i => i.InnerRange.Span_kPa).FirstOrDefault();
                if (fit != null) _Selected = fit;
            }
        }

        /// <summary>The module's over-range alarm starts when its selected item reads past its range and stops when it is back.</summary>
        internal void SoundOverRange(bool isOverRange)
        {
            if (isOverRange == _IsOverRangeSounding) return;
            _IsOverRangeSounding = isOverRange;
            (isOverRange ? Module.Sounds?.StartOverRangeAlarm : Module.Sounds?.StopOverRangeAlarm)?.Invoke();
        }

        /// <summary>Zeroes the module with offset (kPa).</summary>
        public bool Zero(double offset_kPa) => Module.PMCommands?.Zero(offset_kPa) ?? false;
    }
}
