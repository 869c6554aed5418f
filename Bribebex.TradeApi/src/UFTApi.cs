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

        /// <summary>
        /// 股东信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<StockAccountQryResponse>> QueryStockAccount(StockAccountQryRequest request) => StockAccountQry(request);
        /// <summary>
        /// 资金账户查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<FundAccountQryResponse>> QueryFundAccount(FundAccountQryRequest request) => FundAccountQry(request);

        /// <summary>
        /// 极速开户验证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<InputConfirmResponse>> InputConfirm(InputConfirmRequest request) => InputConfirmAsync(request);
        /// <summary>
        /// 查询可买数量
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(EnableBuyQryRequest request) => EnableBuyQryAsync(request);
        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EntrustResponse>> Entrust(EntrustRequest request) => EntrustAsync(request);
        /// <summary>
        /// 撤单接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<WithdrawResponse>> Withdraw(WithdrawRequest request) => WithdrawAsync(request);

        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EntrustQryResponse>> QueryEntrust(EntrustQryRequest request) => EntrustQryAsync(request);
        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<DealQryResponse>> QueryDeal(DealQryRequest request) => DealQryAsync(request);

        /// <summary>
        /// 持仓查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<PositionQryResponse>> QueryPosition(PositionQryRequest request) => FundPositionQry(request);
        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<CapitalQryResponse>> QueryCapital(CapitalQryRequest request) => FundAvailablQry(request);
        /// <summary>
        /// 资金流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlow(CapitalFlowQryRequest request) => DelLogIqry(request);
        /// <summary>
        /// 资金流水查询超过20条
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlowUF20(CapitalFlowQryRequest request) => DaysDelEntrust(request);

        /// <summary>
        /// 历史成交查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <summary>
        /// 交割单查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<DeliveryOrderQryResponse>> QueryDeliveryOrder(DeliveryOrderQryRequest request) => DeliveryOrderQry(request);

        /// <summary>
        /// ETF代码查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<ETFCodeQryResponse>> QueryETFCode(ETFCodeQryRequest request) => ETFCodeQry(request);
        /// <summary>
        /// 是否成份股查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<ETFComponentQryResponse>> QueryETFComponent(ETFComponentQryRequest request) => ETFComponentQry(request);

        /// <summary>
        /// ETF申赎权限查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<ETFSubcribeQryResponse>> QueryETFSubcribe(ETFSubcribeQryRequest request) => ETFSubcribeQry(request);

        #endregion

        #region 内外盘基金
        /// <summary>
        /// 内/外盘母基金回收
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<AHFundWithdrawResponse>> AHFundWithdraw(AHFundWithdrawRequest request) => FundWithdraw(request);
        /// <summary>
        /// 内/外盘基金合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EntrustResponse>> AHFundMerge(AHFundMergeRequest request) => FundMerge(request);
        /// <summary>
        /// 内/外盘基金拆分
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EntrustResponse>> AHFundSplit(AHFundSplitRequest request) => FundSplit(request);
        /// <summary>
        /// 内/外盘基金股份转托管
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<EntrustResponse>> AHFundTrans(AHFundTransRequest request) => FundTrans(request);
        /// <summary>
        /// 内/外盘母基金合并拆分金额查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<LOFMergeSplitAmountQryResponse>> QueryLOFMergeSplitAmount(LOFMergeSplitAmountQryRequest request) => LOFMergeSplitAmountQry(request);
        /// <summary>
        /// 内外盘基金委托查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<Reply<AHFundEntrustQryResponse>> QueryAHFundEntrust(AHFundEntrustQryRequest request) => AHFundEntrustQry(request);

        #endregion

    }
}
