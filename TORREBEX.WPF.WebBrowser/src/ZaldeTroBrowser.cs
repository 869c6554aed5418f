/*
 * Hosts a web browser control inside a WPF ContentControl and picks the implementation from
 * BrowserType. The inner browser is built lazily in OnApplyTemplate or rebuilt by
 * ReSetBrowserControl; either path places it in Content, gives it the start URL and announces it
 * through AfterBrowserCreated. StartUrl is cached, so a value set before the template is applied
 * still reaches the browser once it exists, and Dispose passes through to the inner browser.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace TORREBEX.WPF.WebBrowser
{
    public class ZaldeTroBrowser : ContentControl, IDisposable
    {
        /// <summary>
        /// Null until the template is applied, and stays null for BrowserType.IE.
        /// </summary>
        private IWpfWebBrowser mWebBrowser;

        /// <summary>
        /// Read only when a browser is built, so changing it later takes effect at the next
        /// ReSetBrowserControl.
        /// </summary>
        public BrowserType BrowserType
        {
            get;
            set;
        }

        string mStartUrl = string.Empty;
        public string StartUrl
        {
            get
            {
                return mStartUrl;
            }

            // Forwards at once if a browser exists; otherwise OnApplyTemplate applies the cached
            // value after creating it.
            set
            {
                mStartUrl = value;
                if (mWebBrowser != null)
                {
                    mWebBrowser.StartUrl = value;
                }
            }
        }

        public IWpfWebBrowser Browser
        {
            get
            {
                return mWebBrowser;
            }
        }

        public event EventHandler AfterBrowserCreated;

        public ZaldeTroBrowser()
            : this(BrowserType.Chromium)
        {
        }

        public ZaldeTroBrowser(BrowserType browserType)
        {
            this.BrowserType = browserType;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Keeps a reapplied template from replacing the existing browser.
            if (mWebBrowser != null)
                return;

            switch (this.BrowserType)
            {
                case BrowserType.Chromium:
                    ChromiumWebBrowserControl mCefBrowser = new ChromiumWebBrowserControl();
                    Content = mCefBrowser;
                    mWebBrowser = mCefBrowser;
                    // Copies this control's input method setting onto the inner browser.
                    var g = InputMethod.GetIsInputMethodEnabled(this);
                    System.Windows.Input.InputMethod.SetIsInputMethodEnabled((DependencyObject)mWebBrowser, g);
                    break;
                // IE creates no browser, so mWebBrowser stays null and the StartUrl step below
                // is skipped.
                case BrowserType.IE:
                    break;
                default:
                    throw new InvalidOperationException("Unknown browser type requested." + this.BrowserType.ToString());
            }

            if (mWebBrowser != null && !string.IsNullOrEmpty(StartUrl))
            {
                mWebBrowser.StartUrl = StartUrl;
            }

            // Raised even when no browser was created, so handlers should expect Browser to be
            // null.
            if (AfterBrowserCreated != null)
            {
                AfterBrowserCreated(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposes the current browser and builds a fresh one; the url argument is applied instead
        /// of StartUrl, which keeps its old value.
        /// </summary>
        public void ReSetBrowserControl(string url)
        {
            if (mWebBrowser != null)
            {
                mWebBrowser.Dispose();
            }
            switch (this.BrowserType)
            {
                case BrowserType.Chromium:
                    ChromiumWebBrowserControl mCefBrowser = new ChromiumWebBrowserControl();
                    Content = mCefBrowser;
                    mWebBrowser = mCefBrowser;
                    break;
                case BrowserType.IE:
                    Content = null;
                    mWebBrowser = null;
                    break;
                default:
                    throw new InvalidOperationException("Unknown browser type requested." + this.BrowserType.ToString());
            }

            if (mWebBrowser != null && !string.IsNullOrEmpty(url))
            {
                mWebBrowser.StartUrl = url;
            }

            if (AfterBrowserCreated != null)
            {
                AfterBrowserCreated(this, System.EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (this.Browser == null)
                return;
            this.Browser.Dispose();
        }
    }
}
