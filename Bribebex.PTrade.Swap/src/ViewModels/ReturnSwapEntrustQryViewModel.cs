/*
 * Backs the return swap order query panel: it lists the user's swap orders, can limit the list to
 * cancellable orders or merge it by exchange, security, side and order type, and sends cancel
 * requests. Refresh and several event subscriptions all lead to RefreshView, which rebuilds
 * EntrustInfos from SwapUser.TradeData and, while IsGroup is set, also rebuilds GroupEntrustInfos.
 * The three withdraw commands pick orders from EntrustInfos, clear their check marks and pass them
 * to Submit. Submit sends one batch withdraw and reports the result with a sound and a message
 * box. _updateLock is taken wherever EntrustInfos is replaced or read to build a selection or a
 * grouping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Swap.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 收益互换委托查询
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReturnSwapEntrustQryViewModel", typeof(IPlugin))]
    // The return swap screen's report tab (ReturnSwapViewModel.InitialPanels): the orders reported.
    [Export("ReturnSwapReportQueryPanelViewModel", typeof(IPlugin))]
    public class ReturnSwapEntrustQryViewModel : QueryPlugin
    {
        #region Fields

        /// <summary>
        /// Its QueryData event runs RefreshView. ClosedSwapAccPositonInfo refreshes only when
        /// TakeTokenOnce returns true.
        /// </summary>
        private QueryTokenHelper _queryTokenHelper;
        /// <summary>
        /// Shared by RefreshView, GropuEntrustInfolist, CancelAll and CancelChecked, so
        /// EntrustInfos is not swapped while it is being filtered or grouped.
        /// </summary>
        private readonly object _updateLock;
        /// <summary>
        /// Holds the orders picked by the most recent CancelAll or CancelChecked. Each of those
        /// calls reassigns it before it is submitted.
        /// </summary>
        private List<SwapEntrustQryResponse> _entrustCheckedList;

        #endregion

        #region Properties
        /// <summary>
        /// 是否展示撤单按钮
        /// </summary>
        public bool WithdrawVisibility
        {
            // Set in OnOpened: false for the one node type tested there, and true otherwise,
            // including when SwapUser is null.
            get { return this.GetValue(() => WithdrawVisibility); }
            set { SetValue(() => WithdrawVisibility, value); }
        }

        /// <summary>
        /// 委托信息列表
        /// </summary>
        public ObservableCollection<SwapEntrustQryResponse> EntrustInfos
        {
            get { return this.GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 合并后的委托信息列表
        /// </summary>
        public List<SwapEntrustQryResponse> GroupEntrustInfos
        {
            get { return this.GetValue(() => GroupEntrustInfos); }
            set { SetValue(() => GroupEntrustInfos, value); }
        }

        /// <summary>
        /// 仅显示可撤委托记录
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return this.GetValue(() => OnlyShowCanCancel); }
            set
            {
                // Changing the filter rebuilds the whole list from trade data through RefreshView,
                // rather than filtering the rows already shown.
                SetValue(() => OnlyShowCanCancel, value, () =>
                {
                    RefreshView(value);
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value, () =>
                {
                    // Only cancellable rows follow the select-all value. Rows that cannot be
                    // cancelled keep whatever IsChecked they had.
                    foreach (var x in EntrustInfos)
                    {
                        if (x.CanCancel)
                        {
                            x.IsChecked = value;
                        }
                    }
                });
            }
        }
        
        /// <summary>
        /// 按品种、买卖、委托类别合并
        /// </summary>
        public bool IsGroup
        {
            get { return this.GetValue(() => IsGroup); }
            set
            {
                SetValue(() => IsGroup, value, () =>
                {
                    // Only switching grouping on recomputes the merged list. Switching it off
                    // leaves GroupEntrustInfos as it was last built.
                    if (value)
                    {
                        GropuEntrustInfolist();
                    }
                });
            }
        }

        #endregion


        #region Commands
        /// <summary>
        /// 全部撤单命令
        /// </summary>
        public AsyncCommand WithdrawAllCommand
        {
            // Each read of these properties creates a new command instance around the same
            // handler.
            get { return new AsyncCommand(CancelAll); }
        }

        /// <summary>
        /// 批量撤单命令
        /// </summary>
        public AsyncCommand WithdrawCheckedCommand
        {
            get { return new AsyncCommand(CancelChecked); }
        }

        /// <summary>
        /// 单笔撤单命令
        /// </summary>
        public AsyncCommand<SwapEntrustQryResponse> WithdrawEntrustCommand
        {
            get { return new AsyncCommand<SwapEntrustQryResponse>(CancelOne); }
        }
        #endregion

        #region Construct and Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ReturnSwapEntrustQryViewModel()
        {
            _updateLock = new Object();
            _entrustCheckedList = new List<SwapEntrustQryResponse>();

            EntrustInfos = new ObservableCollection<SwapEntrustQryResponse>();
            GroupEntrustInfos = new List<SwapEntrustQryResponse>();

            _queryTokenHelper = new QueryTokenHelper();
            // Whenever the token helper raises a query, the list is rebuilt with the current
            // cancellable-only setting.
            _queryTokenHelper.QueryData += () => RefreshView(OnlyShowCanCancel);
        }

        #endregion

        #region EventHandle & Override

        /// <summary>
        /// 打开事件
        /// </summary>
        public override async void OnOpened()
        {
            // This node type hides the withdraw buttons. RegisterMessages also skips the
            // order-update subscriptions for the same node type.
            if (SwapUser?.SwapNodeType==SwapNodeType.柳州银河)
            {
                WithdrawVisibility = false;
            }
            else
            {
                WithdrawVisibility = true;
            }

            await OnRefresh();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            // Without a user there is nothing to query, so the panel is left unchanged.
            if (SwapUser == null) return;

            // The list shown afterwards comes from RefreshView reading
            // SwapUser.TradeData.GetEntrustInfos, not from this reply object.
            var reply = await SwapUser.TradeData.QueryEntrustInfo();
            if (reply.HasError)
            {
                MessageBox.Error($"查询委托信息出错：{reply.ErrorInfo}", "出错");
            }
            else
            {
                // The view is refreshed only when the reply's runtime type is
                // Reply<SwapEntrustQryResponse>. Otherwise a successful reply changes nothing.
                if (reply is Reply<SwapEntrustQryResponse>)
                {
                    RefreshView(OnlyShowCanCancel);
                }
            }
        }

        /// <summary>
        /// 消息订阅
        /// </summary>
        protected override void RegisterMessages()
        {
            // Contract change messages arrive on the UI thread. They are throttled by the token
            // helper before triggering a refresh.
            EventAggregator.GetEvent<PubSubEvent<ContractChangeMessage>>()
                .Subscribe(ClosedSwapAccPositonInfo, message => true, ThreadOption.UIThread);

            if (SwapUser?.SwapNodeType != SwapNodeType.柳州银河)
            {
                // Order updates are accepted only when their fund account and asset property match
                // the current user. Swap-type notifications also cause a refresh.
                EventAggregator.GetEvent<PubSubEvent<SwapEntrustUpdateMessage>>().Subscribe(OnEntrustInfoUpdated, message => message.EntrustInfo.FundAccount == SwapUser.FundAccount && message.AssetProp == SwapUser.AssetProp);
                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Subscribe(
                    msg => { RefreshView(OnlyShowCanCancel); },
                    msg => msg.NotificationType == NotificationType.Swap);
            }
        }

        #endregion


        #region Methods

        private async Task CancelAll()
        {
            // A confirmation is asked for only when the cancel-confirm setting is on. Answering
            // anything other than Yes aborts.
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM))
            {
                if (MessageBox.Confirm("确允撤全部的委托单吗?", "询问") !=
                    MessageBoxResult.Yes) return;
            }

            lock (_updateLock)
            {
                // Takes every cancellable row whether or not it is checked. Clearing IsChecked
                // first means the rows do not stay selected after the request.
                _entrustCheckedList = EntrustInfos.Where(x => x.CanCancel).ToList();
                _entrustCheckedList.ForEach(x => x.IsChecked = false);
            }

            await Submit(_entrustCheckedList);
        }

        private async Task CancelChecked()
        {
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM))
            {
                if (MessageBox.Confirm("确允撤全部的委托单吗?", "询问") !=
                    MessageBoxResult.Yes) return;
            }

            lock (_updateLock)
            {
                // Only rows that are both checked and cancellable are sent. With none checked,
                // Submit shows the "select an order" message instead.
                _entrustCheckedList = EntrustInfos.Where(x => x.CanCancel && x.IsChecked).ToList();
                _entrustCheckedList.ForEach(x => x.IsChecked = false);
            }

            await Submit(_entrustCheckedList);
        }

        //单笔撤单
        private async Task CancelOne(SwapEntrustQryResponse entrustInfo)
        {
            // A null or non-cancellable order is ignored silently, before any confirmation is
            // shown.
            if (entrustInfo == null) return;
            if (!entrustInfo.CanCancel) return;

            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM))
            {
                if (MessageBox.Confirm($"确认要撤单【{entrustInfo.OrderId}】吗？", "询问") !=
                    MessageBoxResult.Yes) return;
            }

            entrustInfo.IsChecked = false;
            var list = new List<SwapEntrustQryResponse>();
            list.Add(entrustInfo);
            await Submit(list);
        }

        private async Task Submit(List<SwapEntrustQryResponse> filteredEntrustInfos)
        {
            // An empty selection sends no request. It only shows an info prompt.
            if (filteredEntrustInfos.Count <= 0)
            {
                MessageBox.Info("请选择需要撤销的委托","提示");
                return;
            }

            // Every selected order is mapped through WithdrawRequest, and all of them go out in a
            // single batch call.
            var reply =
                await this.SwapUser.BatchWithdraw(filteredEntrustInfos.Select(WithdrawRequest).ToList());
            if (reply.HasError)
            {
                // The fail or success sound plays regardless of the IS_ENTRUST_SUCCESS setting.
                // That setting only controls the success message box.
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, "出错");
            }
            else
            {
                SettingService.LoadEntrustSuccessSound(true);
                if (SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS))
                {
                    // With exactly one success, the message shows the first response's order id
                    // via GetEntrustNoView. Otherwise it shows the success count, for example 3
                    // orders.
                    if (reply.Response.SuccessNum == 1)
                    {
                        MessageBox.Success($"发送撤单委托:{GetEntrustNoView(reply.Response.Responses[0].OrderId)}成功!","提示");
                    }
                    else
                    {
                        MessageBox.Success($"发送成功批量撤单委托{reply.Response.SuccessNum}笔", "提示");
                    }
                }

            }

        }

        private int Withdraw(SwapSecuWithdrawRequest c, int e)
        {
            // Casts SwapUser.Api to SwapApi, so an Api of any other type throws
            // InvalidCastException.
            return ((SwapApi)this.SwapUser.Api).SwapSecuWithdrawAsync(c, e);
        }

        private void ClosedSwapAccPositonInfo(ContractChangeMessage message)
        {
            if (_queryTokenHelper.TakeTokenOnce())
            {
                RefreshView(OnlyShowCanCancel);
            }
        }

        private void OnEntrustInfoUpdated(SwapEntrustUpdateMessage message)
        {
            RefreshView(OnlyShowCanCancel);
        }

        private SwapSecuWithdrawRequest WithdrawRequest(SwapEntrustQryResponse x)
        {
            // Only contract id, order id, side and order type are copied from the order. The
            // account context comes from SwapUser passed to the constructor.
            return new SwapSecuWithdrawRequest(SwapUser)
            {
                ContractId = x.ContractId,
                OrderId = x.OrderId,
                OrderSide = x.OrderSide,
                OrderType = x.OrderType
            };
        }


        #endregion

        //方法：委托刷新函数
        private void RefreshView(bool onlyShowCanCancel)
        {
            // Reads the orders for the currently selected ContractInfo. FindAll below then narrows
            // that list.
            var datas = SwapUser.TradeData.GetEntrustInfos(SwapUser.TradeData.ContractInfo);

            // 只看可撤的委托单
            if (onlyShowCanCancel)
            {
                datas =datas.FindAll(e => e.CanCancel);
            }
            

            //记录表格赋值
            lock (_updateLock)
            {
                // Assigning a new collection, rather than editing the old one, raises the property
                // change so bound views pick up the new instance.
                EntrustInfos = new ObservableCollection<SwapEntrustQryResponse>(datas);
            }

            // The merged view is rebuilt on every refresh, but only while grouping is on.
            if (IsGroup)
            {
                GropuEntrustInfolist();
            }
        }

        private void GropuEntrustInfolist()
        {
            lock (_updateLock)
            {
                // Orders sharing exchange, security, side and type collapse into one row with an
                // amount-weighted price. For example, 100 at 10 and 300 at 12 give amount 400 and
                // price (1000+3600)/400 = 11.5. Business amounts are summed, and other fields keep
                // their defaults.
                var result = this.EntrustInfos.GroupBy(e => new { e.ExchangeType,e.SecurityCode,e.OrderSide,e.OrderType }).Select(g => new SwapEntrustQryResponse()
                {
                    SecurityCode = g.Key.SecurityCode,
                    ExchangeType = g.Key.ExchangeType,
                    OrderSide = g.Key.OrderSide,
                    OrderType = g.Key.OrderType,

                    EntrustPrice = g.Sum(e => e.EntrustPrice * e.EntrustAmount) / g.Sum(e => e.EntrustAmount),
                    EntrustAmount = g.Sum(e => e.EntrustAmount),
                    BusinessAmount = g.Sum(e => e.BusinessAmount),
                });
                // The grouping is materialized inside the lock so it reads a single EntrustInfos
                // instance.
                this.GroupEntrustInfos = result.ToList();
            }
        }
    }
}
