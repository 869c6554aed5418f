/*
 * Handles part of the time-momentum view model: it places an order sized to the account's queried
 * maximum buy amount and reports back what is left unplaced. OnRefresh reloads the users,
 * registers each securities user with DataService, then refreshes every plugin. EntrustMaxAmount
 * gets the limit from QueryMaxEntrustAmount, maps a new request id to the entrust info in
 * mUserEntrustResultIds, submits through RegisterForcibly and shows a message. InputConfirm sends
 * an input-confirm request through SecuUser's Api.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Bribebex.PTrade.Algorithm;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 时间动量
    /// </summary>
    public partial class TimeMomentumTradeViewModel : ToolPlugin, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {

        #region 登录初始化

        /// <summary>
        /// InitUsers runs first so mSecuUsers is current. Registrations and plugin refreshes are
        /// then awaited one at a time, in that order; being async void, the method returns to its
        /// caller at the first await.
        /// </summary>
        public async void OnRefresh()
        {
            InitUsers();

            foreach (var item in mSecuUsers)
            {
                await DataService.RegisterUser(item);
            }

            foreach (var item in Plugins)
            {
                await item.OnRefresh();
            }
        }

        #endregion

        #region 页面初始化

        #endregion

        #region 操作

        /// <summary>
        /// 追价委托达到最大委托量
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <param name="creUser"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private async Task<int> EntrustMaxAmount(TimeMomentumEntrustInfo entrustInfo, CreUser creUser, int amount, char entrustType)
        {
            // The caller's entrust type is passed through, so the limit matches the order type
            // that will be sent.
            var enableBuyQryResponse = await QueryMaxEntrustAmount(entrustInfo, creUser, entrustType);
            // On a query error, nothing is sent and the full amount is returned for the caller to
            // handle.
            if(enableBuyQryResponse.HasError)
            {
                return amount;
            }

            // A zero limit also sends nothing and returns the full amount.
            if (enableBuyQryResponse.Response.EnableBuyAmount == 0)
            {
                return amount;
            }
            // Example: amount 1000 with limit 1500 sends 1000 and returns 0; with limit 600, it
            // sends 600 and returns 400.
            if (enableBuyQryResponse.Response.EnableBuyAmount >= amount)
            {
                int requestId = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
                // The id is mapped to this entrust info before RegisterForcibly is called with
                // that same id.
                mUserEntrustResultIds.TryAdd(requestId, entrustInfo);
                RegisterForcibly(entrustInfo, creUser, amount, requestId, entrustType);
                SwerveRequestDisplayMessage(entrustInfo, creUser.FundAccount, amount);
                return 0;
            }
            else
            {
                int requestId = Bribebex.PBOXFAST.Infrastructure.RequestId.New();
                mUserEntrustResultIds.TryAdd(requestId, entrustInfo);
                RegisterForcibly(entrustInfo, creUser, enableBuyQryResponse.Response.EnableBuyAmount, requestId, entrustType);
                SwerveRequestDisplayMessage(entrustInfo, creUser.FundAccount, enableBuyQryResponse.Response.EnableBuyAmount);
                return amount - enableBuyQryResponse.Response.EnableBuyAmount;
            }
        }

        /// <summary>
        /// 查询最大委托量
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <param name="creUser"></param>
        /// <returns></returns>
        private async Task<Reply<EnableBuyQryResponse>> QueryMaxEntrustAmount(TimeMomentumEntrustInfo entrustInfo, CreUser creUser, char entrustType)
        {
            // Price, code and exchange come from the entrust info, account fields from creUser,
            // and the fixed EntrustBs and CashGroupProp values are sent unchanged.
            var request = new SecuMaxBuyQryRequest(creUser)
            {              
                ExchangeType = entrustInfo.ExchangeType,
                StockCode = entrustInfo.StockCode,
                EntrustPrice = entrustInfo.EntrustPrice,
                EntrustBs = '1',
                EntrustProp = EntrustPropConst.Normal,
                EntrustType = entrustType,
                AssetProp = creUser.AssetProp,
                CashGroupProp = '1'
            };

            // The query goes through the given user's own Api, not SecuUser's.
            return await creUser.Api.QuerySecuMaxBuy(request);
        }

        #endregion

        #region 刷新成交信息

        /// <summary>
        /// 从输入确认接口获取当前最新价
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <param name="exchangeType">交易所类型</param>
        private async Task<Reply<InputConfirmResponse>> InputConfirm(string stockCode, string exchangeType)
        {
            // Always uses SecuUser, whichever user will place the order.
            var request = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = EntrustPropConst.Normal,
                StockCode = stockCode,
                ExchangeType = exchangeType
            };

            return await SecuUser.Api.InputConfirm(request);
        }

        #endregion
    }
}
