/*
 * Shows today's strategy signals in a bindable collection that is filled in two ways. Refresh
 * queries the signals for the current date through SecuUser.Api and replaces the whole collection.
 * A message subscriber, set up in the constructor, delivers signal packets that are unpacked row
 * by row and merged into the collection one at a time. OnOpened re-attaches the push callback and
 * OnClosed detaches it, and RefreshCommand marks the view busy until the query completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 策略信号
    /// </summary>
    [Export("StrategySignalViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategySignalViewModel : ToolPlugin
    {
        /// <summary>
        /// Serialises merges from push callbacks, so the find-then-replace in UpdateStrategySignals
        /// runs as one step.
        /// </summary>
        private readonly object callbackLock = new object();

        /// <summary>
        /// Assigned only after GetMC2Subscriber succeeds in SecuUser_PropertyChanged; if that call
        /// throws it stays null, and OnOpened and OnClosed then leave the callback alone.
        /// </summary>
        private MC2Subscriber subscriber;

        public ObservableCollection<StratetgySignalResponse> StrategySignals
        {
            get { return GetValue(() => StrategySignals); }
            set { SetValue(() => StrategySignals, value); }
        }

        public StrategySignalViewModel()
        {
            StrategySignals = new ObservableCollection<StratetgySignalResponse>();
            // Attaches the push callback and subscribes during construction, before the view is
            // opened, so signals can arrive into the collection created on the previous line.
            SecuUser_PropertyChanged(SecuUser);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            if (subscriber != null)
            {
                // The constructor has already attached this handler, so removing it first leaves
                // exactly one registration; without this, each open would add another and every
                // packet would be handled more than once.
                subscriber.OnPublished -= OnSubscribeRecvData;
                subscriber.OnPublished += OnSubscribeRecvData;
            }
            // Not awaited: Refresh is async void and reloads today's list in the background.
            Refresh();
        }

        public override void OnClosed()
        {
            base.OnClosed();
            if (subscriber != null)
            {
                subscriber.OnPublished -= OnSubscribeRecvData;
            }
        }

        #region 命令
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Refresh is async void and returns at its first await, so it sets IsIdle back
                    // to true itself once the query has finished.
                    IsIdle = false;
                    Refresh();
                });
            }
        }

        #endregion

        #region 实现方法
        /// <summary>
        /// Errors are handled in two layers: the outer catch reports a failure to obtain the
        /// subscriber, the inner one a failed topic subscription. The callback and the subscriber
        /// field are set before subscribing, so they stay in place even when Subscribe throws.
        /// </summary>
        private void SecuUser_PropertyChanged(IUser u)
        {
            try
            {
                MC2Subscriber sub = MC2SubscriberPool.Instance.GetMC2Subscriber((User)u); //获取订阅器
                sub.OnPublished += OnSubscribeRecvData;//注册回调
                subscriber = sub;

                // The same setting key is read again for every received message to filter topics,
                // so both places must use this key.
                string topic = SettingService.Read<string>("StrategySingalTopic");//读取订阅主题信道

                try
                {
                    MC2SubscribeParameter para = new MC2SubscribeParameter();
                    para.TopicName = topic;
                    sub.Subscribe(para, 10000); //订阅主题
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                    Notification.Error(string.Format("策略信号订阅失败:\n{0}", ex.Message));
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("连接服务器失败\n{0}", ex.Message));
            }
        }

        //订阅回调
        private void OnSubscribeRecvData(int i, byte[] buf, SubscribeRecvData r)
        {
            // Every message is logged, whatever its topic; only packets for the configured signal
            // topic are unpacked.
            var topic = r.TopicName;

            LogHelper.LogInfo(topic, "策略信号");

            if (topic == SettingService.Read<string>("StrategySingalTopic"))
            {
                HandleStrategySignal(buf);
            }
        }

        //处理策略信号
        private void HandleStrategySignal(byte[] buf)
        {
            // The unpacker is handed back through ReleaseT2UnPacker on both paths: in the empty
            // case just below, and in the finally block after the loop.
            IT2UnPacker reader = UcfContext.T2.GetT2UnPacker(buf);

            if (reader.IsEmpty) //验证是否解析成功
            {
                UcfContext.T2.ReleaseT2UnPacker(reader);
                return;
            }

            try
            {
                // Each row of the packet becomes one response. A field missing from a row takes
                // the default given as the second argument, so an absent EntrustBS becomes '0' and
                // an absent EntrustPrice becomes 0; SignalProviderName is read without a default.
                while (!reader.IsEOF)
                {
                    StratetgySignalResponse response = new StratetgySignalResponse();
                    response.CreateDate = reader.GetInt("CreateDate", 0);
                    response.SignalProviderId = reader.GetInt("SignalProviderId", 0);
                    response.SignalProviderName = reader.GetStr("SignalProviderName");
                    response.SignalNo = reader.GetStr("SignalNo", "");
                    response.StrategyCode = reader.GetStr("StrategyCode", "");
                    response.ExchangeType = reader.GetStr("ExchangeType", "");
                    response.StockCode = reader.GetStr("StockCode", "");
                    response.EntrustBS = reader.GetChar("EntrustBS", '0');
                    response.EntrustOC = reader.GetChar("EntrustOC", '0');
                    response.EntrustPrice = reader.GetDouble("EntrustPrice", 0);
                    response.LimitPrice = reader.GetDouble("LimitPrice", 0);
                    response.StopProfitPrice = reader.GetDouble("StopProfitPrice", 0);
                    response.StopLossPrice = reader.GetDouble("StopLossPrice", 0);
                    response.CreateTime = reader.GetInt("CreateTime", 0);
                    response.ExpireTime = reader.GetInt("ExpireTime", 0);
                    response.Remark = reader.GetStr("Remark", "");
                    response.PositionStr = reader.GetStr("PositionStr", "");

                    UpdateStrategySignals(response);

                    reader.Next();
                }
            }
            finally
            {
                UcfContext.T2.ReleaseT2UnPacker(reader);
            }
        }

        private void UpdateStrategySignals(StratetgySignalResponse response)
        {
            lock (callbackLock)
            {
                // A signal is identified by CreateDate, SignalProviderId and SignalNo together, so
                // a later packet with the same three values replaces the earlier entry instead of
                // adding a duplicate.
                StratetgySignalResponse oldStat = StrategySignals.FirstOrDefault(i => i.CreateDate == response.CreateDate && i.SignalProviderId == response.SignalProviderId && i.SignalNo == response.SignalNo);

                if (oldStat == null) //如果不存在则新增
                {
                    StrategySignals.Add(response);
                }
                else //如果存在则替换
                {
                    // Replacing by remove-then-add moves the updated signal to the end of the list
                    // instead of keeping its old position.
                    StrategySignals.Remove(oldStat);
                    StrategySignals.Add(response);
                }
            }
        }

        private async Task<Reply<StratetgySignalResponse>> QueryStrategySignal(int createDate)
        {
            StratetgySignalRequest request = new StratetgySignalRequest(SecuUser);
            request.CreateDate = createDate;

            return await SecuUser.Api.QueryStrategySignal(request);
        }

        private async void Refresh()
        {
            // Today's date is formatted as yyyyMMdd and cast to an int, which gives an eight-digit
            // number that sorts in date order; 0 is passed as the fallback if the cast fails.
            int createDate = ObjectHelper.CastTo<int>(DateTime.Today.ToString("yyyyMMdd"), 0);

            try
            {
                var reply = await QueryStrategySignal(createDate);

                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "消息");
                }
                else
                {
                    List<StratetgySignalResponse> strats = new List<StratetgySignalResponse>(reply.Result);

                    // The new collection drops any signals that push callbacks merged in before
                    // the reply arrived; pushes received after this point merge into the new
                    // instance.
                    StrategySignals = new ObservableCollection<StratetgySignalResponse>(strats);
                }
            }
            finally
            {
                // Runs after success, after an error reply and if the query throws, so the busy
                // state set by RefreshCommand is cleared in each case.
                IsIdle = true;
            }
        }
        #endregion
    }
}
