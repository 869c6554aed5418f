/*
 * Copies a CefSharp DownloadItem's state into a new CefDownloadItem: progress, byte counts, times,
 * file path, URL and status flags.
 */
using TORREBEX.WPF.WebBrowser;

namespace DownloadExtensions
{
    static class DownloadItemExtensions
    {
        public static CefDownloadItem ToCefDownloadItem(this CefSharp.DownloadItem item)
        {
            // Each value is read once, when this method is called.
            var downloadItem = new CefDownloadItem(item.ContentDisposition, item.CurrentSpeed, item.EndTime, item.FullPath, item.Id, item.IsCancelled, item.IsComplete, item.IsInProgress, item.IsValid, item.MimeType, item.PercentComplete, item.ReceivedBytes, item.StartTime, item.SuggestedFileName, item.TotalBytes, item.Url);
            return downloadItem;
        }
    }
}
