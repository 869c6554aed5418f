using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.Structs;
using TORREBEX.WPF.WebBrowser;
using Xunit;

namespace PTrade.Tests.WebBrowser
{
    // The browsers' download handlers turn the engine's DownloadItem into the program's CefDownloadItem on every
    // update, and report the end of a download as a success or a failure.
    public class DownloadHandlerTests
    {
        private static DownloadItem Item(bool complete, bool inProgress, bool cancelled) => new DownloadItem
        {
            Id = 7, Url = "https://files.example.test/report.csv", SuggestedFileName = "report.csv", FullPath = @"C:\dl\report.csv",
            MimeType = "text/csv", ContentDisposition = "attachment", TotalBytes = 200, ReceivedBytes = complete ? 200 : 50,
            PercentComplete = complete ? 100 : 25, CurrentSpeed = 10, IsValid = true, IsComplete = complete, IsInProgress = inProgress,
            IsCancelled = cancelled, StartTime = new DateTime(2024, 5, 6, 7, 8, 9),
        };

        [Fact]
        public void EveryUpdateCarriesTheConvertedItemAndACompleteOneSucceeds()
        {
            var handler = new TORREBEX.WPF.WebBrowser.CefSharp100.DownloadHandler();
            var updates = new List<CefDownloadItem>();
            var completed = new List<DownloadEventArgs>();
            handler.DownloadUpdated += (s, e) => updates.Add(e.DownloadItem);
            handler.DownloadCompleted += (s, e) => completed.Add(e);

            handler.OnDownloadUpdated(null, new FakeBrowser(), Item(false, true, false), null);
            handler.OnDownloadUpdated(null, new FakeBrowser(), Item(true, false, false), null);

            Assert.Equal(new[] { 25, 100 }, updates.ConvertAll(i => i.PercentComplete));
            CefDownloadItem first = updates[0];
            Assert.Equal((7, "report.csv", @"C:\dl\report.csv", "text/csv", "attachment"), (first.Id, first.SuggestedFileName, first.FullPath, first.MimeType, first.ContentDisposition));
            Assert.Equal((200L, 50L, 10L), (first.TotalBytes, first.ReceivedBytes, first.CurrentSpeed));
            Assert.True(first.IsValid && first.IsInProgress && !first.IsComplete && !first.IsCancelled);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), first.StartTime);
            Assert.Null(first.EndTime);
            var done = Assert.Single(completed);
            Assert.True(done.IsDownloadSuccessed);
            Assert.Contains(@"C:\dl\report.csv", done.CompleteInfo);
        }

        [Fact]
        public void ADownloadThatStopsUnfinishedIsReportedAsFailedAndACancelledOneIsNot()
        {
            var handler = new TORREBEX.WPF.WebBrowser.CefSharp100.DownloadHandler();
            var completed = new List<DownloadEventArgs>();
            handler.DownloadCompleted += (s, e) => completed.Add(e);

            handler.OnDownloadUpdated(null, new FakeBrowser(), Item(false, false, true), null);
            handler.OnDownloadUpdated(null, new FakeBrowser(), Item(false, false, false), null);

            var failed = Assert.Single(completed);
            Assert.False(failed.IsDownloadSuccessed);
            Assert.Equal(50, failed.DownloadItem.ReceivedBytes);
        }

        [Fact]
        public void CefSharp75ReportsAFailedDownloadToo()
        {
            var handler = new TORREBEX.WPF.WebBrowser.CefSharp75.Handlers.DownloadHandler();
            DownloadEventArgs completed = null;
            handler.DownloadCompleted += (s, e) => completed = e;

            handler.OnDownloadUpdated(null, new FakeBrowser(), Item(false, false, false), null);

            Assert.False(completed.IsDownloadSuccessed);
            Assert.Equal("https://files.example.test/report.csv", completed.DownloadItem.Url);
        }

        [Fact]
        public void ADefaultFolderTakesTheFileWithoutAskingAndADisposedCallbackIsLeftAlone()
        {
            var handler = new TORREBEX.WPF.WebBrowser.CefSharp100.DownloadHandler { defaultDownloadPath = "downloads" };
            var callback = new FakeBeforeDownloadCallback();
            var disposed = new FakeBeforeDownloadCallback { IsDisposed = true };

            handler.OnBeforeDownload(null, new FakeBrowser(), Item(false, true, false), callback);
            handler.OnBeforeDownload(null, new FakeBrowser(), Item(false, true, false), disposed);

            Assert.Equal((System.IO.Path.Combine("downloads", "report.csv"), false), (callback.Path, callback.ShowDialog));
            Assert.True(callback.IsDisposed);
            Assert.Null(disposed.Path);
        }

        [Fact]
        public void AnUpdateStillReachesItsListenersWhenTheBrowserHostCannotBeHad()
        {
            var handler100 = new TORREBEX.WPF.WebBrowser.CefSharp100.DownloadHandler();
            var handler75 = new TORREBEX.WPF.WebBrowser.CefSharp75.Handlers.DownloadHandler();
            int updates = 0;
            handler100.DownloadUpdated += (s, e) => updates++;
            handler75.DownloadUpdated += (s, e) => updates++;

            handler100.OnDownloadUpdated(null, new FakeBrowser { HostGone = true }, Item(false, true, false), null);
            handler75.OnDownloadUpdated(null, new FakeBrowser { HostGone = true }, Item(false, true, false), null);

            Assert.Equal(2, updates);
        }

        [Fact]
        public void AFinishedDownloadPopUpThatWillNotCloseDoesNotBreakTheCallback()
        {
            var popUp = new FakeBrowser { IsPopup = true, HasDocument = false };
            var handler100 = new TORREBEX.WPF.WebBrowser.CefSharp100.DownloadHandler();
            var handler75 = new TORREBEX.WPF.WebBrowser.CefSharp75.Handlers.DownloadHandler();
            int completed = 0;
            handler100.DownloadCompleted += (s, e) => completed++;
            handler75.DownloadCompleted += (s, e) => completed++;

            handler100.OnDownloadUpdated(null, popUp, Item(true, false, false), null);
            handler75.OnDownloadUpdated(null, popUp, Item(true, false, false), null);

            Assert.Equal(2, completed);
        }

        private sealed class FakeBeforeDownloadCallback : IBeforeDownloadCallback
        {
            public bool IsDisposed { get; set; }
            public string Path { get; private set; }
            public bool ShowDialog { get; private set; }
            public void Continue(string downloadPath, bool showDialog) => (Path, ShowDialog) = (downloadPath, showDialog);
            public void Dispose() => IsDisposed = true;
        }

        /// <summary>A browser with no native window, so the handlers hide nothing; closing it fails.</summary>
        private sealed class FakeBrowser : IBrowser, IBrowserHost
        {
            public int Identifier => 1;
            public IFrame FocusedFrame => null;
            public bool IsPopup { get; set; }
            public bool IsDisposed => false;
            public bool HasDocument { get; set; } = true;
            public bool HostGone { get; set; }
            public IBrowserHost GetHost() => HostGone ? throw new ObjectDisposedException("host") : this;
            public IntPtr GetWindowHandle() => IntPtr.Zero;
            public void CloseBrowser(bool forceClose) => throw new InvalidOperationException("A page browser is not closed.");
            public void Reload(bool ignoreCache = false) { }
            public void StopLoad() { }
            public void GoBack() { }
            public void GoForward() { }
            public void ShowDevTools() { }
            public void CloseDevTools() { }
            public void Print() { }
            public void Find(int identifier, string searchText, bool forward, bool matchCase, bool findNext) { }
            public void Find(string searchText, bool forward, bool matchCase, bool findNext) { }
            public void StopFinding(bool clearSelection) { }
            public void AddWordToDictionary(string word) { }
            public void ImeSetComposition(string text, CompositionUnderline[] underlines, Range? replacementRange, Range? selectionRange) { }
            public void ImeCancelComposition() { }
            public void Dispose() { }
        }
    }
}
