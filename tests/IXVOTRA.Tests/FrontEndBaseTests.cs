/*
 * Checks two front-end rules: the numeric keyboard's range check and the language strings. The
 * range test builds ValueRangeType values with closed, open and absent bounds and probes edge
 * inputs through TryAccept. The strings test climbs from the test binaries to the solution folder
 * and scrapes every literal index key from three source trees. It then requires each key to be in
 * the shipped English JSON and checks lookups, including the fallback for a culture with no
 * strings file of its own. It changes the global current culture, so it restores the culture in
 * finally.
 */
using System.Text.RegularExpressions;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.Tests;

// The front end's base libraries are WPF projects; their plain rules are compiled in here from
// the same source files (see the csproj) and read the shipped config/ files.
public class FrontEndBaseTests
{
    [Fact]
    public void NumericKeyboardAcceptsOnlyValuesInsideTheRange()
    {
        // With no flags, both bounds count as inside, and the unit text follows the bracketed
        // bounds in RangeText, as checked below.
        var inclusive = new ValueRangeType(0, 100, " kPa");
        Assert.True(inclusive.TryAccept("0", out _));
        Assert.True(inclusive.TryAccept("100", out double value));
        Assert.Equal(100, value);
        // 100.01 lies just above the upper bound and -0.5 just below the lower one, so both are
        // refused.
        Assert.False(inclusive.TryAccept("100.01", out _));
        Assert.False(inclusive.TryAccept("-0.5", out _));
        // Empty text is refused rather than read as zero.
        Assert.False(inclusive.TryAccept("", out _));
        // 1e400 is beyond double's range, so it must not pass as a value.
        Assert.False(inclusive.TryAccept("1e400", out _));
        Assert.Equal("[0, 100] kPa", inclusive.RangeText);

        // With both flags false, both bounds are excluded: 0 and 100 are refused while 99.9 just
        // inside passes.
        var exclusive = new ValueRangeType(0, 100, " %", false, false);
        Assert.False(exclusive.TryAccept("0", out _));
        Assert.False(exclusive.TryAccept("100", out _));
        Assert.True(exclusive.TryAccept("99.9", out _));

        // Without bounds, any number passes, even a large negative one, but text that is not a
        // number is still refused.
        var unbounded = new ValueRangeType(" kPa", false, true);
        Assert.True(unbounded.TryAccept("-123456", out _));
        Assert.False(unbounded.TryAccept("abc", out _));
    }

    [Fact]
    public void ShippedStringsHoldEveryKeyTheFrontEndAsksFor()
    {
        // Climbs parent folders until the solution file is found; if none holds it,
        // GetDirectoryName eventually yields null and Path.Combine throws.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "IXVOTRA.sln")))
            root = Path.GetDirectoryName(root)!;
        // Time zone keys are looked up without a literal index, so they are added to the set by
        // hand and must be shipped too.
        var keys = new SortedSet<string>(SystemConfig.Instance.TimeZoneList.Select(t => t.Key));
        foreach (string part in new[] { "001_Framework", "009_IXVOTRAUI", "013_IXVOTRA" })
        {
            foreach (string file in Directory.EnumerateFiles(Path.Combine(root, part, "src"), "*.cs", SearchOption.AllDirectories))
            {
                // Indexing with a literal: language resources, but not WPF's Resources or NLog's Variables.
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"([A-Za-z_][\w.]*)\s*\[\s*""([^""]+)""\s*\]"))
                {
                    // For text such as lang["DoYouWantToRestart"], group 1 is "lang" and group 2
                    // is the key. Keys starting with CommonText are left out as well.
                    if (!m.Groups[1].Value.EndsWith("Resources") && !m.Groups[1].Value.EndsWith("Variables") && !m.Groups[2].Value.StartsWith("CommonText"))
                        keys.Add(m.Groups[2].Value);
                }
            }
        }
        // This guards against a scan that silently finds almost nothing, for example after a
        // folder rename.
        Assert.True(keys.Count > 300);

        // The English file is a flat JSON object that maps each key to its text.
        var shipped = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(root, "017_Configuration/config/languages/en-US.json")))!;
        Assert.DoesNotContain(keys, k => !shipped.ContainsKey(k));
        LanguageResource english = LanguageHelper.GetCurrentLanguageResource();
        Assert.Equal("Do you want to restart?", english["DoYouWantToRestart"]);
        // An unknown key yields the key itself, not an exception or an empty string.
        Assert.Equal("NoSuchKey", english["NoSuchKey"]);

        // A listed culture without its own strings file falls back to English.
        string culture = UserConfig.Instance.CurrentCulture;
        try
        {
            UserConfig.Instance.CurrentCulture = "ja-JP";
            // The language name is the culture plus ".xaml" even though this culture has no
            // strings of its own.
            Assert.Equal("ja-JP.xaml", LanguageHelper.GetCurrentLanguageName("ja-JP"));
            Assert.Equal("Do you want to restart?", LanguageHelper.GetCurrentLanguageResource()["DoYouWantToRestart"]);
        }
        finally
        {
            UserConfig.Instance.CurrentCulture = culture;
            // This is called for its effect after the culture is restored, so later tests get the
            // original language again.
            LanguageHelper.GetCurrentLanguageResource();
        }
    }
}
