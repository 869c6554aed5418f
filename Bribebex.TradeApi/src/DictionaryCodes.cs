namespace Bribebex.TradeApi
{
    /// <summary>
    /// Codes of the trade dictionaries that requests start from: exchange, direction and the flags
    /// of the queries. An empty exchange or a '0' flag asks for every kind.
    /// </summary>
    public static partial class ExchangeType
    {
        public const string All = "";
        public const string Sse = "1";
        public const string Szse = "2";
        /// <summary>Hong Kong Stock Connect, the code the trade data tests for HK orders and holdings.</summary>
        public const string HKEx = "G";
        /// <summary>The A-share market that 074's income-certificate panel compares (a compare-only token: no file gives its code).</summary>
        public const string Ashare = "Ashare";
        /// <summary>The second-board and new-third-board exchanges that 018's night-order tabs drop (compare-only tokens: no file gives their codes).</summary>
        public const string SecondBoard = "SecondBoard", NewThirdBoard = "NewThirdBoard";
        /// <summary>The exchanges that 018's special grid history tabs drop (compare-only tokens: no file gives their codes).</summary>
        public const string HG = "{ExchangeType:HG}", GG = "{ExchangeType:GG}";
    }

    public static class EntrustBs
    {
        public const char Buy = '1';
        public const char Sell = '2';
    }

    public static class EntrustType
    {
        public const char Cannot = '0';
    }

    public static class QueryType
    {
        public const char Today = '0';
    }

    public static class DeliverType
    {
        public const char All = '0';
    }

    public static class OrganFlag
    {
        public const char Person = '0';
    }

    public static class ReductionType
    {
        public const char NotReduce = '0';
    }

    public static class CashGroupProp
    {
        public const char Common = '1';
    }
}
