/*
 * Enum-like struct pairing fixed integer ids with display names taken from the language resource.
 * The static instances are rebuilt from that resource in the static constructor and on every
 * GetTypeList call, so names follow the current language. Equality, hashing and Parse all go by Id
 * alone, and the name plays no part.
 */
namespace IXVOTRA.UI;

using Configuration;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// StepMode 枚举
/// </summary>
public struct StepMode
{
    public int Id { get; set; }
    public string Name { get; set; }

    public const int UNKNOWN = 0;
    public const int STEPPOINT = 1;
    public const int PERCENTAGE = 2;
    public const int ENGINEERINGUNIT = 3;
    public const int CUSTOM = 4;

    private static StepMode _Unknown;
    public static StepMode Unknown => _Unknown;

    private static StepMode _StepPoint;
    public static StepMode StepPoint => _StepPoint;

    private static StepMode _Percentage;
    public static StepMode Percentage => _Percentage;

    private static StepMode _EngineeringUnit;
    public static StepMode EngineeringUnit => _EngineeringUnit;

    private static StepMode _Custom;
    public static StepMode Custom => _Custom;

    /// <summary>
    /// Fills the static instances before the type is first used, so the properties never return a
    /// nameless default.
    /// </summary>
    static StepMode()
    {
        RefreshList();
    }

    private StepMode(int id, string name)
    {
        Id = id;
        Name = name;
    }

    /// <summary>
    /// Refreshes the localized names first, then returns the four selectable modes; Unknown is left
    /// out.
    /// </summary>
    public static List<StepMode> GetTypeList()
    {
        RefreshList();
        return new List<StepMode> { _StepPoint, _Percentage, _EngineeringUnit, _Custom};
    }

    private static void RefreshList()
    {
        var languageRes = LanguageHelper.LanguageResource;

        _Unknown = new StepMode(UNKNOWN, languageRes["Unknown"]);
        _StepPoint = new StepMode(STEPPOINT, languageRes["StepPoint"]);
        _Percentage = new StepMode(PERCENTAGE, languageRes["Percentage"]);
        _EngineeringUnit = new StepMode(ENGINEERINGUNIT, languageRes["EngineeringUnit"]);
        _Custom = new StepMode(CUSTOM, languageRes["Custom"]);
    }

    public override string ToString()
    {
        return Name;
    }

    public static bool operator ==(StepMode p1, StepMode p2)
    {
        return p1.Id == p2.Id;
    }

    public static bool operator !=(StepMode p1, StepMode p2)
    {
        return p1.Id != p2.Id;
    }

    /// <summary>
    /// A null or non-StepMode argument makes the unboxing cast throw, and the catch turns that into
    /// false.
    /// </summary>
    public override bool Equals(object obj)
    {
        try
        {
            StepMode b = (StepMode)obj;
            return this.Id == b.Id;
        }
        catch
        {
            return false;
        }
    }

    public bool IsUnknown()
    {
        return this.Id == StepMode.Unknown.Id;
    }

    public override int GetHashCode()
    {
        return this.Id;
    }

    /// <summary>
    /// An id that is not in the list, such as 0 or 5, yields default(StepMode): Id 0 with a null
    /// Name. IsUnknown is then true, but ToString returns null.
    /// </summary>
    public static StepMode Parse(int id)
    {
        var list = StepMode.GetTypeList();
        return list.FirstOrDefault(t => t.Id == id);
    }
}
