using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names (and the field types packed with them) that the trade API names through
    /// UfxConst, spelled from the constant names.
    /// </summary>
    public static class UfxConst
    {
        /// <summary>The field width that the packers give every field.</summary>
        public const uint MaxStringLength = 16000000;
        public const string clientip = "clientip";
        public const string clientmac = "clientmac";
        public const string clitid = "clitid";
        public const string FIELD_ALGO_PARAM = "algo_param";
        public const string FIELD_ASSET_TYPE = "asset_type";
        public const string FIELD_AVG_PX = "avg_px";
        public const string FIELD_BATCH_NO = "batch_no";
        public const string FIELD_BUSINESS_AMOUNT = "business_amount";
        public const string FIELD_BUSINESS_BALANCE = "business_balance";
        public const string FIELD_BUSINESS_ID = "business_id";
        public const string FIELD_BUSINESS_PRICE = "business_price";
        public const string FIELD_BUSINESS_TIME = "business_time";
        public const string FIELD_CANCEL_FLAG = "cancel_flag";
        public const string FIELD_CANCEL_INFO = "cancel_info";
        public const string FIELD_CLIENT_ID = "client_id";
        public const string FIELD_COMPO_FLAG = "compo_flag";
        public const string FIELD_CONTRACT_ID = "contract_id";
        public const string FIELD_CUMMULATIVE_QUANTITY = "cummulative_quantity";
        public const string FIELD_DEAL_CONTRACT_ID = "deal_contract_id";
        public const string FIELD_DEAL_ORDER_ID = "deal_order_id";
        public const string FIELD_DEAL_ORDER_SIDE = "deal_order_side";
        public const string FIELD_DEAL_ORDER_STATUS = "deal_order_status";
        public const string FIELD_DEAL_SECURITY_CODE = "deal_security_code";
        public const string FIELD_ENTRUST_AMOUNT = "entrust_amount";
        public const string FIELD_ENTRUST_DATE = "entrust_date";
        public const string FIELD_ENTRUST_PRICE = "entrust_price";
        public const string FIELD_ENTRUST_TIME = "entrust_time";
        public const string FIELD_EXCHANGE_TYPE = "exchange_type";
        public const string FIELD_FUND_ACCOUNT = "fund_account";
        public const string FIELD_INIT_DATE = "init_date";
        public const string FIELD_MONEY_TYPE = "money_type";
        public const string FIELD_ORDER_ID = "order_id";
        public const string FIELD_ORDER_SIDE = "order_side";
        public const string FIELD_ORDER_STATUS = "order_status";
        public const string FIELD_ORDER_TYPE = "order_type";
        public const string FIELD_PARENT_CONTRACT_ID = "parent_contract_id";
        public const string FIELD_POSITION_STR = "position_str";
        public const string FIELD_QUERY_REQUEST_NUM = "query_request_num";
        public const string FIELD_QUOTE_NO = "quote_no";
        public const string FIELD_REAL_STATUS = "real_status";
        public const string FIELD_REAL_TYPE = "real_type";
        public const string FIELD_REMARK = "remark";
        public const string FIELD_SECURITY_CODE = "security_code";
        public const string FIELD_SECURITY_NAME = "security_name";
        public const string FIELD_SUB_CONTRACT_ID = "sub_contract_id";
        public const string FIELD_TOUCH_MODE = "touch_mode";
        public const T2PackerFieldType FIELD_TYPE_STRING = T2PackerFieldType.String;
        public const string FIELD_ULTRACONTRACT_ID = "ultracontract_id";
        public const string FIELD_USER_TOKEN = "user_token";
        public const string FIELD_WITHDRAW_AMOUNT = "withdraw_amount";
        public const string password = "password";
        public const string region = "region";
        public const string requestnum = "requestnum";
        public const string stackid = "stackid";
        public const string subflag = "subflag";
        public const string termver = "termver";
        public const string usertoken = "usertoken";

        public static class Header
        {
            public const string AccountCode = "account_code";
            public const string AssetNo = "asset_no";
            public const string AssetProp = "asset_prop";
            public const string BranchNo = "branch_no";
            public const string ClientGuid = "client_guid";
            public const string ClientId = "client_id";
            public const string ClientInfo = "client_info";
            public const string ClientIP = "client_ip";
            public const string ClientMAC = "client_mac";
            public const string EntrustDate = "entrust_date";
            public const string EntrustReference = "entrust_reference";
            public const string ExchangeTypeEn = "exchange_type_en";
            public const string FundAccount = "fund_account";
            public const string OpEntrustWay = "op_entrust_way";
            public const string OpStation = "op_station";
            public const string OrderId = "order_id";
            public const string OrigOrderId = "orig_order_id";
            public const string Password = "password";
            public const string PositionStrEn = "position_str_en";
            public const string RequestNum = "request_num";
            public const string StockAccount = "stock_account";
            public const string StockCode = "stock_code";
            public const string UserToken = "user_token";
        }

        public static class RetHeader
        {
            public const string BusinessAmount = "business_amount";
            public const string BusinessBalance = "business_balance";
            public const string BusinessId = "business_id";
            public const string BusinessNo = "business_no";
            public const string BusinessPrice = "business_price";
            public const string BusinessTime = "business_time";
            public const string BusinessTimes = "business_times";
            public const string ConEntrustNo = "con_entrust_no";
            public const string CostPrice = "cost_price";
            public const string CurrentAmount = "current_amount";
            public const string EnableAmount = "enable_amount";
            public const string EntrustAmount = "entrust_amount";
            public const string EntrustBS = "entrust_bs";
            public const string EntrustDate = "entrust_date";
            public const string EntrustNo = "entrust_no";
            public const string EntrustPrice = "entrust_price";
            public const string EntrustProp = "entrust_prop";
            public const string EntrustTime = "entrust_time";
            public const string EntrustTypeEn = "entrust_type_en";
            public const string ExchangeType = "exchange_type";
            public const string Flag = "flag";
            public const string FreezeAmount = "freeze_amount";
            public const string FundAccount = "fund_account";
            public const string MarketValue = "market_value";
            public const string OrderId = "order_id";
            public const string OrigOrderId = "orig_order_id";
            public const string PositionStrEn = "position_str_en";
            public const string RealStatus = "real_status";
            public const string RealType = "real_type";
            public const string ReportNo = "report_no";
            public const string SerialNo = "serial_no";
            public const string StockAccount = "stock_account";
            public const string StockCode = "stock_code";
            public const string StockName = "stock_name";
            public const string StockType = "stock_type";
        }
    }
}
