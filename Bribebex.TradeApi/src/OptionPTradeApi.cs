/*
 * Implements the option trading API as a thin layer over a T2 data handler. Each public
 * Task-returning method forwards its request to a matching request method of this partial class
 * and returns that awaitable reply unchanged. The handler comes either from the shared
 * UcfContext.T2 or from the constructor argument, and both constructors bind the same two pack
 * delegates. OnEntrustReturn is the one method here with real logic: it turns raw entrust push
 * data into an OptionQryEntrustResponse by reading fields by name. The account list, client name
 * and subsystem number are plain settable state for callers.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Source of unpackers and subscribers. It is not readonly, but only the constructors shown
        /// assign it.
        /// </summary>
        private IT2DataHandler t2DataHandler;
        /// <summary>
        /// Bound to PackHeader in both constructors; being readonly, it cannot be rebound after
        /// construction.
        /// </summary>
        private readonly Action<IT2Packer> packSender;
        /// <summary>
        /// Bound to PackRequest in both constructors and, like packSender, fixed once the object is
        /// built.
        /// </summary>
        private readonly Action<IT2Packer, IRequest> packRequestSender;
        /// <summary>
        /// 账户（用于查询托管单元）
        /// </summary>
        private List<StockAccountQryResponse> stockAccounts;

        /// <summary>
        /// 客户端名称
        /// </summary>
        private string clientName;
        /// <summary>
        /// 交易子系统编号
        /// </summary>
        private int sysNodeId;

        public ApiType ApiType
        {
            // Always reports Option, whatever the instance state.
            get { return ApiType.Option; }
        }

        /// <summary>
        /// Hands out the same list object held in stockAccounts, so callers share one list; it
        /// stays null until something assigns it.
        /// </summary>
        public List<StockAccountQryResponse> StockAccountInfos
        {
            get { return stockAccounts; }
            set { stockAccounts = value; }
        }

        public string ClientName
        {
            get
            {
                return clientName;
            }

            set
            {
                clientName = value;
            }
        }

        public int SysNodeId
        {
            get
            {
                return sysNodeId;
            }

            set
            {
                sysNodeId = value;
            }
        }

        /// <summary>
        /// Reads UcfContext.T2 once, at construction, so a later reassignment of UcfContext.T2 does
        /// not reach an existing instance.
        /// </summary>
        public OptionPTradeApi()
        {
            packSender = PackHeader;
            packRequestSender = PackRequest;
            t2DataHandler = UcfContext.T2;
        }

        /// <summary>
        /// Same wiring as the default constructor, except that the handler is the one passed in
        /// rather than the global one.
        /// </summary>
        public OptionPTradeApi(IT2DataHandler t2) {
            packSender = PackHeader;
            packRequestSender = PackRequest;
            t2DataHandler = t2;
        }

        public MC2Subscriber GetSubscriber(string name)
        {
            // Every subscriber created here gets the same fixed arguments 30000, 256 and 512; only
            // the name varies.
            return t2DataHandler.GetSubscriber(name, 30000, 256, 512);
        }

       /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="request">登陆请求实体</param>
        /// <returns>登陆应答实体任务，使用await</returns>
        public Task<Reply<LoginResponse>> Login(LoginRequest request)
        {
            // This and the following public methods only forward their request, so any reply,
            // error or exception comes from the method they call.
            return LoginAsync(request);
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="request">登出请求实体</param>
        /// <returns>登出应答实体任务，使用await</returns>
        public Task<Reply<LogoutResponse>> Logout(LogoutRequest request)
        {
            return LogoutAsync(request);
        }

        /// <summary>
        /// 查询可买标的券合约
        /// </summary>
        /// <param name="request">查询请求，查全部传空即可</param>
        /// <returns>查询可买标的券合约应答任务，使用await</returns>
        public Task<Reply<OptionQryOptionCodeResponse>> QueryOptionCode(OptionQryOptionCodeRequest request)
        {
            return OptionQryOptionCode(request);
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="request">委托请求</param>
        /// <returns>委托应答任务，使用await</returns>
        public Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            return OptionEntrust(request);
        }
        
        
        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request">委托查询请求</param>
        /// <returns>委托查询应答任务，使用await</returns>
        public Task<Reply<OptionQryEntrustResponse>> QueryEntrust(OptionQryEntrustRequest request)
        {
            return OptionQryEntrust(request);
        }

        /// <summary>
        /// Decodes one entrust record from raw bytes. It returns null when the unpacker reports
        /// empty, otherwise a filled response. Fields absent from the packet fall back to 0, an
        /// empty string or the character '0'.
        /// </summary>
        public OptionQryEntrustResponse OnEntrustReturn(byte[] data)
        {
            OptionQryEntrustResponse response = null;
            IT2UnPacker t2 = t2DataHandler.GetT2UnPacker(data);
            if (!t2.IsEmpty)
            {
                response = new OptionQryEntrustResponse()
                {
                    InitDate = t2.GetInt("init_date", 0),
                    BatchNo = t2.GetInt("batch_no", 0),
                    ExchangeType = t2.GetStr("exchange_type", ""),
                    FundAccount = t2.GetStr("fund_account", ""),
                    OptionCode = t2.GetStr("option_code", ""),
                    EntrustBS = t2.GetChar("entrust_bs", '0'),
                    EntrustOC = t2.GetChar("entrust_oc", '0'),
                    CoveredFlag = t2.GetChar("covered_flag", '0'),
                    EntrustAmount = t2.GetInt("entrust_amount", 0),
                    EntrustStatus = t2.GetChar("entrust_status", '0'),
                    EntrustType = t2.GetChar("entrust_type", '0'),
                    BusinessAmount = t2.GetInt("business_amount", 0),
                    BusinessBalance = t2.GetDouble("business_balance", 0d),
                    CancelInfo = t2.GetStr("cancel_info", ""),
                    HashValue = t2.GetStr("hash_value", ""),
                };
                response.EntrustNo = ReadErrorMessage(t2);
                // The entrust number is reformatted together with the exchange type, so
                // ExchangeType must already be set. The initializer above sets it before this
                // step.
                response.EntrustNo = FormatEntrustNo(response.EntrustNo, response.ExchangeType);
            
                
                // report_time is read only when the column exists; without it ReportTime keeps its
                // default and the check below applies.
                if (t2.FindColIndex("report_time") >= 0)
                {
                    response.ReportTime = t2.GetInt("report_time", 0);
                }
                // A zero time, whether the column is absent or holds 0, is replaced by the local
                // clock as an HHmmss integer. For example, at 09:30:05 the string "093005" parses
                // to 93005, so times before 10:00 have five digits.
                if (response.ReportTime == 0)
                {
                    response.ReportTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                }
                // entrust_prop is optional as well; when the column is missing, EntrustProp is
                // left at the response's default.
                if (t2.FindColIndex("entrust_prop") >= 0)
                {
                    response.EntrustProp = t2.GetStr("entrust_prop", "");
                }
                // In XC mode the packet names the prices price and trade_price; otherwise it names
                // them entrust_price and business_price. Either way a missing field yields 0.
                response.EntrustPrice = UfxCallback.IsXCMode ? t2.GetDouble("price", 0d) : t2.GetDouble("entrust_price", 0d);
                response.BusinessPrice = UfxCallback.IsXCMode ? t2.GetDouble("trade_price", 0d) : t2.GetDouble("business_price", 0d);
            }

            // Runs on both the empty and the filled path, after all values have been copied into
            // the response.
            t2DataHandler.ReleaseT2UnPacker(t2);

            return response;
        }
        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request">成交查询请求</param>
        /// <returns>成交查询应答任务，使用await</returns>
        public Task<Reply<OptionQryDealResponse>> QueryDeal(OptionQryDealRequest request)
        {
            return ReqOptionQryDeal(request);
        }

        /// <summary>
        /// 资产查询
        /// </summary>
        /// <param name="request">资产查询请求</param>
        /// <returns>资产查询应答任务，使用await</returns>
        public Task<Reply<OptionQryAssetResponse>> QueryAsset(OptionQryAssetRequest request)
        {
            return ReqOptionQryAsset(request);
        }

        /// <summary>
        /// 持仓查询
        /// </summary>
        /// <param name="request">持仓查询请求</param>
        /// <returns>持仓查询应答任务，使用await</returns>
        public Task<Reply<OptionQryPositionResponse>> QueryPosition(OptionQryPositionRequest request)
        {
            return QryPositionAsync(request);
        }
        
        /// <summary>
        /// 行权分配查询
        /// </summary>
        /// <param name="request">行权分配查询请求</param>
        /// <returns>行权分配查询应答任务，使用await</returns>
        public Task<Reply<OptionQryEnAmountResponse>> QueryEnAmount(OptionQryEnAmountRequest request)
        {
            return QryEnAmount(request);
        }
        
        /// <summary>
        /// 担保证券查询
        /// </summary>
        /// <param name="request">担保证券查询请求</param>
        /// <returns>担保证券查询应答任务，使用await</returns>
        public Task<Reply<OptionQryCoveredResponse>> QueryCovered(OptionQryCoveredRequest request)
        {
            return QryCovered(request);
        }
        
        /// <summary>
        /// 备兑证券划转
        /// </summary>
        /// <param name="request">备兑证券划转请求</param>
        /// <returns>备兑证券划转应答任务，使用await</returns>
        public Task<Reply<OptionCoveredTransResponse>> OptionCoveredTrans(OptionCoveredTransRequest request)
        {
            return CoveredTrans(request);
        }
        
        /// <summary>
        /// 查询资金账号
        /// </summary>
        /// <param name="request">查询资金账号请求</param>
        /// <returns>查询资金账号任务，使用await</returns>
        public Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request)
        {
            return StockAccountQryReq(request);
        }

        /// <summary>
        /// 查询账户#2019/9/3
        /// </summary>
        /// <param name="request">查询账户请求</param>
        /// <returns>查询账户任务，使用await</returns>
        public Task<Reply<AccountQryResponse>> QueryAccount(AccountQryRequest request)
        {
            return AccountQryReq(request);
        }

        /// <summary>
        /// 银行信息查询
        /// </summary>
        /// <param name="request">查询银行信息请求</param>
        /// <returns>查询银行信息任务，使用await</returns>
        public Task<Reply<BankInfoQryResponse>> BankInfoQuery(BankInfoQryRequest request)
        {
            return BankInfoQryReq(request);
        }

        /// <summary>
        /// 流水号信息查询
        /// </summary>
        /// <param name="request">查询流水号请求</param>
        /// <returns>查询流水号信息任务，使用await</returns>
        public Task<Reply<SerialNoQryResponse>> SerialNoQuery(SerialNoQryRequest request)
        {
            return QrySerialNoAsync(request);
        }

        /// <summary>
        /// 银证转账流水信息查询
        /// </summary>
        /// <param name="request">查询银证转账流水请求</param>
        /// <returns>查询银证转账流水信息任务，使用await</returns>
        public Task<Reply<BankTransferQryResponse>> BankTransferQuery(BankTransferQryRequest request)
        {
            return QryBankTransferAsync(request);
        }

        /// <summary>
        /// 银证转账
        /// </summary>
        /// <param name="request">银证转账请求</param>
        /// <returns>银证转账任务，使用await</returns>
        public Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            return BankSecuTransferAsync(request);
        }

        public Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
        {
            // Challenge is not offered by this API and always throws, as in the other option API.
            throw new NotSupportedException();
        }
    }
}
