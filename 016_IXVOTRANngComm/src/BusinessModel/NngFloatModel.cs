/*
 * Wraps a single float; the empty constructor leaves FloatModel at 0.
 */
namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngFloatModel
    {
        public float FloatModel { get; set; }

        public NngFloatModel() { }

        public NngFloatModel(float floatModel)
        {
            FloatModel = floatModel;
        }
    }
}
