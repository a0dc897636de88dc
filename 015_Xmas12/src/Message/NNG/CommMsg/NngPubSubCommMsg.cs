/*
 * Wraps one published payload with its topic and encoding and lays it out as a single flat frame,
 * which Pub sends and Sub parses. Create and GetNngModel pass the payload through NngSerializer
 * with the message's SerializeType. ToBytes and FromBytes convert between the object and that
 * frame.
 */
using System;
using System.Text;
using Xmas12.Message.NNG.Serialization;

namespace Xmas12.Message.NNG.CommMsg
{
    /// <summary>
    /// Published message. Frame: UTF-8 topic, a 0 byte, the SerializeType byte, then the payload,
    /// so a SUB socket can filter on the topic prefix.
    /// </summary>
    public class NngPubSubCommMsg
    {
        public string Topic { get; set; }
        public SerializeType SerializeType { get; set; }
        public byte[] Data { get; set; }

        public NngPubSubCommMsg(string topic, byte[] data, SerializeType serializeType)
        {
            Topic = topic;
            Data = data;
            SerializeType = serializeType;
        }

        public static NngPubSubCommMsg Create<T>(string topic, T model, SerializeType serializeType)
        {
            return new NngPubSubCommMsg(topic, NngSerializer.Serialize(model, serializeType), serializeType);
        }

        public T GetNngModel<T>()
        {
            return NngSerializer.Deserialize<T>(Data, SerializeType);
        }

        public byte[] ToBytes()
        {
            var topic = Encoding.UTF8.GetBytes(Topic ?? "");
            var data = Data ?? new byte[0];
            // The frame holds two bytes beyond topic and payload: the 0 separator, left at its
            // default value, and the SerializeType byte. Example: topic "ab" with 3 payload bytes
            // gives 7 bytes, a b 0 type d1 d2 d3.
            var frame = new byte[topic.Length + 2 + data.Length];
            Buffer.BlockCopy(topic, 0, frame, 0, topic.Length);
            frame[topic.Length + 1] = (byte)SerializeType;
            Buffer.BlockCopy(data, 0, frame, topic.Length + 2, data.Length);
            return frame;
        }

        public static NngPubSubCommMsg FromBytes(byte[] frame)
        {
            // The first 0 byte ends the topic. UTF-8 yields a 0 byte only for the character
            // U+0000, so a topic must not contain it.
            int end = Array.IndexOf(frame, (byte)0);
            // The separator and the type byte after it must both be present, but the payload may
            // be empty. In the 7-byte example, end is 2, the type is at 3, and the payload is
            // 7-2-2=3 bytes from index 4.
            if (end < 0 || end + 1 >= frame.Length) throw new FormatException("Not a published message frame.");
            var data = new byte[frame.Length - end - 2];
            Buffer.BlockCopy(frame, end + 2, data, 0, data.Length);
            return new NngPubSubCommMsg(Encoding.UTF8.GetString(frame, 0, end), data, (SerializeType)frame[end + 1]);
        }
    }
}
