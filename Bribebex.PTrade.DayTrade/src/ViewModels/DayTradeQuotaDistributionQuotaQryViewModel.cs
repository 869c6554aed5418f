/*
 * A query plugin view model that shows the service's day-trade income rows, optionally filtered to
 * rows with at least 100 buy or sell amount available today. The list is rebuilt on open, when the
 * filter flag changes, and whenever the helper raises its deal-refresh event. Selecting a row
 * publishes a quote subscription for that stock to the plugin's group. The entrust command
 * publishes a manual-quota action to the quota distribution trade plugin. The open/close overrides
 * attach and detach the refresh handler, so they must run in pairs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// NonShared creation gives each MEF import its own instance, so every opened window keeps its
    /// own filter, list and selection.
    /// </summary>
    [System.ComponentModel.Composition.Export("DayTradeQuotaDistributionQuotaQryViewModel", typeof(IPlugin))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionQuotaQryViewModel : DayTradeQueryPlugin
    {
        #region Property

        public bool OnlyShowCanTrade
        {
            get
            {
                return GetValue(() => OnlyShowCanTrade);
            }
            set
            {
                // The callback re-runs Refresh, so toggling the flag rebuilds the list with or
                // without the filter.
                SetValue(() => OnlyShowCanTrade, value, () =>
                {
                    Refresh();
                });
            }
        }
        /// <summary>
        /// 当日交易信息
        /// </summary>
        public ObservableCollection<DayTradeIncomeInfo> IncomeInfos
        {
            get { return GetValue(() => IncomeInfos); }
            set { SetValue(() => IncomeInfos, value); }
        }

        public DayTradeIncomeInfo CurrentIncomeInfo
        {
            get { return GetValue(() => CurrentIncomeInfo); }
            // A change of selection runs CurrentChangeMethod, which subscribes quotes for the
            // newly selected stock.
            set { SetValue(() => CurrentIncomeInfo, value, CurrentChangeMethod); }
        }

        #endregion
        public DayTradeQuotaDistributionQuotaQryViewModel()
        {
            IncomeInfos = new ObservableCollection<DayTradeIncomeInfo>();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Setting the flag goes through the setter, whose callback runs Refresh. The handler
            // is attached after that, so later deal refreshes rebuild the list too.
            OnlyShowCanTrade = true;
            DayTradeHelper.DealInfosRefresh += Refresh;
        }

        public override void OnClosed()
        {
            // Detaching first stops the helper's event from calling Refresh on a closed view and
            // from keeping it referenced.
            DayTradeHelper.DealInfosRefresh -= Refresh;
            base.OnClosed();
        }
            #region Command

        public System.Windows.Input.ICommand ShowEntrustCommand
        {
            get
            {
                // A new command is built on each read; it carries the clicked row as its
                // parameter.
                return new DelegateCommand<DayTradeIncomeInfo>(ShowEntrustCommandMethod);
            }
        }

        private void ShowEntrustCommandMethod(DayTradeIncomeInfo d)
        {
            // A null parameter, such as a command fired with no row, publishes nothing.
            if (d == null)
            {
                return;
            }
            string stockcode = d.StockCode;
            string marketcode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(d.ExchangeType);
            QUABERIX.Common.Models.QuoteCode quoteCode = new QUABERIX.Common.Models.QuoteCode
            {
                ProdCode = stockcode,
                MarketCode = marketcode
            };
            var data = new DayTradeQuotaDistributionTradeData
            {
                QuoteCode=quoteCode,
                EntrustBS='1'
            };
            // GroupId scopes the message to plugins of the same group.
            var msg = new DayTradePluginActionMessage
            {
                Source = this,
                GroupId = GroupId,
                PluginType = DayTradePluginType.QuotaDistributionTrade, //手动调整额度
                PluginAction = PluginAction.ManualQuota,
                Param = data
            };
            EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(msg);
        }

        private void CurrentChangeMethod()
        {
            // Clearing the selection sends no unsubscribe; the last subscription is left as it is.
            if (CurrentIncomeInfo == null)
            {
                return;
            }
            var stockCode = CurrentIncomeInfo.StockCode;
            var stockMarket = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(CurrentIncomeInfo.ExchangeType);
            QUABERIX.Common.Models.QuoteCode quoteCode = new QUABERIX.Common.Models.QuoteCode
            {
                ProdCode = stockCode,
                MarketCode = stockMarket
            };
            var msg = new StockMarketMessage
            {
                QuoteCode = quoteCode,
                EventType = StockMarketEventType.Subscribe,
                GroupId = GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(msg);
        }

        #endregion

        private void Refresh()
        {
            // ToList takes a snapshot, so filtering works on a copy and not on the service's
            // collection.
            var data = DayTradeService.IncomeInfos.ToList();
            if (OnlyShowCanTrade)
            {
                // A row is kept if either side reaches 100. For example, buy 0 and sell 100 is
                // kept, while buy 99 and sell 99 is dropped.
                data = data.Where(i => i.HodiernalEnableBuyAmount >= 100 || i.HodiernalEnableSellAmount >= 100).ToList();
            }
            // A new collection is assigned rather than editing the old one, so bindings see one
            // property change instead of many item changes.
            IncomeInfos = new ObservableCollection<DayTradeIncomeInfo>(data);
        }
    }
}
