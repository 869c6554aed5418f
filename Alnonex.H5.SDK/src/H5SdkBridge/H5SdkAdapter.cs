/*
 * Bridges the SDK's public adapter interface to the native H5 SDK and keeps track of every session
 * it creates. CreateSessionOptions produces the options wrapper that CreateSession expects. Each
 * created session gets the stored app id and code and is added to SessionList. StartAllSessions
 * registers callbacks and pending connect indexes on the listed sessions before starting them
 * natively. StopAllSessions stops them natively, disposes the adapters and empties the list.
 */
using System;
using System.Collections.ObjectModel;

namespace H5SdkBridge
{
    class H5SdkAdapter : Alnonex.H5.SDK.IH5SdkAdapter
    {
        readonly string appid;
        readonly string appcode;

        /// <summary>
        /// Only sessions whose native creation succeeded are added, and StopAllSessions is the only
        /// place that empties the list.
        /// </summary>
        Collection<SessionAdapters.SessionAdapter> SessionList = new Collection<SessionAdapters.SessionAdapter>();

        static H5SdkAdapter instance;
        public static H5SdkAdapter GetCurrentAdapter()
        {
            return instance;
        }
        public static void SetCurrentAdapter(H5SdkAdapter instance)
        {
            H5SdkAdapter.instance = instance;
        }

        public H5SdkAdapter(string appid, string appcode)
        {
            this.appid = appid;
            this.appcode = appcode;

            // Read once from the native library, so Version stays the same for the adapter's
            // lifetime.
            Version = h5sdkCSharp.CPH5Interface.H5GetSdkVersion();
        }

        public string Version
        {
            get;
            private set;
        }


        public int StartAllSessions(bool waitConnected = false)
        {
            // Throws H5SessionException if the native callback setup fails, before any session is
            // touched.
            SetHandler();

            foreach (var session in SessionList)
            {
                session.RegisterCallback();
                // A pending connect index is applied and then reset to -1, so a later start does
                // not switch again; -1 means nothing is pending.
                if (session.GetConnectIndex() > -1)
                {
                    session.SwitchConnectIndex(session.GetConnectIndex());
                    session.SetConnectIndex(-1);
                }
            }

            int ret = h5sdkCSharp.CPH5Interface.H5StartAllSessions();

            if (ret != 0)
            {
                // Any nonzero native result is reported as -1 rather than passed through.
                return -1;
            }

            // When waitConnected is false the count is returned with no login check, so it only
            // counts the sessions in the list.
            int count = SessionList.Count;

            if (waitConnected)
            {
                foreach (var session in SessionList)
                {
                    int time = 0;

                    // Polls every 200 ms while login is pending, for at most 999999 rounds, which
                    // is about 55 hours per session. Sessions are waited on one after another.
                    while (session.GetLoginPending() && time++ < 999999)
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }

                // Starts from the list size and drops by one for each session not logged on; with
                // three sessions and one failed login it returns 2.
                foreach (var session in SessionList)
                {
                    if (!session.Logon)
                    {
                        count--;
                    }
                }

            }

            return count;
        }


        public int StopAllSessions()
        {
            // Native sessions are stopped before their adapters are disposed. The native return
            // code is returned, and the list is cleared whatever that code is.
            int rc = h5sdkCSharp.CPH5Interface.H5StopAllSessions();

            foreach ( var session in SessionList)
            {
                session.Dispose();
            }

            SessionList.Clear();

            return rc;
        }


        public Alnonex.H5.SDK.ISessionOptions CreateSessionOptions()
        {
            h5sdkCSharp.CH5SessionOptions opt = h5sdkCSharp.CPH5Interface.H5CreateSessionOptions();


            if (opt != null)
            {
                return new SessionWrappers.SessionOptionsWrapper(opt);
            }


            return null;
        }

        public Alnonex.H5.SDK.ISession CreateSession(Alnonex.H5.SDK.ISessionOptions opt)
        {
            // opt must be a SessionOptionsWrapper, as returned by CreateSessionOptions; any other
            // type makes the as-cast null, and NativeOptions() then throws NullReferenceException.
            h5sdkCSharp.CH5Session session = h5sdkCSharp.CPH5Interface.H5CreateSession((opt as SessionWrappers.SessionOptionsWrapper).NativeOptions());

            if ( session != null)
            {
                // The app id and code from the constructor are set on the native session before it
                // is wrapped and listed.
                session.SetAppInfo(appid, appcode);

                SessionAdapters.SessionAdapter cs = new SessionAdapters.SessionAdapter(session, opt as SessionWrappers.SessionOptionsWrapper);
                SessionList.Add(cs);
                return cs;
            }

            return null;
        }

        public Alnonex.H5.SDK.IVelocimetry CreateVelocimetry()
        {
           h5sdkCSharp.CH5Velocimetry velocimetry = h5sdkCSharp.CPH5Interface.H5CreateVelocimetry();

            if (velocimetry != null)
            {
                return new Alnonex.H5.SDK.Velocimetry(velocimetry);
            }
            return null;
        }

        public string GetErrorString(int errorNo)
        {
            return h5sdkCSharp.CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
        }



        void SetHandler()
        {
            int rc = h5sdkCSharp.CPH5Interface.H5StartSetCallback();

            if (rc != 0)
            {
                // The message text comes from ErrorText entry 1002, and rc carries the native
                // code.
                throw new Alnonex.H5.SDK.H5SessionException(rc, Messages.ErrorText.GetText(1002));
            }
        }
        public void SetH5DataPath(string path)
        {
            h5sdkCSharp.CPH5Interface.H5SetH5DataPath(path);
        }
        public void SetH5LogPath(string path)
        {
            h5sdkCSharp.CPH5Interface.H5SetH5LogPath(path);
        }
        public void SetH5SdkParamPath(string path)
        {
            h5sdkCSharp.CPH5Interface.H5SetSdkParamPath(path);
        }
        public void SetH5SdkProxyOption(Alnonex.H5.SDK.SDKProxyType nType, string IpAddr, ushort usPort, string sUser, string sPass)
        {
            h5sdkCSharp.CPH5Interface.H5SetProxyOptions((int)nType, IpAddr, usPort, sUser, sPass);
        }

        /// <summary>
        /// Same lookup as GetErrorString, but static, so it works without an adapter instance.
        /// </summary>
        internal static string GetErrorText(int errorNo)
        {
            return h5sdkCSharp.CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
        }
    }

}
