using Xmas12.Business.ProcessFunctions;

namespace Xmas12.Business.Pressure
{
    /// <summary>A functional item: its variables and its process functions.</summary>
    public interface IFunctionalItem
    {
        VarManager VarMgr { get; }
        FunctionManager FuncMgr { get; }
    }

    public partial class PressureFunctionalItem : IFunctionalItem
    {
    }

    /// <summary>The item of a channel that spans all its ranges (auto range); it is not controlled to.</summary>
    public class PressureFunctionalItem_AutoRange : PressureFunctionalItem
    {
        public PressureFunctionalItem_AutoRange(PressureChannel channel, string name, TPressureRange innerRange) : base(channel, name, innerRange)
        {
        }
    }
}
