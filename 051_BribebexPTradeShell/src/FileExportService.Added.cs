using System;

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
        private bool aYw6MPJpnY;

        private const string EmptyStr = "";

        // Settings that the pieces compare against and that no key in the tree sets: the trade
        // mode of the deal converters (empty: not a simulated mode), the swap contract-relation
        // mode (.11 GetContracts) and the alternative exchange-type choice (.11 GetAltExchangeType).
        private string T5r6WcT5qs = string.Empty;

        private string lFb64A7Hbf;

        private string fqw6yikLNQ;

        /// <summary>
        /// The per-day part of a stream file's name: the securities user's trade date, as the
        /// snapshot files of ExportHoldPosiCsv carry it.
        /// </summary>
        private string EndReplace()
        {
            return $"_{_secuUser.InitDate}";
        }

        /// <summary>
        /// The cancel description written to an export row: the counter's cancel text as given.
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
}
