/*
 * Static holders for controller live data; both are null until they are assigned.
 */
using IXVOTRA.Common;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngClient.Model;

namespace IXVOTRA.NngClient.NngData
{
    static class NngControllerData
    {
        /// <summary>
        /// Replaced on every LiveData topic message by ControllerSubClient.
        /// </summary>
        internal static NngLiveData? NngLiveData { get; set; }
        internal static LiveData? LiveData { get; set; }
    }
}
