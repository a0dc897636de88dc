/*
 * Checks whether a host answers ping, within a bounded wait. PingDevice runs PingTest on a
 * separate thread and waits at most 5000 ms for it. PingTest tries up to three times, with a 200
 * ms timeout per ping and 500 ms between tries, and it only sends a ping while a network is
 * reported available.
 */
using System.Net.NetworkInformation;
using System.Threading;
using Microsoft.VisualBasic.Devices;
using Xmas12.Log;

namespace IXVOTRA.UI.Helper
{
    public class PingHelper
    {

        private static int _retryCount = 3;
        private static int _timeOutSpan = 200;
        private static int _intervalTime = 500;
        private static int _theardTimeOut = 5000;
        public static bool PingDevice(string hostname)
        {
            PingReply reply = null;
            Thread thread = new Thread(() =>
            {
                reply = PingTest(hostname);
            });
            thread.Start();
            thread.Join(_theardTimeOut);
            // A null reply counts as unreachable: the thread has not finished yet, no network was
            // available, or the first attempt threw.
            if (reply == null)
            {
                return false;
            }

            return reply.Status == IPStatus.Success;
        }

        private static PingReply normalPing(string hostname, int timeout)
        {
            try
            {
                Ping pingSender = new Ping();
                return pingSender.Send(hostname, timeout);
            }
            catch
            {

                return null;
            }

        }

        private static PingReply PingTest(string ipAdress)
        {
            PingReply pingReply = null;
            bool isSuccess = false;
            int i = 0;
            using (Ping p = new Ping())
            {
                // i is incremented in finally, so break paths still count. Worst case is three 200
                // ms timeouts plus three 500 ms sleeps, about 2100 ms, inside the 5000 ms join. A
                // success breaks out before the sleep.
                while (i < _retryCount && !isSuccess)
                {
                    try
                    {
                        Network network = new Network();
                        if (network.IsAvailable)
                        {
                            pingReply = p.Send(ipAdress, _timeOutSpan);
                            if (pingReply.Status == IPStatus.Success)
                            {
                                isSuccess = true;
                                break;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // An exception ends the retries; the reply from any earlier attempt is
                        // still returned.
                        LogHelper.Warn(ex.Message);
                        break;
                    }
                    finally
                    {
                        i++;
                    }
                    Thread.Sleep(_intervalTime);
                }
            }
            return pingReply;
        }
    }
}
