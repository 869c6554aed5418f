/*
 * Backs a futures order panel that lists the user's orders, can narrow them to cancelable ones,
 * and withdraws them one at a time, all checked ones or all cancelable ones. When the panel opens,
 * Initialize sets the default flags and Subscribe registers event-aggregator handlers; update and
 * init messages are handled on background threads. Every rebuild of the displayed list goes
 * through FilterEntrustInfos, which reads FutuUser.TradeData.EntrustInfos under TradeData's
 * EntrustLocker. Withdraw commands and shortcut keys ask for confirmation, build a list and pass
 * it to WithdrawEntrustInfo, which sends one request per order in turn and reports the counts.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using QUABERIX.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 期货查委托平台控件视图模型
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryFutuEntrustViewModel", typeof(IPlugin))]
    [NeedUserAttribute(UserType = UserType.Futu)]
    public class QueryFutuEntrustViewModel : QueryPlugin
    {
        protected readonly object entrustLocker;
        /// <summary>
        /// Holds the product code from the last quote-code message addressed to this panel's group,
        /// or an empty string when that message carries no quote code.
        /// </summary>
        private string lastQuoteCode;

        /// <summary>
        /// 是否选择了全部
        /// </summary>
        public bool IsSelectedAll
        {
            get
            {
                return GetValue(() => IsSelectedAll);
            }
            set
            {
                // The change callback sets IsChecked only on cancelable entries of the currently
                // displayed list, so non-cancelable rows keep whatever check state they had.
                SetValue(() => IsSelectedAll, value,
                    () =>
                    {
                        foreach (FutuQryEntrustResponse entrust in EntrustInfos)
                        {
                            if (entrust.CanCancel)
                            {
                                entrust.IsChecked = value;
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 是否仅显示可撤委托
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get
            {
                return GetValue(() => OnlyShowCanCancel);
            }
            set
            {
                // The change callback rebuilds the displayed list, so switching this flag
                // immediately swaps between the filtered copy and the full source collection.
                SetValue(() => OnlyShowCanCancel, value,
                    () =>
                    {
                        FilterEntrustInfos(value);
                    });
            }
        }

        /// <summary>
        /// 委托列表
        /// </summary>
        public ObservableCollection<FutuQryEntrustResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 选中的委托
        /// </summary>
        public FutuQryEntrustResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

        /// <summary>
        /// 全部撤单
        /// </summary>
        public DelegateCommand WithdrawAllCommand
        {
            get
            {
                // A new command instance is created on every read of the property.
                return new DelegateCommand(OnWithdrawAll);
            }
        }

        /// <summary>
        /// 撤单选中
        /// </summary>
        public DelegateCommand WithdrawCheckedCommand
        {
            get
            {
                return new DelegateCommand(OnWithdrawChecked);
            }
        }

        public DelegateCommand<FutuQryEntrustResponse> WithdrawEntrustCommand
        {
            get
            {
                return new DelegateCommand<FutuQryEntrustResponse>(OnWithdraw);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryFutuEntrustViewModel()
        {
            entrustLocker = new Object();
        }

        /// <summary>
        /// Opened
        /// </summary>
        public override void OnOpened()
        {
            Initialize();
            Subscribe();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            //重新查询
            var reply = await FutuUser.TradeData.QueryEntrustInfo();
            // On error the displayed list is left untouched; on success it is rebuilt from the
            // freshly queried TradeData using the current filter flag.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "Error");
                return;
            }

            //重新赋值
            FilterEntrustInfos(OnlyShowCanCancel);
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        protected void Subscribe()
        {
            // Quote, order-update, init and shortcut handlers are registered here, so calling
            // Subscribe twice would register every handler twice.
            SubscribeChangeQuote();
            SubscribeUpdateEntrust();
            SubscribeInitData();
            SubscribeWithdrawShortcuts();
        }

        /// <summary>
        /// 订阅切换合约行情消息
        /// </summary>
        private void SubscribeChangeQuote()
        {
            // OnFilterQuoteCode limits delivery to messages whose GroupId matches this panel.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(OnHandleQuoteCode,
                OnFilterQuoteCode);
        }

        /// <summary>
        /// 订阅查委托更新消息
        /// </summary>
        private void SubscribeUpdateEntrust()
        {
            // No filter is passed, so every order-update message reaches this panel, and the list
            // property is replaced on a background thread.
            EventAggregator.GetEvent<PubSubEvent<FutuEntrustUpdateMessage>>().Subscribe(OnHandleUpdateEntrust,
                null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 订阅初始化消息
        /// </summary>
        private void SubscribeInitData()
        {
            // Init messages are also unfiltered and are handled on a background thread.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(OnHandleInitDataMessage,
                null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 订阅快捷键消息
        /// </summary>
        private void SubscribeWithdrawShortcuts()
        {
            // Shortcuts are delivered only when the message GroupId equals this panel's GroupId.
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Subscribe(OnHandlerShortcuts,
                OnFilterHandleShortcutMessage);
        }

        /// <summary>
        /// 撤委托
        /// </summary>
        private void OnWithdraw(FutuQryEntrustResponse data)
        {
            // Null or non-cancelable rows are rejected before any confirmation dialog is shown.
            if (data == null || !data.CanCancel)
            {
                MessageBox.Error("FutuCannotWithdrawOrder", "Error");
                return;
            }

            MessageBoxResult result = MessageBox.Confirm(string.Format("ConfirmWithdraw", GetEntrustNoView(data.EntrustNo.Trim())),
                 "PleaseConfirm");
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // A single order is wrapped in a list so that it shares the batch withdraw and result
            // reporting path.
            List<FutuQryEntrustResponse> withdrawList = new List<FutuQryEntrustResponse>();
            withdrawList.Add(data);
            WithdrawEntrustInfo(withdrawList);
        }

        /// <summary>
        /// 全部撤单
        /// </summary>
        protected void OnWithdrawAll()
        {
            MessageBoxResult result = MessageBox.Confirm("FutuWithdrawAllEntrustCheckInfo",
               "PleaseConfirm");
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // Selects from the displayed list, which is the full TradeData collection when
            // OnlyShowCanCancel is false, so CanCancel is checked again here.
            List<FutuQryEntrustResponse> withdrawList = EntrustInfos.Where(x => x.CanCancel).ToList();
            WithdrawEntrustInfo(withdrawList);
        }

        /// <summary>
        /// 撤单选中
        /// </summary>
        protected void OnWithdrawChecked()
        {
            MessageBoxResult result = MessageBox.Confirm("FutuWithdrawCheckedEntrustCheckInfo",
               "PleaseConfirm");
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // Rows that are checked but no longer cancelable are skipped, as are cancelable rows
            // that are not checked.
            List<FutuQryEntrustResponse> withdrawList = EntrustInfos.Where(x => x.CanCancel && x.IsChecked).ToList();
            WithdrawEntrustInfo(withdrawList);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // Setting OnlyShowCanCancel to true goes through its setter, which passes the flag to
            // FilterEntrustInfos to build the first filtered list.
            IsSelectedAll = false;
            OnlyShowCanCancel = true;
        }

        /// <summary>
        /// 过滤委托信息并刷新界面
        /// </summary>
        /// <param name="flag">过滤标志</param>
        protected void FilterEntrustInfos(bool flag)
        {
            // Locks on TradeData's locker rather than this class's own field, so enumeration and
            // copying cannot overlap with other code that holds that same lock.
            lock (FutuUser.TradeData.EntrustLocker)
            {
                // When the source is null, EntrustInfos keeps its previous value.
                if (FutuUser.TradeData.EntrustInfos != null)
                {
                    if (flag)
                    {
                        IEnumerable<FutuQryEntrustResponse> query = from entrustInfo in FutuUser.TradeData.EntrustInfos
                                                                    where entrustInfo.CanCancel
                                                                    select entrustInfo;

                        // With the filter on, a new collection snapshot is built, so later source
                        // changes appear only after the next call; the order objects themselves
                        // are shared.
                        EntrustInfos = new ObservableCollection<FutuQryEntrustResponse>(query);
                    }
                    else
                    {
                        // With the filter off, the view binds to the source collection instance
                        // itself instead of a copy.
                        EntrustInfos = FutuUser.TradeData.EntrustInfos;
                    }
                }
            }
        }

        /// <summary>
        /// 撤单委托
        /// </summary>
        /// <param name="withdrawList">撤单列表</param>
        private async void WithdrawEntrustInfo(List<FutuQryEntrustResponse> withdrawList)
        {
            // An empty list, for example a withdraw-checked request with nothing checked, shows a
            // warning and sends no request.
            if (withdrawList.Count == 0)
            {
                MessageBox.Error("WarningNoWithdrawOrder", "Error");
                return;
            }

            StringBuilder msg = new StringBuilder();
            StringBuilder failMsg = new StringBuilder();
            int totalSuccessCount = 0;
            int totalCount = 0;

            // Requests are awaited one after another; a failed withdrawal is recorded and the loop
            // continues with the next order.
            foreach (FutuQryEntrustResponse entrustInfo in withdrawList)
            {
                // The request copies the order's exchange, contract, front, session, order
                // reference and entrust number from the row.
                FutuWithdrawRequest req = new FutuWithdrawRequest(FutuUser)
                {
                    ExchangeType = entrustInfo.ExchangeType,
                    ContractCode = entrustInfo.ContractCode,
                    FrontId = entrustInfo.FrontId,
                    SessionId = entrustInfo.SessionId,
                    OrderRef = entrustInfo.OrderRef,
                    EntrustNo = entrustInfo.EntrustNo,
                };

                //撤委托
                Reply<FutuWithdrawResponse> reply = await FutuUser.Api.Withdraw(req);
                if (reply.HasError)
                {
                    failMsg.AppendLine(string.Format("FutuOrderNoWithdrawError", GetEntrustNoView(entrustInfo.EntrustNo.Trim()), reply.ErrorInfo));
                }
                else
                {
                    //飞鼠和PTrade需要去查状态
                    if (FutuUser.Api is FutuUFTApi || FutuUser.Api is FutuPTradeApi)
                    {
                        entrustInfo.EntrustStatus = CompanyService.Instance.GetCompany(FutuUser).GetFutuWithdrawStatus(entrustInfo, reply.Response.EntrustStatus);
                    }
                    totalSuccessCount++;
                }

                totalCount++;
            }

            msg.AppendLine(string.Format("FutuOrderNoWithdrawResult", totalCount, totalSuccessCount));
            // For example, with 3 orders of which 2 succeed, totalCount is 3 and totalSuccessCount
            // is 2, so the error box shows the summary line followed by the single failure line.
            if (totalCount == totalSuccessCount)
            {
                MessageBox.Success(msg.ToString(), "Success");
            }
            else
            {
                msg.AppendLine(failMsg.ToString());
                MessageBox.Error(msg.ToString(), "Error");
            }
        }

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="data">快捷键消息</param>
        private void OnHandlerShortcuts(ShortcutsMessage data)
        {
            // Any other shortcut key is ignored.
            switch (data.ShortcutKey)
            {
                case HotKeyType.FutuWithdrawAll:
                    {
                         OnWithdrawAll();
                        break;
                    }

                case HotKeyType.FutuWithdrawChecked:
                    {
                        OnWithdrawChecked();
                        break;
                    }

                case HotKeyType.FutuWithdrawOrderSelectAll:
                    {
                        // Flips the select-all flag, which through its setter checks or unchecks
                        // every cancelable row.
                        IsSelectedAll = !IsSelectedAll;
                        break;
                    }
            }
        }

        /// <summary>
        /// 处理IH5中发起的切换合约消息
        /// </summary>
        /// <param name="data">消息数据</param>
        private void OnHandleQuoteCode(H5QuoteCodeMessage data)
        {
            // A message with a null QuoteCode clears the stored code to an empty string.
            lastQuoteCode = data.QuoteCode != null ? data.QuoteCode.ProdCode : string.Empty;
        }

        /// <summary>
        /// 过滤QuoteCode中相同的GroupId
        /// </summary>
        /// <param name="data">消息数据</param>
        private bool OnFilterQuoteCode(H5QuoteCodeMessage data)
        {
            return GroupId == data.GroupId;
        }

        /// <summary>
        /// Rebuilds the displayed list from TradeData, keeping the current cancelable-only setting.
        /// </summary>
        private void OnHandleUpdateEntrust(FutuEntrustUpdateMessage data)
        {
            FilterEntrustInfos(OnlyShowCanCancel);
        }

        /// <summary>
        /// 处理初始化消息
        /// </summary>
        /// <param name="data">消息数据</param>
        private async void OnHandleInitDataMessage(InitDataMessage data)
        {
            //重新申请内存
            EntrustInfos = new ObservableCollection<FutuQryEntrustResponse>();

            //重新查询
            var reply = await FutuUser.TradeData.QueryEntrustInfo();
            if (reply.HasError)
            {
                return;
            }
            FilterEntrustInfos(OnlyShowCanCancel);
        }

        /// <summary>
        /// 过滤快捷键消息
        /// </summary>
        /// <param name="data">消息数据</param>
        private bool OnFilterHandleShortcutMessage(ShortcutsMessage data)
        {
            return data.GroupId == this.GroupId;
        }
    }
}
