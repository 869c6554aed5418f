using CefSharp;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DownloadExtensions;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// CefSharp 100 用的下載處理 - Version 高於 3.1.x 的 WPF 用
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        // 下載檔的存放目錄檔
        public string defaultDownloadPath = string.Empty;

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(int hWnd, int nCmdShow);

        /// <summary>
        /// Static, so it is shared by every handler instance.
        /// </summary>
        public static bool IsDownload { get; set; } = false;

        public event EventHandler<DownloadEventArgs> DownloadCompleted;

        public event EventHandler<DownloadEventArgs> DownloadUpdated;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // If disposed 
            if (callback.IsDisposed == true)
                return;

            // 設定正在下載中
            IsDownload = true;

            // With a configured folder the file goes there without a dialog; otherwise the user is
            // asked, starting from the suggested name.
            using (callback)
            {
                // If the defaultDownloadPath is not NullOrEmpty o NullOrWhiteSpace 
                if (string.IsNullOrEmpty(defaultDownloadPath) == false && 
                    string.IsNullOrWhiteSpace(defaultDownloadPath) == false)
                {
                    // 設定為指定的目標下載目錄
                    callback.Continue(Path.Combine(defaultDownloadPath, downloadItem.SuggestedFileName), false);
                }
                else
                {
                    // 使用本身予設定的目標下載目錄，及下載檔名
                    callback.Continue(downloadItem.SuggestedFileName, true);
                }                
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // Hide browser
            try
            {
                IntPtr hWnd = browser.GetHost().GetWindowHandle();
                // Only a popup with no document is hidden; normal pages stay visible. A zero
                // handle means there is no native window to hide.
                if (IntPtr.Zero != hWnd && browser.IsPopup == true && browser.HasDocument == false)
                {
                    // Command 0 is SW_HIDE, so the popup disappears from view but stays open while
                    // the download runs.
                    ShowWindow(hWnd.ToInt32(), 0);
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and swallowed so the progress events below still fire.
                WriteEventLog(ex);
            }

            // Assign the eventArgs
            DownloadEventArgs eventArgs = new DownloadEventArgs(DownloadItemExtensions.ToCefDownloadItem(downloadItem));

            // If has assigned the DownloadUpdated event 
            if (DownloadUpdated != null)
            {
                // Callback to user via event 
                DownloadUpdated(this, eventArgs);
            }

            // If the download action completed successfully
            if (downloadItem.IsComplete)
            {
                // If has assigned the DownloadCompleted event 
                if (DownloadCompleted != null)
                {
                    // This is the same args object already passed to DownloadUpdated, so its
                    // listeners see these fields filled in too.
                    eventArgs.CompleteInfo = $"下載完成：{downloadItem.FullPath}";
                    eventArgs.IsDownloadSuccessed = true;

                    // Callback to user via event 
                    DownloadCompleted(this, eventArgs);
                }

                // Close browser
                try
                {
                    // The empty popup is closed only once the file is complete; failed downloads
                    // leave it open but hidden.
                    if (browser.IsPopup == true && browser.HasDocument == false)
                    {
                        // 關閉視窗
                        browser.CloseBrowser(false);
                    }
                }
                catch (Exception ex)
                {
                    WriteEventLog(ex);
                }
            }
            // If the download action completed unsuccessfully
            else if (downloadItem.IsInProgress == false && downloadItem.IsCancelled == false)
            {
                // If has assigned the DownloadCompleted event 
                if (DownloadCompleted != null)
                {
                    // Reached when the item is neither complete, in progress nor cancelled, so a
                    // cancelled download raises no DownloadCompleted.
                    eventArgs.CompleteInfo = $"下載失敗：{downloadItem.FullPath}";
                    eventArgs.IsDownloadSuccessed = false;

                    // Callback to user via event 
                    DownloadCompleted(this, eventArgs);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            // Every download request is allowed.
            return true;
        }

        /// <summary>
        /// Writes the error to the event log; a failure to write is swallowed.
        /// </summary>
        private static void WriteEventLog(Exception ex)
        {
            try
            {
                EventLog eventLog = new EventLog();
                eventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
            catch (Exception)
            {
            }
        }
    }
}
