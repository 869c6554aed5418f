/*
 * Sends account, bank, balance, quote and contract requests through a stored T2 data handler and
 * turns the answers into Reply objects. Each method creates a Reply and wraps the handler in a new
 * UfxFunction. It gives that function a function number, a packer that declares fields and then
 * values in the same order, an unpacker that copies answer fields by name, and an exception
 * handler that records the message on the reply. It then awaits Call and returns the reply. Single
 * answers fill reply.Response, lists append to reply.Result, and five list queries page by sending
 * the last row's position_str back. Calls share only the handler.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCSwapApi : IOTCSwapApi, ITradeApi
    {
        /// <summary>
        /// The property is expression-bodied, so every read returns the same fixed enum value. No
        /// instance state can change what it reports.
        /// </summary>
        public ApiType ApiType => ApiType.PTrade;

        /// <summary>
        /// Backing store for StockAccountInfos. The property hands the list through unchanged in
        /// both directions, so a caller that sets it and a caller that later reads it hold the same
        /// list object. Null is accepted because the setter has no check.
        /// </summary>
        private List<StockAccountQryResponse> stockAccountInfos;
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get => stockAccountInfos;
            set => stockAccountInfos = value;
        }


        /// <summary>
        /// Backing field for ClientName. The value is stored and returned exactly as given, with no
        /// trimming and no null check.
        /// </summary>
        private string clientName;
        public string ClientName
        {
            get => clientName;
            set => clientName = value;
        }

        /// <summary>
        /// Backing field for SysNodeId, which stays at zero until a caller sets it. OTCSwapLogin
        /// reads a sysnode_id from its answer, but it puts that value into its response object and
        /// leaves this field as it is.
        /// </summary>
        private int sysNodeId;
        public int SysNodeId
        {
            get => sysNodeId;
            set => sysNodeId = value;
        }

        /// <summary>
        /// The state every request method uses. Each call wraps this handler in its own
        /// UfxFunction, so all traffic from one instance goes through the same handler. It is
        /// assigned in the constructors.
        /// </summary>
        private IT2DataHandler t2;

        #region 构造函数
        /// <summary>
        /// UcfContext.T2 is read once, at construction. If the shared handler is replaced later, an
        /// instance that already exists keeps the one it captured here.
        /// </summary>
        public OTCSwapApi()
        {
            // The parameterless constructor uses the shared handler from the UCF context. The
            // other constructor lets callers pass in their own handler, for example in tests.
            this.t2 = UcfContext.T2;
        }
        /// <summary>
        /// The argument is stored as given, with no null check at this point.
        /// </summary>
        public OTCSwapApi(IT2DataHandler t2)
        {
            this.t2 = t2;
        }
        #endregion

        /// <summary>
        /// The method is not async, so the exception is thrown by the call itself, before any Task
        /// exists. A caller's await never sees it. It surfaces at the point of the call, and a try
        /// block must wrap the call, not only the await.
        /// </summary>
        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Challenge is not offered by this API and always throws, as in the other non-stock APIs.
            throw new NotSupportedException();
        }



        #region 场外互换登录
        /// <summary>
        /// Logs in and returns one Reply whose Response holds the single record the service sends
        /// back. The reply is created before the UfxFunction so that the packer, the unpacker and
        /// the exception handler all close over that same object.
        /// </summary>
        public async Task<Reply<OTCSwapLoginResponse>> OTCSwapLogin(OTCSwapLoginRequest request)
        {            
            // This one instance is written by the unpacker on success or by the exception handler
            // on failure, and the method returns it after Call. Nothing in the method replaces it
            // with a new Reply.
            var reply = new Reply<OTCSwapLoginResponse>();
            // Each call builds a new UfxFunction on the shared handler given to the constructor,
            // so handlers from one call never run on another.
            var function = new UfxFunction(this.t2);            

            // The function number picks the service on the bus. The field names and their order
            // below have to match what that service expects.
            function.FunctionNo = 5621750;
            // Assigning the lambda does not run it. The request's properties are read when
            // UfxFunction invokes the packer, not at this line, so changes made to the request
            // before Call would still be sent.
            function.PackerHandler = (packer) =>
            {
                // All AddField calls come before any AddValue. Values are then matched to the
                // declared fields by position, so the two lists must stay in the same order and be
                // the same length.
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("input_content", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("account_content", T2PackerFieldType.String, 16000000, 4);
                // The first value goes to op_branch_no, the second to op_entrust_way, and so on
                // down the declared list. Swapping two of these lines would pair, for example, the
                // password with branch_no.
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.InputContent);
                packer.AddValue(request.AccountContent);
            };
            // Answer fields are fetched by name, so the GetX lines below can be reordered freely.
            // That is not true of the AddValue calls in the packer, which depend on position.
            function.UnPackerHandler= (unpacker) =>
            {
                // Login gives back a single record, so only the current row is read into
                // reply.Response and the cursor is never advanced.
                var result = reply.Response;
                // PasswordType is copied from the request, not read from the answer, so the
                // response records which password kind was used to log in.
                result.PasswordType = request.PasswordType;
                // Dates such as init_date and the corp dates come back as integers through GetInt.
                // Flags such as sys_status and organ_flag come back as single chars through
                // GetChar. Each GetX call has to return a type the matching response property can
                // hold, or the assignment will not compile.
                result.InitDate = unpacker.GetInt("init_date");
                result.SysStatus = unpacker.GetChar("sys_status");
                result.CompanyName = unpacker.GetStr("company_name");
                result.AccountContent = unpacker.GetStr("account_content");
                result.BranchNo = unpacker.GetInt("branch_no");
                result.ClientId = unpacker.GetStr("client_id");
                result.ClientName = unpacker.GetStr("client_name");
                result.CorpClientGroup = unpacker.GetInt("corp_client_group");
                result.CorpRiskLevel = unpacker.GetInt("corp_risk_level");
                result.CorpBeginDate = unpacker.GetInt("corp_begin_date");
                result.CorpEndDate = unpacker.GetInt("corp_end_date");
                // fund_account and client_id are read as strings. They are taken straight from the
                // answer, not from the request's AccountContent or InputContent.
                result.FundAccount = unpacker.GetStr("fund_account");
                result.ClientRights = unpacker.GetStr("client_rights");
                result.OrganFlag = unpacker.GetChar("organ_flag");
                result.CifAccount = unpacker.GetStr("cif_account");
                result.SysnodeId = unpacker.GetInt("sysnode_id");
                // error_no and error_info are copied as data fields only. They do not set reply's
                // error state, so callers must check them as well as HasError.
                result.ErrorNo = unpacker.GetStr("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
                // The token is copied as a plain string, like the other text fields, and the
                // method does nothing further with it.
                result.UserToken = unpacker.GetStr("user_token");              

            };
            // Transport or call failures become an error message on the reply instead of an
            // exception. The method always returns a reply, and callers have to check HasError.
            function.ExceptionHandler = (ex) =>
            {
                // Only the exception's Message text is kept. The exception object, its type and
                // its stack trace are not stored on the reply, so callers see the message alone.
                reply.SetError(ex.Message);
                
            };

            // The method waits for the call here, so it cannot return the reply before the request
            // and its answer handling are finished.
            await function.Call();

            // The reply returned is the instance created at the top, filled either by the unpacker
            // or marked by the exception handler.
            return reply;
        }
        #endregion

        #region 场外互换修改密码
        /// <summary>
        /// Changes the account password. The request carries both the current password and
        /// new_password, and the answer is read only for its error pair. Success is judged from
        /// ErrorNo and ErrorInfo together with HasError.
        /// </summary>
        public async Task<Reply<OTCSwapModPasswordResponse>> OTCSwapModPassword(OTCSwapModPasswordRequest request)
        {
            var reply = new Reply<OTCSwapModPasswordResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621754;
            // Nine fields are declared and nine values are added. new_password comes last and the
            // current password sits fifth, before client_id and fund_account, so the AddValue
            // calls keep that same order.
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("new_password", T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.Password);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.NewPassword);
            };

            // No business data is read for this call. Only error_no and error_info are copied into
            // the Response the reply already holds.
            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Response;
                result.ErrorNo = unpacker.GetStr("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 银行卡查询
        /// <summary>
        /// Lists the bank cards tied to the account. The method makes one call, and every row that
        /// call returns becomes an entry in reply.Result. There is no position_str or page loop
        /// here.
        /// </summary>
        public async Task<Reply<OTCSwapBankCardQryResponse>> QueryOTCSwapBankCard(OTCSwapBankCardQryRequest request)
        {
            var reply = new Reply<OTCSwapBankCardQryResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621766;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                // The identity block here matches the other queries: client_id, fund_account,
                // password and password_type follow the operator and branch fields.
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
            };

            function.UnPackerHandler = (unpacker) =>
            {
                // Bank card query can return several cards. Each row is added to reply.Result
                // until the unpacker reports end of data, and an empty answer leaves the list
                // empty.
                var result = reply.Result;
                while (!unpacker.IsEOF)
                {
                    // A new response object is made for every row, so list entries never share
                    // state. Reusing one instance across rows would leave every entry showing the
                    // last row.
                    var response = new OTCSwapBankCardQryResponse();
                    response.BankAccount = unpacker.GetStr("bank_account");
                    response.BankAccountName = unpacker.GetStr("bank_account_name");
                    response.BankBranchName = unpacker.GetStr("bank_branch_name");
                    response.BankBigpayNo = unpacker.GetStr("bank_bigpay_no");
                    result.Add(response);
                    // Moving the cursor forward is what lets IsEOF eventually become true. Without
                    // this call the loop would keep reading the same row.
                    unpacker.Next();
                }
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion
        #region 场外互换充值申请
        /// <summary>
        /// Files a deposit application that names the bank account and bank account name to use,
        /// the amount as occur_balance, and a remark. The answer returns identifiers, not a new
        /// balance.
        /// </summary>
        public async Task<Reply<OTCSwapInBalanceApplyResponse>> OTCSwapInBalanceApply(OTCSwapInBalanceApplyRequest request)
        {
            var reply = new Reply<OTCSwapInBalanceApplyResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621823;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("bank_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("bank_account_name", T2PackerFieldType.String, 16000000, 4);
                // occur_balance is declared here as a string field, while withdrawal and the quote
                // calls declare it as Double. The value given must suit the type declared here.
                packer.AddField("occur_balance", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("remark", T2PackerFieldType.String, 16000000, 4);
                // Twelve values match the twelve declared fields. OccurBalance is eleventh and
                // Remark is last, the same positions occur_balance and remark hold in the field
                // list.
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.BankAccount);
                packer.AddValue(request.BankAccountName);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.Remark);
            };

            function.UnPackerHandler = (unpacker) =>
            {
                // The deposit answer supplies only the business date and the allot number, which
                // identify the application in later balance-apply history queries.
                var result = reply.Response;
                // init_date is read as an integer here, the same way the balance history query
                // reads it for each row. A deposit's date and allot number can therefore be
                // matched against history rows directly.
                result.InitDate = unpacker.GetInt("init_date");
                result.AllotNo = unpacker.GetStr("allot_no");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换提现申请
        /// <summary>
        /// Withdrawal application. Its request follows the deposit request field for field, except
        /// for the extra settle_date placed between bank_account_name and occur_balance.
        /// </summary>
        public async Task<Reply<OTCSwapOutBalanceApplyResponse>> OTCSwapOutBalanceApply(OTCSwapOutBalanceApplyRequest request)
        {
            var reply = new Reply<OTCSwapOutBalanceApplyResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621822;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("bank_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("bank_account_name", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("settle_date", T2PackerFieldType.Long, 16000000, 4);
                // occur_balance is declared as Double for withdrawal, unlike the string
                // declaration used for deposit.
                packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("remark", T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.BankAccount);
                packer.AddValue(request.BankAccountName);
                // SettleDate goes in eleventh, right after BankAccountName, because settle_date
                // was declared in that slot. Moving it would shift OccurBalance and Remark onto
                // the wrong fields.
                packer.AddValue(request.SettleDate);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.Remark);
            };

            // The answer has the same shape as the deposit answer: only the business date and the
            // allot number are copied into the Response.
            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Response;
                result.InitDate = unpacker.GetInt("init_date");
                result.AllotNo = unpacker.GetStr("allot_no");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换出入金历史查询
        /// <summary>
        /// Gathers deposit and withdrawal history across as many pages as the service returns. The
        /// request is filtered by BeginDate, EndDate and AllotNo, and these stay the same on every
        /// page.
        /// </summary>
        public async Task<Reply<OTCSwapBalanceApplyQryResponse>> OTCSwapBalanceApplyQry(OTCSwapBalanceApplyQryRequest request)
        {
            var reply = new Reply<OTCSwapBalanceApplyQryResponse>();

            int count = request.QueryRequestNum;
            // positionStr is changed only inside the unpacker lambda. C# lambdas capture the
            // variable itself, not a copy of its value, so the packer built for the next page
            // reads whatever the previous page's unpacker left there.
            string positionStr = "";
            // Paging loop: each pass asks for one page of up to QueryRequestNum rows, starting
            // after positionStr. The loop repeats only when the page came back full, for example
            // with QueryRequestNum 50, pages of 50, 50 and 12 rows mean three calls and 112 rows.
            // A short page or an error stops it.
            do
            {
                // The count is reset before every call so the loop condition sees only the rows of
                // the latest page, never a running total.
                count = 0;
                // A new UfxFunction is built for each page, so each page gets fresh handlers. Only
                // reply, count and positionStr carry over from one page to the next, through the
                // closures.
                var function = new UfxFunction(this.t2);
                function.FunctionNo = 5623208;
                function.PackerHandler = (packer) =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("allot_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    // query_request_num is declared as a Long field. It is the last field, so its
                    // value must also be the last AddValue.
                    packer.AddField("query_request_num", T2PackerFieldType.Long, 16000000, 4);

                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.AllotNo);
                    // On the first call positionStr is empty, so the query starts at the
                    // beginning. On later calls it holds the position string of the last row
                    // already read, and the next page resumes from there.
                    packer.AddValue(positionStr);
                    // The same QueryRequestNum goes out on every page. The loop condition compares
                    // each page's row count with this same number.
                    packer.AddValue(request.QueryRequestNum);
                };

                function.UnPackerHandler = (unpacker) =>
                {
                    // Rows from every page go into the same reply.Result list, so the caller gets
                    // all pages together in one list.
                    var result = reply.Result;
                    // An empty page runs this loop zero times. count stays 0 and positionStr keeps
                    // its previous value, and the count > 0 test then ends the paging.
                    while (!unpacker.IsEOF)
                    {
                        var response = new OTCSwapBalanceApplyQryResponse()
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            SerialNo = unpacker.GetInt("serial_no"),
                            CurrTime = unpacker.GetInt("curr_time"),
                            AllotNo = unpacker.GetStr("allot_no"),
                            BankAccount = unpacker.GetStr("bank_account"),
                            BankAccountName = unpacker.GetStr("bank_account_name"),
                            BankBranchName = unpacker.GetStr("bank_branch_name"),
                            BankBigpayNo = unpacker.GetStr("bank_bigpay_no"),
                            OccurBalance = unpacker.GetDouble("occur_balance"),
                            OptorderStatus = unpacker.GetStr("optorder_status"),
                            PositionStr = unpacker.GetStr("position_str"),
                        };

                        // The position string of the final row of the page is kept for the next
                        // request. Rows are read in order, so whatever row comes last sets the
                        // resume point.
                        positionStr = response.PositionStr;

                        result.Add(response);
                        unpacker.Next();
                        // count is incremented only here, once per row added. It is the number the
                        // do-while condition reads after the await returns.
                        count++;
                    }
                };

                function.ExceptionHandler = (ex) =>
                {
                    // The loop condition tests HasError first, so once this handler has marked the
                    // reply as failed, no further page is requested.
                    reply.SetError(ex.Message);

                };
                // The do-while condition runs after this await. Paging goes on only when there is
                // no error, the page was not empty, and the page had at least QueryRequestNum
                // rows. With QueryRequestNum 0 or below, the last test always passes, so only an
                // empty page or an error stops it.
                await function.Call();
            }
            while (reply.HasError == false && count > 0 && (count >= request.QueryRequestNum));
            
            return reply;
            

        }
        #endregion

        #region 场外互换产品资产查询
        /// <summary>
        /// Reads the account's asset figures in one call. Every row gets its FundAccount from the
        /// request, because that field is copied from the request, not read from the answer.
        /// </summary>
        public async Task<Reply<OTCSwapAssetQryResponse>> OTCSwapAssetQry(OTCSwapAssetQryRequest request)
        {
            var reply = new Reply<OTCSwapAssetQryResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621763;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
            };

            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Result;
                // Asset query is not paged. It makes one call and reads every row returned.
                while (!unpacker.IsEOF)
                {
                    // current_balance, enable_balance, hold_income_float, settlement_balance and
                    // income_balance are all read as doubles straight from the answer. None of
                    // them is computed here.
                    var response = new OTCSwapAssetQryResponse()
                    {
                        FundAccount = request.FundAccount,
                        CurrentBalance = unpacker.GetDouble("current_balance"),
                        EnableBalance = unpacker.GetDouble("enable_balance"),
                        HoldIncomeFloat = unpacker.GetDouble("hold_income_float"),
                        SettlementBalance = unpacker.GetDouble("settlement_balance"),
                        IncomeBalance = unpacker.GetDouble("income_balance"),
                    };

                    result.Add(response);
                    unpacker.Next();

                }
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换挂钩标的代码查询
        /// <summary>
        /// Lists underlying codes that match OptUnderlyCode, OptUnderlyType and EnOptExchangeType,
        /// carrying position_str forward across pages.
        /// </summary>
        public async Task<Reply<OTCSwapUnderlyCodeQryResponse>> OTCSwapUnderlyCodeQry(OTCSwapUnderlyCodeQryRequest request)
        {
            var reply = new Reply<OTCSwapUnderlyCodeQryResponse>();

            // Same paging scheme as the balance history: full pages of QueryRequestNum rows lead
            // to another call from the last position string.
            int count = request.QueryRequestNum;
            string positionStr = "";
            do
            {
                count = 0;
                var function = new UfxFunction(this.t2);
                function.FunctionNo = 5621701;
                function.PackerHandler = (packer) =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("opt_underly_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("opt_underly_type", T2PackerFieldType.Char, 16000000, 4);
                    // The exchange filter is sent as the String field en_opt_exchange_type, while
                    // each answer row reports a single opt_exchange_type char.
                    packer.AddField("en_opt_exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.Long, 16000000, 4);

                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.OptUnderlyCode);
                    packer.AddValue(request.OptUnderlyType);
                    packer.AddValue(request.EnOptExchangeType);
                    // positionStr goes in second to last, matching the declared order in which
                    // position_str comes just before query_request_num.
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                };

                function.UnPackerHandler = (unpacker) =>
                {
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each row's OptUnderlyType is read as a char, the same shape as the
                        // opt_underly_type filter declared in the request.
                        var response = new OTCSwapUnderlyCodeQryResponse()
                        {
                            OptExchangeType = unpacker.GetChar("opt_exchange_type"),
                            OptUnderlyCode = unpacker.GetStr("opt_underly_code"),
                            OptUnderlyName = unpacker.GetStr("opt_underly_name"),
                            OptUnderlyStatus = unpacker.GetChar("opt_underly_status"),
                            OptUnderlyType = unpacker.GetChar("opt_underly_type"),
                            PositionStr = unpacker.GetStr("position_str"),
                        };

                        // The resume position comes from the last underlying read on this page.
                        positionStr = response.PositionStr;

                        result.Add(response);
                        unpacker.Next();
                        count++;
                    }
                };

                function.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);

                };
                // The stop rule is the same as in the history loop: an error, an empty page, or a
                // page shorter than QueryRequestNum.
                await function.Call();
            }
            while (reply.HasError == false && count > 0 && (count >= request.QueryRequestNum));

            return reply;


        }
        #endregion

        #region 场外互换报价申请
        /// <summary>
        /// Requests a quote on one underlying. It sends the exchange type and code, occur_balance
        /// and occur_amount, equity_position and a begin and end date. The answer's init_date,
        /// serial_no and optquote_no identify the new quote.
        /// </summary>
        public async Task<Reply<OTCSwapAskPriceApplyResponse>> OTCSwapAskPriceApply(OTCSwapAskPriceApplyRequest request)
        {
            var reply = new Reply<OTCSwapAskPriceApplyResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621898;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("opt_exchange_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("opt_underly_code", T2PackerFieldType.String, 16000000, 4);
                // Both amount fields are declared as Double here, so the values given for
                // OccurBalance and OccurAmount must suit a floating-point field.
                packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("occur_amount", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("equity_position", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("begin_date", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("end_date", T2PackerFieldType.Long, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.OptExchangeType);
                packer.AddValue(request.OptUnderlyCode);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.OccurAmount);
                packer.AddValue(request.EquityPosition);
                packer.AddValue(request.BeginDate);
                packer.AddValue(request.EndDate);                
            };

            function.UnPackerHandler = (unpacker) =>
            {
                // Both identifiers and the error pair come from the same single answer row. The
                // cursor is never advanced.
                var result = reply.Response;
                result.InitDate = unpacker.GetInt("init_date");
                result.SerialNo = unpacker.GetInt("serial_no");
                result.OptquoteNo = unpacker.GetStr("optquote_no");
                // Here error_no is read as an integer, while login, password change and quote
                // withdrawal read it as a string. Each response type fixes the type it expects.
                result.ErrorNo = unpacker.GetInt("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换报价查询
        /// <summary>
        /// Lists quotes filtered by BeginDate, EndDate and OptUnderlyCode, following position_str
        /// from page to page until a short page.
        /// </summary>
        public async Task<Reply<OTCSwapAskPriceQryResponse>> OTCSwapAskPriceQry(OTCSwapAskPriceQryRequest request)
        {
            var reply = new Reply<OTCSwapAskPriceQryResponse>();

            // Quote query pages the same way. It keeps calling while each page returns at least
            // QueryRequestNum rows.
            int count = request.QueryRequestNum;
            string positionStr = "";
            do
            {
                count = 0;
                var function = new UfxFunction(this.t2);
                function.FunctionNo = 5623211;
                function.PackerHandler = (packer) =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("opt_underly_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.Long, 16000000, 4);

                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.OptUnderlyCode);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                };

                function.UnPackerHandler = (unpacker) =>
                {
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each row carries both the occur_ and business_ balance and amount, the
                        // quote's dates and ratios, and its identifiers. InitDate, SerialNo and
                        // OptquoteNo together are the three values OTCSwapAskPriceWithdraw packs
                        // to name a quote.
                        var response = new OTCSwapAskPriceQryResponse()
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            SerialNo = unpacker.GetInt("serial_no"),
                            CurrTime = unpacker.GetInt("curr_time"),
                            OptquoteNo = unpacker.GetStr("optquote_no"),
                            OptquoteStatus = unpacker.GetChar("optquote_status"),
                            OptExchangeType = unpacker.GetChar("opt_exchange_type"),
                            OptUnderlyCode = unpacker.GetStr("opt_underly_code"),
                            OptUnderlyName = unpacker.GetStr("opt_underly_name"),
                            EquityPosition = unpacker.GetChar("equity_position"),
                            OccurBalance = unpacker.GetDouble("occur_balance"),
                            BusinessBalance = unpacker.GetDouble("business_balance"),
                            OccurAmount = unpacker.GetDouble("occur_amount"),
                            BusinessAmount = unpacker.GetDouble("business_amount"),
                            BeginDate = unpacker.GetInt("begin_date"),
                            EndDate = unpacker.GetInt("end_date"),
                            FixedRatio = unpacker.GetDouble("fixed_ratio"),
                            InitMarginRatio = unpacker.GetDouble("init_margin_ratio"),
                            ValidDate = unpacker.GetInt("valid_date"),
                            PositionStr = unpacker.GetStr("position_str"),

                        };

                        // The last quote row's position string is where the next page starts.
                        positionStr = response.PositionStr;

                        result.Add(response);
                        unpacker.Next();
                        count++;
                    }
                };

                function.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);

                };
                // The await sits inside the loop, so pages are fetched one after another, never in
                // parallel. The next request cannot be built until this page's position string is
                // known.
                await function.Call();
            }
            while (reply.HasError == false && count > 0 && (count >= request.QueryRequestNum));

            return reply;


        }
        #endregion

        #region 场外互换撤报价
        /// <summary>
        /// Withdraws a quote. The answer holds only the error pair, which is read as strings here.
        /// </summary>
        public async Task<Reply<OTCSwapAskPriceWithdrawResponse>> OTCSwapAskPriceWithdraw(OTCSwapAskPriceWithdrawRequest request)
        {
            var reply = new Reply<OTCSwapAskPriceWithdrawResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621896;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                // init_date is declared as a String field in this request, though the answers read
                // it with GetInt. The value in request.InitDate must suit a string field.
                packer.AddField("init_date", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("serial_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("optquote_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                // init_date, serial_no and optquote_no together name the quote to withdraw. They
                // are the values the quote apply or quote query returned.
                packer.AddValue(request.InitDate);
                packer.AddValue(request.SerialNo);
                packer.AddValue(request.OptquoteNo);
            };

            function.UnPackerHandler = (unpacker) =>
            {
                // result is the Response object the reply already holds. The method never replaces
                // it and only sets its two fields.
                var result = reply.Response;
                result.ErrorNo = unpacker.GetStr("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换转成交确认
        /// <summary>
        /// Turns a quote into a deal. Unlike quote withdrawal, the request names the quote by
        /// optquote_no alone, without init_date or serial_no.
        /// </summary>
        public async Task<Reply<OTCSwapTurnToDealSignResponse>> OTCSwapTurnToDealSign(OTCSwapTurnToDealSignRequest request)
        {
            var reply = new Reply<OTCSwapTurnToDealSignResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621895;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("bank_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("bank_account_name", T2PackerFieldType.String, 16000000, 4);
                // Turning a quote into a deal takes the quote number from a quote apply or quote
                // query, together with the bank account that settles it.
                packer.AddField("optquote_no", T2PackerFieldType.String, 16000000, 4);
                // Eleven values in declared order. BankAccount and BankAccountName come before
                // OptquoteNo, as bank_account and bank_account_name were declared before
                // optquote_no.
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.BankAccount);
                packer.AddValue(request.BankAccountName);
                packer.AddValue(request.OptquoteNo);
            };

            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Response;
                // init_date, serial_no and allot_no are read alongside the contract number, all
                // from the single answer row.
                result.InitDate = unpacker.GetInt("init_date");
                result.SerialNo = unpacker.GetInt("serial_no");
                result.AllotNo = unpacker.GetStr("allot_no");
                // confirm_archive_no and allot_no returned here identify the contract in later
                // stop applications and in trade and contract queries.
                result.ConfirmArchiveNo = unpacker.GetStr("confirm_archive_no");
                result.ErrorNo = unpacker.GetInt("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion
        #region 场外互换直接签署
        public async Task<Reply<OTCSwapContractSignResponse>> OTCSwapContractSign(OTCSwapContractSignRequest request)
        {
            var reply = new Reply<OTCSwapContractSignResponse>();
            var function = new UfxFunction(this.t2);

            // Direct signing sends the full contract terms itself instead of referring to a quote
            // number.
            function.FunctionNo = 5621894;
            // The fields are the quote apply's terms with two additions: fixed_ratio is declared
            // just before equity_position, and the bank account pair is declared at the end.
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("opt_exchange_type", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("opt_underly_code", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("occur_amount", T2PackerFieldType.Double, 16000000, 4);
                packer.AddField("fixed_ratio", T2PackerFieldType.Double, 16000000, 4);
                // equity_position is declared as Char here but as String in the quote apply
                // request. Each request matches its own service's field type.
                packer.AddField("equity_position", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("begin_date", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("end_date", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("bank_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("bank_account_name", T2PackerFieldType.String, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.OptExchangeType);
                packer.AddValue(request.OptUnderlyCode);
                packer.AddValue(request.OccurBalance);
                packer.AddValue(request.OccurAmount);
                packer.AddValue(request.FixedRatio);
                packer.AddValue(request.EquityPosition);
                packer.AddValue(request.BeginDate);
                packer.AddValue(request.EndDate);
                packer.AddValue(request.BankAccount);
                packer.AddValue(request.BankAccountName);
            };

            // The answer has the same shape as the turn-to-deal answer: date, serial number,
            // allot_no, confirm_archive_no and the error pair.
            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Response;
                result.InitDate = unpacker.GetInt("init_date");
                result.SerialNo = unpacker.GetInt("serial_no");
                result.AllotNo = unpacker.GetStr("allot_no");
                result.ConfirmArchiveNo = unpacker.GetStr("confirm_archive_no");
                result.ErrorNo = unpacker.GetInt("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换合约终止申请
        /// <summary>
        /// Files a termination application for a contract. The answer gives init_date, serial_no
        /// and allot_no plus the error pair, but no confirm_archive_no, unlike the two signing
        /// calls.
        /// </summary>
        public async Task<Reply<OTCSwapContractStopApplyResponse>> OTCSwapContractStopApply(OTCSwapContractStopApplyRequest request)
        {
            var reply = new Reply<OTCSwapContractStopApplyResponse>();
            var function = new UfxFunction(this.t2);

            function.FunctionNo = 5621893;
            function.PackerHandler = (packer) =>
            {
                packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                // The contract to terminate is named by swapcompact_no and confirm_archive_no, and
                // apply_amount gives how much of it to terminate.
                packer.AddField("swapcompact_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("confirm_archive_no", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("apply_amount", T2PackerFieldType.Double, 16000000, 4);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.PasswordType);
                packer.AddValue(request.SwapcompactNo);
                packer.AddValue(request.ConfirmArchiveNo);
                // ApplyAmount is the last value, matching apply_amount as the last declared field,
                // and it is declared as a Double.
                packer.AddValue(request.ApplyAmount);
                
            };

            function.UnPackerHandler = (unpacker) =>
            {
                var result = reply.Response;
                result.InitDate = unpacker.GetInt("init_date");
                result.SerialNo = unpacker.GetInt("serial_no");
                // allot_no is read as a string here, the same way the deposit, withdrawal and
                // signing answers read it.
                result.AllotNo = unpacker.GetStr("allot_no");                
                result.ErrorNo = unpacker.GetInt("error_no");
                result.ErrorInfo = unpacker.GetStr("error_info");
            };

            function.ExceptionHandler = (ex) =>
            {
                reply.SetError(ex.Message);

            };
            await function.Call();

            return reply;
        }
        #endregion

        #region 场外互换成交查询
        /// <summary>
        /// Lists trades filtered by swapcompact_no, confirm_archive_no and a date range, collecting
        /// every page into reply.Result.
        /// </summary>
        public async Task<Reply<OTCSwapEtrustQryResponse>> OTCSwapEtrustQry(OTCSwapEtrustQryRequest request)
        {
            var reply = new Reply<OTCSwapEtrustQryResponse>();

            // Trade query pages the same way as the other queries. Filters stay the same on every
            // page, and only position_str moves forward.
            int count = request.QueryRequestNum;
            string positionStr = "";
            do
            {
                count = 0;
                var function = new UfxFunction(this.t2);
                function.FunctionNo = 5623210;
                function.PackerHandler = (packer) =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("swapcompact_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("confirm_archive_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("begin_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.Long, 16000000, 4);

                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.SwapcompactNo);
                    packer.AddValue(request.ConfirmArchiveNo);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                };

                function.UnPackerHandler = (unpacker) =>
                {
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // equity_position is read with GetStr here, while the quote and contract
                        // queries read it with GetChar. business_flag comes back as an integer.
                        // Each response class's property types have to match these calls.
                        var response = new OTCSwapEtrustQryResponse()
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            SerialNo = unpacker.GetInt("serial_no"),
                            AllotNo = unpacker.GetStr("allot_no"),
                            SwapcompactNo = unpacker.GetStr("swapcompact_no"),
                            ConfirmArchiveNo = unpacker.GetStr("confirm_archive_no"),
                            BusinessFlag = unpacker.GetInt("business_flag"),
                            EquityPosition = unpacker.GetStr("equity_position"),
                            OptorderStatus = unpacker.GetStr("optorder_status"),
                            OptExchangeType = unpacker.GetChar("opt_exchange_type"),
                            OptUnderlyCode = unpacker.GetStr("opt_underly_code"),
                            OptUnderlyName = unpacker.GetStr("opt_underly_name"),
                            PositionStr = unpacker.GetStr("position_str"),

                        };

                        // Keep the last trade row's position string for the next page request.
                        positionStr = response.PositionStr;

                        result.Add(response);
                        unpacker.Next();
                        count++;
                    }
                };

                function.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);

                };
                // Each page is appended after the previous one, so reply.Result keeps the rows in
                // the order the pages arrived.
                await function.Call();
            }
            while (reply.HasError == false && count > 0 && (count >= request.QueryRequestNum));

            return reply;


        }
        #endregion

        #region 场外互换合约查询
        /// <summary>
        /// Lists contracts. Besides the paging fields, it filters by swapcompact_no,
        /// confirm_archive_no, opt_exchange_type, opt_underly_code and a status string.
        /// </summary>
        public async Task<Reply<OTCSwapContractQryResponse>> OTCSwapContractQry(OTCSwapContractQryRequest request)
        {
            var reply = new Reply<OTCSwapContractQryResponse>();

            // Contract query pages in the same way, and all pages are gathered into reply.Result.
            int count = request.QueryRequestNum;
            string positionStr = "";
            do
            {
                count = 0;
                var function = new UfxFunction(this.t2);
                function.FunctionNo = 5623209;
                function.PackerHandler = (packer) =>
                {
                    packer.AddField("op_branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Long, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("swapcompact_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("confirm_archive_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("opt_exchange_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("opt_underly_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("en_swapcompact_status", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.Long, 16000000, 4);

                    packer.AddValue(request.OpBranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.SwapcompactNo);
                    packer.AddValue(request.ConfirmArchiveNo);
                    packer.AddValue(request.OptExchangeType);
                    packer.AddValue(request.OptUnderlyCode);
                    // en_swapcompact_status is a string filter and can list several contract
                    // statuses, while each answer row carries one status as a char.
                    packer.AddValue(request.EnSwapcompactStatus);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                };

                function.UnPackerHandler = (unpacker) =>
                {
                    var result = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        // Each row takes its own client_id and fund_account from the answer,
                        // unlike the asset query, which copies FundAccount from the request.
                        // Dates, terms and day counts are read as integers, and balances, amounts,
                        // prices, rates and ratios as doubles.
                        var response = new OTCSwapContractQryResponse()
                        {
                            ClientId = unpacker.GetStr("client_id"),
                            FundAccount = unpacker.GetStr("fund_account"),
                            ClientName = unpacker.GetStr("client_name"),
                            ProductName = unpacker.GetStr("product_name"),
                            BankAccount = unpacker.GetStr("bank_account"),
                            BankAccountName = unpacker.GetStr("bank_account_name"),
                            SwapcompactNo = unpacker.GetStr("swapcompact_no"),
                            ConfirmArchiveNo = unpacker.GetStr("confirm_archive_no"),
                            SwapcompactStatus = unpacker.GetChar("swapcompact_status"),
                            OptExchangeType = unpacker.GetChar("opt_exchange_type"),
                            OptUnderlyCode = unpacker.GetStr("opt_underly_code"),
                            OptUnderlyName = unpacker.GetStr("opt_underly_name"),
                            BeginDate = unpacker.GetInt("begin_date"),
                            EndDate = unpacker.GetInt("end_date"),
                            SettleDate = unpacker.GetInt("settle_date"),
                            OptTerm = unpacker.GetInt("opt_term"),
                            FixedInterestMode = unpacker.GetChar("fixed_interest_mode"),
                            EquityIncomeMode = unpacker.GetChar("equity_income_mode"),
                            EquityPosition = unpacker.GetChar("equity_position"),                            
                            BeginPrice = unpacker.GetDouble("begin_price"),
                            CompactBalance = unpacker.GetDouble("compact_balance"),
                            CompactAmount = unpacker.GetDouble("compact_amount"),
                            EndCompactAmount = unpacker.GetDouble("end_compact_amount"),
                            EndCompactBalance = unpacker.GetDouble("end_compact_balance"),
                            CompavailBalance = unpacker.GetDouble("compavail_balance"),
                            CompavailAmount = unpacker.GetDouble("compavail_amount"),
                            InterestPeriod = unpacker.GetInt("interest_period"),
                            YearDays = unpacker.GetInt("year_days"),
                            ReferenceRatio = unpacker.GetDouble("reference_ratio"),
                            BeginfareRate = unpacker.GetDouble("beginfare_rate"),
                            EndfareRate = unpacker.GetDouble("endfare_rate"),
                            FixedInterestDirection = unpacker.GetStr("fixed_interest_direction"),
                            FixedInterestPaymode = unpacker.GetChar("fixed_interest_paymode"),
                            FixedRatio = unpacker.GetDouble("fixed_ratio"),
                            BailCheckFlag = unpacker.GetChar("bail_check_flag"),
                            InitMarginRatio = unpacker.GetDouble("init_margin_ratio"),
                            ChasingMarginRatio = unpacker.GetDouble("chasing_margin_ratio"),
                            EvenMarginRatio = unpacker.GetDouble("even_margin_ratio"),
                            ReffetchMarginRatio = unpacker.GetDouble("reffetch_margin_ratio"),
                            WarningMarginRatio = unpacker.GetDouble("warning_margin_ratio"),
                            ApplyRate = unpacker.GetDouble("apply_rate"),
                            OptclientDirection = unpacker.GetStr("optclient_direction"),
                            SettleOrgan = unpacker.GetStr("settle_organ"),
                            ExchangeMarket = unpacker.GetStr("exchange_market"),
                            OptSettleType = unpacker.GetChar("opt_settle_type"),
                            SettlementBalance = unpacker.GetDouble("settlement_balance"),
                            HoldIncomeFloat = unpacker.GetDouble("hold_income_float"),
                            PositionStr = unpacker.GetStr("position_str"),

                        };

                        // The last contract row's position string becomes the start point of the
                        // next page.
                        positionStr = response.PositionStr;

                        result.Add(response);
                        unpacker.Next();
                        count++;
                    }
                };

                function.ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);

                };
                await function.Call();
            }
            while (reply.HasError == false && count > 0 && (count >= request.QueryRequestNum));

            // reply.Result now holds the rows of every page read, in order, or the reply carries
            // the error that stopped the paging.
            return reply;


        }
        #endregion
    }
}
