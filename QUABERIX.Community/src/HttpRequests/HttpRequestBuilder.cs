/*
 * Holds the settings for one HTTP request and hands itself to RequestExecutor.Execute through
 * Send. The constructor starts with an empty url and path, empty header and form collections, and
 * both empty-value skipping and redirects on. The method, cookies and referer keep their default
 * values until set. The Add methods return the builder so calls can chain, while the Set methods
 * return nothing. BuildUrl joins the base and the path, and BuildQueryUrl gives that URL with the
 * form pairs attached, without sending anything.
 */
using HttpExecution;
using HttpResults;
using Enums;
using QUABERIX.Community.Strings;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Text;

namespace HttpRequests
{
    internal class HttpRequestBuilder
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string url;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string path;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HttpMethod method;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NameValueCollection headers;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private NameValueCollection formData;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool skipEmptyValues;
        /// <summary>
        /// Stays null until SetCookies or the first Execute, which stores a new container here;
        /// reusing the builder then reuses its cookies.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CookieContainer cookies;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool allowRedirect;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string referer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Url()
        {
            return this.url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUrl(string o)
        {
            this.url = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Path()
        {
            return this.path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPath(string o)
        {
            this.path = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BuildUrl()
        {
            return string.Join(StringResolver.iDJNOHtv0F(0), new string[2]{ this.Url().TrimEnd('/'), this.Path().Replace('\\', '/').TrimStart('/') });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpMethod Method()
        {
            return this.method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMethod(HttpMethod o)
        {
            this.method = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameValueCollection Headers()
        {
            return this.headers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHeaders(NameValueCollection o)
        {
            this.headers = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NameValueCollection FormData()
        {
            return this.formData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFormData(NameValueCollection o)
        {
            this.formData = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SkipEmptyValues()
        {
            return this.skipEmptyValues;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSkipEmptyValues(bool o)
        {
            this.skipEmptyValues = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CookieContainer Cookies()
        {
            return this.cookies;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCookies(CookieContainer o)
        {
            this.cookies = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AllowRedirect()
        {
            return this.allowRedirect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAllowRedirect(bool o)
        {
            this.allowRedirect = o;
        }

        public string Referer()
        {
            return this.referer;
        }

        public void SetReferer(string o)
        {
            this.referer = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpRequestBuilder()
        {
            this.SetUrl(string.Empty);
            this.SetPath(string.Empty);
            this.SetHeaders(new NameValueCollection());
            this.SetFormData(new NameValueCollection());
            this.SetSkipEmptyValues(true);
            this.SetAllowRedirect(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpRequestBuilder AddHeader(string o, string s)
        {
            // NameValueCollection.Add appends rather than replaces, so a repeated name keeps every
            // value.
            this.Headers().Add(o, s);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpRequestBuilder AddHeaders(NameValueCollection o)
        {
            this.Headers().Add(o);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpRequestBuilder AddFormField(string o, string s)
        {
            // A repeated field name is not sent twice: Get joins its values with commas, so
            // Execute sends one pair. For example, adding ("k","a") and ("k","b") gives key "k"
            // with value "a,b", escaped.
            this.FormData().Add(o, s);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpRequestBuilder AddFormFields(NameValueCollection o)
        {
            this.FormData().Add(o);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResult Send()
        {
            // Runs synchronously and blocks until Execute returns, which can take up to its
            // five-second timeout.
            return RequestExecutor.Execute(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BuildQueryUrl()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Unlike Execute, this neither escapes values nor skips empty ones, and a null key or
            // value is formatted as an empty string.
            for (int index = 0; index < this.FormData().Count; ++index)
                stringBuilder.Append(string.Format(StringResolver.iDJNOHtv0F(6), this.FormData().GetKey(index), this.FormData().Get(index)));
            // Strips the last character appended, using a greater-than-zero test where Execute
            // uses greater-than-one.
            if (stringBuilder.Length > 0)
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            // The format is applied even when there are no pairs, with an empty second argument.
            return string.Format(StringResolver.iDJNOHtv0F(26), this.BuildUrl(), stringBuilder.ToString());
        }
    }
}
