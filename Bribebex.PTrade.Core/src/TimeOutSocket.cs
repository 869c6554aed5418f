using System;
using System.Net;
using System.Net.Sockets;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Opens a TCP connection that gives up after a time limit.
    /// </summary>
    public class TimeOutSocket
    {
        /// <summary>
        /// Connects and closes again; throws TimeoutException when no connection is made within
        /// the time limit, and the socket's error when the connection is refused.
        /// </summary>
        public void Connect(IPEndPoint endPoint, int timeoutMilliseconds)
        {
            using (var client = new TcpClient())
            {
                var task = client.ConnectAsync(endPoint.Address, endPoint.Port);
                if (!task.Wait(timeoutMilliseconds))
                {
                    throw new TimeoutException();
                }
            }
        }
    }
}
