using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi
    {

        /// <summary>
        /// 历史委托查询
        /// </summary>
        public async Task<Reply<OTCHisDirectQryResponse>> OTCHisDirectQry(OTCHisDirectQryRequest request)
        {
            var reply = new Reply<OTCHisDirectQryResponse>();

            // count starts at QueryRequestNum so the loop condition holds before the first call
            // and at least one page is always requested.
            int count = request.QueryRequestNum;

            // positionStr starts empty, so the first page is read from the start. After each page
            // it holds the position string the counter returned, so the next call continues from
            // there.
            string positionStr = "";

            //直到所有结果收集完，退出while
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // count is reset before each call, so the loop test sees only the rows of the
                // current page, not the running total.
                count = 0;
                // Function 362636 is called once per page. Each call gets a freshly built packer
                // that carries the current positionStr.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362636,
                    PackerHandler = packer =>
                    {

                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 8, 0);/* 操作方式       op_entrust_way           char(1)         default            否   */
                        packer.AddField("op_station", T2PackerFieldType.String, 32, 0);/* 站点地址       op_station               char(30)                           否   */
                        packer.AddField("branch_no", T2PackerFieldType.Int, 8, 0);/* 所属分支机构   branch_no                int             0                 否   */
                        packer.AddField("client_id", T2PackerFieldType.String, 12, 0);/* 客户代码       client_id                char(8)                            是   */
                        packer.AddField("fund_account", T2PackerFieldType.String, 16, 0);/* 客户账户       fund_account             char(12)        ''                否   */
                        packer.AddField("password", T2PackerFieldType.String, 32, 0);/* 交易密码       password                 char(16)                           是   */
                        packer.AddField("user_token", T2PackerFieldType.String, 64, 0);/* 登陆令牌       user_token               char(32)                           是   */
                        packer.AddField("sys_id", T2PackerFieldType.String, 16, 0);//* 系统代码       sys_id                   char(8)                            是   */
                        packer.AddField("client_info", T2PackerFieldType.String, 64, 0);//* 客户端信息     client_info              char(256)                          否   */
                        packer.AddField("ip_address", T2PackerFieldType.String, 32, 0);//* IP地址         ip_address               char(15)        ''                否   */
                        packer.AddField("mac_address", T2PackerFieldType.String, 32, 0);//* MAC地址        mac_address              char(20)                           否   */
                        packer.AddField("account_code", T2PackerFieldType.String, 32, 0);//* 资金账户       account_code             char(18)                           否   */

                        packer.AddField("asset_no", T2PackerFieldType.String, 32, 0);/* 该条协议确认书的编码，不允许重复   asset_no                char(25)                           是   58058081003 580    */
                        packer.AddField("query_num", T2PackerFieldType.String, 32, 0);/* 查询条数   query_num   char(4)   >'0'  是   */

                        packer.AddField("position_str", T2PackerFieldType.String, 32, 0);//* 定位串   position_str    char(30)               否   */
                        packer.AddField("cellphone_code", T2PackerFieldType.String, 32, 0);/* 手机验证码   cellphone_code   char(6)                              否   */
                        packer.AddField("vcode_dispatch_way", T2PackerFieldType.String, 32, 0);/* 验证码分发方式   vcode_dispatch_way   char(1)                              否   */
                        packer.AddField("phone_mac", T2PackerFieldType.String, 32, 0);/* 手机的MAC地址   phone_mac   char(18)                              否   */
                        packer.AddField("async_flag", T2PackerFieldType.String, 32, 0);/* 是否异步调用   async_flag   char(1)   '0'   否   */
                        // Values are matched to the fields declared above by position only, so
                        // this order must follow the AddField order exactly. Adding, removing or
                        // reordering a field on one side without the other shifts every later
                        // value into the wrong field.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // ClientGuid fills the sys_id field declared in that position.
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        // The row count sent is never below 1: zero or negative becomes 10. The
                        // loop condition still compares against the caller's own QueryRequestNum,
                        // not against this substituted value.
                        packer.AddValue(request.QueryRequestNum <= 0 ? 10 : request.QueryRequestNum);
                        packer.AddValue(positionStr);
                        // cellphone_code, vcode_dispatch_way and phone_mac are always sent empty.
                        // async_flag is always "0".
                        packer.AddValue("");
                        packer.AddValue("");
                        packer.AddValue("");
                        packer.AddValue("0");
                    },

                    UnPackerHandler = unpacker =>
                    {

                        //接收返回
                        while (unpacker.HasNext())
                        {
                            // Every response field is read as a string, so any numeric parsing is
                            // left to whoever uses the rows.
                            var row = new OTCHisDirectQryResponse();

                            row.OpenRight = unpacker.GetStr("right");
                            row.AllotNo = unpacker.GetStr("allot_no");
                            row.ProductCode = unpacker.GetStr("product_code");
                            row.AssetNo = unpacker.GetStr("asset_no");
                            row.CurrentConfirmShare = unpacker.GetStr("current_confirm_share");
                            row.CurrentConfirmBalance = unpacker.GetStr("current_confirm_balance");
                            row.ClientId = unpacker.GetStr("client_id");
                            row.MarketNo = unpacker.GetStr("market_no");
                            row.BusinessFlag = unpacker.GetStr("business_flag");
                            row.BusinessFlagName = unpacker.GetStr("business_flag_name");
                            row.SplitMergeFlag = unpacker.GetStr("split_merge_flag");
                            row.ClientName = unpacker.GetStr("client_name");
                            row.SplitMergeRation = unpacker.GetStr("split_merge_ration");
                            row.ProductName = unpacker.GetStr("product_name");
                            row.LimitMonth = unpacker.GetStr("limit_month");
                            row.DividendWay = unpacker.GetStr("dividend_way");
                            row.AppStatus = unpacker.GetStr("app_status");
                            row.StatusName = unpacker.GetStr("status_name");
                            row.RequestNum = unpacker.GetStr("request_num");
                            row.RequestAmount = unpacker.GetStr("request_amount");
                            row.ConfirmNo = unpacker.GetStr("confirm_no");
                            row.CurrentConfirmBalance2 = unpacker.GetStr("current_confirm_balance2");
                            row.RemainShare = unpacker.GetStr("remain_share");
                            row.RemainBalance = unpacker.GetStr("remain_balance");
                            row.RequestDate = unpacker.GetStr("request_date");
                            row.RequestTime = unpacker.GetStr("request_time");
                            row.RequestNo = unpacker.GetStr("request_no");
                            row.FundAccount = unpacker.GetStr("fund_account");
                            row.MaxBaseProfitRate = unpacker.GetStr("max_base_profit_rate");



                            count++;
                            // Rows from every page go into one list in the order received. Nothing
                            // here removes duplicates across pages.
                            reply.Response.Rows.Add(row);
                            // Next is only called while another row exists, so the unpacker stays
                            // on the last row after the loop ends. The position_str read below
                            // depends on that.
                            if (unpacker.HasNext())
                            {
                                unpacker.Next();
                            }
                        }

                        // position_str is read after the row loop, so it comes from the row the
                        // unpacker last stood on. The next request resends this value.
                        positionStr = unpacker.GetStr("position_str");


                        if (string.IsNullOrEmpty(positionStr))
                        {
                            // An empty or null position string means the counter has no further
                            // position to continue from. A negative count falls below any positive
                            // QueryRequestNum, so the loop stops even when this page was full.
                            count = -10;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The message is recorded rather than thrown. HasError then ends the
                        // paging loop. Rows collected on earlier pages stay in
                        // reply.Response.Rows, so a failed query can return a partial list
                        // together with error text.
                        reply.SetError($"{ex.Message}");

                    }
                }.Call();


            }

            return reply;

        }




        /// <summary>
        /// 整样入链 OTC交易-即时申购
        /// </summary>
        public async Task<Reply<OTCDirectExcuteResponse>> OTCDirectExcute(OTCDirectExcuteRequest request)
        {
            // Single call with no paging. Any exception becomes error text on the reply instead of
            // being thrown to the caller.
            var reply = new Reply<OTCDirectExcuteResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362637,
                PackerHandler = packer =>
                {

                    // Every field in this request, including the Int ones, is declared with the
                    // same two size arguments. The values below must follow this field order.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 该条协议确认书的编码，不允许重复   asset_no                char(25)                           是   58058081003 580    */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                            是   */
                    packer.AddField("op_password", T2PackerFieldType.String, 16000000, 4);/* 操作员密码   op_password   char(16)                           是   */
                    // init_date and direct_no are declared as Int, so InitDate and DirectNo are
                    // sent into integer fields.
                    packer.AddField("init_date", T2PackerFieldType.Int, 16000000, 4);/* 委托日期   init_date                                           是   58059233506 580    */
                    packer.AddField("direct_no", T2PackerFieldType.Int, 16000000, 4);/* 转让申请号   direct_no                                   是   */
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // ClientGuid again fills the sys_id position.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.DirectNo);
                },

                UnPackerHandler = unpacker =>
                {

                    // Only allot_no is taken from the answer. If the call fails, AllotNo is left
                    // as the Response default and the error text is set.
                    reply.Response.AllotNo = unpacker.GetStr("allot_no");

                },
                ExceptionHandler = ex =>
                {
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            return reply;

        }



        /// <summary>
        /// 柜台操作员密码重置
        /// </summary>
        public async Task<Reply<OTCOperatorPwdResetResponse>> OTCOperatorPwdReset(OTCOperatorPwdResetRequest request)
        {
            // Operator password reset sends operator_no and op_password after the common fields.
            // The answer is not read, so success means only that no exception reached
            // ExceptionHandler.
            var reply = new Reply<OTCOperatorPwdResetResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362638,
                PackerHandler = packer =>
                {

                    // The twelve common fields are declared in the same order as in the other
                    // requests. The value list below must keep that order.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    packer.AddField("op_password", T2PackerFieldType.String, 16000000, 4);/* 操作员密码   op_password   char(16)                                  是   */
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // ClientGuid fills the sys_id position.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // This error text is the only outcome the caller can check.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            return reply;

        }



        /// <summary>
        /// 柜台操作员冻结
        /// </summary>
        public async Task<Reply<OTCOperatorFreezeResponse>> OTCOperatorFreeze(OTCOperatorFreezeRequest request)
        {
            // Freeze sends operator_no but no operator password. The reply carries no data, only
            // an error when the call fails.
            var reply = new Reply<OTCOperatorFreezeResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362639,
                PackerHandler = packer =>
                {

                    // Field order here must line up with the AddValue sequence below, one value
                    // per declared field.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // ClientGuid fills the sys_id position.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // The exception message is the only failure signal. An empty answer counts as
                    // success.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            return reply;

        }



        /// <summary>
        /// 柜台操作员解冻
        /// </summary>
        public async Task<Reply<OTCOperatorUnfreezeResponse>> OTCOperatorUnfreeze(OTCOperatorUnfreezeRequest request)
        {
            // Unfreeze builds the same request as freeze and differs only in function number
            // 362640. A change to one of the two field lists usually has to be made in the other
            // as well.
            var reply = new Reply<OTCOperatorUnfreezeResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362640,
                PackerHandler = packer =>
                {

                    // Field order here must line up with the AddValue sequence below.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // ClientGuid fills the sys_id position.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // Failures are returned as reply error text and never thrown.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            return reply;

        }

    }
}
