/*
 * Lays the given elements onto one fixed page and writes it to a timestamped XPS file in the TEMP
 * folder. It then sends that file as a job named 报告 to the first print queue whose full name
 * contains "PDF" in any case. Returns true only after the job is added; having no PDF queue, or
 * any exception, gives false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    internal static class XpsHelper
    {
        /// <summary>
        /// 写入pdf文件
        /// </summary>
        /// <param name="visuals">需要打印/写入PDF的Visual内容</param>
        /// <param name="filePath">PDF要保存的路径</param>
        public static bool PrintPdf(List<UIElement> visuals, string filePath)
        {
            var bRes = false;
            try
            {
                // The six-digit fraction of a second in the name keeps files from successive calls
                // apart.
                var path = Environment.GetEnvironmentVariable("TEMP") + "\\ER" +
                                  DateTime.Now.ToString("yyyyMMddHHmmssffffff") + ".xps";
                var printServer = new LocalPrintServer();
                var pdf = printServer.GetPrintQueues().Select(J => J.FullName).Where(J => J.ToUpper().Contains("PDF")).ToArray();
                if (pdf.Length > 0)
                {
                    if (File.Exists(path)) File.Delete(path);
                    var xpsDocument = new XpsDocument(path, FileAccess.ReadWrite);
                    var page = new FixedPage();
                    try
                    {
                        var writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                        var document = new FixedDocument();
                        // Every element goes on the same page, so the page takes the size of the
                        // last element in the list. An element that already has a parent, or is
                        // not a FrameworkElement, throws here, and the method returns false.
                        foreach (FrameworkElement J in visuals)
                        {
                            page.Width = J.ActualWidth;
                            page.Height = J.ActualHeight;
                            page.Children.Add(J);
                        }
                        var content = new PageContent { Child = page };
                        document.Pages.Add(content);
                        writer.Write(document);
                    }
                    finally
                    {
                        xpsDocument.Close();

                        // Detaching lets the elements be placed in another parent again. This runs
                        // whether or not writing succeeded.
                        foreach (FrameworkElement J in visuals)
                        {
                            if (J.Parent == page) page.Children.Remove(J);
                        }
                    }
                    // The job is added only after the XPS package has been closed in the finally
                    // block, so it reads the finished file.
                    var queue = new PrintQueue(printServer, pdf[0]);
                    queue.Commit();
                    queue.AddJob("报告", path, false);
                    bRes = true;
                }
            }
            catch (Exception)
            {
            }
            return bRes;
        }
    }
}
