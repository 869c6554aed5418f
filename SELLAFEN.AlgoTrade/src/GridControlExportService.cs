/*
 * Exports the rows of a DevExpress grid TableView to a CSV, XLS or XLSX file the user names. The
 * single static method works as a context-menu click handler. It walks from the clicked menu item
 * to its context menu, then to the view that menu was opened on. It then shows a save dialog and
 * writes the file in the format of the chosen filter entry. Outcomes are reported through an
 * ExportResult instead of thrown exceptions.
 */
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using Microsoft.Win32;
using System;
using System.Windows.Controls;

namespace SELLAFEN.AlgoTrade
{

    /// <summary>
    /// Description：GridControl数据导出服务
    /// </summary>
    public class GridControlExportService
    {


        public static ExportResult GridDataExport(object sender)
        {
            // IsExportOK stays false only when the dialog is cancelled, and that is what the else
            // branch returns.
            ExportResult result = new ExportResult() { IsExportOK = false };
            // The casts expect sender to be a MenuItem whose parent is a ContextMenu placed on a
            // TableView; any other shape gives null and the next member access throws.
            MenuItem c = sender as MenuItem;
            ContextMenu noMenu = c.Parent as ContextMenu;
            TableView CurView = noMenu.PlacementTarget as TableView;
            SaveFileDialog Dialog = new SaveFileDialog()
            {
                Title = "保存Excel",
                Filter = "(*.csv)|*.csv|(*.xls)|*.xls|(*.xlsx)|*.xlsx",
                FileName = string.Format("{0}产品监控窗口-{1}", DateTime.Now.ToString("yyyy年MM月dd日"), CurView.Tag?.ToString()),
                RestoreDirectory = true
            };
            if (Dialog.ShowDialog() == true)
            {
                result.IsExportOK = true;

                // FilterIndex is one-based, so 1, 2 and 3 match the csv, xls and xlsx entries of
                // the Filter string in that order.
                if (Dialog.FilterIndex == 1)
                {
                    try
                    {
                        CurView.ExportToCsv(Dialog.FileName, new CsvExportOptions() { TextExportMode = TextExportMode.Text });
                    }
                    catch (Exception ioe)
                    {
                        // IsExportOK is already true here, so callers must check HasError as well
                        // to tell a failed write from success.
                        result.HasError = true;
                        result.ErrorInfo = ioe.Message;
                        return result;
                    }
                }
                else if (Dialog.FilterIndex == 2)
                {
                    try
                    {
                        CurView.ExportToXls(Dialog.FileName, new XlsExportOptions() { TextExportMode = TextExportMode.Text });
                    }
                    catch (Exception ioe)
                    {
                        result.HasError = true;
                        result.ErrorInfo = ioe.Message;
                        return result;
                    }
                }
                else if (Dialog.FilterIndex == 3)
                {
                    try
                    {
                        CurView.ExportToXlsx(Dialog.FileName, new XlsxExportOptions() { TextExportMode = TextExportMode.Text });
                    }
                    catch (Exception ioe)
                    {
                        result.HasError = true;
                        result.ErrorInfo = ioe.Message;
                        return result;
                    }
                }
                // Reached after the write, or when FilterIndex matches no branch.
                result.HasError = false;
                return result;
            }
            else
                return result;

        }

    }
}
