/*
 * Places stock buy or sell orders for the limit-up order panel, choosing every field from either
 * the buy-side or the sell-side properties by comparing entrustBS with
 * InputConfirm.ENTRUST_BS_BUY. DoSplitEntrust is the entry point. It sends a single order through
 * DoEntrust, or splits the amount with TradeHelper and hands the list to DoBatchEntrust. Both
 * order paths build a margin request against CreUser when UseCredit is set, and a plain request
 * against SecuUser otherwise. Each request also records TradeMenuId as its source.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// PC端涨停板抢单界面
    /// </summary>
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {

        /// <summary>
        /// 下单
        /// </summary>
		/// <returns></returns>
        private async Task<Reply> DoSplitEntrust(char entrustBS)
        {
            // Any entrustBS other than ENTRUST_BS_BUY takes the sell-side values here and in every
            // method below.
            var splitType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.SplitTypeBuy : this.SplitTypeSell;
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            // A null amount becomes 0 rather than blocking the order, so the zero amount is passed
            // on unchanged.
            var entrustAmount = (entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustAmountBuy : this.EntrustAmountSell) ?? 0;

            // The order skips splitting only when both conditions hold. If isSplitEntrust is set,
            // even NoSplit goes through the split list.
            if (splitType == SplitTypeEnum.NoSplit && !this.isSplitEntrust)
            {
                return await this.DoEntrust(entrustBS);
            }

            // The total amount is broken into per-order amounts using the side's split type, stock
            // type, exchange, entrust property and the user's node type.
            var amountList = TradeHelper.GetSplitAmountList(splitType, SplitModeEnum.SecuSplit, stockType, exchangeType, entrustProp, entrustAmount, true, this.User.NodeType);
            // The ceiling is read from settings on every call, so a change takes effect on the
            // next order without a restart.
            var maxCount = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
            // When the split yields more orders than the ceiling, the whole batch is refused and
            // not a single order is sent. For example, a ceiling of 50 rejects a 51-entry list
            // outright.
            if (amountList.Count > maxCount)
            {
                var reply = new Reply();
                reply.SetError("大智慧版涨停板抢单组件单次最多可发起50笔委托");
                return reply;
            }
            // Each entry of amountList becomes one order in the batch.
            return await this.DoBatchEntrust(amountList, entrustBS);
        }


        /// <summary>
        /// 单笔下单
        /// </summary>
        /// <returns></returns>
        internal async Task<Reply> DoEntrust(char entrustBS)
        {
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockCodeBuy : this.StockCodeSell;
            var entrustAmount = (entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustAmountBuy : this.EntrustAmountSell) ?? 0;
            // The entrust type and price are computed for both account kinds, but the entrust type
            // is set only on the margin request.
            var entrustType = this.GetEntrustType(stockCode, exchangeType, entrustBS);
            double entrustPriceFloat = this.GetMarketEntrustPrice(entrustBS, stockType, entrustProp, exchangeType);

            // UseCredit decides which account and API are used. Credit orders go through CreUser
            // and MarginEntrust, and all other orders go through SecuUser and Entrust.
            if (this.UseCredit)
            {
                var request = new MarginEntrustRequest(this.CreUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPriceFloat,
                    EntrustBs = entrustBS,
                    EntrustProp = entrustProp,
                    EntrustType = entrustType
                };
                request.AssetProp = this.CreUser.AssetProp;
                // The boolean setting is converted to the character '1' or '0' that the request
                // field holds.
                request.RegisteSureFlag = SettingService.Read<bool>("RegisteSureFlag") ? '1' : '0';
                #region 交易活动统计
                // Tags the order with the menu it came from, for trading-activity statistics.
                request.PtEntrustSrc = this.TradeMenuId;
                #endregion
                return await this.CreUser.Api.MarginEntrust(request);
            }
            else
            {
                var request = new EntrustRequest(this.SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPriceFloat,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBS,
                    EntrustProp = entrustProp
                };
                #region 交易活动统计
                request.PtEntrustSrc = this.TradeMenuId;
                #endregion
                return await this.SecuUser.Api.Entrust(request);
            }
        }

        /// <summary>
        /// 批量委托
        /// </summary>
        /// <param name="amountList"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        internal async Task<Reply> DoBatchEntrust(List<int> amountList, char entrustBS)
        {
            var stockType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.StockCodeBuy : this.StockCodeSell;
            var entrustType = this.GetEntrustType(stockCode, exchangeType, entrustBS);
            var entrustProp = entrustBS == InputConfirm.ENTRUST_BS_BUY ? this.EntrustPropBuy : this.EntrustPropSell;
            // The price is resolved once and shared by every order in the batch. Only the amount
            // differs between requests.
            double entrustPrice = this.GetMarketEntrustPrice(entrustBS, stockType, entrustProp, exchangeType);
            if (this.UseCredit)
            {
                // This factory turns one split amount into a complete margin request. It captures
                // the values resolved above, so every request in the batch matches except for its
                // amount.
                Func<int, MarginEntrustRequest> func = (i) =>
                {
                    var request = new MarginEntrustRequest(this.CreUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        EntrustAmount = i,
                        EntrustPrice = entrustPrice,
                        EntrustBs = entrustBS,
                        EntrustProp = entrustProp,
                        EntrustType = entrustType
                    };
                    request.AssetProp = this.CreUser.AssetProp;
                    // Because this setting is read inside the factory, it is read again for each
                    // request the factory builds.
                    request.RegisteSureFlag = SettingService.Read<bool>("RegisteSureFlag") ? '1' : '0';
                    #region 交易活动统计
                    request.PtEntrustSrc = this.TradeMenuId;
                    #endregion
                    return request;
                };

                // The amount list and the factory go to DoMarginBatchEntrust, whose reply is
                // returned as-is.
                return await this.DoMarginBatchEntrust(amountList, func);
            }
            else
            {
                // This is the cash-account counterpart of the factory above. It sets no
                // EntrustType, AssetProp or RegisteSureFlag.
                Func<int, EntrustRequest> func = (i) =>
                {
                    var request = new EntrustRequest(this.SecuUser)
                    {
                        ExchangeType = exchangeType,
                        EntrustBs = entrustBS,
                        StockCode = stockCode,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = i,
                        EntrustProp = entrustProp,
                    };
                    #region 交易活动统计
                    request.PtEntrustSrc = this.TradeMenuId;
                    #endregion
                    return request;
                };
                // The amount list and the factory go to DoEntrustBatchEntrust, whose reply is
                // returned as-is.
                return await this.DoEntrustBatchEntrust(amountList, func);
            }
        }
    }
}
