/*
 * Runs two NNG endpoints as lazy singletons. RepService owns a Rep socket that answers requests by
 * method name, and ScreenCheckPubService owns a Pub socket that publishes screen-check topics.
 * ServiceBase.InitializeService fixes the start order: listen on the IPC and TCP addresses first,
 * then initialize. Each service's static socket field is set only in its private constructor, so
 * Entity must be read before any static helper is used.
 */
using System;

using Xmas12.Log;
using Xmas12.Message.NNG.CommMsg;
using Xmas12.Message.NNG.Protocols;

using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.NngService
{
    internal class RepService : ServiceBase
    {
        /// <summary>
        /// Lazy defaults to thread-safe creation, so only one RepService is built.
        /// </summary>
        private static readonly Lazy<RepService> _Entity = new Lazy<RepService>(() => new RepService());
        internal static RepService Entity { get { return _Entity.Value; } }
        static Rep _Instance;

        private RepService()
        {
            _Instance = new Rep();
           
        }

        protected override void Listen()
        {
            _Instance.RepListen(IXVOTRA.Common.ConfigDefine.RepIpcURI);
            _Instance.RepListen(IXVOTRA.Common.ConfigDefine.RepTcpURI);
        }

        #region 请重写 Initialize 注册
        protected override void Initialize()
        {
            // Handlers are registered before receiving starts, so no request arrives without its
            // handler.
            RepMgr.Initialize();
            _Instance.StartReceive();
        }

        internal static void RegisterMessageHandler(MethodName methodName, Func<NngCommMsg, object> handler)
        {
            // The enum name becomes the lookup key, so the handler is matched by the method name's
            // text.
            _Instance.RegisterMessageHandler(methodName.ToString(),handler);
        }
        #endregion 请重写 Initialize 注册
    }


    internal class ScreenCheckPubService : ServiceBase
    {
        private static readonly Lazy<ScreenCheckPubService> _Entity = new Lazy<ScreenCheckPubService>(() => new ScreenCheckPubService());
        internal static ScreenCheckPubService Entity { get { return _Entity.Value; } }
        static Pub _Instance;

        private ScreenCheckPubService()
        {
            _Instance = new Pub();
        }

        protected override void Initialize()
        {

        }

        protected override void Listen()
        {
            _Instance.PubListen(IXVOTRA.Common.ConfigDefine.ScPubIpcURI);
            _Instance.PubListen(IXVOTRA.Common.ConfigDefine.ScPubTcpURI);
        }

        /// <summary>
        /// The topic is sent as its enum name. Binary serialization is the default, and PubSend's
        /// result is returned unchanged.
        /// </summary>
        static int Send<T>(Topic topic, T model,Xmas12.Message.NNG.Serialization.SerializeType serializeType = Xmas12.Message.NNG.Serialization.SerializeType.Binary)
        {
            return _Instance.PubSend<T>(topic.ToString(), model, serializeType);
        }
        #region  发布界面消息
        internal static void ScreenCheckTouchTest()
        {
            // The value 0 is only a carrier, and subscribers act on the topic itself.
            Send(Topic.TouchTest, 0);
        }
        internal static void ScreenCheckDeadPixelsTest()
        {
            Send(Topic.DeadPixelsTest, 0);
        }
        internal static void ScreenCheckAudioTest()
        {
            Send(Topic.AudioTest, 0);
        }
        internal static void ScreenCheckLightTest()
        {
            Send(Topic.LightTest, 0);
        }

        internal static void ScreenCheckGoHomepage()
        {
            Send(Topic.MenuPage, 0);
        }



        #endregion 发布界面消息

    }

    internal abstract class ServiceBase
    {
        internal void InitializeService()
        {
            // Listen runs before Initialize, so the endpoints are bound before any registration or
            // receiving starts.
            Listen();
            Initialize();
        }
        protected abstract void Listen();
        protected abstract void Initialize();
    }
}
