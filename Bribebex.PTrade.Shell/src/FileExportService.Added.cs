using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using TORREBEX.Log;

namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// Members of the main FileExportService that its pieces use and no piece declares.
    /// </summary>
    public partial class FileExportService
    {
        // Whether the current tick falls inside the daily export window (set and read by OnTimerElapsed).
        private bool _ResetState;

        // Set by OnUserLogin for a Junsheng futures counter: the futures name lookups then read the CTP dictionary.
        private bool isJunshengFutures;

        private const string EmptyStr = "";

        // Settings that the pieces compare against and that no key in the tree sets: the trade
        // mode of the deal converters (empty: not a simulated mode), the swap contract-relation
        // mode (FileExportService.SwapPosition.cs GetContracts) and the alternative exchange-type choice (FileExportService.SwapPosition.cs GetAltExchangeType).
        private string tradeMode = string.Empty;

        private string contractRelaMode;

        private string altExchangeTypeMode;

        // The call-auction service the JhjjZjj/ZjjCjj exports wait for (OnTimerElapsed); no piece assigns it.
        private object _jhjjService;

        // Whether the second exchange type's algo schemes are queried too (FileExportService.AlgoQueries.cs); no setting sets it.
        private bool EnableHugeTrade;

        // File name, default name and folder of the margin-rate export (FileExportService.LocalExport.cs ExportFIleToLocalAsync); no setting sets them.
        private string localExportFileName;

        private string localExportDefaultName;

        private string localExportFolder;

        // Export mode of the order rows (FileExportService.DealExport.cs): the timed export writes the live order pushes.
        private FileExportEnum exportType = FileExportEnum.RealTime;

        // The futures order-property code and name, as the futures CSV maps give them; the map reads the
        // futures user's API, so it is made at the first futures row, which only a futures user gives.
        private FutuQryDealResponseMap _futuPropMap => futuPropMap ?? (futuPropMap = new FutuQryDealResponseMap());

        private FutuQryDealResponseMap futuPropMap;

        /// <summary>
        /// Config path: hands the shared export module item on to the logged-in account's own copy
        /// (failures are logged, as EditConfig logs its own).
        /// </summary>
        private void LoadModuleConfig()
        {
            try
            {
                EditConfig();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "FileExportService");
            }
        }

        /// <summary>
        /// Creates the base export folder that every file falls back to.
        /// </summary>
        private void PrepareExport()
        {
            try
            {
                Directory.CreateDirectory(_text01);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "FileExportService");
            }
        }

        /// <summary>
        /// Settings mode: a changed setting reloads every export setting.
        /// </summary>
        private void initConfigInfo(ConfigChangedMessage msg)
        {
            InitExport();
        }

        private void SecuGoOnLogin()
        {
            _secuUser = _global.SecuUser;
        }

        /// <summary>
        /// Reopens the order stream file under the user's current trade date.
        /// </summary>
        private void SecuGoOnSave()
        {
            CloseFileDailyStock();
            InitExportDailyStk();
        }

        private void CreGoOnLogin()
        {
            _creUser = (CreUser)_global.CreUser;
        }

        /// <summary>
        /// Reopens the deal stream file under the current trade date.
        /// </summary>
        private void CreGoOnSave()
        {
            CloseFileHoldPosi();
            InitExportHoldPosi();
        }

        /// <summary>
        /// A pushed order is taken as it stands only with a price that is a number not below zero
        /// and an amount above zero; others are queried again (CheckEntrustInfo). The callers show
        /// no rule that depends on the entrust property or the market.
        /// </summary>
        private bool CheckPriceAndAmount(string entrustProp, string exchangeType, double entrustPrice, double entrustAmount)
        {
            return !double.IsNaN(entrustPrice) && !double.IsInfinity(entrustPrice) && entrustPrice >= 0 && entrustAmount > 0;
        }

        /// <summary>
        /// The status as the algo order gives it: the callers show no conversion.
        /// </summary>
        private char EntrustStatusForExport(char entrustStatus)
        {
            return entrustStatus;
        }

        private bool IsLogEnabled()
        {
            return HsLogger.Instance.IoLogLevel <= HSLogLevel.Info;
        }

        #region 定时导出

        // Each target exports the data that its group's settings name (InitExport); a group whose
        // settings don't say what it writes has no export in this version and says so once.
        // Interval groups that write a file clear their latch when done (as ExportCreditAssetInfoFile
        // does), so they run again after the next interval; fixed-time groups run once.

        private void CreateFile_Scj()
        {
            NoExport("marketDataExport");
        }

        /// <summary>
        /// Once a day: today's deals so far of each logged-in user go through the deal converters
        /// into the deal stream file, which the deal pushes then carry on.
        /// </summary>
        private async void CreateFile_Ls()
        {
            try
            {
                (await QueryAsync(() => _secuUser?.Api.QueryDeal(new DealQryRequest(_secuUser)))).ForEach(Udc_SecurityTrade);
                (await QueryAsync(() => _creUser?.Api.QueryMarginDeal(new MarginDealQryRequest(_creUser)))).ForEach(Udc_MarginTrade);
                (await QueryAsync(() => _optionUser?.Api.QueryDeal(new OptionQryDealRequest(_optionUser)))).ForEach(Udc_OptionTrade);
                (await QueryAsync(() => _swapUser?.Api.QuerySwapDeal(new SwapDealQryRequest(_swapUser)))).ForEach(Udc_SwapTrade);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "FileExportService");
            }
        }

        private async void CreateFile_Jrcj()
        {
            await ExportRowsAsync<EntrustQryResponse, EntrustQryResponseMap>(() => QueryAsync(() => _secuUser?.Api.QueryEntrust(new EntrustQryRequest(_secuUser))), _text11, _text12, _text13);
            _flag10 = false;
        }

        private void CreateFile_Scj2()
        {
            NoExport("gettcostDataExport");
        }

        private async void CreateFile_Ls2()
        {
            await ExportRowsAsync<PositionQryResponse, PositionQryResponseMap>(() => QueryAsync(() => _secuUser?.Api.QueryPosition(new PositionQryRequest(_secuUser))), _text17, _text18, _text19);
            _flag14 = false;
        }

        private async void CreateFile_Zjj()
        {
            await ExportRowsAsync<PositionQryResponse, PositionQryResponseMap>(() => QueryAsync(() => _secuUser?.Api.QueryPosition(new PositionQryRequest(_secuUser))), _text20, _text21, _text22);
        }

        /// <summary>
        /// The account's capital, one row per currency.
        /// </summary>
        private async void CreateFile_SaleList2()
        {
            await ExportRowsAsync<CapitalQryResponse, CapitalQryResponseMap>(() => QueryAsync(() => _secuUser?.Api.QueryCapital(new CapitalQryRequest(_secuUser))), _text59, _text60, _text61);
            _flag42 = false;
        }

        private void CreateFile_Scj3()
        {
            NoExport("bdqxInfoExport");
        }

        private void CreateFile_NhgxRpt()
        {
            NoExport("memDataExport");
        }

        private void CreateFile_JhjjZjj()
        {
            NoExport("ccpitySafeExport");
        }

        private void CreateFile_ZjjCjj()
        {
            NoExport("tradeRiskInfoExport");
        }

        private void CreateFile_MultiCjj()
        {
            NoExport("accountTypeRiskExport");
        }

        private void CreateFile_SzjhjjZjj()
        {
            NoExport("postionTypeRiskExport");
        }

        private void CreateFile_ShjhjjZjj()
        {
            NoExport("marketTypeRiskExport");
        }

        private void MultiFile_Ls()
        {
            NoExport("bjDataExport");
        }

        /// <summary>
        /// The capital of each linked credit account.
        /// </summary>
        private async void MultiFile_ZrbZjj3()
        {
            await ExportRowsAsync<CapitalQryResponse, CapitalQryResponseMap>(() => QueryMultiCreAsync(user => user.Api.QueryMarginCapital(new CapitalQryRequest(user))), _text41, _text42, _text43);
        }

        private void MultiFile_SaleList2()
        {
            NoExport("xwxsInfoExport");
        }

        private async void CreateFile_Hd()
        {
            await ExportRowsAsync<SwapEntrustQryResponse, SwapEntrustQryResponseMap>(() => QueryAsync(() => QuerySwapTradeEntrustAllDataAsync(_swapUser)), _text68, _text69, _text70);
            _flag48 = false;
        }

        private async void CreateFile_Hle6()
        {
            await ExportRowsAsync<SwapPositionQryResponse, SwapPositionQryResponseMap>(async () => MergePositions(await QueryAsync(() => _swapUser?.Api.QuerySwapPosition(new SwapPositionQryRequest(_swapUser)))), _text71, _text72, _text73);
            _flag50 = false;
        }

        private async void CreateFile_Hr()
        {
            await ExportRowsAsync<SwapOptiValueTableQryResponse, SwapOptiValueTableMap>(() => QueryAsync(() => QuerySwapOptiValueTableQryAllDataAsync(_swapUser)), _text74, _text75, _text76);
            _flag52 = false;
        }

        private async void CreateFile_Djs()
        {
            await ExportRowsAsync<SwapOptiPrePayQryResponse, SwapOptiPrePayMap>(() => QueryAsync(() => RequestSwapOptiPrepayData(_swapUser)), _text77, _text78, _text79);
            _flag54 = false;
        }

        private async void CreateFile_Qhd()
        {
            await ExportRowsAsync<SwapDealQryResponse, SwapDealQryResponseMap>(() => QueryAsync(() => QuerySwapTradeDealAllDataAsync(_swapUser)), _text80, _text81, _text82);
            _flag56 = false;
        }

        private async void CreateFile_Zjj_Hd()
        {
            await ExportRowsAsync<SwapOptiPrepayFlowQryResponse, SwapOptiPrepayFlowMap>(() => QueryAsync(() => RequestSwapOptiPrepayFlow(_swapUser)), _text83, _text84, _text85);
            _flag58 = false;
        }

        private static void NoExport(string group)
        {
            LogHelper.LogWarn($"{group}: no export in this version", "FileExportService");
        }

        /// <summary>
        /// The rows of a query, or none when the user is absent or the query fails (logged).
        /// </summary>
        private async Task<List<T>> QueryAsync<T>(Func<Task<Reply<T>>> query) where T : IResponse, new()
        {
            Task<Reply<T>> pending = query();
            if (pending == null)
            {
                return new List<T>();
            }
            Reply<T> reply = await pending;
            if (reply.HasError)
            {
                LogHelper.LogError(reply.ErrorInfo, "FileExportService");
                return new List<T>();
            }
            return reply.Result.ToList();
        }

        private async Task<List<T>> QueryMultiCreAsync<T>(Func<CreUser, Task<Reply<T>>> query) where T : IResponse, new()
        {
            var rows = new List<T>();
            foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(u => (CreUser)u))
            {
                rows.AddRange(await QueryAsync(() => query(user)));
            }
            return rows;
        }

        /// <summary>
        /// Writes a group's rows through the rows' CSV map to the group's dated file: the group's
        /// file name (or its default name) and the trade date, in the group's folder or the base
        /// export folder. The query runs inside the try, so a failing one is logged, not thrown.
        /// </summary>
        private async Task ExportRowsAsync<T, TMap>(Func<Task<List<T>>> rows, string fileName, string folder, string defaultName) where TMap : ClassMap<T>
        {
            try
            {
                List<T> list = await rows();
                string dir = string.IsNullOrEmpty(folder) ? _text01 : folder;
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, (string.IsNullOrEmpty(fileName) ? defaultName : fileName) + CreateFilePath() + ".csv");
                using (var writer = new StreamWriter(path, false, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<TMap>();
                    csv.WriteRecords(list);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "FileExportService");
            }
        }

        #endregion

        /// <summary>
        /// The per-day part of a stream file's name: the securities user's trade date, as the
        /// snapshot files of ExportHoldPosiCsv carry it.
        /// </summary>
        private string EndReplace()
        {
            return $"_{_secuUser.InitDate}";
        }

        /// <summary>
        /// The cancel description written to an export row: the counter's cancel text as given (the
        /// callers show no conversion).
        /// </summary>
        private string GetCancelInfo(string cancelInfo)
        {
            return cancelInfo ?? string.Empty;
        }
    }

    // Dictionary keys of the futures name lookups: the keys the futures entrust rows of
    // Biz_NotifyMesageReturned read for the same fields (exchange type, buy/sell, direction).
    internal static class Common_FexExchangeTypeContants
    {
        public const string SystemDictionaryClassify = "37028";
    }

    internal static class Common_FexDealBuySellContants
    {
        public const string SystemDictionaryClassify = "37029";
    }

    internal static class Common_FuturesDirectionContants
    {
        public const string SystemDictionaryClassify = "37030";
    }

    /// <summary>
    /// File extensions of the export's stream files; both are CSV files (a comma-joined header
    /// that FileHelper.CheckCsvFileTitle compares with the table's columns).
    /// </summary>
    internal static class ApplicationHelper
    {
        public const string DailyStkPosiFileExtension = ".csv";

        public const string HoldPosiFileExtension = ".csv";
    }

    /// <summary>
    /// Export modes of the order rows: live pushes (all or only those answering an order), the
    /// day's orders, or a past day's.
    /// </summary>
    internal enum FileExportEnum
    {
        RealTime,
        RealTimeAll,
        Today,
        HistoricalDayData,
    }

    /// <summary>
    /// Order statuses the order rows compare against (char-cast): part-cancelled '5' and cancelled
    /// '6' as 064 EntrustStatusConfig gives them. Compare-only: Pass, NotPass and RtnIng take
    /// implicit values that match no status the counter sends.
    /// </summary>
    internal enum EntrustStatus
    {
        Pass,
        NotPass,
        RtnIng,
        PartSuccWithRevock = '5',
        Revoked = '6',
    }

    /// <summary>
    /// Compare-only: nothing in the tree writes such an order reference, so the filter drops none.
    /// </summary>
    internal static class OrderGroupSource
    {
        public const string OmsRecordIdPrefix = "OmsRecordIdPrefix";
    }

    /// <summary>
    /// Compare-only: the option order rows test the entrust property and option code against it.
    /// </summary>
    internal static class OptionEntrustType
    {
        public const string PendingForAllotment = "PendingForAllotment";
    }
}
