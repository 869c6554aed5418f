using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CookieExtensions;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// This class is for Cookie settings
    /// </summary>
    public class CookieHandler
    {
        /// <summary>
        /// Set a cookie for url
        /// </summary>
        /// <param name="url">
        /// URL like www.example.com or http://www.example.com
        /// </param>
        /// <param name="cookie">
        /// cookie info to be set
        /// </param>
        /// <returns>
        /// If success return true. else return false
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetCookie(string url, CefCookie cookie)
        {
            // Stays false when no global cookie manager exists.
            bool isSuccess = false;

            //Add http:// if not added
            if (!url.StartsWith("http"))
            {
                url = "http://" + url;
            }

            //Get CookieManager from Cef
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager != null)
            {
                //make it be an async task
                var task = cookieManager.SetCookieAsync(url, cookie.ToCefSharpCookie());
                //wait until return
                task.Wait();
                //assign return value to what we need
                isSuccess = task.Result;
            }
            return isSuccess;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<CefCookie> GetCookiesByUrl(string url)
        {
            // An empty list is returned when no cookie manager exists.
            var list = new List<CefCookie>();

            //Get CookieManager from Cef
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager != null)
            {
                //make it be an async task
                var task = cookieManager.VisitUrlCookiesAsync(url, true);
                //wait until return
                task.Wait();
                //assign return value to what we need
                list = task.Result.ToCefCookies();
            }
            return list;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Cookie> GetAllCookies()
        {
            var list = new List<Cookie>();

            //Get CookieManager from Cef
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager != null)
            {
                //make it be an async task
                var task = cookieManager.VisitAllCookiesAsync().ContinueWith(t =>
                {
                    // A failed or cancelled visit leaves the list empty instead of throwing.
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        list = t.Result;
                    }
                });
                //wait until return
                task.Wait();
            }
            return list;
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteCookie(string url = null, string name = null)
        {
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager == null)
            {
                return false;
            }

            var task = cookieManager.DeleteCookiesAsync(url, name);
            task.Wait();
            if (string.IsNullOrEmpty(name))
            {
                // With no name the result is the deleted count, so zero deletions still report
                // true.
                return task.Result >= 0;
            }
            return true;
        }
    }
}
