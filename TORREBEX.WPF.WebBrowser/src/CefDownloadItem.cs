/*
 * Holds a snapshot of one download's state as plain data. The constructor copies each of its
 * sixteen arguments into a matching public property, and every property has a public setter.
 * Nothing is computed or checked, so consistency between the values is left to whoever builds or
 * updates the object.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefDownloadItem
    {
        /// <summary>
        /// Arguments are assigned in declaration order with no validation, so null strings, null
        /// times and negative counts are stored exactly as passed.
        /// </summary>
        public CefDownloadItem(string contentDisposition, long currentSpeed, DateTime? endTime, string fullPath, int id, bool isCancelled, bool isComplete, bool isInProgress, bool isValid, string mimeType, int percentComplete, long receivedBytes, DateTime? startTime, string suggestedFileName, long totalBytes, string url)
        {
            ContentDisposition = contentDisposition;
            CurrentSpeed = currentSpeed;
            EndTime = endTime;
            FullPath = fullPath;
            Id = id;
            IsCancelled = isCancelled;
            IsComplete = isComplete;
            IsInProgress = isInProgress;
            IsValid = isValid;
            MimeType = mimeType;
            // Stored as given, not derived from ReceivedBytes and TotalBytes, so the three values
            // can disagree if callers do not keep them in step.
            PercentComplete = percentComplete;
            ReceivedBytes = receivedBytes;
            StartTime = startTime;
            SuggestedFileName = suggestedFileName;
            TotalBytes = totalBytes;
            Url = url;
        }
        public string ContentDisposition { get; set; }
        public long CurrentSpeed { get; set; }
        /// <summary>
        /// Nullable, so a download with no end time can be represented by null rather than a
        /// placeholder date.
        /// </summary>
        public DateTime? EndTime { get; set; }
        public string FullPath { get; set; }
        public int Id { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsComplete { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsValid { get; set; }
        public string MimeType { get; set; }
        public int PercentComplete { get; set; }
        public long ReceivedBytes { get; set; }
        public DateTime? StartTime { get; set; }
        public string SuggestedFileName { get; set; }
        public long TotalBytes { get; set; }
        public string Url { get; set; }
    }
}
