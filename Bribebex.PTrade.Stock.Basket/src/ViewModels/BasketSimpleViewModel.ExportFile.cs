/*
 * Parses imported basket entrust records and writes each entrust's state as a row of a CSV export
 * file, with a separate backup CSV beside it. InitBasketImportEntrust splits pipe-separated fields
 * into component stocks, and InitParams parses its semicolon-separated strategy parameters.
 * GetFundAccount and EntrustPropFilter fill in the account and the order conditions.
 * InitExportTable and InitExportBackupTable must run before the file methods, because the header
 * lines and the header check are built from their columns. InitExportFile and InitBackupFile
 * either create a file with a header line or reopen the existing one for appending, replacing the
 * shared stream and writer fields that ExportData later writes through, and failures are reported
 * through ImportLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Data;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using System.Windows;
using Bribebex.PTrade.Stock.Basket.Models;
using System.Text;
using System.Collections.Concurrent;
using Bribebex.TradeApi;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using System.IO;
using System.Timers;
using System.Windows.Threading;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using CsvHelper;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region Methods
        /// <summary>
        /// Each pipe-separated field holds one entry per component stock, and position i across all
        /// eight arrays describes the same stock. For example, ExchangeTypeStr "1|2" with
        /// StockCodeStr "600000|000001" yields two AlgoSchemeStock entries. Empty segments are
        /// dropped, so "1||2" counts as two entries.
        /// </summary>
        private void InitBasketImportEntrust(BasketImportEntrustInfo b)
        {
            const char PartSeparator = '|';
            string[] marketArray = b.ExchangeTypeStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                  //市场组解析
            string[] volArray = b.EntrustAmountStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                       //股票数量组解析
            string[] codeArray = b.StockCodeStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                         //股票代码组解析       
            string[] priArray = b.EntrustPriceStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                        //委托价格组解析
            string[] dirArray = b.EntrustBSStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                           //买卖方向组解析
            string[] priTypeArray = b.EntrustPriceTypeStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                //价格类型组解析
            string[] desArray = b.StockTargetTypeStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);                    //合约类型组解析
            string[] bizArray = b.BusinClassStr.Split(new[] { PartSeparator }, StringSplitOptions.RemoveEmptyEntries);

            // Collects the eight entry counts so that one Max/Min comparison can show whether any
            // field has a different number of entries.
            var arrays =
                new[]
                {
                    marketArray.Count(), volArray.Count(), codeArray.Count(), priArray.Count(), dirArray.Count(),
                    priTypeArray.Count(), desArray.Count(), bizArray.Count()
                };
            // A count mismatch throws before anything is added to SchemeStocks. If every field is
            // empty, all counts are zero, no exception is thrown and no stocks are added.
            if (arrays.Max() != arrays.Min())
                throw new Exception("篮子数据有误");

            // Convert.ToChar on a string needs exactly one character, and double.Parse uses the
            // current culture; either can throw partway through, leaving the stocks added so far
            // in SchemeStocks. InsAmount and InsBalance both take the volume entry.
            for (int i = 0; i < marketArray.Count(); i++)
                b.SchemeStocks.Add(new AlgoSchemeStock
                {
                    BusinClass = Convert.ToChar(bizArray[i]),
                    EntrustDirection = dirArray[i],
                    EntrustPriceType = Convert.ToChar(priTypeArray[i]),
                    InsAmount = double.Parse(volArray[i]),
                    InsBalance = double.Parse(volArray[i]),
                    InsPrice = double.Parse(priArray[i]),
                    MarketNo = marketArray[i],
                    ReportCode = codeArray[i],
                    StockTargetType = Convert.ToChar(desArray[i])
                });
            // Strategy parameters are parsed only after every stock has been added, so a bad stock
            // entry leaves StrategyParams unset.
            b.StrategyParams = InitParams(b.ParamStr);
        }

        /// <summary>
        /// Turns "a=1;b=2" into {a:"1", b:"2"}. A repeated key keeps its last value because the
        /// indexer overwrites it. "a=1=2" stores only "1". An entry with no '=' throws
        /// IndexOutOfRangeException, and a null paramStr throws.
        /// </summary>
        Dictionary<string, string> InitParams(string paramStr)
        {
            var dic = new Dictionary<string, string>();
            paramStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(pram =>
            {
                var psp = pram.Split('=');
                dic[psp[0]] = psp[1];
            });
            return dic;
        }

        /// <summary>
        /// Variant for a single stock: the code and market strings are copied as they are. A price
        /// or amount that does not parse, such as "abc", becomes zero instead of throwing.
        /// </summary>
        private void InitBasketImportEntrust1(BasketImportEntrustInfo b)
        {
            b.ComponentCode = b.StockCodeStr;
            b.ExchangeType = b.ExchangeTypeStr;
            decimal entrustPrice;
            b.EntrustPrice = decimal.TryParse(b.EntrustPriceStr, out entrustPrice) ? entrustPrice : decimal.Zero;
            int entrustAmount;
            b.EntrustAmount = int.TryParse(b.EntrustAmountStr, out entrustAmount) ? entrustAmount : 0;
             
        }

        /// <summary>
        /// An explicit entunit always wins, and trader nodes get an empty account. Otherwise the
        /// branch number picks the user object: 1-3, 12-13, 30-39 and above 65 use SecuUser; 4-11
        /// use OptionUser; 14-29 and 40 use CreUser; 41 and 54-65 use FutuUser. For example, 13
        /// gives SecuUser, 40 gives CreUser and 50 gives "".
        /// </summary>
        private string GetFundAccount(int branchno, string entunit)
        {
            if (!string.IsNullOrEmpty(entunit))
            {
                return entunit;
            }
            if (SecuUser.NodeType == NodeType.Trader)
            {
                return "";
            }
            // The order of checks matters: this first test takes 12 and 13, so they never reach
            // the OptionUser or CreUser branches. A missing user object in a later branch yields
            // "" instead of throwing.
            if ((branchno >= 1 && branchno <= 3) || (branchno >= 30 && branchno <= 39) ||
                (branchno > 11 && branchno < 14) || (branchno > 65))
            {
                return SecuUser.FundAccount;
            }
            if (branchno >= 4 && branchno <= 11)
            {
                if (OptionUser != null)
                {
                    return OptionUser.FundAccount;
                }
                else
                {
                    return "";
                }

            }
            if ((branchno >= 14 && branchno <= 29) || branchno == 40)
            {
                if (CreUser != null)
                {
                    return CreUser.FundAccount;
                }
                else
                {
                    return "";
                }
            }
            if ((branchno >= 54 && branchno <= 65) || branchno == 41)
            {
                if (FutuUser != null)
                {
                    return FutuUser.FundAccount;
                }
                else
                {
                    return "";
                }
            }
            // Branch numbers not covered above (zero, negatives, 42-53) get an empty account.
            return "";
        }

        /// <summary>
        /// Maps the EntrustProp code to EntrustPropPT plus a TimeCondition/VolumeCondition pair.
        /// "0" gives 0/3/3, "4" and "6" give 0/1/3, "E" gives 0/1/1, "9" gives 0/1/4, "1" gives
        /// 1/3/3, "3" gives 1/1/3, and "5" gives 1/1/1. Any other code leaves all three fields as
        /// they were.
        /// </summary>
        private void EntrustPropFilter(BasketImportEntrustInfo entrustInfo)
        {
            switch (entrustInfo.EntrustProp)
            {
                case "0":
                    {
                        //普通
                        entrustInfo.EntrustPropPT = "0";
                        entrustInfo.TimeCondition = 3;
                        entrustInfo.VolumeCondition = 3;
                        break;
                    }
                case "4":
                    {
                        //限价
                        entrustInfo.EntrustPropPT = "0";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 3;
                        break;
                    }
                case "E":
                    {
                        //扩展
                        entrustInfo.EntrustPropPT = "0";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 1;
                        break;
                    }
                case "1":
                    {
                        //快速
                        entrustInfo.EntrustPropPT = "1";
                        entrustInfo.TimeCondition = 3;
                        entrustInfo.VolumeCondition = 3;
                        break;
                    }
                case "3":
                    {
                        //XX限价被动
                        entrustInfo.EntrustPropPT = "1";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 3;
                        break;
                    }
                case "5":
                    {
                        //XX循环买入（卖出）
                        entrustInfo.EntrustPropPT = "1";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 1;
                        break;
                    }
                case "6":
                    {
                        //T+0卖出
                        entrustInfo.EntrustPropPT = "0";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 3;
                        break;
                    }
                case "9":
                    {
                        //FAK
                        entrustInfo.EntrustPropPT = "0";
                        entrustInfo.TimeCondition = 1;
                        entrustInfo.VolumeCondition = 4;
                        break;
                    }
            }
        }

        /// <summary>
        /// 导入日志
        /// </summary>
        /// <param name="Information"></param>
        private void ImportLog(string Information)
        {
            // The time carries only hours, minutes and seconds, so entries from different days
            // cannot be told apart by time.
            BasketAutoImportLog log = new BasketAutoImportLog() { Time = DateTime.Now.ToString("HH:mm:ss"), Information = Information };
            BasketAutoImportLogs.Add(log);
        }

        /// <summary>
        /// 初始化表头
        /// </summary>
        private void InitExportTable()
        {
            // Column order defines both the CSV header and the position of each value in
            // ExportData's Rows.Add call, so the two must change together. InitExportFile passes
            // this table to FileHelper.CheckCsvFileTitle and deletes the existing file when that
            // check fails. Only the two price columns are Decimal; all others are String.
            exportTable = new DataTable();
            exportTable.Columns.Add("报价索引号", System.Type.GetType("System.String"));
            exportTable.Columns.Add("资产账号", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托代码", System.Type.GetType("System.String"));
            exportTable.Columns.Add("算法参数", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托日期", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托时间", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托状态", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托属性", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托价格", System.Type.GetType("System.Decimal"));
            exportTable.Columns.Add("委托数量", System.Type.GetType("System.String"));
            exportTable.Columns.Add("指令数量", System.Type.GetType("System.String"));
            exportTable.Columns.Add("成交进度", System.Type.GetType("System.String"));
            exportTable.Columns.Add("交易市场", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托买卖方向", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托点数", System.Type.GetType("System.String"));
            exportTable.Columns.Add("证券代码", System.Type.GetType("System.String"));
            exportTable.Columns.Add("成交价格", System.Type.GetType("System.Decimal"));
            exportTable.Columns.Add("成交数量", System.Type.GetType("System.String"));
            exportTable.Columns.Add("成交金额", System.Type.GetType("System.String"));
            exportTable.Columns.Add("提交时间戳", System.Type.GetType("System.String"));
            exportTable.Columns.Add("报价时间戳", System.Type.GetType("System.String"));
            exportTable.Columns.Add("策略系统执行时间戳", System.Type.GetType("System.String"));
            exportTable.Columns.Add("撤单数量", System.Type.GetType("System.String"));
            exportTable.Columns.Add("备兑标志", System.Type.GetType("System.String"));
            exportTable.Columns.Add("最大外部档", System.Type.GetType("System.String"));
            exportTable.Columns.Add("委托错误信息", System.Type.GetType("System.String"));
            exportTable.Columns.Add("套保标记", System.Type.GetType("System.String"));
            exportTable.Columns.Add("期权最小步长", System.Type.GetType("System.String"));
            exportTable.Columns.Add("资产属性", System.Type.GetType("System.String"));
            exportTable.Columns.Add("撤单错误消息", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// 导出备份表头
        /// </summary>
        private void InitExportBackupTable()
        {
            // Only the header of this table is used here: CreateBackFile writes its column names,
            // and InitBackupFile never compares them against an existing file.
            backupTable = new DataTable();
            backupTable.Columns.Add("篮子委托ID", System.Type.GetType("System.String"));
            backupTable.Columns.Add("资金账号", System.Type.GetType("System.String"));
            backupTable.Columns.Add("篮子成份股委托序号", System.Type.GetType("System.String"));
            backupTable.Columns.Add("篮子成份股委托类型", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// 检查导出文件是否重新生成
        /// </summary>
        /// <returns></returns>
        protected bool InitExportFile()
        {
            // When an existing file fails CheckIsOpen, export stops before any handle is
            // touched. The earlier writer stays as it was.
            if (File.Exists(_backupFilePath) && !CheckIsOpen(_backupFilePath))
            {
                ImportLog("导出文件已被其他程序打开，导出已停止！");
                return false;
            }
            // From here there are three outcomes: a missing file is created with a header; an
            // existing file that fails the header check is deleted and recreated; any other
            // existing file is reopened for appending.
            var fileInfo = new FileInfo(_backupFilePath);
            if (!fileInfo.Exists)
            {
                bool b = CreateExportFile(fileInfo);
                if (b)
                {
                    return true;
                }
                else
                {
                    ImportLog("导出文件初始化失败，导出已停止！");
                    return false;
                }
            }
            // Releases the previous handles before the header is read or the file is deleted. The
            // earlier stream was opened without FileShare.Delete, so deleting the file while it is
            // still open would fail.
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();

            bool checkFile = FileHelper.CheckCsvFileTitle(_backupFilePath, exportTable);
            if (!checkFile)
            {
                // Deleting discards every earlier row in the file, not just the outdated header.
                fileInfo.Delete();
                bool b = CreateExportFile(fileInfo);
                if (b)
                {
                    return true;
                }
                else
                {
                    ImportLog("导出文件初始化失败，导出已停止！");
                    return false;
                }
            }
            //文件存在且文件标题未发生变更
            ExportFileStream = new FileStream(_backupFilePath, FileMode.Append, FileAccess.Write,
                FileShare.ReadWrite);
            // Encoding.Default depends on the platform (the system ANSI code page on .NET
            // Framework), so the bytes written for the Chinese headers vary with the machine.
            // AutoFlush pushes each WriteLine into the FileStream at once, and FileShare.ReadWrite
            // lets other programs read the file while it grows.
            ExportStreamWriter = new StreamWriter(ExportFileStream, Encoding.Default);
            ExportStreamWriter.AutoFlush = true;

            return true;
        }

        /// <summary>
        /// 检查备份文件是否重新生成
        /// </summary>
        /// <returns></returns>
        protected bool InitBackupFile()
        {
            // Follows the same pattern as InitExportFile, but an existing backup file is always
            // appended to, whatever columns its header has.
            if (File.Exists(importBackPath) && !CheckIsOpen(importBackPath))
            {
                ImportLog("备份导出文件已被其他程序打开，备份导出已停止！");
                return false;
            }
            var fileInfo = new FileInfo(importBackPath);
            if (!fileInfo.Exists)
            {
                bool b = CreateBackFile(fileInfo);
                if (b)
                {
                    return true;
                }
                else
                {
                    ImportLog("导出备份文件初始化失败，备份导出已停止！");
                    return false;
                }
            }
            // Closing first ensures that only one stream/writer pair refers to the backup file
            // after reopening.
            BackupStreamWriter?.Close();
            BackupFileStream?.Close();
            BackupFileStream = new FileStream(importBackPath, FileMode.Append, FileAccess.Write,
            FileShare.ReadWrite);
            BackupStreamWriter = new StreamWriter(BackupFileStream, Encoding.Default);
            BackupStreamWriter.AutoFlush = true;

            return true;
        }

        /// <summary>
        /// 创建导出文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        private bool CreateExportFile(FileInfo fileInfo)
        {
            // Directory.Create does nothing if the folder already exists, and FileMode.Append
            // creates the file when it is missing. A failure is logged and returns false before
            // any header is written.
            try
            {
                fileInfo.Directory.Create();
                ExportFileStream = new FileStream(_backupFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                ExportStreamWriter = new StreamWriter(ExportFileStream, Encoding.Default);
                ExportStreamWriter.AutoFlush = true;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "导出文件创建失败");
                return false;
            }
            // Joins the column names with commas and no quoting, giving "报价索引号,资产账号,…,撤单错误消息".
            // None of the names contain commas or quotes.
            string strCol = "";
            for (int i = 0; i < exportTable.Columns.Count; i++)
            {
                strCol += exportTable.Columns[i].ColumnName.ToString();
                if (i < exportTable.Columns.Count - 1)
                {
                    strCol += ",";
                }
            }
            ExportStreamWriter.WriteLine(strCol);
            // AutoFlush already moves the text from the writer into the FileStream; this call also
            // pushes the stream's own buffer down to the operating system.
            ExportFileStream.Flush();
            return true;
        }

        /// <summary>
        /// 创建备份文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        private bool CreateBackFile(FileInfo fileInfo)
        {
            // Mirrors CreateExportFile for the backup file, using backupTable's column names as
            // the header.
            try
            {
                fileInfo.Directory.Create();
                BackupFileStream = new FileStream(importBackPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                BackupStreamWriter = new StreamWriter(BackupFileStream, Encoding.Default);
                BackupStreamWriter.AutoFlush = true;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "篮子导出备份文件创建失败");
                return false;
            }
            string strCol = "";
            for (int i = 0; i < backupTable.Columns.Count; i++)
            {
                strCol += backupTable.Columns[i].ColumnName.ToString();
                if (i < backupTable.Columns.Count - 1)
                {
                    strCol += ",";
                }
            }
            BackupStreamWriter.WriteLine(strCol);
            BackupFileStream.Flush();
            return true;
        }

        #region 导出事件
        /// <summary>
        /// 委托回报导出数据委托回报委托
        /// </summary>
        /// <param name="entrust"></param>
        private void ExportData(BasketImportEntrustInfo entrust)
        {
            // exportTable serves as a one-row buffer: it is cleared and then refilled, so Rows[0]
            // below is always this entrust. ExportStreamWriter must already have been opened by
            // InitExportFile or CreateExportFile.
            exportTable.Rows.Clear();



            // The 30 arguments must match the 30 columns in order. Zero flags become empty
            // strings. A zero EntrustDate becomes today's date as a yyyyMMdd integer. Prices are
            // rounded to four places (10.123456 becomes 10.1235). In error texts, commas become
            // ';' and line breaks are removed so each stays one field on one line, and a withdraw
            // error also gets a prefix.
            exportTable.Rows.Add(

                entrust.QuoteNo,
                entrust.FundAccount,
                entrust.EntrustNo,
                entrust.AlgoInfo == null ? "" : entrust.AlgoInfo.AlgorithmId.ToString(),
                entrust.EntrustDate == 0 ? int.Parse(DateTime.Now.ToString("yyyyMMdd")) : entrust.EntrustDate,
                entrust.EntrustTime,
                entrust.EntrustStatus == 0 ? "" : entrust.EntrustStatus.ToString(),//委托状态
                entrust.EntrustProp,//委托属性
                Math.Round(entrust.EntrustPrice,4),//委托价格
                entrust.EntrustAmount,//委托数量
                entrust.OrderAmount,
                entrust.Progress,//成交进度
                entrust.ExchangeType,//交易市场
                (int)entrust.EntrustBs,
                entrust.EntrustOC == 0 ? "" : entrust.EntrustOC.ToString(),
                entrust.ComponentCode,
                Math.Round(entrust.BusinessPrice,4),
                entrust.BusinessAmount,
                entrust.BusinessBalance,
                entrust.CreateTime,//提交时间戳
                entrust.OrderTime,//报价时间戳
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ffff"),//策略系统执行时间戳
                entrust.WithdrawAmount,
                entrust.CoveredFlag == 0 ? "" : entrust.CoveredFlag.ToString(),
                entrust.MaxPriceLevel,
                entrust.EntrustErrInfo?.Replace(',', ';').Replace("\r", "").Replace("\n", ""),//委托错误信息
                entrust.HedgeType == 0 ? "" : entrust.HedgeType.ToString(),
                entrust.FexMinVolume,
                entrust.AssetProp == 0 ? "" : entrust.AssetProp.ToString(),
               string.IsNullOrEmpty(entrust.WithdrawErrorInfo) ? "" : "撤单失败：" + entrust.WithdrawErrorInfo.Replace(',', ';').Replace("\r", "").Replace("\n", "")

            );
            //这段代码的目的是将DataTable中的数据导出到CSV文件
            StringBuilder sb = new StringBuilder();
            // Quotes fields as CSV requires: embedded quotes are doubled, then the field is
            // wrapped in quotes if it contains a comma, quote, CR or LF, so ab"c is written as
            // "ab""c". A null value is stored as DBNull and is written as an empty field.
            for (int j = 0; j < exportTable.Columns.Count; j++)
            {
                string val = exportTable.Rows[0][j].ToString();
                val = val.Replace("\"", "\"\"");  //双引号转义
                if (val.Contains(",") || val.Contains("\"") || val.Contains("\r") || val.Contains("\n"))
                {
                    val = string.Format("\"{0}\"", val);
                }
                sb.Append(val);
                if (j < exportTable.Columns.Count - 1)
                {
                    sb.Append(",");
                }
            }
            // Each call appends exactly one line, and the Flush after it makes the row visible to
            // readers straight away.
            ExportStreamWriter.WriteLine(sb);
            ExportFileStream.Flush();
        }
        #endregion
        #endregion
    }
}
