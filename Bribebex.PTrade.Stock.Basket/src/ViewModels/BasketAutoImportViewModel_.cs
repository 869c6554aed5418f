/*
 * Turns imported basket rows into order fields and handles the auto-import files: it splits
 * pipe-delimited strategy columns into per-stock entries, copies single-order values, maps entrust
 * property codes to order conditions, picks a fund account by market number and looks up display
 * text from the system dictionary. It also queues existing CSV files from the basket folder, loads
 * the voucher type and strategy mapping tables, and keeps a timestamped log. On the output side,
 * InitTitle defines the result table columns, and InitExportFile opens an append writer on the
 * export CSV, creating the file or rebuilding it when its header no longer matches those columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CsvHelper;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssembleSmartStocks(BasketImportEntrustInfo info)
        {
            // The list is replaced, not appended to, so calling this twice on the same info leaves
            // only the second result.
            info.SmartStocks = new List<DayTradeStrategySchemeCodeInfo>();

            var rplChar = new[] { '|' };
            // Empty segments are dropped before counting, so "1||2" gives two items, not three;
            // the counts compared below are of non-empty values only.
            var exchangeTypeTemp = info.ExchangeTypeStr.Split(rplChar, StringSplitOptions.RemoveEmptyEntries);
            var stockCodeTemp = info.StockCodeStr.Split(rplChar, StringSplitOptions.RemoveEmptyEntries);
            var entrustAmountTemp = info.EntrustAmountStr.Split(rplChar, StringSplitOptions.RemoveEmptyEntries);
            var entrustBsTemp = info.EntrustBSStr.Split(rplChar, StringSplitOptions.RemoveEmptyEntries);

            // All four columns must yield the same number of values because index i pairs them
            // position by position. For example, exchange "1|2" and code "600000|000001" pass, but
            // a third code would make max 3 and min 2 and throw.
            var count = new[]
                {exchangeTypeTemp.Count(), entrustAmountTemp.Count(), stockCodeTemp.Count(), entrustBsTemp.Count()};
            if (count.Max() != count.Min())
            {
                throw new Exception("Strategy constituent portfolio data error, column length mismatch");
            }

            for (var i = 0; i < exchangeTypeTemp.Count(); i++)
            {
                // EntrustBS takes the first character of its segment, which can't fail because
                // RemoveEmptyEntries leaves no empty strings. A quantity that doesn't parse as an
                // int becomes 0 instead of rejecting the row.
                info.SmartStocks.Add(new DayTradeStrategySchemeCodeInfo
                {
                    SchemeCode = stockCodeTemp[i],
                    ExchangeType = exchangeTypeTemp[i],
                    ReportAmount = int.TryParse(entrustAmountTemp[i], out var num) ? num : 0,
                    EntrustBS = entrustBsTemp[i][0]
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssembleTradeStock(BasketImportEntrustInfo info)
        {
            // entrustment code
            info.ComponentCode = info.StockCodeStr;
            // exchange type
            info.ExchangeType = info.ExchangeTypeStr;

            // entrust price
            info.EntrustPrice = decimal.TryParse(info.EntrustPriceStr, out var emp) ? emp : 0;

            // entustment amount
            info.EntrustAmount = double.TryParse(info.EntrustAmountStr, out var ema) ? ema : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        ///     EntrustProp Ext Assemble
        /// </summary>
        /// <param name="info"></param>
        private void AssembleEntrustPropExt(BasketImportEntrustInfo info)
        {
            // Only the listed codes are handled. Any other value, null included, matches no case
            // and leaves EntrustPropPT, TimeCondition and VolumeCondition as they were. Codes S,
            // K, C, R and G send "S" and codes M, E and A send "M"; K and R set identical values.
            var entrustProp = info.EntrustProp;
            switch (entrustProp)
            {
                case "S":
                    info.EntrustPropPT = "S";
                    info.TimeCondition = 3;
                    info.VolumeCondition = 3;
                    break;
                case "K":
                    info.EntrustPropPT = "S";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 3;
                    break;
                case "C":
                    info.EntrustPropPT = "S";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 1;
                    break;
                case "M":
                    info.EntrustPropPT = "M";
                    info.TimeCondition = 3;
                    info.VolumeCondition = 3;
                    break;
                case "E":
                    info.EntrustPropPT = "M";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 3;
                    break;
                case "A":
                    info.EntrustPropPT = "M";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 1;
                    break;
                case "R":
                    info.EntrustPropPT = "S";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 3;
                    break;
                case "G":
                    info.EntrustPropPT = "S";
                    info.TimeCondition = 1;
                    info.VolumeCondition = 4;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FillSecuAccId(int market, string input)
        {
            // A real account passes through unchanged. Null also returns here, because null
            // differs from both strings. Only "" and "Default Account" are resolved by market
            // below.
            if (input != "" && input != "Default Account") return input;

            // On a DataCenter node the account is left empty whatever the market.
            if (SecuUser.NodeType == NodeType.DataCenter) return "";

            // The branches are tested in order, so overlapping ranges go to the first match. For
            // example, 12 and 13 go to SecuUser here, and every market above 65 does too, so the
            // 54–65 futures branch never sees them.
            if ((market >= 1 && market <= 3) || (market >= 30 && market <= 39) || (market > 11 && market < 14) ||
                market > 65)
                return SecuUser.FundAccount;
            // For example, market 5 with input "" returns OptionUser's fund account, or "" when no
            // option user is set.
            if (market >= 4 && market <= 11)
            {
                if (OptionUser != null) return OptionUser.FundAccount;
                return "";
            }

            if ((market >= 14 && market <= 29) || market == 40)
            {
                if (CreUser != null) return CreUser.FundAccount;
                return "";
            }

            if ((market >= 54 && market <= 65) || market == 41)
            {
                if (FutuUser != null) return FutuUser.FundAccount;
                return "";
            }

            // Market 0, negative values and 42–53 fall through to an empty account.
            return "";
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QryOultRuleText(BasketImportEntrustInfo info)
        {
            // This relies on the numeric order of EntrustBsEnum. Every value from OptBuyO through
            // OptCovUnLock counts as an option order and uses the option dictionaries; all other
            // values use the stock ones.
            if ((int)info.EntrustBs >= (int)EntrustBsEnum.OptBuyO &&
                (int)info.EntrustBs <= (int)EntrustBsEnum.OptCovUnLock)
            {
                info.EntrustPropText =
                    SystemDictionaryHelper.GetDictionaryItemName<string>(SysDicCategory.OptionEntrustProp,
                        info.EntrustProp);
                info.ExchangeTypeText =
                    SystemDictionaryHelper.GetDictionaryItemName<string>(SysDicCategory.OptionTradeMarket,
                        info.ExchangeTypeStr);
                return;
            }

            info.EntrustPropText =
                SystemDictionaryHelper.GetDictionaryItemName<string>(SysDicCategory.EntrustProp, info.EntrustProp);
            info.ExchangeTypeText =
                SystemDictionaryHelper.GetDictionaryItemName<string>(SysDicCategory.StockTradeMarket,
                    info.ExchangeTypeStr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Process Input File Presence Files
        /// </summary>
        protected void DealExistFile()
        {
            try
            {
                // The files are added in reverse of the order GetFiles returned them. A missing or
                // unreadable folder is logged and nothing is queued.
                var dictoryFiles = new DirectoryInfo(BasketFilePath);
                var files = dictoryFiles.GetFiles("*.csv");
                for (var i = files.Length - 1; i >= 0; i--) fileImportQueue.Add(files[i].FullName);
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"Read file exception{ex.Message}", "DealExistFile");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLogData(string result)
        {
            // The time has four fractional digits, for example 09:30:01.1234, so entries logged in
            // the same second still sort apart.
            var autoImportLog = new BasketAutoImportLog
            {
                Time = DateTime.Now.ToString("HH:mm:ss.ffff"),
                Information = result
            };
            BasketAutoImportLogs.Add(autoImportLog);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitReflectDictionary()
        {
            // Each item maps one TsEntrustBs value to one SbEntrustBs value, and items sharing a
            // TsEntrustBs are gathered into one list. Duplicate pairs are kept, and running this
            // again appends to the existing lists.
            var strategyRef = Config.Open("PortfoliolReportENtrustStrategyRef")["StrategyRef"];
            foreach (var item in strategyRef.Items)
            {
                var tsEntrustBs = item.GetAttribute("TsEntrustBs");
                var sbEntrustBs = item.GetAttribute("SbEntrustBs");

                if (_securityDic.ContainsKey(tsEntrustBs))
                    _securityDic[tsEntrustBs].Add(sbEntrustBs);
                else
                    _securityDic.Add(tsEntrustBs, new List<string> { sbEntrustBs });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        ///     Inquire stock code information
        /// </summary>
        private void InitSwapCodeInfo()
        {
            // Code infos are appended, so repeated calls add the same entries again. The count is
            // logged even when nothing was added.
            if (SwapUser.TradeData.CodeInfos.Count != 0) SwapCodeInfos.AddRange(SwapUser.TradeData.CodeInfos);
            LogHelper.LogInfo($"Stock securities code information count{SwapCodeInfos.Count}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitStockVoucher()
        {
            // The path is relative, so it resolves against the process's current directory.
            var filePathResult = @"JsonConfig\VoucherType.csv";
            try
            {
                using (var fs = new FileStream(filePathResult, FileMode.Open, FileAccess.Read))
                using (var sr = new StreamReader(fs, Encoding.Default))
                {
                    // Setting both handlers to null stops short rows and header mismatches from
                    // throwing, so any row with at least one field is read.
                    var csvConfig = new CsvHelper.Configuration.CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
                    {
                        MissingFieldFound = null,
                        HeaderValidated = null
                    };
                    using (var csv = new CsvReader(sr, csvConfig))
                    {
                        // CsvHelper needs Read before ReadHeader to load the header row; the
                        // loop's next Read then starts at the first data row.
                        csv.Read();
                        csv.ReadHeader();

                        while (csv.Read())
                        {
                            //The first column is the one we want with index 0
                            voucherTypes.Add(csv.GetField(0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing file or a read error is only logged, and any voucher types read before
                // the failure stay in the list.
                LogHelper.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Initialize Export Data Header
        /// </summary>
        private void InitTitle()
        {
            // The column order here fixes the export header: CreateExturtFile writes these names
            // in this order, and CheckCsvFileTitle compares an existing file against this table.
            // This must run before InitExportFile.
            exportTable = new DataTable();
            exportTable.Columns.Add("Serial number", Type.GetType("System.String"));
            exportTable.Columns.Add("Strategy Code", Type.GetType("System.String"));
            exportTable.Columns.Add("Strategy Names", Type.GetType("System.String"));
            exportTable.Columns.Add("File Name", Type.GetType("System.String"));
            exportTable.Columns.Add("Vote Uniform Number", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Voucher Type", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Security Code", Type.GetType("System.String"));
            exportTable.Columns.Add("Order Type", Type.GetType("System.String"));
            exportTable.Columns.Add("Order Time", Type.GetType("System.DateTime"));
            exportTable.Columns.Add("Order Quantity", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Number of votes", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Order Price", Type.GetType("System.Double"));
            exportTable.Columns.Add("Market Code", Type.GetType("System.String"));
            exportTable.Columns.Add("Time flag Priority 1", Type.GetType("System.String"));
            exportTable.Columns.Add("Time flag Priority 2", Type.GetType("System.String"));
            exportTable.Columns.Add("Transaction Type", Type.GetType("System.String"));
            exportTable.Columns.Add("Stock refund interest rate", Type.GetType("System.Double"));
            exportTable.Columns.Add("Order Channels", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Stock redemption price", Type.GetType("System.Double"));
            exportTable.Columns.Add("Actual order quantity", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Virtual Entrustment Quantity", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Remaining order volume", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Actual execution volume", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Entrustment Number", Type.GetType("System.String"));
            exportTable.Columns.Add("Target Order Embedding Quantity", Type.GetType("System.Int32"));
            exportTable.Columns.Add("BarskyMark", Type.GetType("System.String"));
            exportTable.Columns.Add("Return Information", Type.GetType("System.String"));
            exportTable.Columns.Add("Sub-order target order embedding quantity", Type.GetType("System.Int32"));
            exportTable.Columns.Add("Order Status", Type.GetType("System.String"));
            exportTable.Columns.Add("Order flag", Type.GetType("System.String"));
            exportTable.Columns.Add("Order Execution Amount", Type.GetType("System.Int32"));
            exportTable.Columns.Add("PTrade Return Information", Type.GetType("System.String"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool InitExportFile()
        {
            // Export runs only in auto-run mode, and only to an existing folder that is separate
            // from the import folder, so result files aren't picked up as new baskets.
            if (IsAutoRunMode == false) return false;

            if (string.IsNullOrEmpty(FileExportPath)) return false;

            if (FileExportPath == BasketFilePath) return false;

            if (!Directory.Exists(FileExportPath)) return false;

            // An existing file held by another process stops the export and is logged, rather than
            // being reopened or replaced.
            if (File.Exists(exportFilePath) == true && IsFileAvailable(exportFilePath) == false)
            {
                WriteLogData("OutPut File is being used");
                return false;
            }

            var fileInfo = new FileInfo(exportFilePath);
            if (fileInfo.Exists == false)
            {
                var createSuccess = CreateExturtFile(fileInfo);
                if (createSuccess) return true;

                WriteLogData("An exception occurred while creating the export file, and the import operation failed");
                return false;
            }

            // Any writer from an earlier call is closed first, so the header check can read the
            // file and the stream can be reopened below without a handle still open.
            ExportStreamWriter?.Close();
            ExportFileStream?.Close();

            // File header content verification
            var result = FileHelper.CheckCsvFileTitle(exportFilePath, exportTable);
            // When the header doesn't match, the old file is deleted and a fresh one is made with
            // the current columns, so earlier results in it are lost.
            if (result == false)
            {
                fileInfo.Delete();
                var createSuccess = CreateExturtFile(fileInfo);
                if (createSuccess) return true;

                WriteLogData("An exception occurred while creating the export file, and the import operation failed");
                return false;
            }
            // The file is opened in append mode so new results go after the existing rows. With
            // FileShare.ReadWrite, other programs can still open the file while it is being
            // written.
            ExportFileStream = new FileStream(exportFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            ExportStreamWriter = new StreamWriter(ExportFileStream, Encoding.Default) { AutoFlush = true };
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Create record results file
        /// </summary>
        /// <param name="fileInfo"></param>
        private bool CreateExturtFile(FileInfo fileInfo)
        {
            try
            {
                // This creates any missing folders and does nothing if they already exist.
                fileInfo.Directory.Create();
                // Append mode creates the file when it is missing; callers reach this only when
                // the file doesn't exist or was just deleted.
                ExportFileStream = new FileStream(exportFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                ExportStreamWriter = new StreamWriter(ExportFileStream, Encoding.Default)
                { AutoFlush = true };
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "CreateExturtFile");
                return false;
            }
            var strHeader = "";
            // The header line joins the column names with commas and adds none at the end, for
            // example "Serial number,Strategy Code,...,PTrade Return Information".
            for (var i = 0; i < exportTable.Columns.Count; i++)
            {
                strHeader += exportTable.Columns[i].ColumnName;
                if (i < exportTable.Columns.Count - 1) strHeader += ",";
            }
            ExportStreamWriter.WriteLine(strHeader);
            ExportFileStream.Flush();

            return true;
        }

    }
}
