/*
 * Shows a list of algorithmic trading schemes and lets the user check rows and force-cancel,
 * recover or pause them. OnOpened binds to the shared AlgoBarService instance and loads the
 * strategy dictionary, strategy infos and scheme list, in that order. It then builds the auto-drop
 * strategy id list and subscribes to the service-switch event and to the scheme-modify and
 * account-changed messages, and OnClosed removes those handlers. The three action methods share
 * one pattern: snapshot the checked rows under a lock, split them by status into skipped codes and
 * codes to send, ask the user to confirm, call the trading API, and refresh on success.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF as IPlugin under this contract name with NonShared creation, so each import
    /// gets its own instance with its own subscriptions and autoDropStrategyIds.
    /// </summary>
    [Export("AlgoT0QuerySchemeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoT0QuerySchemeViewModel : QueryPlugin
    {
        #region 字段
        /// <summary>
        /// Guards only the snapshots of checked SchemeInfos taken by the three action methods;
        /// other reads of Service.SchemeInfos in this class do not take it.
        /// </summary>
        readonly object QuerySchemeLockObj = new object();
        /// <summary>
        /// Strategy ids whose day-trade config has IsAutoDrop set. InitAutoDropList fills this
        /// list, and StopCommandAction reads it to decide whether the withdraw dialog offers the
        /// auto-drop option.
        /// </summary>
        private List<int> autoDropStrategyIds = new List<int>();
        /// <summary>
        /// Tokens returned by the OnOpened subscriptions, kept so OnClosed can unsubscribe exactly
        /// those handlers.
        /// </summary>
        private SubscriptionToken schemeModifyToken, accountChangedToken;
        #endregion

        #region 属性
        /// <summary>
        /// Replaced whenever AlgoBarServiceHelper raises ServiceSwitch, so each command uses the
        /// instance that is current at the moment it runs.
        /// </summary>
        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// Set from Global.SecuUser.IsTwoHub in UpdateGroup; if it is true when OnOpened runs, the
        /// service exchange type starts at "1".
        /// </summary>
        public bool EnableExchangeType
        {
            get { return GetValue(() => EnableExchangeType); }
            set { SetValue(() => EnableExchangeType, value); }
        }

        public List<object> ExchangeTypeList
        {
            get
            {
                // A new list is built on each get; Value carries the exchange type code, and "1"
                // matches the default that OnOpened assigns.
                return new List<object>
                {
                    new { Text = "上海", Value = "1" },
                    new { Text = "深圳", Value = "2" }
                };
            }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback pushes the new value into every row's IsChecked, so toggling this
                // checks or unchecks the whole list at once.
                SetValue(() => IsSelectedAll, value,
                  () =>
                  {
                      foreach (var item in Service.SchemeInfos)
                      {
                          item.IsChecked = value;
                      }
                  });
            }
        }

        /// <summary>
        /// First read from system config item "0041" in OnOpened, then overwritten by
        /// Service.AlgoConfigInfo.EnableRecoverAndPause in InitAutoDropList.
        /// </summary>
        public bool EnableRecoverAndPause
        {
            get { return GetValue(() => EnableRecoverAndPause); }
            set { SetValue(() => EnableRecoverAndPause, value); }
        }
        #endregion

        #region 构造
        public AlgoT0QuerySchemeViewModel()
        {
        }
        #endregion

        #region IPlugin
        public override async void OnOpened()
        {
            Service = AlgoBarServiceHelper.Instance;
            // When this is false, Service.ExchangeType is left as the service already had it.
            if (EnableExchangeType)
            {
                Service.ExchangeType = "1";
            }
            EnableRecoverAndPause = Global.SystemConfig.GetItem("0041").Value.CastTo(false);

            // These three awaits run one after another, so the scheme list is refreshed only after
            // the dictionary and strategy infos have loaded.
            await Service.InitStrategyDictionary();//策略字典初始化
            await Service.RefreshStrategyInfos();//更新策略信息列表
            await OnRefresh();

            // Runs only after the awaited loads and reads Service.AlgoConfigInfo. The handlers
            // below are attached after it, so notifications that arrive while loading is still in
            // progress are not received.
            InitAutoDropList();
            AlgoBarServiceHelper.ServiceSwitch += AlgoBarServiceHelper_ServiceSwitch;//账户切换
            schemeModifyToken = IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoSchemeModifyMessage>>().Subscribe(m => ChangedSchemeDetail(m));//策略状态修改通知
            accountChangedToken = IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoAccountChangedMessage>>().Subscribe(m => AlgoAccountChangedHandler(m));//账户变换通知
        }

        /// <summary>
        /// Only rebinds to the helper's current instance; it does not reload the scheme list
        /// itself.
        /// </summary>
        private void AlgoBarServiceHelper_ServiceSwitch()
        {
            Service = AlgoBarServiceHelper.Instance;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // The service switch handler and the two event aggregator subscriptions made in
            // OnOpened are removed here.
            AlgoBarServiceHelper.ServiceSwitch -= AlgoBarServiceHelper_ServiceSwitch;
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoSchemeModifyMessage>>().Unsubscribe(schemeModifyToken);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoAccountChangedMessage>>().Unsubscribe(accountChangedToken);
        }

        /// <summary>
        /// A failed reply is reported in an error box and not thrown, so callers of the refresh
        /// continue normally.
        /// </summary>
        protected override async Task Refresh()
        {
            var reply = await Service.RefreshSchemeInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误提示");
            }
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Runs after the base update, so the exchange selector follows the current
            // Global.SecuUser.IsTwoHub.
            EnableExchangeType = Global.SecuUser.IsTwoHub;
        }
        #endregion

        #region 命令
        public ICommand ExchangeTypeChangedCommand
        {
            // Each getter returns a new DelegateCommand; changing the exchange type only re-runs
            // OnRefresh.
            get { return new DelegateCommand(async () => await OnRefresh()); }
        }

        public ICommand StopCommand
        {
            get { return new DelegateCommand(StopCommandAction); }
        }

        public ICommand RecoverCommand
        {
            get { return new DelegateCommand(RecoverCommandAction); }
        }

        public ICommand PauseCommand
        {
            get { return new DelegateCommand(PauseCommandAction); }
        }

        public ICommand ModStrategyCommand
        {
            // The command parameter is the row to modify, passed on unchanged in the published
            // message.
            get { return new DelegateCommand<QuerySchemeInfoResponse>(m => ModStrategyCommandAction(m)); }
        }
        #endregion

        #region 命令方法

        /// <summary>
        /// 强制撤消
        /// </summary>
        private async void StopCommandAction()
        {
            // The checked rows are copied under QuerySchemeLockObj, so the loop below works on a
            // snapshot that later changes to SchemeInfos cannot alter.
            List<QuerySchemeInfoResponse> selectedItems = new List<QuerySchemeInfoResponse>();
            lock (this.QuerySchemeLockObj)
            {
                selectedItems = Service.SchemeInfos.Where(i => i.IsChecked).ToList();
            }
            if (selectedItems.Count <= 0)
            {
                MessageBox.Error("请先选择要强制撤消的策略。", "错误提示");
                return;
            }
            var results = string.Empty;
            var codes = new List<long>();
            foreach (var item in selectedItems)
            {
                // Rows whose SchemeStatus is in "01234" are only listed in results for the message
                // and are not sent; all other rows go into codes. For example, checked codes 101
                // and 102 in that set and 103 outside it give results "101,102" and codes [103].
                if ("01234".Contains(item.SchemeStatus))
                {
                    if (results.IsEmpty())
                    {
                        results = item.SchemeCode.ToString();
                    }
                    else
                    {
                        results += string.Format(",{0}", item.SchemeCode);
                    }
                }
                else
                {
                    codes.Add(item.SchemeCode);
                }
            }
            // There are three outcomes. With no skipped rows, a fixed text is used; with every row
            // skipped, an error is shown and no request is made; with a mix, the skipped list is
            // formatted into the dialog message.
            if (String.IsNullOrEmpty(results))
                results = "无策略";
            else
            {
                if (codes.Count == 0)
                {
                    MessageBox.Error(String.Format("待撤策略编号为：{0}，均为已撤状态，操作取消", results), "错误提示");
                    return;
                }
                else
                {
                    results = String.Format(";其中待撤策略编号为：{0}，均为已撤状态，操作时跳过", results);
                }
            }

            //是否有盘中策略选中
            var isAutoDrop = selectedItems.Where(m => autoDropStrategyIds.Contains(m.StrategyId)).Count() > 0;

            // When any selected row's StrategyId is in autoDropStrategyIds, the dialog both shows
            // the auto-drop option and pre-checks it. The user's final choice is read back from
            // dlg.AutoDropFlag after the dialog closes.
            var dlg = new AlgoWithdrawSchemeViewModel()
            {
                MessageInfo = results,
                IsShowAutoDrop = isAutoDrop,
                AutoDropFlag = isAutoDrop
            };

            if (WindowManager.ShowDialog(dlg) == true)
            {
                var response = new Reply<SchemeForceCancelResponse>();
                // Unlike recover and pause, this request goes through SecuUser.Api and SecuUser
                // rather than Service.CurrApi and CurrUser. AutoDropFlag becomes '1' or '0', and
                // SchemeStopFlag is always '1'.
                var reply = await ((PTradeApi)SecuUser.Api).SchemeForceCancel(new SchemeForceCancelRequest(SecuUser)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                    ExchangeType = Service.ExchangeType,
                    SchemeCodes = codes,
                    AutoDropFlag = dlg.AutoDropFlag ? '1' : '0',
                    SchemeStopFlag = '1'
                });
                response = reply;
                var errMsg = string.Empty;
                // Per-scheme failures are collected from Result even when the call as a whole
                // succeeds, each one as a line holding its scheme code and error text.
                if (response.Result.Exists(a => a.ErrorNo != 0))
                {
                    foreach (var item in response.Result)
                    {
                        if (item.ErrorNo != 0)
                            errMsg += string.Format("\t\n>策略编号：{0}，错误信息：{1}。", item.SchemeCode, item.ErrorInfo);
                    }
                }
                // On overall success the list is refreshed first and any per-scheme errors are
                // shown afterwards. On overall failure nothing is refreshed, and the call's
                // ErrorInfo is shown with the per-scheme list appended.
                if (!response.HasError)
                {
                    await OnRefresh();
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        MessageBox.Error(errMsg, "错误提示");
                    }
                }
                else
                {
                    MessageBox.Error(response.ErrorInfo + "出现以下错误：" + errMsg, "错误提示");
                }
                response = null;
                errMsg = null;
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        private async void RecoverCommandAction()
        {
            List<QuerySchemeInfoResponse> selectedItems = new List<QuerySchemeInfoResponse>();
            lock (this.QuerySchemeLockObj)
            {
                selectedItems = Service.SchemeInfos.Where(i => i.IsChecked).ToList();
            }
            if (selectedItems.Count <= 0)
            {
                MessageBox.Error("请先选择要恢复的策略。", "错误提示");
                return;
            }

            var results = string.Empty;
            var codes = new List<long>();
            foreach (var item in selectedItems)
            {
                // Recover uses a narrower skip set than stop and pause: only statuses in "124" are
                // skipped, and every other checked row is sent.
                if ("124".Contains(item.SchemeStatus))
                {
                    if (results.IsEmpty())
                    {
                        results = item.SchemeCode.ToString();
                    }
                    else
                    {
                        results += string.Format(",{0}", item.SchemeCode);
                    }
                }
                else
                {
                    codes.Add(item.SchemeCode);
                }
            }
            if (String.IsNullOrEmpty(results))
                results = "无策略";
            else
            {
                if (codes.Count == 0)
                {
                    MessageBox.Error(String.Format("待恢复策略编号为：{0}，不存在待恢复状态，操作取消", results), "错误提示");
                    return;
                }
                else
                {
                    results = String.Format(";其中待恢复策略编号为：{0}，不存在待已撤状态，操作时跳过", results);
                }
            }

            // Nothing is sent unless the user answers Yes; the prompt shows either the fixed text
            // or the skipped-code message built above.
            if (MessageBox.Confirm(results, "操作提示") == MessageBoxResult.Yes)
            {
                // This method sends SchemeOperateType '1', while PauseCommandAction sends the same
                // request type with '2'; the operation type alone tells the two apart.
                var request = new SchemeRecoverOrPauseRequest(Service.CurrUser)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, Service.CurrUser as User),
                    ExchangeType = Service.ExchangeType,
                    SchemeCodes = codes,
                    SchemeOperateType = '1'
                };

                var response = new Reply<SchemeRecoverOrPauseResponse>();
                var reply = await Service.CurrApi.SchemeRecoverOrPause(request);
                response = reply;
                var errMsg = string.Empty;
                // Error collection and the success and failure handling follow the same steps as
                // StopCommandAction.
                if (response.Result.Exists(a => a.ErrorNo != 0))
                {
                    foreach (var item in response.Result)
                    {
                        if (item.ErrorNo != 0)
                            errMsg += string.Format("\t\n>策略编号：{0}，错误信息：{1}。", item.SchemeCode, item.ErrorInfo);
                    }
                }
                if (!response.HasError)
                {
                    await OnRefresh();
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        MessageBox.Error(errMsg, "错误提示");
                    }
                }
                else
                {
                    MessageBox.Error(response.ErrorInfo + "出现以下错误：" + errMsg, "错误提示");
                }
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        private async void PauseCommandAction()
        {
            List<QuerySchemeInfoResponse> selectedItems = new List<QuerySchemeInfoResponse>();
            lock (this.QuerySchemeLockObj)
            {
                selectedItems = Service.SchemeInfos.Where(i => i.IsChecked).ToList();
            }
            if (selectedItems.Count <= 0)
            {
                MessageBox.Error("请先选择要暂停的策略。", "错误提示");
                return;
            }
            var results = string.Empty;
            var codes = new List<long>();
            foreach (var item in selectedItems)
            {
                // Pause skips the same "01234" status set as stop; for a mixed selection its
                // prompt lists the skipped codes under a different leading text.
                if ("01234".Contains(item.SchemeStatus))
                {
                    if (results.IsEmpty())
                    {
                        results = item.SchemeCode.ToString();
                    }
                    else
                    {
                        results += string.Format(",{0}", item.SchemeCode);
                    }
                }
                else
                {
                    codes.Add(item.SchemeCode);
                }
            }
            if (String.IsNullOrEmpty(results))
                results = "无策略";
            else
            {
                if (codes.Count == 0)
                {
                    MessageBox.Error(String.Format("待暂停策略编号为：{0}，均为已撤状态，操作取消", results), "错误提示");
                    return;
                }
                else
                {
                    results = String.Format(";其中含有已撤策略时不做任何处理。建议先勾选所有策略后点【强制撤消】后再点此按钮。\n待操作策略编号为：{0}", results);
                }
            }
            if (MessageBox.Confirm(results, "操作提示") == MessageBoxResult.Yes)
            {
                var request = new SchemeRecoverOrPauseRequest(Service.CurrUser)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, Service.CurrUser as User),
                    ExchangeType = Service.ExchangeType,
                    SchemeCodes = codes,
                    SchemeOperateType = '2'
                };
                var response = new Reply<SchemeRecoverOrPauseResponse>();
                var reply = await Service.CurrApi.SchemeRecoverOrPause(request);
                response = reply;
                var errMsg = string.Empty;
                if (response.Result.Exists(a => a.ErrorNo != 0))
                {
                    foreach (var item in response.Result)
                    {
                        if (item.ErrorNo != 0)
                            errMsg += string.Format("\t\n>策略编号：{0}，错误信息：{1}。", item.SchemeCode, item.ErrorInfo);
                    }
                }
                if (!response.HasError)
                {
                    await OnRefresh();
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        MessageBox.Error(errMsg, "错误提示");
                    }
                }
                else
                {
                    MessageBox.Error(response.ErrorInfo + "出现以下错误：" + errMsg, "错误提示");
                }
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        private void ModStrategyCommandAction(QuerySchemeInfoResponse schemeInfo)
        {
            // This view model subscribes to the same message in OnOpened, so publishing here also
            // triggers ChangedSchemeDetail and a refresh of this list, alongside any other
            // subscribers' handling of SchemeInfo.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<AlgoSchemeModifyMessage>>().Publish(new AlgoSchemeModifyMessage
            {
                SchemeInfo = schemeInfo
            });
        }
        #endregion

        #region 响应方法
        /// <summary>
        /// 策略修改通知
        /// </summary>
        private async Task ChangedSchemeDetail(AlgoSchemeModifyMessage message)
        {
            // The message content is ignored; any modify notification simply reloads the list.
            await OnRefresh();
        }

        /// <summary>
        /// 账户变更通知
        /// </summary>
        private async Task AlgoAccountChangedHandler(AlgoAccountChangedMessage message)
        {
            // The message content is ignored; an account change reloads the list through whichever
            // Service is current.
            await OnRefresh();
        }
        #endregion


        /// <summary>
        /// Ids are appended without clearing the list first; duplicates do not change the Contains
        /// test in StopCommandAction.
        /// </summary>
        private void InitAutoDropList()
        {
            EnableRecoverAndPause = Service.AlgoConfigInfo.EnableRecoverAndPause;
            foreach (var item in Service.AlgoConfigInfo.DayTradeStrategyDic)
            {
                // Keys are strategy ids, and only entries whose value has IsAutoDrop set are kept.
                if (item.Value.IsAutoDrop)
                {
                    this.autoDropStrategyIds.Add(item.Key);
                }
            }
        }
    }
}
