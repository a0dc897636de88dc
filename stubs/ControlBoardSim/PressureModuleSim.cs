// One pressure module behind the stand-in board: answers the module ASCII command set listed at the
// top of 015_Xmas12/src/Protocols/Ascii/AsciiWithCppiProxyDispatcher.cs (pressures in kPa).
using System.Globalization;

namespace ControlBoardSim
{
    internal class PressureModuleSim
    {
        private const int FactoryRole = 2, UserRole = 0;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly Func<double> _Source, _Raw;
        private readonly Dictionary<int, SortedDictionary<int, (double Ref, double Value)>> _Cal = new();
        private readonly Dictionary<int, string> _CalDate = new();
        private readonly Dictionary<int, SortedDictionary<int, (double Ref, double Value)>> _Pending = new();

        /// <param name="source">the pressure at the module's port in its own pressure type, kPa</param>
        public PressureModuleSim(string sn, double lrv, double urv, bool absolute, int decimals, Func<double> source)
        {
            SN = sn;
            Lrv = lrv;
            Urv = urv;
            Absolute = absolute;
            Decimals = decimals;
            _Source = () => Calibrated(source());
            _Raw = source;
            RestoreFactory();
        }

        public string SN { get; }
        public double Lrv { get; }
        public double Urv { get; }
        public bool Absolute { get; }
        public int Decimals { get; }
        public double ZeroOffset { get; private set; }

        /// <summary>What the module reads: the pressure at its port after its calibration, over its range too, plus its zero offset.</summary>
        public double Read() => _Source() + ZeroOffset;

        private SortedDictionary<int, (double Ref, double Value)> Active => _Cal.TryGetValue(UserRole, out var u) ? u : _Cal.TryGetValue(FactoryRole, out var f) ? f : null;

        /// <summary>The active calibration maps the sensor's reading onto the reference, linearly between its points.</summary>
        private double Calibrated(double raw)
        {
            var p = Active?.Values.OrderBy(x => x.Value).ToList();
            if (p == null || p.Count == 0) return raw;
            int i = 1;
            while (i < p.Count - 1 && raw > p[i].Value) i++;
            if (p.Count == 1 || p[i].Value == p[i - 1].Value) return raw + p[0].Ref - p[0].Value;
            return p[i - 1].Ref + (raw - p[i - 1].Value) * (p[i].Ref - p[i - 1].Ref) / (p[i].Value - p[i - 1].Value);
        }

        private void RestoreFactory()
        {
            _Cal[FactoryRole] = new SortedDictionary<int, (double, double)> { [1] = (Lrv, Lrv), [2] = (Urv, Urv) };
            _CalDate[FactoryRole] = "2024-01-15";
        }

        public string Execute(string command)
        {
            var text = command.Trim();
            int sp = text.IndexOf(' ');
            string name = (sp < 0 ? text : text.Substring(0, sp)).ToUpperInvariant();
            var a = sp < 0 ? new string[0] : text.Substring(sp + 1).Split(',').Select(x => x.Trim()).ToArray();
            if (name.StartsWith("MCAL")) name = name.Substring(1); // multi-range variants share the one calibration store
            try
            {
                switch (name)
                {
                    case "SN?": return SN;
                    case "VER?": return "2.1.0";
                    case "RANGES?": return "1";
                    case "RANGE?":
                        if (I(a[0]) != 0) return "ERR no such range";
                        return $"{N(Lrv)},{N(Urv)},{(Absolute ? "A" : "G")},{Decimals},0.02";
                    case "P?": return Read().ToString("F" + (Decimals + 2), Inv);
                    case "ZERO": ZeroOffset += (a.Length > 0 ? D(a[0]) : 0) - Read(); return "OK";
                    case "ABSZERO": ZeroOffset += D(a[0]) - Read(); return "OK";
                    case "ZERORST": ZeroOffset = 0; return "OK";
                    case "RESTORE":
                        int r = I(a[0]);
                        _Cal.Remove(r);
                        _CalDate.Remove(r);
                        _Pending.Remove(r);
                        if (r == FactoryRole) RestoreFactory();
                        return "OK";
                    case "CALSTATE?":
                        return $"{(_Cal.ContainsKey(FactoryRole) ? 1 : 0)},{(_Cal.ContainsKey(UserRole) ? 1 : 0)},{Active?.Count ?? 0}";
                    case "CALDATE?": return _CalDate.TryGetValue(I(a[0]), out var date) ? date : "ERR not calibrated";
                    case "CALSTART": _Pending[I(a[0])] = new SortedDictionary<int, (double, double)>(); return "OK";
                    case "CALABORT": return _Pending.Remove(I(a[0])) ? "OK" : "ERR no calibration running";
                    case "CALSUBMIT":
                        if (!_Pending.TryGetValue(I(a[0]), out var points) || points.Count == 0) return "ERR no points";
                        if (!DateTime.TryParseExact(a[1], "yyyy-MM-dd", Inv, DateTimeStyles.None, out _)) return "ERR bad date";
                        _Cal[I(a[0])] = points;
                        _CalDate[I(a[0])] = a[1];
                        _Pending.Remove(I(a[0]));
                        return "OK";
                    case "CALPTS":
                        if (!_Pending.TryGetValue(I(a[0]), out var p1)) return "ERR no calibration running";
                        foreach (var k in p1.Keys.Where(k => k > I(a[1])).ToList()) p1.Remove(k);
                        return "OK";
                    case "CALPTS?":
                        return (_Pending.TryGetValue(I(a[0]), out var p2) ? p2.Count : _Cal.TryGetValue(I(a[0]), out var c2) ? c2.Count : 0).ToString(Inv);
                    case "CALPOINT":
                        if (!_Pending.TryGetValue(I(a[0]), out var p3)) return "ERR no calibration running";
                        p3[I(a[1])] = (D(a[2]), _Raw());
                        return "OK";
                    case "CALDATA":
                        if (!_Pending.TryGetValue(I(a[0]), out var p4)) return "ERR no calibration running";
                        if (I(a[2]) < 1 || I(a[2]) > I(a[1])) return "ERR bad index";
                        p4[I(a[2])] = (D(a[3]), D(a[4]));
                        return "OK";
                    case "CALDATA?":
                        if (_Cal.TryGetValue(I(a[0]), out var c5) && c5.TryGetValue(I(a[2]), out var pt))
                            return $"{N(pt.Ref)},{N(pt.Value)}";
                        return "ERR no such point";
                    default:
                        return "ERR unknown command";
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
            {
                return "ERR bad parameter";
            }
        }

        private static int I(string s) => int.Parse(s, NumberStyles.Integer, Inv);
        private static double D(string s) => double.Parse(s, NumberStyles.Float, Inv);
        private static string N(double v) => v.ToString("R", Inv);
    }
}
