/*
 * Loads deal records for the selected fund account, keeps only those whose exchange type is Hong
 * Kong or HK option, and can also build a merged list per stock and direction. Every trigger (the
 * query command, an external account parameter, opening, timing messages and init messages) ends
 * in OnRefresh. Refresh queries the trade data and, only on success, FilterOutDealInfos replaces
 * DealInfos and then GroupDeal rebuilds GroupDealInfos when IsGroup is set. Both steps take
 * dealLocker around their work on DealInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so each view has its own lock,
    /// lists and subscriptions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulQueryHKDealViewModel", typeof(IPlugin))]
    public class MulQueryHKDealViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        /// <summary>
        /// Guards replacing DealInfos and the selection, and reading DealInfos to build the grouped
        /// list.
        /// </summary>
        protected readonly object dealLocker;

        #region Property

        /// <summary>
        /// 是否成交合并
        /// </summary>
        public bool IsGroup
        {
            get { return GetValue(() => IsGroup); }
            set
            {
                SetValue(() => IsGroup, value, () =>
                {
                    // Only switching grouping on rebuilds the merged list; switching it off leaves
                    // GroupDealInfos as last built.
                    if (value)
                    {
                        GroupDeal();
                    }
                });
            }
        }

        /// <summary>
        /// Replaced as a whole on each GroupDeal call, never edited in place.
        /// </summary>
        public List<DealQryResponse> GroupDealInfos
        {
            get { return GetValue(() => GroupDealInfos); }
            set { SetValue(() => GroupDealInfos, value); }
        }

        public ObservableCollection<DealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// 成交列表
        /// </summary>
        public DealQryResponse DealInfo
        {
            get { return GetValue(() => DealInfo); }
            set { SetValue(() => DealInfo, value); }
        }
        #endregion

        public MulQueryHKDealViewModel()
        {
            this.dealLocker = new object();
            this.DealInfos = new ObservableCollection<DealQryResponse>();
            this.GroupDealInfos = new List<DealQryResponse>();
            // Keeps only deals whose exchange type is Hong Kong or HK option; FilterOutDealInfos
            // applies it to the trade data.
            this.Filter = (o) =>
            {
                var trade = o as DealQryResponse;
                return trade.ExchangeType == Constants.ExchangeType.Hongkong ||
                       trade.ExchangeType == Constants.ExchangeType.HKOption;
            };
        }

        /// <summary>
        /// 查询Command
        /// </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // A new command instance is returned on every read of the property.
                return new AsyncCommand(async () =>
                {
                    await OnRefresh();
                });
            }
        }

        #region Methods
        protected override void InitAccountInfo()
        {
            base.InitAccountInfo();
        }

        /// <summary>
        /// 外部参数设置
        /// </summary>
        /// <param name="param"></param>
        public override async void UpdateParam(object param)
        {
            var fundaccount = param.ToString();
            // The parameter's string form is matched against Account; with no match
            // CurrAccountInfo becomes null and Refresh returns without querying.
            CurrAccountInfo = AccountInfos.Where(e => e.Account == fundaccount).FirstOrDefault();

            await OnRefresh();
        }

        //初始化
        public override async void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();
            // The predicate is checked when each message arrives, so only timing updates for the
            // account selected at that moment trigger a refresh.
            SubscribeMessage<TimingUpdateMessage>(OnRestoreQueryTiming, m => m.FundAccount == CurrAccountInfo?.SecuUser.FundAccount, ThreadOption.UIThread);
            SubscribeMessage<InitDataMessage>(OnTradeInit, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// 查询
        /// </summary>
        protected override async Task Refresh()
        {
            if (CurrAccountInfo == null) return;

            this.IsIdle = false;
            //数据获取查询
            var response = await CurrAccountInfo.SecuUser.TradeData.QueryDealInfo();
            if (response.HasError)
            {
                // On error the existing DealInfos and grouped list are kept unchanged.
                MessageBox.Error(response.ErrorInfo, "成交查询失败");
            }
            else
            {
                FilterOutDealInfos();
            }
            this.IsIdle = true;
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void FilterOutDealInfos()
        {
            var list = CurrAccountInfo.SecuUser.TradeData.GetDealInfos(s => Filter(s) );
            lock (dealLocker)
            {
                // Assigning a new collection rather than editing the old one raises a property
                // change for the whole list.
                this.DealInfos = new ObservableCollection<DealQryResponse>(list);
                //跳转到最新的一个
                if (IsGoToLatest)
                {
                    // Selects the first deal, or null when the filtered list is empty.
                    this.DealInfo = this.DealInfos.FirstOrDefault();
                }
            }

            // Called after leaving the lock, since GroupDeal takes the same lock itself.
            if (IsGroup) GroupDeal();
        }
        private void GroupDeal()
        {
            lock (dealLocker)
            {
                // Works on a copy of DealInfos; StockName comes from the first deal in each group.
                var result = from d in this.DealInfos.ToList()
                             group d by new { d.ExchangeType, d.StockCode, d.EntrustBS, d.AccountCode, d.FundAccount } into g
                             select new DealQryResponse()
                             {
                                 FundAccount = g.Key.FundAccount,
                                 ExchangeType = g.Key.ExchangeType,
                                 StockCode = g.Key.StockCode,
                                 StockName = g.First().StockName,
                                 EntrustBS = g.Key.EntrustBS,
                                 AccountCode = g.Key.AccountCode,
                                 BusinessAmount = g.Sum(d => d.BusinessAmount),
                                 BusinessBalance = g.Sum(d => d.BusinessBalance),
                                 BusinessPrice = g.Sum(d => d.BusinessAmount) != 0 ? g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount) : 0
                             };

                this.GroupDealInfos = result.ToList();
            }
        }

        private async void OnRestoreQueryTiming(TimingUpdateMessage msg)
        {
            // Timing updates reuse the same refresh path as a manual query.
            await OnRefresh();
        }

        private async void OnTradeInit(InitDataMessage msg)
        {
            await OnRefresh();
        }
        #endregion
    }
}
