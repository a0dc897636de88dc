/*
 * Wraps an int array; the count constructor allocates that many zeros, while the empty one leaves
 * it null.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngIntgerArrayModel
    {
        public int[] IntgerArrayValue { get; set; }

        public NngIntgerArrayModel() { }

        /// <summary>
        /// A negative count throws.
        /// </summary>
        public NngIntgerArrayModel(int count)
        {
            IntgerArrayValue = new int[count];
        }
    }
}
