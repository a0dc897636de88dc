namespace IXVOTRA.NngClient.Const
{
    /// <summary>
    /// Limits of the gas board's manual outputs as the front end lets them be keyed in: the
    /// pump PWM and the inlet/outlet proportional valves, each in percent.
    /// </summary>
    public static class GasControlDef
    {
        public static class Pump
        {
            public const double Lrv = 0;
            public const double Urv = 100;
        }

        public static class VOutVIn
        {
            public const double Lrv = 0;
            public const double Urv = 100;
        }
    }
}
