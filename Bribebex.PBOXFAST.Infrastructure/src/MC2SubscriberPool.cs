/*
 * Keeps one MC2 subscriber for each pair of fund account and asset property, in a dictionary that
 * is only touched under syncRoot. The three GetMC2Subscriber overloads create a missing entry on
 * first request and try up to three times. The User overload creates it through UcfContext, and
 * the OptionUser and SwapUser overloads through the user's Api. ReleaseMC2Subscriber takes an
 * entry out and disposes it. Every cached topic is subscribed again when a configured reconnect
 * time passes, which a one-second timer checks, or when a ReconnectMessage arrives. The
 * constructor loads the times and registers for the message before it starts the timer.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MC2SubscriberPool
    {
        /// <summary>
        /// The shared instance comes from Singleton&lt;MC2SubscriberPool&gt;; the constructor is
        /// public, so each direct construction also starts its own timer and its own reconnect
        /// subscription.
        /// </summary>
        public static MC2SubscriberPool Instance { get { return Singleton<MC2SubscriberPool>.Instance; } }
        /// <summary>
        /// Raises Elapsed every 1000 ms on a thread-pool thread, which drives timer_Elapsed.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Reconnect times read from config; only their time of day is compared, so the date part
        /// of each value has no effect.
        /// </summary>
        private List<DateTime> tradeTimes;
        /// <summary>
        /// 此为临时做法，如果不同fa下，有用户是同一个p_user，应该优先使用该池
        /// </summary>
        private Dictionary<string, MC2Subscriber> mc2SubscriberDi;
        /// <summary>
        /// Guards mc2SubscriberDi; subscriber creation in the Get overloads also runs while it is
        /// held.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Time of the previous tick; starting it at construction makes the first tick's window
        /// cover about the first second.
        /// </summary>
        private DateTime lastTick = DateTime.Now;
        private IGlobal global;
        public MC2SubscriberPool()
        {
            // Must be set before ConfigTradeTime, which reads the reconnect times through it.
            global = IoC.Get<IGlobal>();
            mc2SubscriberDi = new Dictionary<string, MC2Subscriber>();
            tradeTimes = new List<DateTime>();
            ConfigTradeTime(); //配置交易时间
            RegisterReconnect(); //注册断线重连
            timer = new Timer();
            timer.Interval = 1000;   //每隔1秒检测
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

        /// <summary>
        /// 获得MC2订阅器，FundAccount作为key，每一个key都独立维护一个MC2
        /// 提高传输效率0417
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public MC2Subscriber GetMC2Subscriber(User user)
        {
            // FundAccount and AssetProp joined by an underscore, so one fund account with two
            // asset properties gets two subscribers; ReleaseMC2Subscriber builds the same key, and
            // all three overloads share an entry for equal keys.
            string key = string.Format("{0}_{1}",user.FundAccount,user.AssetProp);
            MC2Subscriber sub;
            // The lock covers the lookup and every creation attempt, so two threads cannot both
            // create the same key, and a slow attempt of up to 30 seconds holds back callers for
            // every key.
            lock (syncRoot)
            if (!mc2SubscriberDi.TryGetValue(key, out sub))
            {
                //如果订阅器中，没有以FundAccount为key的话，则创建一个新的MC2Subscriber作为key的
                //value值，但是之后添加的MC2Subscriber只是用于接收自己账户下的信息
                //如果订阅不成功，重试3次
                int tryTimes = 0; //重试次数
                bool subscribeSuccess = false;
                // Ends on the first success or after the third attempt; if every attempt throws,
                // nothing is cached and sub keeps the null from TryGetValue, which is returned.
                while (tryTimes < 3 && !subscribeSuccess)
                {
                    try
                    {
                        tryTimes++; //重试加1次
                        //30秒等待
                        sub = (MC2Subscriber)UcfContext.GetSubscriber(string.Format("{0}_{1}", key, DateTime.Now.ToString("yyyyMMddHHmmssffff")), 30000);
                        mc2SubscriberDi.Add(key, sub);
                        subscribeSuccess = true;
                    }
                    catch(Exception ex)
                    {
                        // Only the final failure is logged; earlier ones are retried at once with
                        // no delay.
                        if (tryTimes >= 3)
                        {
                            LogHelper.LogException(ex, "连接mc2报错");
                            LogHelper.LogInfo(string.Format("账户{0}在创建MC2过程中创建失败，请尝试重启软件！", user.FundAccount), "连接mc2报错");
                        }
                    }
                }
            }
            return sub;
        }

        /// <summary>
        /// 获得MC2订阅器，FundAccount作为key，每一个key都独立维护一个MC2
        /// 提高传输效率0417
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public MC2Subscriber GetMC2Subscriber(OptionUser user)
        {
            string key = string.Format("{0}_{1}", user.FundAccount, user.AssetProp);
            MC2Subscriber sub;
            lock (syncRoot)
            if (!mc2SubscriberDi.TryGetValue(key, out sub))
            {
                //如果订阅器中，没有以FundAccount为key的话，则创建一个新的MC2Subscriber作为key的
                //value值，但是之后添加的MC2Subscriber只是用于接收自己账户下的信息
                //如果订阅不成功，重试3次
                int tryTimes = 0; //重试次数
                bool subscribeSuccess = false;
                while (tryTimes < 3 && !subscribeSuccess)
                {
                    try
                    {
                        tryTimes++; //重试加1次
                        // Unlike the UcfContext call in the User overload, no timeout is passed
                        // here.
                        sub = user.Api.GetSubscriber(string.Format("{0}_{1}", key, DateTime.Now.ToString("yyyyMMddHHmmssffff")));
                        mc2SubscriberDi.Add(key, sub);
                        subscribeSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        if (tryTimes >= 3)
                        {
                            LogHelper.LogException(ex, "连接mc2报错");
                            LogHelper.LogInfo(string.Format("账户{0}在创建MC2过程中创建失败，请尝试重启软件！", user.FundAccount), "连接mc2报错");
                        }
                    }
                }
            }
            return sub;
        }

        /// <summary>
        /// 获得MC2订阅器，FundAccount作为key，每一个key都独立维护一个MC2
        /// 提高传输效率0417
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public MC2Subscriber GetMC2Subscriber(SwapUser user)
        {
            string key = string.Format("{0}_{1}", user.FundAccount, user.AssetProp);
            MC2Subscriber sub;
            lock (syncRoot)
            if (!mc2SubscriberDi.TryGetValue(key, out sub))
            {
                //如果订阅器中，没有以FundAccount为key的话，则创建一个新的MC2Subscriber作为key的
                //value值，但是之后添加的MC2Subscriber只是用于接收自己账户下的信息
                //如果订阅不成功，重试3次
                int tryTimes = 0; //重试次数
                bool subscribeSuccess = false;
                while (tryTimes < 3 && !subscribeSuccess)
                {
                    try
                    {
                        tryTimes++; //重试加1次
                        sub = user.Api.GetSubscriber(string.Format("{0}_{1}", key, DateTime.Now.ToString("yyyyMMddHHmmssffff")));
                        mc2SubscriberDi.Add(key, sub);
                        subscribeSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        if (tryTimes >= 3)
                        {
                            LogHelper.LogException(ex, "连接mc2报错");
                            LogHelper.LogInfo(string.Format("账户{0}在创建MC2过程中创建失败，请尝试重启软件！", user.FundAccount), "连接mc2报错");
                        }
                    }
                }
            }
            return sub;
        }

        /// <summary>
        /// 注销mc2订阅，将之前缓存的都清楚
        /// </summary>
        /// <param name="user"></param>
        public void ReleaseMC2Subscriber(User user)
        {
            // Only a User can be passed, but an entry made for an OptionUser or SwapUser with the
            // same key is removed too.
            string key = string.Format("{0}_{1}", user.FundAccount, user.AssetProp);
            MC2Subscriber mc2;
            bool found;
            lock (syncRoot)
            {
                // Lookup and removal form one locked step; cancel and dispose run after the lock
                // is released so they do not block other callers.
                found = mc2SubscriberDi.TryGetValue(key, out mc2);
                if (found)
                    mc2SubscriberDi.Remove(key);
            }
            if (found)
            {
                // The entry is removed before cancelling, so later reconnect passes no longer
                // reach a subscriber that is being disposed.
                mc2.CancelSubscribe();
                mc2.Dispose();
            }
        }

        /// <summary>
        /// 注册断线重连接受消息
        /// </summary>
        private void RegisterReconnect()
        {
            //基础程序中有提供重连消息，此处的重连，将所有的交换机接口MC2都重连一遍
            var eventAggregator = IoC.Get<IEventAggregator>();
            // Without an aggregator, only the timer triggers re-subscription.
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<PubSubEvent<ReconnectMessage>>().Subscribe(ProcessEventAggregatorReconnectMessage,
                    null, ThreadOption.BackgroundThread);
            }
        }

        /// <summary>
        /// 加载MC2重连时间
        /// </summary>
        private void ConfigTradeTime()
        {
            // Each value must convert through Convert.ToDateTime; one that cannot throws out of
            // the constructor.
            foreach (var item in global.SystemConfig.GetItem(Constant.RECONNECT_TIME).Items)
            {
                tradeTimes.Add(Convert.ToDateTime(item.Value));
            }
        }

        /// <summary>
        /// Fires every second; a reconnect time matches when it falls after the previous tick and up
        /// to this one, e.g. 09:15:00.400 against 09:15:00. The break stops two equal times from re-subscribing twice
        /// in one tick.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // gap is the real time since the last tick, so a late tick widens the window instead
            // of skipping a time between ticks: ticks at 09:14:59.100 and 09:15:00.900 give 1800
            // ms, and 09:15:00 lies 900 ms back, inside it.
            double gap = (now - lastTick).TotalMilliseconds;
            lastTick = now;
            foreach (var item in tradeTimes)
            {
                double ms = (now.TimeOfDay - item.TimeOfDay).TotalMilliseconds;
                // ms is how long ago the configured time passed today; only values from zero up to
                // just under gap count, so consecutive windows do not overlap and each time fires
                // on one tick.
                if (ms >= 0 && ms < gap)
                {
                    // Runs on the timer thread, and every retry pass finishes before this tick
                    // returns.
                    SubscribeReconnect(0);
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds each cached subscriber's topics from SubscribedTopics and subscribes each
        /// again. tryTimes counts passes: callers pass 0 and a failed pass calls again with one
        /// more, up to 3, so at most four passes run.
        /// </summary>
        private void SubscribeReconnect(int tryTimes)
        {
            //记录是否有发生重连异常
            bool hasError = false;
            try
            {
                LogHelper.LogInfo(string.Format("重新订阅MC2,重试次数{0}次", tryTimes), "MC2SubscriberPool");
                List<MC2Subscriber> subscribers;
                lock (syncRoot)
                {
                    // Works on a copy taken under the lock, so Get and Release are not held up by
                    // the network calls and the dictionary is not changed while it is enumerated.
                    subscribers = new List<MC2Subscriber>(mc2SubscriberDi.Values);
                }
                foreach (var val in subscribers)
                {
                    List<MC2SubscribeParameter> paras = new List<MC2SubscribeParameter>(); //用于存储主题、参数的列表
                    foreach (var info in val.SubscribedTopics)
                    {
                        MC2SubscribeParameter para = new MC2SubscribeParameter{TopicName = info.TopicName};
                        // FilterRaw holds UTF-8 text of name=value pairs split by ';': a=1;b=2
                        // gives SetFilter(a,1) and SetFilter(b,2), and empty segments are dropped.
                        string[] paraSplit = Encoding.UTF8.GetString(info.FilterRaw).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var ps in paraSplit)
                        {
                            // A segment with nothing after '=' leaves eps with one element; eps[1]
                            // then throws into the outer catch, which ends this pass and marks it
                            // failed.
                            string[] eps = ps.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                            para.SetFilter(eps[0], eps[1]);
                        }
                        paras.Add(para);
                    }
                    //订阅
                    paras.ForEach(e => {
                        // A failing topic is logged and flagged, but the loop goes on with the
                        // remaining topics, each with a 10 second timeout.
                        try
                        {
                            val.Subscribe(e, 10000);
                        }
                        catch (Exception ex)
                        {
                            hasError = true;
                            UcfContext.LogException(ex);
                            Notification.Error(string.Format("主题{0}重新订阅失败，重试第{1}次:{2}", e.TopicName, tryTimes, ex.Message));
                        }
                    });
                }
                LogHelper.LogInfo(string.Format("重新订阅MC2成功,重试次数{0}次", tryTimes), "MC2SubscriberPool");
            }
            catch (Exception ex)
            {
                hasError = true;
                //用UCF日志，目前日志只能单独对一个MC2输出，不知道要输出到哪一个MC2
                LogHelper.LogException(ex);
            }
            // A retry pass subscribes every topic of every subscriber again, including those that
            // already succeeded.
            if (hasError && tryTimes < 3)
            {
                SubscribeReconnect(tryTimes + 1);
            }
        }

        private void ProcessEventAggregatorReconnectMessage(ReconnectMessage msg)
        {
            // Each message starts a fresh pass with the retry count at zero.
            SubscribeReconnect(0);
        }
    }
}
