// Stands in for the H5 SDK's velocimetry: times a TCP connect to each endpoint and reports each, then the end.
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace h5sdkCSharp
{
    public class CH5Endpoint
    {
        public byte[] userData;
        public string ip;
        public ushort port;
    }

    public enum CH5VelocimetryErrorNo
    {
        ConnectFailed = 1,
        Timeout = 2,
    }

    public abstract class CH5VelocimetryCallbackInterface
    {
        public abstract int OnVelocimetrySucceed(CH5Endpoint endpoint, int useTime, int index);
        public abstract int OnVelocimetryFail(CH5Endpoint endpoint, CH5VelocimetryErrorNo errorNo);
        public abstract int OnVelocimetryComplete();
    }

    public class CH5Velocimetry
    {
        private volatile bool stopped;

        /// <summary>Tries the endpoints in order on a thread of its own; timeout is in milliseconds.</summary>
        public int Start(CH5Endpoint[] endpoints, int count, CH5VelocimetryCallbackInterface callback, int timeout)
        {
            if (endpoints == null || callback == null || count <= 0 || count > endpoints.Length) return CPH5Interface.ErrArgument;
            stopped = false;
            new Thread(() =>
            {
                for (int i = 0; i < count && !stopped; i++)
                {
                    var watch = Stopwatch.StartNew();
                    using (var client = new TcpClient())
                    {
                        CH5VelocimetryErrorNo? error = null;
                        try
                        {
                            if (!client.ConnectAsync(endpoints[i].ip, endpoints[i].port).Wait(timeout)) error = CH5VelocimetryErrorNo.Timeout;
                        }
                        catch (Exception)
                        {
                            error = CH5VelocimetryErrorNo.ConnectFailed;
                        }
                        if (error == null) callback.OnVelocimetrySucceed(endpoints[i], (int)watch.ElapsedMilliseconds, i);
                        else callback.OnVelocimetryFail(endpoints[i], error.Value);
                    }
                }
                callback.OnVelocimetryComplete();
            }) { IsBackground = true, Name = "H5 velocimetry" }.Start();
            return 0;
        }

        public void Stop() => stopped = true;
    }
}
