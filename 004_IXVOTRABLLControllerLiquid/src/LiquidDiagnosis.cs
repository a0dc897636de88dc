using System.Collections.Generic;
using System.Linq;
using static IXVOTRA.BLL.Diagnosis.LiveDiagnosis;
using IXVOTRA.Common.Dictionary;
using Xmas12.Diagnosis;

namespace IXVOTRA.BLL.Controller.Liquid
{
    /// <summary>
    /// Reports the liquid board's faults every second. The board flags them in its six exception
    /// bytes: bit k (byte k / 8, bit k % 8, k from 1; bit 0 is the front door) is the k-th code of
    /// DiagnosisDic.LiquidDiagnosisDic in ascending order. Over target (200) is reported once until reset.
    /// </summary>
    public class LiquidDiagnosis
    {
        public static void Initialize(LiquidController controller)
        {
            DiagnosisMgr.Register(new InnerLiquidDiagnosis(1000, controller));
        }

        public class InnerLiquidDiagnosis : IDiagnosisable
        {
            private const int OverTargetCode = 200;
            private static readonly int[] s_Codes = DiagnosisDic.LiquidDiagnosisDic.Keys.OrderBy(o => o).ToArray();
            private static bool s_IsOverTargetTriggered = false;

            public InnerLiquidDiagnosis(int intervalMilliseconds, LiquidController controller)
            {
                IntervalMilliseconds = intervalMilliseconds;
                Controller = controller;
            }

            public int IntervalMilliseconds { get; private set; }

            public LiquidController Controller { get; private set; }

            public static void ResetOverTargetTriggeredFlag()
            {
                s_IsOverTargetTriggered = false;
            }

            public List<XException> Execute()
            {
                var exceptions = new List<XException>();
                byte[] bytes = Controller.LiquidBoard.Livedata.Exception?._exceptionBytes ?? new byte[0];
                for (int k = 1; k < bytes.Length * 8 && k <= s_Codes.Length; k++)
                {
                    if ((bytes[k / 8] & (1 << (k % 8))) == 0) continue;
                    int code = s_Codes[k - 1];
                    if (code == OverTargetCode)
                    {
                        if (s_IsOverTargetTriggered) continue;
                        s_IsOverTargetTriggered = true;
                    }
                    exceptions.Add(new XException(code, DiagnosisDic.LiquidDiagnosisDic[code], ExceptionLogLevel.Error, ExceptionLevel.Level_4_Fault));
                }
                return exceptions;
            }
        }
    }
}
