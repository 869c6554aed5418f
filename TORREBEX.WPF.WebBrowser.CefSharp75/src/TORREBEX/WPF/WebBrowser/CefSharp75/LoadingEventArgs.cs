using System;
// ReSharper disable once CheckNamespace
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    public class LoadEndEventArgs : EventArgs
    {
        /// <summary>
        /// Statuscode returned from the httpserver
        /// </summary>
        public int HttpStatusCode { get; private set; }

        /// <summary>
        /// Url that is ended loading
        /// </summary>
        public string Url { get; private set; }


        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="httpStatusCode"></param>
        public LoadEndEventArgs( int httpStatusCode )
        {
            HttpStatusCode = httpStatusCode;
        }


        /// <summary>
        /// Extentional Constructor
        /// </summary>
        /// <param name="httpStatusCode"></param>
        /// <param name="url"></param>
        public LoadEndEventArgs( int httpStatusCode, string url )
        {
            this.HttpStatusCode = httpStatusCode;
            this.Url            = url;
        }
    }


    public class LoadErrorEventArgs : EventArgs
    {
        public string         Url       { get; set; }
        public CefErrorCode   ErrorCode { get; set; }
        public string         ErrorText { get; set; }
    }


    public class LoadingStateChangeEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="LoadingStateChangeEventArgs" /> class.</summary>
        /// <param name="isLoading">Is the a resource loading?</param>
        /// <param name="canGoBack">Can we go back in the browser history?</param>
        /// <param name="canGoForward">Can we go forward in the browser history?</param>
        public LoadingStateChangeEventArgs( bool isLoading, bool canGoBack, bool canGoForward )
        {
            this.IsLoading   = isLoading;
            this.CanGoBack   = canGoBack;
            this.CanGoForward = canGoForward;
        }

        /// <summary>Gets a value indicating whether [is loading].</summary>
        /// <value><c>true</c> if [is loading]; otherwise, <c>false</c>.</value>
        public bool IsLoading { get; private set; }

        /// <summary>Gets a value indicating whether [can go back].</summary>
        /// <value><c>true</c> if [can go back]; otherwise, <c>false</c>.</value>
        public bool CanGoBack { get; private set; }

        /// <summary>Gets a value indicating whether [can go forward].</summary>
        /// <value><c>true</c> if [can go forward]; otherwise, <c>false</c>.</value>
        public bool CanGoForward { get; private set; }
    }
}
