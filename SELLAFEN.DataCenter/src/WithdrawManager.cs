using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// An order watched by the withdraw manager: its open orders (EntrustNos), the amount still to
    /// be dealt (EntrustAmount), the last report, and how the rest is placed again (code, market,
    /// side, order-book level and offset, limit price) once a withdrawal leaves it undealt.
    /// </summary>
    public class WithdrawInfo
    {
        public WithdrawInfo()
            : this(0)
        {
        }

        public WithdrawInfo(int entrustAmount)
        {
            EntrustAmount = entrustAmount;
            EntrustNos = new ConcurrentDictionary<string, bool>();
            Response = new ResponseManger();
            EndTime = DateTime.MaxValue;
        }

        public string Key { get; set; }

        public string Code { get; set; }

        public string Market { get; set; }

        public string ModelID { get; set; }

        /// <summary>The amount still to be dealt; deals reported for the open orders take it down.</summary>
        public int EntrustAmount { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public UnderlyingTypeEnum UnderlyingType { get; set; }

        public TriggerInfos Acount { get; set; }

        public DateTime EndTime { get; set; }

        public TimeSpan WithdrawTimespan { get; set; }

        public bool AutoWithdraw { get; set; }

        /// <summary>Whether a withdrawn rest is placed again.</summary>
        public bool NeedWithdraw { get; set; }

        /// <summary>Whether a withdrawal was sent whose rest waits to be placed again.</summary>
        public bool NeedRedeem { get; set; }

        public int MaxWithDrawTimes { get; set; }

        public int WithdrawTimes { get; set; }

        /// <summary>Order-book level the rest is placed at again.</summary>
        public Handicap Handicap { get; set; }

        public double Offset { get; set; }

        public OffsetType OffsetType { get; set; }

        /// <summary>Worst price a replacement order may take (highest for a buy, lowest for a sell); 0 for none.</summary>
        public double LimitPrice { get; set; }

        /// <summary>Order keys of the open orders; the value tells whether a withdraw was sent.</summary>
        public ConcurrentDictionary<string, bool> EntrustNos { get; private set; }

        public ResponseManger Response { get; private set; }

        public QueryResponse LastResponse { get; set; }

        public bool IsFinish { get; set; }

        public IUpdateResponse UpdateObject { get; set; }

        public Func<WithdrawInfo, bool> CanWithdraw { get; set; }

        public Func<WithdrawInfo, double> GetLimitPrice { get; set; }

        public Action<WithdrawInfo, QueryResponse> ErrorAction { get; set; }

        /// <summary>Told of every report of the order's open orders.</summary>
        public Action<WithdrawInfo, QueryResponse> ResponseAction { get; set; }

        /// <summary>Told of every replacement order that the manager placed.</summary>
        public Action<WithdrawInfo, Request> RequestAction { get; set; }

        public Action<WithdrawInfo> FinishEvent { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        internal Timeout Pending { get; set; }
    }

    /// <summary>
    /// Watches orders: when an order is not dealt within its time span it is withdrawn, and when
    /// NeedWithdraw is set the withdrawn rest is placed again at the order's level and offset, at
    /// most MaxWithDrawTimes times; reports are passed through to the order's owner.
    /// </summary>
    public class WithdrawManager : IUpdateResponse
    {
        private readonly EntrustData entrustData;
        private readonly ConcurrentDictionary<WithdrawInfo, bool> infos = new ConcurrentDictionary<WithdrawInfo, bool>();

        public WithdrawManager(EntrustData entrustData)
        {
            this.entrustData = entrustData;
        }

        public IEnumerable<WithdrawInfo> Infos
        {
            get { return infos.Keys; }
        }

        public void AddWithdraw(WithdrawInfo info)
        {
            if (info == null || info.IsFinish)
            {
                return;
            }
            infos[info] = true;
            Schedule(info);
        }

        /// <summary>Withdraws the open orders now; the rest is not placed again.</summary>
        public void ManualWithdraw(WithdrawInfo info)
        {
            info.NeedWithdraw = false;
            info.AutoWithdraw = false;
            Withdraw(info);
        }

        /// <summary>Places again, without withdrawing, what is neither dealt nor open.</summary>
        public void ManualRedeem(WithdrawInfo info)
        {
            int open = info.EntrustNos.Keys.Sum(key =>
            {
                QueryResponse response;
                return info.Response.TryGetValue(key, out response) ? Math.Max(0, response.EntrustAmount - response.BusinessAmount) : 0;
            });
            int rest = info.EntrustAmount - open;
            if (rest > 0)
            {
                Reentrust(info, rest);
            }
        }

        /// <summary>Withdraws the open orders; once withdrawn, the rest is placed again.</summary>
        public void ManualWithdrawRedeem(WithdrawInfo info)
        {
            info.NeedWithdraw = true;
            Withdraw(info);
        }

        public void UpdateResponse(QueryResponse response)
        {
            string key = response.GetEntrustKey();
            foreach (var info in infos.Keys.Where(i => i.EntrustNos.ContainsKey(key)).ToList())
            {
                QueryResponse old;
                info.Response.TryGetValue(key, out old);
                if (!ArbitrageHelper.CanResponseReplace(old, response))
                {
                    continue;
                }
                info.EntrustAmount = Math.Max(0, info.EntrustAmount - (response.BusinessAmount - (old?.BusinessAmount ?? 0)));
                info.LastResponse = response;
                info.Response.UpdateResponse(response);
                info.ResponseAction?.Invoke(info, response);
                if (response.EntrustStatus == EntrustStatus.EntrustState_nt_invalid)
                {
                    info.ErrorAction?.Invoke(info, response);
                }
                if (!response.IsFinished)
                {
                    continue;
                }
                bool ignored;
                info.EntrustNos.TryRemove(key, out ignored);
                bool cancelled = response.EntrustStatus == EntrustStatus.EntrustState_nt_cancel || response.EntrustStatus == EntrustStatus.EntrustState_nt_part_cancel;
                int rest = Math.Min(response.EntrustAmount - response.BusinessAmount, info.EntrustAmount);
                if (cancelled && info.NeedWithdraw && rest > 0 && info.WithdrawTimes < info.MaxWithDrawTimes)
                {
                    info.WithdrawTimes++;
                    Reentrust(info, rest);
                }
                if (info.EntrustNos.IsEmpty)
                {
                    Finish(info);
                }
            }
        }

        /// <summary>Places the rest again at the order's level and offset, kept within its limit price.</summary>
        private void Reentrust(WithdrawInfo info, int amount)
        {
            info.NeedRedeem = false;
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(info.Code, info.Market);
            double price = ArbitrageHelper.GetEntrustPrice(snapshot, info.EntrustBS, info.Handicap, info.Offset, info.OffsetType);
            double limit = info.GetLimitPrice != null ? info.GetLimitPrice(info) : info.LimitPrice;
            if (limit > 0 && (info.EntrustBS == EntrustBS.Buy ? price > limit : price < limit))
            {
                price = limit;
            }
            string account = info.Acount?.Account?.AccountID ?? info.LastResponse?.AccountID;
            Request request;
            string key;
            Response answer;
            var lastFuture = info.LastResponse as FutureEntrustQueryResponse;
            if (lastFuture != null)
            {
                var future = new FutureEntrustRequest { ContractCode = info.Code, ExchangeType = info.Market, EntrustBS = info.EntrustBS, FuturesDirection = lastFuture.FuturesDirection, EntrustAmount = amount, EntrustPrice = price, ModelID = info.ModelID, Account = account };
                var response = entrustData.FutuEntrust(future, info.Acount, true);
                request = future;
                answer = response;
                key = response == null ? null : ArbitrageHelper.GetFutureKey(response);
            }
            else
            {
                int batchNo;
                int.TryParse(info.Key, out batchNo);
                var stock = new StockEntrustRequest { StockCode = info.Code, ExchangeType = info.Market, EntrustBS = info.EntrustBS, EntrustAmount = amount, EntrustPrice = price, ModelID = info.ModelID, BatchNo = batchNo, Account = account, LimitPrice = limit };
                var response = entrustData.StockEntrust(stock, info.Acount, true);
                request = stock;
                answer = response;
                key = response?.GetEntrustKey();
            }
            if (answer == null || answer.HasError)
            {
                info.ErrorAction?.Invoke(info, new QueryResponse { HasError = true, ErrorInfo = answer?.ErrorInfo, EntrustBS = info.EntrustBS, EntrustAmount = amount, EntrustPrice = price, EntrustStatus = EntrustStatus.EntrustState_nt_invalid });
                return;
            }
            info.EntrustNos[key] = false;
            info.Response.AddEntrsut(amount);
            entrustData.AddSubscriber(key, new List<IUpdateResponse> { this, info.UpdateObject });
            info.RequestAction?.Invoke(info, request);
        }

        private void Schedule(WithdrawInfo info)
        {
            if (!info.AutoWithdraw || info.WithdrawTimespan <= TimeSpan.Zero)
            {
                return;
            }
            DateTime due = DateTime.Now + info.WithdrawTimespan;
            if (due > info.EndTime)
            {
                due = info.EndTime;
            }
            info.Pending = SELLAFENContext.Timer.AddAction(due, state =>
            {
                if (!info.IsFinish && (info.CanWithdraw == null || info.CanWithdraw(info)))
                {
                    Withdraw(info);
                }
                if (!info.IsFinish)
                {
                    Schedule(info);
                }
            });
        }

        private void Withdraw(WithdrawInfo info)
        {
            foreach (var pair in info.EntrustNos.Where(p => !p.Value).ToList())
            {
                QueryResponse last = info.LastResponse;
                if (last == null || last.GetEntrustKey() != pair.Key)
                {
                    info.Response.TryGetValue(pair.Key, out last);
                }
                if (last == null)
                {
                    continue;
                }
                info.EntrustNos[pair.Key] = true;
                info.NeedRedeem = info.NeedWithdraw;
                if (last is FutureEntrustQueryResponse future)
                {
                    entrustData.FutureWithdraw(new FutureWithdrawRequset { ContractCode = future.ContractCode, EntrustNo = future.EntrustNo, FrontId = future.FrontId, SessionId = future.SessionId, OrderRef = future.OrderRef, Account = future.AccountID }, info.Acount);
                }
                else
                {
                    entrustData.StockWithdraw(new StockWithdrawEntrustRequest { EntrustNo = last.EntrustNo, AccountID = last.AccountID, Code = (last as StockEntrustQueryResponse)?.StockCode }, info.Acount);
                }
            }
        }

        private void Finish(WithdrawInfo info)
        {
            bool ignored;
            if (infos.TryRemove(info, out ignored))
            {
                info.IsFinish = true;
                info.NeedRedeem = false;
                info.Pending?.Cancel();
                info.FinishEvent?.Invoke(info);
            }
        }
    }

    /// <summary>Limits how often a region refreshes: at most once per interval, from a pool of workers.</summary>
    public class TimerInvoke
    {
        public TimerInvoke(int workers, int intervalMilliseconds)
        {
            Workers = workers;
            Interval = TimeSpan.FromMilliseconds(intervalMilliseconds);
        }

        public int Workers { get; private set; }

        public TimeSpan Interval { get; private set; }
    }
}
