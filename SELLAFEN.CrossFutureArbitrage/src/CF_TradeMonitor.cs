/*
 * Groups a portfolio detail region and a futures entrust monitor under one region. It passes its
 * container down to both children, then hands the futures account taken from that container to the
 * entrust monitor.
 */
using SELLAFEN.DataCenter;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_TradeMonitor : Region
    {
        public CF_TradeMonitor()
        {
            // Both children are created here so that SetContainer can forward to them without
            // checking for null.
            PortfolioDetailRegion = new PortfolioDetail();
            FutuEntrustMonitorRegion = new DataCenter.FutureInfoMonitor();
        }

        public PortfolioDetail PortfolioDetailRegion  
        {
            get { return this.GetValue(() => PortfolioDetailRegion); }
            set { this.SetValue(() => PortfolioDetailRegion, value); }
        }

        public FutureInfoMonitor FutuEntrustMonitorRegion
        {
            get { return this.GetValue(() => FutuEntrustMonitorRegion); }
            set { this.SetValue(() => FutuEntrustMonitorRegion, value); }
        }

        public override void SetContainer(IContainer container)
        {
            // The base call comes first because the account lookup below reads Container, which
            // must be a QCControl or the cast throws.
            base.SetContainer(container);
            PortfolioDetailRegion.SetContainer(container);
            FutuEntrustMonitorRegion.SetContainer(container);
            FutuEntrustMonitorRegion.SetAccount(((QCControl)Container).GetAccount(OptionGroupAccountType.FutureAccout));
        }
    }
}
