using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using Bribebex.TradeApi;
using CsvHelper;
using Microsoft.Win32;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// File tasks of the trading screens: unpacking downloads, CSV export and import of tables.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Unpacks a zip file into a folder, overwriting files that are already there.
        /// </summary>
        public static Reply ExtractZip(string zipFile, string directory)
        {
            try
            {
                var zipPath = Path.IsPathRooted(zipFile) ? zipFile : Path.Combine(directory, zipFile);
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var target = Path.GetFullPath(Path.Combine(directory, entry.FullName));
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return new Reply();
            }
            catch (Exception ex)
            {
                return new Reply(Reply.S_ERROR, ex.Message);
            }
        }
    
        /// <summary>
        /// Writes the table to a CSV file at once (the path as given).
        /// </summary>
        public static bool ExportCSVFile(DataTable dataTable, string fileName)
        {
            return ExportCSVFile(dataTable, fileName, out _, false, true);
        }

        /// <summary>
        /// Writes the table to a CSV file; unless saved automatically, the user picks the file, fileName proposed.
        /// </summary>
        public static bool ExportCSVFile(DataTable dataTable, string fileName, bool saveExportFileAutomatically)
        {
            return ExportCSVFile(dataTable, fileName, out _, false, saveExportFileAutomatically);
        }

        /// <summary>
        /// Writes the column names, then every row, to a CSV file (UTF-8 with BOM). Without
        /// saveExportFileAutomatically the user picks the file in a dialog, fileName proposed; a
        /// cancelled dialog gives false and no exception.
        /// </summary>
        public static bool ExportCSVFile(DataTable dataTable, string fileName, out Exception exception, bool createDirectory = false, bool saveExportFileAutomatically = false)
        {
            exception = null;
            try
            {
                var path = string.IsNullOrEmpty(Path.GetExtension(fileName)) ? fileName + ".csv" : fileName;
                if (!saveExportFileAutomatically)
                {
                    path = AskSavePath(path);
                    if (path == null)
                    {
                        return false;
                    }
                }
                var directory = Path.GetDirectoryName(Path.GetFullPath(path));
                if (createDirectory && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                using (var writer = new StreamWriter(path, false, new UTF8Encoding(true)))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        csv.WriteField(column.ColumnName);
                    }
                    csv.NextRecord();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        foreach (var item in row.ItemArray)
                        {
                            csv.WriteField(Convert.ToString(item, CultureInfo.InvariantCulture));
                        }
                        csv.NextRecord();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// True when the file's first line (read in the system's code page, as the export writes
        /// it) is the table's column names joined by commas.
        /// </summary>
        public static bool CheckCsvFileTitle(string fileName, DataTable dataTable)
        {
            string title;
            using (var reader = new StreamReader(fileName, Encoding.Default, true))
            {
                title = reader.ReadLine() ?? "";
            }
            var names = new string[dataTable.Columns.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = dataTable.Columns[i].ColumnName;
            }
            return title == string.Join(",", names);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AskSavePath(string path)
        {
            var dialog = new SaveFileDialog { FileName = Path.GetFileName(path), Filter = "*.csv|*.csv", DefaultExt = ".csv" };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// Reads a CSV file into the table: the first line names the columns (added as text
        /// columns where the table lacks them), each further line is a row. A file without a
        /// byte-order mark is read in the system's code page.
        /// </summary>
        public static bool ImportCSVFile(DataTable dataTable, string fileName, out Exception exception)
        {
            exception = null;
            try
            {
                using (var reader = new StreamReader(fileName, Encoding.Default, true))
                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture))
                {
                    if (!csv.Read() || !csv.ReadHeader())
                    {
                        return true;
                    }
                    var header = csv.Context.HeaderRecord;
                    foreach (var name in header)
                    {
                        if (!dataTable.Columns.Contains(name))
                        {
                            dataTable.Columns.Add(name, typeof(string));
                        }
                    }
                    while (csv.Read())
                    {
                        var row = dataTable.NewRow();
                        for (int i = 0; i < header.Length; i++)
                        {
                            row[header[i]] = csv.GetField(i);
                        }
                        dataTable.Rows.Add(row);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
