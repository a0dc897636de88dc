/*
 * Holds one native NNG socket for the protocol subclasses. The constructor opens it with the
 * protocol's open function. The protected Listen, Dial, SetOption, Send and Receive wrap the
 * native calls, and each first returns a failed open result. StartReceiveLoop hands every received
 * frame to the subclass's ReceiveOne on one background thread. A process-exit hook closes all NNG
 * sockets, which ends any call blocked in NNG, that loop included.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xmas12.Log;
using Xmas12.Message.NNG.Common;

namespace Xmas12.Message.NNG.Protocols
{
    /// <summary>
    /// One NNG socket. Methods return NNG result codes, 0 for success; a failed open is returned by
    /// every later call.
    /// </summary>
    public abstract class NngSocketBase
    {
        /// <summary>
        /// Has the shape of the NngNative open functions, so a subclass can pass one straight to
        /// the base constructor.
        /// </summary>
        internal delegate int OpenSocket(out uint socket);

        private readonly uint _socket;
        private readonly int _openResult;
        private Thread _receiveThread;

        static NngSocketBase()
        {
            // A call blocked in NNG ends only when its socket closes; Mono's exit waits for it.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => NngNative.nng_closeall();
        }

        internal NngSocketBase(OpenSocket open)
        {
            // The id means something only when this result is 0, which is why every method checks
            // _openResult before using the socket.
            _openResult = open(out _socket);
        }

        public int SocketSetMS(string option, int ms)
        {
            if (_openResult != 0) return _openResult;
            return NngNative.nng_socket_set_ms(_socket, option, ms);
        }

        protected int Listen(string uri)
        {
            if (_openResult != 0) return _openResult;
            CreateIpcFolder(uri);
            return NngNative.nng_listen(_socket, uri, IntPtr.Zero, 0);
        }

        protected int Dial(string uri)
        {
            if (_openResult != 0) return _openResult;
            CreateIpcFolder(uri);
            return NngNative.nng_dial(_socket, uri, IntPtr.Zero, 0);
        }

        protected int SetOption(string option, byte[] value)
        {
            if (_openResult != 0) return _openResult;
            return NngNative.nng_socket_set(_socket, option, value, (UIntPtr)value.Length);
        }

        protected int Send(byte[] frame)
        {
            if (_openResult != 0) return _openResult;
            return NngNative.nng_send(_socket, frame, (UIntPtr)frame.Length, 0);
        }

        protected int Receive(out byte[] frame)
        {
            frame = null;
            if (_openResult != 0) return _openResult;
            IntPtr data = IntPtr.Zero;
            UIntPtr size = UIntPtr.Zero;
            // With NNG_FLAG_ALLOC, NNG hands over its own buffer. The bytes are copied into a
            // managed array and the buffer is freed at once, so no native memory outlives this
            // call.
            int result = NngNative.nng_recv(_socket, ref data, ref size, NngNative.NNG_FLAG_ALLOC);
            if (result != 0) return result;
            frame = new byte[(int)size];
            Marshal.Copy(data, frame, 0, frame.Length);
            NngNative.nng_free(data, size);
            return 0;
        }

        /// <summary>
        /// Runs ReceiveOne on a background thread until the socket is closed.
        /// </summary>
        protected void StartReceiveLoop()
        {
            // A second call, or a socket that failed to open, starts nothing.
            if (_openResult != 0 || _receiveThread != null) return;
            _receiveThread = new Thread(() =>
            {
                while (true)
                {
                    int result = Receive(out var frame);
                    // A closed socket, for example after the process-exit hook, is the normal way
                    // out of this loop.
                    if (result == NngNative.NNG_ECLOSED) return;
                    if (result != 0)
                    {
                        LogHelper.Warn($"{GetType().Name} receive failed: {NngNative.StrError(result)}");
                        // Pauses after any other error, so a lasting failure logs every 100 ms
                        // instead of spinning.
                        Thread.Sleep(100);
                        continue;
                    }
                    // Runs on this thread, so frames are handled one at a time in arrival order.
                    ReceiveOne(frame);
                }
            }) { IsBackground = true, Name = GetType().Name + " receive" };
            _receiveThread.Start();
        }

        protected virtual void ReceiveOne(byte[] frame) { }

        private static void CreateIpcFolder(string uri)
        {
            if (!uri.StartsWith("ipc://")) return;
            var folder = Path.GetDirectoryName(uri.Substring("ipc://".Length));
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        }
    }
}
