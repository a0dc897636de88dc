/*
 * Encodes and decodes message payloads in the form SerializeType selects. Text uses UTF-8 JSON
 * through Newtonsoft.Json, MsgPackCSharp uses plain MessagePack, and every other value uses
 * LZ4-compressed MessagePack. Both envelope classes use it for their Data.
 */
using System;
using System.Text;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;

namespace Xmas12.Message.NNG.Serialization
{
    /// <summary>
    /// Payload codec. DTOs are plain classes, so MessagePack runs contractless.
    /// </summary>
    public static class NngSerializer
    {
        private static readonly MessagePackSerializerOptions MsgPackOptions =
            MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

        /// <summary>
        /// Output written with LZ4 can be read only with the same options, and Deserialize picks
        /// them for the same SerializeType.
        /// </summary>
        private static readonly MessagePackSerializerOptions Lz4Options =
            MsgPackOptions.WithCompression(MessagePackCompression.Lz4BlockArray);

        public static byte[] Serialize<T>(T model, SerializeType serializeType)
        {
            // The runtime type is encoded, so a model passed as object or as a base type keeps all
            // its members; a null model falls back to T.
            var type = model?.GetType() ?? typeof(T);
            switch (serializeType)
            {
                case SerializeType.Text:
                    return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
                case SerializeType.MsgPackCSharp:
                    return MessagePackSerializer.Serialize(type, model, MsgPackOptions);
                // Binary, Bin and any unlisted byte value all land here.
                default:
                    return MessagePackSerializer.Serialize(type, model, Lz4Options);
            }
        }

        public static T Deserialize<T>(byte[] data, SerializeType serializeType)
        {
            // Empty or missing data gives default, for example for a message sent without a
            // payload.
            if (data == null || data.Length == 0) return default;
            switch (serializeType)
            {
                case SerializeType.Text:
                    return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
                case SerializeType.MsgPackCSharp:
                    return MessagePackSerializer.Deserialize<T>(data, MsgPackOptions);
                default:
                    return MessagePackSerializer.Deserialize<T>(data, Lz4Options);
            }
        }
    }
}
