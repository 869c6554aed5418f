/*
 * Shows the trading account's stock positions and keeps them current with one one-shot timer that
 * re-arms itself after each tick. A shared counter decides what each tick does: below 10 it
 * recalculates price-dependent fields from quote snapshots; at 10 it re-queries the position list
 * from the trade data and resets to 0. Init and timing-update messages, Refresh and a confirmed
 * clear-all dialog all set the counter to 10 and re-arm the timer at 100 ms, which forces a prompt
 * re-query. Commands fill the quick-sell dialog from the current rows, publish a double-click
 * message carrying a row's quote code, and open a strategy chart for the trade id taken from trade
 * messages.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    // 因为IoC.GetAll不支持泛型，如果需要获取全部类型的实例，那需要使用标准的MEF方式来获取，需要在类型上使用Export并指定导出类型，同样类型也需要继承导出类型的接口。

    /// <summary>
    /// 查看持仓
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PTradeStockPositionViewModel", typeof(IPlugin))]
    public class PTradeStockPositionViewModel : QueryPlugin, IQueryPositionPlugin
    {
        #region [ Properties ]

        /// <summary>
        /// 持仓信息
        /// </summary>
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            get { return GetValue(() => PositionInfos); }
            set { SetValue(() => PositionInfos, value); }
        }

        /// <summary>
        /// 持仓信息
        /// </summary>
        public PositionQryResponse PositionInfo
        {
            get { return GetValue(() => PositionInfo); }
            set { SetValue(() => PositionInfo, value); }
        }

        /// <summary>
        /// 旧选中持仓信息
        /// </summary>
        public PositionQryResponse OldSelectedPositionInfo
        {
            get { return GetValue(() => OldSelectedPositionInfo); }
            set { SetValue(() => OldSelectedPositionInfo, value); }
        }

        #endregion

        #region [ Function override ]

        /// <summary>
        /// Created with both due time and period infinite, so it fires only when RestartTimer arms
        /// it, and then only once.
        /// </summary>
        Timer _timer;

        /// <summary>
        /// Counts quote-only ticks since the last full position query; 10 or more makes the next
        /// tick re-query.
        /// </summary>
        int needChangePositionData;

        public override void OnOpened()
        {
            RegisterEvents();
            // This subscription is not filtered by account. Every ZALBELIXTradeMessage updates the
            // strategy used by Chart.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Subscribe(z => { InitTradeInfos(z); });

            // Starting value for the chart's trade id; each later ZALBELIXTradeMessage replaces
            // it.
            nowTradeID = QuantizationStatic.ZALBELIXTradeId;

            // Created only on the first open, so opening again reuses the same timer.
            if (_timer == null)
                _timer = new Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // First tick in 100 ms; because the constructor set the counter to 10, that tick runs
            // a full query.
            RestartTimer(100);
        }

        void TimerCallback(object state)
        {
            // Trace after a query: the counter is 0, ticks 1 to 10 update quotes and raise it to
            // 10, and tick 11 queries again, which is about every 33 seconds at the 3 s default.
            if (needChangePositionData >= 10)
            {
                // Not awaited, so the timer is re-armed while the query is still running; the
                // IsIdle check inside skips a query that would overlap.
                RefreshPositionData();
                needChangePositionData = 0;
            }
            else
            {
                UpdateBasicData();
                needChangePositionData++;
            }

            // Re-armed only after the work, so ticks from this loop never overlap; the default gap
            // is 3000 ms.
            RestartTimer();
        }

        void RestartTimer(int millseconds = 3000)
        {
            // Does nothing until OnOpened has created the timer, so an early Refresh or message
            // only sets the counter.
            _timer?.Change(millseconds, Timeout.Infinite);
        }

        void RegisterEvents()
        {
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>()
                .Subscribe(Init, ThreadOption.BackgroundThread);
            // Only messages for this user's fund account trigger a re-query.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(Update, a => a.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 异步刷新数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // Returns once the query is scheduled; the data arrives on the next timer tick.
            needChangePositionData = 10;
            RestartTimer(100);
            await Task.Delay(1);
        }

        #endregion

        #region [ Command ]

        /// <summary>
        ///     处理双击事件命令
        /// </summary>
        public DelegateCommand<PositionQryResponse> RowDoubleClickCommand
        {
            get { return new DelegateCommand<PositionQryResponse>(OnRowDoubleClick); }
        }

        /// <summary>
        ///     处理清仓事件命令
        /// </summary>
        public ICommand ClearPositionCommand
        {
            get { return new DelegateCommand(ClearPosition); }
        }

        public ICommand ChartCommand
        {
            get { return new DelegateCommand(Chart); }
        }

        /// <summary>
        ///     处理清仓事件。
        /// </summary>
        void ClearPosition()
        {
            // Shares the IsIdle flag with RefreshPositionData, so clear-all and a position query
            // never run at the same time.
            if (!IsIdle)
            {
                MessageBox.Info("程序正在执行其他功能，请稍后再操作", "提示");
                return;
            }

            this.IsIdle = false;

            try
            {
            // The dialog's own row list is reused, so old rows are cleared before the current
            // positions are added.
            var quickSell = IoC.Get<IPlugin>(ExportKey.PTradePlugins_PTradeQuickSellAll) as PTradeQuickSellViewModel;
            if (quickSell.HoldSellDataInfos.Count != 0)
            {
                quickSell.HoldSellDataInfos.Clear();
            }
            foreach (var item in PositionInfos)
            {
                var data = new HoldSellData();
                data.EnableAmount = item.EnableAmount;
                data.HoldAmount = item.HoldAmount;

                data.IsChecked = true;

                // Any exchange type other than Shanghai is given the Shenzhen suffix.
                if (item.ExchangeType == GlobalValues.EXCHANGETYPE_SHANGHAI)
                {
                    data.StockCode = item.StockCode + ".SH";
                }
                else
                {
                    data.StockCode = item.StockCode + ".SZ";
                }

                data.StockName = item.StockName;

                data.EntrustPrice = 0;
                data.EntrustPriceStr = quickSell.EntrustPriceKeyValue.Key;
                data.EntrustPriceOffset = quickSell.PriceOffset;

                // With no enable amount, EntrustAmount keeps its default.
                if (data.EnableAmount != null)
                {
                    if (quickSell.HoldProportion == 100)
                    {
                        data.EntrustAmount = (int)data.EnableAmount.Value;
                    }
                    else
                    {
                        // Integer division rounds down to a multiple of 100: an enable amount of
                        // 1550 at proportion 50 gives 1550 × 50 = 77500, then / 10000 = 7, then ×
                        // 100 = 700.
                        data.EntrustAmount = ((int)data.EnableAmount.Value) * quickSell.HoldProportion / 10000 * 100;
                    }
                }

                quickSell.HoldSellDataInfos.Add(data);
            }
            // Modal; the code below runs only after the dialog closes.
            var dialogResult = this.WindowManager.ShowDialog(quickSell);

            this.IsIdle = true;

            // A nullable result, so only an explicit true forces a re-query after the sale.
            if (dialogResult == true)
            {
                needChangePositionData = 10;
                RestartTimer(100);
            }
            }
            finally
            {
                this.IsIdle = true;
            }
        }

        void OnRowDoubleClick(PositionQryResponse source)
        {
            if (source is null)
                return;

            //获取股票的市场代码
            var marketCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(source.ExchangeType);
            var quote = QuaberixContext.QuoteAdapter //通过行情适配器，按股票代码读取股票快照
                .GetKeyboradWizard(source.StockCode, 20, marketCodes: marketCodes)
                .FirstOrDefault();
            // No matching quote means no message is published.
            if (quote is null)
            {
                MessageBox.Error("没有找到" + source.StockCode + "的行情信息", "提示");
                return;
            }

            // When the setting is true the message carries '2', otherwise '1'.
            var publishIsSell = SettingService.Read<bool>(GlobalValues.COMMON_PUBLISH_KEY);

            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage
            {
                QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode),
                EntrustBS = publishIsSell ? '2' : '1',
                GroupId = GroupId
            });
        }

        void Chart()
        {
            // The trade id comes from OnOpened or the latest ZALBELIXTradeMessage.
            if (string.IsNullOrEmpty(nowTradeID))
            {
                MessageBox.Error("请先选择策略", "提示");
                return;
            }

            var chartVM = IoC.Get<StrategyMallHistoryChartViewModel>();
            chartVM.TradeID = nowTradeID;
            this.WindowManager.ShowDialog(chartVM);
        }
        #endregion

        #region [ Methods ]

        /// <summary>
        /// 重新刷新持仓列表
        /// </summary>
        async void RefreshPositionData()
        {
            if (!IsIdle)
                return;

            IsIdle = false;

            // The selected row's code is kept so the same stock can be found in the new list.
            string stockCode = null;
            if (PositionInfo != null)
            {
                stockCode = PositionInfo.StockCode;
            }

            var reply = await SecuUser.TradeData.QueryPositionInfo();
            // On an error reply the existing list stays as it is.
            if (!reply.HasError)
            {
                var positionInfos = SecuUser.TradeData.GetPositionInfos(Filter);
                // Set before PositionInfos, so the match is already in place when the new list is
                // published; it is null if the stock is no longer held.
                OldSelectedPositionInfo = positionInfos.FirstOrDefault(d => d.StockCode == stockCode);
                PositionInfos = positionInfos;
            }

            IsIdle = true;
        }

        void UpdateBasicData()
        {
            // Runs only while the local hour is 9 through 16, that is 09:00 to 16:59.
            if (DateTime.Now.Hour < 9 || DateTime.Now.Hour > 16 || PositionInfos == null)
            {
                return;
            }

            try
            {
                foreach (var item in PositionInfos)
                {
                    QuoteSnapshot quote = null;
                    if (item.StockCode != null)
                    {
                        // The snapshot lookup takes the short exchange code; anything not Shanghai
                        // is looked up as Shenzhen.
                        var tmpExhange = item.ExchangeType == GlobalValues.EXCHANGETYPE_SHANGHAI ? GlobalValues.EXCHANGETYPE_SHANGHAI_SHORT : GlobalValues.EXCHANGETYPE_SHENZHEN_SHORT;
                        quote = QuoteHelper.GetSnapshot(item.StockCode, tmpExhange);
                    }
                    // Rows are recalculated only when the price has moved, which limits
                    // property-change traffic.
                    if (quote != null && item.LastPrice != (double)quote.LastPrice)
                    {
                        item.LastPrice = (double)quote.LastPrice;
                        item.AssetPrice = item.LastPrice;
                        // Example: cost 10, last 11 and amount 200 give income 200, ratio 10 and
                        // market value 2200.
                        var incomeBalance = item.LastPrice - item.CostPrice;
                        item.IncomeBalance = incomeBalance * item.CurrentAmount;
                        item.ProfitRatio = incomeBalance / item.CostPrice * 100;
                        item.MarketValue = item.LastPrice * item.CurrentAmount;
                    }
                }
            }
            catch
            {
            }
        }

        private string nowTradeID;

        /// <summary>
        /// Starting at 10 makes the first timer tick a full query rather than a quote update.
        /// </summary>
        public PTradeStockPositionViewModel()
        {
            // 默认不需要每3秒刷新持仓数据
            needChangePositionData = 10;
        }

        /// <summary>
        /// Only the id is stored; the chart reads it when its command runs.
        /// </summary>
        void InitTradeInfos(ZALBELIXTradeMessage message)
        {
            if (nowTradeID == message.TradeId)
                return;

            nowTradeID = message.TradeId;
        }

        /// <summary>
        /// Like Update, this only schedules a query in 100 ms; the message content is not used.
        /// </summary>
        void Init(InitDataMessage message)
        {
            needChangePositionData = 10;
            RestartTimer(100);
        }

        void Update(TimingUpdateMessage message)
        {
            needChangePositionData = 10;
            RestartTimer(100);
        }

        #endregion
    }
}
