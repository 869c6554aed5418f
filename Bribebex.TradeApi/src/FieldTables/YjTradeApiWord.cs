using FieldNameTable;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.MarginEntrustDeal.cs names through YjTradeApiWord, spelled from the constant names; the numbered ones are tokens of the hidden field-name table, which nothing here decodes.
    /// </summary>
    internal static class YjTradeApiWord
    {
        public const string NBATCH_NO = "batch_no";
        public const string NBUSINESS_AMOUNT = "business_amount";
        public const string NBUSINESS_BALANCE = "business_balance";
        public const string NBUSINESS_NO = "business_no";
        public const string NBUSINESS_PRICE = "business_price";
        public const string NBUSINESS_TIME = "business_time";
        public const string NBUSINESS_TIMES = "business_times";
        public const string NCANCEL_FLAG = "cancel_flag";
        public const string NENTRUST_AMOUNT = "entrust_amount";
        public const string NENTRUST_PRICE = "entrust_price";
        public const string NENTRUST_TIME = "entrust_time";
        public const string NINIT_DATE = "init_date";
        public const string NQUERY_FLAG = "query_flag";
        public const string NREPORT_NO = "report_no";
        public const string NREPORT_TIME = "report_time";
        public const string NSERIAL_NO = "serial_no";
        public const string NWITHDRAW_AMOUNT = "withdraw_amount";
        public const string SASSET_NO = "sasset_no";
        public const string SBEGIN_DATE = "sbegin_date";
        public const string SBRANCH_NO = "sbranch_no";
        public const string SBUSINESS_ID = "sbusiness_id";
        public const string SBUY_SELL = "sbuy_sell";
        public const string SCANCEL_INFO = "scancel_info";
        public const string SCASH_GROUP_PROP = "scash_group_prop";
        public const string SCLIENT_ID = "sclient_id";
        public const string SCOMPACT_ID = "scompact_id";
        public const string SCURRENCY_TYPE = "scurrency_type";
        public const string SCURSOR_REC_COUNT = "scursor_rec_count";
        public const string SCUST_CODE = "scust_code";
        public const string SEND_DATE = "send_date";
        public const string SENTRUST_DATE = "sentrust_date";
        public const string SENTRUST_PROP = "sentrust_prop";
        public const string SERIAL_NO = "serial_no";
        public const string SERROR_INFO = "serror_info";
        public const string SEXCHANGE_TYPE = "sexchange_type";
        public const string SFUND_ACCOUNT = "sfund_account";
        public const string SHOLDER_ACCOUNT = "sholder_account";
        public const string SLOGON_PASSWORD = "slogon_password";
        public const string SMEETING_SEQ = "smeeting_seq";
        public const string SMODAL_NO = "smodal_no";
        public const string SORDER_ID = "sorder_id";
        public const string SORG_PASSWORD = "sorg_password";
        public const string SORIG_ORDER_ID = "sorig_order_id";
        public const string SPAGE_FLAG = "spage_flag";
        public const string SPASSWORD = "spassword";
        public const string SPOSITION_STR = "sposition_str";
        public const string SPOST_CODE = "spost_code";
        public const string SREAL_STATUS = "sreal_status";
        public const string SREAL_TYPE = "sreal_type";
        public const string SREPORT_NO = "sreport_no";
        public const string SREPORT_STATUS = "sreport_status";
        public const string SREPORT_TYPE = "sreport_type";
        public static readonly string SSERIAL0 = FieldNames.Get(0);
        public static readonly string SSERIAL1 = FieldNames.Get(1);
        public static readonly string SSERIAL2 = FieldNames.Get(2);
        public static readonly string SSERIAL3 = FieldNames.Get(3);
        public static readonly string SSERIAL4 = FieldNames.Get(4);
        public static readonly string SSERIAL5 = FieldNames.Get(5);
        public static readonly string SSERIAL6 = FieldNames.Get(6);
        public const string SSTOCK_CODE = "sstock_code";
        public const string SStock_NAME = "sstock_name";
        public const string STRADE_ACCOUNT_EXT = "strade_account_ext";
    }
}
