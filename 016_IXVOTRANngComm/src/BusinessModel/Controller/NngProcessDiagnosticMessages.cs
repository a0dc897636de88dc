/*
 * Pairs a boolean result with a message string, which stays null unless it is set.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class NngProcessDiagnosticMessages
    {
        public bool DiagnosticResult { get; set; }
        public string DiagnosticMessage { get; set; }
    }
}
