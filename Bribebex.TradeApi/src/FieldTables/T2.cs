namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.RiskTriggerInfo.cs names through T2, spelled from the constant names.
    /// </summary>
    internal static class T2
    {
        public const string FID_ACCT_EXCH_TYPE = "acct_exch_type";
        public const string FID_ACC_COLLECT_BEGINDATE = "acc_collect_begindate";
        public const string FID_ACC_COLLECT_ENDDATE = "acc_collect_enddate";
        public const string FID_ACC_MODEL_NO = "acc_model_no";
        public const string FID_AGREEMENT_TYPE = "agreement_type";
        public const string FID_AGREETYPE = "agreetype";
        public const string FID_ASSET_NO = "asset_no";
        public const string FID_ASSET_PROP = "asset_prop";
        public const string FID_ASSIGNMENT_CODE = "assignment_code";
        public const string FID_BRANCH_NO = "branch_no";
        public const string FID_BS_AGREE_STATUS = "bs_agree_status";
        public const string FID_BS_COMPANY_CNAME = "bs_company_cname";
        public const string FID_BS_COMPANY_ID = "bs_company_id";
        public const string FID_BS_IB_INST_ID = "bs_ib_inst_id";
        public const string FID_BS_IS_FLAG = "bs_is_flag";
        public const string FID_BS_MAIN_TYPE = "bs_main_type";
        public const string FID_BS_PRODUCT_AGREEMENT_CODE = "bs_product_agreement_code";
        public const string FID_BS_PUB_TIME = "bs_pub_time";
        public const string FID_BS_SIGN_TIME = "bs_sign_time";
        public const string FID_BS_TEMPLATE_NAME = "bs_template_name";
        public const string FID_BS_TEMPLATE_NO = "bs_template_no";
        public const string FID_BS_TEMP_CNAME = "bs_temp_cname";
        public const string FID_BS_TEMP_CRT_DATE = "bs_temp_crt_date";
        public const string FID_BS_TEMP_ENAME = "bs_temp_ename";
        public const string FID_BS_TEMP_IVD_DATE = "bs_temp_ivd_date";
        public const string FID_BS_TEMP_STATUS = "bs_temp_status";
        public const string FID_CLIENT_ID = "client_id";
        public const string FID_CLINETINFOS = "clinetinfos";
        public const string FID_CUST_CLIENTGUID = "cust_clientguid";
        public const string FID_END_DATE = "end_date";
        public const string FID_EXCHANGE_TYPE = "exchange_type";
        public const string FID_EXCH_TYPE = "exch_type";
        public const string FID_FUNDACCT = "fundacct";
        public const string FID_GROUPNO = "groupno";
        public const string FID_INIT_DATE = "init_date";
        public const string FID_INST_NUM = "inst_num";
        public const string FID_IPADDR = "ipaddr";
        public const string FID_MACADDR = "macaddr";
        public const string FID_OCCUR_TIME = "occur_time";
        public const string FID_OP_ENTRUST_WAY = "op_entrust_way";
        public const string FID_OP_STATION = "op_station";
        public const string FID_PARAMTER_A_TRIGGER = "paramter_a_trigger";
        public const string FID_PARAMTER_B_TRIGGER = "paramter_b_trigger";
        public const string FID_PARAMTER_C_TRIGGER = "paramter_c_trigger";
        public const string FID_PARAMTER_D_TRIGGER = "paramter_d_trigger";
        public const string FID_PASSWORD = "password";
        public const string FID_PRODTA_NO = "prodta_no";
        public const string FID_PROD_CODE = "prod_code";
        public const string FID_RISKLEVEL_1 = "risklevel_1";
        public const string FID_RISK_INDEX_DESCRIPTION = "risk_index_description";
        public const string FID_RISK_INDEX_DETAIL_ID = "risk_index_detail_id";
        public const string FID_RISK_INDEX_ID = "risk_index_id";
        public const string FID_RISK_INDEX_TYPE = "risk_index_type";
        public const string FID_RISK_PARAMETER_A = "risk_parameter_a";
        public const string FID_RISK_PARAMETER_B = "risk_parameter_b";
        public const string FID_RISK_PARAMETER_C = "risk_parameter_c";
        public const string FID_RISK_PARAMETER_D = "risk_parameter_d";
        public const string FID_START_DATE = "start_date";
        public const string FID_START_POS = "start_pos";
        public const string FID_STOCK_CODE = "stock_code";
        public const string FID_TRANSFAC_ACCNO = "transfac_accno";
        public const string FID_USERINFO = "userinfo";
        public const string FID_USER_TOKEN = "user_token";
    }
}
