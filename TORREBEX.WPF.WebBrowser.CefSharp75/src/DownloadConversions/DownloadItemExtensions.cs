/*
 * Converts a CefSharp download item into the library's own CefDownloadItem by passing each of its
 * sixteen properties to the constructor in order.
 */
using TORREBEX.WPF.WebBrowser;

namespace DownloadConversions
{
    internal static class DownloadItemExtensions
    {
        public static CefDownloadItem ToCefDownloadItem( this CefSharp.DownloadItem csdi )
        {
            return new CefDownloadItem( csdi.ContentDisposition, csdi.CurrentSpeed, csdi.EndTime, csdi.FullPath, csdi.Id, csdi.IsCancelled, csdi.IsComplete, csdi.IsInProgress, csdi.IsValid, csdi.MimeType, csdi.PercentComplete, csdi.ReceivedBytes, csdi.StartTime, csdi.SuggestedFileName, csdi.TotalBytes, csdi.Url );
        }
    }
}
