namespace Configuration
{
    /// <summary>
    /// The UI theme. The callers name the same two themes in several ways; the aliases keep them equal.
    /// </summary>
    public enum ThemeType
    {
        Light = 0,
        Dark = 1,
        White = Light,
        LightTheme = Light,
        Black = Dark,
        BlackTheme = Dark,
        ThemeDark = Dark,
        DarkTheme = Dark,
    }
}
