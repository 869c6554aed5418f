namespace Bribebex.TradeApi
{
    // Rows of the algorithm and refinancing replies that PTradeApi.SchemeRefinance reads into its responses.
    public class SchemeDetailCancelStatus
    {
        public long SchemeBatchNo { get; set; }
        public string StockCode { get; set; }
        public char MarketNo { get; set; }
        public string CancelStatus { get; set; }
        public int RetCode { get; set; }
        public string RetMsg { get; set; }
    }

    public class PausedSchemeInfo
    {
        public int SchemeId { get; set; }
        public int AlgoOrdid { get; set; }
        public int Status { get; set; }
        public int UpdateTime { get; set; }
        public int RetCode { get; set; }
        public string RetMsg { get; set; }
    }

    public class OperationErrorInfo
    {
        public int SchemeId { get; set; }
        public int AlgoOrdid { get; set; }
        public int RetCode { get; set; }
        public string RetMsg { get; set; }
    }

    public class AlgoEntrustWithdrawStatus
    {
        public int SchemeId { get; set; }
        public int SchemeInsSerialNo { get; set; }
        public int AlgoOrdid { get; set; }
        public int OriginAlgoOrdid { get; set; }
        public string ReportCode { get; set; }
        public string RetMessage { get; set; }
    }

    public class RefEntrustRecord
    {
        public string BrokerNo { get; set; }
        public int FrontEntrustNo { get; set; }
        public string StockAccount { get; set; }
        public string CreditId { get; set; }
        public int AssetNo { get; set; }
        public string MarketNo { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string StockBsFlag { get; set; }
        public string CloseType { get; set; }
        public float EntrustPrice { get; set; }
        public float EntrustLbound { get; set; }
        public float EntrustUbound { get; set; }
        public int BusinessAmount { get; set; }
        public float BusinessPrice { get; set; }
        public float BusinessBalance { get; set; }
        public string BusinessFlag { get; set; }
        public int BusinessErrorCode { get; set; }
        public string BusinessErrorMessage { get; set; }
        public int EntrustDate { get; set; }
        public int EntrustTime { get; set; }
    }

    public class RefApplyEntrustHistoryResponse
    {
        public int EntrustNo { get; set; }
        public string BrokerNo { get; set; }
        public string StockAccount { get; set; }
        public string CreditId { get; set; }
        public int AssetNo { get; set; }
        public string StockBsFlag { get; set; }
        public int BusinessCount { get; set; }
        public string ConfirmFlag { get; set; }
        public int ConfirmDate { get; set; }
        public int ConfirmTime { get; set; }
        public int BusinessDate { get; set; }
        public int BusinessTime { get; set; }
        public int BusinessErrorCode { get; set; }
        public string BusinessErrorMessage { get; set; }
    }

    public class RefApplyCompactRecord
    {
        public int EntrustNo { get; set; }
        public string BrokerNo { get; set; }
        public string StockAccount { get; set; }
        public string CreditId { get; set; }
        public int AssetNo { get; set; }
        public string MarketNo { get; set; }
        public string StockCode { get; set; }
        public string StockBsFlag { get; set; }
        public int BusinessAmount { get; set; }
        public double BusinessPrice { get; set; }
        public double BusinessBalance { get; set; }
        public int BusinessDate { get; set; }
        public int BusinessTime { get; set; }
        public int BusinessErrorCode { get; set; }
        public string BusinessErrorMessage { get; set; }
    }
}
