/*
 * Holds what a login exchange produced: a status code, an operator number, error text, a session
 * id, a referer and the cookies taken from the HTTP response. Callers either deserialize it from a
 * response body with Newtonsoft.Json or construct it directly and set only the cookie members.
 * Both cookie members carry JsonIgnore, so JSON never fills them and a caller has to assign them
 * after deserialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace Models
{
    internal class SessionData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int status;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string operatorNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string errorMessage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string sessionId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string referer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Cookie> cookies;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CookieContainer cookieContainer;

        /// <summary>
        /// Status starts at -1 and keeps that value until SetStatus is called, so an instance that
        /// was never given a status can be told apart from one that was.
        /// </summary>
        public SessionData()
        {
            SetStatus(-1);
        }

        public int GetStatus()
        {
            return status;
        }

        public void SetStatus(int value)
        {
            status = value;
        }

        public string GetOperatorNo()
        {
            return operatorNo;
        }

        public void SetOperatorNo(string value)
        {
            operatorNo = value;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string GetErrorMessage()
        {
            return errorMessage;
        }

        public void SetErrorMessage(string value)
        {
            errorMessage = value;
        }

        public string GetSessionId()
        {
            return sessionId;
        }

        public void SetSessionId(string value)
        {
            sessionId = value;
        }

        public string GetReferer()
        {
            return referer;
        }

        public void SetReferer(string value)
        {
            referer = value;
        }

        /// <summary>
        /// Cookie信息
        /// </summary>
        [JsonIgnore]
        public List<Cookie> Cookies
        {
            get
            {
                return cookies;
            }
            set
            {
                cookies = value;
            }
        }

        /// <summary>
        /// The container the cookie list was read from. It is internal, so only this assembly can
        /// reach it, and like Cookies it is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        internal CookieContainer CookieContainer
        {
            get
            {
                return cookieContainer;
            }
            set
            {
                cookieContainer = value;
            }
        }
    }
}
