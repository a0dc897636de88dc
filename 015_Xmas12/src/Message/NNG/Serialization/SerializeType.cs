namespace Xmas12.Message.NNG.Serialization
{
    /// <summary>
    /// How a payload is encoded. Binary and Bin are MessagePack with LZ4 block-array compression,
    /// MsgPackCSharp is plain MessagePack, Text is UTF-8 JSON.
    /// </summary>
    public enum SerializeType : byte
    {
        Binary = 0,
        Bin = 1,
        MsgPackCSharp = 2,
        Text = 3,
    }
}
