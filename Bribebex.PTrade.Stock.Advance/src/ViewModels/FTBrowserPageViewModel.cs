using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using TORREBEX.WPF.WebBrowser;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance per import, so each page launches its own
    /// Browser.exe process.
    /// </summary>
    [Export("FTBrowserPageViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FTBrowserPageViewModel : Plugin
    {
        private IWpfWebBrowser mWebBrowser;

        public FTBrowserPageViewModel()
        {
            // The process runs from the WebBrowser folder, not the folder holding Browser.exe.
            string currentDir = string.Format("{0}\\WebBrowser", Environment.CurrentDirectory);
            string processFile = string.Format("{0}\\JCefSharpBrowser\\Browser.exe", Environment.CurrentDirectory);
            Process p = new Process();
            if (File.Exists(processFile))
            {
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = processFile;
                p.StartInfo.WorkingDirectory = currentDir;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();

                // When Browser.exe is missing this is never assigned, so mWebBrowser stays null.
                AfterBrowserCreatedHandler = OnBrowserCreated;
            }
        }
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }

        private void OnBrowserCreated(ZaldeTroBrowser browser)
        {
            mWebBrowser = browser.Browser;
            mWebBrowser.IsBrowserInitializedChanged += (sender, e) =>
            {
                // StartUrl is set only after initialization reports true.
                if ((bool)e.NewValue) { mWebBrowser.StartUrl = "chrome://gpu"; }
            };
        }

        public string Url { get; set; }

        public override void OnClosed()
        {

            base.OnClosed();
            // The null check covers pages whose creation callback never ran.
            mWebBrowser?.Dispose();
        }
    }
}
