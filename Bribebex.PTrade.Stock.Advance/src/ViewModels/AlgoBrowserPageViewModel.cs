/*
 * Hosts a web page in an embedded browser and copies the page's Cookies into it before loading
 * Url. The view invokes AfterBrowserCreatedHandler once the browser control exists. That call
 * stores the browser and subscribes to its initialization change. When initialization completes,
 * the cookies are set and the start URL is assigned. Reset repeats the cookie copy on a background
 * task and then reloads Url on the UI thread. Until the browser is stored, every method does
 * nothing.
 */
using TORREBEX.WPF.WebBrowser;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.Windows;
using System.ComponentModel.Composition;
using System.Net;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("AlgoBrowserPageViewModel", typeof(IPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoBrowserPageViewModel : Page
    {
        private IWpfWebBrowser wpfBrowser;

        public AlgoBrowserPageViewModel()
        {
            // The handler is exposed as a property so the view can call it once the browser
            // control is created.
            AfterBrowserCreatedHandler = AfterBrowserCreated;
        }
        private void Browser_IsBrowserInitializedChanged(object obj, DependencyPropertyChangedEventArgs e)
        {
            // Only the switch to initialized matters, and cookies are set before StartUrl so that
            // the first request carries them.
            if (((bool)e.NewValue) && wpfBrowser != null)
            {
                SetCookies();
                wpfBrowser.StartUrl = Url;                
            }
        }

        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }
        public override void Reset()
        {
            // Cookies are copied off the UI thread, and the navigation is then posted back to the
            // UI thread.
            TaskHelper.Run(() =>
            {
                SetCookies();                
                Execute.OnUIThread(() =>
                {
                    if (wpfBrowser != null)
                    {
                        wpfBrowser.Address = Url;
                        wpfBrowser.Load(wpfBrowser.Address);
                    }
                });
            });
        }
        public override void Dispose()
        {
            // Disposal does nothing if no browser was ever handed over.
            if (wpfBrowser != null)
            {
                wpfBrowser.Dispose();
            }
        }

        private void SetCookies()
        {
            // Skips the copy when there is no browser or when the cookie collection is null or
            // empty.
            if (wpfBrowser != null && Cookies != null && Cookies.Count > 0)
            {
                foreach (Cookie item in this.Cookies)
                {
                    CefCookie cookie = new CefCookie();
                    cookie.Creation = item.TimeStamp;
                    cookie.Domain = item.Domain;
                    // The expiry is left unset rather than taken from the source cookie.
                    cookie.Expires = null;
                    cookie.HttpOnly = item.HttpOnly;
                    cookie.Name = item.Name;
                    cookie.Path = item.Path;
                    cookie.Secure = item.Secure;
                    cookie.Value = item.Value;
                    wpfBrowser.SetCookie(cookie);
                }
            }
        }

        private void AfterBrowserCreated(ZaldeTroBrowser paramObj)
        {
            this.wpfBrowser = paramObj.Browser;
            wpfBrowser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
        }
    }
}
