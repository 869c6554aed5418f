using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Bribebex.License;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PBOXFAST.Infrastructure
{
    public class SecuApiService
    {
        private SecuUser _user;

        #region 对交易API封装

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user"></param>
        public SecuApiService(SecuUser user)
        {
            _user = user;
        }

        /// <summary>
        /// 撤单 同步方式
        /// </summary>
        /// <param name="request">撤单相关参数值</param>
        /// <returns></returns>
        public Task<Reply<WithdrawResponse>> Withdraw(WithdrawRequest request)
        {

            return _user.Api.Withdraw(request);
        }

        /// <summary>
        /// 港股撤单 同步方式
        /// </summary>
        /// <param name="request">撤单相关参数值</param>
        /// <returns></returns>
        public Task<Reply<WithdrawResponse>> HKWithdraw(WithdrawRequest request)
        {
            return _user.Api.HKWithdraw(request);
        }

        /// <summary>
        /// 撤单 异步方式
        /// </summary>
        /// <param name="request">撤单相关参数值</param>
        /// <param name="requestId">请求Id</param>
        /// <returns>-1为发送失败</returns>
        public int WithdrawAsync(WithdrawRequest request, int requestId)
        {
            // The result comes straight from the trading API, where -1 means the request could not
            // be sent; the reply arrives later under requestId.
            return _user.Api.WithdrawAsync(request, requestId);
        }

        /// <summary>
        /// 港股撤单 异步方式
        /// </summary>
        /// <param name="request">撤单相关参数值</param>
        /// <param name="requestId">请求Id</param>
        /// <returns>-1为发送失败</returns>
        public int HKWithdrawAsync(WithdrawRequest request, int requestId)
        {
            return _user.Api.HKWithdrawAsync(request, requestId);
        }

        /// <summary>
        /// ETF申购
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns>合同编号</returns>
        public Task<Reply<EntrustResponse>> ETFApply(ETFApplyRequest request)
        {
            // Both fields are always overwritten here from the cache, so any values the caller put
            // on the request are discarded. The same holds for every ETF apply and redeem method
            // below.
            request.ETFCodeType = getETFCodeType(request.StockCode);
            request.ChannelType = getETSSChannelType(request.StockCode);
            return _user.Api.ETFApply(request);
        }

        /// <summary>
        /// ETF申购（异步方式）
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="requestId">请求Id</param>
        /// <returns>请求Id</returns>
        public int ETFApplyAsync(ETFApplyRequest request, int requestId)
        {
            request.ETFCodeType = getETFCodeType(request.StockCode);
            request.ChannelType = getETSSChannelType(request.StockCode);
            return _user.Api.ETFApplyAsync(request, requestId);
        }

        /// <summary>
        /// ETF赎回
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns>合同编号</returns>
        public Task<Reply<EntrustResponse>> ETFRedeem(ETFRedeemRequest request)
        {
            request.ETFCodeType = getETFCodeType(request.StockCode);
            request.ChannelType = getETSSChannelType(request.StockCode);
            return _user.Api.ETFRedeem(request);
        }

        /// <summary>
        /// ETF赎回（异步方式）
        /// </summary>
        /// <param name="request">参数</param>
        /// <param name="requestId">请求Id</param>
        /// <returns>请求Id</returns>
        public int ETFRedeemAsync(ETFRedeemRequest request, int requestId)
        {
            request.ETFCodeType = getETFCodeType(request.StockCode);
            request.ChannelType = getETSSChannelType(request.StockCode);
            return _user.Api.ETFRedeemAsync(request, requestId);
        }


        /// <summary>
        /// Returns the ETF code type only for CALVORIA, NORRAVEX and ABOSS nodes; every other node type,
        /// and any code found in neither cache, gets '\x00'. The fund-code dictionary is checked
        /// before the stock-code dictionary, so a code present in both takes the fund entry's
        /// value.
        /// </summary>
        private char getETFCodeType(string stockCode)
        {
            char stockCodeType = '\x00';
            if (_user.NodeType == NodeType.CALVORIA || 
                _user.NodeType == NodeType.NORRAVEX || 
                _user.NodeType == NodeType.ABOSS)
                if (_user.TradeData.ETFFundCodeDictionary.ContainsKey(stockCode))
                    stockCodeType = _user.TradeData.ETFFundCodeDictionary[stockCode].ETFCodeType;
                else if (_user.TradeData.ETFStockCodeDictionary.ContainsKey(stockCode))
                    stockCodeType = _user.TradeData.ETFStockCodeDictionary[stockCode].ETFCodeType;

            return stockCodeType;
        }

        /// <summary>
        /// Mirror of getETFCodeType for the channel type, but filled only for UF20 and UFT nodes.
        /// Since the two node sets do not overlap, a request never gets both fields set from the
        /// cache.
        /// </summary>
        private char getETSSChannelType(string stockCode)
        {
            char channelType = '\x00';
            if (_user.NodeType == NodeType.UF20 ||
                _user.NodeType == NodeType.UFT)
                if (_user.TradeData.ETFFundCodeDictionary.ContainsKey(stockCode))
                    channelType = _user.TradeData.ETFFundCodeDictionary[stockCode].ChannelType;
                else if(_user.TradeData.ETFStockCodeDictionary.ContainsKey(stockCode))
                    channelType = _user.TradeData.ETFStockCodeDictionary[stockCode].ChannelType;

            return channelType;
        }


        #endregion
    }
}
