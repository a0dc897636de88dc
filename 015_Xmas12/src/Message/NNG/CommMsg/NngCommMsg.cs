using MessagePack;
using MessagePack.Resolvers;
using Xmas12.Message.NNG.CommMsg.Enums;
using Xmas12.Message.NNG.Serialization;

namespace Xmas12.Message.NNG.CommMsg
{
    /// <summary>
    /// Request/reply envelope. On the wire it is this object as contractless MessagePack; Data holds
    /// the model encoded by SerializeType.
    /// </summary>
    public class NngCommMsg
    {
        private static readonly MessagePackSerializerOptions FrameOptions =
            MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

        public string MethodName { get; set; }
        public SerializeType SerializeType { get; set; }
        public byte[] Data { get; set; }
        public MsgStatus Status { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>The other side answered without an error.</summary>
        [IgnoreMember]
        public bool IsOK => Status == MsgStatus.Success;

        public NngCommMsg() { }

        public NngCommMsg(string methodName, byte[] data, SerializeType serializeType)
        {
            MethodName = methodName;
            Data = data;
            SerializeType = serializeType;
        }

        public static NngCommMsg Create<T>(string methodName, T model, SerializeType serializeType)
        {
            return new NngCommMsg(methodName, NngSerializer.Serialize(model, serializeType), serializeType);
        }

        public static NngCommMsg CreateError(string methodName, string errorMessage)
        {
            return new NngCommMsg { MethodName = methodName, Status = MsgStatus.Error, ErrorMessage = errorMessage };
        }

        /// <summary>
        /// The model carried, or default when the message is an error or has no payload.
        /// </summary>
        public T GetNngModel<T>()
        {
            if (Status == MsgStatus.Error) return default;
            return NngSerializer.Deserialize<T>(Data, SerializeType);
        }

        public byte[] ToBytes()
        {
            return MessagePackSerializer.Serialize(this, FrameOptions);
        }

        public static NngCommMsg FromBytes(byte[] frame)
        {
            return MessagePackSerializer.Deserialize<NngCommMsg>(frame, FrameOptions);
        }
    }
}
