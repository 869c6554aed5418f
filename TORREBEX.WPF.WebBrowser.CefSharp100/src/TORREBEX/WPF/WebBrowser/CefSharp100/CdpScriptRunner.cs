namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// The object that CefWebBrowser binds to page script as "ResponseToScript". What the page calls on it is not in this
    /// code; it keeps the browser that holds it.
    /// </summary>
    public class CdpScriptRunner
    {
        private readonly IWpfWebBrowser browser;

        public CdpScriptRunner(IWpfWebBrowser browser)
        {
            this.browser = browser;
        }
    }
}
