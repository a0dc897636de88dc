/*
 * Carries setup parameters as a string-to-string dictionary that starts empty, so each key can
 * appear only once.
 */
namespace IXVOTRA.NngComm.BusinessModel.Module
{
    public class NngSetupParameters
    {
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }
}
