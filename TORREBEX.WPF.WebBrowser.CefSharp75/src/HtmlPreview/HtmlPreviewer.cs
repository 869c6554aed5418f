/*
 * Prints an HTML string through a hidden WinForms WebBrowser. On the WPF browser's dispatcher it
 * creates a borderless form over the parent window. When the form loads, it writes the HTML to a
 * temp file and navigates to it, then opens print preview once the document completes. About two
 * seconds after that call returns, the form is disposed, which deletes the temp files.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

namespace HtmlPreview
{
    class HtmlPreviewer
    {
        /// <summary>
        /// Used only for its dispatcher and to find the hosting window.
        /// </summary>
        private CefSharp.Wpf.ChromiumWebBrowser browser;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HtmlPreviewer(CefSharp.Wpf.ChromiumWebBrowser browser)
        {
            this.browser = browser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadHtml(string html)
        {
            // The work is queued, so LoadHtml returns at once on any thread.
            this.browser.Dispatcher.BeginInvoke(new Action(() =>
            {
                var wb = new System.Windows.Forms.WebBrowser();
                var form = new System.Windows.Forms.Form();

                // The browser must be hosted in a Window, or parentWindow is null and the next
                // line fails.
                var parentWindow = System.Windows.Window.GetWindow(this.browser);
                var prevTopmostState = parentWindow.Topmost;

                form.ShowInTaskbar = false;
                form.ControlBox = false;
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.WindowState = System.Windows.Forms.FormWindowState.Normal;


                // WPF position and size are device-independent units truncated to int, so a Left
                // of 100.7 becomes 100.
                form.Location = new System.Drawing.Point((int)parentWindow.Left, (int)parentWindow.Top);
                form.Size = new System.Drawing.Size((int)parentWindow.Width, (int)parentWindow.Height);

                wb.ScriptErrorsSuppressed = false;
                wb.Dock = System.Windows.Forms.DockStyle.Fill;
                form.Controls.Add(wb);

                wb.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler((s, e) =>
                {
                    parentWindow.Topmost = prevTopmostState;
                    wb.ShowPrintPreviewDialog();
                    // The thread waits, then marshals Dispose back to the form's own UI thread.
                    new Thread(() =>
                    {
                        Thread.Sleep(2000);
                        form.BeginInvoke(new Action(form.Dispose));
                    }).Start();
                });
                form.Load += new EventHandler((loads, loade) =>
                {
                    // Starts empty so the failure message can still be built if GetTempFileName
                    // throws.
                    string tmp = string.Empty;
                    try
                    {
                        // The extension is appended so the legacy control treats the temporary
                        // file as HTML; both files are deleted when the form is disposed.
                        string baseTmp = Path.GetTempFileName();
                        tmp = baseTmp + "\x2e\x68\x74\x6d";
                        string htmlTmp = tmp;
                        // Registered before the file is written, so disposal cleans up both paths.
                        form.Disposed += new EventHandler((ds, de) =>
                        {
                            try
                            {
                                // A missing file is not an error for File.Delete. A locked file's
                                // IOException is swallowed, which leaves that file behind.
                                File.Delete(htmlTmp);
                                File.Delete(baseTmp);
                            }
                            catch (IOException)
                            {
                            }
                        });
                        File.WriteAllText(tmp, html);
                        wb.Navigate(tmp);
                    }
                    catch (Exception le)
                    {
                        // Wraps any failure with the temp path appended, and throws it from the
                        // Load handler on the UI thread.
                        throw new ApplicationException("\x43\x6f\x75\x6c\x64\x20\x70\x72\x69\x6e\x74\x20\x63\x6f\x6e\x74\x65\x6e\x74\x20\x76\x69\x61\x20\x57\x65\x62\x42\x72\x6f\x77\x73\x65\x72\x2c\x20\x74\x65\x6d\x70\x3a\x20\x27" + tmp, le);
                    }
                });
                // Showing the form makes Load fire and starts navigation. It is then hidden
                // straight away.
                form.TopMost = true;
                form.Show();
                form.Visible = false;
            }));
        }
    }
}
