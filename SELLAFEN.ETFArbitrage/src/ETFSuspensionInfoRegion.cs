/*
 * Keeps the ETF subscription and redemption list as a bindable region. It merges incoming request
 * lists into dated ETFSuspensionDetail rows, filters them by date for display, and updates their
 * price and trading status from quote snapshots. It then sends enabled rows as entrust orders.
 * Each sent order waits in UnHandledRequests under its request id until the data API's entrust
 * return moves it into Entrusts under its entrust number. From then on, each return adjusts the
 * row's pending, total and dealt amounts and the WithdrawInfos table that OnWithdraw cancels from.
 * The container must be set before orders or callbacks run, since the data API and log region are
 * reached through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TORREBEX.WPF.Core;
using SELLAFEN;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using System.Windows.Input;
using TORREBEX.Log;
using SELLAFEN.DataCenter;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFSuspensionInfoRegion : Region
    {   
        /// <summary>委托订单表  交易订单号当做唯一标识 </summary>
        public ConcurrentDictionary<string, StockEntrustQueryResponse> Entrusts { get;  set; }
        /// <summary>委托撤单订单表 交易订单号当做唯一标识, 参考撤单需要的ID：EntrustNumber</summary>
        public ConcurrentDictionary<string, ETFWithdrawInfo> WithdrawInfos { get; set; }
        /// <summary> 申赎清单列表 </summary>
        public ObservableCollection<ETFSuspensionDetail> ETFSuspensionDetails { get => GetValue<ObservableCollection<ETFSuspensionDetail>>(); set => SetValue(value); }
        /// <summary> 界面申赎预估表 </summary>
        public ObservableCollection<ETFSuspensionDetail> ShowETFSuspensionDetails { get => GetValue<ObservableCollection<ETFSuspensionDetail>>(); set => SetValue(value); }
        /// <summary> 未处理请求  </summary>
        public ConcurrentDictionary<int, ETFOrderInfo> UnHandledRequests { get; set; }

        /// <summary>
        /// Mirrors IsChecked for the view. null means the rows are partly enabled.
        /// </summary>
        public bool? IsCheckAll { get => GetValue<bool?>(); set => SetValue(value); }

        public bool? IsChecked
        {
            get => GetValue<bool?>();
            set
            {
                // The equality check ends the loop: OnCheckAll and OnUncheckAll set IsChecked to
                // the value it already has, which returns here without doing anything.
                if (IsChecked != value)
                {
                    SetValue(value);
                    if (value == true)
                    {
                        IsCheckAll = true;
                        OnCheckAll();
                    }
                    else if (value==false)
                    {
                        IsCheckAll = false;
                        OnUncheckAll();
                    }
                    else
                    {
                        // The mixed state only updates IsCheckAll and leaves every row's
                        // EnableTrade as it is.
                        IsCheckAll = null;
                    }
                }
            }
        }

        /// <summary>
        /// When true, the grid shows rows of every date. OnShowAll flips it.
        /// </summary>
        public bool SuspensionDateShow { get => GetValue<bool>();  set => SetValue(value); }

        /// <summary>
        /// Handicap level that OnEntrust uses to pick the order price from the quote snapshot.
        /// </summary>
        public Handicap SuspensionHandicap { get => GetValue<Handicap>(); set => SetValue(value); }
        
        public DateTime SuspensionDate
        {
            get => GetValue<DateTime>();
            set
            {
                // Compared by long date string, so changing only the time of day does not rebuild
                // the displayed list.
                if (SuspensionDate.ToLongDateString() != value.ToLongDateString())
                {
                    SetValue(value);
                    // The displayed collection is replaced on the UI dispatcher, since the view
                    // binds to it.
                    Application.Current.Dispatcher.Invoke(() => {
                        ETFListBySuspensionDate();

                    });
                }
            }
        }

        public ICommand ShowAllCommand
        {
            get
            {
                // Each read of a command property builds a new RelayCommand around its handler.
                return new RelayCommand(OnShowAll);
            }
        }

        public ICommand EntrustCommand
        {
            get
            {
                return new RelayCommand(OnEntrust);
            }
        }

        public ICommand WithdrawCommand
        {
            get
            {
                return new RelayCommand(OnWithdraw);
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(OnRefresh);
            }
        }

        public ICommand UpdateStatusCommand
        {
            get
            {
                return new RelayCommand(OnUpdateStatus);
            }
        }

        public ETFSuspensionInfoRegion()
        {
            // Every published snapshot reaches the handler. Ones whose code and market match no
            // row change nothing.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            ETFSuspensionDetails = new ObservableCollection<ETFSuspensionDetail>();
            // ETFSuspensionDetails must exist before this line, because setting the date differs
            // from the default value and so runs ETFListBySuspensionDate over that collection.
            SuspensionDate = DateTime.Now;
            UnHandledRequests = new ConcurrentDictionary<int, ETFOrderInfo>();
            Entrusts = new ConcurrentDictionary<string, StockEntrustQueryResponse>();
            WithdrawInfos = new ConcurrentDictionary<string, ETFWithdrawInfo>();
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            OnUpdateETFSuspensionDetailQuote(e);
        }

        private void OnErrorResponse(StockErrorResponse error)
        {
            // Errors are routed by request type. Entrust errors drop the pending request and log
            // its amount. Withdraw errors are matched to a withdraw entry by its request id.
            if (error.RequestType == StockRequestType.EntrustRequest)
            {
                // Only errors for requests still pending are logged. An id whose return already
                // arrived has left the table and is ignored.
                if (UnHandledRequests.TryRemove(error.RequestId,out ETFOrderInfo order))
                {
                    (Container as ETFArbitrage).LogRegion.AddLog($"【{error.ErrorInfo} {order.Item.EntrustAmount}】", HSLogLevel.ERROR);
                }
            }
            else if (error.RequestType == StockRequestType.WithdrawEntrustRequest)
            {
                ETFWithdrawInfo withdrawInfo = WithdrawInfos.Values.FirstOrDefault(i => i.RequsetId == error.RequestId);
                if(withdrawInfo != null)
                {
                    // Error number 251020 gets its own log text. Any other number is logged with
                    // the request-failed wording.
                    if (error.ErrorNo == 251020)
                    {
                        (Container as ETFArbitrage).LogRegion.AddLog($"【{error.RequestId}撤单失败 {error.ErrorInfo}】", HSLogLevel.ERROR);
                    }
                    else
                      (Container as ETFArbitrage).LogRegion.AddLog($"【{error.RequestId}请求撤单失败 {error.ErrorInfo}】", HSLogLevel.ERROR);
                    // Zeroing the request id detaches the entry from this request. The entry
                    // itself stays in WithdrawInfos.
                    withdrawInfo.RequsetId = 0;
                }
            }
        }

        private void OnQueryEntrustReturn(StockEntrustQueryResponse e)
        {
            StockEntrustQueryResponse clone = new StockEntrustQueryResponse();
            ArbitrageHelper.CloneStockResponse(clone,e);
            // A known entrust number replaces the stored copy and is compared with the previous
            // one. An unknown number is accepted only if its request id is still pending, which
            // ties the first return to the row that sent it.
            if (Entrusts.TryGetValue(clone.EntrustNo, out StockEntrustQueryResponse last))
            {
                Entrusts.TryUpdate(clone.EntrustNo, clone, last);
                UpdateETFSuspensionDetail(clone, last);
            }
            else
            {
                // The new instance is replaced by TryRemove's out value. Returns for ids that are
                // not pending are dropped and never enter Entrusts.
                ETFOrderInfo info = new ETFOrderInfo();
                if (UnHandledRequests.TryRemove(clone.RequestId, out info))
                {
                    Entrusts.TryAdd(clone.EntrustNo, clone);
                    UpdateETFSuspensionDetail(clone, null, info);
                }
            }
        }

        private void UpdateETFSuspensionDetail(StockEntrustQueryResponse e, StockEntrustQueryResponse i, ETFOrderInfo order = null)
        {
            // The row is found by stock code and request id. e is the new state, i the previous
            // stored state (null on a first return), and order the pending request on a first
            // return.
            var detail = ETFSuspensionDetails.FirstOrDefault(p => p.StockCode == e.StockCode && p.RequestId == e.RequestId);
            if (detail == null)
                return;
            // For orders that ArbitrageHelper does not report as trading, a repeat return with the
            // same status and dealt amount as the previous one changes nothing.
            if (!ArbitrageHelper.IsStockOnTrading(e))
            {
                //新上报或者 没有成交的不用处理
                if (i!=null && i.EntrustStatus == e.EntrustStatus && i.BusinessAmount == e.BusinessAmount)
                    return;
            }
            // An invalid order only logs its cancel info, and the row's amounts stay unchanged.
            if (e.EntrustStatus == EntrustStatus.INVALID)
            {
                (Container as ETFArbitrage).LogRegion.AddLog($"{e.CancelInfo}", HSLogLevel.ERROR);
            }
            else
            {
                //更新申购赎回预估量
                if (i==null && order!=null)
                {
                    // A first return moves the order amount from the row's remaining total into
                    // its pending amount. Example: total 1000 and order 1000 give pending 1000 and
                    // total 0, so OnEntrust then skips the row.
                    detail.EntrustAmount = e.EntrustAmount;
                    detail.EntrustTotalAmount -= e.EntrustAmount;
                    // Only an order that is not already filled on its first return gets a withdraw
                    // entry.
                    if (e.EntrustStatus != EntrustStatus.FILLED)
                    {
                        var withdrasInfo = GenNewWithdrasInfo(detail, e, order);
                        if(withdrasInfo !=null)
                        {
                            withdrasInfo.EntrustNo = e.EntrustNo;
                            WithdrawInfos.TryAdd(e.EntrustNo, withdrasInfo);
                        }
                    }
                }
                //委托成交更新委托预估表和成交预估表
                int diffAmount = e.BusinessAmount;
                double diffBalance = e.BusinessBalance;
                // diffAmount is the quantity dealt since the previous return, or the whole dealt
                // amount on a first return. Example: previous 300 and now 500 move 200 from
                // pending to dealt.
                if (i != null)
                {
                    diffAmount -= i.BusinessAmount;
                }
                if (diffAmount > 0)
                {
                    detail.EntrustAmount -= diffAmount;
                    // Clamped so the pending amount never goes below zero.
                    if(detail.EntrustAmount < 0)
                    {
                        detail.EntrustAmount = 0;
                    }
                    detail.DealAmount += diffAmount;
                    detail.DealDate = DateTime.Now.ToLongDateString();
                }
                //完成撤单或者废单，需要更新申购赎回预估量
                if(e.EntrustStatus == EntrustStatus.CIRCUIT || e.EntrustStatus == EntrustStatus.CANCELED)
                {
                    // Only an order still in WithdrawInfos gives back its unfilled part, so a
                    // repeated cancel return after removal adds nothing. Example: order 1000 with
                    // 400 dealt takes 600 off pending and adds 600 back to the total, which can be
                    // sent again.
                    if(WithdrawInfos.TryGetValue(e.EntrustNo,out ETFWithdrawInfo removeInfo))
                    {
                        var backAmout = e.EntrustAmount - e.BusinessAmount;
                        detail.EntrustAmount -= backAmout;
                        detail.EntrustTotalAmount += backAmout;
                        WithdrawInfos.TryRemove(e.EntrustNo, out removeInfo);
                    }
                }
                else if(e.EntrustStatus == EntrustStatus.FILLED)
                {
                    // A filled order leaves the withdraw table, so OnWithdraw no longer looks at
                    // it.
                    WithdrawInfos.TryRemove(e.EntrustNo, out ETFWithdrawInfo removeInfo);
                }
            }
        }

        /// <summary>委托撤单更新委托撤单订单表</summary>
        private ETFWithdrawInfo GenNewWithdrasInfo(ETFSuspensionDetail e, StockEntrustQueryResponse i, ETFOrderInfo m)
        {
            // The entry is built from the response's stock code and entrust number only.
            ETFWithdrawInfo info = new ETFWithdrawInfo()
            {
                StockCode = i.StockCode,
                EntrustNo = i.EntrustNo,
            };
            return info;
        }

        /// <summary> 列举出所有以配置清单数据 </summary>
        public void OnShowAll()
        {
            ShowETFSuspensionDetails = new ObservableCollection<ETFSuspensionDetail>();
            // Toggles the view. From the date view, every stored row of every date is shown and
            // enabled for trading. Otherwise the view returns to the selected date's rows, and
            // those rows keep EnableTrade true.
            if (!SuspensionDateShow)
            {
                foreach (var item in ETFSuspensionDetails)
                {
                    item.EnableTrade = true;
                    ShowETFSuspensionDetails.Add(item);
                }
                SuspensionDateShow = true;
            }
            else
            {
                SuspensionDateShow = false;
                ETFListBySuspensionDate();
            }
        }

        /// <summary> 申购赎回 </summary>
        public void OnEntrust()
        {
            foreach (var item in ShowETFSuspensionDetails)
            {
                if(item.EnableTrade)
                {
                    // Rows with nothing left to send are skipped, and so are halted ones. Rows
                    // start as HALT until a quote snapshot sets their status, so a row cannot be
                    // sent before its first quote arrives.
                    if(item.EntrustTotalAmount == 0 || item.ETFTradeStatus == StockStatus.HALT)
                    {
                        continue;
                    }
                    StockEntrustRequest request = new StockEntrustRequest();
                    var snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode);
                    request.StockCode = item.StockCode;
                    request.ExchangeType = item.MarketCode;
                    request.EntrustPrice = QuoteHelper.GetHandicapPrice(snapshot, SuspensionHandicap);
                    request.EntrustAmount = item.EntrustTotalAmount;
                    request.EntrustBS = item.EntrustBS;
                    // StockEntrustAsync returns a request id. The outcome arrives later through
                    // OnQueryEntrustReturn or OnErrorResponse under that id.
                    int requestId = (Container as ETFArbitrage).DataApi.StockEntrustAsync(request);
                    item.RequestId = requestId;
                    // The id is also written to the stored row with the same code and date, which
                    // is the row UpdateETFSuspensionDetail later finds by code and request id.
                    var detail = ETFSuspensionDetails.Where(p => p.StockCode == item.StockCode && p.SuspensionDate == item.SuspensionDate).First();
                    detail.RequestId = requestId;
                    ETFOrderInfo order = new ETFOrderInfo();
                    order.RequestId = requestId;
                    order.Item = item;
                    // The order waits here until its first return or error arrives.
                    UnHandledRequests.TryAdd(requestId, order);
                }
            }
        }

        /// <summary> 撤单 </summary>
        public void OnWithdraw()
        {
            foreach (var withdrawInfo in WithdrawInfos)
            {
                // Each withdraw entry is looked up in Entrusts by entrust number. Entries with no
                // stored response are skipped, as are orders already filled, cancelled, invalid or
                // waiting to cancel.
                KeyValuePair<string, StockEntrustQueryResponse> entrust = Entrusts.Where(e => e.Key == withdrawInfo.Key).FirstOrDefault();
                if (entrust.Value == null)
                    continue;
                if (!(entrust.Value.EntrustStatus == EntrustStatus.FILLED ||
                    entrust.Value.EntrustStatus == EntrustStatus.CANCELED ||
                    entrust.Value.EntrustStatus == EntrustStatus.INVALID ||
                    entrust.Value.EntrustStatus == EntrustStatus.WAIT_CANCEL))
                {
                    // The displayed row is matched by stock code alone, taking the first shown row
                    // with that code.
                    ETFSuspensionDetail etfDetail = ShowETFSuspensionDetails.Where(s => s.StockCode == entrust.Value.StockCode).FirstOrDefault();
                    if (etfDetail == null)
                        continue;
                    // A withdraw is sent only when the order's code, unfilled amount and side still
                    // equal the displayed row.
                    if (IsMatching(entrust.Value, etfDetail))
                    {
                        StockWithdrawEntrustRequest request = new StockWithdrawEntrustRequest()
                        {
                            Code = entrust.Value.StockCode,
                            EntrustNo = entrust.Key,
                        };
                        // The cancel is sent through SELLAFENContext.EntrustData with the entrust
                        // number as its key.
                        SELLAFENContext.EntrustData.StockWithdraw(request, null);
                    }
                }
            }
        }

        public void OnRefresh()
        {
            // Only shows a message box.
            MessageBox.Show("暂时未使用");
        }

        /// <summary> 更新主界面的全选按钮 </summary>
        public void OnUpdateStatus()
        {
            // No enabled rows gives false, no disabled rows gives true, and anything else gives
            // null. An empty list gives false. Setting true or false here also runs OnCheckAll or
            // OnUncheckAll over all stored rows.
            var uncount = ShowETFSuspensionDetails.Count(s => !s.EnableTrade);
            var allcount = ShowETFSuspensionDetails.Count(s => s.EnableTrade);
            if (allcount == 0)
            {
                IsChecked = false;
            }
            else if (uncount == 0)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = null;
            }
        }

        /// <summary> 订阅申配清单的行情数据 </summary>
        public void Subscribe()
        {
            // Subscribes quotes for the rows stored at the time of the call. Rows added later need
            // another call.
            foreach (var item in ETFSuspensionDetails)
            {
                QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.MarketCode, this, SubscribeType.Quote);
            }
        }

        private void OnUpdateETFSuspensionDetailQuote(QuoteSnapshot e)
        {
            // Matched on code and market, and every match is updated, because the same stock can
            // have rows on several dates.
            IEnumerable<ETFSuspensionDetail> dictionaries = ETFSuspensionDetails.Where(s => s.StockCode == e.ProdCode && s.MarketCode == e.MarketCode);
            foreach(var s in dictionaries)
            {
                s.SuspensionLastPrice = (double)e.LastPrice;
                s.StockName = e.Name;
                s.ETFTradeStatus = QuoteHelper.GetStockStatus(e);
            }
        }

        /// <summary> 申赎清单存储数据 </summary>
        /// <param name="requestsList">申配清单列表</param>
        public void ETFSuspensionsList(List<StockEntrustRequest> requestsList)
        {
            // Each request is merged into today's row for its stock code, with the date stored as
            // the long date string of now.
            foreach (var request in requestsList)
            {
                ETFSuspensionDetail dictionary = ETFSuspensionDetails.Where(e => e.StockCode == request.StockCode && e.SuspensionDate == DateTime.Now.ToLongDateString()).FirstOrDefault();
                if (dictionary == null)
                {
                    ETFSuspensionDetail Suspension = new ETFSuspensionDetail();
                    Suspension.StockCode = request.StockCode;
                    Suspension.SuspensionDate =DateTime.Now.ToLongDateString();
                    // The stored side is the opposite of the request's side.
                    Suspension.EntrustBS = request.EntrustBS == EntrustBS.BUY ? EntrustBS.SELL : EntrustBS.BUY;
                    Suspension.EntrustTotalAmount = request.EntrustAmount;
                    Suspension.StockName = request.StockName;
                    Suspension.SuspensionPrice = request.EntrustPrice;
                    Suspension.MarketCode = request.ExchangeType;
                    // A new row starts halted until a quote snapshot reports its status.
                    Suspension.ETFTradeStatus = StockStatus.HALT;
                    ETFSuspensionDetails.Add(Suspension);
                }
                else
                {
                    // The stored side is the opposite of the incoming request's side. On a repeat
                    // for the same stock and day the amount is accumulated as a signed value, and
                    // the row's total takes the magnitude of that value.
                    var  entrustBS = request.EntrustBS == EntrustBS.BUY ? EntrustBS.SELL : EntrustBS.BUY;
                    // Example: total 500 plus a request of 300 gives 800 on either side, as
                    // 500+300 or -500-300 taken as a magnitude. The row's own EntrustBS is left
                    // unchanged.
                    var entrustTotalAmount=0;
                    if(entrustBS== EntrustBS.BUY)
                    {
                        entrustTotalAmount = dictionary.EntrustTotalAmount;
                        entrustTotalAmount += request.EntrustAmount;
                    }
                    else
                    {
                        entrustTotalAmount = -dictionary.EntrustTotalAmount;
                        entrustTotalAmount -= request.EntrustAmount;
                    }
                    // A zero result keeps the old total.
                    if (entrustTotalAmount != 0)
                    {
                        dictionary.EntrustTotalAmount = Math.Abs(entrustTotalAmount);
                    }
                    // The price always takes the latest request's price.
                    dictionary.SuspensionPrice = request.EntrustPrice;
                }
            }
        }

        public void ETFListBySuspensionDate()
        {
            // The displayed collection is replaced by the stored rows whose date string equals the
            // selected date's long date string.
            ShowETFSuspensionDetails = new ObservableCollection<ETFSuspensionDetail>();
            string suspensionDate = SuspensionDate.ToLongDateString();
            foreach (var item in ETFSuspensionDetails)
            {
                if (item.SuspensionDate == SuspensionDate.ToLongDateString())
                {
                    ShowETFSuspensionDetails.Add(item);
                }
            }
        }
        public bool IsMatching(StockEntrustQueryResponse response ,ETFSuspensionDetail detail)
        {
            bool isMatching = false;
            // The unfilled amount is EntrustAmount minus BusinessAmount. Example: 1000 minus 400
            // must equal a row pending amount of 600.
            if(response.StockCode == detail.StockCode  && response.EntrustAmount - response.BusinessAmount == detail.EntrustAmount && response.EntrustBS == detail.EntrustBS)
            {
                isMatching = true;
            }
            return isMatching;
        }

        protected virtual void OnCheckAll()
        {
            // Enables all stored rows, including ones hidden by the date filter. Setting IsChecked
            // to true afterwards returns early because it already has that value.
            foreach (var item in ETFSuspensionDetails)
            {
                item.EnableTrade = true;
            }
            IsChecked = true;
        }

        protected virtual void OnUncheckAll()
        {
            // Disables all stored rows, including hidden ones.
            foreach(var item in ETFSuspensionDetails)
            {
                item.EnableTrade = false;
            }
            IsChecked = false;
        }

        public override void SetContainer(IContainer container)
        {
            // The handlers are attached only after the base class stores the container, because
            // they are reached through it.
            base.SetContainer(container);
            (Container as ETFArbitrage).DataApi.SecuEntrustReturn += OnQueryEntrustReturn;
            (Container as ETFArbitrage).DataApi.SecuErrorResponse += OnErrorResponse;
        }
  
    }
}
