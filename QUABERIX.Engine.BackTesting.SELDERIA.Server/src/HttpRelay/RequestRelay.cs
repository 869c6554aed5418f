/*
 * Sends a request described by an HttpRequests.HttpRequest to its URI with HttpClient and wraps
 * the status, body text and cookie container into a server HttpResponse. Params become a query
 * string that only GET appends, while POST and PUT send them as a form-encoded body. The request's
 * cookie container is created if missing and handed to the handler, so cookies from the server
 * land in it and come back in the result. If sending throws, or the method matches no case,
 * response stays null and the result is BadRequest with an empty body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using QUABERIX.Core;

namespace HttpRelay
{
    class RequestRelay
    {
        public static async Task<QUABERIX.Engine.BackTesting.SELDERIA.Server.HttpResponse>
            ForwardAsync( // Send
                HttpRequests.HttpRequest
                    request)
        {
            var url = request.RequestUri;
            // Collects "key=value&" pairs in which values are UTF-8 URL-encoded and keys are
            // appended unencoded.
            var value = new StringBuilder();

            if (request.Params != null)
            {
                for (var i = 0; i < request.Params.Count; i++)
                {
                    // With IsUseCookie set, pairs whose key or value is null or empty are dropped;
                    // otherwise every pair is kept, so a=1 and b="" give "a=1&b=&".
                    if (request.IsUseCookie)
                    {
                        if (!string.IsNullOrEmpty(request.Params.Keys[i]) &&
                            !string.IsNullOrEmpty(request.Params.Get(i)))
                            value.Append(string.Format("{0}={1}&", request.Params.Keys[i],
                                HttpUtility.UrlEncode(request.Params.Get(i), Encoding.UTF8)));
                    }
                    else
                    {
                        value.Append(string.Format("{0}={1}&",
                            request.Params.Keys[i],
                            HttpUtility.UrlEncode(request.Params.Get(i), Encoding.UTF8)));
                    }
                }

                // Drops the trailing '&', e.g. "a=1&b=2&" becomes "a=1&b=2".
                if (value.Length > 1)
                    value.Remove(value.Length - 1, 1);
            }

            if (request.Method == Method.Get)
                if (!string.IsNullOrEmpty(value.ToString()))
                    url = string.Format("{0}?{1}", url, value);

            var handler = new HttpClientHandler {UseProxy = false};
            if (request.CookieContainer == null)
                request.CookieContainer = new CookieContainer();

            handler.CookieContainer = request.CookieContainer;
            // A timeout of -1 ms means no timeout, so a call waits until the server answers or the
            // connection fails.
            var client = new HttpClient(handler) {Timeout = TimeSpan.FromMilliseconds(-1)};

            HttpResponseMessage response = null;
            HttpContent contentPost = null;

            try
            {
                switch (request.Method)
                {
                    case Method.Post:
                        // The form body takes every key in Params whatever IsUseCookie says, and
                        // FormUrlEncodedContent does its own encoding; a null Params throws here
                        // and ends as a BadRequest result.
                        contentPost = new FormUrlEncodedContent(
                            request.Params.AllKeys.Select(key =>
                                new KeyValuePair<string, string>(key, request.Params[key])));
                        response = await client.PostAsync(url, contentPost);
                        break;
                    case Method.Put:
                        contentPost = new FormUrlEncodedContent(
                            request.Params.AllKeys.Select(key =>
                                new KeyValuePair<string, string>(key, request.Params[key])));
                        response = await client.PutAsync(url, contentPost);
                        break;
                    case Method.Delete:
                        contentPost = new FormUrlEncodedContent(
                            request.Params.AllKeys.Select(key =>
                                new KeyValuePair<string, string>(key, request.Params[key])));
                        response = await client.DeleteAsync(url);
                        break;
                    case Method.Get:
                        response = await client.GetAsync(url);
                        break;
                }
            }
// ReSharper disable once CatchAllClause
            catch (Exception)
            {
            }

            try
            {
                // The body is read before the finally block disposes the response, so the string
                // is complete when returned.
                var result =
                    response == null
                        ? new QUABERIX.Engine.BackTesting.SELDERIA.Server.HttpResponse(HttpStatusCode.BadRequest, "", null, null)
                        : new QUABERIX.Engine.BackTesting.SELDERIA.Server.HttpResponse(response.StatusCode,
                            await response.Content.ReadAsStringAsync(), handler.CookieContainer, null);

                return result;
            }
            finally
            {
                // The CookieContainer is not disposed with the client and stays usable through the
                // request and the result.
                client.Dispose();
                response?.Dispose();
            }
        }
    }
}
