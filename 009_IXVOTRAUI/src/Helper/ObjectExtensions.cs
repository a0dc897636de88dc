using Newtonsoft.Json;

namespace IXVOTRA.UI.Helper
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// A deep copy through JSON, so lists can be changed while their copy is enumerated.
        /// Only serializable public state is copied; the caller casts to the source type.
        /// </summary>
        public static object DeepClone(this object obj)
        {
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(obj), obj.GetType());
        }
    }
}
