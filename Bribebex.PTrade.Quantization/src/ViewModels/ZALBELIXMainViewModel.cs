/*
 * A composable plugin view model for the quantization group that assembles its child panels from
 * the IoC container and lets the user add the selected contract to a stock list. It listens for
 * quote-code messages in its own group and keeps the last selection in three fields. When the add
 * command runs, it turns that selection into a code with an exchange suffix and publishes it as an
 * AddStock message on a background task. The constructor builds the whole panel set once,
 * including a query group panel filled with seven query tabs.
 */
using QUABERIX.Common.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// With MEF's NonShared policy, each resolution of this export creates a new instance, and each
    /// instance fetches its own child plugins in the constructor.
    /// </summary>
    [Export("ZALBELIXMainViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXMainViewModel : Plugin
    {

        public ZALBELIXMainViewModel()
            : base()
        {
            // This sets this view model's GroupId, which OnMessageFilter compares against incoming
            // quote messages.
            UpdateGroup((int)XGroup.量化);

            this.MarketPlugin = IoC.Get<IPlugin>("Market");
            this.EntrustPanel = IoC.Get<IEntrustPanel>("Entrust");
            // The quotation panel is resolved as a plain IPlugin and cast, so the registration
            // must also implement IQuotationPanel or the constructor throws InvalidCastException.
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");

            this.MarketPlugin.UpdateGroup((int)XGroup.量化);
            EntrustPanel.UpdateGroup((int)XGroup.量化);
            QuotationPanel.UpdateGroup((int)XGroup.量化);

            RealTimePlugin = IoC.Get<IPlugin>("ZALBELIXRealTimeQueryViewModel");
            this.AutoTradePlugin = IoC.Get<IPlugin>("ZALBELIXAutoTradeViewModel");
            this.HistoryQueryPlugin = IoC.Get<IPlugin>("ZALBELIXHistoryQueryViewModel");

            this.StrategyPoolPlugin = IoC.Get<IPlugin>("ZALBELIXStrategyPoolViewModel");
            RealTimePlugin.UpdateGroup((int)XGroup.量化);
            AutoTradePlugin.UpdateGroup((int)XGroup.量化);
            HistoryQueryPlugin.UpdateGroup((int)XGroup.量化);
            StrategyPoolPlugin.UpdateGroup((int)XGroup.量化);

            // The query panels are built last, after this view model and the other children have
            // been put into the quantization group.
            InitQueryGroup();
        }

        /// <summary>
        /// Each child plugin is stored through the base class's GetValue/SetValue, keyed by the
        /// property expression rather than by a backing field.
        /// </summary>
        public IPlugin RealTimePlugin
        {
            get { return GetValue(() => RealTimePlugin); }
            set { SetValue(() => RealTimePlugin, value); }
        }

        public IPlugin AutoTradePlugin
        {
            get { return GetValue(() => AutoTradePlugin); }
            set { SetValue(() => AutoTradePlugin, value); }
        }

        public IPlugin HistoryQueryPlugin
        {
            get { return GetValue(() => HistoryQueryPlugin); }
            set { SetValue(() => HistoryQueryPlugin, value); }
        }
        public IPlugin StrategyPoolPlugin
        {
            get { return GetValue(() => StrategyPoolPlugin); }
            set { SetValue(() => StrategyPoolPlugin, value); }
        }

        public IEntrustPanel EntrustPanel
        {
            get { return GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }
        public IPlugin MarketPlugin
        {
            get { return GetValue(() => MarketPlugin); }
            set { SetValue(() => MarketPlugin, value); }
        }
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
        }

        protected override void RegisterMessages()
        {
            // Because of the filter, only quote messages whose GroupId equals this instance's
            // GroupId reach OnMessageChanged.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(OnMessageChanged, filter: OnMessageFilter);

        }

        /// <summary>
        /// These fields hold the last selected contract. They stay empty until the first message
        /// that is not a market-only refresh arrives, and AddStockCode refuses to run while
        /// prodCode is empty.
        /// </summary>
        private string prodCode = "";
        private string marketCode = "";
        private string mic = "";
        /// <summary>
        /// 股票选择
        /// </summary>
        /// <param name="m"></param>
        void OnMessageChanged(H5QuoteCodeMessage m)
        {
            // Messages that only refresh the market leave the previous selection in place.
            if (!m.IsOnlyRefreshMarket)
            {
                QuoteCode q = m.QuoteCode;
                prodCode = q.ProdCode;
                marketCode = q.MarketCode;
                mic = q.Mic;

            }
        }
        private bool OnMessageFilter(H5QuoteCodeMessage g)
        {
            return g.GroupId == GroupId;
        }
        /// <summary>
        /// 添加代码
        /// </summary>
        public ICommand AddStockCodeCommand
        {
            // A new AsyncCommand is created on every read of this property.
            get { return new AsyncCommand(AddStockCode); }
        }

        /// <summary>
        /// An empty selection shows an error box. A call made while IsIdle is false returns without
        /// doing anything, which keeps a second click from publishing again while the first publish
        /// is still running.
        /// </summary>
        private async Task AddStockCode()
        {
            if (string.IsNullOrEmpty(prodCode))
            {
                MessageBox.Error("请先选择合约", "提示");
                return;
            }
            if (!IsIdle)//如果忙
            {
                return;
            }
            this.IsIdle = false;
            await Task.Run(() =>
            {
                SendStockMessage();
            });
            this.IsIdle = true;
        }

        /// <summary>
        /// For example, mic "sh" with prodCode "600000" gives "600000.XSHG". Any other mic,
        /// including an empty one, gives the ".XSHE" suffix.
        /// </summary>
        private void SendStockMessage()
        {
            string stockCode;
            if (mic == "sh")
            {
                stockCode = prodCode + ".XSHG";
            }
            else
            {
                stockCode = prodCode + ".XSHE";
            }
            ZALBELIXStockMessage m = new ZALBELIXStockMessage()
            {
                Type = "AddStock",
                StockCode = stockCode
            };
            // The message carries the fixed group id 168, not this view model's GroupId, so
            // subscribers that filter on 168 receive it.
            m.GroupId = 168;
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Publish(m);
        }

        /// <summary>
        /// Each query plugin is resolved, cast to IQueryPlugin, given a title and refresh setting,
        /// and moved into the quantization group. It is then appended to QueryGroupPanel.Panels in
        /// the order shown.
        /// </summary>
        private void InitQueryGroup()
        {
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            this.QueryGroupPanel.UpdateGroup((int)XGroup.量化);

            var q = (IQueryPlugin)IoC.Get<IPlugin>("EntrustOrder");
            q.Title = "委托单";
            q.ShowRefresh = false;
            q.UpdateGroup((int)XGroup.量化);
            QueryGroupPanel.Panels.Add(q);

            var dq = (IQueryPlugin)IoC.Get<IPlugin>("DelegationOrder");
            dq.Title = "条件单";
            dq.ShowRefresh = true;
            dq.UpdateGroup((int)XGroup.量化);
            QueryGroupPanel.Panels.Add(dq);

            var daq = (IQueryPlugin)IoC.Get<IPlugin>("DealOrder");
            daq.Title = "成交单";
            daq.ShowRefresh = false;
            daq.UpdateGroup((int)XGroup.量化);
            // Rows whose ExchangeType is "ISLIST" or "DTLIST" are hidden from the deal-order tab,
            // and every other row passes.
            daq.Filter = (s) => (s as EntrustQryResponse).ExchangeType != "ISLIST" && (s as EntrustQryResponse).ExchangeType != "DTLIST";
            QueryGroupPanel.Panels.Add(daq);

            var da = (IQueryPlugin)IoC.Get<IPlugin>("DealQry");
            da.Title = "历史成交";
            da.ShowRefresh = false;
            da.UpdateGroup((int)XGroup.量化);
            // The history-deal tab applies the same ExchangeType exclusion, here to
            // DealQryResponse rows.
            da.Filter = (s) => (s as DealQryResponse).ExchangeType != "ISLIST" && (s as DealQryResponse).ExchangeType != "DTLIST";
            QueryGroupPanel.Panels.Add(da);



            var ca = (IQueryPlugin)IoC.Get<IPlugin>("PositionOrder");
            ca.Title = "持仓记录";
            ca.ShowRefresh = true;
            ca.UpdateGroup((int)XGroup.量化);
            // The position tab applies the same ExchangeType exclusion to PositionQryResponse
            // rows. The two tabs added after it have no filter.
            ca.Filter = (s) => (s as PositionQryResponse).ExchangeType != "ISLIST" && (s as PositionQryResponse).ExchangeType != "DTLIST";
            QueryGroupPanel.Panels.Add(ca);

            var sr = (IQueryPlugin)IoC.Get<IPlugin>("SimulateTradeRecord");
            sr.Title = "历史记录";
            sr.ShowRefresh = true;
            sr.UpdateGroup((int)XGroup.量化);
            QueryGroupPanel.Panels.Add(sr);

            var p = (IQueryPlugin)IoC.Get<IPlugin>("PositionQuery");
            p.Title = "模拟持仓";
            p.ShowRefresh = true;
            p.UpdateGroup((int)XGroup.量化);
            QueryGroupPanel.Panels.Add(p);
        }
    }
}
