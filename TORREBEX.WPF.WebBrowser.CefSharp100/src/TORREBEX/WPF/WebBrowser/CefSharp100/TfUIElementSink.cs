/*
 * Connects the Windows Text Services Framework to a CefSharp browser. The constructor creates and
 * activates a thread manager and registers this object as its UI element sink. When TSF reports an
 * element update or end, the handler raises TfDelegateEvent with a fresh TransferInfo. Only if a
 * subscriber sets Flag does it push a composition into the browser or cancel the current one.
 * Dispose undoes the registration and activation and releases the COM objects.
 */
using CefSharp;
using CefSharp.Structs;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TSF.InteropTypes;
using TSF.TypeLib;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class TfUIElementSink : ITfUIElementSink, IDisposable
    {
        private const string CompositionText = "COMPOSITION_TEXT_PLACEHOLDER";

        public event TfDelegate TfDelegateEvent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TfUIElementSink(ChromiumWebBrowser browser)
        {
            this.mWebBrowser = browser;
            this.Releaser = new ComReleaser();
            // Any failure while creating, activating or advising is swallowed, so mThreadMgr or
            // mTfSource can be left null; Dispose checks both.
            try
            {
                ITfThreadMgr ITfThreadMgr = this.Releaser.CreateComObject<ITfThreadMgr>();
                ITfUIElementMgr itfuielementMgr = ITfThreadMgr as ITfUIElementMgr;
                uint num;
                ITfThreadMgr.Activate(out num);
                this.mThreadMgr = ITfThreadMgr;
                this.mTfSource = (itfuielementMgr as ITfSource);
                Guid riid = typeof(ITfUIElementSink).GUID;
                // The cookie written to mHandle is what Dispose later hands to UnadviseSink.
                this.mTfSource.AdviseSink(ref riid, this, out this.mHandle);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HRESULT BeginUIElement([In] uint dwUIElementId, [In] [Out] [MarshalAs(UnmanagedType.Bool)] ref bool pbShow)
        {
            // Setting pbShow to true tells TSF to show the element's own UI.
            pbShow = true;
            return default(HRESULT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HRESULT UpdateUIElement([In] uint dwUIElementId)
        {
            // A new TransferInfo per callback keeps one Flag from carrying over to the next.
            TransferInfo transferInfo = new TransferInfo();
            // Copying the delegate to a local stops a handler removed after the null check from
            // causing a null call.
            TfDelegate tfDelegateEvent = this.TfDelegateEvent;
            if (tfDelegateEvent != null)
            {
                tfDelegateEvent(transferInfo);
            }
            if (transferInfo.Flag)
            {
                this.SetComposition(dwUIElementId);
            }
            return default(HRESULT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HRESULT EndUIElement([In] uint dwUIElementId)
        {
            TransferInfo transferInfo = new TransferInfo();
            TfDelegate tfDelegateEvent = this.TfDelegateEvent;
            if (tfDelegateEvent != null)
            {
                tfDelegateEvent(transferInfo);
            }
            if (transferInfo.Flag)
            {
                this.mWebBrowser.GetBrowserHost().ImeCancelComposition();
            }
            return default(HRESULT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetComposition(uint elementId)
        {
            try
            {
                // Sends CompositionText with no underlines, a replacement range of (int.MaxValue,
                // int.MaxValue) and a selection range of (0, 1), which covers the first character.
                this.mWebBrowser.GetBrowserHost().ImeSetComposition(CompositionText, new CompositionUnderline[0], new Range?(new Range(int.MaxValue, int.MaxValue)), new Range?(new Range(0, 1)));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                if (this.mTfSource != null)
                {
                    // Teardown runs in reverse of the constructor: unadvise, then deactivate, then
                    // release.
                    this.mTfSource.UnadviseSink(this.mHandle);
                }
                if (this.mThreadMgr != null)
                {
                    this.mThreadMgr.Deactivate();
                }
                // The releaser goes last because the sink source and thread manager came from it.
                this.Releaser.Dispose();
            }
            catch
            {
            }
        }

        private readonly ChromiumWebBrowser mWebBrowser;

        private readonly ComReleaser Releaser;

        private readonly uint mHandle;

        private readonly ITfSource mTfSource;

        private readonly ITfThreadMgr mThreadMgr;
    }
}
