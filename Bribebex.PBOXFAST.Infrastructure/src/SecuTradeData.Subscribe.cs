/*
 * Reads cached trade data and manages push subscriptions for one trading user. The getters merge
 * the regular and Hong Kong connect caches for fills and orders, and copy positions under a lock.
 * Subscribe takes the user's pooled subscriber, attaches OnMessageHandler, then registers each
 * topic whose name comes from settings. OnMessageHandler reads the same setting keys to send each
 * pushed message to its handler. The order and fill handlers decode the bytes through User.Api.
 * When only the user's own data is kept, they park returns for orders not yet in the caches
 * instead of processing them.
 */
using Newtonsoft.Json;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Linq;
using TORREBEX;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using IntPtr = System.IntPtr;
using TORREBEX.Communication;
using QUABERIX.Common.Config;
using TORREBEX.Log;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class SecuTradeData:TradeData
    {
        #region 公共方法

        #region Init and PreWork

        #endregion
        #region Query
        #endregion

        #region Get Info
        // 上层调用形式：DealDictionary.Values 再筛选
        public List<DealQryResponse> GetDealInfos(Predicate<DealQryResponse> filter)
        {
            // Each cache is ordered by EntrustNo and then by BusinessId, both descending with
            // IntComparer, and only then filtered; FindAll keeps that order. A null filter makes
            // FindAll throw ArgumentNullException.
            var datas = DealDictionary.Values.OrderByDescending(p => p.EntrustNo, new IntComparer()).ThenByDescending(p => p.BusinessId, new IntComparer()).ToList().FindAll(filter);
            var hkdata = HKDealDictionary.Values.OrderByDescending(p => p.EntrustNo, new IntComparer()).ThenByDescending(p => p.BusinessId, new IntComparer()).ToList().FindAll(filter);
            // The Hong Kong block is appended after the other block, not merged, so the result is
            // sorted within each block only. Regular entrust numbers 9 and 3 plus Hong Kong 7 come
            // back as 9, 3, 7.
            datas.AddRange(hkdata);
            return datas;
        }

        
        // 上层调用形式：EntrustDictionary.Values 再筛选
        public List<EntrustQryResponse> GetEntrustInfos(Predicate<EntrustQryResponse> filter)
        {
            // Same sort-then-filter as for fills, on EntrustNo alone.
            var datas = EntrustDictionary.Values.OrderByDescending(p => p.EntrustNo, new IntComparer()).ToList().FindAll(filter);
            var hkdata = HKEntrustDictionary.Values.OrderByDescending(p => p.EntrustNo, new IntComparer()).ToList().FindAll(filter);
            // As with fills, the Hong Kong orders follow the regular ones instead of being
            // interleaved by EntrustNo.
            datas.AddRange(hkdata);
            return datas;
        }

        // 上层调用形式：PositionInfos 再筛选
        public ObservableCollection<PositionQryResponse> GetPositionInfos(Predicate<PositionQryResponse> filter)
        {
            // ToList takes a snapshot under PositionLocker, and the returned collection is new.
            // Callers who add or remove items do not change PositionInfos, though the position
            // objects themselves are shared.
            lock (PositionLocker)
            {
                // A null PositionInfos yields an empty collection, never null.
                if (PositionInfos == null)
                    return new ObservableCollection<PositionQryResponse>();
                else
                    return new ObservableCollection<PositionQryResponse>(PositionInfos.ToList().FindAll(filter));
            }
        }


        
        #endregion
        /// <summary>
        /// Api初始化的时候配置。
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> InitTerminalConfigInfos()
        {
            // The Reply from QueryTerminalConfig is passed back unchanged.
            return await QueryTerminalConfig();
        }
        #endregion
        #region 推送相关
        /// <summary>
        /// 2016-10-28 订阅修改，要求用subBranchno过滤，而不是原先的高阶过滤
        /// </summary>
        protected virtual void Subscribe()
        {
            try
            {
                // The subscriber comes from the pool for User, the same lookup UnSubscribe uses,
                // so both reach one instance.
                MC2Subscriber sub = MC2SubscriberPool.Instance.GetMC2Subscriber(User);

                // The handler is attached before any topic is registered, so a message published
                // right after a registration is already routed. Each call adds one more
                // attachment.
                sub.OnPublished += new OnReceivedPubMsgEventHandler(OnMessageHandler);

                // Each Subscribe call below has its own try/catch, so a failed topic is logged and
                // reported and the later topics are still registered. The outer catch only sees
                // failures from the pool, the handler attachment or the Global cast.
                SubscribeEntrust(sub);

                SubscribeDeal(sub);

                SubscribeLogout(sub);
                
                // Risk warnings are registered only when IsSubScriptRisk is set.
                if (IsSubScriptRisk)
                    SubscribeRisk(sub);

                // The remaining topics are registered only while the global SecuUser is null. The
                // cast to Global throws if IoC returns another IGlobal type. That is caught below,
                // after the entrust, deal, logout and any risk topics are already registered.
                if (((Global)Bribebex.WPF.Core.IoC.Get<IGlobal>(null)).SecuUser == null)
                {
                    SubscribeHoldingChange(sub);

                    SubscribeAutoSett(sub);

                    SubscribeNotic(sub);

                    // The risk stock notice is skipped in XC mode.
                    if (!UfxCallback.IsXCMode)
                        SubscribeRiskStockNotice(sub);

                    SubscribeQuantServerChange(sub);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and shown with the fund account but not rethrown, so the
                // caller cannot tell a partial subscription from a full one.
                UcfContext.LogException(ex);
                Notification.Error(string.Format("账号{0}初始化订阅失败，原因：{1}", User.FundAccount, ex.Message));
            }
            
            
        }

        protected virtual void SubscribeEntrust(IMC2Subscriber subscriber)
        {
            // The topic name is read from settings under EntrustReturn. OnMessageHandler compares
            // incoming topics with the same key, so both must keep using it.
            string topic = SettingService.Read<string>("EntrustReturn");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // The filters limit pushes to this user's branch, passed as SubBranchID, and to
                // the user's fund account.
                param.SetFilter("SubBranchID", User.BranchNo.ToString());
                param.SetFilter("FundAccount", User.FundAccount);

                // In cloud unity mode, the user's SysnodeId is added as QuantNodeId, narrowing the
                // filter further.
                if (UfxCallback.IsCloudUnityMode)
                {
                    param.SetFilter("QuantNodeId", User.SysnodeId.ToString());
                }
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                // A failure here is logged and reported but not rethrown, so Subscribe goes on to
                // the deal topic.
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅委托回报失败：{0}", ex.Message));
            }
        }

        protected virtual void SubscribeDeal(IMC2Subscriber subscriber)
        {
            // Same filters as SubscribeEntrust, under the DealReturn key.
            string topic = SettingService.Read<string>("DealReturn");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                param.SetFilter("SubBranchID", User.BranchNo.ToString());
                param.SetFilter("FundAccount", User.FundAccount);

                if (UfxCallback.IsCloudUnityMode)
                {
                    param.SetFilter("QuantNodeId", User.SysnodeId.ToString());
                }

                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅成交回报失败：{0}", ex.Message));
            }
        }

        protected virtual void SubscribeHoldingChange(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("HoldingChanged");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // Only the fund account is filtered here, not the branch.
                param.SetFilter("FundAccount", User.FundAccount);
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅持仓变动失败：{0}", ex.Message));
            }
        }

        protected virtual void SubscribeLogout(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("PubLogout");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                param.SetFilter("FundAccount", User.FundAccount);
                // The logout filter also carries the asset property, as text.
                param.SetFilter("AssetProp", User.AssetProp.ToString());
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅底层退出失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 订阅交易终端自动清算
        /// </summary>
        /// <param name="subscriber"></param>
        protected virtual void SubscribeAutoSett(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("OutAutoSett");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // The literal "*" is passed for FundAccount instead of the user's account, unlike
                // the account-scoped topics.
                param.SetFilter("FundAccount", "*");
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅交易终端自动清算回报失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 订阅交易通知
        /// </summary>
        /// <param name="subscriber"></param>
        protected virtual void SubscribeNotic(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("NoticPush");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // Same "*" FundAccount filter as the auto-settlement topic.
                param.SetFilter("FundAccount", "*");
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅交易通知回报失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 订阅风险预警信号订阅
        /// </summary>
        /// <param name="subscriber"></param>
        protected virtual void SubscribeRisk(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("RiskWarnPush");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // Filtered by the user's fund account only.
                param.SetFilter("FundAccount", User.FundAccount);
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅风险预警信号回报失败：{0}", ex.Message));
            }
        }

        protected virtual void SubscribeRiskStockNotice(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("RISK_SERNOTFINOTICE");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // Uses the "*" FundAccount filter, like the notice and auto-settlement topics.
                param.SetFilter("FundAccount", "*");
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅风控检测到系统异常后发送给单个账号通知失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 此处添加订阅和之前订阅不同
        /// </summary>
        /// <param name="subscriber"></param>
        protected virtual void SubscribeQuantServerChange(IMC2Subscriber subscriber)
        {
            string topic = SettingService.Read<string>("QuantServerChange");
            try
            {
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = topic;
                // Filtered by the user's fund account, like the holding topic.
                param.SetFilter("FundAccount", User.FundAccount);
                subscriber.Subscribe(param, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error(string.Format("订阅风控检测到系统异常后发送给单个账号通知失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public virtual void UnSubscribe()
        {
            // Only the handler is detached; topic registrations stay in place. Later pushes still
            // reach the pooled subscriber but no longer reach this object.
            MC2Subscriber subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(User);
            if (subscriber != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // one attachment made by Subscribe. When none is attached, it does nothing.
                subscriber.OnPublished -= new OnReceivedPubMsgEventHandler(OnMessageHandler);
            }
        }

        protected virtual void OnMessageHandler(int subscribeID, byte[] data, SubscribeRecvData appendData)
        {
            // Each branch re-reads the setting for its key and compares by string equality. The
            // first match wins and returns, so if two keys held the same topic name, only the
            // earlier handler would run. A topic that matches no key is ignored.
            var topicName = appendData.TopicName;
            if (topicName == SettingService.Read<string>("EntrustReturn"))
            {
                HandleEntrustReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("DealReturn"))
            {
                HandleDealReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("HoldingChanged"))
            {
                HandleHoldingChangeReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("PubLogout"))
            {
                HandleClientLogoutReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("OutAutoSett"))
            {
                HandleAutoSettReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("NoticPush"))
            {
                HandleNoticPushReturn(data);
                return;
            }
            if (topicName == SettingService.Read<string>("RiskWarnPush"))
            {
                HandleRiskWarnPush(data);
                return;
            }
            if (topicName == SettingService.Read<string>("RISK_SERNOTFINOTICE"))
            {
                HandleRiskStockNoticePush(data);
                return;
            }
        }

        /// <summary>
        /// 处理委托回报（本地订阅的时候，返回可能在委托查询返回之前）
        /// </summary>
        /// <param name="data"></param>
        protected virtual void HandleEntrustReturn(byte[] data)
        {
            // User.Api decodes the raw bytes. A null result means the return is neither processed
            // nor parked.
            EntrustReturn response = User.Api.OnEntrustReturn(data);

            // Without isOnlySelfData, every decoded return is processed at once, whether its order
            // is known or not.
            if (response != null)
            {
                // regarded as local-sub mode
                if (isOnlySelfData)
                {
                    // Hong Kong connect orders live in HKEntrustDictionary and all other exchanges in
                    // EntrustDictionary; the lookup must use the same split the order query used,
                    // or a known order would be treated as unknown and parked.
                    var dict = (response.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || response.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS) ? HKEntrustDictionary : EntrustDictionary;
                    // The parked-list path runs under a lock on UnknowSelfEntrustReturns, so
                    // handlers for the same EntrustNo check, create and append one at a time.
                    if (dict.ContainsKey(response.EntrustNo))
                        ProcessEntrustReturn(response);
                    else lock (UnknowSelfEntrustReturns)
                        UnknowSelfEntrustReturns.GetOrAdd(response.EntrustNo, no => new List<EntrustReturn>()).Add(response);
                }
                else
                    ProcessEntrustReturn(response);
            }
        }

        /// <summary>
        /// 处理成交回报（本地订阅的时候，返回可能在委托查询返回之前）
        /// </summary>
        /// <param name="data"></param>
        protected virtual void HandleDealReturn(byte[] data)
        {
            // Decoding goes through User.Api as for order returns; a null result is dropped.
            DealReturn response = User.Api.OnDealReturn(data);

            if (response != null)
            {
                // Only in the own-data mode can a fill be parked. Otherwise it goes straight to
                // ProcessDealReturn.
                if (isOnlySelfData)
                {
                    // The dictionary is chosen by the same Hong Kong connect split as for order returns, so
                    // fills and orders agree on where an order is looked up.
                    var dict = (response.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || response.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS) ? HKEntrustDictionary : EntrustDictionary;
                    // Parked fills build up per EntrustNo in arrival order. Two fills for order 5
                    // that arrive before order 5 is cached leave a list of two under key 5.
                    if (dict.ContainsKey(response.EntrustNo))
                        ProcessDealReturn(response);
                    else lock (UnknowSelfDealReturns)
                        UnknowSelfDealReturns.GetOrAdd(response.EntrustNo, no => new List<DealReturn>()).Add(response);
                }
                else
                    ProcessDealReturn(response);
            }
        }
        #endregion
    }
}
