/*
 * Holds one calibration record as plain settable data: an identifier, range and time kept as
 * strings, a record type, and a list of standard/indicating value pairs that starts empty rather
 * than null.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IXVOTRA.DataCenter.Data.CalibrationRecord;
/// <summary>
/// 校准记录
/// </summary>
public class CalibrationRecord
{
    public CalibrationRecord()
    {
    }

    public string ID { get; set; }

    public string Range { get; set; }

    public string CalibrationTime { get; set; }

    public List<CalibrationValue> CalibrationValues { get; set; } = new();

    public CalibrationRecordType type { get; set; }
}

public class CalibrationValue
{
    public string StandardValues { get; set; }
    public string IndicatingValues { get; set; }
}
