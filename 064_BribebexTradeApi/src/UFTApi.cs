using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生UFT的封装
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        #region ISecuApi 成员
        /// <summary>
        /// This stays null until a caller assigns StockAccountInfos, because nothing in this class
        /// fills it. Readers of StockAccountInfos must allow for null.
        /// </summary>
        private List<Bribebex.TradeApi.StockAccountQryResponse> stockAccountList;

        /// <summary>
        /// The value is fixed, so code that switches on ApiType always sees UFT for this adapter,
        /// whatever requests have been made.
        /// </summary>
        public ApiType ApiType { get { return ApiType.UFT; }  }

        /// <summary>
        ///股东账号
        /// </summary>
        public List<Bribebex.TradeApi.StockAccountQryResponse> StockAccountInfos
        {
            get{ return stockAccountList;}
            set{ stockAccountList = value;}
        }

        /// <summary>
        /// This stays null until ClientName is assigned. The getter and setter pass the value
        /// straight through with no checks.
        /// </summary>
        private string clientLabel;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get{ return clientLabel;}
            set{ clientLabel = value;}
        }

        /// <summary>
        /// This defaults to 0 until SysNodeId is assigned. Nothing here validates its range.
        /// </summary>
        private int sysNodeNumber;
        /// <summary>
        /// 系统节点
        /// </summary>
        public int SysNodeId
        {
            get{ return sysNodeNumber;}
            set { sysNodeNumber = value;}
        }
        /// <summary>
        /// 股东登录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>

        public async Task<Reply<LoginResponse>> Login(LoginRequest request)
        {
            // Login completes with a null reply rather than a Reply object, so a caller that
            // awaits it must check for null before it reads Response or any other member.
            return null;
        }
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

        /// <summary>
        /// 股东信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request)
        {
            // The request is not read. The same reply comes back whatever is passed, including
            // null.
            Reply<StockAccountQryResponse> reply = new Reply<StockAccountQryResponse>();

            return reply;
        }

        /// <summary>
        /// 资金账户查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<FundAccountQryResponse>> QueryFundAccount(FundAccountQryRequest request)
        {
            Reply<FundAccountQryResponse> reply = new Reply<FundAccountQryResponse>();

            return reply;
        }

        /// <summary>
        /// 极速开户验证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<InputConfirmResponse>> InputConfirm(InputConfirmRequest request)
        {
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>();

            return reply;
        }
        /// <summary>
        /// 查询可买数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(EnableBuyQryRequest request)
        {
            Reply<EnableBuyQryResponse> reply = new Reply<EnableBuyQryResponse>();
            // Only this query fills Response with a new, empty EnableBuyQryResponse. The other
            // methods hand back the Reply exactly as its constructor left it, so their Response
            // holds whatever Reply sets by default.
            reply.Response = new EnableBuyQryResponse();

            return reply;
        }
        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> Entrust(EntrustRequest request)
        {
            // Placing an order never contacts a counter here. The returned reply carries no order
            // number or status beyond what Reply sets by default.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }
        /// <summary>
        /// 撤单接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<WithdrawResponse>> Withdraw(WithdrawRequest request)
        {
            // Cancelling does not touch any order state. The reply is only the freshly constructed
            // object.
            Reply<WithdrawResponse> reply = new Reply<WithdrawResponse>();

            return reply;
        }

        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustQryResponse>> QueryEntrust(EntrustQryRequest request)
        {
            Reply<EntrustQryResponse> reply = new Reply<EntrustQryResponse>();

            return reply;
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<DealQryResponse>> QueryDeal(DealQryRequest request)
        {
            Reply<DealQryResponse> reply = new Reply<DealQryResponse>();

            return reply;
        }


        /// <summary>
        /// 持仓查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<PositionQryResponse>> QueryPosition(PositionQryRequest request)
        {
            Reply<PositionQryResponse> reply = new Reply<PositionQryResponse>();

            return reply;
        }

        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalQryResponse>> QueryCapital(CapitalQryRequest request)
        {
            Reply<CapitalQryResponse> reply = new Reply<CapitalQryResponse>();

            return reply;
        }
        /// <summary>
        /// 资金流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlow(CapitalFlowQryRequest request)
        {
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();

            return reply;
        }
        /// <summary>
        /// 资金流水查询超过20条
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowUF20(CapitalFlowQryRequest request)
        {
            // This shares request and response types with QueryCapitalFlow, and its body behaves
            // the same: a new reply with nothing filled in.
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();

            return reply;
        }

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

        /// <summary>
        /// 历史成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisDealQryResponse>> QueryHisDeal(HisDealQryRequest request)
        {
            Reply<HisDealQryResponse> reply = new Reply<HisDealQryResponse>();

            return reply;
        }

        /// <summary>
        /// 交割单查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<DeliveryOrderQryResponse>> QueryDeliveryOrder(DeliveryOrderQryRequest request)
        {
            Reply<DeliveryOrderQryResponse> reply = new Reply<DeliveryOrderQryResponse>();

            return reply;
        }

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

        /// <summary>
        /// ETF代码查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFCodeQryResponse>> QueryETFCode(ETFCodeQryRequest request)
        {
            Reply<ETFCodeQryResponse> reply = new Reply<ETFCodeQryResponse>();

            return reply;
        }

        /// <summary>
        /// 是否成份股查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFComponentQryResponse>> QueryETFComponent(ETFComponentQryRequest request)
        {
            Reply<ETFComponentQryResponse> reply = new Reply<ETFComponentQryResponse>();

            return reply;
        }

        /// <summary>
        /// ETF申赎权限查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFSubcribeQryResponse>> QueryETFSubcribe(ETFSubcribeQryRequest request)
        {
            Reply<ETFSubcribeQryResponse> reply = new Reply<ETFSubcribeQryResponse>();

            return reply;
        }

        #endregion

        #region 内外盘基金
        /// <summary>
        /// 内/外盘母基金回收
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundWithdrawResponse>> AHFundWithdraw(AHFundWithdrawRequest request)
        {
            // This is the only listed-fund operation with its own response type instead of
            // EntrustResponse.
            Reply<AHFundWithdrawResponse> reply = new Reply<AHFundWithdrawResponse>();

            return reply;
        }
        /// <summary>
        /// 内/外盘基金合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundMerge(AHFundMergeRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }
        /// <summary>
        /// 内/外盘基金拆分
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundSplit(AHFundSplitRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }
        /// <summary>
        /// 内/外盘基金股份转托管
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> AHFundTrans(AHFundTransRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();

            return reply;
        }
        /// <summary>
        /// 内/外盘母基金合并拆分金额查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFMergeSplitAmount(LOFMergeSplitAmountQryRequest request)
        {
            Reply<LOFMergeSplitAmountQryResponse> reply = new Reply<LOFMergeSplitAmountQryResponse>();

            return reply;
        }
        /// <summary>
        /// 内外盘基金委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundEntrustQryResponse>> QueryAHFundEntrust(AHFundEntrustQryRequest request)
        {
            Reply<AHFundEntrustQryResponse> reply = new Reply<AHFundEntrustQryResponse>();

            return reply;
        }


        #endregion

    }
}
