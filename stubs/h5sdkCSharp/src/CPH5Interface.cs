// Stands in for the H5 SDK's entry points: paths and proxy settings, session options and sessions, velocimetry,
// starting and stopping every session, and the texts of the stand-in's error numbers.
using System.Collections.Generic;

namespace h5sdkCSharp
{
    public static class CPH5Interface
    {
        // Error numbers of the stand-in; -1, 1005 and 1010 are the ones that the program reads as disconnected,
        // timed out and unauthorized.
        internal const int ErrDisconnected = -1, ErrArgument = 1001, ErrNoTag = 1002, ErrBadData = 1003,
            ErrNoFunction = 1004, ErrTimeout = 1005, ErrNotRequest = 1006, ErrRetries = 1007, ErrUnauthorized = 1010;

        private static readonly List<CH5Session> sessions = new List<CH5Session>();

        // The stand-in keeps no data, parameter or log files and connects directly, as it only reaches this machine.
        public static void H5SetH5DataPath(string path)
        {
        }

        public static void H5SetH5LogPath(string path)
        {
        }

        public static void H5SetSdkParamPath(string path)
        {
        }

        public static int H5SetProxyOptions(int type, string host, ushort port, string user, string password) => 0;

        public static string H5GetSdkVersion() => typeof(CPH5Interface).Assembly.GetName().Version.ToString();

        public static string H5GetErrorStringByErrorNo(int errorNo)
        {
            switch (errorNo)
            {
                case 0: return "Success.";
                case ErrDisconnected: return "The session is not connected.";
                case ErrArgument: return "A bad argument.";
                case ErrNoTag: return "No such field.";
                case ErrBadData: return "The data holds no message.";
                case ErrNoFunction: return "The request names no function.";
                case ErrTimeout: return "No answer came in time.";
                case ErrNotRequest: return "The message is not a request.";
                case ErrRetries: return "The reconnect retries are used up.";
                case ErrUnauthorized: return "Not authorized.";
                default: return "Error " + errorNo + ".";
            }
        }

        public static CH5SessionOptions H5CreateSessionOptions() => new CH5SessionOptions();

        public static CH5Session H5CreateSession(CH5SessionOptions options)
        {
            if (options == null) return null;
            var session = new CH5Session(options);
            lock (sessions) sessions.Add(session);
            return session;
        }

        public static CH5Velocimetry H5CreateVelocimetry() => new CH5Velocimetry();

        /// <summary>Each session calls back on its own thread, which needs no start here.</summary>
        public static int H5StartSetCallback() => 0;

        /// <summary>Starts connecting every session made and not yet disposed.</summary>
        public static int H5StartAllSessions()
        {
            List<CH5Session> all;
            lock (sessions) all = new List<CH5Session>(sessions);
            foreach (var session in all)
            {
                int rc = session.AsyncConnect();
                if (rc != 0) return rc;
            }
            return 0;
        }

        public static int H5StopAllSessions()
        {
            List<CH5Session> all;
            lock (sessions) all = new List<CH5Session>(sessions);
            all.ForEach(s => s.Dispose());
            return 0;
        }

        internal static void Forget(CH5Session session)
        {
            lock (sessions) sessions.Remove(session);
        }
    }
}
