/*
 * Sends stock orders and runs the related account queries. SubmitEntrust reads the buy-side or
 * sell-side state according to entrustBs ('1' selects buy, anything else sell) and settles the
 * final price. It then either sends one order through Entrust or splits a large quantity and sends
 * the pieces through BatchEntrust. Both senders use the ordinary account (SecuUser) when the
 * side's entrust type is '0' and the credit account (CreUser) otherwise. The remaining methods
 * wrap the enable-quantity query, the credit maximum query and the stock lookup made while input
 * is typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        /// <summary>
        /// 下单(数量超过拆单阈值时拆单批量下单)
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="entrustAmountBuy"></param>
        /// <returns></returns>
        private async Task<Reply> SubmitEntrust(char entrustBs, int entrustAmountBuy)
        {
            // Every value below is picked by the same '1' test, so a call never mixes buy and sell
            // settings.
            var stockType = entrustBs == '1' ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBs == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var price = entrustBs == '1' ? this.EntrustPriceBuy : this.EntrustPriceSell;
            // A null price on the chosen side falls back to GetDefaultPrice for that side.
            var entrustPrice = price ?? this.GetDefaultPrice(entrustBs);
            var entrustProp = entrustBs == '1' ? this.EntrustPropBuy.Key : this.EntrustPropSell.Key;
            // On the buy side the amount passed in by the caller is used; on the sell side the
            // view model's own sell amount is used.
            var entrustAmount = entrustBs == '1' ? entrustAmountBuy : this.EntrustAmountSell;

            // Price replacement is skipped entirely for the two listed stock types, which keep the
            // entered price.
            if (stockType != "<stock-type-1>" && stockType != "<stock-type-2>")
            {
                // When registration applies, the property is among the registration properties and
                // the exchange matches, the entered price is also kept. This is a substring test
                // on a string, not a list lookup.
                if (!(this.IsRegistration && "<registration-entrust-props>".Contains(entrustProp) && exchangeType == "<exchange-type>"))
                {
                    // In every other case, a property found in the listed market properties drops
                    // the entered price in favour of GetDefaultPrice.
                    if ("<market-entrust-props>".Contains(entrustProp))
                    {
                        entrustPrice = this.GetDefaultPrice(entrustBs);
                    }
                }
            }

            // Only an amount strictly above the configured threshold is split. For example, with a
            // threshold of 1000, an order of 1000 goes out whole, while 2500 goes to the split
            // path.
            if (entrustAmount > SettingService.Read<int>("<split-threshold-setting>"))
            {
                // How the quantity is divided is decided by TradeHelper from the stock type,
                // exchange, property and user node type. Only the resulting list of piece amounts
                // is used here.
                var amounts = TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, SplitModeEnum.SecuSplit, stockType, exchangeType, entrustProp, entrustAmount.Value, true, SecuUser.NodeType);
                // If the split would produce more pieces than the configured maximum, an error
                // reply is returned and no order is sent at all.
                if (amounts.Count > SettingService.Read<int>("<split-max-count-setting>"))
                {
                    var reply = new Reply();
                    reply.SetError("<split-count-exceeded-message>");
                    return reply;
                }
                // All pieces share the price settled above; only the amounts differ.
                return await BatchEntrust(entrustBs, entrustPrice, amounts);
            }

            // Non-split path: the whole amount goes out as one order.
            return await Entrust(entrustBs, entrustPrice, entrustAmount.Value);
        }

        /// <summary>
        /// 获取可买可卖数量
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="price"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        private async Task<Reply<EnableBuyQryResponse>> GetEnableQuery(string stockCode, string exchangeType, double price, string entrustProp)
        {
            // The side is fixed to buy ('1') whatever the caller is doing, and the query runs
            // against the ordinary account.
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = '1'
            };
            // The menu id is sent with the query so the request carries the same source tag that
            // the orders use.
            request.PtEntrustSrc = TradeMenuId;

            // The query goes through the company-specific service resolved for SecuUser, not
            // directly through SecuUser.Api.
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }

        /// <summary>
        /// 获取最大可卖
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="price"></param>
        /// <param name="entrustBs"></param>
        /// <param name="entrustProp"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        private async Task<Reply<EnableBuyQryResponse>> GetEnableQueryMax(string exchangeType, string stockCode, double price, char entrustBs, string entrustProp, char entrustType)
        {
            // Unlike GetEnableQuery, this query runs against the credit account and takes the side
            // from the caller. It also carries the account's asset property and a fixed cash group
            // property of '1'.
            var maxBuyRequest = new SecuMaxBuyQryRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustBs = entrustBs,
                EntrustProp = entrustProp,
                EntrustType = entrustType,
                AssetProp = CreUser.AssetProp,
                CashGroupProp = '1'
            };

            return await CreUser.Api.QuerySecuMaxBuy(maxBuyRequest);
        }

        /// <summary>
        /// 买卖入口(融资融券，受信)
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <returns></returns>
        private async Task<Reply> Entrust(char entrustBs, double entrustPrice, int entrustAmount)
        {
            // The side-specific values are read again here rather than passed in from
            // SubmitEntrust. Only the price and amount come from the caller.
            var entrustType = entrustBs == '1' ? this.EntrustTypeBuy : this.EntrustTypeSell;
            var exchangeType = entrustBs == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBs == '1' ? this.StockCodeBuy : this.StockCodeSell;
            var entrustProp = entrustBs == '1' ? this.EntrustPropBuy.Key : this.EntrustPropSell.Key;
            var isCashGroupProp = entrustBs == '1' ? this.IsCashGroupPropBuy : this.IsCashGroupPropSell;

            // Entrust type '0' routes to an ordinary order on SecuUser; any other type goes to a
            // margin order on CreUser.
            if (entrustType.EntrustType == '0')
            {
                var req = new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = this._entrustWay,
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBs,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = this.TradeMenuId,
                    OpStation = this._opStation
                };
                return await this.SecuUser.Api.Entrust(req);
            }
            // Credit orders use the credit-specific entrust way and station, and they also send
            // the entrust type. The confirmation flag is '1' when the TradeForceConfirmApply
            // setting is on, and the cash group property is '2' when the side's flag is set, else
            // '1'.
            var request = new MarginEntrustRequest(CreUser)
            {
                OpEntrustWay = this._creditEntrustWay,
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBs,
                EntrustType = entrustType.EntrustType,
                EntrustProp = entrustProp,
                RegisteSureFlag = SettingService.Read<bool>("TradeForceConfirmApply") ? '1' : '0',
                CashGroupProp = isCashGroupProp ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this._creditOpStation
            };

            // The reply from the credit API is returned unchanged to the caller.
            return await CreUser.Api.MarginEntrust(request);

        }

        /// <summary>
        /// 买卖批量下单(融资融券，受信)
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmounts"></param>
        /// <returns></returns>
        private async Task<Reply> BatchEntrust(char entrustBs, double entrustPrice, List<int> entrustAmounts)
        {
            // The same side selection as in Entrust is used; the two methods must build matching
            // fields so split and unsplit orders look alike.
            var entrustType = entrustBs == '1' ? this.EntrustTypeBuy : this.EntrustTypeSell;
            var exchangeType = entrustBs == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBs == '1' ? this.StockCodeBuy : this.StockCodeSell;
            var entrustProp = entrustBs == '1' ? this.EntrustPropBuy.Key : this.EntrustPropSell.Key;
            var isCashGroupProp = entrustBs == '1' ? this.IsCashGroupPropBuy : this.IsCashGroupPropSell;

            // Routing follows the same '0' test as Entrust, so every piece of a batch goes to the
            // same account.
            if (entrustType.EntrustType == '0')
            {
                // One request is built per amount, in list order. Price, code and property are
                // identical across all requests.
                var reqs = entrustAmounts.Select(amount => new EntrustRequest(this.SecuUser)
                {
                    OpEntrustWay = this._entrustWay,
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = amount,
                    EntrustBs = entrustBs,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = this.TradeMenuId,
                    OpStation = this._opStation
                }).ToList();
                return await this.SecuUser.BatchEntrust(reqs);
            }
            // TradeForceConfirmApply is read once per request inside the projection rather than
            // once for the whole batch.
            var requests = entrustAmounts.Select(amount => new MarginEntrustRequest(CreUser)
            {
                OpEntrustWay = this._creditEntrustWay,
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = amount,
                EntrustBs = entrustBs,
                EntrustType = entrustType.EntrustType,
                EntrustProp = entrustProp,
                RegisteSureFlag = SettingService.Read<bool>("TradeForceConfirmApply") ? '1' : '0',
                CashGroupProp = isCashGroupProp ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this._creditOpStation
            }).ToList();

            // The whole list is handed to the credit user's batch call, and its single reply is
            // returned.
            return await CreUser.BatchEntrust(requests);
        }

        /// <summary>
        /// 输入时查询证券代码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> InputConfirm(InputConfirmRequest request)
        {
            // The lookup goes through the company service chosen for SecuUser, even when the
            // credit account is in use.
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }
    }
}
