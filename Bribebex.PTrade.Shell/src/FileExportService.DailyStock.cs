/*
 * Writes trade data from two DataTables to CSV files in configured folders. InitExportDailyStk and
 * InitExportHoldPosi each open a long-lived append writer for a per-day file: pair 01 over
 * _table01 and pair 02 over _table02. Each writes a header when the file is new or its header no
 * longer matches the table, and the matching Close methods release the writer. ExportOrder appends
 * one row of _table01 through the 01 writer after Biz_NotifyMesageReturned has run.
 * ExportHoldPosiCsv writes every row of _table01 into a fresh, uniquely named file with CsvHelper,
 * clearing the table once the rows are written.
 */
#pragma warning disable
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using System.IO;
using System.Data;

using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

using CsvHelper;
using Bribebex.TradeApi;
using System.Globalization;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        private void InitExportDailyStk()
        {
            // When _secuExport is set, this method opens no daily file.
            if (_secuExport)
            {
                return;
            }

            // Each name part falls back when its setting is empty: the prefix is _text05, else
            // _text07, and the folder is _text06, else _text01. For example, folder out and prefix
            // pos give out\pos followed by EndReplace() and the daily extension.
            var dir = string.IsNullOrEmpty(_text05) ? _text07 : _text05;
            var fileName = $@"{dir}{EndReplace()}{ApplicationHelper.DailyStkPosiFileExtension}";
            var exportFolder = string.IsNullOrEmpty(_text06) ? _text01 : _text06;
            var filePath = $@"{exportFolder}\{fileName}";
            FileInfo fileInfo = new FileInfo(filePath);
            //判断：是否存在今天的文件
            if (!fileInfo.Exists)
            {
                // A new file gets its header from CreateFile, which also leaves the 01 writer open
                // for appending.
                CreateFile(fileInfo, filePath);
                return;
            }
            // If the existing file cannot be opened, the user is warned and no writer is opened
            // here.
            if (!CanOpenFile(filePath))
            {
                MessageBox.Error($@"无法访问:{filePath}", "导出模拟文件错误");
                return;
            }

            // A header that no longer matches _table01's columns would misalign appended rows, so
            // the file is deleted and recreated with the current header; otherwise it is appended
            // to as it is.
            if (!FileHelper.CheckCsvFileTitle(filePath, _table01))
            {
                ////文件表头不符 删掉重建
                fileInfo.Delete();
                CreateFile(fileInfo, filePath);
            }
            else
            {
                // FileShare.ReadWrite lets other handles read the file while it is appended to,
                // and AutoFlush pushes each WriteLine through to the stream.
                _fileStream01 = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                _writer01 = new StreamWriter(_fileStream01, Encoding.Default);
                _writer01.AutoFlush = true;
            }

        }
        /// <summary>
        /// Creates the folder if needed, opens the 01 append writer and writes _table01's column
        /// names joined by commas as the header. For example, columns A, B and C give A,B,C; names
        /// are written unquoted, unlike ExportOrder's values.
        /// </summary>
        private void CreateFile(FileInfo fileInfo, string filePath)
        {
            fileInfo.Directory.Create();
            _fileStream01 = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _writer01 = new StreamWriter(_fileStream01, Encoding.Default);
            _writer01.AutoFlush = true;
            //生成标题
            string line = "";
            for (int i = 0; i < _table01.Columns.Count; i++)
            {
                line += _table01.Columns[i].ColumnName.ToString();
                if (i < _table01.Columns.Count - 1)
                {
                    line += ",";
                }
            }

            _writer01.WriteLine(line);
            _fileStream01.Flush();
        }
        /// <summary>
        /// Does the same as CreateFile for the hold-position pair: the _table02 header goes through
        /// _writer02 and _fileStream02.
        /// </summary>
        private void CreateFileHoldPosi(FileInfo fileInfo, string filePath)
        {
            fileInfo.Directory.Create();
            _fileStream02 = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _writer02 = new StreamWriter(_fileStream02, Encoding.Default);
            _writer02.AutoFlush = true;
            //生成标题
            string line = "";
            for (int i = 0; i < _table02.Columns.Count; i++)
            {
                line += _table02.Columns[i].ColumnName.ToString();
                if (i < _table02.Columns.Count - 1)
                {
                    line += ",";
                }
            }

            _writer02.WriteLine(line);
            _fileStream02.Flush();
        }
        private void InitExportHoldPosi()
        {
            if (_secuExport)
            {
                return;
            }

            // Uses its own settings: prefix _text08, else _text10, and folder _text09, else the
            // shared default _text01, with the hold-position extension.
            var dir = string.IsNullOrEmpty(_text08) ? _text10 : _text08;
            var fileName = $@"{dir}{EndReplace()}{ApplicationHelper.HoldPosiFileExtension}";
            var exportFolder = string.IsNullOrEmpty(_text09) ? _text01 : _text09;
            var filePath = $@"{exportFolder}\{fileName}";
            var fileInfo = new FileInfo(filePath);
            //判断：是否存在今天的文件
            if (!fileInfo.Exists)
            {
                CreateFileHoldPosi(fileInfo, filePath);
                return;
            }
            if (!CanOpenFile(filePath))
            {
                MessageBox.Error($@"无法访问:{filePath}", "导出模拟文件错误");
                return;
            }

            if (!FileHelper.CheckCsvFileTitle(filePath, _table02))
            {
                ////文件表头不符 删掉重建
                fileInfo.Delete();
                CreateFileHoldPosi(fileInfo, filePath);
            }
            else
            {
                _fileStream02 = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                _writer02 = new StreamWriter(_fileStream02, Encoding.Default);
                _writer02.AutoFlush = true;
            }
        }

        private void CloseFileDailyStock()
        {
            // The writer is closed before its stream so its buffer is flushed first;
            // null-conditional calls allow closing when the file was never opened. Both are then
            // cleared, so a reopen that finds the file locked leaves no closed writer behind.
            _writer01?.Close();
            _fileStream01?.Close();
            _writer01 = null;
            _fileStream01 = null;
        }
        private void CloseFileHoldPosi()
        {
            _writer02?.Close();
            _fileStream02?.Close();
            _writer02 = null;
            _fileStream02 = null;
        }

        private void GetSwapRelaData()
        {
            // ToList takes a snapshot, so later changes to the swap user's relations are not seen
            // until this runs again.
            _swapContracts = _swapUser.TradeData.SwapContractRelas.ToList();
        }

        /// <summary>
        /// 文件是否未关闭
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private bool CanOpenFile(string file)
        {
            // FileMode.Open requests read/write access, so the call fails when another handle's
            // sharing forbids that. Any exception returns false, and the stream is disposed at
            // once so the check leaves nothing open.
            try
            {
                using (var fs = new FileStream(file, FileMode.Open))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 导出 下单后的过程 文件
        /// </summary>
        /// <param name="messageBase"></param>
        private void ExportOrder(MessageBase messageBase)
        {
            // The export reads _table01 only after Biz_NotifyMesageReturned has run; an empty
            // table ends the call.
            Biz_NotifyMesageReturned(messageBase);
            if (_table01.Rows.Count == 0)
            {
                return;
            }

            StringBuilder lineStr = new StringBuilder("");
            for (int i = 0; i < _table01.Columns.Count; i++)
            {
                // Only the first row is read; any further rows are cleared below without being
                // written.
                string box = _table01.Rows[0][i].ToString();
                //不去掉换行的话 会乱列
                box = box.Replace(System.Environment.NewLine, string.Empty);
                //若存在特殊符号 按约定处理 让文本识别时，自动处理 包括 ",\r\n
                if (box.Contains(',') || box.Contains('\"') || box.Contains('\r') || box.Contains('\n'))
                {
                    // Quotes are doubled and the field is wrapped, so a value a,"b becomes "a,""b"
                    // and stays one column. A lone \r or \n left after removing
                    // Environment.NewLine also triggers quoting.
                    box = box.Replace("\"", "\"\"");
                    box = $@"""{box}""";
                }
                lineStr.Append(box);
                if (i < _table01.Columns.Count - 1)
                {
                    lineStr.Append(",");
                }
            }
            _table01.Rows.Clear();

            // The row is written only after the table is cleared, so the table holds at most one
            // pending row between calls; a row that is empty (no rows after GetValue) is skipped
            // above, not written as a blank line. With no file open (it was locked at init) the
            // row is dropped.
            _writer01?.WriteLine(lineStr);
            _fileStream01?.Flush();
        }
        /// <summary>
        /// 导出成交
        /// </summary>
        /// <param name="messageBase"></param>
        private void ExportHoldPosiCsv(MessageBase messageBase, bool isPara)
        {
            Biz_NotifyMesageReturned(messageBase);

            // When isPara is true, the method returns after the notification, before any file is
            // written.
            if (isPara)
            {
                return;
            }
            if (_table01.Rows.Count == 0)
            {
                return;
            }

            var dir = string.IsNullOrEmpty(_text05) ? _text07 : _text05;
            // Each export gets a new file named from the prefix, the user's InitDate, the time as
            // HHmmss and _count01. For example, two exports in one second give ..._093015_0 and
            // ..._093015_1; the counter advances even if the write fails.
            var fileName = $@"{dir}_{_secuUser.InitDate}_{DateTime.Now:HHmmss}_{_count01++}{ApplicationHelper.HoldPosiFileExtension}";
            var exportFolder = string.IsNullOrEmpty(_text06) ? _text01 : _text06;
            var filePath = $@"{exportFolder}\{fileName}";

            #region 表格重新写入

            //控制表格按照列导出

            try
            {
                // FileMode.Create truncates any file of that name, and FileShare.None keeps other
                // handles out until the using blocks dispose.
                using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    using (var sw = new System.IO.StreamWriter(fs, Encoding.Default))
                    {
                        // CsvHelper quotes fields itself, so no manual escaping is needed here,
                        // and InvariantCulture fixes the formatting of numbers and dates.
                        using (CsvWriter csv = new CsvWriter(sw, CultureInfo.InvariantCulture))
                        {
                            // 写入标题行
                            foreach (System.Data.DataColumn col in _table01.Columns)
                            {
                                csv.WriteField(col.ColumnName);
                            }
                            csv.NextRecord();


                            // 写入数据行
                            foreach (System.Data.DataRow row in _table01.Rows)
                            {
                                for (int i = 0; i < _table01.Columns.Count; i++)
                                {
                                    csv.WriteField(row[i]);
                                }
                                csv.NextRecord();
                            }
                        }
                    }
                }
                // Rows are cleared only after a successful write; on an exception they stay in
                // _table01 and are written again along with the next export's rows.
                _table01.Rows.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
            #endregion

        }
    }
}
