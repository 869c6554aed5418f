/*
 * Raises one-time market price alerts for the current fund account's saved stocks. Quote snapshots
 * from the quote adapter are queued in a blocking collection and drained by a single background
 * task. That task checks each finished-trading snapshot against the stock's warning settings in
 * the user's trade data. Each condition that crosses its threshold publishes a notification and a
 * triggered message. One lock covers both the snapshot checks and rebuilding the settings when an
 * update message arrives, so a snapshot is never checked against a half-built dictionary.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 行情预警服务
    /// </summary>
    public class MarketWarnService
    {
        #region Fields

        private SecuUser secuUser;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Shared by the update-message handler and the snapshot consumer so the warning dictionary
        /// and subscription list change only while no snapshot is being checked.
        /// </summary>
        private readonly object MarketWarnLocker = new object();
        /// <summary>
        /// Holds the codes currently subscribed. It starts empty, so the first cancel in
        /// SubcribeWarnCodes has nothing to release.
        /// </summary>
        private List<QuoteCode> subcribeMarketCodes = new List<QuoteCode>();
        /// <summary>
        /// Producer/consumer queue: the quote adapter's event adds snapshots and the background
        /// loop takes them in arrival order, so the event thread never waits on the checks.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> quoteSnapshotReturns = new BlockingCollection<QuoteSnapshot>();

        #endregion

        #region Constructors
        public MarketWarnService()
        {
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            eventAggregator = IoC.Get<IEventAggregator>();

            // Loads settings saved per fund account. A null result leaves whatever dictionary the
            // trade data already holds.
            var marketWarnDictionary = DataHelper.LoadUserToolJsonData<Dictionary<string, MarketWarnInfo>>($@"Data\{secuUser.FundAccount}\MarketWarnData.json");
            if (marketWarnDictionary != null)
            {
                secuUser.TradeData.MarketWarnDictionary = new Dictionary<string, MarketWarnInfo>(marketWarnDictionary);
            }

            // The order matters: codes are subscribed, then handlers are hooked, then the consumer
            // starts. Events raised before MsgHandle attaches its handler are not queued.
            SubcribeWarnCodes();
            MsgHandle();
            HandleQuoteSnapshotCocurrent();
        }
        #endregion

        private void MsgHandle()
        {
            // Only enqueues here; all the checking happens on the consumer task.
            QuaberixContext.QuoteAdapter.OnPublished += (s, e) =>
            {
                quoteSnapshotReturns.Add(e);
            };

            eventAggregator.GetEvent<PubSubEvent<MarketWarnUpdateMessage>>().Subscribe((msg) =>
            {
                lock (MarketWarnLocker)
                {
                    // The whole dictionary is replaced, not merged, so settings missing from the
                    // message are dropped. Add throws if two items give the same key.
                    secuUser.TradeData.MarketWarnDictionary = new Dictionary<string, MarketWarnInfo>();
                    foreach (var item in msg.MarketWarnInfos)
                    {
                        // The key must match the one HandleSnapshot builds from the snapshot, or
                        // that stock's warnings are never found.
                        var key = $"{item.StockCode},{item.ExchangeType}";
                        secuUser.TradeData.MarketWarnDictionary.Add(key, item);
                    }

                    // 重新订阅代码列表
                    SubcribeWarnCodes();
                }
            });
        }

        // 订阅预警代码
        private void SubcribeWarnCodes()
        {
            // 先取消订阅
            QuoteHelper.CancelSubscribeSnapshot(subcribeMarketCodes, this);

            // 预警代码列表
            subcribeMarketCodes = new List<QuoteCode>();
            // Rebuilds the list from the current dictionary values, so it follows the latest
            // settings after each reload.
            secuUser.TradeData.MarketWarnDictionary.Values.ToList().ForEach(m =>
            {
                subcribeMarketCodes.Add(m.QuoteCode);
            });

            // 订阅
            QuoteHelper.SubscribeSnapshot(subcribeMarketCodes, this);
        }

        private void HandleQuoteSnapshotCocurrent()
        {
            Task.Factory.StartNew(() =>
            {
                // Blocks while the queue is empty and runs for the life of the collection, one
                // snapshot at a time.
                foreach (var quoteSnapshot in quoteSnapshotReturns.GetConsumingEnumerable())
                {
                    lock (MarketWarnLocker)
                    {
                        try
                        {
                            // Only snapshots in the TradingDone status are checked; every other
                            // status is skipped.
                            if (quoteSnapshot.TradeStatus != TradeStatus.TradingDone)
                            {
                                continue;
                            }

                            HandleSnapshot(quoteSnapshot);
                        }
                        catch (Exception ex)
                        {
                            // A failing snapshot is logged and skipped, so one bad item does not
                            // end the consumer loop.
                            LogHelper.LogDebug($"{quoteSnapshot.ProdCode}({quoteSnapshot.Name})行情快照处理失败,失败原因：{ex.Message}");
                        }
                    }
                }
            });
        }

        private void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // Turns the snapshot's market code into the same exchange type used in the settings
            // key. For example, product code 600000 gives the key "600000,<exchangeType>".
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            var key = $"{snapshot.ProdCode},{exchangeType}";

            // Snapshots for codes without settings are ignored. This can happen for codes
            // subscribed by other parts of the program.
            if (!secuUser.TradeData.MarketWarnDictionary.ContainsKey(key))
            {
                return;
            }

            var warnInfo = secuUser.TradeData.MarketWarnDictionary[key];
            var stockCode = warnInfo.StockCode;
            var stockName = warnInfo.StockName;

            // 最新价大于等于设置预警值
            if (warnInfo.IsEnableLastPriceWarnValue && snapshot.LastPrice >= warnInfo.LastPriceWarnValue && !warnInfo.IsLastPriceWarnValueTriggered)
            {
                // Every enabled condition is checked on its own, so one snapshot can fire several
                // warnings, each publishing two events.
                var warnMsg = $"最新价({ snapshot.LastPrice}元)大于等于设置预警值({ warnInfo.LastPriceWarnValue}元)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                // The flag is set on the shared settings object, so this warning does not fire
                // again on later snapshots while the flag stays true.
                warnInfo.IsLastPriceWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            //最新价小于某设置预警值
            if (warnInfo.IsEnableLastPriceLessWarnValue && snapshot.LastPrice < warnInfo.LastPriceLessWarnValue && !warnInfo.IsLastPriceLessWarnValueTriggered)
            {
                var warnMsg = $"最新价({ snapshot.LastPrice}元)小于设置预警值({ warnInfo.LastPriceLessWarnValue}元)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsLastPriceLessWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            // 均价大于某设置预警值
            if (warnInfo.IsEnableWAvgPriceWarnValue && snapshot.WAvgPrice >= warnInfo.WAvgPriceWarnValue && !warnInfo.IsWAvgPriceWarnValueTriggered)
            {
                // Uses "reached" wording, but the test is greater than or equal, like the other
                // threshold checks.
                var warnMsg = $"均价({ snapshot.WAvgPrice}元)达到设置预警值({ warnInfo.WAvgPriceWarnValue}元)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsWAvgPriceWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            // 涨幅/跌幅达到预警值
            if (warnInfo.IsEnableChangePctWarnValue && snapshot.ChangePct >= warnInfo.ChangePctWarnValue && !warnInfo.IsChangePctWarnValueTriggered)
            {
                var warnMsg = $"涨跌幅({ snapshot.ChangePct}%)达到设置预警值({ warnInfo.ChangePctWarnValue}%)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsChangePctWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            // 成交总手大于某设置预警值
            if (warnInfo.IsEnableTotalAmountWarnValue && snapshot.TotalAmount >= warnInfo.TotalAmountWarnValue && !warnInfo.IsTotalAmountWarnValueTriggered)
            {
                var warnMsg = $"成交总手({ snapshot.TotalAmount}手)达到设置预警值({ warnInfo.TotalAmountWarnValue}手)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsTotalAmountWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            // 成交金额大于某设置预警值
            if (warnInfo.IsEnableTotalBalanceWarnValue && snapshot.TotalBalance / 10000 >= warnInfo.TotalBalanceWarnValue && !warnInfo.IsTotalBalanceWarnValueTriggered)
            {
                // The threshold is in units of ten thousand yuan, so the turnover is divided by
                // 10000 first. For example, a turnover of 25,000,000 becomes 2500, which fires
                // against a setting of 2000.
                var warnMsg = $"成交金额({ snapshot.TotalBalance/10000}万元)达到设置预警值({ warnInfo.TotalBalanceWarnValue}万元)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsTotalBalanceWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }

            // 换手率大于某设置预警值
            if (warnInfo.IsEnableTurnoverRatioWarnValue && snapshot.TurnoverRatio >= warnInfo.TurnoverRatioWarnValue && !warnInfo.IsTurnoverRatioWarnValueTriggered)
            {
                var warnMsg = $"换手率({ snapshot.TurnoverRatio}%)达到设置预警值({ warnInfo.TurnoverRatioWarnValue}%)";
                var warnNotifyInfo = $"{stockCode},{stockName},{exchangeType},{warnMsg}";
                NotifyMessage(warnNotifyInfo);
                warnInfo.IsTurnoverRatioWarnValueTriggered = true;
                TriggeredMessage(warnInfo);
            }
        }


        #region PubSubEvent

        /// <summary>
        /// 预警通知事件
        /// </summary>
        /// <param name="warnNotifyInfo">预警通知信息</param>
        private void NotifyMessage(string warnNotifyInfo)
        {
            // Tagged MarketWarn so subscribers can tell these notices apart from other
            // notifications.
            eventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
            {
                Message = warnNotifyInfo,
                NotificationType = NotificationType.MarketWarn
            });
        }

        /// <summary>
        /// 发布预警触发消息
        /// <param name="warnTriggeredInfo">预警触发信息</param>
        /// </summary>
        private void TriggeredMessage(MarketWarnInfo warnTriggeredInfo)
        {
            // Carries the same settings object whose triggered flag was just set, so subscribers
            // see the updated state.
            eventAggregator.GetEvent<PubSubEvent<MarketWarnTriggeredUpdateMessage>>().Publish(new MarketWarnTriggeredUpdateMessage
            {
                MarketWarnTriggeredInfo = warnTriggeredInfo
            });
        }

        #endregion
    }
}
