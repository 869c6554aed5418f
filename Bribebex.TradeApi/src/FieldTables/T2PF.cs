using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names (and the field types packed with them) that the trade API names through
    /// T2PF, spelled from the constant names.
    /// </summary>
    public static class T2PF
    {
        public const string ACTION_IN = "action_in";
        public const string ASSET_PROP = "asset_prop";
        public const string BANK_ACCT = "bank_acct";
        public const string BANK_BALANCE = "bank_balance";
        public const string BANK_NO = "bank_no";
        public const string BANK_PASSWD = "bank_passwd";
        public const string BRANCH_NAME = "branch_name";
        public const string BRANCH_NO = "branch_no";
        public const string BUSINESS_NAME = "business_name";
        public const string CANCEL_INFO = "cancel_info";
        public const T2PackerFieldType CHAR = T2PackerFieldType.Char;
        public const string CLIENT_GUID = "client_guid";
        public const string CLIENT_ID = "client_id";
        public const string CLIENT_INFO = "client_info";
        public const string CLIENT_IP = "client_ip";
        public const string CLIENT_MAC = "client_mac";
        public const string CUST_NAME = "cust_name";
        public const string ENTRUST_DATE = "entrust_date";
        public const string ENTRUST_NO = "entrust_no";
        public const string ENTRUST_STATUS = "entrust_status";
        public const string ENTRUST_TIME = "entrust_time";
        public const string ERROR_INFO = "error_info";
        public const string ERROR_NO = "error_no";
        public const string EXTERNAL_TRANS_TYPE = "external_trans_type";
        public const string FUND_ACCOUNT = "fund_account";
        public const string FUND_PASSWD = "fund_passwd";
        public const T2PackerFieldType INT = T2PackerFieldType.Int;
        public const string MONEY_TYPE = "money_type";
        public const string OCC_BALANCE = "occ_balance";
        public const string OP_ENTRUST_WAY = "op_entrust_way";
        public const string OP_STATION = "op_station";
        public const string PASSWORD = "password";
        public const string POSITION_STR = "position_str";
        public const string POST_BALANCE = "post_balance";
        public const string PT_ENTRUST_SRC = "pt_entrust_src";
        public const string REMARK = "remark";
        public const string REQUEST_NUM = "request_num";
        public const T2PackerFieldType STRING = T2PackerFieldType.String;
        public const string TRANSFER_DIRECTION = "transfer_direction";
        public const string USER_TOKEN = "user_token";
        public const string VER_CTRL_FLAG = "ver_ctrl_flag";
    }
}
