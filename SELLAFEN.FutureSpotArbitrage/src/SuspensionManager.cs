/*
 * A view model that lists suspension stock records on separate buy and sell sides, places orders
 * for them at a chosen order-book level, withdraws those orders and refreshes their fill status.
 * The records come from the container's BuySellSuspension object, whose dictionary is keyed by a
 * "yyyy-MM-dd" date string. Records with TotalAmount of zero or more fill the buy list, and
 * negative ones fill the sell list. Loaded has to run first, because it sets BuySellobj and the
 * defaults that every other command reads. Buy and Sell go through StockEntrust, which reads the
 * isQuoteOnline flag that GetSnapshot sets. The refresh commands run on a background task, copy
 * entrust results and last prices onto the rows, then save the records.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// Container is cast with "as" to QCControl or FutureSpotArbitrage before each use, so any
    /// other container type yields null and the following member access throws a
    /// NullReferenceException.
    /// </summary>
    public class SuspensionManager : Region, IContainer
    {
        /// <summary>
        /// Row picked in the buy grid, which Buy and CancelBuy act on. Buy sets it back to null
        /// after an order is accepted.
        /// </summary>
        public SuspensionStock BuySelectedItem
        {
            get { return GetValue(() => BuySelectedItem); }
            set { SetValue(() => BuySelectedItem, value); }
        }

        /// <summary>
        /// Row picked in the sell grid, which Sell and CancelSell act on. Sell sets it back to null
        /// after an order is accepted.
        /// </summary>
        public SuspensionStock SellSelectedItem
        {
            get { return GetValue(() => SellSelectedItem); }
            set { SetValue(() => SellSelectedItem, value); }
        }

        /// <summary>
        /// Each filter change assigns a new collection here instead of clearing the old one. Only
        /// records with TotalAmount &gt;= 0 are added.
        /// </summary>
        public ObservableCollection<SuspensionStock> BuySuspensionStocks
        {
            get { return GetValue(() => BuySuspensionStocks); }
            set { SetValue(() => BuySuspensionStocks, value); }
        }

        /// <summary>
        /// Holds only records with a negative TotalAmount. The sign marks the sell side, and
        /// quantities are taken from Math.Abs(TotalAmount).
        /// </summary>
        public ObservableCollection<SuspensionStock> SellSuspensionStocks
        {
            get { return GetValue(() => SellSuspensionStocks); }
            set { SetValue(() => SellSuspensionStocks, value); }
        }

        // 买卖记录
        public BuySellSuspension BuySellobj
        {
            // This stays unset until Loaded copies it from the container. The date filters, the
            // show-all toggles and the refresh methods all dereference it.
            get { return GetValue(() => BuySellobj); }
            set { SetValue(() => BuySellobj, value); }
        }

        /// <summary>
        /// When true, the sell list holds negative-amount records from every date and
        /// SellSelectDate is ignored. Only IsShowAll_Sell changes it after Loaded.
        /// </summary>
        public bool IsShowAllSell
        {
            get { return GetValue(() => IsShowAllSell); }
            set { SetValue(() => IsShowAllSell, value); }
        }

        /// <summary>
        /// When true, the buy list holds non-negative records from every date and BuySelectDate is
        /// ignored. Only IsShowAll_Buy changes it after Loaded.
        /// </summary>
        public bool IsShowAllBuy
        {
            get { return GetValue(() => IsShowAllBuy); }
            set { SetValue(() => IsShowAllBuy, value); }
        }

        /// <summary>
        /// Formatted as "yyyy-MM-dd", this date is the lookup key into
        /// BuySellobj.BuySellSuspensions for the buy list.
        /// </summary>
        public DateTime BuySelectDate
        {
            get { return GetValue(() => BuySelectDate); }
            set { SetValue(() => BuySelectDate, value); }
        }

        /// <summary>
        /// Formatted as "yyyy-MM-dd", this date is the lookup key into
        /// BuySellobj.BuySellSuspensions for the sell list.
        /// </summary>
        public DateTime SellSelectDate
        {
            get { return GetValue(() => SellSelectDate); }
            set { SetValue(() => SellSelectDate, value); }
        }

        /// <summary>
        /// StockEntrust casts this value to int and uses it as the index into snapshot.OfferInfos
        /// to pick the sell order price.
        /// </summary>
        public SellHandicap SellPrice
        {
            get { return GetValue(() => SellPrice); }
            set { SetValue(() => SellPrice, value); }
        }

        /// <summary>
        /// StockEntrust casts this value to int and uses it as the index into snapshot.BidInfos to
        /// pick the buy order price.
        /// </summary>
        public BuyHandicap BuyPrice
        {
            get { return GetValue(() => BuyPrice); }
            set { SetValue(() => BuyPrice, value); }
        }

        /// <summary>
        /// Every read builds a new RelayCommand. The checks on the selection and its status are
        /// made inside Buy, not by the command.
        /// </summary>
        public ICommand BuyCommand
        {
            get
            {
                return new RelayCommand(Buy);
            }
        }

        public ICommand SellCommand
        {
            get
            {
                return new RelayCommand(Sell);
            }
        }

        /// <summary>
        /// Runs Loaded, which does its work only on the first call because of the isLoaded guard.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new RelayCommand(Loaded);
            }
        }

        /// <summary>
        /// Each execution flips the buy-side show-all flag and rebuilds the buy list.
        /// </summary>
        public ICommand IsShowAllBuyCommand
        {
            get
            {
                return new RelayCommand(IsShowAll_Buy);
            }
        }

        /// <summary>
        /// Each execution flips the sell-side show-all flag and rebuilds the sell list.
        /// </summary>
        public ICommand IsShowAllSellCommand
        {
            get
            {
                return new RelayCommand(IsShowAll_Sell);
            }
        }

        public ICommand CancelBuyCommand
        {
            get
            {
                return new RelayCommand(CancelBuy);
            }
        }

        public ICommand CancelSellCommand
        {
            get
            {
                return new RelayCommand(CancelSell);
            }
        }

        public ICommand RefreshBuyCommand
        {
            get
            {
                return new RelayCommand(RefreshBuy);
            }
        }

        public ICommand RefreshSellCommand
        {
            get
            {
                return new RelayCommand(RefreshSell);
            }
        }

        /// <summary>
        /// Rebuilds the buy list for the newly picked date, unless show-all is on.
        /// </summary>
        public ICommand BuySelectDateChangedCommand
        {
            get
            {
                return new RelayCommand(BuySelectDateChanged);
            }
        }

        public ICommand SellSelectDateChangedCommand
        {
            get
            {
                return new RelayCommand(SellSelectDateChanged);
            }
        }

        /// <summary>
        /// 买入时间发生变化
        /// </summary>
        private void BuySelectDateChanged()
        {
            // With show-all on, the list already spans every date, so a date change leaves it as
            // it is.
            if (!IsShowAllBuy)
            {
                this.BuySuspensionStocks = new ObservableCollection<SuspensionStock>();
                // A date with no dictionary entry leaves the freshly assigned list empty.
                if (BuySellobj.BuySellSuspensions.ContainsKey(BuySelectDate.ToString("yyyy-MM-dd")))
                {
                    foreach (var sus in BuySellobj.BuySellSuspensions[BuySelectDate.ToString("yyyy-MM-dd")].SuspensionStocks)
                    {
                        // Zero counts as the buy side, which is the complement of the sell
                        // filter's "< 0".
                        if (sus.TotalAmount >= 0)
                        {
                            this.BuySuspensionStocks.Add(sus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 卖出时间发生变化
        /// </summary>
        private void SellSelectDateChanged()
        {
            // With show-all on, the sell list already spans every date, so a date change leaves it
            // as it is.
            if (!IsShowAllSell)
            {
                this.SellSuspensionStocks = new ObservableCollection<SuspensionStock>();
                if (BuySellobj.BuySellSuspensions.ContainsKey(SellSelectDate.ToString("yyyy-MM-dd")))
                {
                    foreach (var sus in BuySellobj.BuySellSuspensions[SellSelectDate.ToString("yyyy-MM-dd")].SuspensionStocks)
                    {
                        // Only negative totals are sell records, so each record appears in exactly
                        // one of the two lists.
                        if (sus.TotalAmount < 0)
                        {
                            this.SellSuspensionStocks.Add(sus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否显示所有卖出
        /// </summary>
        private void IsShowAll_Sell()
        {
            // The flag is flipped first, so the branch below acts on the new state.
            IsShowAllSell = !IsShowAllSell;
            if (IsShowAllSell)
            {
                SellSuspensionStocks = new ObservableCollection<SuspensionStock>();
                // Walks every date entry. Rows appear in the dictionary's enumeration order, not
                // sorted by date.
                foreach (var sus in BuySellobj.BuySellSuspensions)
                {
                    foreach (var s in sus.Value.SuspensionStocks)
                    {
                        if (s.TotalAmount < 0)
                        {
                            this.SellSuspensionStocks.Add(s);
                        }
                    }
                }
            }
            else
            {
                // Turning show-all off rebuilds from SellSelectDate with the same filter that
                // SellSelectDateChanged uses.
                this.SellSuspensionStocks = new ObservableCollection<SuspensionStock>();
                if (BuySellobj.BuySellSuspensions.ContainsKey(SellSelectDate.ToString("yyyy-MM-dd")))
                {
                    foreach (var sus in BuySellobj.BuySellSuspensions[SellSelectDate.ToString("yyyy-MM-dd")].SuspensionStocks)
                    {
                        if (sus.TotalAmount < 0)
                        {
                            this.SellSuspensionStocks.Add(sus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否显示所有
        /// </summary>
        private void IsShowAll_Buy()
        {
            // The flag is flipped first, so the branch below acts on the new state.
            IsShowAllBuy = !IsShowAllBuy;
            if (IsShowAllBuy)
            {
                // Gathers non-negative records from every date into a new collection.
                BuySuspensionStocks = new ObservableCollection<SuspensionStock>();
                foreach (var sus in BuySellobj.BuySellSuspensions)
                {
                    foreach (var s in sus.Value.SuspensionStocks)
                    {
                        if (s.TotalAmount >= 0)
                        {
                            this.BuySuspensionStocks.Add(s);
                        }
                    }
                }
            }
            else
            {
                // Turning show-all off rebuilds from BuySelectDate with the same filter that
                // BuySelectDateChanged uses.
                this.BuySuspensionStocks = new ObservableCollection<SuspensionStock>();
                if (BuySellobj.BuySellSuspensions.ContainsKey(BuySelectDate.ToString("yyyy-MM-dd")))
                {
                    foreach (var sus in BuySellobj.BuySellSuspensions[BuySelectDate.ToString("yyyy-MM-dd")].SuspensionStocks)
                    {
                        if (sus.TotalAmount >= 0)
                        {
                            this.BuySuspensionStocks.Add(sus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 撤单按钮事件
        /// </summary>
        private void CancelBuy()
        {
            // Buy fills EntrustNo after a successful order, so an empty value means there is no
            // order number to withdraw, and an error box is shown instead.
            if (BuySelectedItem != null && BuySelectedItem.EntrustNo != "")
            {
                Cancel(BuySelectedItem);
            }
            else
            {
                (Container as QCControl).MessageBox.Show("撤单失败! 没有选中任何行或选中行的委托号为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 撤单按钮事件
        /// </summary>
        private void CancelSell()
        {
            // Same rule as CancelBuy: a selected row with a non-empty EntrustNo is needed before
            // Cancel runs.
            if (SellSelectedItem != null && SellSelectedItem.EntrustNo != "")
            {
                Cancel(SellSelectedItem);
            }
            else
            {
                (Container as QCControl).MessageBox.Show("撤单失败! 没有选中任何行或选中行的委托号为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshBuy()
        {
            // The lock is held only while the task is being started. The query and update work
            // inside it runs on a thread-pool thread.
            lock (thisLock)
            {
                // CallExceptionNotifyAction runs after the task ends and reports any exception
                // thrown inside it.
                Task.Factory.StartNew(() =>
                {
                    // One query fetches every entrust for the securities account, and each row is
                    // then matched against it by EntrustNo.
                    List<StockEntrustQueryResponse> list = SELLAFENContext.EntrustData.GetStockEntrustInfos((Container as FutureSpotArbitrage).GetAccount(OptionGroupAccountType.Securities));
                    var result = new ObservableCollection<StockEntrustQueryResponse>(list);

                    foreach (var sus in BuySuspensionStocks)
                    {
                        // Rows without an order number skip the fill update but still get a new
                        // last price below.
                        if (sus.EntrustNo != "")
                        {
                            foreach (var res in result)
                            {
                                if (res.EntrustNo == sus.EntrustNo)
                                {
                                    sus.DealAmount = res.BusinessAmount;
                                    sus.EntrustStatus = res.EntrustStatus;
                                    sus.DealPrice = res.BusinessPrice;
                                    // For example, TotalAmount 1000 with DealAmount 300 gives
                                    // LeftAmount 700. A deal above the total is clamped to 0.
                                    sus.LeftAmount = Math.Max(sus.TotalAmount - sus.DealAmount, 0);
                                }
                            }
                        }
                        // Every market match for the code whose MarketCode does not contain "HG"
                        // gets a snapshot, so the last match processed sets LastPrice.
                        var quotes = QuaberixContext.QuoteAdapter.GetKeyboradWizard(sus.StockCode, 20, null, null);
                        foreach (var quote in quotes)
                        {
                            if (quote.MarketCode.Contains("HG"))
                            {
                                continue;
                            }
                            // If the quote call throws, GetSnapshot returns a newly constructed
                            // snapshot, so LastPrice takes that object's default LastPrice.
                            QUABERIX.Common.Models.QuoteSnapshot QS = GetSnapshot(sus.StockCode, quote.MarketCode);
                            sus.LastPrice = (double)QS.LastPrice;
                        }
                    }
                    //买卖记录持久化到本地----查询后刷新一次数据
                    BuySellobj.Save();
                }).ContinueWith(CallExceptionNotifyAction);
            }
        }

        private void RefreshSell()
        {
            // As in RefreshBuy, the lock covers only starting the task.
            lock (thisLock)
            {
                Task.Factory.StartNew(() =>
                {
                    // Same single account-wide query as RefreshBuy, this time applied to the sell
                    // rows.
                    List<StockEntrustQueryResponse> list = SELLAFENContext.EntrustData.GetStockEntrustInfos((Container as FutureSpotArbitrage).GetAccount(OptionGroupAccountType.Securities));
                    var result = new ObservableCollection<StockEntrustQueryResponse>(list);

                    foreach (var sus in SellSuspensionStocks)
                    {
                        if (sus.EntrustNo != "")
                        {
                            foreach (var res in result)
                            {
                                if (res.EntrustNo == sus.EntrustNo)
                                {
                                    sus.DealAmount = res.BusinessAmount;
                                    sus.EntrustStatus = res.EntrustStatus;
                                    sus.DealPrice = res.BusinessPrice;
                                    // Sell totals are negative, so Math.Abs is applied. For
                                    // example, TotalAmount -500 with DealAmount 200 gives
                                    // LeftAmount 300.
                                    sus.LeftAmount = Math.Max(Math.Abs(sus.TotalAmount) - sus.DealAmount, 0);
                                }
                            }
                        }
                        // As in RefreshBuy, the last non-"HG" market match decides LastPrice.
                        var quotes = QuaberixContext.QuoteAdapter.GetKeyboradWizard(sus.StockCode, 20, null, null);
                        foreach (var quote in quotes)
                        {
                            if (quote.MarketCode.Contains("HG"))
                            {
                                continue;
                            }
                            QUABERIX.Common.Models.QuoteSnapshot QS = GetSnapshot(sus.StockCode, quote.MarketCode);
                            sus.LastPrice = (double)QS.LastPrice;
                        }
                    }
                    //买卖记录持久化到本地----查询后刷新一次数据
                    BuySellobj.Save();
                }).ContinueWith(CallExceptionNotifyAction);
            }
        }

        /// <summary>
        /// Runs for every refresh task whatever its outcome, but only a faulted task is reported,
        /// both to the logger and to the container's log region.
        /// </summary>
        void CallExceptionNotifyAction(Task task)
        {
            if (task.IsFaulted)
            {
                SELLAFENUserContext.Logger.LogException(task.Exception);
                (Container as FutureSpotArbitrage).LogRegion.AddLog(task.Exception.Message);
            }
        }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        private void Loaded()
        {
            // Later calls do nothing, so filters and prices the user has changed are not reset.
            if (!isLoaded)
            {
                IsShowAllBuy = false;
                IsShowAllSell = false;

                // These defaults choose the first enum member names for the order-book levels that
                // StockEntrust indexes with.
                SellPrice = SellHandicap.Sell1;
                BuyPrice = BuyHandicap.Buy1;
                // Both list dates start at the day before today, with the time part removed by
                // Date.
                BuySelectDate = DateTime.Now.Date.AddDays(-1);
                SellSelectDate = DateTime.Now.Date.AddDays(-1);

                // This must be set before the two date-change calls below, which read
                // BuySellobj.BuySellSuspensions.
                BuySellobj = (Container as FutureSpotArbitrage).BuySellSuspension;
                BuySelectDateChanged();
                SellSelectDateChanged();

                isLoaded = true;
            }
        }

        private void Buy()
        {
            // With no row selected, an error box is shown and no order is sent.
            if (BuySelectedItem != null)
            {
                // An order is sent only when IsStockOnTrading returns true for the row's current
                // EntrustStatus; otherwise an error box is shown.
                if (ArbitrageHelper.IsStockOnTrading(BuySelectedItem.EntrustStatus))
                {
                    // StockEntrust returns null when it stops before submitting (quote offline or
                    // trading status STOPT), and then the row is left unchanged.
                    StockEntrustResponse entrustResponse = StockEntrust(BuySelectedItem, EntrustBS.Buy);
                    if (entrustResponse != null)
                    {
                        // Storing EntrustNo lets the refresh methods match fill data and lets
                        // CancelBuy withdraw the order.
                        BuySelectedItem.EntrustNo = entrustResponse.EntrustNo;
                        BuySelectedItem.TradeDate = DateTime.Now.ToString("yyyy-MM-dd");
                        // The selection is cleared and the records saved, so the new order number
                        // and trade date are persisted.
                        BuySelectedItem = null;
                        BuySellobj.Save();
                    }
                }
                else
                {
                    (Container as QCControl).MessageBox.Show("所选股票已经委托成功,不再使用委托接口!!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                (Container as QCControl).MessageBox.Show("撤单失败! 没有选中任何行或选中行的委托号为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Sell()
        {
            // With no sell row selected, an error box is shown and no order is sent.
            if (SellSelectedItem != null)
            {
                // Same status gate as Buy, applied to the selected sell row.
                if (ArbitrageHelper.IsStockOnTrading(SellSelectedItem.EntrustStatus))
                {
                    // The order is sent with the sell direction, which makes StockEntrust price it
                    // from OfferInfos.
                    StockEntrustResponse entrustResponse = StockEntrust(SellSelectedItem, EntrustBS.Sell);
                    if (entrustResponse != null)
                    {
                        // Storing EntrustNo lets RefreshSell and CancelSell find this order later.
                        SellSelectedItem.EntrustNo = entrustResponse.EntrustNo;
                        SellSelectedItem.TradeDate = DateTime.Now.ToString("yyyy-MM-dd");
                        SellSelectedItem = null;
                        BuySellobj.Save();
                    }
                }
                else
                {
                    (Container as QCControl).MessageBox.Show("所选股票已经委托成功,不再使用委托接口!!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                (Container as QCControl).MessageBox.Show("撤单失败! 没有选中任何行或选中行的委托号为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Any exception from the quote adapter is caught here: an error box is shown,
        /// isQuoteOnline is set to false, and the default snapshot is returned.
        /// </summary>
        private QUABERIX.Common.Models.QuoteSnapshot GetSnapshot(string code, string marketcode)
        {
            // This default instance is what the caller receives when the call below throws.
            QUABERIX.Common.Models.QuoteSnapshot result = new QUABERIX.Common.Models.QuoteSnapshot();
            try
            {
                result = QuaberixContext.QuoteAdapter.GetSnapshot(code, marketcode, null, null);
                // StockEntrust reads this flag after its lookup loop to decide whether an order
                // may be sent.
                isQuoteOnline = true;
            }
            catch
            {
                (Container as FutureSpotArbitrage).MessageBox.Show("获取行情快照失败!!", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                isQuoteOnline = false;
            }
            return result;
        }

        /// <summary>
        /// 按所选盘口价格委托买卖
        /// </summary>
        /// <param name="suspension">委托的股票</param>
        /// <param name="dest">买卖方向</param>
        /// <returns>委托响应</returns>
        private StockEntrustResponse StockEntrust(SuspensionStock suspension, EntrustBS dest)
        {
            // Returned as is when no order is sent, so callers receive null.
            StockEntrustResponse entrustResult = null;
            // This stays a blank snapshot if no market survives the "HG" filter.
            QUABERIX.Common.Models.QuoteSnapshot snapshot = new QUABERIX.Common.Models.QuoteSnapshot();
            var quotes = QuaberixContext.QuoteAdapter.GetKeyboradWizard(suspension.StockCode, 20, null, null);
            // The flag is reset before the loop, so a success left over from an earlier call
            // cannot let this order through.
            isQuoteOnline = false;
            // When several markets match, each one overwrites Market and snapshot, so the last
            // match decides both the price source and the exchange.
            foreach (var quote in quotes)
            {
                if (quote.MarketCode.Contains("HG"))
                {
                    continue;
                }
                // Market is written onto the record itself and is later converted into
                // ExchangeType.
                suspension.Market = quote.MarketCode;
                snapshot = GetSnapshot(suspension.StockCode, suspension.Market);
            }

            // isQuoteOnline is whatever the last GetSnapshot call above left it as, or false if none ran.
            if (!isQuoteOnline)
            {
                return entrustResult;
            }
            else
            {
                // A STOPT trade status blocks the order with a message box and a null result.
                if (snapshot.TradeStatus == QUABERIX.Common.Models.TradeStatus.STOPT)
                {
                    (Container as FutureSpotArbitrage).MessageBox.Show(snapshot.ProdCode + "未开盘,不能委托！", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return entrustResult;
                }
            }

            #region 委托下单
            // The request carries the code, the direction, the price, the quantity and the
            // exchange type.
            StockEntrustRequest stockEntrust = new StockEntrustRequest();
            stockEntrust.StockCode = suspension.StockCode;
            stockEntrust.EntrustBS = dest;
            {
                if (dest == EntrustBS.Buy)
                {
                    // The buy price comes from the bid side, at the index given by BuyPrice cast
                    // to int.
                    stockEntrust.EntrustPrice = Convert.ToDouble(snapshot.BidInfos[(int)BuyPrice].Price);
                    // The quantity is the unfilled remainder. For example, TotalAmount 800 with
                    // DealAmount 300 gives an EntrustAmount of 500.
                    stockEntrust.EntrustAmount = Math.Max(Math.Abs(suspension.TotalAmount) - suspension.DealAmount, 0);
                    (Container as FutureSpotArbitrage).LogRegion.AddLog(String.Format("发起委托,代码:{0},买入价:{1},委托数量{2}",
                                                    suspension.StockCode, BuyPrice.ToString(), stockEntrust.EntrustAmount.ToString()), HSLogLevel.Trace);
                }
                else
                {
                    // The sell price comes from the offer side, at the index given by SellPrice
                    // cast to int.
                    stockEntrust.EntrustPrice = Convert.ToDouble(snapshot.OfferInfos[(int)SellPrice].Price);
                    // The sign is stripped because sell totals are negative. For example, -800
                    // with DealAmount 300 gives an EntrustAmount of 500.
                    stockEntrust.EntrustAmount = Math.Max(Math.Abs(suspension.TotalAmount) - suspension.DealAmount, 0);
                    (Container as FutureSpotArbitrage).LogRegion.AddLog(String.Format("发起委托,代码:{0},买入价:{1},委托数量{2}",
                                                    suspension.StockCode, SellPrice.ToString(), stockEntrust.EntrustAmount.ToString()), HSLogLevel.Trace);
                }
                // comm converts the quote market code stored on the record into the exchange type
                // the order request expects.
                stockEntrust.ExchangeType = comm.GetNewMarketCode(suspension.Market);
                stockEntrust.ModelID = "2016031615064515_2";
                // The entrust service's response is returned unchanged, so Buy and Sell take
                // EntrustNo straight from it.
                return SELLAFENContext.EntrustData.StockEntrust(stockEntrust, new TriggerInfos((Container as QCControl).GetAccount(OptionGroupAccountType.Securities))
                {
                    ModelId = "2016031615064515_2",
                    StrategyID = "SuspensionArbitrage",
                    TriggerId = "225",
                    TriggerInfo = "新股申购套利"
                }, true);
            }
            #endregion
        }

        /// <summary>
        /// 股票撤销指令
        /// </summary>
        /// <param name="suspension">待撤单的股票</param>
        private void Cancel(SuspensionStock suspension)
        {
            // The withdraw request is keyed by the row's EntrustNo and StockCode.
            StockWithdrawEntrustRequest stockWithdraw = new StockWithdrawEntrustRequest();
            stockWithdraw.EntrustNo = suspension.EntrustNo;
            stockWithdraw.Code = suspension.StockCode;
            stockWithdraw.ModelID = "2016031615064515_2";
            // The live entrust list is fetched again so the decision rests on the order's current
            // status, not on the cached row.
            List<StockEntrustQueryResponse> list = SELLAFENContext.EntrustData.GetStockEntrustInfos((Container as QCControl).GetAccount(OptionGroupAccountType.Securities));
            var entrust = list.Where(e => e.EntrustNo == stockWithdraw.EntrustNo).FirstOrDefault();
            // If the order number is not in the list, nothing is sent and nothing is logged.
            if (entrust != null)
            {
                // Orders that are fully or partly withdrawn, fully dealt, or waiting for a trigger
                // are only logged. Any other status sends a withdraw request.
                if (entrust.EntrustStatus != EntrustStatus.AllWithdraw
                   && entrust.EntrustStatus != EntrustStatus.PartWithdraw
                    && entrust.EntrustStatus != EntrustStatus.PartDealAndWithdrew
                     && entrust.EntrustStatus != EntrustStatus.AllDealed
                      && entrust.EntrustStatus != EntrustStatus.WaitTrigger)
                {
                    SELLAFENContext.EntrustData.StockWithdraw(stockWithdraw,
                            new TriggerInfos((Container as QCControl).GetAccount(OptionGroupAccountType.Securities))
                            {
                                ModelId = "2016031615064515_2",
                                StrategyID = "SuspensionArbitrage",
                                TriggerId = "225",
                                TriggerInfo = "新股申购套利"
                            });
                    (Container as FutureSpotArbitrage).LogRegion.AddLog(String.Format("撤单成功:代码->{0},委托编号->{1},", suspension.StockCode, stockWithdraw.EntrustNo), HSLogLevel.Info);
                }
                else
                {
                    (Container as FutureSpotArbitrage).LogRegion.AddLog(String.Format("该委托单已经不能撤单:委托编号->{0},委托状态码->{1}", suspension.EntrustNo,
                        entrust.EntrustStatus.ToString()), HSLogLevel.Info);
                }
            }
        }

        /// <summary>
        /// 是否已经加载
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// 线程锁
        /// </summary>
        private readonly object thisLock = new object();

        /// <summary>
        /// 报价是否在线
        /// </summary>
        private bool isQuoteOnline = false;

        /// <summary>
        /// This helper is used here only to convert market codes into exchange types in
        /// StockEntrust.
        /// </summary>
        private CalcCommonFunc comm = new CalcCommonFunc();
    }
}
