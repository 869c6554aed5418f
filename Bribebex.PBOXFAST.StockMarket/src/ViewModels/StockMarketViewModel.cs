/*
 * Backs the quote panel. It follows the codes sent to its own GroupId in H5QuoteCodeMessage
 * events, and loads a static snapshot when the registration right is granted. It also turns clicks
 * on the bid/offer ladder or on the limit prices into StockMarketMessage events tagged with the
 * same GroupId. The constructor reads the two rights once, and OnOpened sets the "--" placeholder
 * before it clears the limit prices. RegisterMessages wires the quote-code subscription and the
 * market-initialized handler. The three commands build the outgoing messages, and the price and
 * amount clicks go through PushToBuyOrSellByQuoteBidOffer and GetAmountInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Component.Quote;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.StockMarket.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("StockMarketViewModel", typeof(IPlugin))]
    // The quote panel that 018, 025 and 026 trade screens ask for under this name (the only IQuotationPanel).
    [Export("QuotationPanelViewModel", typeof(IPlugin))]
    // The same panel beside 031's option flash order (FlashTradeViewModel), asked for under its own-name token.
    [Export("QuoteForOption", typeof(IPlugin))]
    public class StockMarketViewModel : Plugin, IQuotationPanel
    {
        #region 属性

        /// <summary>
        /// 股票代码
        /// </summary>
        public QuoteCode StockCodeKey
        {
            get { return GetValue(() => StockCodeKey); }
            set
            {
                // SetValue is skipped when the incoming code compares equal, under QuoteCode's !=
                // operator, to the current one, so re-sending the same code leaves the property
                // untouched.
                if(this.StockCodeKey!=value)
                {
                    SetValue(() => StockCodeKey, value);
                }               
            }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        
        /// <summary>
        /// 股票类型
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string NationDebetRatio
        {
            get { return GetValue(() => NationDebetRatio); }
            set { SetValue(() => NationDebetRatio, value); }
        }

        /// <summary>
        /// 现价
        /// </summary>
        public string CurrentPrice
        {
            get { return GetValue(() => CurrentPrice); }
            set { SetValue(() => CurrentPrice, value); }
        }

        /// <summary>
        /// 涨跌额
        /// </summary>
        public string ChangedPrice
        {
            get { return GetValue(() => ChangedPrice); }
            set { SetValue(() => ChangedPrice, value); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public string ChangedPct
        {
            get { return GetValue(() => ChangedPct); }
            set { SetValue(() => ChangedPct, value); }
        }        

        /// <summary>
        /// 涨价
        /// </summary>
        public string UpPrice
        {
            get { return GetValue(() => UpPrice); }
            set
            {
                SetValue(() => UpPrice, value);
                // Empty input is replaced with NullDisplayString by assigning through this same
                // setter. This relies on NullDisplayString already holding a non-empty text, which
                // is why OnOpened sets it first.
                if (string.IsNullOrEmpty(UpPrice))
                {
                    UpPrice = NullDisplayString;
                }
                    
            }
        }

        /// <summary>
        /// 显示为空的字符串("--")
        /// </summary>
        public string NullDisplayString
        {
            get { return GetValue(() => NullDisplayString); }
            set { SetValue(() => NullDisplayString, value); }
        }

        /// <summary>
        /// 跌价
        /// </summary>
        public string DownPrice
        {
            get { return GetValue(() => DownPrice); }
            set
            {
                SetValue(() => DownPrice, value);
                if (string.IsNullOrEmpty(DownPrice))
                {
                    DownPrice = NullDisplayString;
                }
            }
        }

        /// <summary>
        /// 全价
        /// </summary>
        public string FullPrice
        {
            get { return GetValue(() => FullPrice); }
            set
            {
                SetValue(() => FullPrice, value);
            }
        }

        /// <summary>
        /// 登记报价（本方报价）
        /// </summary>
        public bool IsRegistration
        {
            get { return GetValue(() => IsRegistration); }
            set { SetValue(() => IsRegistration, value); }
        }

        /// <summary>
        /// Filled from QuoteHelper.GetStaticSnapshot in two places: when a new code arrives and
        /// when the code's market reports initialized. Both only happen while IsRegistration is
        /// true.
        /// </summary>
        public StaticSnapshot RegistrationSnapshot
        {
            get { return GetValue(() => RegistrationSnapshot); }
            set { SetValue(() => RegistrationSnapshot, value); }
        }

        /// <summary>
        /// 是否可以显示科创板行情
        /// </summary>
        public bool IsEnableStarMarketGrowth
        {
            get { return GetValue(() => IsEnableStarMarketGrowth); }
            set { SetValue(() => IsEnableStarMarketGrowth, value); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化一个ViewModel的实例
        /// </summary>
        public StockMarketViewModel()
        {
            // The rights are read once, at construction. IsRegistration gates every snapshot load
            // in RegisterMessages, so a change in rights later is not picked up by this instance.
            IsRegistration = SpecialRightHelper.GetRightByIndex(4, "20200808");
            IsEnableStarMarketGrowth = SpecialRightHelper.GetRightByIndex(10, "20200808");
        }

        public override void OnOpened()
        {
            // The order matters: the placeholder is set before UpPrice and DownPrice are cleared,
            // so the empty assignments below end up holding "--" through their setters.
            NullDisplayString = "--";
            UpPrice = string.Empty;
            DownPrice = string.Empty;
        }
        #region 订阅消息

        protected override void RegisterMessages()
        {
            // The filter lambda passes only messages whose GroupId matches this panel. Messages
            // flagged IsOnlyRefreshMarket are received but leave the code and snapshot unchanged.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(
                (o) =>
                {
                    if (!o.IsOnlyRefreshMarket)
                    {
                        StockCodeKey = o.QuoteCode;
                        // A snapshot is fetched only with the registration right and with both
                        // ProdCode and MarketCode non-empty. A null code or a partial code keeps
                        // the previous RegistrationSnapshot.
                        if (IsRegistration && StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
                        {
                            var snapshot = QuoteHelper.GetStaticSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                            RegistrationSnapshot = snapshot;
                        }
                    }
                },
                (o) => o.GroupId == this.GroupId);

            // The snapshot is looked up again when the market of the current code (same Mic)
            // reports initialized, so a code chosen earlier gets its snapshot refreshed. Events
            // for other markets are ignored.
            QuaberixContext.QuoteAdapter.OnMarketInitialized += (o, s, t) =>
            {
                if (IsRegistration && StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
                {
                    if (StockCodeKey.Mic == t.Mic)
                    {
                        var snapshot = QuoteHelper.GetStaticSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                        RegistrationSnapshot = snapshot;
                    }
                }
            };
            
        }

        /// <summary>
        /// 推送到交易
        /// </summary>
        /// <param name="o">参数</param>
        /// <param name="s">类型</param>
        private void PushToBuyOrSellByQuoteBidOffer(QuaberixQuoteBidOfferEventArgs o, StockMarketEventType s)
        {
            double price;
            // A price text that does not parse as a double publishes nothing.
            if (double.TryParse(o.Price, out price))
            {
                var message = new StockMarketMessage() { EventType = s, Price = price };
                // The ladder side decides both the message type and the depth list. B5toB1 means
                // BuyFive with BidInfos; any other mode means SaleFive with OfferInfos.
                message.StockMarktType = (o.PricePostionMode == PricePostionMode.B5toB1) ?
                    StockMarktType.BuyFive : StockMarktType.SaleFive;
                message.GroupId = this.GroupId;
                var stockMarketMessage = message;
                stockMarketMessage.Amount = o.PricePostionMode == PricePostionMode.B5toB1 ?
                    GetAmountInfo(o.BidInfos, o.Index, o.Product) : GetAmountInfo(o.OfferInfos, o.Index, o.Product);
                EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(stockMarketMessage);
            }
        }
        /// <summary>
        /// 所有包括买价的数据，不只是点击到的数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private int GetAmountInfo(List<BidOfferInfo> list, string index, QuoteCode quote)
        {
            long amouint = 0;
            foreach (var cell in list)
            {
                // The result is cumulative depth up to the clicked level, not just that level's
                // volume. Example: index "3" with levels No 0..4 holding 10, 20, 30, 40 and 50
                // sums No 0, 1 and 2 to give 60. Null cells are skipped.
                if (cell != null && cell.No + 1 <= int.Parse(index))
                    amouint += cell.Amount;
            }
            if (GroupId == 133 || GroupId == 135 || GroupId == 166)//资产管理专用终端（集合、资产）/场外董办专区/公司研究专区
            {
                return Convert.ToInt32(amouint);
            }
            else
            {
                // Outside the listed groups the lot count becomes shares: 60 lots times
                // SharesPerHand. When no snapshot is found a lot size of 100 is used, so 60
                // becomes 6000.
                var snapshot = QuoteHelper.GetSnapshot(quote.ProdCode, quote.MarketCode);
                return Convert.ToInt32(amouint) * (snapshot == null ? 100 : snapshot.SharesPerHand);
            }
        }
        #endregion
        #endregion

        #region 命令

        /// <summary>
        /// 点击行情（价格）
        /// </summary>
        public RelayCommand<ExCommandParameter> ClickPriceCommand
        {
            get
            {
                // Each read of the property builds a new command. Clicks whose EventArgs are not
                // bid/offer arguments, or that carry no Product, are dropped.
                return new RelayCommand<ExCommandParameter>((e) =>
                {
                    if (e != null)
                    {
                        var arg = e.EventArgs as QuaberixQuoteBidOfferEventArgs;
                        if (arg != null && arg.Product != null)
                        {
                            PushToBuyOrSellByQuoteBidOffer(arg, StockMarketEventType.SelectPrice);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 点击行情（数量）
        /// </summary>
        public RelayCommand<ExCommandParameter> ClickAmountCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>((e) =>
                {
                    if (e != null)
                    {
                        var arg = e.EventArgs as QuaberixQuoteBidOfferEventArgs;
                        if (arg != null && arg.Product != null)
                        {
                            // Shares the price-click path. Only the event type (SelectVol) tells
                            // subscribers that the volume was clicked.
                            PushToBuyOrSellByQuoteBidOffer(arg, StockMarketEventType.SelectVol);
                        }
                    }
                });
            }
        }  

	    /// <summary>
        /// 点击涨跌价
        /// </summary>
        public RelayCommand<ExCommandParameter> UpDownPriceCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>((e) =>
                {                    
                    if (e != null)
                    {
                        var arg = e.EventArgs as QuaberixQuoteBidOfferUpDownPriceEventArgs;
                        var o = arg;
                        // Empty prices and the "--" placeholder shown for missing limit prices are
                        // not published, so only real price text reaches the double parse below.
                        if (arg != null && !string.IsNullOrEmpty(o.Price) && o.Price != this.NullDisplayString)
                        {
                            // Limit-price clicks carry no amount and use StockMarktType.Home,
                            // unlike ladder clicks, which carry BuyFive or SaleFive.
                            var message = new StockMarketMessage() { EventType = StockMarketEventType.SelectPrice, StockMarktType = StockMarktType.Home, Price = double.Parse(o.Price) };
                            message.GroupId = this.GroupId;
                            var stockMarketMessage = message;
                            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(stockMarketMessage);
                        }
                    }
                });
            }
        }

        #endregion

    }
}
