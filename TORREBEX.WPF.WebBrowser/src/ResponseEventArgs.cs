/*
 * Immutable event data describing a response: the status code, status text and CEF error code are
 * fixed by the constructor and exposed through getters only.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class ResponseEventArgs : EventArgs
    {
        private readonly int _responseStatusCode;
        private readonly string _responseStatusText;
        private readonly CefErrorCode _cefErrorCode;

        public int ResponseStatusCode
        {
            get { return _responseStatusCode; }
        }

        public string ResponseStatusText
        {
            get { return _responseStatusText; }
        }

        public CefErrorCode CefErrorCode
        {
            get { return _cefErrorCode; }
        }

        /// <summary>
        /// The text comes before the numeric code, the reverse of the property order.
        /// </summary>
        public ResponseEventArgs(string text, int code, CefErrorCode _cefErrorCode)
        {
            _responseStatusCode = code;
            _responseStatusText = text;
            this._cefErrorCode = _cefErrorCode;
        }
    }
}
