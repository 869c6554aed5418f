/*
 * Reads each value of a CefSharp request once, in the constructor, into settable properties that
 * the IWebRequest consumer reads instead of the CefSharp request.
 */
using CefSharp;
using TORREBEX.WPF.WebBrowser;
using System.Collections.Specialized;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
  internal class WebRequestWrapper : IWebRequest
  {
    public NameValueCollection Headers { get; set; }

    public string Url { get; set; }

    public string ReferrerUrl { get; set; }

    public ulong Identifier { get; set; }

    public string Method { get; set; }

    public int ResourceType { get; set; }

    public int ReferrerPolicy { get; set; }

    public object Data { get; set; }

    public int TransitionType { get; set; }

    public bool IsDisposed { get; set; }

    public bool IsReadOnly { get; set; }

    public WebRequestWrapper(IRequest request)
    {
      this.Headers = request.Headers;
      this.Url = request.Url;
      this.ReferrerUrl = request.ReferrerUrl;
      this.Identifier = request.Identifier;
      this.Method = request.Method;
      // The CefSharp enums are stored as their numeric values, so consumers compare against those
      // numbers.
      this.ResourceType = (int) request.ResourceType;
      this.ReferrerPolicy = (int) request.ReferrerPolicy;
      // The post data is held as a plain object.
      this.Data = request.PostData;
      this.TransitionType = (int) request.TransitionType;
      // These flags reflect the request at construction and are not updated afterwards.
      this.IsDisposed = request.IsDisposed;
      this.IsReadOnly = request.IsReadOnly;
    }
  }
}
