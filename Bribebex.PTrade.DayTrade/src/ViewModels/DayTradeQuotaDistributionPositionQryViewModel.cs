/*
 * Shows the day-trade positions that are still open and passes the user's choices to other views
 * in the same group. The list is rebuilt from DayTradeService.IncomeInfos when the view opens and
 * again on every DealInfosRefresh event, but only while the view is open. Selecting a row
 * publishes a StockMarketMessage so that linked views follow the selected stock. The entrust
 * command sends a SetData message to the quota-distribution trade plugin.
 */
using System.Linq;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeQuotaDistributionPositionQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionPositionQryViewModel : DayTradeQueryPlugin
    {
        public DayTradeIncomeInfo CurrentPositionIncomeInfo
        {
            get { return GetValue(() => this.CurrentPositionIncomeInfo); }
            set { SetValue(() => this.CurrentPositionIncomeInfo, value, RaiseCurrentPositionIncomeInfoChanged); }
        }
        public ObservableCollection<DayTradeIncomeInfo> PositionIncomeInfos
        {
            get { return GetValue(() => this.PositionIncomeInfos); }
            set { SetValue(() => this.PositionIncomeInfos, value); }
        }

        readonly object locker = new object(); 

        public DayTradeQuotaDistributionPositionQryViewModel()
        {
            PositionIncomeInfos = new ObservableCollection<DayTradeIncomeInfo>();
        }

        public override void OnOpened()
        {
            base.OnOpened();

            LoadPositionInfos();

            // The first load runs before subscribing, so the grid is filled at once rather than
            // waiting for the next deal refresh.
            DayTradeHelper.DealInfosRefresh += LoadPositionInfos;
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Unsubscribing stops a closed view from rebuilding its list on every later deal
            // refresh.
            DayTradeHelper.DealInfosRefresh -= LoadPositionInfos;
        }

        public ICommand ShowEntrustCommand
        {
            // A new command object is built on each read; it holds no state, so this has no effect
            // on behaviour.
            get { return new DelegateCommand<DayTradeIncomeInfo>(ShowEntrust); }
        }

        private void ShowEntrust(DayTradeIncomeInfo input)
        {
            if (input == null)
                return;

            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(input.ExchangeType);
            var stockCode = input.StockCode;

            // When no snapshot is found, a QuoteCode holding only the product and market code is
            // sent instead, so the trade view still receives the stock.
            var quote = (QUABERIX.Common.Models.QuoteCode)QuoteHelper.GetSnapshot(stockCode, marketCode, null);
            if (quote == null)
            {
                quote = new QUABERIX.Common.Models.QuoteCode() { ProdCode = stockCode, MarketCode = marketCode };
            }

            var tradeData = new DayTradeQuotaDistributionTradeData()
            {
                QuoteCode = quote,
                EntrustBS = input.PositionAmount > 0 ? '2' : '1'
            };

            var message = new DayTradePluginActionMessage()
            {
                Source = this,
                GroupId = this.GroupId,
                PluginType = DayTradePluginType.QuotaDistributionTrade,
                PluginAction = PluginAction.SetData,
                Param = tradeData
            };

            EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(message);
        }

        /// <summary>
        /// Runs as the change callback of CurrentPositionIncomeInfo's setter. A null selection
        /// publishes nothing, so clearing the selection leaves linked views on the last stock.
        /// </summary>
        private void RaiseCurrentPositionIncomeInfoChanged() {
            if (CurrentPositionIncomeInfo == null) {
                return;
            }

            var stockCode = CurrentPositionIncomeInfo.StockCode;
            var exchangTypeString = CurrentPositionIncomeInfo.ExchangeType;
            var entrustBs = CurrentPositionIncomeInfo.PositionAmount > 0 ? '2' : '1';
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangTypeString);

            var quote = new QUABERIX.Common.Models.QuoteCode() { ProdCode = stockCode, MarketCode = marketCode };

            var message = new StockMarketMessage() {
                QuoteCode = quote,
                EntrustBS = entrustBs,
                EventType =StockMarketEventType.ResourceChanged};
            // GroupId limits the message to views in the same linked group.
            message.GroupId = this.GroupId;

            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(message);
        }
        
        //加载当前的持仓信息
        private void LoadPositionInfos()
        {
            // Copies the service's list first, so filtering works on a fixed snapshot.
            var dt = DayTradeService.IncomeInfos.ToList();

            // Short positions have a negative amount and are kept; only flat rows are dropped.
            dt = dt.Where(i => i.PositionAmount != 0).ToList();

            // Assigning a new collection through the setter raises a change notification, so
            // bindings switch to the new list.
            this.PositionIncomeInfos = new ObservableCollection<DayTradeIncomeInfo>(dt);
        }
    }
}
