/*
 * Wraps a single int; the empty constructor leaves IntgerValue at 0.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngIntgerModel
    {
        public int IntgerValue { get; set; }

        public NngIntgerModel() { }

        public NngIntgerModel(int intgerValue)
        {
            IntgerValue = intgerValue;
        }
    }
}
