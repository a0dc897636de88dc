/*
 * Enum-like struct for round-trip versus one-way stepping, built the same way as StepMode. Each
 * GetTypeList call rebuilds the localized instances, and equality and hashing compare Id only.
 */
namespace IXVOTRA.UI;

using Configuration;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// StepTripMode 枚举
/// </summary>
public struct StepTripMode
{
    public int Id { get; set; }
    public string Name { get; set; }

    public const int UNKNOWN = 0;
    public const int ROUND = 1;
    public const int SINGLE = 2;

    private static StepTripMode _Unknown;
    public static StepTripMode Unknown => _Unknown;

    private static StepTripMode _Round;
    public static StepTripMode Round => _Round;

    private static StepTripMode _Single;
    public static StepTripMode Single => _Single;

    static StepTripMode()
    {
        RefreshList();
    }

    private StepTripMode(int id, string name)
    {
        Id = id;
        Name = name;
    }

    /// <summary>
    /// Refreshes the names, then offers only Round and Single; Unknown is never in the list.
    /// </summary>
    public static List<StepTripMode> GetTypeList()
    {
        RefreshList();
        return new List<StepTripMode> { _Round, _Single };
    }

    private static void RefreshList()
    {
        var languageRes = LanguageHelper.LanguageResource;

        _Unknown = new StepTripMode(UNKNOWN, languageRes["Unknown"]);
        _Round = new StepTripMode(ROUND, languageRes["RoundTrip"]);
        _Single = new StepTripMode(SINGLE, languageRes["OneWay"]);
    }

    public override string ToString()
    {
        return Name;
    }

    public static bool operator ==(StepTripMode p1, StepTripMode p2)
    {
        return p1.Id == p2.Id;
    }

    public static bool operator !=(StepTripMode p1, StepTripMode p2)
    {
        return p1.Id != p2.Id;
    }

    public override bool Equals(object obj)
    {
        // Null or any other type makes the cast throw, and the catch returns false.
        try
        {
            StepTripMode b = (StepTripMode)obj;
            return this.Id == b.Id;
        }
        catch
        {
            return false;
        }
    }

    public bool IsUnknown()
    {
        return this.Id == StepTripMode.Unknown.Id;
    }

    public override int GetHashCode()
    {
        return this.Id;
    }

    /// <summary>
    /// Ids other than 1 and 2 return default(StepTripMode), whose Id 0 matches UNKNOWN but whose
    /// Name is null.
    /// </summary>
    public static StepTripMode Parse(int id)
    {
        var list = StepTripMode.GetTypeList();
        return list.FirstOrDefault(t => t.Id == id);
    }
}
