using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Remote;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Passes raw command strings to boards behind the controller and returns their replies
    /// unchanged.
    /// </summary>
    public class RemoteAPI
    {
        /// <summary>
        /// Eg: ForwardLPCDesc -> NODE0 LPC->LPC-1:'<010010003031>'
        ///     QueryNODE0MeasurementPressureErrorCode -> NODE0 LPC->LPC-1:'<010010008031>'
        /// </summary>
        /// <param name="address">Target address on CANBUS, 0~127.</param>
        /// <param name="cmd">sent to Remote board</param>
        /// <param name="data">Integrated serial command form sent to Remote board</param>
        /// <param name="responseData">Data returned by the Remote board</param>
        public static bool Forward(byte address, string cmd, out string data, out string responseData)
        {
            // Both out values start empty so every return path assigns them, and a failed call
            // leaves them as empty strings, never null from this method.
            data = string.Empty; responseData = string.Empty;
            var request = new NngRemoteForwardRequest();
            // The address is not checked here against the 0~127 range in the parameter doc, so it
            // goes out exactly as given.
            request.Cmd = cmd; request.Address = address;
     
            var msg = ReqClient.SendAndReceive(MethodName.RemoteForward, request);
            var forwardResponse = msg.GetNngModel<NngRemoteForwardResponse>();
            // A missing reply model and an IsSuccess of false are both reported as false, and the
            // outputs stay empty.
            if (forwardResponse == null || !forwardResponse.IsSuccess) return false;

            data = forwardResponse.Data;
            responseData = forwardResponse.ResponseData;

            return true;
        }

        /// <summary>
        /// Eg: ForwardControlBoard -> NODE0 CTRL:'<010010008031>'
        /// </summary>
        /// <param name="cmd">sent to Remote board</param>
        /// <param name="responseData">Data returned by the Remote board</param>
        public static bool ForwardControlBoard(string cmd, out string responseData)
        {
            // Unlike Forward, this uses its own method name and returns only the board's response,
            // not the assembled command.
            responseData = string.Empty;
            var request = new NngRemoteForwardRequest();
            request.Cmd = cmd; 
            request.Address = 0x00;   //0x00 is the address of Control board.

            var msg = ReqClient.SendAndReceive(MethodName.RemoteForwardController, request);
            var forwardResponse = msg.GetNngModel<NngRemoteForwardResponse>();
            if (forwardResponse == null || !forwardResponse.IsSuccess) return false;

            responseData = forwardResponse.ResponseData;

            return true;
        }
    }
}
