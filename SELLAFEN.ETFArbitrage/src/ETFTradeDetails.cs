/*
 * Holds the live trading state of one ETF arbitrage basket: the ETF itself plus one item per
 * component. Init builds the items from a detail response, hooks the quote adapter's publish event
 * and subscribes all the codes in one call. After that, each published snapshot is routed to the
 * item whose code and market match. SetTradeAmount pushes one amount into the setting and every
 * item. Clone copies state without subscribing, and Dispose undoes what Init hooked up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN.ETFArbitrage
{
    /// <summary>
    /// ETF实际交易详情
    /// </summary>
    public class ETFTradeDetails : Region
    {
        /// <summary>
        /// 清单内标的列表
        /// </summary>
        public ObservableCollection<ETFTradeDetailsItem> DetailsList { get => GetValue(() => DetailsList); set => SetValue(() => DetailsList, value); }

        /// <summary>
        /// ETF标的信息
        /// </summary>
        public ETFTradeETFItem ETFDetails { get => GetValue(() => ETFDetails); set => SetValue(() => ETFDetails, value); }

        /// <summary>
        /// ETF套利交易参数
        /// </summary>
        public ETFArbitragerepareSetting TradeSetting { get => GetValue<ETFArbitragerepareSetting>(() => TradeSetting); set => SetValue(() => TradeSetting, value); }

        /// <summary>
        /// 是否正在自动交易
        /// </summary>
        public bool IsAutoTrading { get => GetValue(() => IsAutoTrading); set => SetValue(() => IsAutoTrading, value); }

        /// <summary>
        /// Assigned only in Init. Clone does not copy it.
        /// </summary>
        public ETFDetailInfoResponse DetailInfo { get; set; }

        /// <summary>
        /// 设置交易量
        /// </summary>
        /// <param name="amount"></param>
        public void SetTradeAmount(int amount)
        {
            // Relies on TradeSetting having been assigned by Init or Clone, because the
            // constructor leaves it unset.
            TradeSetting.TradeAmount = amount;
            foreach (var item in DetailsList)
            {
                item.SetTargentAmout(amount);
            }
            ETFDetails.SetTargentAmout(amount);
        }

        public ETFTradeDetails()
        {
            // Starting with an empty list and an empty ETF item lets SetTradeAmount and the quote
            // handler run before Init without touching null collections.
            DetailsList = new ObservableCollection<ETFTradeDetailsItem>();
            ETFDetails = new ETFTradeETFItem();
        }

        public void UpdateSnapshot()
        {
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="detailInfo"></param>
        public void Init(ETFArbitragerepareSetting setting, ETFDetailInfoResponse detailInfo)
        {
            TradeSetting = setting;
            // The handler is attached here and detached only in Dispose.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            // Replaces any earlier list rather than appending, so the basket always mirrors the
            // latest Complist.
            DetailsList = new ObservableCollection<ETFTradeDetailsItem>();
            DetailInfo = detailInfo;
            List<QuoteCode> quoteCodes = new List<QuoteCode>();
            foreach (var item in detailInfo.Complist)
            {
                quoteCodes.Add(new QuoteCode()
                {
                    ProdCode = item.ComponentCode,
                    MarketCode = item.ComponentMarket
                });
                //--交易详情列表中的交易项
                ETFTradeDetailsItem details = new ETFTradeDetailsItem();
                details.Init(item);
                DetailsList.Add(details);
            }
            //--构建ETF标的盘口
            ETFDetails = new ETFTradeETFItem();
            ETFDetails.Init(detailInfo);
            // The ETF's own code is appended after the components, so one Subscribe call covers
            // the whole basket.
            quoteCodes.Add(new QuoteCode
            {
                ProdCode = ETFDetails.StockCode,
                MarketCode = ETFDetails.Market
            });
            // The instance itself is the subscriber key that Dispose later passes to
            // CancelSubscribe.
            QuaberixContext.QuoteAdapter.Subscribe(quoteCodes, this);
        }
        /// <summary>
        /// Every published snapshot reaches this handler, including quotes another subscriber asked
        /// for. Matching is by product code and market, so quotes from other markets are not
        /// applied to this basket.
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // The ETF is checked first. For example, a snapshot whose code and market equal the
            // ETF's never reaches the component search.
            if (snapshot.ProdCode == ETFDetails.StockCode && snapshot.MarketCode == ETFDetails.Market)
            {
                ETFDetails.UpdateSnapshot(snapshot);
            }
            else
            {
                var item = DetailsList.FirstOrDefault(m => m.StockCode == snapshot.ProdCode && m.Market == snapshot.MarketCode);
                // Snapshots for codes outside this basket are dropped here.
                if (item == null) return;
                item.UpdateSnapshot(snapshot);
            }
        }

        public ETFTradeDetails Clone()
        {
            ETFTradeDetails result = new ETFTradeDetails();
            result.TradeSetting = TradeSetting.Clone();
            result.IsAutoTrading = IsAutoTrading;
            result.ETFDetails = ETFDetails.ETFClone();
            // Container is assigned directly rather than cloned, while the setting, the ETF item
            // and each list item get their own Clone copies.
            result.Container = Container;
            result.DetailsList = new ObservableCollection<ETFTradeDetailsItem>
                    (DetailsList.Select(m=>m.Clone()));
            return result;
        }

        public void Dispose()
        {
            // Both steps are needed: removing the handler stops updates, and cancelling releases
            // the subscription made under this instance.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.CancelSubscribe(this);
        }
    }
}
