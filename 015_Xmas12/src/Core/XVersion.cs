using System.Text.RegularExpressions;

namespace Xmas12.Core
{
    /// <summary>
    /// A firmware or hardware version as the device reports it, e.g. "MPC-HP 1.0.3.4": the text
    /// before the numbers is the category.
    /// </summary>
    public class XVersion
    {
        /// <summary>
        /// The lazy category stops before trailing spaces, underscores and v's ahead of the digits,
        /// so "FW_v2.1" gives category "FW" and number "2.1".
        /// </summary>
        private static readonly Regex _Pattern = new Regex(@"^(?<cat>.*?)[\s_vV]*(?<num>\d+(\.\d+)*)\s*$");

        /// <summary>
        /// Each read returns a new, empty version.
        /// </summary>
        public static XVersion Default => new XVersion();

        private string _Text = string.Empty;

        public XVersion() { }

        public string Text
        {
            get => _Text;
            set
            {
                // Null becomes empty text, which gives an empty category and Major 0.
                _Text = value?.Trim() ?? string.Empty;
                var m = _Pattern.Match(_Text);
                Category = m.Success ? m.Groups["cat"].Value.Trim() : _Text;
                var parts = m.Success ? m.Groups["num"].Value.Split('.') : new string[0];
                Major = parts.Length > 0 ? int.Parse(parts[0]) : 0;
            }
        }

        public string Category { get; private set; } = string.Empty;

        public int Major { get; private set; }

        public static bool IsValid(XVersion version) => version != null && !string.IsNullOrEmpty(version.Text);

        public override string ToString() => Text;
    }
}
