/*
 * Produces the handler CefSharp uses for requests on a custom scheme. Requests whose scheme name
 * equals "ucf" each get a fresh LocalResourceHandler, which serves a file from disk.
 */
using System.Collections.Generic;
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    public class CefSharpSchemeHandlerFactory : CefSharp.ISchemeHandlerFactory
    {
        public const string SchemeName = "ucf";
        private static readonly IDictionary<string, string> pageContents = new Dictionary<string, string>();

        /// <summary>
        /// Any other scheme name yields null, so this factory supplies no handler for it.
        /// </summary>
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            if (schemeName == SchemeName)
            {
                return new LocalResourceHandler();
            }

            return null;
        }
    }
}
