// Stand-in for DevExpress WPF (grid export): writes a view's visible rows and columns to CSV, or to XLS and XLSX through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.XtraPrinting;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DevExpress.Xpf.Grid
{
    internal static class GridExport
    {
        /// <summary>The header row, then one row per shown row, in the shown order: Text mode gives each cell as text, Value mode keeps numbers.</summary>
        static List<object[]> Table(TableView view, ExportOptionsBase options)
        {
            var grid = view.Grid;
            var columns = grid.Columns.Where(c => c.Owner == grid).OrderBy(c => c.Host.DisplayIndex).ToList();
            var table = new List<object[]> { columns.Select(c => (object)Convert.ToString(c.Header ?? c.FieldName)).ToArray() };
            var reader = new FrameworkElement();
            foreach (var row in grid.Inner.Items)
            {
                table.Add(columns.Select(c =>
                {
                    object value;
                    if (c.Binding != null) { reader.DataContext = row; reader.SetBinding(FrameworkElement.TagProperty, c.Binding); value = reader.Tag; }
                    else value = c.FieldName == null ? null : GridControl.GetFieldValue(row, c.FieldName);
                    if (options.TextExportMode == TextExportMode.Value && value != null && !(value is string)) return value;
                    return Convert.ToString(value);
                }).ToArray());
            }
            return table;
        }

        public static void Csv(TableView view, string path, CsvExportOptions options)
        {
            var text = new StringBuilder();
            foreach (var row in Table(view, options))
                text.AppendLine(string.Join(",", row.Select(v => Convert.ToString(v)).Select(s => s.IndexOfAny(new[] { '"', ',', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s)));
            // UTF-8 with a byte-order mark, so that spreadsheet programs read Chinese text right.
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }

        public static void Excel(TableView view, string path, ExportOptionsBase options, bool xlsx)
        {
            IWorkbook book = xlsx ? new XSSFWorkbook() : new HSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            var table = Table(view, options);
            for (int r = 0; r < table.Count; r++)
            {
                var line = sheet.CreateRow(r);
                for (int c = 0; c < table[r].Length; c++)
                {
                    var value = table[r][c];
                    var cell = line.CreateCell(c);
                    if (value is IConvertible number && !(value is string) && !(value is bool) && !(value is DateTime) && !(value is char) && !(value is Enum))
                        cell.SetCellValue(number.ToDouble(null));
                    else
                        cell.SetCellValue(Convert.ToString(value));
                }
            }
            using (var file = File.Create(path)) book.Write(file);
        }
    }
}
