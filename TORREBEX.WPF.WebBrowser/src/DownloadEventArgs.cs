using System;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// 下載事件資料
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        /// <summary>
        /// 下載內容
        /// </summary>
        public CefDownloadItem DownloadItem { get; private set; }
         
        /// <summary>
        /// Stores the item as given; CompleteInfo and the success flag are set afterwards by
        /// handlers.
        /// </summary>
        public DownloadEventArgs(CefDownloadItem item)
        {
            DownloadItem = item;

        }

        /// <summary>
        /// 下載完成訊息
        /// </summary>
        public string CompleteInfo { get; set; }
        /// <summary>
        /// 下載是否成功
        /// </summary>
        public bool IsDownloadSuccessed { get; set; } =false;
    }
}
