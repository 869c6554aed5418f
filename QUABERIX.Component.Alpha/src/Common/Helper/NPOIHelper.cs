using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Excel (.xls) export and import of entity lists: the first row names the properties, each
    /// further row is one entity.
    /// </summary>
    public static class NPOIHelper
    {
        /// <summary>Writes the named properties of each item to a sheet called sheetName.</summary>
        public static void ExportListToExcel<T>(List<T> source, string sheetName, string fileName, List<string> properties)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(sheetName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < properties.Count; c++)
                header.CreateCell(c).SetCellValue(properties[c]);
            for (int r = 0; r < source.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < properties.Count; c++)
                {
                    object value = typeof(T).GetProperty(properties[c])?.GetValue(source[r]);
                    row.CreateCell(c).SetCellValue(value?.ToString() ?? string.Empty);
                }
            }
            using (var stream = File.Create(fileName))
                workbook.Write(stream);
        }

        /// <summary>Reads the first sheet; columns whose header names no writable property are skipped.</summary>
        public static List<T> ImportExceltoList<T>(string fileName) where T : new()
        {
            var result = new List<T>();
            IWorkbook workbook;
            using (var stream = File.OpenRead(fileName))
                workbook = new HSSFWorkbook(stream);
            ISheet sheet = workbook.GetSheetAt(0);
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            if (header == null)
                return result;
            var columns = new Dictionary<int, System.Reflection.PropertyInfo>();
            for (int c = header.FirstCellNum; c < header.LastCellNum; c++)
            {
                var property = typeof(T).GetProperty(header.GetCell(c)?.ToString()?.Trim() ?? string.Empty);
                if (property != null && property.CanWrite)
                    columns[c] = property;
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                    continue;
                var item = new T();
                foreach (var column in columns)
                {
                    string text = row.GetCell(column.Key)?.ToString();
                    if (text == null)
                        continue;
                    Type type = Nullable.GetUnderlyingType(column.Value.PropertyType) ?? column.Value.PropertyType;
                    column.Value.SetValue(item, type == typeof(string) ? text : Convert.ChangeType(text, type));
                }
                result.Add(item);
            }
            return result;
        }
    }
}
