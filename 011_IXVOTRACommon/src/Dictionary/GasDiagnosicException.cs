/*
 * Defines the gas-system diagnostic codes 300 to 330 and turns a code into display text. The
 * constants are the keys of a private table whose messages interpolate those same constants, so
 * each text starts with its number, as in "300: Control pressure is over Target.". GetMessage
 * looks a code up and falls back to the bare number. GetPair bundles the code with that text for
 * callers. The table is filled once, during type initialization, before any method can run.
 */
namespace IXVOTRA.Common.Dictionary
{
    /// <summary>
    /// Static, so it is used only through its constants and its two lookup methods.
    /// </summary>
    public static class GasDiagnosicException
    {
        /// <summary>
        /// These are compile-time constants, so callers can use them as switch cases; the numbering
        /// skips 312 to 314 and 317 to 319.
        /// </summary>
        public const int ERR_CODE_Target_OverPressure = 300;
        public const int ERR_CODE_Control_Unstable = 301;
        public const int ERR_CODE_Control_Unstable_S1NotEnuough = 302;
        public const int ERR_CODE_Control_Unstable_S2NotEnuough = 303;
        public const int ERR_CODE_Target_Unreachable_Rise_S1Enough = 304;
        public const int ERR_CODE_Target_Unreachable_Rise_S1NotEnough = 305;
        public const int ERR_CODE_Target_Unreachable_Rise_Negative = 306;
        public const int ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall = 307;
        public const int ERR_CODE_Target_Unreachable_Drop_Positive = 308;
        public const int ERR_CODE_Target_Unreachable_Drop_S2NotEnough = 309;
        public const int ERR_CODE_Target_Unreachable_Drop_S2Enough = 310;
        public const int ERR_CODE_Target_Unreachable_Protection = 311;
        public const int ERR_CODE_Vent_CPS_Uninstall = 315;
        public const int ERR_CODE_Vent_Valve_Abnormal = 316;
        public const int ERR_CODE_IPMH_Unconnection = 320;
        public const int ERR_CODE_IPML_Unconnection = 321;
        public const int ERR_CODE_HPM_LPM_Mismatch = 322;
        public const int ERR_CODE_IPML_OverPressure_Alarm = 323;
        public const int ERR_CODE_IPML_OverPressure_Protection = 324;
        public const int ERR_CODE_IPMH_OverPressure_Alarm = 325;
        public const int ERR_CODE_IPMH_OverPressure_Protection = 326;
        public const int ERR_CODE_EPM_OverPressure_Alarm = 327;
        public const int ERR_CODE_EPM_OverPressure_Protection = 328;
        public const int ERR_CODE_EPM_GasCircuitWithouConnection = 329;
        public const int ERR_CODE_BPM_OverPressure = 330;

        public static string GetMessage(int errCode)
        {
            // A listed code returns its table text; a key mapped to null or empty would also fall
            // through to the numeric fallback.
            if (GasDiagnosisDic.TryGetValue(errCode, out var msg))
            {
                if (!string.IsNullOrEmpty(msg))
                    return msg;
            }

            // Unknown codes never throw: GetMessage(999) returns "999", and liquid codes such as
            // 213 also come back as bare numbers because they live in a different table.
            return errCode.ToString();
        }

        public static (int code, string message) GetPair(int errCode)
        {
            // Returns the input code unchanged together with GetMessage's text, for example
            // GetPair(301) gives (301, "301: Control is unstable.").
            var errMsg = GetMessage(errCode);
            return (errCode, errMsg);
        }


        /// <summary>
        /// Private, so its text is reachable only through GetMessage; it has one entry for each of
        /// the 25 constants above. Declaring it after the methods does no harm, because static
        /// field initializers run before any static method body executes.
        /// </summary>
        private static IReadOnlyDictionary<int, string> GasDiagnosisDic = new Dictionary<int, string>
        {
            {ERR_CODE_Target_OverPressure, $"{ERR_CODE_Target_OverPressure}: Control pressure is over Target."},
            {ERR_CODE_Control_Unstable, $"{ERR_CODE_Control_Unstable}: Control is unstable."},
            {ERR_CODE_Control_Unstable_S1NotEnuough, $"{ERR_CODE_Control_Unstable_S1NotEnuough}: Control is unstable, S1 is not enough."},
            {ERR_CODE_Control_Unstable_S2NotEnuough, $"{ERR_CODE_Control_Unstable_S2NotEnuough}: Control is unstable, S2 is not enough."},
            {ERR_CODE_Target_Unreachable_Rise_S1Enough, $"{ERR_CODE_Target_Unreachable_Rise_S1Enough}: Target is unreachable, pressure rise slow, S1 is enough."},
            {ERR_CODE_Target_Unreachable_Rise_S1NotEnough, $"{ERR_CODE_Target_Unreachable_Rise_S1NotEnough}: Target is unreachable，pressure rise slow, S1 is not enough."},
            {ERR_CODE_Target_Unreachable_Rise_Negative, $"{ERR_CODE_Target_Unreachable_Rise_Negative}: Target is unreachable，pressure rise slow, current pressure is negative."},
            {ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall, $"{ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall}: Target is unreachable, pressure drop slow, CPS enabled but maybe CPS is not installed."},
            {ERR_CODE_Target_Unreachable_Drop_Positive, $"{ERR_CODE_Target_Unreachable_Drop_Positive}: Target is unreachable, pressure drop slow, current pressure is positive."},
            {ERR_CODE_Target_Unreachable_Drop_S2NotEnough, $"{ERR_CODE_Target_Unreachable_Drop_S2NotEnough}: Target is unreachable, pressure drop slow, S2 is not enough."},
            {ERR_CODE_Target_Unreachable_Drop_S2Enough, $"{ERR_CODE_Target_Unreachable_Drop_S2Enough}: Target is unreachable, pressure drop slow, S2 is enough."},
            {ERR_CODE_Target_Unreachable_Protection, $"{ERR_CODE_Target_Unreachable_Protection}: Target is unreachable, system protection start, control status is from control to meassurement"},
            {ERR_CODE_Vent_CPS_Uninstall, $"{ERR_CODE_Vent_CPS_Uninstall}: Vent failed, CPS enabled but maybe CPS is not installed."},
            {ERR_CODE_Vent_Valve_Abnormal, $"{ERR_CODE_Vent_Valve_Abnormal}: Vent failed, Vent valve opened abnormal."},
            {ERR_CODE_IPMH_Unconnection, $"{ERR_CODE_IPMH_Unconnection}: High pressure module is unconnection."},
            {ERR_CODE_IPML_Unconnection, $"{ERR_CODE_IPML_Unconnection}: Low pressure module is unconnection."},
            {ERR_CODE_HPM_LPM_Mismatch, $"{ERR_CODE_HPM_LPM_Mismatch}: High pressure module and Low pressure module are mismatch."},
            {ERR_CODE_IPML_OverPressure_Alarm, $"{ERR_CODE_IPML_OverPressure_Alarm}: Low pressure module is overpressure alarm."},
            {ERR_CODE_IPML_OverPressure_Protection, $"{ERR_CODE_IPML_OverPressure_Protection}: Low pressure module is overpressure protection."},
            {ERR_CODE_IPMH_OverPressure_Alarm, $"{ERR_CODE_IPMH_OverPressure_Alarm}: High pressure module is overpressure alarm."},
            {ERR_CODE_IPMH_OverPressure_Protection, $"{ERR_CODE_IPMH_OverPressure_Protection}: High pressure module is overpressure protection."},
            {ERR_CODE_EPM_OverPressure_Alarm, $"{ERR_CODE_EPM_OverPressure_Alarm}: External pressure module is overpressure alarm."},
            {ERR_CODE_EPM_OverPressure_Protection, $"{ERR_CODE_EPM_OverPressure_Protection}: External pressure module is overpressure protection."},
            {ERR_CODE_EPM_GasCircuitWithouConnection, $"{ERR_CODE_EPM_GasCircuitWithouConnection}: External pressure module unconnect gas circuit."},
            {ERR_CODE_BPM_OverPressure, $"{ERR_CODE_BPM_OverPressure}: Barometer pressure module is overpressure."}
        };


    }
}
