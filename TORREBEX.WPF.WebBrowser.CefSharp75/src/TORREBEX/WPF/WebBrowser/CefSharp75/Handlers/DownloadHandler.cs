/*
 * Connects CefSharp's download callbacks to the host: OnBeforeDownload picks the save location and
 * sets the static IsDownload flag, and OnDownloadUpdated runs on each progress change. Each update
 * first hides a popup window that carries no page, then raises DownloadUpdated. On the final state
 * it raises DownloadCompleted with one shared args object marked as success or failure. Errors
 * while touching the popup window are written to the Windows Application event log rather than
 * thrown.
 */
using CefSharp;
using DownloadConversions;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using WinForms = System.Windows.Forms;

namespace TORREBEX.WPF.WebBrowser.CefSharp75.Handlers
{
    public class DownloadHandler : IDownloadHandler
    {
        #region [ PROPERTIES ]

        /// <summary>
        /// Event triggered when a download finishes
        /// </summary>
        public event EventHandler<DownloadEventArgs> DownloadCompleted;

        /// <summary>
        /// Event triggered when download info is updated
        /// </summary>
        public event EventHandler<DownloadEventArgs> DownloadUpdated;


        /// <summary>
        /// Determine whether files are being downloaded
        /// </summary>
        public static bool IsDownload
        {
            get; set;
        }

        public string defaultDownloadPath = null;

        /// <summary>
        /// This is the ShowWindow command value that hides the window.
        /// </summary>
        private const int SW_HIDE = 0;

        #endregion

        #region [ CEFSHARP IMPLEMENTATIONS ]

        /// <summary>
        /// Trigger event when download start   
        /// </summary>
        /// <param name="chromiumWebBrowser">Parameter ChromiumWebBrowser</param>
        /// <param name="browser">Parameter IBrowser</param>
        /// <param name="downloadItem">Parameter DownloadItem</param>
        /// <param name="callback">Parameter IBeforeDownloadCallback</param>
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // A disposed callback can no longer be continued, so the download is left alone in
            // that case.
            if (!callback.IsDisposed)
            {
                IsDownload = true;
                using (callback)
                {
                    // With a folder configured, the file is saved there without prompting; e.g.
                    // folder D:\Out and suggested name a.pdf give D:\Out\a.pdf. Otherwise a Save
                    // As dialog opens prefilled with the suggested name.
                    if (!string.IsNullOrEmpty(defaultDownloadPath) && !string.IsNullOrWhiteSpace(defaultDownloadPath))
                        callback.Continue(Path.Combine(defaultDownloadPath, downloadItem.SuggestedFileName), false);
                    else
                        callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
                }
            }
        }

        /// <summary>
        /// Trigger when download info is updated
        /// </summary>
        /// <param name="chromiumWebBrowser">Parameter ChromiumWebBrowser</param>
        /// <param name="browser">Parameter IBrowser</param>
        /// <param name="downloadItem">Parameter DownloadItem</param>
        /// <param name="callback">Parameter IDownloadItemCallback</param>
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            #region [Popup Browser Windowns Control]
            try
            {
                IntPtr wHandle = browser.GetHost().GetWindowHandle();
                // A popup that has no document is hidden so no blank window stays on screen while
                // the download runs.
                if ((IntPtr.Zero != wHandle) && browser.IsPopup && !browser.HasDocument)
                {
                    ShowWindow(wHandle.ToInt32(), SW_HIDE);
                }
            }
            catch (Exception ex)
            {
                WriteEventLog(ex);
            }
            #endregion
            // The same args instance is reused below, so completion handlers receive the converted
            // item plus the outcome fields set just before they run.
            DownloadEventArgs args = new DownloadEventArgs(DownloadItemExtensions.ToCefDownloadItem(downloadItem));
            EventHandler<DownloadEventArgs> handlerDownload = DownloadUpdated;
            handlerDownload?.Invoke(this, args);
            if (downloadItem.IsComplete)
            {
                // CompleteInfo and IsDownloadSuccessed are filled only when a DownloadCompleted
                // handler is attached.
                handlerDownload = DownloadCompleted;
                if (handlerDownload != null)
                {
                    args.CompleteInfo = "Download file thành công.";
                    args.IsDownloadSuccessed = true;
                    handlerDownload(this, args);
                }

                #region [Auto close browser windows when successfully]
                try
                {
                    if (browser.IsPopup && !browser.HasDocument)
                    {
                        // Passing false asks for a normal, non-forced close of the page-less popup
                        // once its download has finished.
                        browser.CloseBrowser(false);
                    }
                }
                catch (Exception ex)
                {
                    WriteEventLog(ex);
                }
                #endregion
            }
            else if (!downloadItem.IsInProgress && !downloadItem.IsCancelled)
            {
                handlerDownload = DownloadCompleted;
                if (handlerDownload != null)
                {
                    args.CompleteInfo = "Download file không thành công.";
                    args.IsDownloadSuccessed = false;
                    handlerDownload(this, args);
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes the error to the application event log; a failure to write is swallowed.
        /// </summary>
        private static void WriteEventLog(Exception ex)
        {
            try
            {
                EventLog log = new EventLog();
                log.Source = "Application";
                log.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
            catch (Exception)
            {
            }
        }

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        static extern int ShowWindow(int hwnd, int nCmdShow);
    }
}
