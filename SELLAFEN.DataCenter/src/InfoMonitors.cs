using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// A region listing one account's orders and positions: it loads them when the account is set
    /// and keeps the orders current from the reports of that account.
    /// </summary>
    public abstract class InfoMonitor<TEntrust, THold> : Region, IUpdateResponse where TEntrust : QueryResponse
    {
        protected InfoMonitor()
        {
            EntrustInfos = new ObservableCollection<TEntrust>();
            HoldInfos = new List<THold>();
        }

        public Account Account { get; private set; }

        public ObservableCollection<TEntrust> EntrustInfos { get; private set; }

        public List<THold> HoldInfos { get; protected set; }

        public virtual void SetAccount(Account account)
        {
            if (Account != null)
            {
                SELLAFENContext.EntrustData.CancelSubscriber(Account.AccountID, this);
            }
            Account = account;
            if (account == null)
            {
                return;
            }
            SELLAFENContext.EntrustData.AddSubscriber(account.AccountID, this, SubscriberLevel.Low);
            Refresh();
        }

        /// <summary>Loads the account's orders and positions again.</summary>
        public void Refresh()
        {
            if (Account == null)
            {
                return;
            }
            var entrusts = QueryEntrusts(Account) ?? new List<TEntrust>();
            HoldInfos = QueryHolds(Account) ?? new List<THold>();
            OnUi(() =>
            {
                EntrustInfos.Clear();
                foreach (var entrust in entrusts)
                {
                    EntrustInfos.Add(entrust);
                }
            });
        }

        public virtual void UpdateResponse(QueryResponse response)
        {
            var entrust = response as TEntrust;
            if (entrust == null)
            {
                return;
            }
            string key = entrust.GetEntrustKey();
            OnUi(() =>
            {
                var old = EntrustInfos.FirstOrDefault(e => e.GetEntrustKey() == key);
                if (old != null)
                {
                    EntrustInfos[EntrustInfos.IndexOf(old)] = entrust;
                }
                else
                {
                    EntrustInfos.Add(entrust);
                }
            });
            if (entrust.BusinessAmount > 0 && Account != null)
            {
                HoldInfos = QueryHolds(Account) ?? HoldInfos;
            }
        }

        public override void OnClosed()
        {
            SELLAFENContext.EntrustData.CancelSubscriber("", this);
        }

        protected abstract List<TEntrust> QueryEntrusts(Account account);

        protected abstract List<THold> QueryHolds(Account account);

        private static void OnUi(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }

    /// <summary>Orders and positions of a stock account.</summary>
    public class StockInfoMonitor : InfoMonitor<StockEntrustQueryResponse, StockHoldInfoQueryResponse>
    {
        protected override List<StockEntrustQueryResponse> QueryEntrusts(Account account)
        {
            return SELLAFENContext.EntrustData.GetStockEntrustInfos(account);
        }

        protected override List<StockHoldInfoQueryResponse> QueryHolds(Account account)
        {
            return SELLAFENContext.EntrustData.GetStockHoldInfos(account);
        }
    }

    /// <summary>Orders of a stock account; Init names the file that keeps the orders across restarts.</summary>
    public class SecuEntrustMonitor : StockInfoMonitor
    {
        private string recordPath;

        public void Init(string path)
        {
            recordPath = path;
            var saved = JsonHelper.Read<List<StockEntrustQueryResponse>>(path);
            if (saved != null)
            {
                foreach (var entrust in saved)
                {
                    EntrustInfos.Add(entrust);
                }
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            if (recordPath != null)
            {
                JsonHelper.Save(EntrustInfos.ToList(), recordPath);
            }
        }
    }

    /// <summary>Positions of a stock account.</summary>
    public class SecuHoldMonitor : StockInfoMonitor
    {
        public void OnLoaded()
        {
            Refresh();
        }
    }

    /// <summary>Orders and positions of a futures account.</summary>
    public class FutureInfoMonitor : InfoMonitor<FutureEntrustQueryResponse, FutureHoldInfoQueryResponse>
    {
        protected override List<FutureEntrustQueryResponse> QueryEntrusts(Account account)
        {
            return SELLAFENContext.EntrustData.GetFutuEntrusts(account);
        }

        protected override List<FutureHoldInfoQueryResponse> QueryHolds(Account account)
        {
            return SELLAFENContext.EntrustData.GetFutuHoldInfos(account);
        }
    }

    /// <summary>Orders of a futures account.</summary>
    public class FutuEntrustMonitor : FutureInfoMonitor
    {
    }

    /// <summary>Positions of a futures account.</summary>
    public class FutuHoldMonitor : FutureInfoMonitor
    {
    }

    /// <summary>Orders and positions of an option account.</summary>
    public class OptionInfoMonitor : InfoMonitor<OptionEntrustItem, OptionHoldItem>
    {
        protected override List<OptionEntrustItem> QueryEntrusts(Account account)
        {
            return SELLAFENContext.EntrustData.DataApi?.QueryOptionEntrusts(account.AccountID);
        }

        protected override List<OptionHoldItem> QueryHolds(Account account)
        {
            return SELLAFENContext.EntrustData.GetOptionHoldInfos(account);
        }
    }
}
