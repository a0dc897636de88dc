/*
 * A success flag with two strings, Data and ResponseData.
 */
namespace IXVOTRA.NngComm.BusinessModel.Remote
{
    public class NngRemoteForwardResponse
    {
        public bool IsSuccess { get; set; }
        public string Data { get; set; }
        public string ResponseData { get; set; }
    }
}
