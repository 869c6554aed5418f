/*
 * Wraps native session options. Heartbeat, reconnect and server address settings go straight
 * through to the native object. The five credential properties live only in managed fields of this
 * wrapper. NativeOptions hands out the wrapped native object so other code can use it; nothing
 * here copies the managed credentials into it. The server setters turn a non-zero native code into
 * H5SessionException, while the getters return whatever the native side gives.
 */
using System;
using h5sdkCSharp;
using System.Runtime;
using Alnonex.H5.SDK;

namespace SessionWrappers
{
    internal class SessionOptionsWrapper : ISessionOptions, IDisposable
    {
        /// <summary>
        /// Owned native object: Dispose disposes it, so neither this wrapper nor a reference from
        /// NativeOptions should be used after that.
        /// </summary>
        private CH5SessionOptions impl;
        private string userName;
        private string password;
        private string imei;
        private string userToken;
        private string authId;

        internal SessionOptionsWrapper(CH5SessionOptions o)
        {
            impl = o;
        }

        public void Dispose()
        {
            impl.Dispose();
        }

        /// <summary>
        /// Returns the wrapped instance itself, so anyone holding it depends on this wrapper not
        /// being disposed.
        /// </summary>
        internal CH5SessionOptions NativeOptions()
        {
            return impl;
        }

        public Int32 HeartbeatTimeout
        {
            set
            {
                impl.SetHeartbeatTimeout(value);
            }
            get
            {
                return impl.GetHeartbeatTimeout();
            }
        }

        public Int32 ReconnInterval
        {
            set
            {
                impl.SetReconnintvl(value);
            }
            get
            {
                return impl.GetReconnintvl();
            }
        }

        public Int32 ReconnRetries
        {
            set
            {
                impl.SetReconnretries(value);
            }
            get
            {
                return impl.GetReconnretries();
            }
        }

        /// <summary>
        /// Read-only here; the value comes entirely from the native options.
        /// </summary>
        public Int32 ServerCount
        {
            get { return impl.GetServerCount(); }
        }


        /// <summary>
        /// This and the next four properties are stored only in this wrapper; setting them does not
        /// change the native options.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Imei
        {
            get { return imei; }
            set { imei = value; }
        }

        public string UserToken
        {
            get { return userToken; }
            set { userToken = value; }
        }

        public string AuthId
        {
            get { return authId; }
            set { authId = value; }
        }

        /// <summary>
        /// index picks the server slot, with 0 as the default. A non-zero native code is thrown
        /// with empty text, so only ErrorNo carries the cause.
        /// </summary>
        public void SetServerIp(String inputIp, Int32 index = 0)
        {
            Int32 retCode = impl.SetServerIp(inputIp, index);
            if (retCode != 0)
            {
                throw new H5SessionException(retCode, "");
            }
        }

        /// <summary>
        /// Same slot and failure rules as SetServerIp.
        /// </summary>
        public void SetServerPort(UInt16 port, Int32 index = 0)
        {
            Int32 retCode = impl.SetServerPort(port, index);
            if (retCode != 0)
            {
                throw new H5SessionException(retCode, "");
            }
        }

        /// <summary>
        /// The getters check neither the index nor any failure; they pass through whatever the
        /// native call returns.
        /// </summary>
        public String GetServerIp(Int32 index = 0)
        {
            return impl.GetServerIp(index);
        }

        public UInt16 GetServerPort(Int32 index = 0)
        {
            return impl.GetServerPort(index);
        }

    }
}
