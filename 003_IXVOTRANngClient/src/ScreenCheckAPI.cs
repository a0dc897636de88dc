/*
 * Exposes screen checking in two directions: static request methods that send a MethodName through
 * ReqClient.SendAndReceive and decode the reply, and static events that ScreenCheckSubClient
 * raises when a screen-check topic arrives. Requests share ReqClient's lock, so calls run one at a
 * time across the whole program, each waiting for its reply.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;

namespace IXVOTRA.NngClient
{
    public class ScreenCheckAPI
    {
        /// <summary>
        /// Raised from the subscriber's message handlers, not by the request methods, on whatever
        /// thread the subscriber delivers on.
        /// </summary>
        public static event System.Action? MenuPageHandler;
        public static event System.Action? DeadPixelsTestHandler;
        public static event System.Action? AudioTestHandler;
        public static event System.Action? LightTestHandler;
        public static event System.Action? TouchTestHandler;


        public static bool StartUpScreenCheck()
        {
            // Sends no data of its own and reads BooleanValue straight from the decoded reply,
            // without the null-to-false mapping that ReqClient.AnalyzeBooleanMsg applies.
            var response = ReqClient.SendAndReceive(MethodName.StartUpScreenCheck);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ShutDownScreenCheck()
        {
            var response = ReqClient.SendAndReceive(MethodName.ShutdownScreenCheck);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ScreenCheckMenuPage()
        {
            var response = ReqClient.SendAndReceive(MethodName.MenuPage);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ScreenCheckAudioTest()
        {
            var response = ReqClient.SendAndReceive(MethodName.AudioTest);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ScreenCheckDeadPixelTest()
        {
            var response = ReqClient.SendAndReceive(MethodName.DeadPixelsTest);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ScreenCheckLightTest()
        {
            var response = ReqClient.SendAndReceive(MethodName.LightTest);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static bool ScreenCheckTouchTest()
        {
            var response = ReqClient.SendAndReceive(MethodName.TouchTest);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static NngIntgerArrayModel ScreenCheckReadTestResult()
        {
            // Returns the decoded integer array model itself rather than a flag.
            var response = ReqClient.SendAndReceive(MethodName.ReadTestResult);
            return response.GetNngModel<NngIntgerArrayModel>();
        }

        public static bool ScreenCheckWriteTestResult(NngIntgerArrayModel data)
        {
            // The only request here that carries a payload; the model is serialized with the
            // default MsgPackCSharp setting.
            var response = ReqClient.SendAndReceive(MethodName.WriteTestResult, data);
            return response.GetNngModel<NngBooleanModel>().BooleanValue;
        }

        public static void MenuPage()
        {
            // With no subscribers the null-conditional invoke does nothing, so a topic that
            // arrives before anyone attaches is dropped.
            MenuPageHandler?.Invoke();
        }

        public static void DeadPixelsTest()
        {
            DeadPixelsTestHandler?.Invoke();
        }

        public static void AudioTest()
        {
            AudioTestHandler?.Invoke();
        }

        public static void LightTest()
        {
            LightTestHandler?.Invoke();
        }

        public static void TouchTest()
        {
            TouchTestHandler?.Invoke();
        }
    }
}
