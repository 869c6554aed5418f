/*
 * Groups six monitor regions under one region: securities and futures orders and holdings, a
 * portfolio view and a suspension manager. The constructor builds all six children. SetContainer
 * later gives each child the same container, hands the two securities monitors the container's
 * securities account and hands the two futures monitors its futures account. OnClosed forwards
 * closing to the two entrust monitors only.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.Log;
using System.ComponentModel;
using QUABERIX;
using QUABERIX.Adapter;
using SELLAFEN.DataCenter;
using SELLAFEN;
using System.Data;
namespace SELLAFEN.FutureSpotArbitrage
{
    public class TradeMonitor : Region
    {
        #region Methods

        /// <summary>
        /// Children are created here so SetContainer can call into each one without null checks; a
        /// child assigned through a setter after SetContainer has run does not receive the
        /// container or an account.
        /// </summary>
        public TradeMonitor()
        {
            this.SecuEntrustMonitorRegion = new SecuEntrustMonitor();
            this.SecuHoldMonitorRegion = new SecuHoldMonitor();
            this.FutuEntrustMonitorRegion = new FutuEntrustMonitor();
            this.FutuHoldMonitorRegion = new FutuHoldMonitor();
            this.PortfolioMonitorRegion = new PortfolioMonitor();
            this.SuspensionManagerRegion = new SuspensionManager();
        }
        #endregion
        #region Region
        public SecuEntrustMonitor SecuEntrustMonitorRegion { get { return this.GetValue(() => this.SecuEntrustMonitorRegion); } set { this.SetValue(() => this.SecuEntrustMonitorRegion, value); } }

        public SecuHoldMonitor SecuHoldMonitorRegion { get { return this.GetValue(() => this.SecuHoldMonitorRegion); } set { this.SetValue(() => this.SecuHoldMonitorRegion, value); } }

        public FutuEntrustMonitor FutuEntrustMonitorRegion { get { return this.GetValue(() => this.FutuEntrustMonitorRegion); } set { this.SetValue(() => this.FutuEntrustMonitorRegion, value); } }

        public FutuHoldMonitor FutuHoldMonitorRegion { get { return this.GetValue(() => this.FutuHoldMonitorRegion); } set { this.SetValue(() => this.FutuHoldMonitorRegion, value); } }

        public PortfolioMonitor PortfolioMonitorRegion { get { return this.GetValue(() => this.PortfolioMonitorRegion); } set { this.SetValue(() => this.PortfolioMonitorRegion, value); } }

        public SuspensionManager SuspensionManagerRegion { get { return this.GetValue(() => this.SuspensionManagerRegion); } set { this.SetValue(() => this.SuspensionManagerRegion, value); } }
        #endregion
        #region IRegion 成员

        /// <summary>
        /// Sets the container.
        /// </summary>
        /// <param name="container">The container.</param>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The container must be a QCControl, otherwise the as-casts below yield null and the
            // first GetAccount call throws a NullReferenceException.
            SecuEntrustMonitorRegion.SetContainer(container);
            //得到相应的证券账户
            SecuEntrustMonitorRegion.SetAccount((container as QCControl).GetAccount(OptionGroupAccountType.Secu));
            SecuHoldMonitorRegion.SetContainer(container);
            SecuHoldMonitorRegion.SetAccount((container as QCControl).GetAccount(OptionGroupAccountType.Secu));
            FutuEntrustMonitorRegion.SetContainer(container);
            FutuEntrustMonitorRegion.SetAccount((container as QCControl).GetAccount(OptionGroupAccountType.Futu));
            FutuHoldMonitorRegion.SetContainer(container);
            FutuHoldMonitorRegion.SetAccount((container as QCControl).GetAccount(OptionGroupAccountType.Futu));

            // The portfolio and suspension regions receive only the container, with no account.
            PortfolioMonitorRegion.SetContainer(container);
            SuspensionManagerRegion.SetContainer(container);
        }
        /// <summary>
        /// Only the two entrust monitors are closed here; the hold, portfolio and suspension
        /// regions get no OnClosed call from this method.
        /// </summary>
        public override void OnClosed()
        {
            this.SecuEntrustMonitorRegion.OnClosed();
            this.FutuEntrustMonitorRegion.OnClosed();
        }
        #endregion
    }

}
