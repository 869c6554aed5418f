/*
 * Lists the user's option orders (entrusts) and cancels them: all cancellable ones, the checked
 * ones, or a single one. Refresh asks the server to re-query the orders, then Refresh1 rebuilds
 * EntrustInfos from OptionUser.TradeData, keeping only cancellable orders while OnlyShowCanCancel
 * is true. Order-update messages and the tokenHelper's QueryData callback both lead to Refresh1.
 * The three cancel commands take a snapshot of the rows under the same lock that Refresh1 uses
 * when it swaps the collection. They clear the rows' check marks and hand the snapshot to
 * Withdraw, which sends one cancel request per order and reports the counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// Available only for option users; MEF exports it under the given contract name, and NonShared
    /// gives each import its own instance with its own subscriptions.
    /// </summary>
    [NeedUser(UserType = UserType.Option), Export("QueryOptionEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOptionEntrustViewModel : QueryPlugin
    {
        #region 字段
        /// <summary>
        /// Shared between the cancel commands; it is reassigned under the lock before each Withdraw
        /// call.
        /// </summary>
        List<OptionQryEntrustResponse> withdrawEntrustList;

        /// <summary>
        /// Guards the snapshots taken from EntrustInfos against Refresh1 replacing that collection
        /// at the same moment.
        /// </summary>
        readonly object obj = new object();

        private QueryTokenHelper tokenHelper = new QueryTokenHelper();

        #endregion

        #region 构造函数
        public QueryOptionEntrustViewModel()
            : base()
        {
            EntrustInfos = new ObservableCollection<OptionQryEntrustResponse>();
            // Whenever the helper raises QueryData, the list is rebuilt with the current filter.
            tokenHelper.QueryData += () => { Refresh1(OnlyShowCanCancel); };
        }
        #endregion


        #region 属性及事件处理方法
        public override void OnOpened()
        {
            this.IsSelectedAll = false;
            // Assigning this goes through the property's SetValue callback, which calls Refresh1
            // with the new value.
            this.OnlyShowCanCancel = true;
            SubscribeRefreshEvent();
            SubscribeLoginCompleteEvent();
        }

        protected override async Task Refresh()
        {
            if (this.OptionUser != null)
            {
                var result = await this.OptionUser.TradeData.QueryEntrustInfos();
                // On a failed query the error is shown and the displayed list is left as it was.
                if (result.HasError)
                {
                    MessageBox.Error(result.ErrorInfo, Constants.ERROR);
                    return;
                }
                Refresh1(OnlyShowCanCancel);
            }
        }

        private void SubscribeRefreshEvent()
        {
            EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Subscribe(e =>
            {
                // Update messages arrive on a background thread; a refresh runs only when
                // TakeTokenOnce returns true, otherwise the message is dropped here.
                if (tokenHelper.TakeTokenOnce())
                {
                    Refresh1(OnlyShowCanCancel);
                }
            }, null, ThreadOption.BackgroundThread);
        }

        private void SubscribeLoginCompleteEvent()
        {
            // After the init-data message the full Refresh path runs, re-querying the server
            // before rebuilding.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async e =>
            {
                await OnRefresh();
            }, null, ThreadOption.BackgroundThread);
        }
        #endregion


        #region 命令
        public DelegateCommand WithdrawAllCommand
        {
            // A new command object is built on every read of the property.
            get { return new DelegateCommand(WithdrawAll); }
        }

        private void WithdrawAll()
        {
            if (MessageBoxResult.Yes != MessageBox.Confirm("确定要撤消所有委托吗？", "提示"))
            {
                return;
            }
            lock (obj)
            {
                // All cancellable rows are taken, whether or not they are checked.
                withdrawEntrustList = EntrustInfos.Where(e => e.CanCancel).ToList();
                //清除勾选状态
                withdrawEntrustList.ForEach(x => x.IsChecked = false);
            }
            Withdraw(withdrawEntrustList);
        }

        public DelegateCommand WithdrawCheckedCommand
        {
            get { return new DelegateCommand(WithdrawChecked); }
        }

        private void WithdrawChecked()
        {
            if (MessageBoxResult.Yes != MessageBox.Confirm("确定要撤消选中的委托吗？", "提示"))
            {
                return;
            }
            // This counts checked rows before the CanCancel filter, so two checked rows that are
            // both non-cancellable pass here, yield an empty list, and Withdraw shows its
            // nothing-to-cancel error.
            if (EntrustInfos.Count(e => e.IsChecked) <= 0)
            {
                MessageBox.Info("请选择需要撤消的委托！", Constants.INFO);
                return;
            }
            lock (obj)
            {
                withdrawEntrustList = EntrustInfos.Where(e => e.CanCancel && e.IsChecked).ToList();
                //清除勾选状态
                withdrawEntrustList.ForEach(x => x.IsChecked = false);
            }
            Withdraw(withdrawEntrustList);
        }

        public DelegateCommand<OptionQryEntrustResponse> WithdrawEntrustCommand
        {
            get { return new DelegateCommand<OptionQryEntrustResponse>(WithdrawEntrust); }
        }

        private void WithdrawEntrust(OptionQryEntrustResponse info)
        {
            if (info == null)
            {
                MessageBox.Info("委托信息为空！", Constants.INFO);
                return;
            }
            if (!info.CanCancel)
            {
                MessageBox.Info("该委托没有成功或不能撤消！", Constants.INFO);
                return;
            }
            if (MessageBoxResult.Yes != MessageBox.Confirm(string.Format("确定要撤消委托号为【{0}】的委托吗？", GetEntrustNoView(info.EntrustNo)), "提示"))
            {
                return;
            }
            // Unchecking the row keeps it out of a later checked-row cancel.
            info.IsChecked = false;
            List<OptionQryEntrustResponse> list = new List<OptionQryEntrustResponse>();
            list.Add(info);
            Withdraw(list);
        }
        #endregion


        #region 属性
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // Only cancellable rows follow the select-all box; the others keep their check
                // state.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var x in EntrustInfos)
                    {
                        if (x.CanCancel)
                            x.IsChecked = value;
                    }
                });
            }
        }

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Toggling the filter rebuilds the list at once.
            set { SetValue(() => OnlyShowCanCancel, value, (() => Refresh1(value))); }
        }

        public ObservableCollection<OptionQryEntrustResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public OptionQryEntrustResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Does nothing if the user, trade data or order dictionary is null, in which case IsIdle
        /// is left untouched. An empty dictionary triggers one query first, without checking its
        /// result.
        /// </summary>
        private async void Refresh1(bool flag)
        {
            if (this.OptionUser != null && this.OptionUser.TradeData != null && this.OptionUser.TradeData.EntrustDictionary != null)
            {
                IsIdle = false;
                if (this.OptionUser.TradeData.EntrustDictionary.Count == 0)
                {
                    await this.OptionUser.TradeData.QueryEntrustInfos();
                }
                var infos = this.OptionUser.TradeData.GetOptionEntrustInfos();
                if (flag)
                {
                    infos = infos.FindAll(e => e.CanCancel);
                }
                lock (obj)
                {
                    // The whole collection is replaced rather than edited, so the bound view
                    // receives a fresh instance through SetValue.
                    this.EntrustInfos = new ObservableCollection<OptionQryEntrustResponse>(infos);
                }
                IsIdle = true;
            }
        }

        /// <summary>
        /// 批量撤消。步骤：1、发撤消请求；2、弹出返回结果消息提示
        /// </summary>
        /// <param name="withdrawList">需要撤消的委托</param>
        private async void Withdraw(List<OptionQryEntrustResponse> withdrawList)
        {
            // Reached by the all and checked commands when no row qualifies.
            if (withdrawList.Count == 0)
            {
                MessageBox.Error("没有委托可撤消！", Constants.ERROR);
                return;
            }
            var newLine = new StringBuilder();    //拼接消息 
            var failReason = new StringBuilder();   //撤消失败原因
            int totalCount = 0, succCount = 0;
            foreach (var info in withdrawList)
            {
                OptionWithdrawRequest request = new OptionWithdrawRequest(this.OptionUser)
                {
                    EntrustNo = info.EntrustNo,
                    ExchangeType = info.ExchangeType,
                    EntrustOC = info.EntrustOC
                };
                // Requests are awaited one after another, so a failure on one order does not stop
                // the rest.
                var result = await CompanyService.Instance.GetCompany(this.OptionUser).GetOptionWithdraw(request);
                if (result.HasError)
                {
                    failReason.AppendLine($"【{GetEntrustNoView(info.EntrustNo)}】{result.ErrorInfo}");
                }
                else
                {
                    succCount++;
                }
                totalCount++;
            }
            newLine.AppendLine($"本次撤消总笔数 {totalCount} 笔，执行成功的笔数 {succCount} 笔");
            // With three orders where one fails, the summary reads total 3, succeeded 2; the
            // failed order's number and error are appended and shown in an error box.
            if (totalCount == succCount)
                MessageBox.Success(newLine.ToString(), "执行完成");
            else
            {
                newLine.AppendLine(failReason.ToString());
                MessageBox.Error(newLine.ToString(), Constants.ERROR);
            }
        } 
        #endregion
    }
}
