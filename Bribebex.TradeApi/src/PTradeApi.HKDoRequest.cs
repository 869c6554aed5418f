/*
 * Hong Kong stock operations are exposed as thin async methods. Each passes the caller's request
 * object unchanged to the class's shared generic DoRequest and awaits the Reply it returns.
 * DoRequest's two type arguments name the request and response types. No method checks or alters
 * the request, keeps state or calls another, so a null request goes straight to DoRequest.
 */
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 港股交易
    /// </summary>
    public partial class PTradeApi
    {
        /// <summary>
        /// 港股输入确认
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> HKInputConfirm(InputConfirmRequest request)
        {
            // Because this uses return await, an exception thrown synchronously by DoRequest is
            // captured in this method's task and surfaces where the caller awaits it.
            return await DoRequest<InputConfirmRequest,InputConfirmResponse>(request);
        }

        /// <summary>
        /// 查询港股最大可买数量
        /// </summary>
        public async Task<Reply<EnableBuyQryResponse>> QueryHKEnableBuy(EnableBuyQryRequest request)
        {
            return await DoRequest<EnableBuyQryRequest,EnableBuyQryResponse>(request);
        }

        /// <summary>
        /// 港股普通下单
        /// </summary>
        public async Task<Reply<EntrustResponse>> HKEntrust(EntrustRequest request)
        {
            return await DoRequest<EntrustRequest,EntrustResponse>(request);
        }

        /// <summary>
        /// 港股委托撤单
        /// </summary>
        public async Task<Reply<WithdrawResponse>> HKWithdraw(WithdrawRequest request)
        {
            return await DoRequest<WithdrawRequest,WithdrawResponse>(request);
        }

        /// <summary>
        /// 查询港股委托
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> QueryHKEntrust(EntrustQryRequest request)
        {
            return await DoRequest<EntrustQryRequest,EntrustQryResponse>(request);
        }

        /// <summary>
        /// 查询当日港股成交
        /// </summary>
        public async Task<Reply<DealQryResponse>> QueryHKDeal(DealQryRequest request)
        {
            return await DoRequest<DealQryRequest,DealQryResponse>(request);
        }

        /// <summary>
        /// 查询港股持仓
        /// </summary>
        public async Task<Reply<PositionQryResponse>> QueryHKPosition(PositionQryRequest request)
        {
            return await DoRequest<PositionQryRequest,PositionQryResponse>(request);
        }

        /// <summary>
        /// 港股买卖档价位查询
        /// </summary>
        public async Task<Reply<HKPriceQryResponse>> QueryHKPrice(HKPriceQryRequest request)
        {
            // The order, cancel and position calls use unprefixed types, but this query and the
            // two history queries below use HK-prefixed request and response types.
            return await DoRequest<HKPriceQryRequest,HKPriceQryResponse>(request);
        }

        /// <summary>
        /// 查询港股历史委托
        /// </summary>
        public async Task<Reply<HKHisEntrustQryResponse>> QueryHKHisEntrust(HKHisEntrustQryRequest request)
        {
            return await DoRequest<HKHisEntrustQryRequest,HKHisEntrustQryResponse>(request);
        }

        /// <summary>
        /// 查询港股历史成交
        /// </summary>
        public async Task<Reply<HKHisDealQryResponse>> QueryHKHisDeal(HKHisDealQryRequest request)
        {
            return await DoRequest<HKHisDealQryRequest,HKHisDealQryResponse>(request);
        }
        
        /// <summary>
        /// 查询港股资金
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> QueryHKCapital(CapitalQryRequest request)
        {
            // This uses the same CapitalQryRequest and CapitalQryResponse pair as
            // QueryMarginEnFinCapital in the margin file. The two calls differ only in what the
            // caller puts in the request.
            return await DoRequest<CapitalQryRequest,CapitalQryResponse>(request);
        }
    }
}
