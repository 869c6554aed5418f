/*
 * Tracks one ETF arbitrage opportunity from live quotes and can launch automatic trades when it is
 * profitable. Init seeds a per-code map with the ETF and its components, fetches a snapshot for
 * each, and subscribes to the quote adapter. Each later snapshot goes through UpdateQuote, which
 * refreshes that item's balances and fees. ApplyBalanceChange then folds the change into the
 * running per-unit IOPV totals and fee sums, recomputes both profit ratios and, when triggering is
 * enabled and throttling allows, calls StartTrade. SetContainer must run before Init, because the
 * quote path reads the container's rate settings and price overrides.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using SELLAFEN.Common;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Trading;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFMonitorItem : Region
    {
        /// <summary>
        /// Running fee sums across all tracked items, changed only by deltas in ApplyBalanceChange;
        /// unlike most properties they are plain fields, so their setters do not go through
        /// base.SetValue.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _premiumBuyFee;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discountBuyFee;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _premiumSellFee;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _discountSellFee;

        private OEventQueue _events;

        /// <summary>
        /// Queue of pending product codes mapped to market codes, drained by ProcessPendingQuotes.
        /// </summary>
        private ConcurrentDictionary<string, string> _upProcess;

        /// <summary>
        /// Keyed by stock code only, and holds every component plus the ETF itself; UpdateQuote
        /// also checks the market before using an entry.
        /// </summary>
        private Dictionary<string, ETFTradeDetailsItem> _ETFDetailDict;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ETFDetailInfoResponse _detailInfo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<QuoteCode> _quoteCodes;

        /// <summary>
        /// Time of the last automatic trade, used by CheckTrigger to enforce TradeSetting.OrderTime
        /// between trades.
        /// </summary>
        private DateTime _lastTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ETFGlobalManger _globalManager;

        /// <summary>
        /// Set by Dispose; ProcessPendingQuotes checks it, but UpdateQuote does not.
        /// </summary>
        private bool _disposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ETFMonitorItem()
        {
            _events = new OEventQueue();
            _upProcess = new ConcurrentDictionary<string, string>();
            _ETFDetailDict = new Dictionary<string, ETFTradeDetailsItem>();
            // MinValue means the first CheckTrigger call is never held back by the order-time
            // throttle.
            _lastTime = DateTime.MinValue;
            _disposed = false;
            StartOrStopFlag = Resources.Messages.GetString(976);
            // Automatic triggering starts off and has to be switched on by setting NeedTrigger.
            NeedTrigger = false;
        }

        public ArbitrageTradeCategoriesEnum TradeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => TradeType);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => TradeType, value);
            }
        }

        public string StartOrStopFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => StartOrStopFlag);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => StartOrStopFlag, value);
            }
        }

        public ETFTradeDetails TradeItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => TradeItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => TradeItem, value);
            }
        }

        public string ETFCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => ETFCode);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => ETFCode, value);
            }
        }

        public string Market
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => Market);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => Market, value);
            }
        }

        public double LastPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => LastPrice);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => LastPrice, value);
            }
        }

        public double IOPV
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => IOPV);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => IOPV, value);
            }
        }

        public double CalcIOPV
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => CalcIOPV);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => CalcIOPV, value);
            }
        }

        /// <summary>
        /// Per-unit value of the cash balance plus every item's buy-side balance, kept up to date
        /// by adding deltas divided by MintradeUnit.
        /// </summary>
        public double BuyIOPV
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => BuyIOPV);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => BuyIOPV, value);
            }
        }

        /// <summary>
        /// Same as BuyIOPV but built from sell-side balances; DiscountProfitPercent and
        /// DiscountSpread read it.
        /// </summary>
        public double SellIOPV
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => SellIOPV);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => SellIOPV, value);
            }
        }

        public double PremiumBuyFee
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _premiumBuyFee;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _premiumBuyFee = value;
            }
        }

        public double DiscountBuyFee
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _discountBuyFee;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _discountBuyFee = value;
            }
        }

        public double PremiumSellFee
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _premiumSellFee;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _premiumSellFee = value;
            }
        }

        public double DiscountSellFee
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _discountSellFee;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _discountSellFee = value;
            }
        }

        public double PriceSpread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => PriceSpread);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => PriceSpread, value);
            }
        }

        public ETFTtradeDirection Direction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => Direction);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => Direction, value);
            }
        }

        /// <summary>
        /// Only refreshed when a quote for the Fund-type item arrives, so component updates alone
        /// leave it stale until the next ETF quote.
        /// </summary>
        public double PremiumSpread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => PremiumSpread);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => PremiumSpread, value);
            }
        }

        public double PremiumSell
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => PremiumSell);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => PremiumSell, value);
            }
        }

        /// <summary>
        /// Computed as (proceeds - cost) / cost; a zero cost gives Infinity or NaN in double
        /// arithmetic rather than an exception.
        /// </summary>
        public double PremiumProfitPercent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => PremiumProfitPercent);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => PremiumProfitPercent, value);
            }
        }

        public double DiscountBuy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => DiscountBuy);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => DiscountBuy, value);
            }
        }

        public double DiscountSpread
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => DiscountSpread);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => DiscountSpread, value);
            }
        }

        public double DiscountProfitPercent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => DiscountProfitPercent);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => DiscountProfitPercent, value);
            }
        }

        public int TriggerAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => TriggerAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => TriggerAmount, value);
            }
        }

        public int SupendValuePercent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => SupendValuePercent);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => SupendValuePercent, value);
            }
        }

        public bool NeedTrigger
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue(() => NeedTrigger);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue(() => NeedTrigger, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ETFDetailInfoResponse GetDetailInfo()
        {
            return _detailInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDetailInfo(ETFDetailInfoResponse value)
        {
            _detailInfo = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<QuoteCode> GetQuoteCodes()
        {
            return _quoteCodes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetQuoteCodes(List<QuoteCode> value)
        {
            _quoteCodes = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ETFGlobalManger GetGlobalManager()
        {
            return _globalManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetGlobalManager(ETFGlobalManger value)
        {
            _globalManager = value;
        }

        /// <summary>
        /// The global manager is cached here, and UpdateQuote needs its RateSetting, so this must
        /// happen before Init.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            SetGlobalManager(((ETFArbitrage)base.Container).General.ETFGlobalSetting);
        }

        /// <summary>
        /// Builds the trade details, seeds all aggregates from fresh snapshots, then subscribes.
        /// Every stock code has to be unique, including the ETF's own code, because Dictionary.Add
        /// throws on duplicates; a second Init on the same instance would also throw, since the map
        /// is never cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(ETFDetailInfoResponse dPara, ETFArbitragerepareSetting setting, ArbitrageTradeCategoriesEnum type = ArbitrageTradeCategoriesEnum.Auto)
        {
            ETFCode = dPara.ETFCode;
            TradeType = type;

            SetDetailInfo(dPara);
            TradeItem = new ETFTradeDetails();
            if (type == ArbitrageTradeCategoriesEnum.Auto)
            {
                TradeItem.IsAutoTrading = true;
            }
            else
            {
                TradeItem.IsAutoTrading = false;
            }
            TradeItem.Init(setting, dPara);

            CalcIOPV = dPara.CashBalance;
            // The per-unit totals start from the cash balance alone and then grow as each item's
            // balances are added. For example, CashBalance 5000 with MintradeUnit 100000 gives
            // 0.05.
            BuyIOPV = dPara.CashBalance / GetDetailInfo().MintradeUnit;
            SellIOPV = dPara.CashBalance / GetDetailInfo().MintradeUnit;
            CalcIOPV = dPara.CashBalance / GetDetailInfo().MintradeUnit;

            // Removing the handler before adding it keeps the handler from being attached twice if
            // Init runs again.
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuotePublished;
            QuaberixContext.QuoteAdapter.OnPublished += OnQuotePublished;
            _events.RegisterEventOnce(10000);
            List<QuoteCode> codes = new List<QuoteCode>();
            // Components are seeded before the ETF. That way, when the ETF quote computes
            // PremiumSpread and DiscountSpread, BuyIOPV and SellIOPV already include every
            // component.
            foreach (ETFTradeDetailsItem item in TradeItem.DetailsList)
            {
                codes.Add(new QuoteCode { ProdCode = item.StockCode, MarketCode = item.Market });
                _ETFDetailDict.Add(item.StockCode, item);
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.Market);
                // checkTrigger false keeps trades from firing while the totals are only partly
                // built.
                UpdateQuote(snapshot, checkTrigger: false);
            }

            QuoteSnapshot etfSnapshot = QuoteHelper.GetSnapshot(TradeItem.ETFDetails.StockCode, TradeItem.ETFDetails.Market);
            // This is the same ETFDetails object that ApplyBalanceChange reads, so ETF quotes
            // update the balances used in the profit ratios.
            _ETFDetailDict.Add(TradeItem.ETFDetails.StockCode, TradeItem.ETFDetails);
            UpdateQuote(etfSnapshot, checkTrigger: false);
            codes.Add(new QuoteCode { ProdCode = etfSnapshot.ProdCode, MarketCode = etfSnapshot.MarketCode });
            SetQuoteCodes(codes);
            // The subscription is tied to this instance, and Dispose cancels it through
            // CancelSubscribe(this).
            QuaberixContext.QuoteAdapter.Subscribe(codes, this, default(SubscribeType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQuotePublished(object sender, QuoteSnapshot snapshot)
        {
            // Live quotes use the default checkTrigger true, so any update may start a trade.
            UpdateQuote(snapshot);
        }

        /// <summary>
        /// Drains _upProcess one entry at a time, looking up each code's current snapshot and
        /// running it through UpdateQuote. Once disposed it schedules an interval event and returns
        /// without draining.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPendingQuotes()
        {
            if (_disposed)
            {
                _events.AddIntervalEvent(10000, null, 0, null);
                return;
            }
            while (_upProcess.Count > 0)
            {
                try
                {
                    string prodCode = _upProcess.FirstOrDefault().Key;
                    string marketCode = _upProcess[prodCode];
                    string removed;
                    // The entry is removed before the snapshot is fetched, so a failing update is
                    // swallowed by the catch and not retried.
                    _upProcess.TryRemove(prodCode, out removed);
                    QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(prodCode, marketCode);
                    UpdateQuote(snapshot);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Ignores snapshots whose code is not tracked or whose market differs. Otherwise it keeps
        /// a clone of the item's state, updates that state, and passes both to ApplyBalanceChange
        /// so only the difference is added to the totals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateQuote(QuoteSnapshot snapshot, bool checkTrigger = true)
        {
            if (_ETFDetailDict.ContainsKey(snapshot.ProdCode) && _ETFDetailDict[snapshot.ProdCode].Market == snapshot.MarketCode)
            {
                ETFTradeDetailsItem eTFTradeDetailsItem = _ETFDetailDict[snapshot.ProdCode];
                BalanceSnapshot previous = eTFTradeDetailsItem.GetTradeState().Clone();
                // Takes the override-price path when the item is a Stock with a ReplaceFlag other
                // than '0' or '1', when the status is TradeStatus.停牌, or when it is
                // TradeStatus.其他; every other case uses the live order book.
                if (!((eTFTradeDetailsItem.ReplaceFlag == '0' || eTFTradeDetailsItem.ReplaceFlag == '1' ||
                       eTFTradeDetailsItem.UnderlyingType != UnderlyingTypeEnum.Stock) &&
                      snapshot.TradeStatus != TradeStatus.停牌) || snapshot.TradeStatus == TradeStatus.其他)
                {
                    // Uses the container's override prices if present, otherwise ReplaceBalance
                    // for all three values; the spread and fee slots are left unchanged, so their
                    // deltas are zero.
                    ETFArbitrageModifyPriceDetail eTFArbitrageModifyPriceDetail = GetModifyPriceDetail(eTFTradeDetailsItem);
                    eTFTradeDetailsItem.GetTradeState().SetQuantity(eTFArbitrageModifyPriceDetail.SuspensionPrice);
                    eTFTradeDetailsItem.GetTradeState().BuyBalance = eTFArbitrageModifyPriceDetail.PremiumAdjustedPrice;
                    eTFTradeDetailsItem.GetTradeState().SellBalance = eTFArbitrageModifyPriceDetail.DiscountPrice;
                    // These totals are adjusted here directly, before ApplyBalanceChange runs its
                    // own type-based adjustment.
                    BuyIOPV += (eTFTradeDetailsItem.GetTradeState().BuyBalance - previous.BuyBalance) / GetDetailInfo().MintradeUnit;
                    SellIOPV += (eTFTradeDetailsItem.GetTradeState().SellBalance - previous.SellBalance) / GetDetailInfo().MintradeUnit;
                    CalcIOPV += (eTFTradeDetailsItem.GetTradeState().GetQuantity() - previous.GetQuantity()) / GetDetailInfo().MintradeUnit;
                }
                else
                {
                    if (eTFTradeDetailsItem.UnderlyingType == UnderlyingTypeEnum.Stock)
                    {
                        // Quantity holds market value (amount times last price), and the buy and
                        // sell balances come from walking the order book for ComponentAmount.
                        eTFTradeDetailsItem.GetTradeState().SetQuantity(eTFTradeDetailsItem.ComponentAmount * (double)snapshot.LastPrice);
                        eTFTradeDetailsItem.GetTradeState().BuyBalance = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, eTFTradeDetailsItem.ComponentAmount, snapshot);
                        eTFTradeDetailsItem.GetTradeState().SellBalance = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, eTFTradeDetailsItem.ComponentAmount, snapshot);
                        // The state's spread slot stores the buy-side fee and its fee slot stores
                        // the sell-side fee; ApplyBalanceChange adds these to PremiumBuyFee and
                        // PremiumSellFee.
                        eTFTradeDetailsItem.GetTradeState().SetSpread(GetGlobalManager().RateSetting.GetStockFee(eTFTradeDetailsItem.GetTradeState().BuyBalance, EntrustBS.Buy, eTFTradeDetailsItem.Market));
                        eTFTradeDetailsItem.GetTradeState().SetFee(GetGlobalManager().RateSetting.GetStockFee(eTFTradeDetailsItem.GetTradeState().SellBalance, EntrustBS.Sell, eTFTradeDetailsItem.Market));
                    }
                    else if (eTFTradeDetailsItem.UnderlyingType == UnderlyingTypeEnum.Fund)
                    {
                        // For the Fund-type item the snapshot also refreshes the ETF-level display
                        // values: market price, published IOPV and their difference.
                        LastPrice = (double)snapshot.LastPrice;
                        IOPV = (double)snapshot.IOPV;
                        PriceSpread = IOPV - LastPrice;
                        PremiumSell = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, eTFTradeDetailsItem.ComponentAmount, snapshot) / GetDetailInfo().MintradeUnit;
                        // Compares the per-unit proceeds of selling ComponentAmount ETF shares
                        // into the book with the current per-unit buy-side IOPV; DiscountSpread
                        // below mirrors this with buy and sell swapped.
                        PremiumSpread = PremiumSell - BuyIOPV;
                        DiscountBuy = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, eTFTradeDetailsItem.ComponentAmount, snapshot) / GetDetailInfo().MintradeUnit;
                        DiscountSpread = DiscountBuy - SellIOPV;
                        eTFTradeDetailsItem.GetTradeState().SetQuantity(eTFTradeDetailsItem.ComponentAmount * (double)snapshot.LastPrice);
                        eTFTradeDetailsItem.GetTradeState().BuyBalance = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Buy, eTFTradeDetailsItem.ComponentAmount, snapshot);
                        eTFTradeDetailsItem.GetTradeState().SellBalance = ArbitrageHelper.GetBalanceByHandicap(EntrustBS.Sell, eTFTradeDetailsItem.ComponentAmount, snapshot);
                        eTFTradeDetailsItem.GetTradeState().SetSpread(GetGlobalManager().RateSetting.GetFundFee(eTFTradeDetailsItem.GetTradeState().BuyBalance, EntrustBS.Buy, eTFTradeDetailsItem.Market));
                        eTFTradeDetailsItem.GetTradeState().SetFee(GetGlobalManager().RateSetting.GetFundFee(eTFTradeDetailsItem.GetTradeState().SellBalance, EntrustBS.Sell, eTFTradeDetailsItem.Market));
                    }
                }
                // An item of any other type falls through with an unchanged state, so this call
                // only recomputes the profit ratios.
                ApplyBalanceChange(previous, eTFTradeDetailsItem.GetTradeState(), eTFTradeDetailsItem.UnderlyingType, checkTrigger);
            }
        }

        /// <summary>
        /// Applies one item's balance change to the shared totals under lock(this), recomputes both
        /// profit ratios, and optionally evaluates the trigger while still holding the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyBalanceChange(BalanceSnapshot previous, BalanceSnapshot current, UnderlyingTypeEnum underlyingType, bool checkTrigger)
        {
            lock (this)
            {
                if (underlyingType == UnderlyingTypeEnum.Stock)
                {
                    // Incremental update: if BuyBalance goes from 10000 to 10500 with MintradeUnit
                    // 100000, BuyIOPV grows by 0.005.
                    BuyIOPV += (current.BuyBalance - previous.BuyBalance) / GetDetailInfo().MintradeUnit;
                    SellIOPV += (current.SellBalance - previous.SellBalance) / GetDetailInfo().MintradeUnit;
                    CalcIOPV += (current.GetQuantity() - previous.GetQuantity()) / GetDetailInfo().MintradeUnit;
                    PremiumBuyFee += current.GetSpread() - previous.GetSpread();
                    PremiumSellFee += current.GetFee() - previous.GetFee();
                }
                else if (underlyingType == UnderlyingTypeEnum.Fund)
                {
                    // Fund-type fee deltas go into the discount-side sums, while stock fee deltas
                    // go into the premium-side sums.
                    DiscountBuyFee += current.GetSpread() - previous.GetSpread();
                    DiscountSellFee += current.GetFee() - previous.GetFee();
                }
                // Premium side: cost is the per-unit buy IOPV scaled back to one unit plus buy
                // fees, and proceeds are the ETF's sell balance plus PremiumSellFee.
                double premiumCost = BuyIOPV * GetDetailInfo().MintradeUnit + PremiumBuyFee;
                double premiumProceeds = TradeItem.ETFDetails.GetTradeState().SellBalance + PremiumSellFee;
                // Example: cost 1000000 and proceeds 1003000 give 0.003.
                PremiumProfitPercent = -(premiumCost - premiumProceeds) / premiumCost;
                // Discount side: proceeds are the sell IOPV scaled to one unit plus
                // DiscountSellFee, and cost is the ETF's buy balance plus DiscountBuyFee.
                double discountProceeds = SellIOPV * GetDetailInfo().MintradeUnit + DiscountSellFee;
                double discountCost = TradeItem.ETFDetails.GetTradeState().BuyBalance + DiscountBuyFee;
                DiscountProfitPercent = -(discountCost - discountProceeds) / discountCost;
                if (checkTrigger)
                {
                    CheckTrigger();
                }
            }
        }

        /// <summary>
        /// Returns the container's price override for this stock code if one exists; otherwise
        /// every price equals the item's ReplaceBalance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ETFArbitrageModifyPriceDetail GetModifyPriceDetail(ETFTradeDetailsItem item)
        {
            IDictionary<string, ETFArbitrageModifyPriceDetail> eTFArbitrageDetails = ((ETFArbitrage)base.Container).General.ETFArbitrageDetails;
            if (eTFArbitrageDetails != null && eTFArbitrageDetails.ContainsKey(item.StockCode))
            {
                return eTFArbitrageDetails[item.StockCode];
            }
            return new ETFArbitrageModifyPriceDetail
            {
                SuspensionPrice = item.ReplaceBalance,
                PremiumAdjustedPrice = item.ReplaceBalance,
                DiscountPrice = item.ReplaceBalance
            };
        }

        /// <summary>
        /// Starts at most one trade per call and only after OrderTime milliseconds have passed
        /// since the last one; lock(this) is re-entrant, so calling it from inside
        /// ApplyBalanceChange's lock does not block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckTrigger()
        {
            lock (this)
            {
                // Example: with OrderTime 3000 and the last trade 2 seconds ago, the call returns
                // without trading.
                if (!NeedTrigger || (DateTime.Now - _lastTime).TotalMilliseconds < TradeItem.TradeSetting.OrderTime)
                {
                    return;
                }
                // Premium is checked first, so discount is only considered when the premium ratio
                // does not strictly exceed its threshold.
                if (PremiumProfitPercent > TradeItem.TradeSetting.PremiumTriggerProfitPercent)
                {
                    // The timestamp is set before the trade is launched, so later quotes are
                    // throttled even while the trade is still running.
                    _lastTime = DateTime.Now;
                    StartTrade(ETFTtradeDirection.Premium);
                }
                else if (DiscountProfitPercent > TradeItem.TradeSetting.DiscountTriggerProfitPercent)
                {
                    _lastTime = DateTime.Now;
                    StartTrade(ETFTtradeDirection.Discount);
                }
            }
        }

        /// <summary>
        /// Packs the current spread, cash balance and trade settings into a new
        /// ETFTradeMonitorItem, adds it to the handicap monitor on the UI thread, then runs the
        /// first leg on a background task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTrade(ETFTtradeDirection direction)
        {
            TriggerContext context = new TriggerContext();
            context.owner = this;
            context.tradeMonitorItem = new ETFTradeMonitorItem();
            context.tradeMonitorItem.ETFCode = TradeItem.ETFDetails.StockCode;
            context.tradeMonitorItem.TradeTriggerType = ArbitrageTradeCategoriesEnum.Auto;
            context.tradeMonitorItem.TriggerTime = DateTime.Now;
            context.tradeMonitorItem.TriggSpreadPrice = PriceSpread;
            context.tradeMonitorItem.ForecastCash = TradeItem.DetailInfo.CashBalance;
            context.tradeMonitorItem.TradeKey = ((ETFArbitrage)base.Container).General.QuerResponses.GetBatchNo(91, 6).ToString();
            context.tradeMonitorItem.Direction = direction;
            // The trade item receives TradeItem.Clone() rather than the live TradeItem that quote
            // updates keep changing.
            context.tradeMonitorItem.TradeItem = TradeItem.Clone();
            context.tradeMonitorItem.StartTime = DateTime.Now;
            context.tradeMonitorItem.TradeAmount = TradeItem.TradeSetting.TradeAmount;
            context.tradeMonitorItem.SetContainer(base.Container);
            context.tradeMonitorItem.TradeItem.SetContainer(base.Container);
            context.tradeMonitorItem.TradeTriggerType = ArbitrageTradeCategoriesEnum.Auto;
            // Premium trades aim to end by selling the ETF and discount trades by selling the
            // stocks, while the first legs below buy the opposite side.
            if (direction == ETFTtradeDirection.Premium)
            {
                context.tradeMonitorItem.TargetTradeStatus = ETFTradeStatus.SellETF;
            }
            else
            {
                context.tradeMonitorItem.TargetTradeStatus = ETFTradeStatus.SellStock;
            }
            // Dispatcher.Invoke waits for the UI thread, so the item is already in the monitor
            // before the buy task is started.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(context.AddToHandicapMonitor));
            if (direction == ETFTtradeDirection.Premium)
            {
                Task.Factory.StartNew(new Action(context.ExecuteStockBuy));
            }
            else if (direction == ETFTtradeDirection.Discount)
            {
                Task.Factory.StartNew(new Action(context.ExecuteEtfBuy));
            }
        }

        /// <summary>
        /// Unhooks the quote handler, cancels this instance's subscription and marks it disposed so
        /// ProcessPendingQuotes stops draining.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuotePublished;
            QuaberixContext.QuoteAdapter.CancelSubscribe(this);
            _disposed = true;
        }

        /// <summary>
        /// Carries the owner and the new trade item so the UI-thread add and the background buy can
        /// run as parameterless actions.
        /// </summary>
        private sealed class TriggerContext
        {
            public ETFMonitorItem owner;

            public ETFTradeMonitorItem tradeMonitorItem;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void AddToHandicapMonitor()
            {
                ((ETFArbitrage)owner.Container).HandicapMonitorRegion.Add(tradeMonitorItem);
            }

            /// <summary>
            /// First leg of a premium trade: marks the item as buying stocks, then places the
            /// automatic stock buy.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ExecuteStockBuy()
            {
                tradeMonitorItem.ETFTradeStatus = ETFTradeStatus.BuyStock;
                tradeMonitorItem.StockTrade(EntrustBS.Buy, isAuto: true);
            }

            /// <summary>
            /// First leg of a discount trade: marks the item as buying the ETF, then places the
            /// automatic ETF buy.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ExecuteEtfBuy()
            {
                tradeMonitorItem.ETFTradeStatus = ETFTradeStatus.BuyETF;
                tradeMonitorItem.ETFTrade(EntrustBS.Buy, isAuto: true);
            }
        }
    }
}
