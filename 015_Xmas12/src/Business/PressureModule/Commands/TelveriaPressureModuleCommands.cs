/*
 * Wraps the pressure module's text command set as typed methods. Every call ends in Execute, which
 * sends the command through the dispatcher in _CommParams to the module's address and trims the
 * reply. Query turns a missing or ERR-prefixed reply into null, and Set counts a command as done
 * only when the reply is exactly OK. Replies with several values are comma-separated fields parsed
 * with the invariant culture, and numbers go out in round-trip form.
 */
using System.Globalization;
using Xmas12.Business.Pressure;
using Xmas12.Core;

namespace Xmas12.Business.PressureModule.Commands
{
    /// <summary>
    /// The module's ASCII commands (command set and answers: see AsciiWithCppiProxyDispatcher).
    /// Pressures go in and out in kPa.
    /// </summary>
    public class TelveriaPressureModuleCommands
    {
        /// <summary>
        /// The invariant culture keeps '.' as the decimal point in both directions, whatever the
        /// machine's locale.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private PMCommParams _CommParams;

        public TelveriaPressureModuleCommands(TelveriaPressureModuleFeature feature, PMCommParams commParams)
        {
            _CommParams = commParams;
        }

        /// <summary>
        /// PressureModule.SetCommParams calls this so later commands use the new dispatcher and
        /// address.
        /// </summary>
        internal void SetCommParams(PMCommParams commParams) => _CommParams = commParams;

        /// <summary>Sends cmd as is; result is "OK"/"ERR", response the module's answer.</summary>
        public bool ForwardCommand(string cmd, out string result, out string response)
        {
            // A null command is sent as an empty string, and a null reply becomes empty so the
            // length test reports failure.
            response = Execute(cmd?.Trim() ?? string.Empty) ?? string.Empty;
            // Unlike Query, the ERR text is kept in response so the caller can show it.
            bool ok = response.Length > 0 && !response.StartsWith("ERR", StringComparison.Ordinal);
            result = ok ? "OK" : "ERR";
            return ok;
        }

        public bool GetSN(out string sn) => (sn = Query("SN?")) != null;

        public bool GetVersion(out XVersion version)
        {
            // version holds XVersion.Default when the query fails, so callers always receive a
            // value.
            version = XVersion.Default;
            var text = Query("VER?");
            if (text == null) return false;
            version = new XVersion { Text = text };
            return true;
        }

        public bool GetRanges(out List<TPressureRange> ranges)
        {
            ranges = new List<TPressureRange>();
            // A missing or non-integer count fails here; a count of zero or less skips the loop
            // and returns true with an empty list.
            if (!int.TryParse(Query("RANGES?"), NumberStyles.Integer, Inv, out int n)) return false;
            for (int i = 0; i < n; i++)
            {
                var f = Split(Query($"RANGE? {i}"));
                // Expects "lrv,urv,type,decimals,accuracy", for example "0,100,G,3,0.05". A bad
                // bound or decimals field fails the whole read, leaving ranges with only the
                // entries parsed so far.
                if (f.Length < 5 || !TryD(f[0], out var lrv) || !TryD(f[1], out var urv) || !int.TryParse(f[3], NumberStyles.Integer, Inv, out var dec))
                    return false;
                // An unparsable accuracy is not an error: TryParse leaves acc at 0.
                TryD(f[4], out var acc);
                // Only "A" means absolute; any other type field counts as gauge.
                ranges.Add(new TPressureRange(lrv, urv, f[2] == "A" ? PressureType.Absolute : PressureType.Gauge, dec, acc));
            }
            return true;
        }

        /// <summary>
        /// An offset of exactly 0 sends the bare ZERO command without an argument.
        /// </summary>
        public bool Zero(double offset_kPa = 0) => Set(offset_kPa == 0 ? "ZERO" : $"ZERO {N(offset_kPa)}");
        public bool ABSZero(double value_kPa) => Set($"ABSZERO {N(value_kPa)}");
        public bool ResetZero() => Set("ZERORST");
        public bool Restore(CalibrationRole role) => Set($"RESTORE {(int)role}");

        public bool GetCalState(out bool manufacturer, out bool user, out int calPointCount) => CalState("CALSTATE?", out manufacturer, out user, out calPointCount);
        public bool GetCalState_MultiRange(out bool manufacturer, out bool user, out int calPointCount) => CalState("MCALSTATE?", out manufacturer, out user, out calPointCount);

        public bool GetCalDate(CalibrationRole role, out string calDate) => (calDate = Query($"CALDATE? {(int)role}")) != null;

        public bool CalStart(CalibrationRole role) => Set($"CALSTART {(int)role}");
        public bool CalStart_MultiRange(CalibrationRole role) => Set($"MCALSTART {(int)role}");
        public bool CalAbort(CalibrationRole role) => Set($"CALABORT {(int)role}");
        public bool CalAbort_MultiRange(CalibrationRole role) => Set($"MCALABORT {(int)role}");

        /// <summary>Ends a calibration with its date; modules older than 1.0 take no date.</summary>
        public bool CalSubmitWithDate(XVersion swVersion, CalibrationRole role, string date) => Set($"CALSUBMIT {(int)role},{date}");
        public bool CalSubmitWithDatet_MultiRange(XVersion swVersion, CalibrationRole role, string date) => Set($"MCALSUBMIT {(int)role},{date}");

        public bool SetCalPointsCount_MultiRange(CalibrationRole role, int count) => Set($"MCALPTS {(int)role},{count}");

        public bool GetCalPointsCount_MultiRange(CalibrationRole role, out int count)
        {
            count = 0;
            // count is also 0 when the reply is missing or not an integer.
            return int.TryParse(Query($"MCALPTS? {(int)role}"), NumberStyles.Integer, Inv, out count);
        }

        public bool ReadCalData(CalibrationRole role, int count, int index, out float refValue, out float calValue) => ReadPoint("CALDATA?", role, count, index, out refValue, out calValue);
        public bool ReadCalData_MultiRange(CalibrationRole role, int count, int index, out float refValue, out float calValue) => ReadPoint("MCALDATA?", role, count, index, out refValue, out calValue);

        public bool WriteCalData(CalibrationRole role, int count, int index, float refValue, float calValue) => Set($"CALDATA {(int)role},{count},{index},{N(refValue)},{N(calValue)}");
        public bool WriteCalData_MultiRange(CalibrationRole role, int count, int index, float refValue, float calValue) => Set($"MCALDATA {(int)role},{count},{index},{N(refValue)},{N(calValue)}");

        /// <summary>Takes the module's present reading as calibration point index for refValue (kPa).</summary>
        public bool CalPointByStep(CalibrationRole role, int count, int index, float refValue, Unit unit) => Set($"CALPOINT {(int)role},{index},{N(refValue)}");

        private bool CalState(string cmd, out bool manufacturer, out bool user, out int calPointCount)
        {
            manufacturer = user = false;
            calPointCount = 0;
            var f = Split(Query(cmd));
            // Expects "manufacturer,user,points", for example "1,0,5": manufacturer true, user
            // false, 5 points. On failure both flags stay false.
            if (f.Length < 3 || !int.TryParse(f[2], NumberStyles.Integer, Inv, out calPointCount)) return false;
            // A flag is true only for the exact field "1".
            manufacturer = f[0] == "1";
            user = f[1] == "1";
            return true;
        }

        private bool ReadPoint(string cmd, CalibrationRole role, int count, int index, out float refValue, out float calValue)
        {
            refValue = calValue = float.NaN;
            var f = Split(Query($"{cmd} {(int)role},{count},{index}"));
            // Both values are parsed as double and then narrowed to float; on failure they stay
            // NaN.
            if (f.Length < 2 || !TryD(f[0], out var r) || !TryD(f[1], out var c)) return false;
            refValue = (float)r;
            calValue = (float)c;
            return true;
        }

        /// <summary>The module's answer as it is, ERR included.</summary>
        private string Execute(string cmd)
        {
            // The params are read once, so dispatcher and address come from the same object; a
            // null params or dispatcher yields null.
            var p = _CommParams;
            return p?.Dispatcher?.Execute(p.Address, cmd)?.Trim();
        }

        private string Query(string cmd)
        {
            var answer = Execute(cmd);
            // The ERR test is ordinal and case-sensitive.
            return answer == null || answer.StartsWith("ERR", StringComparison.Ordinal) ? null : answer;
        }

        /// <summary>
        /// Success needs the trimmed reply to be exactly "OK"; any other text, including a value,
        /// counts as failure.
        /// </summary>
        private bool Set(string cmd) => Query(cmd) == "OK";

        /// <summary>
        /// A null reply becomes an empty array, so the callers' field-count checks reject it.
        /// </summary>
        private static string[] Split(string s) => s == null ? new string[0] : s.Split(',').Select(x => x.Trim()).ToArray();
        private static bool TryD(string s, out double v) => double.TryParse(s, NumberStyles.Float, Inv, out v);
        /// <summary>
        /// "R" prints a double that parses back to the same value.
        /// </summary>
        private static string N(double v) => v.ToString("R", Inv);
    }
}
