/*
 * Sends a Cppi request through Exchange and finds the answer by scanning the received bytes frame
 * by frame with iCppiTelegram.TryDecode; without a policy, DefaultTimeoutMs applies.
 */
using Xmas12.Comm.Client;
using Xmas12.Comm.Dispatcher;
using Xmas12.Protocols;

namespace Xmas12.Protocols.Cppi
{
    /// <summary>Sends a Cppi telegram and returns the answer with the same address and command.</summary>
    public class iCppiDispatcher : XDispatcher
    {
        public iCppiDispatcher(ICommClient client) : base(client)
        {
        }

        public ITelegram Execute(iCppiTelegram request, iCppiPolicy policy = null)
        {
            return Exchange(request, policy?.TimeoutMs ?? DefaultTimeoutMs, (buf, count) =>
            {
                int pos = 0;
                // Frames whose address or command differ from the request are stepped over; null
                // means no matching frame in the bytes so far.
                while (iCppiTelegram.TryDecode(buf, pos, count - pos, out var t, out int end))
                {
                    if (t.Address == request.Address && t.Command == request.Command)
                        return t;
                    pos = end;
                }
                return null;
            });
        }
    }
}
