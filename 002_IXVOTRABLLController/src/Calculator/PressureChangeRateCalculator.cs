/*
 * Keeps a fixed-size ring of pressure samples, each paired with the controller running status, and
 * computes statistics over the newest samples. AddPressureKpa appends until Capacity items exist
 * and then overwrites the oldest slot at Head. Head marks the next write, and the slot just before
 * it holds the newest sample. Each query turns a time span into a sample count by dividing by the
 * heartbeat and finds that many newest samples, wrapping past the end of the list if needed. It
 * then returns the average rate, the peak-to-peak spread, or whether pressure rose at every step.
 * Reset empties the ring.
 */
using IXVOTRA.BLL.Controller.ControlTask;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Calculator;

public class PressureChangeRateCalculator
{
    /// <summary>
    /// Ring storage that grows through Add until it holds Capacity items; after that, slots are
    /// only overwritten by index.
    /// </summary>
    List<Item> _LivePressureList;

    public int TimeSpanMilliSeconds { get; private set; }

    public int HeartbeatMilliSeconds { get; private set; }

    public IReadOnlyList<Item> LivePressureList => _LivePressureList;

    public int Capacity { get; private set; }

    /// <summary>
    /// Slot the next sample goes to; until the ring fills, it also equals the number of stored
    /// samples.
    /// </summary>
    public int Head { get; private set; }

    /// <summary>
    /// Set once the list reaches Capacity; only Reset clears it.
    /// </summary>
    bool IsFull { get; set; }

    public int Count
    {
        get
        {
            if (IsFull) return Capacity;
            else return Head;
        }
    }

    public PressureChangeRateCalculator(int timeSpanMilliseconds, int heartbeatMilliseconds)
    {
        TimeSpanMilliSeconds = timeSpanMilliseconds;
        HeartbeatMilliSeconds = heartbeatMilliseconds;
        // Capacity is the ceiling of span divided by heartbeat: a 10000 ms span at a 300 ms
        // heartbeat gives 10299 / 300 = 34 slots. A heartbeat of 0 throws DivideByZeroException.
        Capacity = (timeSpanMilliseconds + heartbeatMilliseconds - 1) / heartbeatMilliseconds;
        _LivePressureList = new List<Item>(Capacity);
        Head = 0;
        IsFull = false;
    }

    public void Reset()
    {
        // The indexes and the stored items are cleared.
        _LivePressureList.Clear();
        Head = 0;
        IsFull = false;
    }

    //利用Head和Capacity计算最后取得的len长度值的起末下标
    private (int, int) GetLastSectionWithFixedLength(int len)
    {
        int n = Count;
        if (len == 0 || len > n)
        {
            return (-1, -1);    //无效下标
        }

        // The newest sample sits just before Head, and a Head of 0 wraps to the last slot.
        // Example: 5 stored samples, Head 2 and len 3 give tail 1 and head -1 + 5 = 4. The section
        // is then slots 4, 0, 1, with head greater than tail.
        int tail = Head - 1;
        if (tail < 0) tail += n;

        int head = tail - len + 1;
        if (head < 0) head += n;

        return (head, tail);
    }

    //添加一个压力值及此时的运行状态
    public void AddPressureKpa(float pressure_kPa, ControllerRunningStatus status)
    {
        if (IsFull)
        {
            // Full ring: overwrite the oldest sample, which sits at Head, then advance Head,
            // wrapping to 0 at Capacity.
            _LivePressureList[Head] = new Item(pressure_kPa, status);
            if (Head + 1 < Capacity) Head++;
            else Head = 0;
        }
        else
        {
            // Still filling: append. When the last free slot is taken, mark the ring full and
            // point Head at slot 0, which now holds the oldest sample.
            _LivePressureList.Add(new Item(pressure_kPa, status));
            int c = _LivePressureList.Count;
            if (c == Capacity)
            {
                IsFull = true;
                Head = 0;
            }
            else Head = c;
        }
    }

    //计算平均压力变化率，单位kPa/s
    //timeSeconds：计算的时间跨度，单位秒，该跨度内的数据用于计算。只支持整数。若设为0，返回NaN
    public float CalculateAvgRateKpaPerSecond(int timeSeconds)
    {
        // Integer division truncates: 2 s at a 300 ms heartbeat gives 2000 / 300 = 6 samples.
        int vSampleCount = timeSeconds * 1000 / HeartbeatMilliSeconds;

        (int, int) vSection = GetLastSectionWithFixedLength(vSampleCount);
        // Too few stored samples gives NaN; otherwise the rate is the newest minus the oldest
        // sample of the section, over timeSeconds. At a 500 ms heartbeat, timeSeconds 2 takes 4
        // samples, and readings of 100 then 104 kPa give (104 - 100) / 2 = 2 kPa/s.
        if (vSection.Item1 == -1 || vSection.Item2 == -1) return float.NaN;
        else return (_LivePressureList[vSection.Item2].Pressure_kPa - _LivePressureList[vSection.Item1].Pressure_kPa) / timeSeconds;
    }

    //计算特定时间内的压力波动峰峰值，单位：kPa
    //timeSeconds：计算的时间跨度，单位秒，该跨度内的数据用于计算。
    public float CalculatePeaktoPeakPressurekPa(int timeSeconds)
    {
        // The cast -1 status is never read, because status checking is off on this path.
        return CalculatePeaktoPeakPressurekPa(timeSeconds, false, (ControllerRunningStatus)(-1));
    }

    //计算特定时间内的压力波动峰峰值，单位：kPa
    //timeSeconds：计算的时间跨度，单位秒，该跨度内的数据用于计算。
    //若期间存在与status不同的运行状态，返回NaN
    public float CalculatePeaktoPeakPressurekPa(int timeSeconds, ControllerRunningStatus status)
    {
        return CalculatePeaktoPeakPressurekPa(timeSeconds, true, status);
    }

    private float CalculatePeaktoPeakPressurekPa(int timeSeconds, bool isCheckStatus, ControllerRunningStatus status)
    {
        int vSampleCount = timeSeconds * 1000 / HeartbeatMilliSeconds;

        int vCount = Count;
        // Asking for more samples than are stored gives NaN.
        if (vSampleCount > vCount)
        {
            return float.NaN;
        }

        //这里tail是最后一个值的位置，不是“开区间”
        int vTail = Head - 1;
        if (vTail < 0) vTail += vCount;

        int vHead = vTail - vSampleCount + 1;
        if (vHead < 0) vHead += vCount;

        float vMin = float.MaxValue;        //初始化为最大值
        float vMax = float.MinValue;        //初始化为最小值

        // If vTail is not before vHead, the section is contiguous. Otherwise it wraps, and the
        // scan covers slots 0..vTail and then vHead to the end of the list.
        if (vTail >= vHead)
        {
            if (isCheckStatus)
            {
                bool vSucc = false;
                for (int i = vHead; i <= vTail; i++)
                {
                    if (_LivePressureList[i].Status != status) //该段数据中存在其他运行状态
                    {
                        vSucc = true;
                        break;
                    }

                    float vItem = _LivePressureList[i].Pressure_kPa;
                    if (vItem < vMin) vMin = vItem;
                    if (vItem > vMax) vMax = vItem;
                }
                // vSucc becomes true at the first sample with another status; min and max then
                // become NaN, so the returned difference is NaN.
                if (vSucc)
                {
                    vMin = vMax = float.NaN;
                }
            }
            else
            {
                for (int i = vHead; i <= vTail; i++)
                {
                    float vItem = _LivePressureList[i].Pressure_kPa;
                    if (vItem < vMin) vMin = vItem;
                    if (vItem > vMax) vMax = vItem;
                }
            }
        }
        else
        {
            if (isCheckStatus)
            {
                //这里tail是最后一个值的位置，不是“开区间”
                bool vSucc = false;
                for (int i = 0; i <= vTail; i++)
                {
                    if (_LivePressureList[i].Status != status)
                    {
                        vSucc = true;
                        break;
                    }

                    float vItem = _LivePressureList[i].Pressure_kPa;
                    if (vItem < vMin) vMin = vItem;
                    if (vItem > vMax) vMax = vItem;
                }
                // The second half of the wrapped section is scanned only if the first half had no
                // other status.
                if (!vSucc)
                {
                    for (int i = vHead; i < vCount; i++)
                    {
                        if (_LivePressureList[i].Status != status)
                        {
                            vSucc = true;
                            break;
                        }
                        float vItem = _LivePressureList[i].Pressure_kPa;
                        if (vItem < vMin) vMin = vItem;
                        if (vItem > vMax) vMax = vItem;
                    }
                }
                if (vSucc)
                {
                    vMin = vMax = float.NaN;
                }
            }
            else
            {
                for (int i = 0; i <= vTail; i++)
                {
                    float vItem = _LivePressureList[i].Pressure_kPa;
                    if (vItem < vMin) vMin = vItem;
                    if (vItem > vMax) vMax = vItem;
                }

                for (int i = vHead; i < vCount; i++)
                {
                    float vItem = _LivePressureList[i].Pressure_kPa;
                    if (vItem < vMin) vMin = vItem;
                    if (vItem > vMax) vMax = vItem;
                }
            }
        }

        // Peak-to-peak is max minus min: samples 100.8, 101.5 and 101.2 give 101.5 - 100.8 = 0.7
        // kPa.
        return vMax - vMin;
    }

    //计算过去特定时间内的压力值是否一直上升
    public bool IsLastPressureContinuousRise(int timeSeconds, double deltaValueForCheckRised)
    {
        int vSampleCount = timeSeconds * 1000 / HeartbeatMilliSeconds;

        (int vHead, int vTail) vSection = GetLastSectionWithFixedLength(vSampleCount);
        // Too few stored samples counts as not rising.
        if (vSection.vHead == -1 || vSection.vTail == -1) return false;
        // Adding Capacity to a wrapped tail lets i run down one straight range, while i % Capacity
        // maps it back to slots. Capacity 5, head 4 and tail 1 become tail 6, so the pairs (1,0)
        // and then (0,4) are compared.
        if (vSection.vTail < vSection.vHead) vSection.vTail += Capacity;
        for (int i = vSection.vTail; i > vSection.vHead; i--)
        {
            int _idx = i % Capacity;
            int _next_idx = (i - 1) % Capacity;
            // Each sample must exceed the one before it by more than deltaValueForCheckRised. A
            // section of one sample runs no comparison and returns true.
            if (!(_LivePressureList[_idx].Pressure_kPa > _LivePressureList[_next_idx].Pressure_kPa + deltaValueForCheckRised)) return false;
        }
        return true;
    }

    /// <summary>
    /// One stored sample: the pressure in kPa and the controller status at the moment it was added.
    /// </summary>
    public struct Item
    {
        public float Pressure_kPa;

        public ControllerRunningStatus Status;

        public Item(float pressurekPa, ControllerRunningStatus status)
        {
            Pressure_kPa = pressurekPa;
            Status = status;
        }
    }
}
