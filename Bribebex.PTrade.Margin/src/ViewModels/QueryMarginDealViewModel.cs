/*
 * Shows a margin account's filled trades, either as a flat list or also summarised per instrument
 * and side. A full reload asks the trade data store to query fills, reads back those passing
 * Filter into a new DealInfos, and in grouped mode rebuilds GroupDealInfos from them. Fills pushed
 * for the current fund account are buffered under a lock. A one-second timer moves the buffer into
 * DealInfos on the UI thread. Update, init and timing messages trigger full reloads, and these
 * subscriptions start only after the first refresh on open.
 */
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every open view has its own
    /// timer, buffer and subscriptions.
    /// </summary>
    [Export("QueryMarginDealViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginDealViewModel : QueryPlugin, IQueryDealPlugin
    {
        #region 属性

        /// <summary>
        /// 是否汇总
        /// </summary>
        public bool IsGroup
        {
            get { return GetValue(() => IsGroup); }
            set
            {
                // The callback rebuilds both lists whenever grouping is toggled, so GroupDealInfos
                // is filled on demand rather than kept up to date while ungrouped.
                SetValue(() => IsGroup, value, () => RefreshDealInfos());
            }
        }

        /// <summary>
        /// 成交信息
        /// </summary>
        public ObservableCollectionRange<MarginDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// 成交信息
        /// </summary>
        public List<MarginDealQryResponse> GroupDealInfos
        {
            get { return GetValue(() => GroupDealInfos); }
            set { SetValue(() => GroupDealInfos, value); }
        }
        #endregion

        #region 构造

        public QueryMarginDealViewModel()
        {
            // Created here so the timer tick always has a collection to append to, even before the
            // first refresh.
            DealInfos = new ObservableCollectionRange<MarginDealQryResponse>();
            _inserted = new List<MarginDealQryResponse>();
            // AutoReset is on, but the handler stops the timer at entry and restarts it after
            // posting the UI work.
            var t = new System.Timers.Timer(1000);
            t.AutoReset = true;
            t.Elapsed += (e, o) => {
                t.Stop();
                Execute.OnUIThread(() =>
                {
                lock (_lock)
                {
                    if (_inserted.Count > 0)
                    {
                       
                        // Up to a second of pushed fills is appended in one batch, newest first as
                        // buffered, at the end of the list.
                        DealInfos.AddRange(_inserted);
                        if (IsGroup)
                        {
                            // EntrustProp and EntrustType split groups but are not copied onto the
                            // summary row.
                            var list = DealInfos.GroupBy(d => new
                                {
                                    d.ExchangeType,
                                    d.StockCode,
                                    d.EntrustBS,
                                    d.EntrustProp,
                                    d.EntrustType
                                })
                                .Select(g => new MarginDealQryResponse()
                                    {
                                        ExchangeType = g.Key.ExchangeType,
                                        StockCode = g.Key.StockCode,
                                        StockName = g.First().StockName,
                                        EntrustBS = g.Key.EntrustBS,
                                        BusinessAmount = g.Sum(d => d.BusinessAmount),
                                        BusinessBalance = g.Sum(d => d.BusinessBalance),
                                        BusinessPrice = (g.Sum(d => d.BusinessAmount) == 0) ? 0.0 :
                                            g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount),
                                    }).ToList();
                            GroupDealInfos = list;
                        }
                        // Cleared inside the same lock as the append, so a fill inserted
                        // concurrently either joins this batch or waits for the next tick.
                        _inserted.Clear();

                    }
                }
                });
                t.Start();
            };
            t.Start();
            
        }


        #endregion

        #region 重写方法

        /// <summary>
        /// 窗口打开
        /// </summary>
        /// <returns></returns>
        public override async void OnOpened()
        {
            // Awaits the refresh before subscribing, so live fills are only buffered once the
            // initial list has loaded.
            await OnRefresh();
            SubscribeDealInfoInsertMessage();
         
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected async override Task Refresh()
        {
            if (CreUser == null) return;
            var rep = await CreUser.TradeData.QueryDealInfo();
            // On failure the current lists are left as they are and only an error box is shown.
            if (rep.HasError) MessageBox.Error(rep.ErrorInfo,"查询最新成交失败");
            else RefreshDealInfos();
        }


        #endregion

        #region 内部功能

        /// <summary>
        /// 刷新成交信息
        /// </summary>
        void RefreshDealInfos()
        {
            if (CreUser == null) return;
            var dealInfos = CreUser.TradeData.GetDealInfos(Filter);
            // Replaces the collection instead of clearing it, so anything bound to DealInfos
            // receives a new instance.
            DealInfos = new ObservableCollectionRange<MarginDealQryResponse>(dealInfos);
            // Grouped mode also builds GroupDealInfos from the same fills.
            if (IsGroup)
            {
                var list = DealInfos.GroupBy(d => new { d.ExchangeType, d.StockCode, d.EntrustBS, d.EntrustProp, d.EntrustType })
                 .Select(g => new MarginDealQryResponse()
                 {
                     ExchangeType = g.Key.ExchangeType,
                     StockCode = g.Key.StockCode,
                     StockName = g.First().StockName,
                     EntrustBS = g.Key.EntrustBS,
                     BusinessAmount = g.Sum(d => d.BusinessAmount),
                     BusinessBalance = g.Sum(d => d.BusinessBalance),
                     BusinessPrice = (g.Sum(d => d.BusinessAmount) == 0) ? 0.0 :
                         g.Sum(d => d.BusinessBalance) / g.Sum(d=>d.BusinessAmount),
                 }).ToList();
                GroupDealInfos = list;
            }

        }

        /// <summary>
        /// 订阅成交消息
        /// </summary>
        void SubscribeDealInfoInsertMessage()
        {
            SubscribeMessage<DealInfoInsertMessage>(o => {
                // Runs under the lock because the filter below admits only this account's margin
                // fills that pass Filter, and the timer drains the same buffer.
                lock(_lock) _inserted.Insert(index:0, item: (MarginDealQryResponse)o.Deal);
            }, o => o.FundAccount == CreUser?.FundAccount &&
               o.Deal is MarginDealQryResponse && Filter((MarginDealQryResponse)o.Deal));

            SubscribeMessage<DealInfoUpdateMessage>(o =>
            {
                // CreTradeData sends "fromtqxd" after it reloads its fills and after each pushed
                // fill; either way whatever it now holds replaces the shown list.
                if(o.UpdateType == "fromtqxd") RefreshDealInfos();
            }, o => o.FundAccount == CreUser?.FundAccount,threadOption:ThreadOption.UIThread);

            SubscribeMessage<InitDataMessage>(async o => {
                // Empties the view at once, then reloads only if the new query succeeds.
                DealInfos = new ObservableCollectionRange<MarginDealQryResponse>();
                var rep = await CreUser.TradeData.QueryDealInfo();
                if (!rep.HasError) RefreshDealInfos();
            }, null, threadOption: ThreadOption.UIThread);

            SubscribeMessage<TimingUpdateMessage>( o => {
                // In grouped mode each timing message recomputes the summary from the store. In
                // flat mode it is ignored.
                if (IsGroup) RefreshDealInfos();
            }, o=>o.FundAccount == CreUser?.FundAccount);
        }

        /// <summary>
        /// Guards the buffer, which is filled by message handlers and drained on the UI thread from the timer tick.
        /// </summary>
        readonly object _lock = new object();
        /// <summary>
        /// Pending pushed fills, newest at index 0, waiting for the next timer tick.
        /// </summary>
        List<MarginDealQryResponse> _inserted;
        #endregion
    }
}
