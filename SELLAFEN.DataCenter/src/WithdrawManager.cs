using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// An order watched by the withdraw manager: its open orders (EntrustNos), the last report,
    /// and how it is withdrawn and placed again when it is not dealt in time.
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

        public int EntrustAmount { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public UnderlyingTypeEnum UnderlyingType { get; set; }

        public TriggerInfos Acount { get; set; }

        public DateTime EndTime { get; set; }

        public TimeSpan WithdrawTimespan { get; set; }

        public bool AutoWithdraw { get; set; }

        /// <summary>Whether a withdrawn rest is placed again.</summary>
        public bool NeedWithdraw { get; set; }

        public int MaxWithDrawTimes { get; set; }

        public int WithdrawTimes { get; set; }

        public double Offset { get; set; }

        /// <summary>Order keys of the open orders; the value tells whether a withdraw was sent.</summary>
        public ConcurrentDictionary<string, bool> EntrustNos { get; private set; }

        public ResponseManger Response { get; private set; }

        public QueryResponse LastResponse { get; set; }

        public bool IsFinish { get; set; }

        public IUpdateResponse UpdateObject { get; set; }

        public Func<WithdrawInfo, bool> CanWithdraw { get; set; }

        public Func<WithdrawInfo, double> GetLimitPrice { get; set; }

        public Action<WithdrawInfo, QueryResponse> ErrorAction { get; set; }

        public Action<WithdrawInfo, QueryResponse> ResponseAction { get; set; }

        public Action<WithdrawInfo> FinishEvent { get; set; }

        internal Timeout Pending { get; set; }
    }

    /// <summary>
    /// Watches orders: when an order is not dealt within its time span it is withdrawn, and the
    /// rest is placed again by its owner when NeedWithdraw is set; reports are passed through to
    /// the order's owner.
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

        /// <summary>Places the rest again without withdrawing: the owner is asked for the new order.</summary>
        public void ManualRedeem(WithdrawInfo info)
        {
            info.ResponseAction?.Invoke(info, info.LastResponse);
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
                info.LastResponse = response;
                info.Response.UpdateResponse(response);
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
                if (response.IsWithdrawn && info.NeedWithdraw && info.WithdrawTimes < info.MaxWithDrawTimes)
                {
                    info.WithdrawTimes++;
                    info.ResponseAction?.Invoke(info, response);
                }
                if (info.EntrustNos.IsEmpty && (info.Response.EntrustAmount <= 0 || !info.NeedWithdraw))
                {
                    Finish(info);
                }
            }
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
