/*
 * Turns a triggered strategy into a stock order and sends it. The order price comes from the quote
 * snapshot. The quantity comes from the buy balance, a position or a sell limit, capped by what
 * the broker reports as available. TryTriggerStrategy returns false at the first failed check. It
 * returns true once Entrust has been called, so true means the order was submitted, not that it
 * was accepted. The other members save all trade infos to the server as JSON, withdraw an existing
 * order, and fetch the stock info that the sell path needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        private async Task<bool> TryTriggerStrategy(MultiStrategyTradeInfo info, IStrategy strategy, QuoteSnapshot snapshot)
        {
            int entrustAmount;
            // A break-even call-auction sell during the opening auction cancellation period uses
            // the UpPrice level. Every other case parses the name of EntrustHandicap into
            // Handicap, so that name must match a Handicap member or Enum.Parse throws.
            double entrustPrice = strategy.StrategyType == StrategyType.SellAtBreakEvenCallAution && snapshot.TradeStatus == TradeStatus.OpenAuctionPeriodCancellationPeriod
                ? QuoteHelper.GetHandicapPrice(snapshot, Handicap.UpPrice)
                : QuoteHelper.GetHandicapPrice(snapshot, (Handicap)Enum.Parse(typeof(Handicap), strategy.EntrustHandicap.ToString()));
            if (DoubleHelper.DoubleLessThanEquals(entrustPrice, 0))
            {
                LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨┐╤Ç╨╛╨╕╤ü╤à╨╛╨┤╨╕╤é ╤ü╨▒╨╛╨╣ ╨┐╤Ç╨╛╨▓╨╡╤Ç╨║╨╕ ╤å╨╡╨╜╨░╤ç╤ü╤é╨╛╨╕╤é.", strategy.StrategyKey), TORREBEX.Log.HSLogLevel.Warn);
                return false;
            }
            // '1' selects the buy path. Any other EntrustBS value is treated as a sell.
            if (strategy.EntrustBS == '1')
            {
                // Asks how many shares can be bought at entrustPrice. An error reply aborts the
                // trigger.
                var enableBuyResponse = await GetEnableBuyQuery(info.StockCode, info.ExchangeType, entrustPrice, "0", '1');
                if (enableBuyResponse.HasError)
                {
                    LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨╖╨░╨┐╤Ç╨╛╤ü ╨┐╨╛╨║╤â╨┐╨╛╤é╨╕╨╜╨╛╨▒╨╛╤Ç╨╛╨╕╨╜╤ï╨╛╨╛╤Ç ╨┐╤Ç╨╛╨╕╤ü╤à╨╛╨┤╨╕╤é ╤ü╨▒╨╛╨╣ ╨╛╤ê╨╗╨╛╨▒╨║╨░─Б─Б{1}", strategy.StrategyKey, enableBuyResponse.ErrorInfo), TORREBEX.Log.HSLogLevel.Warn);
                    return false;
                }
                var maxEnableBuy = enableBuyResponse.Response.EnableBuyAmount;
                var buyAmount = info.BuyBalance == null ? 0
                    : Utility.Round((int)((info.BuyBalance * 10000d) / entrustPrice), info.EntrustAmountInterval);

                // Takes the smaller of the computed amount and the broker's maximum buyable
                // amount.
                entrustAmount = buyAmount > maxEnableBuy ? maxEnableBuy : buyAmount;
                LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨▓╤ï╤ü╤é╨░╨▓╨╗╤Å╨╡╨╝╨╛╨╡ ╨╖╨╜╨░╤ç╨╡╨╜╨╕╨╡ {1} ╤ê╨░╨│{2} ╨┤╨╛╤ü╤é╤â╨┐╨╜╨╛╨╡ ╨║ ╨┐╨╛╨║╤â╨┐╨║╨╡ ╨╖╨╜╨░╤ç╨╡╨╜╨╕╨╡ {3}", strategy.StrategyKey, info.BuyBalance, info.StockCode, maxEnableBuy) +
                         string.Format(", ╤ä╨░╨║╤é╨╕╤ç╨╡╤ü╨║╨╕╨╡ ╨║╨╛╨╗╨╕╤ç╨╡╤ü╤é╨▓╨╛ ╨┤╨╗╤Å ╨║╨╛╤é╨╛╤Ç╤ï╤à ╨╖╨░╨║╨░╨╖ {0}.", entrustAmount), TORREBEX.Log.HSLogLevel.Info);
            }
            else
            {
                if (strategy.StrategyType == StrategyType.SellAtBreakEvenCallAution)
                {
                    // Sells the whole sellable amount of the first position whose code matches. If
                    // there is no such position, the amount is 0.
                    var amount = SecuUser.TradeData.PositionInfos.FirstOrDefault(x => x.StockCode == info.StockCode)?.EnableAmount;
                    entrustAmount = amount ?? 0;
                    LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨┐╤Ç╨╕╤ê╨╗╨╛ {1} ╨╢╨╡╨╜╨╕╤é╤î/╨┐╤Ç╨╛╨┤╨░╤é╤î", strategy.StrategyKey, entrustAmount), TORREBEX.Log.HSLogLevel.Info);
                }
                else
                {
                    // Other sells first fetch stock info. That reply is the input
                    // GetEnableSellAmount needs.
                    var SellInputconfirm = await InputConfirm(info.StockCode, info.ExchangeType);
                    if (SellInputconfirm.HasError)
                    {
                        LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨╖╨░╨┐╤Ç╨╛╤ü ╨┐╨╛╨║╤â╨┐╨╛╤é╨╕╨╜╨╛╨▒╨╛╤Ç╨╛╨╕╨╜╤ï╨╛╨╛╤Ç ╨┐╤Ç╨╛╨┤╨░╤Ä╤ë╨╕╤ç╨╡╤ü╨║╨░╨╡╨╡ ╨┐╤Ç╨╛╨╕╤ü╤à╨╛╨┤╨╕╤é ╤ü╨▒╨╛╨╣ ╨┐╤å╨╡╨╗╨╛╤é╨╜╨░╤ä╨╕╨┤╨╕╨║╨░╤å╨╕╨╕ ─Б─Б{1}", strategy.StrategyKey, SellInputconfirm.ErrorInfo), TORREBEX.Log.HSLogLevel.Warn);
                        return false;
                    }
                    var enableSellAmount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(SellInputconfirm.Response, entrustPrice, "0");
                    // A null SellAmount gives 0. Otherwise the requested amount is capped at the
                    // sellable amount.
                    entrustAmount = info.SellAmount==null? 0:(info.SellAmount > enableSellAmount ? enableSellAmount.Value : info.SellAmount.Value);
                    LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨┐╤Ç╨╕╤ê╨╗╨╛ {1} ╨╢╨╡╨╜╨╕╤é╤î/╨┐╤Ç╨╛╨┤╨░╤é╤î {2} ╤ê╨░╨│{3}", strategy.StrategyKey, info.SellAmount, info.StockCode, enableSellAmount.Value) +
                        string.Format(", ╤ä╨░╨║╤é╨╕╤ç╨╡╤ü╨║╨╕╨╡ ╨║╨╛╨╗╨╕╤ç╨╡╤ü╤é╨▓╨╛ ╨┤╨╗╤Å ╨║╨╛╤é╨╛╤Ç╤ï╤à ╨╖╨░╨║╨░╨╖ {0}.", entrustAmount), TORREBEX.Log.HSLogLevel.Info);
                }
            }
            // Catches every path that ends with nothing to trade, such as a null balance, no
            // position or zero availability.
            if (entrustAmount <= 0)
            {
                LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï {0} ╨╛╨▒╨╜╨░╤Ç╤â╨╢╨╕╨╗╨░ ╨╜╨╡╨║╨╛╤Ç╤Ç╨╡╨║╤é╨╜╤ï╨╡ ╨┤╨░╨╜╨╜╤ï╨╡.", strategy.StrategyKey), TORREBEX.Log.HSLogLevel.Warn);
                return false;
            }
            // Account credentials are copied from SecuUser. The order property is fixed at "0",
            // and the price is the one chosen above.
            var request = new EntrustRequest(SecuUser)
            {
                BranchNo = SecuUser.BranchNo,
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                FundAccount = SecuUser.FundAccount,
                Password = SecuUser.Password,
                UserToken = SecuUser.UserToken,
                ClientId = SecuUser.ClientId,
                ExchangeType = info.ExchangeType,
                StockCode = info.StockCode,
                EntrustAmount = entrustAmount,
                EntrustPrice = entrustPrice,
                EntrustBs = strategy.EntrustBS,
                EntrustProp = "0",
                PtEntrustSrc = ToolMenuId,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, SecuUser)
            };
            var request_id = RequestId.New();
            // The request id is mapped to the strategy key before sending, so the result of the
            // order can be traced back to the strategy that placed it.
            requestIdMap.TryAdd(request_id, strategy.StrategyKey);
            Entrust(request, request_id);
            return true;
        }

        /// <summary>
        /// Serializes the whole TradeInfos collection under data type '1'. Because the method is
        /// async void, callers cannot await it or catch its exceptions, and errors are only logged.
        /// </summary>
        public async void SetMultiStrateData()
        {
            var request = new MultiStrategyDataSetRequest(SecuUser)
            {
                MultiStrategyDataType = '1',
                MultiStrategyData = JsonConvert.SerializeObject(TradeInfos)
            };
            var response = await MultiStrategyDataSet(request);
            if (response.HasError)
            {
                LogPlugin.AddLog(string.Format("╨і╨╛╨│╨╕╨║╨░ ╤Ç╨░╨▒╨╛╤é╤Ï ╨╖╨░╨┐╤Ç╨╛╤ü ╨┐╨╛╨║╤â╨┐╨╛╨║╨╜╨░╤Ç╤â╨╢╨╕╨╗ ╨╛╤ê╨╕╨▒╨║╤â {0},", response.ErrorInfo), TORREBEX.Log.HSLogLevel.Warn);
            }
        }
        /// <summary>
        /// Identifies the order to cancel by its number, property and exchange, taken from a query
        /// result. The reply is returned unchanged, so checking for errors is left to the caller.
        /// </summary>
        public async Task<Reply<WithdrawResponse>> WithdrawEntrust(IEntrustQryResponse entrustInfo)
        {
            var request = new WithdrawRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                PtEntrustSrc = TradeMenuId,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, SecuUser)
            };
            return await SecuUser.SecuApiService.Withdraw(request);
        }

        private async Task<Reply<InputConfirmResponse>> InputConfirm(string stockCode, string exchangeType)
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }
    }
}
