/*
 * Lists the option positions of the current option user in a grid and lets other views react when
 * a row is chosen. When the view opens, Refresh asks the trade API to query positions and then
 * OnDisplay rebuilds the grid from the user's cached position list. Only after that first load
 * does it subscribe to init, timer and shortcut messages. A double-click or the matching shortcut
 * looks up a quote snapshot and publishes an OptionPositionClickMessage for the same group.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared creation gives every opened plugin its own instance with its own subscriptions and
    /// selection.
    /// </summary>
    [NeedUser(UserType = UserType.Option)]
    [Export("QueryOptionPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class QueryOptionPositionViewModel:QueryPlugin
    {
        // 线程锁
        private readonly object tradeQueryLock = new object();

        public bool OnlyShowTodayExercise
        {
            get { return GetValue(() => OnlyShowTodayExercise); }
            set
            {
                // Changing the flag refilters the positions already cached in TradeData without
                // sending a new query.
                SetValue(() => OnlyShowTodayExercise, value, () =>
                {
                    this.OnDisplay(value);
                });
            }
        }

        public ObservableCollection<OptionQryPositionResponse> OptionPositionInfos
        {
            get { return GetValue(() => OptionPositionInfos); }
            set { SetValue(() => OptionPositionInfos, value); }
        }

        public OptionQryPositionResponse OptionPositionInfo
        {
            get { return GetValue(() => OptionPositionInfo); }
            set { SetValue(() => OptionPositionInfo, value); }
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        public override async void OnOpened()
        {
            // The refresh is awaited before subscribing, so timer and init messages cannot rebuild
            // the grid before the first load ends.
            await this.OnRefresh();
            this.Subscribe();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            var reply = await OptionUser.TradeData.QueryPositions();
            // On error a message box is shown and OnDisplay is skipped, so the grid keeps whatever
            // it showed before.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "Error");
                return;
            }

            OnDisplay(OnlyShowTodayExercise);
        }

        /// <summary>
        /// Timer updates are taken only for this user's fund account and shortcuts only for this
        /// view's GroupId. Init and timer handlers run on a background thread.
        /// </summary>
        private void Subscribe()
        {
            //订阅初始化消息
            this.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>()
                    .Subscribe(OnInitData, null, ThreadOption.BackgroundThread);

            //订阅更新持仓列表定时器事件
            this.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                 .Subscribe(OnTimingUpdate, m => m.FundAccount == this.OptionUser.FundAccount, ThreadOption.BackgroundThread);

            //订阅快捷键的消息
            this.EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>()
            .Subscribe(OnShortcutsMessage, ms => ms.GroupId == this.GroupId);
        }

        private async void OnInitData(InitDataMessage initMessage)
        {
            await this.OnRefresh();
        }

        private void OnTimingUpdate(TimingUpdateMessage timingMessage)
        {
            OnDisplay(OnlyShowTodayExercise);
        }

        private void OnShortcutsMessage(ShortcutsMessage message)
        {
            OnShortcutsEvent(message.ShortcutKey);
        }

        /// <summary>
        /// 持仓行双击事件
        /// </summary>
        public DelegateCommand<OptionQryPositionResponse> RowDoubleClickCommand
        {
            get
            {
                // Each read of the property builds a new command object bound to OnRowDoubleClick.
                return new DelegateCommand<OptionQryPositionResponse>(this.OnRowDoubleClick);
            }
        }

        private void OnRowDoubleClick(OptionQryPositionResponse position)
        {
            if (position == null)
            {
                return;
            }

            //获取行情信息
            var marketCodes = position.ExchangeType.ExchangeTypeToMarketCodes();
            var snapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(position.StockCode,20,marketCodes).FirstOrDefault();
            // The snapshot used is the one found by stock code in the first market code mapped
            // from the position's exchange type; if none is found, an error is shown and nothing
            // is published.
            snapshot = QuoteHelper.GetSnapshot(position.StockCode, marketCodes[0]);
            if (snapshot == null)
            {
                MessageBox.Error("未找到代码" + position.StockCode + "的行情快照", "Error");
                return;
            }
            
            var quoteCode = new QuoteCode
            {
                MarketCode = snapshot.MarketCode,
                ProdCode = snapshot.ProdCode,
            };
            // GroupId goes with the message so that only views in the same group react to the
            // chosen position.
            var message = new OptionPositionClickMessage()
            {
                QuoteCode = quoteCode,
                OptionCode= position.OptionCode,
                PositionInfo = position,
                GroupId = this.GroupId,
            };

            this.EventAggregator.GetEvent<PubSubEvent<OptionPositionClickMessage>>()
                                .Publish(message);
        }

        private void OnDisplay(bool onlyToday)
        {
            // Today becomes an eight-digit year-month-day integer, so the exercise window test is
            // a plain numeric range check, inclusive at both ends.
            var date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            // The cached positions are copied to a list and narrowed by the inherited Filter
            // predicate before the optional date filter.
            var positions = OptionUser.TradeData.Positions.ToList().FindAll(Filter);
            if (onlyToday)
            {
                positions = positions.FindAll(p => date >= p.ExeBeginDate && date <= p.ExeEndDate);
            }

            // OnDisplay runs on the UI thread from the flag setter and on a background thread from
            // timer messages. The lock keeps the collection swap and the selection change
            // together.
            lock (tradeQueryLock)
            {
                OptionPositionInfos = new ObservableCollection<OptionQryPositionResponse>(positions);
                // With no rows the old OptionPositionInfo stays selected, even though it is no
                // longer in the grid.
                if (positions.Count > 0)
                {
                    OptionPositionInfo = OptionPositionInfos[0];
                }
            }

        }

        private void OnShortcutsEvent(string key)
        {
            if (key == "Row_DoubleClick")
            {
                // The shortcut acts on the current selection; a null selection is ignored by
                // OnRowDoubleClick.
                this.OnRowDoubleClick(this.OptionPositionInfo);
            }
        }
    }
}
