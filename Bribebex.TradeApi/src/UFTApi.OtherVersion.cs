// Left out of the build: members of UFTApi from another version (moved out of their pieces).
// Each has a twin that is built (named at each entry): these copies clash with it by name, or use
// request, response or closure members that no file holds; the main piece's empty bodies gave way
// to the interface members that now run through the pieces.
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class UFTApi
    {
        // from UFTApi.HKEntrust.cs; twin: UFTApi.EntrustDealQry.cs DealQryAsync; the HK deal query is UFTApi.QryRequestAsync.cs DealQryRequestAsync
        /// <summary>
        /// 成交查询
        /// </summary>
        public async Task<Reply<DealQryResponse>> DealQryAsync(DealQryRequest request)
        {
            // Trade rows are collected into the reply's result list, one per gateway row.
            var reply = new Reply<DealQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 332764, // 融资融券8.8成交查询 332764 
                PackerHandler = packer =>
                {
                    // The declared fields and the added values are matched by position, so both
                    // lists must change together.
                    packer.AddField("OP_STATION", T2PackerFieldType.CHAR_TYPE, 16000000, 4);
                    packer.AddField("OP_STATION", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("BRANCH_NO", T2PackerFieldType.INT_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_ID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("PASSWORD", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("USER_TOKEN", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    // The position string and request count are sent the same way as in the order
                    // query.
                    packer.AddField("POSITION_STR", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("REQUEST_NUM", T2PackerFieldType.INT_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_IP", T2PackerFieldType.STRING_TYPE, 16000000, 4);
                    packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING_TYPE, 16000000, 4);

                    // One value per declared field, in declaration order.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are read until end of data; no rows means an empty list and no error.
                    while (!unpacker.IsEOF)
                    {
                        // Each trade starts unchecked; stock name and position string default to
                        // empty when absent.
                        var data = new DealQryResponse
                        {
                            IsChecked = false,
                            InitDate = unpacker.GetInt("INIT_DATE"),
                            EntrustNo = unpacker.GetStr("ENTRUST_NO"),
                            CurrNo = unpacker.GetInt("CURR_NO"),
                            BatchNo = unpacker.GetInt("BATCH_NO"),
                            FundAccount = unpacker.GetStr("FUND_ACCOUNT"),
                            ExchangeType = unpacker.GetStr("EXCHANGE_TYPE"),
                            StockAccount = unpacker.GetStr("STOCK_ACCOUNT"),
                            StockCode = unpacker.GetStr("STOCK_CODE"),
                            StockName = unpacker.GetStr("STOCK_NAME", ""),
                            EntrustBS = unpacker.GetChar("ENTRUST_BS"),
                            EntrustPrice = unpacker.GetDouble("ENTRUST_PRICE"),
                            EntrustAmount = unpacker.GetInt("ENTRUST_AMOUNT"),
                            OccurPrice = unpacker.GetDouble("OCCUR_PRICE"),
                            OccurAmount = unpacker.GetInt("OCCUR_AMOUNT"),
                            OccurBalance = unpacker.GetDouble("OCCUR_BALANCE"),
                            FareRate = unpacker.GetStr("FARE_RATE")[0],
                            TotalFare = unpacker.GetDouble("TOTAL_FARE"),
                            OccurDate = unpacker.GetInt("OCCUR_DATE"),
                            OccurTime = unpacker.GetInt("OCCUR_TIME"),
                            ExchangeRate = unpacker.GetDouble("EXCHANGE_RATE"),
                            TradeTimeType = unpacker.GetChar("TRADE_TIME_TYPE"),
                            PositionStr = unpacker.GetStr("POSITION_STR", ""),
                        };

                        reply.Result.Add(data);
                        // Advancing here is what ends the loop once the last row has been read.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // The reply holds the collected trades and any error message recorded during the call.
            return reply;
        }

        // from UFTApi.EntrustDealQry.cs; twin: UFTApi.FundQry.cs FundPositionQry
        /// <summary>
        /// 持仓查询
        /// </summary>
        public async Task<Reply<PositionQryResponse>> PositionQryAsync(PositionQryRequest request) {
            var reply = new Reply<PositionQryResponse>();

            // The declared order differs from the deal query, because user_token is placed after
            // password. The AddValue calls below mirror that order and must be kept in step with
            // it.
            var function = new UfxFunction {
                FunctionNo = 333103,
                PackerHandler = packer => {
                    packer.AddField("opentrust_wt_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int32, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int32, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);

                },
                UnPackerHandler = unpacker => {
                    // Unlike the other two queries, this unpacker reads fields by literal name
                    // with GetString rather than through FieldName ids.
                    while (!unpacker.IsEOF) {
                        var item = new PositionQryResponse {
                            StockCode = unpacker.GetString("stock_code"),
                            StockName = unpacker.GetString("stock_name"),
                            StockBalance = unpacker.GetInt("real_type"),                            
                            PositionStr = unpacker.GetString("position_str")
                        };
                        reply.Result.Add(item);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => {
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();

            return reply;
        }

        // from UFTApi.EtfFundMerge.cs; twin: UFTApi.FundSplit.cs FundSplit (333035, the split function)
        /// <summary>
        /// 一揽子股票拆分
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> FundSplit(AHFundSplitRequest request) 
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = 333113,
                PackerHandler = (packer) => {
                    // The fields and their order repeat the ETF merge/split query. The values
                    // below must keep the same order.
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1012", T2PackerFieldType.Int, 16000000, 4);

                    // Values pair with the declared fields by position, so their order must match
                    // the AddField list.
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.ClientId);//客户号
                    packer.AddValue(request.FundAccount);//资金账户
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//登录令牌
                    packer.AddValue(request.PositionStr);//第一次查询为空，后续为上次请求的 PositionStr
                    packer.AddValue(request.RequestNum);//请求行数 2000
                },
                ExceptionHandler = (ex) => {
                    // As elsewhere, a failure is stored on the reply instead of being thrown.
                    reply.SetError(ex.Message);
                }
            };

            await ufx.Call();
            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.LoginAccount.cs Login
        public async Task<Reply<LoginResponse>> Login(LoginRequest request)
        {
            // Login completes with a null reply rather than a Reply object, so a caller that
            // awaits it must check for null before it reads Response or any other member.
            return null;
        }

        // from UFTApi.cs; twin: UFTApi.LoginAccount.cs ModifyPwd
        /// <summary>
        /// 交易密码修改
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            Reply<ModifyPwdResponse> reply = new Reply<ModifyPwdResponse>();

            // ModifyPwd also completes with null. The Reply built above is never handed back, so
            // callers must null-check here as well.
            return null;
        }

        // from UFTApi.cs; twin: UFTApi.DeliveryEtfCash.cs ETFCashSubcribe
        /// <summary>
        /// ETF申购
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFCashSubcribeResponse>> ETFCashSubcribe(ETFCashSubcribeRequest request)
        {
            Reply<ETFCashSubcribeResponse> reply = new Reply<ETFCashSubcribeResponse>();

            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.EtfApply.cs ETFStockSubcribe
        /// <summary>
        /// ETF申赎
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFStockSubcribeResponse>> ETFStockSubcribe(ETFStockSubcribeRequest request)
        {
            Reply<ETFStockSubcribeResponse> reply = new Reply<ETFStockSubcribeResponse>();

            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.EtfApply.cs ETFApply
        /// <summary>
        /// ETF申购申报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> ETFApply(ETFApplyRequest request)
        {
            // ETF creation, ETF redemption and the listed-fund merge, split and transfer calls all
            // return Reply<EntrustResponse>, so callers can treat them like ordinary order
            // placement.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.EtfApply.cs ETFRedeem
        /// <summary>
        /// ETF赎回申报
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> ETFRedeem(ETFRedeemRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.HisQry.cs ISecuApi.QueryHisCapitalFlow
        /// <summary>
        /// 历史资金流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisCapitalFlowQryResponse>> QueryHisCapitalFlow(HisCapitalFlowQryRequest request)
        {
            Reply<HisCapitalFlowQryResponse> reply = new Reply<HisCapitalFlowQryResponse>();

            return reply;
        }

        // from UFTApi.cs; twin: UFTApi.HisQry.cs ISecuApi.QueryHisEntrust
        /// <summary>
        /// 历史委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisEntrustQryResponse>> QueryHisEntrust(HisEntrustQryRequest request)
        {
            Reply<HisEntrustQryResponse> reply = new Reply<HisEntrustQryResponse>();

            return reply;
        }

        // from UFTApi.HKEnableBuy.cs; twin: UFTApi.HKEntrust.cs HKEntrust
        /// <summary>
        /// 股票下单
        /// </summary>
        /// <param name="request">股票下单请求</param>
        /// <returns>股票下单结果</returns>
        public async Task<Reply<EntrustResponse>> HKEntrust(EntrustRequest request)
        {
            // Placing an order goes through the same pack, call and unpack sequence. A reply that
            // comes back without an error means only that the counter answered. The order's state
            // is in EntrustStates, RealStatus and ExecuteType.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            // 332712 股票下单
            await new UfxFunction()
            {
                FunctionNo = 332712,
                PackerHandler = (packer) =>
                {
                    // 以下表格列定义来自《序列V8.0 全平台UFT插件介绍 V1.0.doc》
                    // 入参编号    入参名称    含义    字段数据类型    字段长度
                    // 0x0011    entrust_bs                       买卖方向                  char        1
                    // 0x0004    op_entrust_way                   委托方式                  char        1
                    // 0x1B5A    op_station                       站点地址                  string        255
                    // 0x0010    branch_no                        营业部代码                int            4
                    // 0x0001    client_id                        客户代码                  string        255
                    // 0x0002    fund_account                     资金账户                  string        255
                    // 0x0003    password                         明文密码                  string        255
                    // 0x2F04    user_token                       用户 token                string        255
                    // 0x0118    entrust_prop                     委托属性                  string        255
                    // 0x01FA    exchange_type                    交易市场                  string        255
                    // 0x0195    stock_code                       股票代码                  string        255
                    // 0x0910    entrust_amount                   委托数量                  int            4
                    // 0x0011    entrust_price                    委托价格                  float        数据类型受限于字符串总长度255
                    // 0x1766    price_type                       报价方式                  string        255
                    // 0x1890    batch_no                         批次号                    int            4
                    // 0x7004    client_guid                      请求批号                  string        255
                    // 0x7005    client_info                      终端信息                  string        255
                    // 0x7006    client_ip                        终端 IP                   string        255
                    // 0x0176    client_mac                       终端 MAC                  string        255

                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    // The field list follows the input table above, except that entrust_bs comes
                    // first here as the buy/sell direction.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Float, 16000000, 4);
                    packer.AddField("price_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("batch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // This sequence mirrors the AddField list one for one, starting with
                    // entrust_bs. A new order parameter needs both an AddField and an AddValue at
                    // the same index.
                    packer.AddValue(request.EntrustBuyOrSell);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.PriceType);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only a single result row is read, because one order produces one
                    // confirmation.
                    EntrustResponse response = reply.Response;

                    // 返回字段定义如下：

                    // 出参编号    出参名称    含义    字段数据类型 字段长度
                    // 0x4898    entrust_no                  委托编号            string        255
                    // 0x17A8    batch_no                  批次号              int            4
                    // 0x202C    entrust_states            委托状态             string        255
                    // 0x202B    exchange_confirm_flag    交易所确认标志    string        255
                    // 0x207D    business_price            成交价格            float        4
                    // 0x222F    real_status                 实时委托状态        string            255
                    // 0x2A2E    execute_type                执行类型                 char                1
                    // 0x2130    trader_message            执行信息                 string            255
                    // 0x202D    confirm_id                 确认编号            string            255

                    response.EntrustNo = unpacker.GetStr("entrust_no");
                    // The counter echoes the batch number back, so orders sent with the same
                    // request.BatchNo can be grouped by this value.
                    response.BatchNo = unpacker.GetInt("batch_no");
                    response.EntrustStates = unpacker.GetStr("entrust_states");
                    response.ExchangeConfirmFlag = unpacker.GetStr("exchange_confirm_flag");
                    // Read as a double, while the field table lists it as a 4-byte float.
                    response.BusinessPrice = unpacker.GetDouble("business_price");
                    response.RealStatus = unpacker.GetStr("real_status");
                    response.ExecuteType = unpacker.GetChar("execute_type");
                    response.TraderMessage = unpacker.GetStr("trader_message");
                    // Here entrust_no and confirm_id are kept as strings, following the string
                    // type listed for them in the output table above.
                    response.ConfirmId = unpacker.GetStr("confirm_id");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        // from UFTApi.DeliveryEtfCash.cs; twin: UFTApi.HisQry.cs ISecuApi.QueryHisDeal
        /// <summary>
        /// 历史成交流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisDealQryResponse>> HisDealQry(HisDealQryRequest request)
        {
            var reply = new Reply<HisDealQryResponse>();
            await new UfxFunction()
            {
                FunctionNo = 339304,
                PackerHandler = packer =>
                {
                    // Each AddField declares a column and the AddValue calls below fill them by
                    // position. The two lists must stay in the same order and have the same count,
                    // or values land in the wrong fields.
                    packer.AddField("op_station", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("deliver_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The backend field init_date carries request.InitDate here. request_num
                    // follows as the row count asked for in one call.
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.DeliveryType);
                },
                UnPackerHandler = unpacker =>
                            {
                                // Every row that comes back becomes one record. If no rows come
                                // back, Result gets nothing added and no error is set.
                                while (!unpacker.IsEOF)
                                {
                                    // Rows are appended to the same Result collection that the
                                    // caller gets back on the reply.
                                    var rsps = reply.Result;
                                    // A row does not carry the account, so OpAccount is copied
                                    // from the request's FundAccount. Every record in one reply
                                    // therefore shows the same account.
                                    var rsp = new HisDealQryResponse()
                               {
                                   SerialNo = unpacker.GetInt("serial_no"),
                                   ExchangeType = unpacker.GetStr("exchange_type"),
                                   StockAccount = unpacker.GetStr("stock_account"),
                                   StockCode = unpacker.GetStr("stock_code"),
                                   EntrustBS = unpacker.GetChar("entrust_bs"),
                                   BusinessPrice = unpacker.GetDouble("business_price"),
                                   BusinessTime = unpacker.GetInt("business_time"),
                                   BusinessTimes = unpacker.GetInt("business_times"),
                                   EntrustNo = unpacker.GetStr("entrust_no"),
                                   BusinessBalance = unpacker.GetDouble("business_balance"),
                                   StockName = unpacker.GetStr("stock_name"),
                                   ReportNo = unpacker.GetStr("report_no"),
                                   OrderId = unpacker.GetStr("order_id"),
                                   BusinessId = unpacker.GetStr("business_id"),
                                   BusinessStatus = unpacker.GetChar("busin_status"),
                                   ClearFare0 = unpacker.GetDouble("clear_fare0"),
                                   CurrTime = unpacker.GetInt("curr_time"),
                                   ExchangeFare = unpacker.GetDouble("exchange_fare"),
                                   ExchangeFare0 = unpacker.GetDouble("exchange_fare0"),
                                   ExchangeFare1 = unpacker.GetDouble("exchange_fare1"),
                                   ExchangeFare2 = unpacker.GetDouble("exchange_fare2"),
                                   ExchangeFare3 = unpacker.GetDouble("exchange_fare3"),
                                   ExchangeFare4 = unpacker.GetDouble("exchange_fare4"),
                                   ExchangeFare5 = unpacker.GetDouble("exchange_fare5"),
                                   ExchangeFare6 = unpacker.GetDouble("exchange_fare6"),
                                   ExchangeFareX = unpacker.GetDouble("exchange_fare_x"),
                                   ExchangeRate = unpacker.GetDouble("exchange_rate"),
                                   Fare0 = unpacker.GetDouble("fare0"),
                                   Fare1 = unpacker.GetDouble("fare1"),
                                   Fare2 = unpacker.GetDouble("fare2"),
                                   Fare3 = unpacker.GetDouble("fare3"),
                                   FareX = unpacker.GetDouble("fare_x"),
                                   InitDate = unpacker.GetInt("init_date"),
                                   OccurAmount = unpacker.GetInt("occur_amount"),
                                   OccurBalance = unpacker.GetDouble("occur_balance"),
                                   PostAmount = unpacker.GetInt("post_amount"),
                                   PostBalance = unpacker.GetDouble("post_balance"),
                                   Remark = unpacker.GetStr("remark"),
                                   StandardFare0 = unpacker.GetDouble("standard_fare0"),
                                   OpAccount = request.FundAccount,
                                   MoneyType = unpacker.GetStr("money_type"),
                                   PositionStr = unpacker.GetStr("position_str"),
                               };

                                    rsps.Add(rsp);

                                    // Next must come after the record is built, or the loop never
                                    // reaches IsEOF.
                                    unpacker.Next();
                                }
                            },
                ExceptionHandler = ex =>
                             {
                                 // Failures are not thrown. The message is stored on the reply, so
                                 // callers must check the reply for an error before using Result,
                                 // which may hold only the rows read before the failure.
                                 reply.SetError(ex.Message);
                             }
            }.Call();

            // The reply is returned only after Call has been awaited, so the handlers above have
            // already filled it or set its error.
            return reply;
        }

        // from UFTApi.MarginCompact.cs; twin: UFTApi.CreditAsset.cs MarginTargetStockInfoQry
        /// <summary>
        /// Queries one stock or a set of stocks for margin eligibility. Each returned row carries
        /// the financing and lending ratios, their statuses and a position string.
        /// </summary>
        public async Task<Reply<MarginTargetStockInfoQryResponse>> MarginTargetStockInfoQry(MarginTargetStockInfoQryRequest request)
        {
            var reply = new Reply<MarginTargetStockInfoQryResponse>();
            
            var task = new UfxFunction
            {
                FunctionNo = 335502,
                PackerHandler = packer =>
                {
                    // Fields are positional: the Nth AddField here pairs with the Nth AddValue
                    // below. Reordering, adding or dropping one without doing the same to the
                    // value list shifts every later value into the wrong field.
                    packer.AddField("155101", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("155103", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("394", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.String, 16000000, 4);

                    // Values follow the field order above exactly. BranchNo goes third, so it
                    // fills the one Int field ("1690"); EntrustBs goes eleventh, into the one Char
                    // field ("394").
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);                
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                },

                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the reply's own Result collection, so the caller reads
                    // them from the returned reply.
                    var result = reply.Result;

                    // The loop stops at end of data. An empty answer leaves Result empty, which is
                    // not reported as a failure.
                    while (!unpacker.IsEOF)
                    {
                        var response = new MarginTargetStockInfoQryResponse
                        {
                            ExchangeType = unpacker.GetStr("1002"),
                            StockCode = unpacker.GetStr("1712"),
                            StockType = unpacker.GetStr("1760"),
                            StockName = unpacker.GetStr("1736"),
                            FinRatio = unpacker.GetDouble("36480"),
                            FinFloatRatio = unpacker.GetDouble("38188"),
                            FinStatus = unpacker.GetChar("38222"),
                            SloRatio = unpacker.GetDouble("38246"),
                            SloFloatRatio = unpacker.GetDouble("38268"),
                            SloStatus = unpacker.GetChar("38302"),
                            AssetPrice = unpacker.GetDouble("13438"),
                            PositionStr = unpacker.GetStr("3536")
                        };
                        
                        result.Add(response);

                        // Without this advance, the same row would be read forever.
                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            };

            // The reply is returned whether or not the call failed. Errors arrive only through
            // ExceptionHandler, which stores the message on the reply, so callers must check the
            // reply rather than catch an exception.
            await task.Call();

            return reply;
        }

        // from UFTApi.MarginCompact.cs; twin: UFTApi.HKEnableBuy.cs MarginCompactFlowQryAsync
        /// <summary>
        /// Lists the flows of margin contracts, optionally for a single CompactId.
        /// </summary>
        public async Task<Reply<MarginCompactFlowQryResponse>> MarginCompactFlowQry(MarginCompactFlowQryRequest request)
        {
            var reply = new Reply<MarginCompactFlowQryResponse>();

            var task = new UfxFunction
            {
                FunctionNo = 335515,
                PackerHandler = packer =>
                {
                    // This is the compact query layout with "10052" (CompactId) inserted before
                    // the position string. That insertion shifts the last two fields. The matching
                    // AddValue for CompactId sits at the same place below.
                    packer.AddField("155101", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("155103", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("4210", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("38454", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("10052", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.CompactType);
                    // CompactId must stay between CompactType and PositionStr to line up with
                    // field "10052".
                    packer.AddValue(request.CompactId);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },

                UnPackerHandler = unpacker =>
                {
                    var result = reply.Result;

                    // This loop works the same way as in the other list queries. Every row present
                    // is appended, and Next() advances to the following row.
                    while (!unpacker.IsEOF)
                    {
                        var response = new MarginCompactFlowQryResponse
                        {
                            CompactFlowNo = unpacker.GetInt("38536"),
                            OpenDate = unpacker.GetInt("13256"),
                            BusinessTime = unpacker.GetInt("6068"),
                            EntrustNo = unpacker.GetStr("346"),
                            CompactId = unpacker.GetStr("10052"),
                            FundAccount = unpacker.GetStr("1032"),
                            ExchangeType = unpacker.GetStr("1002"),
                            StockAccount = unpacker.GetStr("4210"),
                            StockCode = unpacker.GetStr("1712"),
                            CompactType = unpacker.GetChar("38454"),
                            BusinessAmount = unpacker.GetInt("550"),
                            BusinessBalance = unpacker.GetDouble("1204"),
                            BusinessFare = unpacker.GetDouble("6700"),
                            BusinessType = unpacker.GetChar("35364"),
                            BusinessKind = unpacker.GetChar("398"),
                            PositionStr = unpacker.GetStr("3536"),
                            StockName = unpacker.GetStr("1736"),
                            MoneyType = unpacker.GetStr("3650")
                        };

                        result.Add(response);

                        unpacker.Next();
                    }
                },

                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            };

            // As with the other queries, this awaits the call and hands back the same reply object
            // that the handlers filled.
            await task.Call();

            return reply;
        }

        // from UFTApi.SecuprtQry.cs; twin: UFTApi.NormalEntrust.cs CbondImpawnPrice
        /// <summary>
        /// Bond pledge records, through function 302255, filtered by market, shareholder account
        /// and security code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async Task<Reply<BondImpawnQryResponse>> ISecuApi.QueryBondImpawn(BondImpawnQryRequest request)
        {
            // The reply is shared by the unpack handler and the exception handler.
            var reply = new Reply<BondImpawnQryResponse>();

            await new UfxFunction()
            {
                FunctionNo = 302255,
                PackerHandler = packer =>
                {
                    // As in the fund subscription call, op_entrust_way is packed as Char, not
                    // String.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, PackerValueType.Param);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    // Paging fields come before the filter fields in this call. Positions matter,
                    // so keep this order.
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, PackerValueType.Param);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, PackerValueType.Param);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, PackerValueType.Param);

                    // The value order here is position_str, request_num and then exchange_type,
                    // stock_account, stock_code, the same order the fields were declared in. Keep
                    // the two lists in step if either one changes.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                },
                UnPackerHandler = unpacker =>
                {
                    var respone = reply.Result;
                    // The loop reads rows until the unpacker reports EOF, with one
                    // BondImpawnQryResponse per row.
                    while (!unpacker.IsEOF)
                    {
                        var rsp = new BondImpawnQryResponse()
                        {
                            FundAccount = unpacker.GetStr("fund_account"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            StockName = unpacker.GetStr("stock_name"),
                            InitDate = unpacker.GetInt("init_date"),
                            EntrustNo = unpacker.GetStr("entrust_no"),
                            EntrustAmount = unpacker.GetInt("entrust_amount"),
                            BusinessAmount = unpacker.GetInt("business_amount"),
                            PositionStr = unpacker.GetStr("position_str")
                        };
                        respone.Add(rsp);
#pragma warning disable CS0618 // 类型或成员已过时
                        unpacker.Next();
#pragma warning restore CS0618 // 类型或成员已过时
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // On failure the reply holds the exception message instead of the exception itself.
            return reply;
        }

        // from UFTApi.EtfFundMerge.cs; twin: UFTApi.EtfApply.cs ETFCodeQry
        /// <summary>
        /// ETF代码查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFCodeQryResponse>> ETFCodeQry(ETFCodeQryRequest request)
        {
            Reply<ETFCodeQryResponse> reply = new Reply<ETFCodeQryResponse>();
            // Each call is one counter function. The packer handler writes the request and the
            // unpacker handler fills the reply, both while Call runs, so the reply is only
            // complete after the await below.
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = 330400,
                PackerHandler = (packer) => {
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("1012", T2PackerFieldType.Int, 16000000, 4);

                    // Values are added in the same order as the fields declared above. AddValue
                    // takes no field name, so the packer pairs values with fields by position.
                    // Reordering either list without the other shifts every value into the wrong
                    // field.
                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.StockCode);//证券代码
                    // Paging works like this: the first call sends an empty PositionStr. The next
                    // call sends the PositionStr of the last row received, so the counter
                    // continues after it.
                    packer.AddValue(request.PositionStr);//第一次查询为空，后续为上次请求的 PositionStr
                    // RequestNum caps the rows returned per call. A reply with fewer rows than
                    // this means there is nothing further to fetch from this position.
                    packer.AddValue(request.RequestNum);//请求行数 2000
                },
                UnPackerHandler = (unpacker) => {
                    // Rows are appended to the reply's Result list. When the counter returns no
                    // rows, the loop never runs and the list stays as the reply created it.
                    var rspContent = reply.Result;

                    // Each pass reads one answer row, and Next moves to the following row. Next
                    // must stay last in the loop body, otherwise the loop never reaches EOF.
                    while (!unpacker.IsEOF)
                    {
                        // Fields are read by their numeric tag, so their order here does not
                        // matter. Each row carries its own PositionStr, which the caller feeds
                        // back for the next page.
                        ETFCodeQryResponse etfCode = new ETFCodeQryResponse()
                        {
                            ETFCode = unpacker.GetStr("1712"),// ETF代码
                            Profit = unpacker.GetDouble("2850"),// 盈利
                            UnitFund = unpacker.GetDouble("30668"),// 单位资金
                            PublishInday = unpacker.GetChar("30674"),// 当日发布
                            IndexCode = unpacker.GetStr("30676"),// 指数代码
                            CreationDate = unpacker.GetStr("30678"),// 申购日期
                            RedemptionDate = unpacker.GetStr("30680"),// 赎回日期
                            MinCreation = unpacker.GetStr("30682"),// 最小申购份数
                            MinRedemption = unpacker.GetStr("30684"),// 最小赎回份数
                            CashRatio = unpacker.GetChar("30686"),// 现金替代比例上限
                            InstallmentRatio = unpacker.GetChar("30688"),// 申购溢价比例
                            RedemptionDiscount = unpacker.GetChar("30690"),// 赎回折价比例
                            PositionStr = unpacker.GetStr("3536"),// 定位串
                            Content = unpacker.GetStr("21"),// 返回信息
                            ErrorNo = unpacker.GetChar("9001"),// 返回码
                        };

                        rspContent.Add(etfCode);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => {
                    // Failures are not rethrown. The message is stored on the reply, and the
                    // method still returns that reply, so callers must check it for an error.
                    reply.SetError(ex.Message);
                }
            };

            await ufx.Call();
            return reply;
        }

        // from UFTApi.MarginReturn.cs; twin: UFTApi.NormalEntrust.cs NormalEntrust
        /// <summary>
        /// 融资融券委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginEntrust(MarginEntrustRequest request)
        {
            // All the state for this call lives in a handler object, whose methods are used as the
            // pack, unpack and error callbacks. Request and reply have to be assigned before Call
            // runs, because those callbacks read them.
            var handler = new EntrustReplyHandler();
            handler.request = request;
            handler.reply = new Reply<EntrustResponse>();
            // The reply is returned only after the task from Call completes. Any entrust number or
            // error message set by a callback is therefore already on the reply that the caller
            // receives.
            await new UfxFunction()
            {
                FunctionNo = 335002,
                PackerHandler = handler.PackRequest,
                UnPackerHandler = handler.OnUnpackEntrustNo,
                ExceptionHandler = handler.OnEntrustError
            }.Call();
            // On failure the same reply object is returned carrying the error set by
            // OnEntrustError, so callers have to check it for an error rather than expect an
            // exception.
            return handler.reply;
        }

        // from UFTApi.MarginReturn.cs; used only by the MarginEntrust above
        private sealed partial class EntrustReplyHandler
        {
            /// <summary>
            /// This stores the gateway's entrust number from the unpacked result, read as a string,
            /// on the shared reply.
            /// </summary>
            internal void OnUnpackEntrustNo(IT2UnPacker unpacker)
            {
                reply.Response.EntrustNo = unpacker.GetStr(Const.EntrustNo);
            }

            /// <summary>
            /// This records only the exception message, on the same reply that MarginEntrust
            /// returns.
            /// </summary>
            internal void OnEntrustError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }

        // from UFTApi.TradeEntrust.cs; twin: UFTApi.QryRequestAsync.cs HKPriceQryRequestAsync
        public async Task<Reply<HKPriceQryResponse>> TradePriceQry(HKPriceQryRequest request)
        {
            // The callbacks object holds both the request and the reply, so the pack, unpack and
            // error handlers all share the same state. The reply returned is the one they fill.
            HKPriceQryCallbacks callbacks = new HKPriceQryCallbacks
            {
                request = request,
                reply = new Reply<HKPriceQryResponse>()
            };
            await new UfxFunction
            {
                FunctionNo = 330351,
                PackerHandler = callbacks.PackHKPriceQryRequest,
                UnPackerHandler = callbacks.UnpackHKPriceQryResponse,
                ExceptionHandler = callbacks.HandleHKPriceQryError
            }.Call();
            // Returned only after Call completes. Each handler has had its chance to fill the
            // reply or set an error by then.
            return callbacks.reply;
        }

        // from UFTApi.FundSplit.cs; twin: UFTApi_AH AHFundHisEntrustQryAsync
        /// <summary>
        /// 场内份额历史委托查询
        /// </summary>
        public async Task<Reply<AHFundHisEntrustQryResponse>> AHFundHisEntrustQry(AHFundHisEntrustQryRequest request)
        {
            // Lists past fund share orders between BeginDate and EndDate, paged like the
            // current-day query.
            Reply<AHFundHisEntrustQryResponse> reply = new Reply<AHFundHisEntrustQryResponse>();
            await new UfxFunction {
                FunctionNo = 560052,
                PackerHandler = packer => {
                    packer.AddField((T2FieldFactory.FIELD_OP_ENTRUST_WAY.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_OP_STATION.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_BRANCH_NO.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_CLIENT_ID.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_FUND_ACCOUNT.Name), T2PackerFieldType.S, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_PASSWORD.Name), T2PackerFieldType.S, 16000000, 4);
                    // BeginDate and EndDate are sent as integers. Their range bounds which past
                    // orders are returned.
                    packer.AddField((T2FieldFactory.FIELD_BEGIN_DATE.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_END_DATE.Name), T2PackerFieldType.I, 16000000, 4);
                    packer.AddField((T2FieldFactory.FIELD_REQUEST_NUM.Name), T2PackerFieldType.I, 16000000, 4);
                    // In this call the paging fields come in the order RequestNum then
                    // PositionStr, reversed from AHFundEntrustQry. The AddValue order below
                    // matches this, so keep both lists in step if either changes.
                    packer.AddField((T2FieldFactory.FIELD_POSITION_STR.Name), T2PackerFieldType.S, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    // Same index as FIELD_REQUEST_NUM above, then PositionStr, mirroring the
                    // declared field order.
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.PositionStr);
                },
                UnPackerHandler = unpacker => {
                    // Same paging pattern as the current-day query. An empty date range yields an
                    // empty list with no error.
                    List<AHFundHisEntrustQryResponse> result = reply.Result;
                    while(!unpacker.IsEOF){
                        var response_entity = new AHFundHisEntrustQryResponse{
                            EntrustNo  = unpacker.GetStr(T2FieldFactory.FIELD_ENTRUST_NO.Name),
                            BranchNo  = unpacker.GetInt(T2FieldFactory.FIELD_BRANCH_NO.Name),
                            BusinessAmount  = unpacker.GetInt(T2FieldFactory.FIELD_ORDER_TYPE.Name),
                            BusinessBalance  = unpacker.GetDouble(T2FieldFactory.FIELD_BALANCE.Name),
                            BusinessFlag  = unpacker.GetInt(T2FieldFactory.FIELD_BUSINESS_FLAG.Name),
                            BusinessName  = unpacker.GetStr(T2FieldFactory.FIELD_BUSINESS_NAME.Name),
                            ClientId  = unpacker.GetStr(T2FieldFactory.FIELD_CLIENT_ID.Name),
                            CurrDate  = unpacker.GetInt(T2FieldFactory.FIELD_CURR_DATE.Name),
                            CurrTime  = unpacker.GetInt(T2FieldFactory.FIELD_CURR_TIME.Name),
                            Discount  = unpacker.GetDouble(T2FieldFactory.FIELD_DISCOUNT.Name),
                            EntrustAmount  = unpacker.GetInt(T2FieldFactory.FIELD_ENTRUST_AMOUNT.Name),
                            EntrustBalance  = unpacker.GetDouble(T2FieldFactory.FIELD_BALANCE.Name),
                            EntrustStatus  = unpacker.GetChar(T2FieldFactory.FIELD_ENTRUST_STATUS.Name),
                            ExchangeType  = unpacker.GetStr(T2FieldFactory.FIELD_EXCHANGE_TYPE.Name),
                            Fare  = unpacker.GetDouble(T2FieldFactory.FIELD_FARE.Name),
                            FundAccount  = unpacker.GetStr(T2FieldFactory.FIELD_FUND_ACCOUNT.Name),
                            ReportTime  = unpacker.GetInt(T2FieldFactory.FIELD_REPORT_TIME.Name),
                            ReturnCode  = unpacker.GetStr(T2FieldFactory.FIELD_RETURN_CODE.Name),
                            ReturnInfo  = unpacker.GetStr(T2FieldFactory.FIELD_RETURN_INFO.Name),
                            StockAccount  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_ACCOUNT.Name),
                            StockCode  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_CODE.Name),
                            StockName  = unpacker.GetStr(T2FieldFactory.FIELD_STOCK_NAME.Name),
                            TransCode  = unpacker.GetStr(T2FieldFactory.FIELD_TRANS_CODE.Name),
                            PositionStr  = unpacker.GetStr(T2FieldFactory.FIELD_POSITION_STR.Name),
                        };
                        result.Add(response_entity);
                        // Required to reach EOF, as in AHFundEntrustQry.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => {
                    // Errors are reported on the reply, and any rows unpacked before the failure
                    // remain in Result.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
    }
}
