/*
 * Connects a ChromiumWebBrowser to the Windows Text Services Framework so it hears about input
 * method UI element changes. The constructor creates and activates a thread manager, then
 * registers the sink with it. On each UpdateUIElement the sink raises TfDelegateEvent with a fresh
 * TransferInfo. If a handler sets Flag, it pushes a composition into the browser host. Dispose
 * deactivates the thread manager that the constructor stored.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using CefSharp.Structs;

namespace CefSharp.Wpf
{
    /// <summary>
    /// Passed to TfDelegateEvent handlers; after they return, UpdateUIElement reads only Flag.
    /// </summary>
    public class TransferInfo
    {
        public ChromiumWebBrowser Browser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public bool Flag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }


    public class TfUIElementSink : TSF.TypeLib.ITfUIElementSink, IDisposable
    {
        public event TfDelegate TfDelegateEvent;


        private ChromiumWebBrowser chromiumBrowser;

        private TSF.TypeLib.ITfThreadMgr threadMgr;

        private static object syncRoot = new object();

        private static TfUIElementSink instance = null;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public TfUIElementSink(ChromiumWebBrowser browser)
        {
            // Kept for SetComposition, which sends composition text to this browser's host.
            chromiumBrowser = browser;
            var releaser = new ComReleaser();
            try
            {
                var threadMgr = releaser.CreateComObject<TSF.TypeLib.ITfThreadMgr>();
                var uiElementMgr = threadMgr as TSF.TypeLib.ITfUIElementMgr;
                // If creation or Activate throws, the field below stays null and the catch only
                // traces, leaving the sink unregistered.
                threadMgr.Activate(out uint _);
                this.threadMgr = threadMgr;
                var source = uiElementMgr as TSF.TypeLib.ITfSource;
                var iid = typeof(TSF.TypeLib.ITfUIElementSink).GUID;
                // The returned cookie is discarded, so nothing here can later unregister the sink.
                source.AdviseSink(ref iid, this, out uint _);
            }
            catch (Exception ex) { System.Diagnostics.Trace.TraceError("TfUIElementSink registration failed: " + ex); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TSF.InteropTypes.HRESULT BeginUIElement ([In] uint dwUIElementId, [In, Out, MarshalAs(UnmanagedType.Bool)] ref bool pbShow)
        {
            // Setting pbShow to true leaves the input method free to draw its own UI.
            pbShow = true;
            return new TSF.InteropTypes.HRESULT();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TSF.InteropTypes.HRESULT UpdateUIElement ([In] uint dwUIElementId)
        {
            var eventArg = new TransferInfo();
            if (TfDelegateEvent != null)
                TfDelegateEvent(eventArg);
            // Flag starts false, so with no subscribers or no handler setting it, no composition
            // is sent.
            if (eventArg.Flag)
                SetComposition(dwUIElementId);
            return new TSF.InteropTypes.HRESULT();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TSF.InteropTypes.HRESULT EndUIElement ([In] uint dwUIElementId)
        {
            return new TSF.InteropTypes.HRESULT();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComposition(uint uiElementId)
        {
            try
            {
                var imeList = new List<CompositionUnderline>();
                // The underline list is empty; the int.MaxValue pair is the replacement range and
                // 0 to 1 is the selection range.
                chromiumBrowser.GetBrowserHost().ImeSetComposition(ResourceStrings.Get(5140), imeList.ToArray(),
                    new Range(int.MaxValue, int.MaxValue), new Range(0, 1));
            }
            catch (Exception ex) { throw ex; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                // The null check covers a constructor that failed before threadMgr was assigned.
                threadMgr?.Deactivate();
            }
            catch (Exception ex) { }
        }
    }
}
