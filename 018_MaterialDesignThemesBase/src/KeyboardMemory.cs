namespace MaterialDesignThemesBase
{
    /// <summary>
    /// Whether an alphabet keyboard offers earlier entries (its memory) to pick from.
    /// </summary>
    public enum KeyboardMemoryType
    {
        None = 0,
        Close = 1,
    }

    /// <summary>
    /// One remembered keyboard entry.
    /// </summary>
    public class XKeyboardMemoryDataVM
    {
        public string ID { get; set; }
        public string MemoryValue { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
