namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// The object that NativeCefWebBrowser binds to page script as "objForJS". What the page calls on it is not in this
    /// code; it keeps the browser that holds it.
    /// </summary>
    public class HSObjectForJS
    {
        private readonly IWpfWebBrowser browser;

        public HSObjectForJS(IWpfWebBrowser browser)
        {
            this.browser = browser;
        }
    }
}
