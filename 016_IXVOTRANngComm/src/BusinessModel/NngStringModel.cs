/*
 * Wraps a single string; the empty constructor leaves StringValue null.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngStringModel
    {
        public string StringValue { get; set; }

        public NngStringModel() { }

        public NngStringModel(string stringValue)
        {
            StringValue = stringValue;
        }
    }
}
