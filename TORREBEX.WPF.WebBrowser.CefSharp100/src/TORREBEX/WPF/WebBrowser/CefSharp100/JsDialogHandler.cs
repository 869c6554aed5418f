/*
 * Routes JavaScript alert and confirm dialogs from a CefSharp browser either to subscribers or to
 * WinForms message boxes owned by the browser's native window. Alerts whose text begins with a
 * marker prefix are not shown; the rest of their text is raised as UserPrintPreview on the WPF
 * dispatcher. For other alerts and confirms, JsAlert or JsConfirm subscribers can set Handled to
 * answer CEF themselves. Otherwise a modal box is shown through the dispatcher and its result goes
 * to the callback, while prompts return false and stay with CEF.
 */
using CefSharp;
using fKiWeJpPEh7fYU9o95;
using TORREBEX.WPF.WebBrowser;
using System;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class JsDialogHandler : IJsDialogHandler
    {
        /// <summary>
        /// Browser given at construction; it is the sender of UserPrintPreview rather than this
        /// handler.
        /// </summary>
        private readonly IWebBrowser chromium;

        public event EventHandler<JsAlertEventArgs> JsAlert;

        public event EventHandler<JsConfirmEventArgs> JsConfirm;

        public event EventHandler<UserPrintPreviewEventArgs> UserPrintPreview;

        internal JsDialogHandler(IWebBrowser chromium)
        {
            this.chromium = chromium;
        }
        /// <summary>
        /// Returning true means the callback is continued here; returning false leaves the dialog
        /// to CEF, or drops it when suppressMessage is set.
        /// </summary>
        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            switch (dialogType)
            {
                case CefJsDialogType.Alert:
                    if (messageText.StartsWith("<unreadable>"))
                    {
                        // Keeps everything after the first eight characters as the preview
                        // content.
                        string previewContent = messageText.Substring(8);
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            // The preview event is raised only in User mode; in any other mode
                            // the marked alert is dropped silently.
                            if (TORREBEX.WPF.WebBrowser.WebBrowserManager.PrintPreviewMode == PrintPreviewMode.User) // 专用打印预览窗口
                            {
                                RaiseUserPrintPreview(chromium, previewContent);
                            }
                        });
                        // Setting suppressMessage and returning false makes CEF discard the alert
                        // without a dialog, and the callback is never used.
                        suppressMessage = true;
                        return false;
                    }
                    JsAlertEventArgs e = new JsAlertEventArgs(messageText);
                    if (JsAlert != null)
                    {
                        // Subscribers run synchronously on the UI thread, so Handled is final when
                        // it is checked below.
                        Application.Current.Dispatcher.Invoke(JsAlert, this, e);
                    }
                    if (e.Handled)
                    {
                        callback.Continue(success: true);
                        return true;
                    }
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // Owning the box by the browser's native handle keeps it modal to that
                        // window.
                        System.Windows.Forms.MessageBox.Show(new Win32DialogOwner(browser.GetHost().GetWindowHandle()), messageText, cu0GVJEEXWnS1fDB58.xutoyEADBP());
                    });
                    callback.Continue(success: true);
                    return true;
                case CefJsDialogType.Confirm:
                    JsConfirmEventArgs e2 = new JsConfirmEventArgs(messageText);
                    // Unlike JsAlert, these subscribers run on the calling CEF thread rather than
                    // through the dispatcher, and they supply the answer through Result.
                    JsConfirm?.Invoke(this, e2);
                    if (e2.Handled)
                    {
                        callback.Continue(e2.Result);
                        return true;
                    }
                    // Starts as Cancel, so only an OK click makes the callback report true.
                    var ret = DialogResult.Cancel;
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        ret = System.Windows.Forms.MessageBox.Show(new Win32DialogOwner(browser.GetHost().GetWindowHandle()), messageText, cu0GVJEEXWnS1fDB58.xutoyEADBP(), MessageBoxButtons.OKCancel);
                    });
                    callback.Continue(ret == DialogResult.OK);
                    return true;
                case CefJsDialogType.Prompt:
                    break;
                default:
                    // Unknown dialog types throw, with the type name appended to the message.
                    throw new NotSupportedException("<unreadable>" + dialogType.ToString());
            }
            return false;
        }

        /// <summary>
        /// Exceptions from subscribers are caught and discarded, so they do not escape the
        /// dispatcher call in OnJSDialog.
        /// </summary>
        private void RaiseUserPrintPreview(IWebBrowser browserControl, string content)
        {
            try
            {
                UserPrintPreviewEventArgs e = new UserPrintPreviewEventArgs(content);
                this.UserPrintPreview?.Invoke(browserControl, e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns false so CEF shows its own before-unload dialog; OnBeforeUnloadDialog below does
        /// the same.
        /// </summary>
        public bool OnJSBeforeUnload(IWebBrowser browserControl, IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }

        public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }
    }
}
