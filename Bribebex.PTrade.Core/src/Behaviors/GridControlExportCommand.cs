/*
 * Exports a grid table view to CSV, XLS or XLSX through a save dialog, offered as a command for a
 * context menu item. The menu item comes in as the command parameter, and its ContextMenu's
 * PlacementTarget is taken as the TableView to export. The filter the user picks decides which
 * export method runs. Errors are logged and shown, and success is reported only when no export
 * threw.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Behaviors
{
    public class GridControlExportCommand
    {
        public static ICommand ExportCommand
        {
            get
            {
                // Each read of the property builds a new DelegateCommand around the same static
                // ExportAction.
                return new DelegateCommand<object>(ExportAction);
            }
        }


        private static void ExportAction(object sender)
        {
            var grid = ((((sender as MenuItem).Parent) as ContextMenu).PlacementTarget) as TableView;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出表格";
            saveFileDialog.Filter = "CSV文件(*.csv)|*.csv|Excel文件(*.xls)|*.xls|Excel文件(*.xlsx)|*.xlsx";
            // The suggested name is the current time in yyyyMMdd-HHmmss form followed by the
            // view's Tag text, or by nothing when Tag is null.
            saveFileDialog.FileName = $"{DateTime.Now.ToString("yyyyMMdd-HHmmss")}{grid.Tag?.ToString()}";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                // FilterIndex is 1-based and follows the Filter string's order: 1 is CSV, 2 is
                // XLS, 3 is XLSX.
                if (saveFileDialog.FilterIndex == 1)
                {
                    try
                    {
                        DevExpress.XtraPrinting.CsvExportOptions csvOption = new DevExpress.XtraPrinting.CsvExportOptions();
                        // TextExportMode.Text writes cell values as their displayed text rather
                        // than as typed values.
                        csvOption.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text;
                        grid.ExportToCsv(saveFileDialog.FileName, csvOption);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                        Notification.Error($"导出失败，{e.Message}");
                        // Returning here skips the success notice below.
                        return;
                    }
                }
                else if (saveFileDialog.FilterIndex == 2)
                {
                    try
                    {
                        DevExpress.XtraPrinting.XlsExportOptions csvOption = new DevExpress.XtraPrinting.XlsExportOptions();
                        csvOption.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text;
                        grid.ExportToXls(saveFileDialog.FileName, csvOption);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                        Notification.Error($"导出失败，{e.Message}");
                        return;
                    }
                }
                else if (saveFileDialog.FilterIndex == 3)
                {
                    try
                    {
                        DevExpress.XtraPrinting.XlsxExportOptions csvOption = new DevExpress.XtraPrinting.XlsxExportOptions();
                        csvOption.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text;
                        grid.ExportToXlsx(saveFileDialog.FileName, csvOption);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e.Message);
                        Notification.Error($"导出失败，{e.Message}");
                        return;
                    }
                }
                Notification.Success("导出成功");
            }

        }
    }
}
