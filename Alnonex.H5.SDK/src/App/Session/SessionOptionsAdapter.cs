/*
 * Exposes a native CH5SessionOptions object through ISessionOptions. Heartbeat, reconnect and
 * server address settings go straight to the native object. User name, password, IMEI, token and
 * auth id are kept only in managed fields of this adapter. GetSessionOptions returns the same
 * wrapped native object that Dispose disposes.
 */
using System;
using Alnonex.H5.SDK;
using h5sdkCSharp;

namespace App.Session
{
    internal class SessionOptionsAdapter : ISessionOptions, IDisposable
    {
        private CH5SessionOptions m_options;

        /// <summary>
        /// None of the setters below copy these values into m_options.
        /// </summary>
        private String m_user_name;
        private String m_password;
        private String m_imei;
        private String m_user_token;
        private String m_auth_id;

        /// <summary>
        /// Dispose later disposes o, so the caller should not dispose it separately.
        /// </summary>
        internal SessionOptionsAdapter(CH5SessionOptions o)
        {
            m_options = o;
        }

        public void Dispose()
        {
            m_options.Dispose();
        }

        internal CH5SessionOptions GetSessionOptions()
        {
            return m_options;
        }

        public int HeartbeatTimeout
        {
            get { return m_options.GetHeartbeatTimeout(); }
            set { m_options.SetHeartbeatTimeout(value); }
        }

        public int ReconnInterval
        {
            get { return m_options.GetReconnintvl(); }
            set { m_options.SetReconnintvl(value); }
        }

        public int ReconnRetries
        {
            get { return m_options.GetReconnretries(); }
            set { m_options.SetReconnretries(value); }
        }

        public int ServerCount
        {
            // The count is read from the native object and has no setter here.
            get { return m_options.GetServerCount(); }
        }

        public string UserName
        {
            set { m_user_name = value; }
            get { return m_user_name; }
        }

        public string Password
        {
            set { m_password = value; }
            get { return m_password; }
        }

        public string Imei
        {
            set { m_imei = value; }
            get { return m_imei; }
        }

        public string UserToken
        {
            set { m_user_token = value; }
            get { return m_user_token; }
        }

        public string AuthId
        {
            set { m_auth_id = value; }
            get { return m_auth_id; }
        }

        public void SetServerIp(string ip, int index = 0)
        {
            int ret = m_options.SetServerIp(ip, index);
            // A non-zero native return code is thrown as an H5SessionException with that code and
            // an empty message.
            if (ret != 0)
            {
                throw new H5SessionException(ret, "");
            }
        }

        public void SetServerPort(UInt16 port, int index = 0)
        {
            int ret = m_options.SetServerPort(port, index);
            if (ret != 0)
            {
                throw new H5SessionException(ret, "");
            }
        }

        /// <summary>
        /// Unlike the setters, these getters check no return code and pass the index through
        /// unchanged.
        /// </summary>
        public string GetServerIp(int index = 0)
        {
            return m_options.GetServerIp(index);
        }

        public UInt16 GetServerPort(int index = 0)
        {
            return m_options.GetServerPort(index);
        }
    }
}
