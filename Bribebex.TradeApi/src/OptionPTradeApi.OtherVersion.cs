// Left out of the build: second copies of OptionPTradeApi members (moved out of their pieces); each
// member stands, in fuller form, in another piece. The bodies "from OptionPTradeApi.cs", ".2.cs" and
// ".8.cs" went through a Request or OptionQryEnAmountUfx form that no file holds, or packed another
// function number by name only; those members now call their T2 forms (LoginAsync, OptionEntrust, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi
    {
        // from OptionPTradeApi.CombExercise.cs
		// 分页查询组合持仓
        public async Task<Reply<OptionQryCombHoldResponse>> OptionQryCombHold(OptionQryCombHoldRequest request)
        {
            var reply = new Reply<OptionQryCombHoldResponse>();
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);
            var count = request.QueryRequestNum;
            var positionStr = "";
            // The loop keeps calling while the last reply filled a whole page (count equals
            // QueryRequestNum) and no error was recorded. A short page or an error ends it. count
            // starts at QueryRequestNum so the first call always runs. If QueryRequestNum is zero
            // or less, the condition stays true after any reply, so the loop ends only on error.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // 每次查询前，初始化查询数量
                count = 0;
                // Each pass builds a new UfxFunction and awaits it before the next pass. Rows from
                // every page are appended to the same reply.Result, so the caller gets one
                // combined list.
                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362875,
                    PackerHandler = packer => {
                        // Sender fields go first, then this method's field declarations, then
                        // packRequestSender. The AddValue calls below must supply values in
                        // exactly the order the fields were declared, because values are matched
                        // to fields by position and not by name.
                        this.packSender(packer);
                        packer.AddField(ChannelParams.S_OP_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(ChannelParams.S_OP_ENTRUST_WAY, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_OP_STATION, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.N_BRANCH_NO, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(ChannelParams.S_CLIENT_ID, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_FUND_ACCOUNT, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_PASSWORD, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.C_PASSWORD_TYPE, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_USER_TOKEN, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.C_ASSET_PROP, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(ChannelParams.S_STOCK_ACCOUNT, T2PackerFieldType.String, 16000000, 4);

                        // The fields below are specific to this query. Adding or removing one here
                        // needs a matching AddValue at the same position further down.
                        packer.AddField(ChannelParams.S_EXCHANGE_TYPE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_OPTION_COMBCODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_FIRST_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.S_SECOND_OPTION_CODE, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(ChannelParams.N_OPTION_COMBINE_AMOUNT, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(ChannelParams.N_QUERY_REQUEST_NUM, T2PackerFieldType.Int, 16000000, 4);
                        this.packRequestSender(packer, request);

                        // BranchNo is sent twice, once as the operator branch and once as
                        // N_BRANCH_NO, to fill both declared fields.
                        packer.AddValue(request.BranchNo);           //[柜台内部使用]公司代码
                        packer.AddValue(request.OpEntrustWay);       //委托方式
                        packer.AddValue(request.OpStation);          //站点信息
                        packer.AddValue(request.BranchNo);           //法人代码
                        packer.AddValue(request.ClientId);           //客户号
                        packer.AddValue(request.FundAccount);        //资金账号
                        packer.AddValue(request.Password);           //密码
                        // The password type is always sent as '2' here, whatever the request
                        // holds.
                        packer.AddValue('2');                        //交易密码类型
                        packer.AddValue(request.UserToken);          //客户身份
                        packer.AddValue(request.AssetProp);          //资产属性
                        packer.AddValue(stockAccount);               //股东代码
                        packer.AddValue(request.ExchangeType);       //交易所代码
                        packer.AddValue(request.OptionCombCode);     //组合合约代码
                        packer.AddValue(request.FirstOptionCode);    //前权利合约代码
                        packer.AddValue(request.SecondOptionCode);   //后权利合约代码
                        // Zero is sent for the combine amount on every call, never a value from
                        // the request.
                        packer.AddValue(0);                          //数量，输入为0即全部
                        packer.AddValue(request.QueryRequestNum);    //查询行数
                    },
                    UnPackerHandler = unpacker => {
                        // Reads rows until the unpacker reaches its end. An empty reply adds
                        // nothing and leaves count at zero, which ends the outer loop.
                        while (!unpacker.IsEOF)
                        {
                            var option = new OptionQryCombHoldResponse();
                            // Every read gives a default, so a missing column yields an empty
                            // string, '0' or 0 instead of failing the row.
                            option.ExchangeType = unpacker.GetStr(ChannelParams.S_EXCHANGE_TYPE, "");
                            option.OptCombId = unpacker.GetStr(ChannelParams.S_OPTION_COMBID, "");
                            option.FirstOptionCode = unpacker.GetStr(ChannelParams.S_FIRST_OPTION_CODE, "");
                            option.FirstOptionName = unpacker.GetStr(ChannelParams.S_FIRST_OPTION_NAME, "");
                            option.FirstOptionType = unpacker.GetChar(ChannelParams.S_FIRST_OPTION_TYPE, '0');
                            option.FirstOptholdType = unpacker.GetChar(ChannelParams.S_FIRST_OPTHOLD_TYPE, '0');
                            option.FirstOptAmount = unpacker.GetInt(ChannelParams.N_FIRST_OPT_AMOUNT, 0);
                            option.SecondOptionCode = unpacker.GetStr(ChannelParams.S_SECOND_OPTION_CODE, "");
                            option.SecondOptionName = unpacker.GetStr(ChannelParams.S_SECOND_OPTION_NAME, "");
                            option.SecondOptionType = unpacker.GetChar(ChannelParams.S_SECOND_OPTION_TYPE, '0');
                            option.SecondOptholdType = unpacker.GetChar(ChannelParams.S_SECOND_OPTHOLD_TYPE, '0');
                            option.SecondOptAmount = unpacker.GetInt(ChannelParams.N_SECOND_OPT_AMOUNT, 0);
                            option.OptCombCode = unpacker.GetStr(ChannelParams.S_OPTION_COMBCODE, "");
                            option.OptCombName = unpacker.GetStr(ChannelParams.S_OPTION_COMBNAME, "");
                            option.EnableAmount = unpacker.GetInt(ChannelParams.N_ENABLE_AMOUNT, 0);
                            option.RealCombAmount = unpacker.GetInt(ChannelParams.N_REAL_COMB_AMOUNT, 0);
                            option.RealSplitAmount = unpacker.GetInt(ChannelParams.N_REAL_SPLIT_AMOUNT, 0);
                            option.EntrustSplitAmount = unpacker.GetInt(ChannelParams.N_ENTRUST_SPLIT_AMOUNT, 0);
                            option.CombBailBalance = unpacker.GetDouble(ChannelParams.N_COMB_BAIL_BALANCE, 0);
                            option.ComponentCount = unpacker.GetInt(ChannelParams.N_COMPONENY_COUNT, 0);
                            // Only the position string of the last row read survives each page. It
                            // is kept in a local variable and is not put into the request.
                            positionStr = unpacker.GetStr(ChannelParams.S_POSITION_STR, "");
                            reply.Result.Add(option);
                            // 每循环一次就移动1行
                            // 每循环一次就+1
                            unpacker.Next(); count++;
                        }
                    },
                    ExceptionHandler = ex => {
                        // A failed call records the error on the reply, which stops the outer
                        // loop. Rows gathered from earlier pages stay in Result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The reply comes back whether or not an error was set. Callers must check HasError
            // before trusting Result.
            return reply;
        }

        // from OptionPTradeApi.CapitalTransfer.cs
        /// <summary>
        /// 期权组合行权业务
        /// 组合行权查询
        /// </summary>
        /// <param name="request">委托请求</param>
        /// <returns></returns>
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> OptionQryCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            var reply = new Reply<OptionQryCombExerciseFlowResponse>();
            // The stock account is resolved once, so every page of the query is sent with the same
            // account.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);
            int count = request.QueryRequestNum;
            // An empty position string requests the first page. After each call it holds the
            // cursor taken from the last row received.
            string positionStr = "";
            do
            {
                // The counter is reset before each call so the loop condition sees only the rows
                // of the latest page.
                count = 0;
                // Each page needs its own function object. The packer reads positionStr when the
                // request is packed, so it picks up the cursor left by the previous page.
                var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362877,
                    PackerHandler = packer =>
                    {
                        this.packSender(packer);
                        packer.AddField("mobile_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);

                        // The values below are matched to the fields above by position, so their
                        // order must follow the declarations, including the repeated branch
                        // number.
                        this.packRequestSender(packer, request);

                        //往账务扩展参数列表添加自定义参数
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // This sends a fixed password type, not one taken from the request.
                        packer.AddValue('2'); //password_type
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(stockAccount);
                        packer.AddValue(positionStr);
                        // Page size is sent unchanged on every call. The loop below compares each
                        // page's row count against it.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var info = new OptionQryCombExerciseFlowResponse();

                            // These reads pass no default, unlike the capital query.
                            info.InitDate = unpacker.GetInt("init_date");           // 委托日期
                            info.EntrustNo = unpacker.GetStr("entrust_no");         // 合同编号
                            info.EntrustTime = unpacker.GetInt("entrust_time");     // 委托时间
                            info.EntrustStatus = unpacker.GetChar("entrust_status");// 委托状态
                            info.EntrustProp = unpacker.GetStr("entrust_prop");// 操作类型
                            
                            info.FirstOptionCode = unpacker.GetStr("first_option_code");    //第一腿期权合约代码
                            info.FirstOptionName = unpacker.GetStr("first_option_name");    //第一腿期权合约名称
                            info.FirstOptionType = unpacker.GetChar("first_option_type");    //第一腿认购认沽标识
                            info.FirstOptAmount = unpacker.GetInt("first_opt_amount");    //第一腿行权数量
                            info.SecondOptionCode = unpacker.GetStr("second_option_code");    //第二腿期权合约代码
                            info.SecondOptionName = unpacker.GetStr("second_option_name");    //第二腿期权合约名称
                            info.SecondOptionType = unpacker.GetChar("second_option_type");    //第二腿认购认沽标识
                            info.SecondOptAmount = unpacker.GetInt("second_opt_amount");    //第二腿行权数量
                            info.EntrustAmount = unpacker.GetInt("entrust_amount");   // 委托数量
                            info.BusinessAmount = unpacker.GetInt("business_amount"); // 成交数量
                            info.ExchangeType = unpacker.GetStr("exchange_type");    // 交易市场
                            info.CancelInfo = unpacker.GetStr("cancel_info");    // 委托废单原因
                            // This is overwritten on every row, so only the last row's position
                            // string survives as the cursor for the next page.
                            positionStr = unpacker.GetStr("position_str"); // 定位串

                            // Rows from all pages accumulate in one result list, in the order
                            // received.
                            reply.Result.Add(info);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                };

                // If a call fails, its error is set on the reply and ends the loop. Rows from
                // earlier pages stay in the result.
                await function.Call();
            } while (!reply.HasError && count > 0 && count >= request.QueryRequestNum);
            return reply;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>修改密码响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            #region 组包
            // Fields added with a name only carry no value from the request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("trade_password");
                packer.AddField("trade_password_new");
            };
            #endregion

            // Every query below follows the same pattern: a packer callback lists the fields,
            // UfxFunction binds it to a function number on SysNodeId, and the awaited Call returns
            // the reply.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 363116,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.Call();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 期权组合备案报单
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request)
        {
            #region 组包
            // The leg fields come in numbered pairs, 1 and 2. This layout carries at most two
            // legs, and legscount is packed alongside them.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("reason_desc");
                packer.AddField("exchange_type");
                packer.AddField("combination_code");
                packer.AddField("trans_code");
                packer.AddField("m_date");
                packer.AddField("legscount");
                packer.AddField("stock_code_1");
                packer.AddField("dir_1");
                packer.AddField("oc_1");
                packer.AddField("unit_no_1");
                packer.AddField("stock_code_2");
                packer.AddField("dir_2");
                packer.AddField("oc_2");
                packer.AddField("unit_no_2");
                packer.AddField("mobile_id");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361127,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.Call();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 期权组合备案弃权
        /// </summary>
        /// <param name="request">弃权请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionCombExerciseResponse>> OptionCombExercise(OptionCombExerciseRequest request)
        {
            #region 组包
            // As in OptionCombEntrust, the legs use numbered fields and at most two are carried;
            // exe_amount takes the place of oc and unit_no.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("exchange_type");
                packer.AddField("m_date");
                packer.AddField("combination_code");
                packer.AddField("trans_code");
                packer.AddField("legscount");
                packer.AddField("stock_code_1");
                packer.AddField("dir_1");
                packer.AddField("exe_amount_1");
                packer.AddField("stock_code_2");
                packer.AddField("dir_2");
                packer.AddField("exe_amount_2");
                packer.AddField("reason_desc");
                packer.AddField("mobile_id");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361130,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.Call();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 期权组合证券备案弃权--报单
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionCombExerciseCodeEnterResponse>> OptionCombExerciseCodeEnter(OptionCombExerciseCodeEnterRequest request)
        {
            #region 组包
            // None of these fields take a value from request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("exchange_type");
                packer.AddField("stock_code");
                packer.AddField("combination_code");
                packer.AddField("reason_desc");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361132,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.Call();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 场外前端资金划拨委托
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>资金划拨响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            #region 组包
            // client_id is packed without a value, while the business numbers, amount and
            // descriptions come from request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("business_no", request.BusinessNo);
                packer.AddField("client_id");
                packer.AddField("translevel1ser_id", request.TranslevelserId);
                packer.AddField("business_no1", request.BusinessNo1);
                packer.AddField("business_amount", request.BusinessAmount);
                packer.AddField("desc1", request.Desc1);
                packer.AddField("desc2", request.Desc2);
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361136,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.Call();
            return success;
        }

        // from OptionPTradeApi.OptionWithdraw.cs
        public async Task<Reply<OptionQryEntrustResponse>> OptionQryEntrust(OptionQryEntrustRequest request)
        {
            Reply<OptionQryEntrustResponse> reply = new Reply<OptionQryEntrustResponse>();

            char pageFlag = '1';

            int count = request.QueryRequestNum;
            // Paging stops on the first error, when the gateway returns a page flag other than
            // '1', or when a page comes back with fewer rows than requested. Seeding count with
            // QueryRequestNum makes the first call always run. For example, with 50 rows
            // requested, a page of 50 rows triggers another call and a page of 30 ends the loop.
            while (!reply.HasError && ('1' == pageFlag && count >= request.QueryRequestNum))
            {
                // The count is reset before each call because the unpacker closure increments it
                // once per row of the current page only.
                count = 0;
                UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362856,
                    PackerHandler = (packer) =>
                    {
                        // This query packs the network header through PackNet instead of the
                        // sender helpers used by the entry and cancel calls.
                        this.PackNet(packer);
                        packer.AddField("gddm", T2PackerFieldType.VARCHAR, 16000000, 4);
                        packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("ip", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("fundid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("opsource", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("information", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("cxlbz", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zqdm", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zqlx", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("ssbankid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("clientid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("clientmac", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("cpzh", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zcdyh", T2PackerFieldType.CHAR, 16000000, 4);

                        // The values below are positional and must follow the field order declared
                        // above.
                        packer.AddValue(request.BranchNo);
                        // The entrust way is cast to int because the gateway field expects a
                        // numeric value.
                        packer.AddValue((int)request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The account category is sent as the numeric value of the option account
                        // type.
                        packer.AddValue((int)AccountType.OPTION);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The query date is sent twice, as both the start and the end of the
                        // range, so only that single day is queried.
                        packer.AddValue(request.QueryDate);
                        packer.AddValue(request.QueryDate);
                        // On the first call this is '1'. On later calls it carries the flag
                        // returned by the previous page.
                        packer.AddValue(pageFlag);
                        // The requested page size is also the threshold the loop compares the
                        // returned row count against.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.Position);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.CancelFlag);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.Status);
                        packer.AddValue(request.QueryOrderBy);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // The flag read here is captured by the loop condition and also sent back
                        // as the page flag on the next request, so the gateway's answer both
                        // drives and continues the paging.
                        pageFlag = unpacker.GetChar("cxbz'");
                        // Rows are gathered into a local list first and added to the response only
                        // after the whole page has been read.
                        List<OptionEntrustDetail> details = new List<OptionEntrustDetail>();
                        while (unpacker.HaveNextRow())
                        {
                            OptionEntrustDetail detail = new OptionEntrustDetail();
                            detail.InitDate = unpacker.GetInt("wtrq", 0);
                            // Each row read counts toward the page size check in the loop
                            // condition.
                            ++count;
                            // LastOptionCode is overwritten on every row across all pages, so
                            // after the loop it holds the option code of the very last row
                            // received.
                            reply.Response.LastOptionCode = detail.OptionCode = unpacker.GetStr("zqdm", "");
                            detail.OptionName = unpacker.GetStr("zqmc", "");
                            detail.EntrustBS = unpacker.GetStr("wtfx", "");
                            detail.EntrustOC = unpacker.GetStr("bkpc", "");
                            detail.EntrustAmount = unpacker.GetInt("wtsl", 0);
                            detail.BusinessAmount = unpacker.GetInt("cjsl", 0);
                            detail.EntrustPrice = unpacker.GetDecimal("wtjg", 0);
                            detail.EntrustDate = unpacker.GetInt("wtrq", 0);
                            detail.EntrustTime = unpacker.GetInt("wtsj", 0);
                            detail.BusinessPrice = unpacker.GetDecimal("cjjg", 0);
                            detail.BusinessBalance = unpacker.GetDecimal("cjje", 0);
                            detail.Property = unpacker.GetChar("wtnr", 0);
                            detail.EntrustStatus = unpacker.GetStr("wtzt", "");
                            detail.CancelFlag = unpacker.GetChar("zxzt", 0);
                            detail.Information = unpacker.GetStr("bz", "");
                            detail.SeatNo = unpacker.GetInt("bkpc", 0);
                            detail.EntrustNo = unpacker.Get10Len<int>("htxh", 0);
                            detail.ExchangeType = unpacker.GetStr("jys", "");
                            detail.CancelDate = unpacker.GetInt("comfirm_entrust_date", 0);
                            detail.CancelTime = unpacker.GetInt("comfirm_entrust_time", 0);
                            detail.Category = unpacker.GetChar("category", 0);
                            detail.Oc = unpacker.GetChar("oc", 0);
                            detail.Cp = unpacker.GetChar("cp", 0);
                            detail.Bs = unpacker.GetChar("bs", 0);

                            details.Add(detail);
                        }
                        // Rows are appended page by page, so EntrustDetails accumulates the whole
                        // day's list in gateway order rather than being replaced per page.
                        reply.Response.EntrustDetails.AddRange(details);

                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting the error here makes HasError true, which ends the paging loop
                        // after this call.
                        reply.SetError(ex.Message);
                    }
                };
                await function.Call();
            }
            return reply;
        }

        // from OptionPTradeApi.QryEntrustAsync.cs
        /// <summary>
        /// Cancels one option order, identified by entrust number and exchange type. Errors come
        /// back on the reply and are not thrown.
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> OptionWithdrawAsync(OptionWithdrawRequest request)
        {
            // The entrust number on the caller's request object is changed in place before
            // packing, so the caller sees the trimmed value after the call.
            request.EntrustNo = TrimEntrustNoSuffix(request.EntrustNo);

            var reply = new Reply<OptionWithdrawResponse>();
            // The await completes once Call finishes. The reply is filled only through the
            // handlers, so it must exist before the call.
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362011,
                PackerHandler = (packer) => 
                {
                    // The sender fields go in before the business fields, and packRequestSender
                    // goes in before the business values. The two calls must stay paired at the
                    // same position so every value lines up with its declared field.
                    packSender(packer);
                    packer.AddField(FieldNames.Get(15346), T2PackerFieldType.Int, 16000000, 4);   //branch_no
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.Char, 16000000, 4);   //op_entrust_way
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.Str, 16000000, 4);    //op_station
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.Int, 16000000, 4);    //flow_branch_no
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.Str, 16000000, 4);    //client_id
                    packer.AddField(FieldNames.Get(1032), T2PackerFieldType.Str, 16000000, 4);    //fund_account
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.Str, 16000000, 4);      //password
                    packer.AddField(FieldNames.Get(8010), T2PackerFieldType.Char, 16000000, 4);   //password_type
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.Str, 16000000, 4);     //user_token
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.Char, 16000000, 4);   //asset_prop
                    packer.AddField(FieldNames.Get(346), T2PackerFieldType.Str, 16000000, 4);     //entrust_no
                    packer.AddField(FieldNames.Get(1002), T2PackerFieldType.Str, 16000000, 4);    //exchange_type
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.Str, 16000000, 4);    //client_guid
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.Str, 16000000, 4);    //client_info
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.Str, 16000000, 4);    //client_ip
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.Str, 16000000, 4);    //client_mac

                    // From here the values must follow the field declarations one for one, in the
                    // same order and with matching types. Adding, removing or reordering a field
                    // means doing the same here.
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    // BranchNo is sent twice, once as branch_no and once as flow_branch_no. There
                    // is no separate flow branch on the request.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The password type is a fixed literal rather than a request field. Every call
                    // sends the same type regardless of the caller.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) => 
                {
                    reply.Response.EntrustNo = ReadErrorMessage(unpacker);
                },
                ExceptionHandler = (ex) =>
                {
                    // A transport or call failure is turned into an error on the reply rather than
                    // thrown, so callers must check the reply instead of catching.
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        // from OptionPTradeApi.OptionWithdraw.cs
        public async Task<Reply<OptionEntrustResponse>> OptionEntrust(OptionEntrustRequest request)
        {
            Reply<OptionEntrustResponse> reply = new Reply<OptionEntrustResponse>();

            UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362010,
                PackerHandler = (packer) =>
                {
                    // The sender header fields must be packed before the request's own fields so
                    // the gateway reads them first.
                    this.packSender(packer);

                    // Every field declared here is filled positionally by the AddValue calls
                    // below, so adding, removing or reordering a field requires the same change in
                    // the value list.
                    packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtfs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("czryh", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("thzfdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("fundid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("category", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opsource", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("bz", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("jylb", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zqdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("wtsl", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtjg", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("fsxh", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("wtjgb2", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("zqlx", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("gfzhgdh", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("transtocode", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientinfo", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientmac", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("cpzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zcdyh", T2PackerFieldType.VARCHAR, 16000000, 4);

                    // The request sender values are written before the values below, matching the
                    // order of the header fields declared above.
                    this.packRequestSender(packer, request);

                    // BranchNo is sent twice because two declared fields take the branch number.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The constant '2' fills the category field for this function and does not
                    // come from the request.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.OptionType);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);

                },
                UnPackerHandler = (unpacker) =>
                {
                    // The response object is filled in place on the reply that the method returns,
                    // so no assignment back to the reply is needed.
                    var res = reply.Response;
                    res.InitDate = unpacker.GetInt("wtrq", 0);
                    res.EntrustNo = this.ReadErrorMessage(unpacker);
                    res.ReportNo = unpacker.GetInt("bbxh", 0);
                    res.BatchNo = unpacker.GetInt("pch", 0);
                    res.EntrustTime = unpacker.GetInt("wtsj", 0);
                },
                ExceptionHandler = (ex) =>
                {
                    // Any failure during the call is recorded on the reply instead of thrown, so
                    // callers must check the reply for an error before using the response.
                    reply.SetError(ex.Message);
                }
            };


            // The reply is returned only after the call completes, so the unpacker or exception
            // handler has already run by then.
            await function.Call();

            return reply;

        }

        // from OptionPTradeApi.cs
        /// <summary>
        /// 撤单查询
        /// </summary>
        /// <param name="request">撤单查询请求</param>
        /// <returns>撤单查询应答任务，使用await</returns>
        public Task<Reply<OptionWithdrawResponse>> Withdraw(OptionWithdrawRequest request)
        {
            // Withdraw passes 50 as the extra argument to Request and uses the default packing
            // otherwise.
            return t2DataHandler.Request(request, packSender, packRequestSender, 50);
        }

        // from OptionPTradeApi.cs
        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="request">委托请求</param>
        /// <returns>委托应答任务，使用await</returns>
        public Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            OptionEntrustResponse response = null;
            // The response variable is assigned inside the callback, so it holds the last row
            // parsed; the numeric arguments and the 1 | 2 flag are passed through to Request as
            // they stand.
            return t2DataHandler.Request(request, packSender, packRequestSender, 0, 1 | 2, 1, 1, (item) => {
                response = new OptionEntrustResponse() {
                    InitDate = item.GetInt("init_date"),
                    BatchNo = item.GetInt("batch_no"),
                    ExchangeType = item.GetStr("exchange_type"),
                    FundAccount = item.GetStr("fund_account"),
                    OptionCode = item.GetStr("option_code"),
                    EntrustBS = item.GetChar("entrust_bs"),
                    EntrustOC = item.GetChar("entrust_oc"),
                    CoveredFlag = item.GetChar("covered_flag"),
                    EntrustAmount = item.GetInt("entrust_amount"),
                    EntrustStatus = item.GetChar("entrust_status"),
                    EntrustType = item.GetChar("entrust_type"),
                    BusinessAmount = item.GetInt("business_amount"),
                    BusinessBalance = item.GetDouble("business_balance"),
                    CancelInfo = item.GetStr("cancel_info"),
                    HashValue = item.GetStr("hash_value"),
                };
                // EntrustNo is first taken from ReadErrorMessage and then overwritten by
                // FormatEntrustNo, which also gets the exchange type; keep the two steps in this
                // order because the second takes the first one's result as input.
                response.EntrustNo = ReadErrorMessage(item);
                response.EntrustNo = FormatEntrustNo(response.EntrustNo, response.ExchangeType);
                // report_time and entrust_prop are read only when the column exists, since not
                // every reply carries them; other fields are read unconditionally.
                if (item.FindColIndex("report_time") >= 0)
                {
                    response.ReportTime = item.GetInt("report_time");
                }
                // A missing or zero report_time falls back to the local clock as HHmmss, e.g.
                // 14:05:09 gives 140509, so the field is never left at zero.
                if (response.ReportTime == 0)
                {
                    response.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }

                if (item.FindColIndex("entrust_prop") >= 0)
                {
                    response.EntrustProp = item.GetStr("entrust_prop");
                }
                // The price columns differ by mode: with IsXCMode set, the reply carries price and
                // trade_price instead of entrust_price and business_price, so both names must stay
                // in step with the server mode.
                response.EntrustPrice = UfxCallback.IsXCMode ? item.GetDouble("price") : item.GetDouble("entrust_price");
                response.BusinessPrice = UfxCallback.IsXCMode ? item.GetDouble("trade_price") : item.GetDouble("business_price");
            });
        }
        // from OptionPTradeApi.cs
        /// <summary>
        /// 银证转账
        /// </summary>
        /// <param name="request">银证转账请求</param>
        /// <returns>银证转账任务，使用await</returns>
        public Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            BankSecuTransferResponse response = null;
            // Same call shape as Entrust, with a callback that builds the transfer response; the
            // trailing 10600 is passed through to Request as it stands.
            return t2DataHandler.Request(request, packSender, packRequestSender, 0, 1 | 2, 1, 1, (item) => {
                response = new BankSecuTransferResponse() {
                    BankNo = item.GetStr("bank_no"),
                    Amount = item.GetDouble("amount"),
                    BankSerialNo = item.GetStr("bank_serial_no"),
                    SecuSerialNo = item.GetStr("secu_serial_no"),
                    BankAccount = item.GetStr("bank_account"),
                };
            }, 10600);
        }

        // from OptionPTradeApi.QryPosition.cs
        /// <summary>
        /// Asks the gateway for the amount that can be traded at the given price and side. The
        /// reply always holds exactly one result entry.
        /// </summary>
        public async Task<Reply<OptionQryEnAmountResponse>> OptionQryEnAmount(OptionQryEnAmountRequest request)
        {
            var reply = new Reply<OptionQryEnAmountResponse>();
            // The entry is created before the call so that the unpacker can fill Result[0] in
            // place. If no data is unpacked, the caller still gets this entry with its default
            // values.
            reply.Result.Add(new OptionQryEnAmountResponse());
            var ufx = new OptionQryEnAmountUfx(this.t2DataHandler, SysNodeId, new OptionQryEnAmountUfxRequest
            {
                FundAccount = request.FundAccount,
                StockCode = request.StockCode,
                MarketNo = request.MarketNo,
                OptionCode = request.OptionCode,
                OptionAccount = request.OptionAccount,
                HoldType = request.HoldType,
                InitDate = request.InitDate,
                StockAccount = request.StockAccount,
                EntrustPrice = request.EntrustPrice,
                EntrustBs = request.EntrustBs,
                UseUpAmount = request.UseUpAmount,
                PriceFloat = request.PriceFloat
            })
            {
                // Nothing is packed here. The request fields are handed to OptionQryEnAmountUfx
                // through its constructor.
                PackerHandler = packer =>
                {

                },
                UnPackerHandler = unpacker =>
                {
                    // Only the current row is read and there is no loop over the rest, so at most
                    // one row fills the single result.
                    var resp = reply.Result[0];
                    resp.FundAccount = unpacker.GetStr("fund_account");
                    resp.StockCode = unpacker.GetStr("stock_code");
                    resp.OptionCode = unpacker.GetStr("option_code");
                    resp.OptionAccount = unpacker.GetStr("option_account");
                    resp.HoldTypeName = unpacker.GetStr("hold_type_name");
                    resp.HoldType = unpacker.GetStr("hold_type");
                    resp.CoveredFlag = unpacker.GetStr("covered_flag");
                    resp.EnableBalance = unpacker.GetDouble("enable_balance");
                    resp.PreviewBalance = unpacker.GetDouble("preview_balance");
                    resp.PreviewFee = unpacker.GetDouble("preview_fee");
                    resp.EntrustAmount = unpacker.GetInt("entrust_amount");
                    resp.EntrustPrice = unpacker.GetDouble("entrust_price");
                    resp.HoldAmount = unpacker.GetInt("hold_amount");
                    resp.MarketValue = unpacker.GetDouble("market_value");
                    resp.PreviewAmount = unpacker.GetInt("preview_amount");
                    resp.CanOpenAmount = unpacker.GetInt("can_open_amount");
                    resp.PriceFloat = unpacker.GetInt("price_float");
                    resp.StockAccount = unpacker.GetStr("stock_account");
                },
                ExceptionHandler = e =>
                {
                    // The error is recorded on the reply and is not rethrown. Callers must check
                    // HasError, because Result[0] is still present when the call fails.
                    reply.SetError(e.Message);
                }
            };
            await ufx.Call();
            return reply;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询指派信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询指派响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign(OptionQryAssignRequest request)
        {
            #region 组包
            // The date and time fields are packed with names only; request is not read.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("m_date");         //主机日期
                packer.AddField("m_time");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362413,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询资金流水
        /// </summary>
        /// <param name="request">资金流水请求实体</param>
        /// <returns>资金流水响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlow(CapitalFlowQryRequest request)
        {
            #region 组包
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date");
                packer.AddField("fund_account");
                // money_type is fixed to "C" for every call, whatever the request holds.
                packer.AddField("money_type", "C");
                packer.AddField("deal_flag");
                packer.AddField("balance_flag");
                packer.AddField("position_str");
                packer.AddField("request_num");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 337321,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询资金流水
        /// </summary>
        /// <param name="request">资金流水请求实体</param>
        /// <returns>资金流水响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            #region 组包
            // This builds the same kind of reply as QueryOptionCapitalFlow, but it uses a
            // different function number and takes a date range instead of a single init_date.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("start_date");
                packer.AddField("end_date");
                packer.AddField("business_flag");
                packer.AddField("position_str");
                // request_num is fixed at "999" rows per call, so callers cannot ask for a larger
                // page through this method.
                packer.AddField("request_num", "999");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 333322,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 期权组合证券备案委托服务--报单
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            #region 组包
            // All three fields are packed by name only, so nothing from request reaches the
            // packet.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("reason_desc");
                packer.AddField("stock_code");
                packer.AddField("combination_code");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361126,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询期权组合备案委托信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合备案委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryCombEntrustFlowResponse>> QueryOpitonCombEntrustFlow(OptionQryCombEntrustFlowRequest request)
        {
            #region 组包
            // The starting entrust number is always "0", so each call begins from the first
            // record; paging can only move on through position_str.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("exchange_type", request.ExchangeType);            //交易市场
                packer.AddField("m_date", request.StartDate);           //备案日期,48302后必填
                // The fixed "0" is text, not the number zero.
                packer.AddField("locate_entrust_no", "0");      //开始委托序号
                packer.AddField("request_num", request.QueryRequestNum); //请求行数
                packer.AddField("position_str");            //定位串
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361128,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询期权组合持仓
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合持仓响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHold(OptionQryCombHoldRequest request)
        {
            #region 组包
            // mobile_id and position_str are both fixed at "0", so every call asks from the
            // beginning.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("exchange_type", request.ExchangeType);            //交易市场
                packer.AddField("trans_code", request.CombCode);
                packer.AddField("mobile_id", "0");
                packer.AddField("position_str", "0");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361129,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 查询期权组合弃权记录
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合弃权响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> QueryOpitonCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            #region 组包
            // request_num and position_str are sent without values, so the page size and starting
            // point are left to the counter.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("exchange_type", request.ExchangeType);            //交易市场
                packer.AddField("trans_code", request.ContractId);
                packer.AddField("m_date", request.StartDate);
                packer.AddField("request_num"); //请求行数
                packer.AddField("position_str"); //定位串
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361131,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.Counters.cs
        /// <summary>
        /// 场外前端查询客户资金
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询客户资金响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request)
        {
            #region 组包
            // The client and date fields are packed by name only.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("client_id");
                packer.AddField("m_date");
            };
            #endregion

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 361133,
                PackerHandler = packerHandler
            };

            var success = await ufxFunc.CallAsyncAwait();
            return success;
        }

        // from OptionPTradeApi.CombEntrust.cs: declares 19 fields for 48 values (the leg, price and stop fields are
        // missing from its field list), so the packer refuses it.
        /// <summary>
        /// 组合委托
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>回复</returns>
        public async Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request)
        {
            var reply = new Reply<OptionCombEntrustResponse>();

            // Resolved once from the exchange type and sent as the shareholder account field.
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);

            // The reply is created first so that the unpacker and the exception handler can write
            // into it. A call failure is recorded through SetError and returned, not thrown.
            await new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362403,

                PackerHandler = packer =>
                {
                    this.packSender(packer);

                    // Field declarations. Each AddValue below must follow the same order and count
                    // as these AddField calls, because values are matched to fields by position.
                    // Adding a field means adding its value at the matching place.
                    packer.AddField(FieldNames.Get(15346), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8010), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(15640), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(16576), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(16604), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(15704), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(16628), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(3536), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);

                    // Called between the field declarations and the values, so whatever it packs
                    // comes before the positional values below.
                    this.packRequestSender(packer, request);

                    // The first value matches the first declared field. BranchNo is sent twice
                    // because it fills two separate declared fields.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The password type is fixed here rather than taken from the request.
                    packer.AddValue('2'); // 交易密码类型 密码类别 0 资金密码 1 交易密码 2 通讯密码（卖断必须要输入卖断密码）除系统登录登出功能外，其他功能都不支持通讯密码
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp); // 资产属性  0: 期货账户 1: 证券账户
                    packer.AddValue(request.ExchangeType); // 交易所代码
                    packer.AddValue(stockAccount); // 股东账户
                    packer.AddValue(request.OptCombCode); // 组合策略代码 策略代码
                    packer.AddValue(request.OptCombId); // 组合代码 最大长度=16
                    packer.AddValue(request.FirstOptionCode); // 第一腿合约代码
                    packer.AddValue(request.FirstOptholdType); // 第一腿投机套保标志  0 投机 1 套保
                    packer.AddValue(request.FirstOptionType); // 第一腿持仓多空方向 0 Long 1 Short
                    packer.AddValue(request.FirstEntrustBS); // 第一腿买卖方向
                    packer.AddValue(request.FirstEntrustOC); // 第一腿开平方向
                    packer.AddValue(request.FirstCoveredFlag); // 第一腿备兑标志 0 备兑是 1 否 2 备兑转普通通知
                    packer.AddValue(request.FirstBeforeCompositionMode); // 第一腿头寸合成方式 1 先开仓 2 先平仓
                    packer.AddValue(request.FirstReservedArea); // 第一腿保留域
                    packer.AddValue(request.SecondOptionCode); // 第二腿合约代码
                    packer.AddValue(request.SecondOptholdType); // 第二腿投机套保标志 0投机  1 套保
                    packer.AddValue(request.SecondOptionType); // 第二腿持仓多空方向 0 Long 1 Short
                    packer.AddValue(request.SecondEntrustBS); // 第二腿买卖方向
                    packer.AddValue(request.SecondEntrustOC); // 第二腿开平方向
                    packer.AddValue(request.SecondCoveredFlag); // 第二腿备兑标志 0 备兑是 1 否 2 备兑转普通通知
                    packer.AddValue(request.SecondBeforeCompositionMode); // 第二腿头寸合成方式 1 先开仓 2 先平仓
                    packer.AddValue(request.SecondReservedArea); // 第二腿保留域
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPriceType); // 委托价格类型 0 限价(默认) 1 对手方 3 最优五档即时成交剩余撤销 4 排队价（期权支持）5 围标
                    packer.AddValue(request.EntrustPriceLowerLimit); // 委托限价下限 最大长度=30
                    packer.AddValue(request.EntrustPriceUpperLimit); // 委托限价上限 最大长度=30
                    packer.AddValue(request.StopProfitPrice); // 止盈价格 最大长度=30
                    packer.AddValue(request.StopLossPrice); // 止损价格 最大长度=30
                    packer.AddValue(request.StopPriceType); // 止盈止损价格类型 1 最新价 2 买一卖一 3 卖一买一
                    packer.AddValue(request.CombTradeCode); // 组合成交属性 0 自动撮合 1 优先撮合 2 部分优先撮合 3 自主报价
                    packer.AddValue(request.EntrustDir); // 委托方向 1 买入 2 卖出
                    packer.AddValue(request.MakeDealType); // 成交类型 0 时间有效期内有成交即可 1 全部成交 2 部分成交 3 即时全部成交否则全部撤销 4 即时成交剩余撤销
                    packer.AddValue(request.StopProfitType); // 止盈模式 0 止盈委托 1 监控指针 2 止盈止损
                    packer.AddValue(request.StopLossType); // 止损模式 0 止损委托 1 监控指针 2 止盈止损
                    packer.AddValue(request.UserForceClose); // 用户强平标志 0 非 1 是
                    packer.AddValue(request.ForceClosePriceType); // 强平价格类型 0 默认 2 保本 3 双边价差
                    packer.AddValue(request.Remark); // 备注
                    packer.AddValue(request.EntrustArea); // 委托终端信息
                    packer.AddValue(request.ReservedArea); // 委托保留域
                },
                UnPackerHandler = unpacker =>
                {
                    // The unpacker writes into the reply's Response object, which the caller reads
                    // after Call completes.
                    var data = reply.Response;

                    data.InitDate = unpacker.GetInt(FieldNames.Get(1356), 0);
                    data.EntrustNo = this.ReadErrorMessage(unpacker);
                    data.ReportNo = unpacker.GetInt(FieldNames.Get(1426), 0);
                    data.BatchNo = unpacker.GetInt(FieldNames.Get(982), 0);
                    data.EntrustTime = unpacker.GetInt(FieldNames.Get(584), 0);
                },
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();

            // Returned whether or not the call failed. Callers check the reply's error state
            // rather than catching an exception.
            return reply;
        }
    }
}
