/*
 * Keeps the stock deal records of the current fund account for display, either as a flat list or
 * as a grouped summary. Insert messages put new deals into a locked buffer, and a one-second timer
 * moves that buffer into the displayed collection on the UI thread. Update, init and timing
 * messages rebuild the list from SecuUser.TradeData through UpdateCollection. Refresh and ReQuery
 * only ask the trade data to query deals again, and they show or log any error. The selected row
 * is carried across each rebuild by matching BusinessId, EntrustNo and StockCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock
{
    public class QueryStockDealBase : QueryPlugin, IQueryDealPlugin
    {
        //成交回报数据列表
        private List<DealQryResponse> sourceList;

        /// <summary>
        /// Setting this rebuilds the data at once, so switching mode fills either GroupDealInfos or
        /// DealInfos.
        /// </summary>
        public bool IsGroup
        {
            get
            {
                return GetValue(() => IsGroup);
            }
            set
            {
                SetValue(() => IsGroup, value, () =>
                {
                    UpdateCollection();
                });
            }
        }

        //当前查询到的数据
        public ObservableCollectionRange<DealQryResponse> DealInfos
        {
            get
            {
                return GetValue(() => DealInfos);
            }
            set
            {
                SetValue(() => DealInfos, value);
            }
        }

        /// <summary>
        /// Holds one row for each combination of ExchangeType, StockCode, EntrustBS and
        /// AccountCode. It is only filled while IsGroup is true.
        /// </summary>
        public List<DealQryResponse> GroupDealInfos
        {
            get
            {
                return GetValue(() => GroupDealInfos);
            }
            set
            {
                SetValue(() => GroupDealInfos, value);
            }
        }

        /// <summary>
        /// 选中行成交信息
        /// </summary>
        public DealQryResponse DealInfo
        {
            get
            {
                return GetValue(() => DealInfo);
            }
            set
            {
                SetValue(() => DealInfo, value);
            }
        }

        /// <summary>
        /// 上次选中行的数据
        /// 保证每次刷新页面后都能正确选中上次选中行
        /// </summary>
        public DealQryResponse OldSelectDealInfo
        {
            get
            {
                return GetValue(() => OldSelectDealInfo);
            }
            set
            {
                SetValue(() => OldSelectDealInfo, value);
            }
        }

        /// <summary>
        /// Shared by the insert handler and the timer callback so that sourceList is not changed
        /// while it is being copied or cleared.
        /// </summary>
        readonly object locker = new object();

        public QueryStockDealBase()
        {
            DealInfos = new ObservableCollectionRange<DealQryResponse>();
            sourceList = new List<DealQryResponse>();

            // The handler stops the timer on entry and restarts it on exit, so one pass never
            // overlaps the next even when a pass takes longer than the one-second interval.
            var myTimer = new Timer(1000);
            myTimer.AutoReset = true;

            myTimer.Elapsed += (sender, e) =>
            {
                myTimer.Stop();

                lock (locker)
                {
                    if (sourceList.Count > 0)
                    {
                        // With IsGoToLatest on, the old selection is dropped so the first row gets
                        // selected instead of the previous one.
                        if (IsGoToLatest) DealInfo = null;
                        OldSelectDealInfo = DealInfo;
                        if (OldSelectDealInfo != null)
                        {
                            // Finds the same deal again in the current collection; the result is
                            // null if it is no longer there.
                            OldSelectDealInfo = DealInfos.FirstOrDefault(a =>
                            a.BusinessId == OldSelectDealInfo.BusinessId && a.EntrustNo == OldSelectDealInfo.EntrustNo && a.StockCode == OldSelectDealInfo.StockCode
                           );
                        }

                        // The buffered deals are appended to the displayed collection on the UI
                        // thread, and the first row becomes the selection when IsGoToLatest is on.
                        Execute.OnUIThread(() =>
                        {
                            DealInfos.AddRange(sourceList);
                            if (IsGoToLatest) DealInfo = DealInfos.FirstOrDefault();
                        });

                        if (IsGroup)
                        {
                            // Sums amount and balance for each group; price is their ratio.
                            // Example: amounts 100 and 200 with balances 1000 and 2100 give 300,
                            // 3100 and about 10.33. A zero total amount gives price 0 rather than
                            // a division by zero. StockName comes from the first deal in the
                            // group.
                            var ret = from d in DealInfos
                                      group d by new { d.ExchangeType, d.StockCode, d.EntrustBS, d.AccountCode } into g
                                      select new DealQryResponse
                                      {
                                          ExchangeType = g.Key.ExchangeType,
                                          StockCode = g.Key.StockCode,
                                          StockName = g.First().StockName,
                                          EntrustBS = g.Key.EntrustBS,
                                          AccountCode = g.Key.AccountCode,
                                          BusinessAmount = g.Sum(d => d.BusinessAmount),
                                          BusinessBalance = g.Sum(d => d.BusinessBalance),
                                          BusinessPrice = g.Sum(d => d.BusinessAmount) == 0 ? 0 : g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount)
                                      };

                            GroupDealInfos = ret.ToList();
                        }

                        // Cleared inside the lock, so deals inserted during this pass are not
                        // lost.
                        sourceList.Clear();
                    }
                }
                myTimer.Start();
            };

            myTimer.Start();

            SubscribeMessages();
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        private void SubscribeMessages()
        {
            // Only DealQryResponse deals for the current fund account that pass Filter are
            // buffered. Index 0 puts the newest deal first.
            SubscribeMessage<DealInfoInsertMessage>(a =>
            {
                lock (locker)
                {
                    sourceList.Insert(0, a.Deal as DealQryResponse);
                }
            }, a => a.FundAccount == SecuUser.FundAccount && a.Deal is DealQryResponse && Filter(a.Deal as DealQryResponse)
            );

            SubscribeMessage<DealInfoUpdateMessage>(a =>
            {
                // Only a deal return rebuilds the list; other update types leave it as it is.
                if (a.UpdateType == "DealReturn")
                {
                    UpdateCollection();
                }
            }, a => a.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread
            );

            /// 初始换数据后更新成交列表数据
            /// 解决登录后自动下单导致的下单与成交不匹配问题
            SubscribeMessage<InitDataMessage>(async a =>
            {
                // The shown list is emptied before the query. It is rebuilt only if the query
                // succeeds; on an error it stays empty.
                DealInfos = new ObservableCollectionRange<DealQryResponse>();
                var Result = await SecuUser.TradeData.QueryDealInfo();
                if (!Result.HasError)
                {
                    UpdateCollection();
                }
            }, null, ThreadOption.BackgroundThread
            );

            // Timing messages refresh the data only in grouped mode.
            SubscribeMessage<TimingUpdateMessage>(a =>
            {
                //分组界面如果已进入15点则定时刷新成交列表
                if (IsGroup)
                {
                    UpdateCollection();
                }

            }, a => a.FundAccount == SecuUser.FundAccount
            );
        }

        /// <summary>
        /// Reads the filtered deals from the trade data. In grouped mode it updates only
        /// GroupDealInfos and returns, leaving DealInfos and the selection untouched.
        /// </summary>
        void UpdateCollection()
        {
            var ret = SecuUser.TradeData.GetDealInfos(Filter);

            if (IsGroup)
            {
                var ret2 = from d in ret
                           group d by new { d.ExchangeType, d.StockCode, d.EntrustBS, d.AccountCode } into g
                           select new DealQryResponse
                           {
                               ExchangeType = g.Key.ExchangeType,
                               StockCode = g.Key.StockCode,
                               StockName = g.First().StockName,
                               EntrustBS = g.Key.EntrustBS,
                               AccountCode = g.Key.AccountCode,
                               BusinessAmount = g.Sum(d => d.BusinessAmount),
                               BusinessBalance = g.Sum(d => d.BusinessBalance),
                               BusinessPrice = g.Sum(d => d.BusinessAmount) == 0 ? 0 : g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount)
                           };
                GroupDealInfos = ret2.ToList();
                return;
            }

            if (IsGoToLatest) DealInfo = null;

            OldSelectDealInfo = DealInfo;//防止下单后无法选中之前选中行，DealInfo会丢失
            if (OldSelectDealInfo != null)
            {
                // Matching on the same three keys finds the new instance of the old row, because
                // DealInfos is replaced below.
                OldSelectDealInfo = ret.FirstOrDefault(a =>
                     a.BusinessId == OldSelectDealInfo.BusinessId && a.EntrustNo == OldSelectDealInfo.EntrustNo && a.StockCode == OldSelectDealInfo.StockCode
                    );
            }

            // A new collection replaces the old one instead of being edited in place.
            DealInfos = new ObservableCollectionRange<DealQryResponse>(ret);
            if (IsGoToLatest) DealInfo = DealInfos.FirstOrDefault();
        }

        /// <summary>
        /// The first query runs before the periodic re-query timer starts.
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
            StartReQueryTimer();
        }

        /// <summary>
        /// Runs only the query and does not change the lists itself. A failure is shown to the user
        /// in an error box.
        /// </summary>
        protected override async Task Refresh()
        {
            var Result = await SecuUser.TradeData.QueryDealInfo();
            if (Result.HasError)
            {
                MessageBox.Error(Result.ErrorInfo, "查询成交失败");
            }
        }

        /// <summary>
        /// Runs on a pool thread. IsIdle is false while the query is in progress, and errors are
        /// only logged, not shown.
        /// </summary>
        protected override void ReQuery()
        {
            Task.Run(async () =>
            {
                IsIdle = false;
                var Result = await SecuUser.TradeData.QueryDealInfo();
                if (Result.HasError)
                {
                    LogHelper.LogError(String.Format("自动刷新成交数据发生错误,{0}", Result.ErrorInfo));
                }
                IsIdle = true;
            }
            );
        }
    }
}
