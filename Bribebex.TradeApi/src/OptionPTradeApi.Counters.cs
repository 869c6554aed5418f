/*
 * Builds and sends option order, withdraw and query requests over a T2/UFX channel, and turns deal
 * return packets into response objects for the OptionPTradeApi partial class. Each sending method
 * fills an IT2Packer through a packer callback and wraps it in a UfxFunction built from the shared
 * t2DataHandler and SysNodeId with a fixed function number. It then either returns CallAsync's
 * integer result or awaits CallAsyncAwait for a typed Reply. OnDealReturn unpacks a byte buffer
 * into an OptionQryDealResponse, appends the separator and exchange type to the entrust number,
 * and releases the unpacker. WithdrawAsync cuts an entrust number at its first '&' before sending,
 * and several query entry points only forward to methods defined elsewhere in the class.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Runtime.CompilerServices;
using Timer = System.Timers.Timer;
using Bribebex.TradeApi;


namespace Bribebex.TradeApi
{
    /// <summary>
    /// UF10第三方
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        #region 私有变量与私有方法

        #region 成交回报
        /// <summary>
        /// 查询成交信息的返回处理函数
        /// </summary>
        /// <param name="data">结果集</param>
        /// <returns>成交响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionQryDealResponse OnDealReturn(byte[] data)
        {
            // Stays null when the packet has no data, so callers receive null rather than an empty
            // response for an empty buffer.
            OptionQryDealResponse dealResults = null;
            // The unpacker is borrowed from t2DataHandler and handed back at the end of the
            // method, whether or not it held data.
            IT2UnPacker unpacker = t2DataHandler.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                // Each column is read with an explicit default, so a missing column gives 0, '0'
                // or an empty string instead of failing. Note that the stock_code column fills
                // OptionCode and ordersno fills ReportNo.
                dealResults = new OptionQryDealResponse
                {
                    InitDate = unpacker.GetInt("real_date", 0),
                    FundAccount = unpacker.GetStr("fund_account", ""),
                    RealType = unpacker.GetChar("real_type", '0'),
                    RealStatus = unpacker.GetChar("real_status", '0'),
                    ExchangeType = unpacker.GetStr("exchange_type", ""),
                    OptionCode = unpacker.GetStr("stock_code", ""),
                    EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                    EntrustOC = unpacker.GetChar("entrust_oc", '0'),
                    CoveredFlag = unpacker.GetChar("covered_flag", '0'),
                    EntrustStatus = unpacker.GetChar("entrust_status", '0'),
                    ReportNo = unpacker.GetInt("ordersno", 0),
                    BatchNo = unpacker.GetInt("batch_no", 0),
                    BusinessId = unpacker.GetStr("business_id", ""),
                    BusinessAmount = unpacker.GetInt("business_amount", 0),
                    EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                    EntrustProp = unpacker.GetStr("entrust_prop", ""),
                    BusinessTime = unpacker.GetInt("business_time", 0),
                    CancelInfo = unpacker.GetStr("cancel_info", ""),
                    HashValue = unpacker.GetStr("futu_drop_hash_value", "")
                };

                // EntrustNo is first set from ReadErrorMessage(unpacker), then replaced by
                // FormatEntrustNo with the separator and ExchangeType appended. For entrust number
                // 1001 on exchange type 1, the stored value is 1001, then the separator, then 1.
                dealResults.EntrustNo = ReadErrorMessage(unpacker);
                dealResults.EntrustNo = FormatEntrustNo(dealResults.EntrustNo, dealResults.ExchangeType);

                // The report time column is read only when FindColIndex finds it. A packet without
                // it leaves ReportTime at its previous value, which the check below then handles.
                if (unpacker.FindColIndex(UfxField.ReportTime) >= 0)
                {
                    dealResults.ReportTime = unpacker.GetInt(UfxField.ReportTime, 0);
                }

                // A zero report time, whether from a missing column or a zero value in the packet,
                // is replaced with the local clock.
                if (dealResults.ReportTime == 0)
                {
                    // HHmmssff gives hours, minutes, seconds and hundredths. For example,
                    // 09:35:12.47 formats as "09351247" and parses to 9351247. The largest
                    // possible value, 23595999, fits in an Int32.
                    dealResults.ReportTime = Int32.Parse(DateTime.Now.ToString("HHmmssff"));
                }

                // When UfxCallback.IsXCMode is true, both prices are read from alternative columns
                // (futu_set_rate and futu_drop_hash_value) instead of entrust_price and
                // business_price. In either mode a missing column gives 0.00.
                dealResults.EntrustPrice = UfxCallback.IsXCMode != true ? unpacker.GetDouble("entrust_price", 0.00) : unpacker.GetDouble("futu_set_rate", 0.00);
                dealResults.BusinessPrice = UfxCallback.IsXCMode != true ? unpacker.GetDouble("business_price", 0.00) : unpacker.GetDouble("futu_drop_hash_value", 0.00);
            }

            // Runs on both the empty and the filled path, so every unpacker obtained above is
            // released before returning.
            t2DataHandler.ReleaseT2UnPacker(unpacker);
            return dealResults;
        }
        #endregion
        #endregion

        #region 外部方法

        /// <summary>
        /// 查询指派信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询指派响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign(OptionQryAssignRequest request)
        {
            // Forwards the request unchanged and returns that method's task.
            return OptionQryAssign(request);
        }

        /// <summary>
        /// 查询资金流水
        /// </summary>
        /// <param name="request">资金流水请求实体</param>
        /// <returns>资金流水响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlow(CapitalFlowQryRequest request)
        {
            // Uses CapitalFlowQry, whereas QueryOptionCapitalFlowUF20 below takes the same request
            // type to GetCapitalFlowAsync.
            return CapitalFlowQry(request);
        }

        /// <summary>
        /// 查询资金流水
        /// </summary>
        /// <param name="request">资金流水请求实体</param>
        /// <returns>资金流水响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            // Uses GetCapitalFlowAsync, while QueryOptionCapitalFlow above uses CapitalFlowQry for
            // the same request type.
            return GetCapitalFlowAsync(request);
        }

        /// <summary>
        /// 期权组合证券备案委托服务--报单
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<OptionCombEntrustCodeEnterResponse>> OptionCombEntrustCodeEnter(OptionCombEntrustCodeEnterRequest request)
        {
            // Forwards the filing request to OptCombEntrustCodeEnterAsync and returns its task
            // without waiting.
            return OptCombEntrustCodeEnterAsync(request);
        }


        /// <summary>
        /// 查询期权组合备案委托信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合备案委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<OptionQryCombEntrustFlowResponse>> QueryOpitonCombEntrustFlow(OptionQryCombEntrustFlowRequest request)
        {
            // Forwards the request unchanged to OptionQryCombEntrustFlow.
            return OptionQryCombEntrustFlow(request);
        }

        /// <summary>
        /// 查询期权组合持仓
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合持仓响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHold(OptionQryCombHoldRequest request)
        {
            // Forwards the request unchanged to OptionQryCombHold.
            return OptionQryCombHold(request);
        }



        /// <summary>
        /// 查询期权组合弃权记录
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询组合弃权响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<OptionQryCombExerciseFlowResponse>> QueryOpitonCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            // Forwards the request unchanged to OptionQryCombExerciseFlow.
            return OptionQryCombExerciseFlow(request);
        }

        /// <summary>
        /// 场外前端查询客户资金
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询客户资金响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<Reply<ClientCapitalQryResponse>> QueryClientCapital(ClientCapitalQryRequest request)
        {
            // Forwards the request unchanged to ClientCapitalQry.
            return ClientCapitalQry(request);
        }


        /// <summary>
        /// 委托下单
        /// </summary>
        /// <param name="request">委托下单请求实体</param>
        /// <param name="requestId">请求编号</param>
        /// <returns>请求编号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int EntrustAsync(OptionEntrustRequest request, int requestId)
        {
            // The main stock account is looked up before packing, which makes the order carry the
            // account that GetMalorneVexAccount returns for this market rather than one from the
            // request.
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);

            #region 组包
            // The callback captures request and stockAccount and fills the packer only when
            // UfxFunction invokes it. Fields added by name alone, such as stock_account_sort_flag,
            // real_type and testify_no, take no value from the request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date",request.InitDate);
                packer.AddField("stock_account", stockAccount);
                packer.AddField("stock_account_sort_flag");
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.OptionCode);
                packer.AddField("real_type");
                packer.AddField("entrust_bs", request.EntrustBS.ToString());
                packer.AddField("entrust_oc", request.EntrustOC.ToString());
                packer.AddField("entrust_method", request.EntrustMethod);
                packer.AddField("entrust_prop",request.EntrustProp);
                // The price is converted to text with UfxUtils.UfxPriceOption, the same formatting
                // used by every order method in this file. The amount and flag values use plain
                // ToString.
                packer.AddField("entrust_price", request.EntrustPrice.ToString(UfxUtils.UfxPriceOption));
                packer.AddField("entrust_amount", request.EntrustAmount.ToString());
                packer.AddField("company_flag", request.CompanyFlag.ToString());
                packer.AddField("subsidiar_burse_flag", request.SubsidiarBurseFlag);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("covered_flag", request.CoveredFlag.ToString());
                packer.AddField("entrust_transfer", request.EntrustTransfer.ToString());
                packer.AddField("testify_no");
            };
            #endregion

            // Function number 362400 selects the order entry service. The same t2DataHandler and
            // SysNodeId are used by every request in this file.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362400,
                PackerHandler = packerHandler
            };

            // CallAsync is given the caller's requestId and a null second argument. Its integer
            // result is returned directly, so this method does not wait for a reply.
            return ufxFunc.CallAsync(requestId, null);
        }

        /// <summary>
        /// 委托撤单
        /// </summary>
        /// <param name="request">委托撤单请求实体</param>
        /// <param name="requestId">请求编号</param>
        /// <returns>请求编号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int WithdrawAsync(OptionWithdrawRequest request, int requestId)
        {
            // Overwrites EntrustNo on the caller's request object with the text before the first
            // '&'. The caller sees the shortened value after this call, and a null EntrustNo
            // throws here.
            request.EntrustNo = TrimEntrustNoSuffix(request.EntrustNo);
            // Like EntrustAsync, the withdraw carries the account from GetMalorneVexAccount for
            // the exchange type rather than request.StockAccount.
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);

            #region 组包
            // The callback sends the trimmed entrust number, because it reads request.EntrustNo
            // only when the packer is filled, after the assignment above.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("batch_no", request.BatchNo);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("approval_amount", request.ApprovalAmount.ToString());
                packer.AddField("stock_account", stockAccount);
                packer.AddField("stock_account_sort_flag");
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no", request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("entrust_method", request.EntrustMethod);
            };
            #endregion

            // Function number 362401 selects the withdraw service. The return value is CallAsync's
            // integer, as in EntrustAsync.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362401,
                PackerHandler = packerHandler
            };

            return ufxFunc.CallAsync(requestId, null);
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryEntrustResponse>> QueryUstEntrust(OptionQryEntrustRequest request)
        {
            #region 组包
            // Only fund account, exchange type, stock code and request count come from the
            // request. The stock account, client number, locate position and position string are
            // sent by name only.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("stock_account");
                packer.AddField("stock_account_sort_flag");
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.StockCode);
                packer.AddField("client_no");
                packer.AddField("locate_entrust_no");
                packer.AddField("request_num",request.QueryRequestNum);
                packer.AddField("position_str");
            };
            #endregion

            // Function 338103 answers with entrust records. The await hands back the Reply
            // produced by CallAsyncAwait.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 338103,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 查询成交信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询成交响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryDealResponse>> QueryUstDeal(OptionQryDealRequest request)
        {
            #region 组包
            // Unlike the entrust query, this packer passes the request's own StockAccount and
            // StockAccountSortFlag. The date, locate and position fields are left without values.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("stock_account",request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.StockCode);
                packer.AddField("init_date");
                packer.AddField("locate_deal_info");
                packer.AddField("request_num", request.QueryRequestNum);
                packer.AddField("position_str");
            };
            #endregion

            // Function 338104 returns deal records as a Reply of OptionQryDealResponse.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 338104,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 查询资产信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询资产响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryAssetResponse>> QueryUstAsset(OptionQryAssetRequest request)
        {
            #region 组包
            // Only the fund account is taken from the request. Branch number and futu_use_business
            // are added by name alone.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("branch_no");
                packer.AddField("futu_use_business");
            };
            #endregion

            // Function 338101 returns asset data as a Reply of OptionQryAssetResponse.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 338101,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 查询持仓信息
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询持仓响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryPositionResponse>> QueryUstPosition(OptionQryPositionRequest request)
        {
            #region 组包
            // The fund_account field is filled from request.StockAccount, and stock_account is
            // sent by name only. The covered flag is passed through from the request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("stock_account");
                packer.AddField("fund_account", request.StockAccount);
                packer.AddField("client_no");
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.StockCode);
                packer.AddField("covered_flag", request.CoveredFlag);
                packer.AddField("init_date");
                packer.AddField("request_num");
                packer.AddField("position_str");
            };
            #endregion

            // Function 338105 returns position records as a Reply of OptionQryPositionResponse.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 338105,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 指定交易
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionEntrustResponse>> UstExercise(OptionEntrustRequest request)
        {
            #region 组包
            // Carries the same fields as EntrustAsync, but the account, sort flag and real_type
            // come from the request rather than GetMalorneVexAccount. testify_no is still sent by
            // name only.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date", request.InitDate);
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.OptionCode);
                packer.AddField("real_type", request.RealType);
                packer.AddField("entrust_bs", request.EntrustBS.ToString());
                packer.AddField("entrust_oc", request.EntrustOC.ToString());
                packer.AddField("entrust_method", request.EntrustMethod);
                packer.AddField("entrust_prop", request.EntrustProp);
                packer.AddField("entrust_price", request.EntrustPrice.ToString(UfxUtils.UfxPriceOption));
                packer.AddField("entrust_amount", request.EntrustAmount.ToString());
                packer.AddField("company_flag", request.CompanyFlag.ToString());
                packer.AddField("subsidiar_burse_flag", request.SubsidiarBurseFlag);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("covered_flag", request.CoveredFlag.ToString());
                packer.AddField("entrust_transfer", request.EntrustTransfer.ToString());
                packer.AddField("testify_no");
            };
            #endregion

            // Function 362500 is used here, and the result is awaited as a Reply instead of
            // returned as a request number.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362500,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 指定交易撤单
        /// </summary>
        /// <param name="request">委托撤单请求实体</param>
        /// <returns>撤单响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionWithdrawResponse>> UstExerciseWithdraw(OptionWithdrawRequest request)
        {
            #region 组包
            // The entrust number is sent as given, with no '&' trimming as in WithdrawAsync. The
            // stock account and sort flag come from the request.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("batch_no", request.BatchNo);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("approval_amount", request.ApprovalAmount.ToString());
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no", request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("entrust_method", request.EntrustMethod);
            };
            #endregion

            // Function 362501 carries this withdraw, and the reply is awaited.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362501,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 查询指定交易委托记录
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryEntrustResponse>> QueryUstExerciseEntrust(OptionQryEntrustRequest request)
        {
            #region 组包
            // Besides the usual query fields, this packer sends the request's InitDate and
            // ClientNo. The stock account, locate number, position string and real_type are sent
            // by name only.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("stock_account");
                packer.AddField("init_date", request.InitDate);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no",request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code",request.StockCode);
                packer.AddField("locate_entrust_no");
                packer.AddField("request_num",request.QueryRequestNum);
                packer.AddField("position_str");
                packer.AddField("real_type");
            };
            #endregion

            // Function 338503 returns entrust records for this service in the same
            // OptionQryEntrustResponse shape as QueryUstEntrust.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 338503,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 查询备兑委托记录
        /// </summary>
        /// <param name="request">请求实体</param>
        /// <returns>查询委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionQryEntrustResponse>> QueryUstCoveredEntrust(OptionQryEntrustRequest request)
        {
            #region 组包
            // This is the only query here that passes LocateEntrustNo and PositionStr from the
            // request, so the caller can supply a starting point.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date");
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no",request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code",request.StockCode);
                packer.AddField("locate_entrust_no", request.LocateEntrustNo);
                packer.AddField("request_num", request.QueryRequestNum);
                packer.AddField("position_str", request.PositionStr);
            };
            #endregion

            // Function 339528 returns covered entrust records as OptionQryEntrustResponse.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 339528,
                PackerHandler = packerHandler,
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 行权交易
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionEntrustResponse>> O32Exercise(OptionEntrustRequest request)
        {
            #region 组包
            // Same field set as UstExercise, except that testify_no is taken from
            // request.TestifyNo rather than left without a value.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date", request.InitDate);
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.OptionCode);
                packer.AddField("real_type", request.RealType);
                packer.AddField("entrust_bs", request.EntrustBS.ToString());
                packer.AddField("entrust_oc", request.EntrustOC.ToString());
                packer.AddField("entrust_method", request.EntrustMethod);
                packer.AddField("entrust_prop", request.EntrustProp);
                packer.AddField("entrust_price", request.EntrustPrice.ToString(UfxUtils.UfxPriceOption));
                packer.AddField("entrust_amount", request.EntrustAmount.ToString());
                packer.AddField("company_flag", request.CompanyFlag.ToString());
                packer.AddField("subsidiar_burse_flag", request.SubsidiarBurseFlag);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("covered_flag", request.CoveredFlag.ToString());
                packer.AddField("entrust_transfer", request.EntrustTransfer.ToString());
                packer.AddField("testify_no", request.TestifyNo);
            };
            #endregion

            // Function 362512 carries this exercise order, and the reply is awaited.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362512,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 行权交易撤单
        /// </summary>
        /// <param name="request">委托撤单请求实体</param>
        /// <returns>撤单响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionWithdrawResponse>> O32ExerciseWithdraw(OptionWithdrawRequest request)
        {
            #region 组包
            // Same fields as the other awaited withdraw methods. The entrust number is used
            // exactly as the request holds it.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("batch_no", request.BatchNo);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("approval_amount", request.ApprovalAmount.ToString());
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no", request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("entrust_method", request.EntrustMethod);
            };
            #endregion

            // Function 362513 carries this withdraw, and the reply is awaited.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362513,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 沪深交易
        /// </summary>
        /// <param name="request">委托请求实体</param>
        /// <returns>委托响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionEntrustResponse>> HTSExercise(OptionEntrustRequest request)
        {
            #region 组包
            // Same field set as UstExercise, except that real_type and testify_no are both sent by
            // name only.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("init_date", request.InitDate);
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.OptionCode);
                packer.AddField("real_type");
                packer.AddField("entrust_bs", request.EntrustBS.ToString());
                packer.AddField("entrust_oc", request.EntrustOC.ToString());
                packer.AddField("entrust_method", request.EntrustMethod);
                packer.AddField("entrust_prop", request.EntrustProp);
                packer.AddField("entrust_price", request.EntrustPrice.ToString(UfxUtils.UfxPriceOption));
                packer.AddField("entrust_amount", request.EntrustAmount.ToString());
                packer.AddField("company_flag", request.CompanyFlag.ToString());
                packer.AddField("subsidiar_burse_flag", request.SubsidiarBurseFlag);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("covered_flag", request.CoveredFlag.ToString());
                packer.AddField("entrust_transfer", request.EntrustTransfer.ToString());
                packer.AddField("testify_no");
            };
            #endregion

            // Function 362516 carries this order, and the reply is awaited.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362516,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 沪深交易撤单
        /// </summary>
        /// <param name="request">委托撤单请求实体</param>
        /// <returns>撤单响应实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply<OptionWithdrawResponse>> HTSExerciseWithdraw(OptionWithdrawRequest request)
        {
            #region 组包
            // Same fields as UstExerciseWithdraw, all taken from the request without trimming the
            // entrust number.
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("batch_no", request.BatchNo);
                packer.AddField("entrust_no", request.EntrustNo);
                packer.AddField("approval_amount", request.ApprovalAmount.ToString());
                packer.AddField("stock_account", request.StockAccount);
                packer.AddField("stock_account_sort_flag", request.StockAccountSortFlag);
                packer.AddField("fund_account", request.FundAccount);
                packer.AddField("client_no", request.ClientNo);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("entrust_method", request.EntrustMethod);
            };
            #endregion

            // Function 362517 carries this withdraw, and the reply is awaited.
            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362517,
                PackerHandler = packerHandler
            };

            return await ufxFunc.CallAsyncAwait();
        }

        /// <summary>
        /// 拼接委托编号与交易市场
        /// </summary>
        /// <param name="entrustNo">委托编号</param>
        /// <param name="exchangeType">交易市场</param>
        /// <returns>拼接后的委托编号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatEntrustNo(string entrustNo, string exchangeType)
        {
            // The result is composed as entrustNo, then the separator, then exchangeType; a null argument
            // is formatted as empty text instead of throwing.
            return string.Format("{0}{1}{2}", entrustNo, UfxHelper.UfxDefaultBatchNoSeparator, exchangeType);
        }

        /// <summary>
        /// 去掉委托编号的后缀
        /// </summary>
        /// <param name="entrustNo">委托编号</param>
        /// <returns>原始委托编号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string TrimEntrustNoSuffix(string entrustNo)
        {
            // Keeps the text before the first '&'. For example, "1001&1" gives "1001" and
            // "1001&1&x" also gives "1001". A value without '&' comes back whole, and an empty
            // string stays empty.
            return entrustNo.Split('&')[0];
        }
        #endregion
    }
}
