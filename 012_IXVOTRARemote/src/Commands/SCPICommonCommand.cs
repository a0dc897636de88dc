/*
 * Registers the common star commands on one SCPI instance. The enable registers ese and sre are
 * locals captured by the handlers, so each Initialize call gets its own pair, while the event
 * status is kept on the instance. Handlers return null when no reply is sent, and set EXE when a
 * value is rejected or the backend reports a failure.
 */
using IXVOTRA.NngClient.API;
using Xmas12.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// IEEE 488.2 共通命令。狀態暫存器由 SCPI 實體保存，儀器資訊與重置經由 NngClient 交給後端。
    /// </summary>
    public static class SCPICommonCommand
    {
        // Standard Event Status Register bits.
        const int OPC = 0x01, EXE = 0x10;
        // Status Byte bits.
        const int ESB = 0x20, MSS = 0x40;

        public static void Initialize(SCPI scpi)
        {
            var ese = 0;
            var sre = 0;
            // With EXE set in the event status and ese = 16, the status byte is ESB (32); if sre
            // also has 32, MSS is added, giving 96.
            int Stb() { var stb = (scpi.EventStatus & ese) != 0 ? ESB : 0; return (stb & sre) != 0 ? stb | MSS : stb; }

            scpi.AddCommand("*IDN?", (_, __) =>
            {
                var host = SystemAPI.GetProductInfo()?.Host;
                if (host == null) { scpi.EventStatus |= EXE; return null; }
                return $"{host.FactoryName},{host.Model},{host.SN},{host.FirmwareVersion}";
            });
            scpi.AddCommand("*RST", (_, __) =>
            {
                if (!ControllerAPI.SetMeasure()) scpi.EventStatus |= EXE;
                return null;
            });
            scpi.AddCommand("*TST?", (_, __) =>
            {
                var diagnosis = SystemAPI.GetLiveDiagnosisCollections()?.DiagnosisList;
                // Replies with the first live diagnosis's exception code, and "0" when there is
                // none or the list cannot be read.
                return diagnosis == null || diagnosis.Count == 0 ? "0" : diagnosis[0].ExceptionCode.ToString();
            });
            scpi.AddCommand("*CLS", (_, __) => { scpi.EventStatus = 0; return null; });
            // Reading the register clears it, so a second *ESR? returns 0 unless a new event
            // occurred.
            scpi.AddCommand("*ESR?", (_, __) => { var esr = scpi.EventStatus; scpi.EventStatus = 0; return esr.ToString(); });
            scpi.AddCommand("*ESE", (args, _) => SetRegister(scpi, args, v => ese = v));
            scpi.AddCommand("*ESE?", (_, __) => ese.ToString());
            // MSS is cleared from the service request enable, since Stb works it out from the
            // other bits.
            scpi.AddCommand("*SRE", (args, _) => SetRegister(scpi, args, v => sre = v & ~MSS));
            scpi.AddCommand("*SRE?", (_, __) => sre.ToString());
            scpi.AddCommand("*STB?", (_, __) => Stb().ToString());
            // Commands run one at a time, so every earlier command is complete here.
            scpi.AddCommand("*OPC", (_, __) => { scpi.EventStatus |= OPC; return null; });
            scpi.AddCommand("*OPC?", (_, __) => "1");
            scpi.AddCommand("*WAI", (_, __) => null);
        }

        private static string SetRegister(SCPI scpi, string args, Action<int> set)
        {
            // Only 0 to 255 is accepted; "*ESE 300" or text that is not a number sets EXE and
            // leaves the register unchanged.
            if (int.TryParse(args, out var value) && value >= 0 && value <= 255)
                set(value);
            else
                scpi.EventStatus |= EXE;
            return null;
        }
    }
}
