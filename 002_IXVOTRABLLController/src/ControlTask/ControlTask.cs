/*
 * Defines what a control task carries: an id, a function that receives its own task data and
 * returns a result, a cancellation source and a manual-reset event created unsignaled. Ids come
 * from a shared static counter, and ControlTaskResult pairs an id with an XResult.
 */
using IXVOTRA.Common;

namespace IXVOTRA.BLL.Controller.ControlTask;

public class ControlTaskData
{
    public ulong TaskId { get; private set; }

    public Func<ControlTaskData, ControlTaskResult> ExecuteFunc { get; private set; }

    public CancellationTokenSource CancellationTokenSource { get; private set; }

    public ManualResetEvent WaitEvent { get; private set; }

    public ControlTaskData(ulong taskId, Func<ControlTaskData, ControlTaskResult> exeFunc)
    {
        TaskId = taskId;
        ExecuteFunc = exeFunc;
        CancellationTokenSource = new CancellationTokenSource();
        WaitEvent = new ManualResetEvent(false);
    }
}

public static class ControlTaskIDGenerator
{
    private static ulong s_TaskId;

    public static ulong CurrentTaskId => s_TaskId;

    public static ulong GetNext()
    {
        // Interlocked.Increment gives concurrent callers distinct ids; the first call returns 1.
        return Interlocked.Increment(ref s_TaskId);
    }
}
public struct ControlTaskResult
{
    /// <summary>
    /// Empty uses id 0, which GetNext does not hand out because its first value is 1.
    /// </summary>
    public static readonly ControlTaskResult Empty = new ControlTaskResult(0, XResult.Success);

    public ulong TaskId { get; private set; }

    public XResult Result { get; private set; }

    public ControlTaskResult(ulong taskId, XResult result)
    {
        TaskId = taskId;
        Result = result;
    }

    public override string ToString() => $"{TaskId}, {Result}";
}
