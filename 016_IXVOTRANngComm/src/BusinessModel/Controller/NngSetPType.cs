/*
 * Wraps a single PressureType value as a request object of its own.
 */
using Xmas12.Core;

namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngSetPType
    {
        public PressureType PType { get; set; }
    }
}
