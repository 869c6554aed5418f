/*
 * Sets up and runs a basket transfer, where one portfolio's holdings are sold while a target
 * portfolio's stocks are bought. InitParams builds one TWAP monitor for the sell items and, when a
 * target portfolio exists, a second for the buy items, and keeps both in TradeManager.
 * InitTradeItem picks the algorithm settings according to AdjustPosition. Order updates come in
 * through UpdateTradeAmount, which adjusts each item's filled, ordered and remaining amounts and
 * updates the positions of the sell or target portfolio. GetSellPortfolioData and
 * GetBuyPortfolioData rebuild the day K-line, snapshot and amount dictionaries keyed by stock code
 * and market prefix.
 */
using SELLAFEN.AlgoTrade;
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELLAFEN.AlphaTrade
{
    public partial class ATTransferringMonitor : ATTradeMonitor
    {
        /// <summary>
        /// Replaces the whole backing collection of sell-side items.
        /// </summary>
        private void SetHoldMonitorItems(ObservableCollection<ATTradeMonitorItem> value)
        {
            _allSellMonitorItems = value;
        }

        /// <summary>
        /// 按基准日价格初始化目标篮子持仓
        /// </summary>
        private void InitTargetPortfolioPositions()
        {
            // The base date becomes an eight-digit year-month-day integer, which is the date form
            // QuoteHelper.GetLastPrice is given here.
            int baseDate = int.Parse(TargetPortfolio.BaseDate.ToString("yyyyMMdd"));
            // Checked once before the loop, so positions are built only if the target portfolio
            // started with none; every item in this pass is then added, and a later call adds
            // nothing.
            bool isEmpty = TargetPortfolio.PortfolioPositions.Count == 0;
            foreach (ATTradeMonitorItem item in TargetMonitorItems)
            {
                if (isEmpty)
                {
                    double lastPrice = QuoteHelper.GetLastPrice(item.StockCode, item.MarketCode, baseDate);
                    // Items with no base-date price are skipped, so they add neither a position
                    // nor base market value. For example, 1000 shares at 12.5 adds 12500 to
                    // BaseMarketValue and gives a position with that MarketValue.
                    if (lastPrice != 0)
                    {
                        TargetPortfolio.BaseMarketValue += item.HoldAmount * lastPrice;
                        ATPortfolioPosition position = new ATPortfolioPosition
                        {
                            StockCode = item.StockCode,
                            MarketCode = item.MarketCode,
                            StockName = item.StockName,
                            MarketValue = item.HoldAmount * lastPrice
                        };
                        TargetPortfolio.PortfolioPositions.Add(position);
                    }
                }
            }
        }

        /// <summary>
        /// Trading needs both the base checks and a parent status of Default or Transferring; any
        /// other parent status blocks it.
        /// </summary>
        protected override bool CanTrade()
        {
            bool result = false;
            if (base.CanTrade())
            {
                if (ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Default
                    || ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
                    result = true;
            }
            return result;
        }
        /// <summary>
        /// Stopping is allowed only while the parent exists, is trading and is in the Transferring
        /// status.
        /// </summary>
        protected override bool CanStop()
        {
            if (null != ParentMonitor && ParentMonitor.IsTrading && ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Transferring)
                return true;
            else
                return false;
        }
        protected override bool CanCancel()
        {
            return true;
        }
        /// <summary>
        /// Moves the parent and the target portfolio into the Transferring state together: this
        /// monitor stops recalculating, and the parent's buy and sell monitors are told to
        /// recalculate with TargetValue set to -1.
        /// </summary>
        protected override void InitStatus()
        {
            base.InitStatus();

            IsNeedCalculate = false;

            ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
            ParentMonitor.BuyingMonitor.TargetValue = -1;
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            ParentMonitor.SellingMonitor.TargetValue = -1;

            // From here on CanTrade and CanStop see Transferring, and InitParams(item) takes its
            // reset branch instead of the base setup.
            ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Transferring;
            ParentMonitor.IsShowPosition = true;//显示买卖篮子当前持仓
            ParentMonitor.IsTradeChangeStatus = false;//不允许再调整触发时间

            ParentMonitor.BuyingMonitor.BuyWithDrawIsShow = false;//不显示时间
            ParentMonitor.SellingMonitor.SellWithDrawIsShow = false;
            ParentMonitor.TransferringMonitor.TransferTimeIsShow = false;


            // The target portfolio gets the same flags as the parent so that both show positions
            // and hide their trigger times.
            TargetPortfolio.IsTrading = true;
            TargetPortfolio.TradeStatus = ATPortfolioTradeStatus.Transferring;
            TargetPortfolio.IsShowPosition = true;//显示买卖篮子当前持仓
            TargetPortfolio.IsTradeChangeStatus = false;//不允许再调整触发时间
            TargetPortfolio.BuyingMonitor.BuyWithDrawIsShow = false;//不显示时间
            TargetPortfolio.SellingMonitor.SellWithDrawIsShow = false;
            TargetPortfolio.TransferringMonitor.TransferTimeIsShow = false;
        }

        protected override void InitParams()
        {
            // First throws if no managed portfolio has the parent's Id, so the parent must already
            // be registered with the portfolio manager.
            SellPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(t => t.Id == ParentMonitor.Id);

            TradeManager = new List<AlgoTradeMonitor>();
            // Each sell item takes the sell portfolio's price, amount, other and trigger settings
            // and its TWAP setting inside a new algorithm setting object, and is marked as a sell
            // before the per-item reset.
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                //卖
                item.AlgorithmSetting = new ATPortfolioAlgorithmSetting();
                item.PriceSetting = SellPortfolio.PriceSetting;
                item.AmountSetting = SellPortfolio.AmountSetting;
                item.OtherSetting = SellPortfolio.OtherSetting;
                item.TriggerSetting = SellPortfolio.TriggerSetting;
                item.AlgorithmSetting.TWAPSetting = SellPortfolio.AlgorithmSetting.TWAPSetting;

                item.EntrustBS = EntrustBS.Sell;
                InitParams(item);
            }
            // A single TWAP monitor drives all sell items, and the parent's name is used as its
            // key and ID.
            AlgoTradeMonitor sellMM = InitTradeItem(SellMonitorItems.ToList(), ParentMonitor.Name);
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                // Every item is marked triggered and linked to its own entry in the monitor; the
                // empty catch leaves TradeMonitor unchanged when a lookup throws.
                item.IsTriggered = true;
                try
                {
                    item.TradeMonitor = sellMM.MonitorItems[item.StockCode];
                }
                catch
                {
                }
            }
            TradeManager.Add(sellMM);
            // Trading and not-yet-traded counts are taken after setup, so they reflect each item's
            // StockTradeStatus as it stands now.
            TransferTradingCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.Trading);
            TransferUnTradeCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.UnTrade);
            // Without a target portfolio only the sell monitor is registered, and the buy side is
            // left untouched.
            if (TargetPortfolio == null)
                return;
            //买
            BuyPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(t => t.Id == TargetPortfolio.Id);
            // Buy items also read their templates from SellPortfolio, not BuyPortfolio, so both
            // sides run on the sell portfolio's settings.
            foreach (ATTradeMonitorItem item in TargetMonitorItems)
            {
                item.AlgorithmSetting = new ATPortfolioAlgorithmSetting();
                item.PriceSetting = SellPortfolio.PriceSetting;
                item.AmountSetting = SellPortfolio.AmountSetting;
                item.OtherSetting = SellPortfolio.OtherSetting;
                item.TriggerSetting = SellPortfolio.TriggerSetting;
                item.AlgorithmSetting.TWAPSetting = SellPortfolio.AlgorithmSetting.TWAPSetting;

                item.EntrustBS = EntrustBS.Buy;
                InitParams(item);
            }
            AlgoTradeMonitor buyMM = InitTradeItem(TargetMonitorItems.ToList(), TargetPortfolio.Name);
            foreach (ATTradeMonitorItem item in TargetMonitorItems)
            {
                item.IsTriggered = true;
                try
                {
                    item.TradeMonitor = buyMM.MonitorItems[item.StockCode];
                }
                catch
                {
                }
            }
            TradeManager.Add(buyMM);
            TargetTradingCount = TargetMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.Trading);
            TargetUnTradeCount = TargetMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.UnTrade);

        }
        /// <summary>
        /// When the parent is still in Default the base setup applies; otherwise the item is reset
        /// so that trading resumes from a clean per-item state with no pending step amount or next
        /// trade time.
        /// </summary>
        protected override void InitParams(ATTradeMonitorItem item)
        {
            if (this.ParentMonitor.TradeStatus == ATPortfolioTradeStatus.Default)
            {
                base.InitParams(item);
            }
            else
            {
                item.IsTriggered = false;
                item.StepAmount = 0;
                item.NextTradeTime = null;
                item.IsContinueTrade = true;
                item.StockNeedStop = false;
            }
        }

        /// <summary>
        /// 初始化执行策略
        /// </summary>
        /// <param name="tradeItems">T-1卖：卖出列表 T-1买：买入列表</param>
        /// <returns>交易监控器</returns>
        public override AlgoTradeMonitor InitTradeItem(List<ATTradeMonitorItem> tradeItems, string ID)
        {

            // Each item becomes an AlgoSecuritiesDetail whose target amount is the item's
            // remaining amount, so a restart only schedules what is still unfilled.
            List<AlgoSecuritiesDetail> positions = new List<AlgoSecuritiesDetail>();

            //构造需要买卖的股票池
            foreach (var item in tradeItems)
            {
                AlgoSecuritiesDetail detail = new AlgoSecuritiesDetail();
                detail.AimAmount = item.RemainAmount;
                detail.HoldAmount = item.HoldAmount;
                detail.MarketCode = item.MarketCode;
                detail.StockCode = item.StockCode;
                positions.Add(detail);
            }

            // The first item alone supplies the account settings, templates and side for the whole
            // list; an empty list throws here.
            var item0 = tradeItems[0];

            // The account comes from the arrangement account type, and the algorithm configuration
            // is built from the first item and its side.
            var monitor = new ATTwapTrade();


            //获取资金账户配置
            monitor.SetPara(AlphaTrade.GetAccount(OptionGroupAccountType.ArrangementAccount),
                        GetAlgoComSet(item0, item0.EntrustBS), AlphaTrade.LogRegion);

            //监控器配置根据模板配置
            var priceSet = item0.EntrustBS == EntrustBS.Buy ? item0.PriceSetting.SellPriceSet : item0.PriceSetting.SellPriceSet;
            // Both branches of these choices read the sell-side template, so the amount set,
            // trigger set and price set are the same for buy and sell lists.
            var amountSetting = item0.EntrustBS == EntrustBS.Buy ? item0.AmountSetting.SellAmountSet : item0.AmountSetting.SellAmountSet;
            var trigger = item0.EntrustBS == EntrustBS.Buy ? item0.TriggerSetting.SellTriggerSet : item0.TriggerSetting.SellTriggerSet;

            //所有需要买卖的股平均买卖设定
            monitor.TradeMonitor = this;
            // AdjustPosition chooses where the TWAP parameters come from: AimPriceTransfer uses
            // the item's template and always trades to market, Spread uses the portfolio manager's
            // miscellaneous settings, and any other value throws.
            var setting = new AlgoTwapSetting();
            switch (AdjustPosition)
            {
                case AdjustPositionType.AimPriceTransfer:
                    {
                        // Target-price mode turns off the spread behaviour and takes the step,
                        // rounding, price offset, price level and withdrawal time from the
                        // sell-side TWAP and price templates.
                        monitor.isSpred = false;
                        //假设原来复杂设置都没有按调仓面板配置方式
                        setting.RoundingMethod = item0.EntrustBS == EntrustBS.Buy ? item0.AlgorithmSetting.TWAPSetting.SellRoundType : item0.AlgorithmSetting.TWAPSetting.SellRoundType;

                        setting.TimeStep = item0.EntrustBS == EntrustBS.Buy
                            ? item0.AlgorithmSetting.TWAPSetting.SellStep : item0.AlgorithmSetting.TWAPSetting.SellStep;

                        // The price offset is cut to an int, so a value such as 1.7 becomes 1.
                        setting.OffsetAmount = (int)priceSet.PriceOffset;
                        setting.StartTime = TriggerBeginTime;
                        setting.EndTime = TriggerEndTime;
                        setting.Handicap = priceSet.Handicap;

                        setting.WithdrawalTime = item0.EntrustBS == EntrustBS.Buy ?
                             (int)item0.AlgorithmSetting.TWAPSetting.SellWithdrawTime :
                             (int)item0.AlgorithmSetting.TWAPSetting.SellWithdrawTime;

                        //调整持仓按照主动交易处理
                        setting.IsToMarketCommission = true;
                        break;
                    }
                case AdjustPositionType.Spread:
                    {
                        // Spread mode turns on spread handling, with this monitor's Ratio as the
                        // spread amount.
                        monitor.isSpred = true;
                        monitor.SpreadAmount = this.Ratio;
                        //假设原来复杂设置都没有按调仓面板配置方式
                        setting.RoundingMethod = AlphaTrade.PortfolioManager.MiscellaneousSetting.TransferRoundType;
                        setting.TimeStep = AlphaTrade.PortfolioManager.MiscellaneousSetting.TransferStep;
                        setting.OffsetAmount = (int)AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffset;
                        setting.StartTime = TriggerBeginTime;
                        setting.EndTime = TriggerEndTime;
                        setting.Handicap = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceType;

                        // A missing withdrawal time becomes int.MaxValue, so in practice orders
                        // are never withdrawn on a timer.
                        setting.WithdrawalTime = AlphaTrade.PortfolioManager.MiscellaneousSetting.TransferWithdrawTime == null ? int.MaxValue : (int)AlphaTrade.PortfolioManager.MiscellaneousSetting.TransferWithdrawTime;
                        //调整持仓按照主动交易处理
                        setting.IsToMarketCommission = AlphaTrade.PortfolioManager.MiscellaneousSetting.IsTransferRadical;
                        break;
                    }
                default:
                    {
                        throw new Exception("无此调仓类型");
                    }
            }
            //重复交易时间
            setting.CommissionTimeRandomOffset = RandomOffsetType.Default;
            setting.CompRef = CompRefType.Last;
            setting.ContinuousCommissionTime = item0.OtherSetting.EntrustInterval;
            monitor.Key = ID;
            monitor.ID = ID;
            setting.ProcessAfterRestart = ProcessType.Continue;
            setting.RelativeLimitPrice = RelativeLimitPriceType.None;
            setting.SubQuantityRandomOffset = SubQuantityRandomOffsetType.Default;
            // TransactionStatus is true only for a buy list.
            setting.TransactionStatus = item0.EntrustBS == EntrustBS.Buy ? true : false;

            // Init must run before the loop below, because MonitorItems is filled from the
            // positions passed here; an item whose code has no entry makes the indexer throw.
            monitor.Init(setting, positions);

            foreach (var item in tradeItems)
            {
                item.TradeMonitor = monitor.MonitorItems[item.StockCode];
            }


            return monitor;
        }
        /// <summary>
        /// A sell item may be withdrawn unless it is already sold, and a buy item unless it is
        /// already bought.
        /// </summary>
        protected override bool AllowWithdraw(ATTradeMonitorItem item)
        {
            bool result = false;
            if (item.EntrustBS == EntrustBS.Sell)
            {
                result = item.StockStatus != StockStatus.YetSold;
            }
            else
            {
                result = item.StockStatus != StockStatus.YetBuy;
            }
            return result;
        }
        /// <summary>
        /// 获取涨跌后价格
        /// </summary>
        /// <param name="snapshot">当前快照</param>
        /// <param name="item">交易个股</param>
        /// <returns>涨停/跌停价</returns>
        protected double GetLimitPrice(QuoteSnapshot snapshot, ATTradeMonitorItem item)
        {
            //如果买入
            if (item.EntrustBS == EntrustBS.Buy)
            {
                // Buys use the snapshot's upper limit price and sells its lower limit price.
                return (double)snapshot.UpPrice;
            }
            else
            {
                return (double)snapshot.DownPrice;
            }
        }

        protected override bool IsOverSpread(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            // The buy check needs the status UnBuy, the sell check a status other than YetSold, and
            // both a configured spread threshold for their side; without these the spread is never
            // judged too wide.
            bool checkBuy = item.StockStatus == StockStatus.UnBuy &&
                item.PriceSetting.BuyPriceSet.PriceSpread != null &&
                item.EntrustBS == EntrustBS.Buy;
            bool checkSell = item.StockStatus != StockStatus.YetSold &&
                item.PriceSetting.SellPriceSet.PriceSpread != null &&
                item.EntrustBS == EntrustBS.Sell;
            if (!checkBuy && !checkSell)
                return false;
            //买入时超出目标价
            double offerPrice = (double)(snapshot.OfferInfos[0].Price == 0 ? snapshot.UpPrice : snapshot.OfferInfos[0].Price);
            double bidPrice = (double)(snapshot.BidInfos[0].Price == 0 ? snapshot.DownPrice : snapshot.BidInfos[0].Price);
            double lastPrice = (double)snapshot.LastPrice;
            double spread = (offerPrice - bidPrice) / lastPrice;
            // A side's check compares the spread only with that side's own threshold, and reaching
            // the threshold already counts as too wide.
            if (checkBuy &&
                spread >= item.PriceSetting.BuyPriceSet.PriceSpread)
            {
                return true;
            }
            else if (checkSell &&
                spread >= item.PriceSetting.SellPriceSet.PriceSpread)
            {
                return true;
            }
            return false;
        }


        protected override double GetSpreadPrice(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            CommissionType priceType = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceType;
            // The starting price is the snapshot's price at the level that the configured spread
            // price type gives for the item's side.
            double result = QuoteHelper.GetHandicapPrice(snapshot, ArbitrageHelper.GetHandicpByEntrustBs(priceType, item.EntrustBS), item.EntrustBS);
            OffsetType offsetType = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffsetType;
            double offset;

            if (AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffsetType == OffsetType.Rate)
            {
                offset = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffset / 100.0d;
            }
            else
            {
                offset = AlphaTrade.PortfolioManager.MiscellaneousSetting.SpreadPriceOffset;
            }
            // The offset is applied to the snapshot's price at the level that the price type gives
            // the item's side. A Rate offset is entered as a percent, so 5 becomes 0.05.
            double sticky = QuoteHelper.GetPriceTick(item.MarketCode);

            QuoteHelper.OffsetPrice(ref result, item.EntrustBS, offsetType, offset, sticky);
            return result;
        }
        //更新
        protected override void UpdateTradeAmount(StockEntrustQueryResponse entrust, StockEntrustQueryResponse existEntrust, ATOrderInfo order = null)
        {
            // Both the incoming order report and the one already held are logged in full before
            // any amounts are changed.
            SELLAFENUserContext.Logger.LogDebug("新到委托:" + JsonConvert.SerializeObject(entrust) + "原来委托:" + (null == existEntrust ? "没有" : JsonConvert.SerializeObject(existEntrust)));

            // The report is matched by side, stock code and market code against the sell list or
            // the target list; a report with no match ends the method with no change.
            ATTradeMonitorItem monitorItem = null;
            try
            {
                if (entrust.EntrustBS == EntrustBS.Sell)
                {
                    monitorItem = SellMonitorItems.First(m => m.StockCode == entrust.StockCode && m.MarketCode == entrust.MarketCode);
                }
                else
                {
                    monitorItem = TargetMonitorItems.First(m => m.StockCode == entrust.StockCode && m.MarketCode == entrust.MarketCode);
                }
            }
            catch
            {
                return;
            }

            //拒单
            if (entrust.EntrustStatus == EntrustStatus.Giveup)
            {
                AllStockNeedStop = true;
                monitorItem.RemainAmount = monitorItem.RemainAmount + entrust.EntrustAmount;
                AlphaTrade.LogRegion.AddLog(string.Format("委托已废：{0}", entrust.CancelInfo), HSLogLevel.Error);
            }
            else
            {
                //更新成功委托本次数量
                int businessAmount = entrust.BusinessAmount - (existEntrust == null ? 0 : existEntrust.BusinessAmount);
                double businessBalance = entrust.BusinessBalance - (existEntrust == null ? 0 : existEntrust.BusinessBalance);

                monitorItem.BusinessAmount += businessAmount;
                monitorItem.BusinessBalance += businessBalance;

                //更新委托量
                int diffEntrustAmount = entrust.EntrustAmount - entrust.BusinessAmount
                    - (existEntrust == null ? 0 : existEntrust.EntrustAmount - existEntrust.BusinessAmount);

                monitorItem.OrderAmount += diffEntrustAmount;
                monitorItem.RemainAmount = monitorItem.RemainAmount - businessAmount;

                // The unfilled part of a withdrawal is released only the first time the order is
                // seen as withdrawing or withdrawn, so it is not counted twice. With 1000
                // entrusted and 500 filled, 500 moves from OrderAmount back to RemainAmount.
                if (entrust.EntrustStatus == EntrustStatus.Withdrawing || entrust.EntrustStatus == EntrustStatus.Withdrawed)
                {
                    if (existEntrust == null || (existEntrust.EntrustStatus != EntrustStatus.Withdrawing && existEntrust.EntrustStatus != EntrustStatus.Withdrawed))
                    {
                        int withdrawed = entrust.EntrustAmount - entrust.BusinessAmount;
                        monitorItem.OrderAmount -= withdrawed;
                        monitorItem.RemainAmount += withdrawed;
                    }
                }

                SELLAFENUserContext.Logger.LogDebug(string.Format("本次交易量：{0} 交易总量：{1} 出入平台委托号：{2}", businessAmount, businessBalance, entrust.GetEntrustKey()));
                //如果成交量大于零
                if (businessAmount > 0)
                {
                    //更新已成交
                    //成交金额不能为0
                    if (monitorItem.BusinessAmount > 0)
                    {
                        // The average fill price is the running value divided by the running
                        // amount, and it is computed only when the amount is positive, to avoid
                        // dividing by zero.
                        monitorItem.BusinessPrice = monitorItem.BusinessBalance / monitorItem.BusinessAmount;
                    }
                    UpdateProgress(monitorItem);

                    //更新当前持仓
                    if (entrust.EntrustBS == EntrustBS.Sell)
                        ParentMonitor.UpdatePosition(monitorItem, businessAmount, businessBalance);
                    else
                    {
                        TargetPortfolio.UpdatePosition(monitorItem, businessAmount, businessBalance);
                    }
                }
            }
        }

        /// <summary>
        /// Items that are already bought, already sold or rejected keep their state. Of the rest,
        /// those whose name contains "R" are disabled and keep their transfer status, and the
        /// others are enabled and reset to not yet traded.
        /// </summary>
        protected override void OnCheckAll()
        {
            if (SellMonitorItems == null)
                return;
            //选中个股时
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                if (item.StockStatus == StockStatus.YetBuy || item.StockStatus == StockStatus.YetSold || item.StockStatus == StockStatus.Rejected)
                    continue;

                int itemindex = item.StockName.IndexOf("R");

                if (itemindex > -1)
                {
                    item.EnableTrade = false;
                }
                else
                {
                    item.EnableTrade = true;
                    //限定调仓个股状态为【未调仓】
                    item.StockTradeStatus = TransferStockStatus.UnTrade;
                }
            }
            TransferTradingCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.Trading);
            TransferUnTradeCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.UnTrade);
            TransferIsChecked = true;
        }
        /// <summary>
        /// Every sell item, including finished ones, is disabled and has its transfer status
        /// cleared to Null, so the trading and not-yet-traded counts drop to zero.
        /// </summary>
        protected override void OnUncheckAll()
        {
            if (SellMonitorItems == null)
                return;
            foreach (ATTradeMonitorItem item in SellMonitorItems)
            {
                item.EnableTrade = false;
                item.StockTradeStatus = TransferStockStatus.Null;
            }
            TransferTradingCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.Trading);
            TransferUnTradeCount = SellMonitorItems.Count(p => p.StockTradeStatus == TransferStockStatus.UnTrade);
            TransferIsChecked = false;
        }

        /// <summary>
        /// Rebuilds the buy list from the chosen portfolio's buying monitor when the list is
        /// missing or a different portfolio is picked. Choosing the sell portfolio itself clears
        /// both the target and the buy portfolio and stops.
        /// </summary>
        private void RefreshTargetPortfolio(ATPortfolioMonitorItem item)
        {
            //买
            if (item == null || SellPortfolio == null)
                return;
            if (item.TransferringMonitor != null)
            {
                if (TargetMonitorItems == null || BuyPortfolio == null || BuyPortfolio.Id != item.Id)
                {
                    TargetMonitorItems = new ObservableCollection<ATTradeMonitorItem>();
                    foreach (ATTradeMonitorItem tms in item.BuyingMonitor.MonitorItems)
                    {
                        // Each item is a Clone of the buying monitor's item, reset with
                        // ResetParams before it is added to the target list.
                        ATTradeMonitorItem temItem = ((ATTradeMonitorItem)tms.Clone());
                        ResetParams(temItem);
                        TargetMonitorItems.Add(temItem);
                    }
                }
                BuyPortfolio = AlphaTrade.PortfolioManager.Portfolios.First(i => i.Id == item.Id);
                if (SellPortfolio.Id == BuyPortfolio.Id)
                {
                    TargetPortfolio = null;
                    BuyPortfolio = null;
                    return;
                }
                // The detail count is copied from TargetPortfolio, which must already be set when
                // a different portfolio is picked.
                DetailTotalNumber = TargetPortfolio.BuyingMonitor.DetailTotalNumber;
                isSubscribe = true;
                InitTransferring(SellPortfolio);
            }
        }

        /// <summary>
        ///获取篮子最新相关数据
        /// </summary>
        /// <param name="portfolio"></param>
        public void GetSellPortfolioData(ATPortfolio portfolio)
        {
            {
                // All three dictionaries are recreated on each call, so stocks from an earlier
                // portfolio do not remain.
                ObservableCollection<ATPortfolioDetail> details = portfolio.Details;
                SellQuoteSnapshotDic = new Dictionary<string, QuoteSnapshot>();
                PortfolioAmount = new Dictionary<string, int>();
                SellKLine = new Dictionary<string, IList<KLineInfo>>();
                foreach (var item in details)
                {
                    // The key is the stock code plus the part of the market code before its first
                    // dot; for example, code 123 with market AB.CD gives 123.AB.
                    string marketCode = item.MarketCode.Split('.')[0];
                    string stockKey = item.StockCode + "." + marketCode;
                    long tradeDate = DateTimeHelper.DateTimeToLongDate(System.DateTime.Now);//用当前时间作为索引来寻找K线路径
                    try
                    {
                        // Only today's day K-line is requested, so a stock with no bar for today
                        // is left out of all three dictionaries.
                        IList<KLineInfo> histories = QuaberixContext.QuoteAdapter.GetKLineByRange(item.StockCode, marketCode, tradeDate, tradeDate, KLinePeriod.DayLine, RightRecoveryMode.Front, null);

                        //历史数据为0，不是股票
                        if (histories.Count == 0) continue;

                        // A repeated key makes Add throw and the catch skips it, so the first
                        // detail for a key is kept. Any other failure also skips only that stock.
                        SellKLine.Add(stockKey, histories);

                        QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(item.StockCode, marketCode);
                        SellQuoteSnapshotDic.Add(stockKey, snapshot);
                        PortfolioAmount.Add(stockKey, item.Amount);
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        public void GetBuyPortfolioData()
        {
            {
                // With no target portfolio, the buy dictionaries are not rebuilt and keep their
                // earlier contents.
                if (TargetPortfolio == null)
                { return; }
                BuyQuoteSnapshotDic = new Dictionary<string, QuoteSnapshot>();
                JobsPortfolioAmount = new Dictionary<string, int>();
                BuyKLine = new Dictionary<string, IList<KLineInfo>>();
                foreach (var targetItem in TargetMonitorItems)
                {
                    string marketCode = targetItem.MarketCode.Split('.')[0];
                    string stockKey = targetItem.StockCode + "." + marketCode;
                    long tradeDate = DateTimeHelper.DateTimeToLongDate(System.DateTime.Now);//用当前时间作为索引来寻找K线路径
                    try
                    {
                        IList<KLineInfo> histories = QuaberixContext.QuoteAdapter.GetKLineByRange(targetItem.StockCode, marketCode, tradeDate, tradeDate, KLinePeriod.DayLine, RightRecoveryMode.Front, null);

                        //历史数据为0，不是股票
                        if (histories.Count == 0) continue;
                        BuyKLine.Add(stockKey, histories);

                        QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(targetItem.StockCode, marketCode);
                        BuyQuoteSnapshotDic.Add(stockKey, snapshot);

                        // The amount is looked up in the target portfolio by the same stock key;
                        // when no entry matches, the default pair's Value is used.
                        int amount = TargetPortfolio.PortfolioAmount.Where(t => t.Key == stockKey).FirstOrDefault().Value;//从目标的股票列表里去获取持仓


                        JobsPortfolioAmount.Add(stockKey, amount);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
        }
    }
}
