namespace Xmas12.Protocols
{
    /// <summary>A frame a dispatcher exchanges; Telegram is its bytes on the wire.</summary>
    public interface ITelegram
    {
        byte[] Telegram { get; }
    }
}
