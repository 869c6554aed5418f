/*
 * Builds the current day's deal list for the user's fund account and lets a row selection drive
 * the quote views. The constructor subscribes to deal-update, init-data and timing messages, and
 * each of them ends in Update. Update reads the cached deals and positions from
 * SecuUser.TradeData, merges fills into one row per instrument and side, copies position figures
 * onto each row, then replaces GroupDealInfos. The two row commands resolve a row's stock code to
 * a quote snapshot and publish a message tagged with GroupId.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using QUABERIX.Adapter.Quote;
    using QUABERIX.Common.Models;
    using QUABERIX.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using System.ComponentModel.Composition;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    /// <summary>
    /// 当日成交查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXStockDealViewModel", typeof(IPlugin))]
    public class ZALBELIXStockDealViewModel : QueryPlugin, IQueryDealPlugin
    {
        #region Property

        /// <summary>
        /// 当日成交
        /// </summary>
        public List<DealPositionInfo> GroupDealInfos
        {
            // GroupDealInfos is only ever replaced as a whole list by Update, never changed item
            // by item.
            get { return GetValue<List<DealPositionInfo>>(() => GroupDealInfos); }
            set { SetValue(() => GroupDealInfos, value); }
        }

        /// <summary>
        /// 单击行命令
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                // Each read of this property builds a new command instance.
                return new DelegateCommand<DealPositionInfo>(item =>
                 {
                     if (item == null)
                     {
                         return;
                     }

                     var exchangeType = "";
                     if (item.ExchangeType == GlobalDataHelper.ExchangeTypeSh)
                     {
                         exchangeType = item.ExchangeType;
                     }
                     else if (item.ExchangeType == GlobalDataHelper.ExchangeTypeSz)
                     {
                         exchangeType = item.ExchangeType;
                     }

                     // If the exchange type is neither the Shanghai nor the Shenzhen value, the
                     // lookup gets a one-item list holding the empty string. Otherwise it gets the
                     // market codes converted from the exchange type.
                     var exchanges = exchangeType == "" ? new List<string> { exchangeType } : exchangeType.ExchangeTypeToMarketCodes();
                     // Only the first snapshot that GetKeyboradWizard returns is used, so the
                     // market choice above decides which instrument a shared code resolves to.
                     var snapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(item.StockCode, 20, exchanges).FirstOrDefault();
                     if (snapshot == null)
                     {
                         Bribebex.WPF.Core.MessageBox.Error("无法获取代码为“" + item.StockCode + "”证券行情，请检查！", "提示");
                         return;
                     }
                     // IsOnlyRefreshMarket is set, unlike the double-click message, which carries
                     // a fixed EntrustBS instead.
                     var message = new H5QuoteCodeMessage { QuoteCode = new QuoteCode(snapshot.ProdCode, snapshot.MarketCode), IsOnlyRefreshMarket = true };
                     message.GroupId = GroupId;
                     EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
                 });
            }
        }

        /// <summary>
        /// 双击行命令
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                // Resolves the code to a snapshot the same way as the single-click command, but
                // publishes a PositionDoubleClickMessage.
                return new DelegateCommand<DealPositionInfo>(item =>
                 {
                     if (item == null)
                     {
                         return;
                     }

                     var exchangeType = "";
                     if (item.ExchangeType == GlobalDataHelper.ExchangeTypeSh)
                     {
                         exchangeType = item.ExchangeType;
                     }
                     else if (item.ExchangeType == GlobalDataHelper.ExchangeTypeSz)
                     {
                         exchangeType = item.ExchangeType;
                     }

                     var exchanges = exchangeType == "" ? new List<string> { exchangeType } : exchangeType.ExchangeTypeToMarketCodes();
                     var snapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(item.StockCode, 20, exchanges).FirstOrDefault();
                     if (snapshot == null)
                     {
                         Bribebex.WPF.Core.MessageBox.Error("无法获取代码为“" + item.StockCode + "”证券行情，请检查！", "提示");
                         return;
                     }
                     // EntrustBS is fixed at '1' whatever side the clicked row has.
                     var message = new PositionDoubleClickMessage { QuoteCode = new QuoteCode(snapshot.ProdCode, snapshot.MarketCode), EntrustBS = '1' };
                     message.GroupId = GroupId;
                     EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(message);
                 });
            }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXStockDealViewModel()
        {
            ShowRefresh = true;
            // Subscriptions are made here, so messages are handled even before OnOpened runs.
            RegisterEvent();
        }

        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected override async System.Threading.Tasks.Task Refresh()
        {
            // The reply is only checked for an error here; GroupDealInfos is rebuilt later, when
            // one of the subscribed messages runs Update.
            var reply = await SecuUser.TradeData.QueryDealInfo();
            if (reply.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "提示");
            }
        }

        #region event
        /// <summary>
        /// 事件注册
        /// </summary>
        void RegisterEvent()
        {
            EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>().Subscribe(a =>
            {
                // Only "Full" updates for this fund account rebuild the list, handled on the UI
                // thread.
                if (a.UpdateType == "Full")
                {
                    Update();
                }
            }, a => a.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async a =>
            {
                // Deals and then positions are queried in turn. The list is rebuilt only if both
                // succeed, and no fund-account filter is applied to this message.
                var dealResponse = await SecuUser.TradeData.QueryDealInfo();
                var positionResponse = await SecuUser.TradeData.QueryPositionInfo();
                if (!dealResponse.HasError && !positionResponse.HasError)
                {
                    Update();
                }
            }, null, ThreadOption.UIThread);

            // Timing updates pass only the fund-account filter, with no thread option given.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(a => Update(), a => a.FundAccount == SecuUser.FundAccount);
        }

        void Update()
        {
            try
            {
                var positions = SecuUser.TradeData.GetPositionInfos(Filter);
                // Fills share a row when exchange type, stock code, EntrustBS and AccountCode all
                // match. BusinessPrice is the average price: for example, 100 at balance 1000 plus
                // 300 at balance 3300 gives amount 400, balance 4300 and price 10.75. A zero total
                // amount gives a price of 0 instead of dividing by zero.
                var dealInfos = SecuUser.TradeData.GetDealInfos(Filter).GroupBy(d => new { d.ExchangeType, d.StockCode, d.EntrustBS, d.AccountCode }).Select(g => new DealPositionInfo
                {
                    BusinessTime = g.FirstOrDefault().BusinessTime,
                    ExchangeType = g.Key.ExchangeType,
                    StockCode = g.Key.StockCode,
                    StockName = g.First().StockName,
                    EntrustBS = g.Key.EntrustBS,
                    BusinessAmount = g.Sum(d => d.BusinessAmount),
                    BusinessBalance = g.Sum(d => d.BusinessBalance),
                    BusinessPrice = g.Sum(d => d.BusinessAmount) == 0 ? 0 : g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount),
                }).ToList();

                foreach (var info in dealInfos)
                {
                    // The position is matched on stock code alone, taking the first match. Rows
                    // with no position keep their position fields at their defaults.
                    var ps = positions.FirstOrDefault(s => s.StockCode == info.StockCode);
                    if (ps != null)
                    {
                        info.EnableAmount = ps.EnableAmount;
                        info.LastPrice = ps.LastPrice;
                        info.AssetPrice = ps.AssetPrice;
                        info.CostBalance = ps.CostBalance;
                        info.IncomeBalance = ps.IncomeBalance;
                        info.ProfitRatio = ps.ProfitRatio;
                        info.MarketValue = ps.MarketValue;
                        info.CostPrice = ps.CostPrice;
                    }
                }
                this.GroupDealInfos = dealInfos;
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and GroupDealInfos keeps its previous list.
                LogHelper.LogException(ex);
            }
        }
        #endregion
    }
}
