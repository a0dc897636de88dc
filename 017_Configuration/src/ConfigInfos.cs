namespace Configuration
{
    /// <summary>
    /// A UI language: SystemCode is the culture the program stores ("en"), LanguageName names its strings ("en-US").
    /// </summary>
    public class ExCultureInfo
    {
        public string SystemCode { get; set; }
        public string Name { get; set; }
        public string LanguageName { get; set; }
        public string FontCode { get; set; }
        public string FontSize { get; set; }
    }

    /// <summary>
    /// A handwriting recognition language of the alphabet keyboard.
    /// </summary>
    public class ExHandWriteCultureInfo
    {
        public string CultureCode { get; set; }
        public string CultureName { get; set; }
        public bool IsEnable { get; set; }
    }

    /// <summary>
    /// A time zone choice: UTC offset text, language key of its name and the zone code sent to the back end.
    /// </summary>
    public class ExTimeZoneInfo
    {
        public string UTC { get; set; }
        public string Key { get; set; }
        public string Code { get; set; }
    }

    public class ExSeparatorInfo
    {
        public string Separator { get; set; }
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// A date order: Code is the three parts joined without separator ("yyyyMMdd").
    /// </summary>
    public class ExDateFormatInfo
    {
        public string First { get; set; }
        public string Second { get; set; }
        public string Third { get; set; }
        public bool IsCurrent { get; set; }
        public string Code => First + Second + Third;
    }

    /// <summary>
    /// A valve chosen for the valve aging test, by its tag.
    /// </summary>
    public class ValveInfo
    {
        public string Tag { get; set; }
        public bool IsChecked { get; set; }
    }
}
