/*
 * Polls a trade-template status service and mirrors the returned trade status and trade id into
 * bindable properties, the shared QuantizationStatic.StrategyMallTradeId and a
 * StrategyMallTradeMessage published whenever the id changes. Polling runs on a one-shot timer
 * re-armed after each query, so queries follow one another about 30 seconds apart. The monitor
 * command either stops the current trade or builds a new one from the selected mall strategy. Both
 * command paths run on a pool thread and end by re-arming the timer at 0 ms, so the server status
 * soon replaces the temporary state they set. The strategy list loads on open, and reloads on
 * refresh events only while editing is allowed and the plugin is idle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, and with it its own timer, trade id and event
    /// subscription.
    /// </summary>
    [Export("StrategyMallTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMallTradeViewModel : Plugin
    {
        /// <summary>
        /// Created disarmed, with an infinite period, so it fires only when ModifyTime(int) re-arms
        /// it.
        /// </summary>
        private Timer _timer = null;
        /// <summary>
        /// Held for the length of each poll, so a tick re-armed to fire at once waits for the running one.
        /// </summary>
        private readonly object _pollLock = new object();
        /// <summary>
        /// Compared with each polled id so that a message is published only on change.
        /// </summary>
        private string _tradeId = null;

        public StrategyMallTradeViewModel()
        {
            MallStrategyList = new ObservableCollection<KeyValuePair<string, string>>();
        }

        //定制监控状态
        public string MonitorState { get { return GetValue(() => MonitorState); } set { SetValue(() => MonitorState, value); } }
        //定制监控提示
        public string MonitorPrompt { get { return GetValue(() => MonitorPrompt); } set { SetValue(() => MonitorPrompt, value); } }
        //是否可以编辑策略
        public bool IsCanModify { get { return GetValue(() => IsCanModify); } set { SetValue(() => IsCanModify, value); } }
        //策略列表
        public ObservableCollection<KeyValuePair<string, string>> MallStrategyList { get { return GetValue(() => MallStrategyList); } set { SetValue(() => MallStrategyList, value); } }
        //列表选中
        public KeyValuePair<string, string> MallStrategy { get { return GetValue(() => MallStrategy); } set { SetValue(() => MallStrategy, value); } }

        //定制监控指令
        public ICommand MonitorCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Each branch sets the state to "加载模版", which neither branch matches, so
                    // further clicks do nothing until a poll restores the server's state.
                    if(MonitorState == "监控")
                    {
                        MonitorState = "加载模版";
                        MonitorPrompt = "已开启监控即将开始交易";
                        Task.Run(() => MonitorMethod());
                    }
                    else if(MonitorState == "启用" || MonitorState == "正在停止")
                    {
                        // StartTrade reads MallStrategy.Key, so an empty list means there is
                        // nothing to start.
                        if(MallStrategyList.Count<=0)
                        {
                            MessageBox.Error("请先加载模版", "提示");
                            return;
                        }
                        MonitorState = "加载模版";
                        MonitorPrompt = "正在启动";
                        Task.Run(() => StartTrade());
                    }
                });
            }
        }

        public override void OnOpened()
        {
            MonitorState = "加载模版";
            IsCanModify = false;
            if(_timer == null)
            {
                // Due time and period are both Infinite, so the timer stays idle until the call
                // below.
                _timer = new Timer(ModifyTime, null, Timeout.Infinite, Timeout.Infinite);

                // The argument 0 is an int, so this picks the int overload: it arms the timer to
                // fire at once on a pool thread rather than polling here.
                ModifyTime(0);
            }

            // true bypasses the IsCanModify check, which was just set to false.
            RefreshStrategyMallStrategyList(true);

            //接收策略代码商城开启后刷新
            IoC.Get<IEventAggregator>()
                .GetEvent<PubSubEvent<StrategyMallRefreshMessage>>()
                .Subscribe((s) =>
                {
                    // Without bCondition this reloads only while IsCanModify is true, i.e. after a
                    // poll that found no monitored trade.
                    if (s.Resule)
                        RefreshStrategyMallStrategyList(false);
                });
        }

        //获取商城策略
        private async Task<Reply<StratetgyMallMenuResponse>> GetMallStrategy()
        {
            var request = new StratetgyMallMenuRequest(SecuUser);

            return await SecuUser.Api.QueryStrategyMallMenu(request);
        }

        /// <summary>
        /// 刷新请求
        /// </summary>
        /// <param name="a">时间</param>
        private void ModifyTime(object a)
        {
            lock (_pollLock)
            {
                TradeTemplateStatusQuery();
                // Re-arming after the query puts the next tick 30 s after this poll ends, however
                // long the query took.
                ModifyTime();
            }
        }
        /// <summary>
        /// 修改间隔时间
        /// </summary>
        /// <param name="a">间隔</param>
        private void ModifyTime(int a = 30000)
        {
            // An infinite period makes each Change a single shot; before the timer exists this
            // does nothing.
            _timer?.Change(a, Timeout.Infinite);
        }

        private async void RefreshStrategyMallStrategyList(bool bCondition = false)
        {
            // IsIdle blocks overlapping reloads across the await and is set back to true before
            // each return.
            if ((bCondition || IsCanModify) && IsIdle)//启动为true
            {
                IsIdle = false;
                // Cleared before the fetch, so the start command rejects clicks until the new list
                // arrives.
                MallStrategyList.Clear();
                var reply = await GetMallStrategy();
                if (reply.HasError)
                {
                    IsIdle = true;
                    return;
                }
                if (reply.Result.Count == 0)
                {
                    IsIdle = true;
                    return;
                }
                foreach (var item in reply.Result)
                {
                    // Only strategies whose status is "启用" are listed, keyed by id with the name
                    // as value.
                    if (item.StrategyStatus == "启用")
                        MallStrategyList.Add(new KeyValuePair<string, string>(item.StrategyID, item.StrategyName));
                }
                if (MallStrategyList.Count > 0)
                    MallStrategy = MallStrategyList[0];
                IsIdle = true;
            }
        }
        /// <summary>
        /// 交易模版状态
        /// </summary>
        private void TradeTemplateStatusQuery()
        {
            // Runs on the timer's pool thread, so the property sets below happen off the UI
            // thread.
            var result = QuantizationStatic.GetApi().TradeTemplateStatusQuery(QuantizationStatic.QuantizationUser, null);
            if (result.ErrorNo == 0 && result.Result != null)
            {
                // The server's status decides the next command branch: "监控" makes the next click
                // stop the trade.
                MonitorState = result.Result.trade_status;
                if (MonitorState == "监控")
                {
                    // Two polls returning the same id publish once; a new id replaces the old and
                    // publishes again.
                    if (_tradeId != result.Result.trade_id)
                    {
                        _tradeId = result.Result.trade_id;
                        QuantizationStatic.StrategyMallTradeId = _tradeId;
                        IoC.Get<IEventAggregator>()
                           .GetEvent<PubSubEvent<StrategyMallTradeMessage>>()
                           .Publish(new StrategyMallTradeMessage(_tradeId, false, DateTime.Today));
                    }
                    IsCanModify = false;
                    MonitorPrompt = "监控中，普通方式下单";
                }
                else
                {
                    // Clears and publishes only once, on the first poll after monitoring ends.
                    if (_tradeId != null)
                    {
                        _tradeId = null;
                        QuantizationStatic.StrategyMallTradeId = _tradeId;
                        IoC.Get<IEventAggregator>()
                          .GetEvent<PubSubEvent<StrategyMallTradeMessage>>()
                          .Publish(new StrategyMallTradeMessage(_tradeId, false, DateTime.Today));
                    }
                    IsCanModify = true;
                    MonitorPrompt = "";
                }
            }
            else
            {

                // On failure, editing is disabled and the state is parked at a value the command
                // ignores until a later poll succeeds.
                IsCanModify = false;
                MonitorState = "加载模版";
                MonitorPrompt = "模版查询失败【" + result.ErrorInfo;
            }
        }
        /// <summary>
        /// 停止监控
        /// </summary>
        private void MonitorMethod()
        {
            // Stops the trade whose id was last recorded by a poll or by StartTrade.
            var result = QuantizationStatic.GetApi().StopTrade(_tradeId);
            if(result.Status == "success")
            {
                _tradeId = null;
                QuantizationStatic.StrategyMallTradeId = _tradeId;
                IoC.Get<IEventAggregator>()
                   .GetEvent<PubSubEvent<StrategyMallTradeMessage>>()
                   .Publish(new StrategyMallTradeMessage(null, false, DateTime.Today));
            }
            else
            {
                MessageBox.Error("监控失败" + result.Message, "提示");
            }
            // Polls at once so the server status replaces the temporary state set by the command.
            ModifyTime(0);
        }
        /// <summary>
        /// 开始启动
        /// </summary>
        private void StartTrade()
        {
            // Three dependent calls: parameters for the selected key, then a template strategy
            // whose strategy_id feeds AddTrade; any failure shows an error and skips the rest.
            var result = QuantizationStatic.GetApi().StrategyMallParamsAdd(QuantizationStatic.QuantizationUser, "", MallStrategy.Key);
            if (result.ErrorNo == 0)
            {
                var result1 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(QuantizationStatic.QuantizationUser);
                if (result1.ErrorNo == 0 && result1.Result != null && result1.Result.strategy_id != null && result1.Result.strategy_id != "")
                {
                    // Appending the current local time to the strategy name makes each start's
                    // trade name differ.
                    var result2 = QuantizationStatic.GetApi().AddTrade((MallStrategy.Value) + DateTime.Now.ToString(), QuantizationStatic.QuantizationUser, result1.Result.strategy_id, "普通交易", "新币达", null, null, "正在停止", null);
                    if(result2.Status == "success")
                    {
                        // On success, AddTrade's Message carries the new trade id.
                        _tradeId = result2.Message;
                        QuantizationStatic.StrategyMallTradeId = _tradeId;
                        IoC.Get<IEventAggregator>()
                           .GetEvent<PubSubEvent<StrategyMallTradeMessage>>()
                           .Publish(new StrategyMallTradeMessage(_tradeId, false, DateTime.Today));
                    }
                    else
                    {
                        _tradeId = null;
                        MessageBox.Error("创建交易失败：" + result2.Message, "提示");
                    }
                }
                else
                {
                    MessageBox.Error("策略代码添加失败" + result1.ErrorInfo, "提示");
                }

            }
            else
            {
                MessageBox.Error("策略参数添加失败" + result.ErrorInfo, "提示");
            }
            // Whatever the outcome, polling now restores the state from the server.
            ModifyTime(0);
        }

    }
}
