/*
 * A WPF templated control logs into a strategy portal with fixed credentials over a direct POST
 * with redirects turned off, then passes the session cookies to an embedded Chromium browser. Only
 * a 302 Found response counts as a successful login; the response body is never read. After frame
 * loads, IsFinishSetCookie copies the cookies into the browser once when it is at the index, then
 * reloads the page so it runs inside the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.WebBrowser;
using TORREBEX.WPF.WebBrowser.CefSharp100;
using QUABERIX.Core;
using Newtonsoft.Json;
using Models;
using HttpRequests;
using HttpResults;
using Enums;

namespace QUABERIX.Community
{
    /// <summary>
    /// 智能选股
    /// </summary>
    [TemplatePart(Name = PART_Browser, Type = typeof(CefWebBrowser))]
    public class QuaberixCommunitySmartStrategy:ComponentBase
    {
        internal const string PART_Browser = "PART_Browser";
        private CefWebBrowser CefWebBrowser;
        /// <summary>
        /// GetWebCookies always returns a new instance, so this is non-null after bindCookie. Its
        /// Cookies stays null unless the login answered with a redirect.
        /// </summary>
        private SessionData cookieModel;
        /// <summary>
        /// Stops the reload issued by IsFinishSetCookie from triggering another round of clearing
        /// and injecting cookies.
        /// </summary>
        private bool isFinishSetCookie;


        public QuaberixCommunitySmartStrategy()
        {
        }

        static QuaberixCommunitySmartStrategy()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixCommunitySmartStrategy),
                new FrameworkPropertyMetadata(typeof(QuaberixCommunitySmartStrategy)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            CefWebBrowser = GetTemplateChild(PART_Browser) as CefWebBrowser;

            if (CefWebBrowser == null)
            {
                throw new ArgumentNullException($"在{GetType().FullName}类库下{GetType().Name}类的OnApplyTemplate方法中template不存在{PART_Browser}控件!");
            }

            // The login runs synchronously, before any event is hooked and before the first Load,
            // so cookieModel is ready when the first FrameLoadEnd arrives.
            bindCookie();

            CefWebBrowser.FrameLoadEnd += CefWebBrowser_FrameLoadEnd;

            CefWebBrowser.BeforePopupEvent += CefWebBrowser_BeforePopupEvent;

            CefWebBrowser.Load("https://strategy.portal-two.example/index");
        }

        private void CefWebBrowser_BeforePopupEvent(object sender, BeforePopupEventArgs e)
        {
            CefWebBrowser.Load(e.TargetUrl);
            e.Handled = true;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the cookie check on the control's thread, whatever thread raised
        /// the load event.
        /// </summary>
        private void CefWebBrowser_FrameLoadEnd(object sender, CefLoadEndEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                IsFinishSetCookie();
            }));
        }

        private void bindCookie()
        {
            var userId = "<user-id>";
            var password = "<password>";

            var multipart = new HttpRequestBuilder();
            multipart.SetReferer("https://strategy.portal-two.example/index");
            multipart.SetUrl("https://strategy.portal-two.example/login/succeed");
            multipart.SetMethod(HttpMethod.POST);
            // Redirects are turned off so the 302 of a successful login, and the cookies set on
            // it, reach GetWebCookies directly instead of the page it points to.
            multipart.SetAllowRedirect(false);
            multipart.AddFormField("custid", userId);
            multipart.AddFormField("pswd", password);

            var response = multipart.Send();

            this.cookieModel= GetWebCookies(response);
        }


        /// <summary>
        /// Any status other than Found (a 200 error page, 401, 500) leaves Cookies null.
        /// IsFinishSetCookie reads that as "no session" and leaves the browser alone.
        /// </summary>
        private static SessionData GetWebCookies(HttpResult response)
        {
            SessionData cookieContainerModel = new SessionData();

            if (response.StatusCode() == HttpStatusCode.Found)
            {
                cookieContainerModel.Cookies = GetAllCookies(response.Cookies());
                cookieContainerModel.CookieContainer = response.Cookies();
            }

            return cookieContainerModel;
        }

        /// <summary>
        /// Lists every cookie by reading the container's non-public m_domainTable by reflection.
        /// Each entry's non-public m_list maps paths to CookieCollections, and all of them are
        /// flattened into one list.
        /// </summary>
        private static List<Cookie> GetAllCookies(CookieContainer cookieContainer)
        {
            List<Cookie> lstCookies = new List<Cookie>();

            Hashtable table = (Hashtable)cookieContainer.GetType().InvokeMember("m_domainTable",
                    BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, cookieContainer, new object[] { });

            foreach (object pathList in table.Values)
            {
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                      BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, pathList, new object[] { });
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies) lstCookies.Add(c);
            }

            return lstCookies;
        }

        private void IsFinishSetCookie()
        {
            // The exact address match means injection happens only on the plain index URL. A
            // redirect elsewhere or an added query string skips it.
            if (CefWebBrowser.Address == "https://strategy.portal-two.example/index" && cookieModel !=null && cookieModel.Cookies !=null && !isFinishSetCookie)
            {

                CefWebBrowser.DeleteAllCookies();
                // The flag is set before the loop and before Reload, so the FrameLoadEnd caused by
                // the reload fails this check.
                isFinishSetCookie = true;


                foreach (var cookie in cookieModel.Cookies)
                {
                    CefCookie cefCookie = new CefCookie();

                    // Cookie.TimeStamp is the cookie's creation time and maps onto the CEF
                    // creation field.
                    cefCookie.Creation=cookie.TimeStamp;

                    cefCookie.Domain = cookie.Domain;
                    cefCookie.Expires = cookie.Expires;
                    cefCookie.HttpOnly = cookie.HttpOnly;
                    cefCookie.Name = cookie.Name;
                    cefCookie.Path = cookie.Path;
                    cefCookie.Secure = cookie.Secure;
                    cefCookie.Value = cookie.Value;


                    CefWebBrowser.SetCookie(cefCookie);
                }

                // Reload requests the current index again, so it now goes out with the session
                // cookies just set.
                this.CefWebBrowser.Reload();
            }
        }
    }
}
