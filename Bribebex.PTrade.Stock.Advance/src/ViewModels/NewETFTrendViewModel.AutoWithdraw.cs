/*
 * Runs the automatic cancel loop, the quantity checks and the quote helpers for the ETF trend
 * screen, as one part of the NewETFTrendViewModel partial class. Two System.Timers handlers drive
 * control. AutoWithdraw_Tick counts ticks inside the configured time window and calls AutoWithdraw
 * every AutoWithdrawTime ticks; AutoWithdraw alternates between cancelling still-cancellable
 * component orders through EntrustHangupWithdraw and re-querying the process through
 * PTradeTrading. QueryTimeSection_Tick issues a single re-query after the same tick count. The two
 * validation methods check the entered quantity against an ETF quantity, then show an error or
 * hand off to PTradeTrading with a basket trade type. The remaining methods turn snapshots and
 * positions into dictionaries keyed by ETFTrendCodeKey, pick a price and quantity for a named
 * quote type, and estimate a per-share price by walking five book levels.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 新ETF趋向界面
    /// </summary>
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 委托悬挂状态撤单
        /// </summary>
        /// <param name="entrustList"></param>
        /// <returns>悬挂委托数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int EntrustHangupWithdraw(List<EntrustQryResponse> entrustList)
        {
            // Each entrust passed in gets exactly one cancel request, so the returned count always
            // equals entrustList.Count; the caller has already filtered the list down to
            // cancellable orders.
            var withdrawCount = 0;
            for (var i = 0; i < entrustList.Count; i++)
            {
                var entrustResp = entrustList[i];
                // The cancel names the original order by EntrustNo and ExchangeType and reuses
                // this screen's menu id, op station and entrust way fields.
                var withdraw = new WithdrawRequest(this.SecuUser)
                {
                    EntrustNo = entrustResp.EntrustNo,
                    EntrustProp = TradeConstants.EntrustProp_OrdinaryWithdraw,
                    ExchangeType = entrustResp.ExchangeType,
                    PtEntrustSrc = this.TradeMenuId,
                    OpStation = this.opStationWithEntrustExtra,
                    OpEntrustWay = this.menuEntrustWay
                };

                int requestId = RequestId.New();
                // The request is fired without waiting and its outcome is not inspected here, so
                // the count means requests sent, not cancels confirmed.
                this.SecuUser.SecuApiService.WithdrawAsync(withdraw, requestId);

                withdrawCount++;
            }
            return withdrawCount;
        }

        /// <summary>
        /// 自动撤单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoWithdraw()
        {
            //委托查询自动撤单
            if (this.IsNewTrade)
            {
                // In new-trade mode auto-withdraw ends at once: the flag is cleared and the timer
                // stopped, the same pair that every finishing exit below uses.
                this.IsAutoWithdrawing = false;
                this.WithdrawTimer.Stop();
                return;
            }

            // The loop only continues while at least one of the three auto buttons shows "--";
            // when none does, it is shut down the same way.
            if (this.AutoPurchaseButtonContent != "--" && this.BuyBasketAndPurchaseButtonContent != "--" && this.AutoRedeemButtonContent != "--")
            {
                this.IsAutoWithdrawing = false;
                this.WithdrawTimer.Stop();
                return;
            }

            //撤销下单的成分股委托
            int selectProcessTradeNo = this.SelectProcessTradeNo;
            // Only a selected process of type 申购, 买一篮 or 买一篮并申购 is worked on; if the trade number
            // is not in TradeNoInfosDictionary or the type is another one, the method returns
            // without touching the flag or the timer.
            ETFTrendTradeInfo selectTradeInfo;
            if (this.TradeNoInfosDictionary.TryGetValue(selectProcessTradeNo, out selectTradeInfo))
            {
                var selectTradeType = selectTradeInfo.ProcessInfo.TradeType;
                if (selectTradeType == "申购" || selectTradeType == "买一篮" || selectTradeType == "买一篮并申购")//申购、买一篮、买一篮并申购
                {
                    // EntrustCount against CompleteCount decides whether component orders are
                    // still open: for example 10 entrusted and 7 complete keeps the loop going,
                    // while 10 and 10 ends it.
                    var entrustCount = selectTradeInfo.ProcessInfo.EntrustCount;
                    var compCount = selectTradeInfo.ProcessInfo.CompleteCount;
                    var selectTradeStatus = selectTradeInfo.ProcessInfo.Status;
                    // Only the 已申报 and 部分申报 statuses keep the loop alive; any other status falls
                    // through to the reset below.
                    if (selectTradeStatus == "已申报" || selectTradeStatus == "部分申报")
                    {
                        if (entrustCount != compCount)//成分股委托未完成成交
                        {
                            // Stopping before the work and starting again after it means the next
                            // interval is counted from the end of this round.
                            this.WithdrawTimer.Stop();
                            // isWithdrawTurn flips on every round, so rounds alternate: one sends
                            // cancels, the next re-queries the process, and the one after cancels
                            // again if orders are still open.
                            if (this.isWithdrawTurn)
                            {
                                this.isWithdrawTurn = false;
                                var entrustWithdrawList = new List<EntrustQryResponse>();
                                // Keys are copied to an array before iterating; each key's
                                // EntrustNo is looked up in the account's entrust data, and orders
                                // missing there or without CanCancel are skipped.
                                var entrustNoKeys = selectTradeInfo.EntrustInfosDictionary.Keys.ToArray();
                                foreach (var entrustNoKey in entrustNoKeys)
                                {
                                    EntrustQryResponse entrustResp;
                                    if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNoKey.EntrustNo, out entrustResp)
                                        && entrustResp.CanCancel
                                        )
                                    {
                                        entrustWithdrawList.Add(entrustResp);
                                    }
                                }
                                // The returned count is not used.
                                EntrustHangupWithdraw(entrustWithdrawList);
                            }
                            else
                            {
                                // On the query turn no cancels are sent; PTradeTrading gets the
                                // process's own trade number and type with false as the last
                                // argument, the same form QueryTimeSection_Tick uses.
                                this.isWithdrawTurn = true;
                                //重新查询
                                this.PTradeTrading(selectProcessTradeNo.ToString(), selectTradeType, false);//申购、买一篮、买一篮并申购
                            }

                            // Restarting and returning here skips the reset below, so
                            // IsAutoWithdrawing stays true for the next round.
                            this.WithdrawTimer.Start();
                            return;
                        }
                    }

                    //重置
                    this.IsAutoWithdrawing = false;
                    // Reached when all component orders are complete or the status has moved on,
                    // which ends auto-withdraw for this process.
                    this.WithdrawTimer.Stop();
                }
            }
        }

        /// <summary>
        /// 自动撤单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AutoWithdraw_Tick(object sender, ElapsedEventArgs e)
        {
            // The wall-clock time is packed into one integer as HHmmssfff, e.g. 09:30:15.250
            // becomes 93015250, and compared directly with BeginTime and EndTime, so those
            // settings must use the same encoding; both ends count as inside.
            int currentTime = int.Parse(DateTime.Now.ToString("HHmmssfff"));
            if (currentTime < this.ETF_TradeSettingInfo.BeginTime || currentTime > this.ETF_TradeSettingInfo.EndTime)
            {
                // Outside the window the loop is shut down, and this handler does not restart it.
                this.IsAutoWithdrawing = false;
                this.WithdrawTimer.Stop();
                return;
            }

            // Ticks are counted only while auto-withdraw is on; with AutoWithdrawTime 3, for
            // example, a round runs on every third tick.
            if (this.IsAutoWithdrawing)
            {
                this.autoWithdrawTickCount++;
                // The test is equality and the counter is incremented before it and reset to 0
                // after a round, so a setting of 0 or less never matches.
                if (this.autoWithdrawTickCount == this.ETF_TradeSettingInfo.AutoWithdrawTime)//时间到
                {
                    this.AutoWithdraw();
                    // Reset even when AutoWithdraw has just stopped the timer, so a later restart
                    // counts from zero.
                    this.autoWithdrawTickCount = 0;
                }
            }
        }

        /// <summary>
        /// 时间范围内时间到，则查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryTimeSection_Tick(object sender, ElapsedEventArgs e)
        {
            // Elapsed events can still arrive after Stop on a System.Timers.Timer, so the Enabled
            // check drops them.
            if (this.queryTimeSectionTimer.Enabled)
            {
                // Uses the AutoWithdrawTime setting as its tick count; on reaching it the timer
                // stops and one re-query is issued. The counter is not reset here, so this fires
                // once per start.
                this.queryTimeSectionTickCount++;
                if (this.queryTimeSectionTickCount == this.ETF_TradeSettingInfo.AutoWithdrawTime)
                {
                    this.queryTimeSectionTimer.Stop();
                    ETFTrendTradeInfo selectTradeInfo;
                    // Skipped in new-trade mode or when the selected trade number is not a key of
                    // TradeNoInfosDictionary.
                    if (!this.IsNewTrade && this.TradeNoInfosDictionary.TryGetValue(this.SelectProcessTradeNo, out selectTradeInfo))
                    {
                        PTradeTrading(this.SelectProcessTradeNo.ToString(), selectTradeInfo.ProcessInfo.TradeType,false);//申购、买一篮、买一篮并申购
                    }
                }
            }
        }

        /// <summary>
        /// 现金部分委托验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CashComponentEntrustAmountValidation()
        {
            // EntrustAmount may be null, which passes this limit; any value above ETFEntrustAmount
            // stops the order with an error before the buy and sell branches, e.g. 1200 against
            // 1000 is rejected.
            var cashEntrustAmount = this.EntrustAmount;
            if (cashEntrustAmount != null && cashEntrustAmount > this.ETFEntrustAmount)
            {
                Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                return;
            }

            // EntrustBS '1' is buy and '2' is sell; any other value does nothing.
            if (this.EntrustBS == '1')//买
            {
                //新建界面
                if (this.IsNewTrade)
                {
                    //重置ETF成分股委托数量
                    var etfComponentKeys = this.ETFComponentCodesDictionary.Keys.ToArray();
                    // Every component's EntrustAmount is zeroed before the new buy-basket order,
                    // so it does not start from quantities left in the dictionary.
                    for (var i = 0; i < etfComponentKeys.Length; i++)
                    {
                        this.ETFComponentCodesDictionary[etfComponentKeys[i]].EntrustAmount = 0;
                    }

                    //买一篮
                    this.PTradeTrading(this.TradeTypeSelected.TradeNoKey, TradeType_BuyBasket, true);
                }
                else//现有流水
                {
                    // The trade type is read with the dictionary indexer, which throws
                    // KeyNotFoundException if SelectProcessTradeNo is not a key; only a buy-basket
                    // process takes another buy-basket order.
                    var selectProcessTradeNo = this.SelectProcessTradeNo;
                    var selectTradeType = this.TradeNoInfosDictionary[selectProcessTradeNo].ProcessInfo.TradeType;
                    //买一篮
                    if (selectTradeType == TradeType_BuyBasket)
                    {
                        this.PTradeTrading(selectProcessTradeNo.ToString(), TradeType_BuyBasket, true);
                    }
                    else//错误
                    {
                        Bribebex.WPF.Core.MessageBox.Error("一篮子只能下申购、买一篮、赎回交易类型", "提示");
                    }
                }
            }
            else if (this.EntrustBS == '2')//卖
            {
                //新建界面
                if (this.IsNewTrade)
                {
                    // Selling the basket is refused in new-trade mode.
                    Bribebex.WPF.Core.MessageBox.Error("一篮子不可卖出ETF成分股", "提示");
                }
                else//现有流水
                {
                    var selectProcessTradeNo = this.SelectProcessTradeNo;
                    // An existing process may be sold as a basket only while its status is exactly
                    // 已申报; the sell-basket type is passed in place of the process's own type.
                    var selectTradeStatus = this.TradeNoInfosDictionary[selectProcessTradeNo].ProcessInfo.Status;
                    if (selectTradeStatus == "已申报")
                    {
                        this.PTradeTrading(selectProcessTradeNo.ToString(), TradeType_SellBasket, true);
                    }
                    else//错误
                    {
                        Bribebex.WPF.Core.MessageBox.Error("一篮子不可卖出ETF成分股", "提示");
                    }
                }
            }
        }

        /// <summary>
        /// ETF部分验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ETFComponentEntrustAmountValidation()
        {
            // Each path that places an order first looks up the current stock by (StockCode,
            // ExchangeType) with the indexer, which throws if the component is absent, and rejects
            // an entered quantity above that component's EntrustAmount; null passes.
            if (this.EntrustBS == '1')//买入
            {
                //新建界面
                if (this.IsNewTrade)
                {
                    var componentKey = new ETFTrendCodeKey(this.StockCode, this.ExchangeType);
                    var ETFAmount = this.ETFComponentCodesDictionary[componentKey].EntrustAmount;//ETF已经申报的委托数量
                    var cashEntrustAmount = this.EntrustAmount;
                    if (cashEntrustAmount != null && cashEntrustAmount > ETFAmount)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                        return;
                    }
                    // In new-trade mode the buy goes out as a market-basket order under
                    // TradeTypeSelected.TradeNoKey, with no status check.
                    var selectTradeNo = this.TradeTypeSelected.TradeNoKey;
                    this.PTradeTrading(selectTradeNo, TradeType_MarketBasket, true);
                }
                else//现有流水
                {
                    var selectProcessTradeNo = this.SelectProcessTradeNo;
                    // An existing process accepts component buys only in status 已申报.
                    var selectTradeStatus = this.TradeNoInfosDictionary[selectProcessTradeNo].ProcessInfo.Status;
                    if (selectTradeStatus == "已申报")
                    {
                        var componentKey = new ETFTrendCodeKey(this.StockCode, this.ExchangeType);
                        var ETFAmount = this.ETFComponentCodesDictionary[componentKey].EntrustAmount;//ETF已经申报的委托数量
                        var cashEntrustAmount = this.EntrustAmount;
                        if (cashEntrustAmount != null && cashEntrustAmount > ETFAmount)
                        {
                            Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                            return;
                        }
                        this.PTradeTrading(selectProcessTradeNo.ToString(), TradeType_MarketBasket, true);
                    }
                    else//错误
                    {
                        Bribebex.WPF.Core.MessageBox.Error("一篮子成分股只能买进或买一篮交易类型", "提示");
                    }
                }
            }
            else if (this.EntrustBS == '2')//卖出
            {
                //新建界面
                if (this.IsNewTrade)
                {
                    // In new-trade mode the selected key is compared with trade type constants:
                    // redemption is refused, sell-out is checked and placed, and any other
                    // selection does nothing.
                    if (this.TradeTypeSelected.TradeNoKey == TradeType_Redemption)
                    {
                        Bribebex.WPF.Core.MessageBox.Error("一篮子ETF成分股不能赎回", "提示");
                        return;
                    }
                    else if (this.TradeTypeSelected.TradeNoKey == TradeType_SellOut)
                    {
                        var componentKey = new ETFTrendCodeKey(this.StockCode, this.ExchangeType);
                        var ETFAmount = this.ETFComponentCodesDictionary[componentKey].EntrustAmount;//ETF已经申报的委托数量
                        var cashEntrustAmount = this.EntrustAmount;
                        if (cashEntrustAmount != null && cashEntrustAmount > ETFAmount)
                        {
                            Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                            return;
                        }
                        //交易类型：卖出
                        this.PTradeTrading(this.TradeTypeSelected.TradeNoKey, TradeType_SellOut, true);
                    }
                }
                else//现有流水
                {
                    var selectProcessTradeNo = this.SelectProcessTradeNo;
                    // For an existing process a sell-out type is accepted whatever its status;
                    // otherwise a 部分废单 status still allows a sell-out order, and everything else
                    // shows the redemption error.
                    var selectTradeType = this.TradeNoInfosDictionary[selectProcessTradeNo].ProcessInfo.TradeType;
                    var selectTradeStatus = this.TradeNoInfosDictionary[selectProcessTradeNo].ProcessInfo.Status;
                    //交易类型：卖出
                    if (selectTradeType == TradeType_SellOut)
                    {
                        var componentKey = new ETFTrendCodeKey(this.StockCode, this.ExchangeType);
                        var ETFAmount = this.ETFComponentCodesDictionary[componentKey].EntrustAmount;//ETF已经申报的委托数量
                        var cashEntrustAmount = this.EntrustAmount;
                        if (cashEntrustAmount != null && cashEntrustAmount > ETFAmount)
                        {
                            Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                            return;
                        }
                        //交易类型：卖出
                        this.PTradeTrading(selectProcessTradeNo.ToString(), TradeType_SellOut, true);
                    }
                    //交易过程交易状态部分废单
                    else if (selectTradeStatus == "部分废单")
                    {
                        // The 部分废单 path repeats the same quantity check before sending a sell-out
                        // order.
                        var componentKey = new ETFTrendCodeKey(this.StockCode, this.ExchangeType);
                        var ETFAmount = this.ETFComponentCodesDictionary[componentKey].EntrustAmount;//ETF已经申报的委托数量
                        var cashEntrustAmount = this.EntrustAmount;
                        if (cashEntrustAmount != null && cashEntrustAmount > ETFAmount)
                        {
                            Bribebex.WPF.Core.MessageBox.Error("委托数量不能超出下挂ETF委托数量", "提示");
                            return;
                        }
                        //交易类型：卖出
                        this.PTradeTrading(selectProcessTradeNo.ToString(), TradeType_SellOut, true);
                    }
                    else//错误
                    {
                        Bribebex.WPF.Core.MessageBox.Error("一篮子ETF成分股不能赎回", "提示");
                    }
                }
            }
        }

        /// <summary>
        /// 查询ETF成分股实时行情
        /// </summary>
        /// <returns>成分股行情</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<ETFTrendCodeKey, QuoteSnapshot> GetETFComponentQuoteSnapshots(List<ETFTrendCodeInfo> etfTrendCodeInfosList)
        {
            // The dictionary is filled only inside the GetSnapshotList callback, so what the
            // caller sees on return depends on when that callback runs.
            var handicapsDictionary = new Dictionary<ETFTrendCodeKey, QuoteSnapshot>();
            var quoteCodesList = new List<QuoteCode>();
            foreach (var etfTrendCodeInfo in etfTrendCodeInfosList)
            {
                // Codes whose exchange type converts to the same value as the market code are left
                // out of the request.
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(etfTrendCodeInfo.ExchangeType);
                if (etfTrendCodeInfo.ExchangeType != marketCode)
                {
                    var quoteCode = new QuoteCode
                    {
                        ProdCode = etfTrendCodeInfo.StockCode,
                        MarketCode = marketCode,
                    };
                    quoteCodesList.Add(quoteCode);
                }
            }
            //获取ETF成分股的实时行情
            QuoteHelper.GetSnapshotList(quoteCodesList, snapshots =>
            {
                //转化为Dictionary模式
                for (var i = 0; i < snapshots.Count; i++)
                {
                    var snapshot = snapshots[i];
                    // Keys come from the snapshot's own ProdCode and ExchangeType, not from the
                    // market code sent; when two snapshots share a key the first one is kept.
                    var etfTrendCodeInfoKey = new ETFTrendCodeKey(snapshot.ProdCode, snapshot.ExchangeType);
                    if (!handicapsDictionary.ContainsKey(etfTrendCodeInfoKey))
                    {
                        handicapsDictionary.Add(etfTrendCodeInfoKey, snapshot);
                    }
                }
            }, null);

            return handicapsDictionary;
        }

        /// <summary>
        /// 查询ETF成分股账户可用股数
        /// </summary>
        /// <returns>ETF成分股账户可用股数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<ETFTrendCodeKey, PositionQryResponse> GetETFComponentPosition()
        {
            // Maps every position row by (StockCode, ExchangeType); a duplicate key keeps the
            // first row, and the whole PositionQryResponse is stored rather than only an available
            // quantity.
            var secuPositionDictionary = new Dictionary<ETFTrendCodeKey, PositionQryResponse>();
            //账户持仓股数
            for (var i = 0; i < this.SecuUser.TradeData.PositionInfos.Count; i++)
            {
                var positionResp = this.SecuUser.TradeData.PositionInfos[i];
                var positionKey = new ETFTrendCodeKey(positionResp.StockCode, positionResp.ExchangeType);
                if (!secuPositionDictionary.ContainsKey(positionKey))
                {
                    secuPositionDictionary.Add(positionKey, positionResp);
                }
            }
            return secuPositionDictionary;
        }

        /// <summary>
        /// 获取成分股的行情相应价格数量
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="quoteType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ETFComponentCodeHandicapInfo GetCodeHandicap(QuoteSnapshot snapshot, string quoteType)
        {
            // These defaults are what a null snapshot returns: price 0 and quantity 0.
            var quotePrice = 0d;
            long quoteAmount = 0L;

            if (snapshot != null)
            {
                // "涨停" reads UpPrice and "卖出" reads SellPrice. Only "对手" and the named book
                // levels produce a nonzero quantity.
                if (quoteType == "即时")
                {
                    quotePrice = (double)snapshot.LastPrice;
                    quoteAmount = 0L;
                }
                else if (quoteType == "涨停")
                {
                    quotePrice = (double)snapshot.UpPrice;
                    quoteAmount = 0L;
                }
                else if (quoteType == "卖出")
                {
                    quotePrice = (double)snapshot.SellPrice;
                    quoteAmount = 0L;
                }
                else if (quoteType == "跌停")
                {
                    quotePrice = (double)snapshot.DownPrice;
                    quoteAmount = 0L;
                }
                else if (quoteType == "对手")
                {
                    // 对手 reads the ask side: the first tested level whose cumulative amount is
                    // nonnegative gives the price, and that cumulative amount is the quantity.
                    // With one ask level at 10.50 for 300 the result is 10.50 and 300.
                    if (snapshot.OfferInfos.Count > 0 && snapshot.OfferInfos[0].Amount >= 0)//确保取值第1档取得到
                    {
                        quotePrice = (double)snapshot.OfferInfos[0].Price;
                        quoteAmount = snapshot.OfferInfos[0].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 1 && snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount >= 0)
                    {
                        quotePrice = (double)snapshot.OfferInfos[1].Price;
                        quoteAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 2 && snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount >= 0)
                    {
                        quotePrice = (double)snapshot.OfferInfos[2].Price;
                        quoteAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 3 && snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount >= 0)
                    {
                        quotePrice = (double)snapshot.OfferInfos[3].Price;
                        quoteAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount;
                    }
                    else if (snapshot.OfferInfos.Count > 4)
                    {
                        quotePrice = (double)snapshot.OfferInfos[4].Price;
                        quoteAmount = snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount + snapshot.OfferInfos[4].Amount;
                    }
                    else
                    {
                        // Used when the ask book is empty or no tested level qualifies.
                        quotePrice = (double)snapshot.LastPrice;
                        quoteAmount = 0;
                    }
                }
                else
                {
                    //具体买卖一~五价
                    var handicapKey = QuoteHelper.GetHandicapKey(quoteType, '1');
                    // The price for a named level comes from QuoteHelper through the key built
                    // from quoteType and '1'; the quantity below is filled only when both sides of
                    // the book have at least one level.
                    quotePrice = QuoteHelper.GetHandicapPrice(snapshot, handicapKey);
                    if (snapshot.BidInfos.Count > 0 && snapshot.OfferInfos.Count > 0)
                    {
                        //具体买卖一~五量
                        switch (quoteType)
                        {
                            // Bid levels report that level's amount alone, while 卖二 to 卖五 report
                            // the sum up to that level: with asks of 100, 200, 300, 卖三 gives 600,
                            // whereas 买三 gives only BidInfos[2]. A missing level or an unknown
                            // type leaves 0.
                            case "买一":
                                quoteAmount = snapshot.BidInfos[0].Amount;
                                break;
                            case "买二":
                                quoteAmount = snapshot.BidInfos.Count > 1 ? snapshot.BidInfos[1].Amount : 0;
                                break;
                            case "买三":
                                quoteAmount = snapshot.BidInfos.Count > 2 ? snapshot.BidInfos[2].Amount : 0;
                                break;
                            case "买四":
                                quoteAmount = snapshot.BidInfos.Count > 3 ? snapshot.BidInfos[3].Amount : 0;
                                break;
                            case "买五":
                                quoteAmount = snapshot.BidInfos.Count > 4 ? snapshot.BidInfos[4].Amount : 0;
                                break;
                            case "卖一":
                                quoteAmount = snapshot.OfferInfos[0].Amount;
                                break;
                            case "卖二":
                                quoteAmount = snapshot.OfferInfos.Count > 1 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount : 0;
                                break;
                            case "卖三":
                                quoteAmount = snapshot.OfferInfos.Count > 2 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount : 0;
                                break;
                            case "卖四":
                                quoteAmount = snapshot.OfferInfos.Count > 3 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount : 0;
                                break;
                            case "卖五":
                                quoteAmount = snapshot.OfferInfos.Count > 4 ? snapshot.OfferInfos[0].Amount + snapshot.OfferInfos[1].Amount + snapshot.OfferInfos[2].Amount + snapshot.OfferInfos[3].Amount + snapshot.OfferInfos[4].Amount : 0;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return new ETFComponentCodeHandicapInfo { HandicapPrice = quotePrice, HandicapAmount = quoteAmount };
        }

        /// <summary>
        /// 计算现金替代
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        /// <param name="quotointType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetCashSubstitution(ETFTrendETFCodeInfo etfCodeInfo, char quotointType)
        {
            // A null snapshot yields 0.
            if (etfCodeInfo.Snapshot == null)
            {
                return 0;
            }
            // With fewer than five levels on either side the book walk is skipped and LastPrice is
            // used, or PreClose when LastPrice is 0.
            if (etfCodeInfo.Snapshot.BidInfos.Count < 5 || etfCodeInfo.Snapshot.OfferInfos.Count < 5)
            {
                if (etfCodeInfo.Snapshot.LastPrice == 0M)
                {
                    return (double)etfCodeInfo.Snapshot.PreClose;
                }
                return (double)etfCodeInfo.Snapshot.LastPrice;
            }
            else
            {
                // quotointType '1' walks the ask side and any other value the bid side; each
                // level's Amount times SharesPerHand gives its size in shares as block1 to block5,
                // with price1 to price5 from the same levels.
                var cashSubstitution = 0.0;

                //买单是卖盘的股数，卖单是买盘的股数
                var block1 = quotointType == '1' ? etfCodeInfo.Snapshot.OfferInfos[0].Amount * etfCodeInfo.Snapshot.SharesPerHand : etfCodeInfo.Snapshot.BidInfos[0].Amount * etfCodeInfo.Snapshot.SharesPerHand;
                var block2 = quotointType == '1' ? etfCodeInfo.Snapshot.OfferInfos[1].Amount * etfCodeInfo.Snapshot.SharesPerHand : etfCodeInfo.Snapshot.BidInfos[1].Amount * etfCodeInfo.Snapshot.SharesPerHand;
                var block3 = quotointType == '1' ? etfCodeInfo.Snapshot.OfferInfos[2].Amount * etfCodeInfo.Snapshot.SharesPerHand : etfCodeInfo.Snapshot.BidInfos[2].Amount * etfCodeInfo.Snapshot.SharesPerHand;
                var block4 = quotointType == '1' ? etfCodeInfo.Snapshot.OfferInfos[3].Amount * etfCodeInfo.Snapshot.SharesPerHand : etfCodeInfo.Snapshot.BidInfos[3].Amount * etfCodeInfo.Snapshot.SharesPerHand;
                var block5 = quotointType == '1' ? etfCodeInfo.Snapshot.OfferInfos[4].Amount * etfCodeInfo.Snapshot.SharesPerHand : etfCodeInfo.Snapshot.BidInfos[4].Amount * etfCodeInfo.Snapshot.SharesPerHand;
                var price1 = quotointType == '1' ? (double)etfCodeInfo.Snapshot.OfferInfos[0].Price : (double)etfCodeInfo.Snapshot.BidInfos[0].Price;
                var price2 = quotointType == '1' ? (double)etfCodeInfo.Snapshot.OfferInfos[1].Price : (double)etfCodeInfo.Snapshot.BidInfos[1].Price;
                var price3 = quotointType == '1' ? (double)etfCodeInfo.Snapshot.OfferInfos[2].Price : (double)etfCodeInfo.Snapshot.BidInfos[2].Price;
                var price4 = quotointType == '1' ? (double)etfCodeInfo.Snapshot.OfferInfos[3].Price : (double)etfCodeInfo.Snapshot.BidInfos[3].Price;
                var price5 = quotointType == '1' ? (double)etfCodeInfo.Snapshot.OfferInfos[4].Price : (double)etfCodeInfo.Snapshot.BidInfos[4].Price;

                // ReportUnit is filled level by level at each level's price. Example: ReportUnit
                // 1500, SharesPerHand 100, asks of 10 at 10.0 and 10 at 10.1 give blocks of 1000
                // and 1000; 1500 lands in the second branch, so the cost is 1000*10.0 + 500*10.1 =
                // 15050. A ReportUnit exactly equal to a cumulative block drops to the next branch
                // with a zero remainder, which gives the same cost.
                if (etfCodeInfo.ReportUnit < block1)
                {
                    cashSubstitution = etfCodeInfo.ReportUnit * price1;
                }
                else if (etfCodeInfo.ReportUnit < block1 + block2)
                {
                    cashSubstitution = block1 * price1 + (etfCodeInfo.ReportUnit - block1) * price2;
                }
                else if (etfCodeInfo.ReportUnit < block1 + block2 + block3)
                {
                    cashSubstitution = block1 * price1 + block2 * price2 + (etfCodeInfo.ReportUnit - block1 - block2) * price3;
                }
                else if (etfCodeInfo.ReportUnit < block1 + block2 + block3 + block4)
                {
                    cashSubstitution = block1 * price1 + block2 * price2 + block3 * price3 + (etfCodeInfo.ReportUnit - block1 - block2 - block3) * price4;
                }
                else if (etfCodeInfo.ReportUnit < block1 + block2 + block3 + block4 + block5)
                {
                    cashSubstitution = block1 * price1 + block2 * price2 + block3 * price3 + block4 * price4 + (etfCodeInfo.ReportUnit - block1 - block2 - block3 - block4) * price5;
                }
                else
                {
                    // If ReportUnit exceeds all five levels combined, the whole quantity is priced
                    // at the fifth level.
                    cashSubstitution = etfCodeInfo.ReportUnit * price5;
                }

                // A zero cost, e.g. from ReportUnit 0 or zero prices, falls back to LastPrice or
                // PreClose; every branch gives 0 when ReportUnit is 0, so the division below never
                // divides by a zero ReportUnit.
                if (DoubleHelper.DoubleEquals(cashSubstitution, 0D))
                {
                    if (etfCodeInfo.Snapshot.LastPrice == 0)
                    {
                        return (double)etfCodeInfo.Snapshot.PreClose;
                    }
                    return (double)etfCodeInfo.Snapshot.LastPrice;
                }

                // The result is the average price per share over ReportUnit shares, not a cash
                // total: 15050 / 1500 ≈ 10.0333 in the example above.
                return cashSubstitution / etfCodeInfo.ReportUnit;
            }
        }
    }
}
