/*
 * Lists bond trade entrust orders for the current securities user and lets the user withdraw a
 * selected order or re-submit a pledge order. On opening, it builds the entrust property choices
 * from GroupId, subscribes to refresh messages for the same group, and runs a refresh. Refresh
 * queries the company service with the selected property's key and stores the result in a private
 * list. FilterEntrustInfos then copies either all entries or only the cancellable ones into the
 * bound collection and selects the first. Both commands confirm with the user, call the trade API,
 * report the reply and refresh on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 国债委托插件
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryBondTradeEntrustViewModel", typeof (IPlugin))]
    public class QueryBondTradeEntrustViewModel : QueryPlugin
    {
        /// <summary>
        ///     查询到的债券委托信息
        /// </summary>
        private List<BondTradeEntrustQryResponse> BondEntrustInfos;

        #region 属性
        /// <summary>
        ///     委托属性集合
        /// </summary>
        public ObservableCollection<EntrustPropInfo> EntrustPropTypeInfos
        {
            get { return GetValue(() => EntrustPropTypeInfos); }
            set { SetValue(() => EntrustPropTypeInfos, value); }
        }

        /// <summary>
        ///     委托属性选中项
        /// </summary>
        public EntrustPropInfo EntrustPropTypeInfo
        {
            get { return GetValue(() => EntrustPropTypeInfo); }
            set
            {
                // The callback handed to SetValue re-runs the query, so picking another entrust
                // property reloads the orders from the server with that property's key.
                SetValue(() => EntrustPropTypeInfo, value, () => { EnquireEntrustOrders(); });
            }
        }

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Toggling this only re-filters the last queried list in BondEntrustInfos without a
            // new server call, so a Refresh must already have filled that list.
            set { SetValue(() => OnlyShowCanCancel, value, () => { FilterEntrustInfos(); }); }
        }

        /// <summary>
        ///  委托信息集合
        /// </summary>
        public ObservableCollection<BondTradeEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        ///  委托信息当前选中项
        /// </summary>
        public BondTradeEntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        ///     构造函数
        /// </summary>
        public QueryBondTradeEntrustViewModel()
        {
        }
        #endregion

        #region 方法

        /// <summary>
        ///     视图显示时调用方法
        /// </summary>
        public override async void OnOpened()
        {
            // The order matters: Refresh reads EntrustPropTypeInfo.EntrustPropKey, so the property
            // list and its selection must exist before the first refresh runs.
            InitEntrustPropTypeInfos();
            RegisterEvent();
            await OnRefresh();
        }

        /// <summary>
        ///     刷新当前界面逻辑
        /// </summary>
        protected override async Task Refresh()
        {
            // An empty list replaces the earlier results before the await, so if the query throws,
            // the old entries are no longer held here.
            BondEntrustInfos = new List<BondTradeEntrustQryResponse>();
            // The selected property's key chooses which kind of bond entrust orders the company
            // service returns for SecuUser.
            BondEntrustInfos = await CompanyService.Instance.GetCompany(SecuUser).GetBondTradeEntrustInfos(EntrustPropTypeInfo.EntrustPropKey);
            FilterEntrustInfos();
            return;
        }

        /// <summary>
        ///     订阅行情刷新消息
        /// </summary>
        private void RegisterEvent()
        {
            // The filter passes only messages whose GroupId equals this plugin's GroupId, so
            // refresh messages for other menu groups do not reload this view.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(async msg =>
            {
                await OnRefresh();
            },
            s => s.GroupId == GroupId);
        }
      
        /// <summary>
        ///     撤单委托
        /// </summary>
        public AsyncCommand WithdrawEntrustCommand
        {
            get
            {
                // The getter builds a new AsyncCommand on every read, and each one reads
                // EntrustInfo when it runs rather than when it was created.
                return new AsyncCommand(async () =>
                {
                    // The && short-circuits, so the confirmation dialog appears only when an order
                    // is selected, and nothing happens if the user declines.
                    if (EntrustInfo != null &&
                        MessageBox.Confirm(string.Format(Messages.TradeWithdrawEntrustConfirm, GetEntrustNoView(EntrustInfo.EntrustNo)), Messages.Tips) == MessageBoxResult.Yes)
                    {
                        // The withdrawal names the order by its exchange type, entrust number and
                        // prefix from the selected row, and TradeMenuId is sent as the entrust
                        // source.
                        var request = new BondTradeWithdrawEnterRequest(SecuUser) { ExchangeType = EntrustInfo.ExchangeType, EntrustNo = EntrustInfo.EntrustNo, EntrustNoPrefix = EntrustInfo.EntrustNoPrefix, PtEntrustSrc = TradeMenuId };
                        var reply = await EnterBondTradeWithdrawEntrustOrder(request);
                        // On error the message is shown and the method returns without refreshing,
                        // so the list keeps showing the order as it was.
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, Messages.Fail);
                            return;
                        }

                        // The success message shows the entrust number from the reply, not the one
                        // from the selected order.
                        MessageBox.Success(string.Format(Messages.TradeWithdrawCommitSuccess, GetEntrustNoView(reply.Response.EntrustNo)), Messages.Succeed);
                        await OnRefresh();
                    }
                    return;
                });
            }
        }

        /// <summary>
        ///     质押委托重申
        /// </summary>
        public AsyncCommand AskEntrustCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (EntrustInfo != null &&
                        MessageBox.Confirm(string.Format(Messages.TradeBondEntrustEntrustAskAgainConfirm, GetEntrustNoView(EntrustInfo.EntrustNo)), Messages.ProposePledged) == MessageBoxResult.Yes)
                    {
                        // The re-submission links back to the original order through its entrust
                        // number, init date, stock code and bid id.
                        var request = new BondBidAskEntrustRequest(SecuUser) { OrigEntrustNo = EntrustInfo.EntrustNo, JoinInitDate = EntrustInfo.InitDate, StockCode = EntrustInfo.StockCode, BidId = EntrustInfo.BidId, PtEntrustSrc = TradeMenuId };
                        var reply = await BondBidAskEntrustInfo(request);
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, Messages.Fail);
                            return;
                        }

                        MessageBox.Success(string.Format(Messages.TradeBondEntrustAskAgainEntrustsuccesfulConfirm, GetEntrustNoView(reply.Response.EntrustNo)), Messages.Succeed);
                        await OnRefresh();
                    }
                    return;
                });
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        ///     根据菜单类型赋予不同的委托属性
        /// </summary>
        private void InitEntrustPropTypeInfos()
        {
            var entrustPropTypeInfoList = new List<EntrustPropInfo>();
            // Key and display value are the same message string, and the key is what Refresh
            // passes to the query.
            var gzwt = new EntrustPropInfo { EntrustPropKey = Messages.TradeGZWT, EntrustPropValue = Messages.TradeGZWT };// 国债委托
            var mcrzqywt = new EntrustPropInfo { EntrustPropKey = Messages.TradeMCRZQYWT, EntrustPropValue = Messages.TradeMCRZQYWT };// 卖出融资券一委托
            var mrhcrzqywt = new EntrustPropInfo { EntrustPropKey = Messages.TradeMRHCRZQYWT, EntrustPropValue = Messages.TradeMRHCRZQYWT };//买入换出融资券一委托            
            var mrcdqywt = new EntrustPropInfo { EntrustPropKey = Messages.TradeMRCDQYWT, EntrustPropValue = Messages.TradeMRCDQYWT }; // 买入出导券一委托
            var mccdqywt = new EntrustPropInfo { EntrustPropKey = Messages.TradeMCCDQYWT, EntrustPropValue = Messages.TradeMCCDQYWT };//卖出出导券一委托
            var phhgccdqywt = new EntrustPropInfo { EntrustPropKey = Messages.TradePHHGCCDQYWT, EntrustPropValue = Messages.TradePHHGCCDQYWT };//普惠回购（出导券一）

            // Each menu group gets its own set of entrust properties, and the first one added
            // becomes the default selection.
            switch (GroupId)
            {
                case 177:   // 国债交易
                    entrustPropTypeInfoList.Add(gzwt);
                    break;
                case 178:   //质押式回购
                    entrustPropTypeInfoList.Add(mrhcrzqywt);
                    entrustPropTypeInfoList.Add(mcrzqywt);
                    break;
                // Groups 187 and 188 get the same three properties.
                case 187:
                    entrustPropTypeInfoList.Add(mrcdqywt);
                    entrustPropTypeInfoList.Add(mccdqywt);
                    entrustPropTypeInfoList.Add(phhgccdqywt);
                    break;
                case 188:   //分级资产质押交易
                    entrustPropTypeInfoList.Add(mrcdqywt);
                    entrustPropTypeInfoList.Add(mccdqywt);
                    entrustPropTypeInfoList.Add(phhgccdqywt);
                    break;
            }

            EntrustPropTypeInfos = new ObservableCollection<EntrustPropInfo>(entrustPropTypeInfoList);
            // Indexing item 0 requires GroupId to match one of the cases above so that the list
            // has at least one entry. This assignment also goes through the setter, which starts a
            // query.
            EntrustPropTypeInfo = EntrustPropTypeInfos[0];

            return;
        }

        /// <summary>
        ///     展示委托属性信息
        /// </summary>
        public class EntrustPropInfo
        {
            /// <summary>
            ///     委托属性关键字
            /// </summary>
            public string EntrustPropKey { get; set; }

            /// <summary>
            ///     委托属性值
            /// </summary>
            public string EntrustPropValue { get; set; }
        }
        /// <summary>
        ///     查询当前委托信息
        /// </summary>
        private async void EnquireEntrustOrders()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 过滤委托
        /// </summary>
        void FilterEntrustInfos()
        {
            if (OnlyShowCanCancel)
            {
                // Keeps only the entries whose CanCancel flag is set.
                var canCancelBondEntrustInfos = BondEntrustInfos.FindAll(e => e.CanCancel);
                EntrustInfos = new ObservableCollection<BondTradeEntrustQryResponse>(canCancelBondEntrustInfos);
            }
            else
            {
                EntrustInfos = new ObservableCollection<BondTradeEntrustQryResponse>(BondEntrustInfos);
            }

            // When the filtered list is empty, EntrustInfo keeps its previous value.
            if (EntrustInfos.Count > 0)
            {
                EntrustInfo = EntrustInfos[0];
            }
        }

        /// <summary>
        ///     请求撤单
        /// </summary>
        /// <param name="request">撤单请求类</param>
        /// <returns>成功和失败消息</returns>
        async Task<Reply<BondTradeWithdrawEnterResponse>> EnterBondTradeWithdrawEntrustOrder(BondTradeWithdrawEnterRequest request)
        {
            // Passes the request straight to the user's trade API and returns its reply, which the
            // command checks for HasError.
            return await SecuUser.Api.BondTradeWithdrawEnter(request);
        }

        /// <summary>
        ///     债券委托再申请
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<BondBidAskEntrustResponse>> BondBidAskEntrustInfo(BondBidAskEntrustRequest request)
        {
            return await SecuUser.Api.BondBidAskEntrust(request);
        }
        #endregion
    }

}
