/*
 * Keeps one securities account's live order book in step with pushed trade messages. Entrust and
 * deal topics are subscribed with a filter on the user's fund account. Incoming messages are
 * routed by comparing their topic name with configured names. Entrust and deal returns become
 * EntrustQryResponse records, cached in EntrustDictionary or, for exchange type "G"/"g", in
 * HKEntrustDictionary. Each record is merged under EntrustLocker and a SecuEntrustUpdateMessage is
 * published. An InitDataMessage clears every cache on a background thread.
 */
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Information;
using QUABERIX.Common.Config;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// [P]普通交易[P]
    /// </summary>
    public class PTradeTradeData : SecuTradeData
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PTradeTradeData(SecuUser user)
            : base(user)
        {
            // The reset handler is registered as soon as the object exists, so an InitDataMessage
            // published at any later point clears this account's order and deal caches.
            SetMessageSubscribe();
        }

        /// <summary>
        /// 订阅委托
        /// </summary>
        /// <param name="subscriber"></param>
        protected override void SubscribeEntrust(IMC2Subscriber subscriber)
        {
            // The same settings key is compared in OnMessageHandler to route entrust messages, so
            // both places read one topic name.
            var topicname = SettingService.Read<string>("mc2.topicname.entrust");
            try
            {
                var pa = new MC2SubscribeParameter();
                pa.TopicName = topicname;
                // The filter limits pushes on this topic to the logged-in user's fund account.
                pa.SetFilter("FUND_ACCOUNT", User.FundAccount);
                subscriber.Subscribe(pa,10000);
            }
            catch (System.Exception ex)
            {
                // The failure is logged and shown to the user instead of being rethrown, so the
                // deal subscription and the rest of the session still go ahead.
                UcfContext.LogException(ex);
                Notification.Error(string.Format("委托回报订阅失败\r\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// 订阅成交
        /// </summary>
        /// <param name="subscriber"></param>
        protected override void SubscribeDeal(IMC2Subscriber subscriber)
        {
            // This follows the entrust subscription, but reads the deal topic key that
            // OnMessageHandler also compares.
            var topicname = SettingService.Read<string>("mc2.topicname.deal");
            try
            {
                var pa = new MC2SubscribeParameter();
                pa.TopicName = topicname;
                pa.SetFilter("FUND_ACCOUNT", User.FundAccount);
                subscriber.Subscribe(pa,10000);
            }
            catch (System.Exception ex)
            {
                // As with the entrust topic, a failure here is reported and swallowed, so the
                // entrust subscription is unaffected.
                UcfContext.LogException(ex);
                Notification.Error(string.Format("成交回报订阅失败\r\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// 消息订阅回调
        /// </summary>
        /// <param name="subscribeID"></param>
        /// <param name="data"></param>
        /// <param name="appendData"></param>
        protected override void OnMessageHandler(int subscribeID, byte[] data, SubscribeRecvData appendData)
        {
            //处理各类回调
            var topicName = appendData.TopicName;
            // Each branch reads its topic name from settings again when it is tested. A topic that
            // matches none of the keys is ignored without any message. If two keys hold the same
            // name, the earlier branch takes the message.
            if (topicName == SettingService.Read<string>("mc2.topicname.entrust"))//委托回报
            {
                // The raw payload bytes go to the handler unchanged, and any decoding is left to
                // that handler.
                HandleEntrustReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.deal"))//成交回报
            {
                HandleDealReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.holdingchange"))//持仓变更
            {
                HandleHoldingChangeReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.clientlogout"))//客户端登出
            {
                HandleClientLogoutReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.autosett"))//交易自动轧差
            {
                HandleAutoSettReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.noticepush"))//重要通知
            {
                HandleNoticPushReturn(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.riskwarn"))//风控提示
            {
                HandleRiskWarnPush(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.riskstocknotice"))//风控提示
            {
                // This branch has the same inline comment as the one above, but it reads a
                // separate settings key and calls a separate handler.
                HandleRiskStockNoticePush(data);
            }
            else if (topicName == SettingService.Read<string>("mc2.topicname.quantservernotice"))//量化服务变更通知
            {
                HandleQuantServerChangeNoticePush(data);
            }
        }

        /// <summary>
        /// 处理委托回报
        /// </summary>
        /// <param name="ret"></param>
        protected override void HandleEntrustReturn(EntrustReturn ret)
        {
            //报价单、一键下单造成的委托
            if (ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && ret.ExchangeType == "H" &&
                (ret.EntrustProp == "6" || ret.EntrustProp == "E" || ret.EntrustProp == "W" || ret.EntrustProp == "U") ||
                 (!string.IsNullOrEmpty(ret.EntrustProp) && "1}[]".Contains(ret.EntrustProp)) ||
                 (ret.EntrustBS == ' ' && ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && ret.ExchangeType == "@") ||
                 (ret.ExchangeType == "@" && ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && @"!,""#$%".Contains(ret.EntrustProp)) ||
                 ret.EntrustProp == "4" || ret.EntrustProp == "8" ||
                  ret.EntrustProp == ":" || ret.EntrustProp == ";" ||
                  (ret.ExchangeType == "H" && ret.EntrustProp == "6"))
            {
                // Returns matched by the filter above are neither cached nor published. Only
                // NeedUpdate is set from IsUpdateFundHold. Because && binds tighter than ||, the
                // first clause needs repository stock type, exchange "H" and one of four props
                // together.
                NeedUpdate = IsUpdateFundHold;
                return;
            }
            // The exchange-type test is case-sensitive, which is why both "G" and "g" are checked.
            // The same test picks the HK dictionary in HandleDealReturn.
            var isHK = ret.ExchangeType == "G" || ret.ExchangeType == "g";
            // A fresh record is always built, but it is stored only when the order number is new.
            // For an existing key the cached object is updated and returned, and the fresh record
            // is dropped.
            var dict = ToEntrustResponse(ret, isHK);
            // For entrust types other than '0' and '2', entrust stays as this fresh record, so the
            // message is built from a record that was never cached.
            var entrust = dict;

            if (ret.EntrustType == '0')//普通委托
            {
                if (isHK)
                {
                    // On an existing key only time, price, hash and asset prop are refreshed here.
                    // The status and amounts are merged later, inside the lock, by
                    // CopyEntrustToDealEntrust.
                    entrust = HKEntrustDictionary.AddOrUpdate(ret.EntrustNo, dict,
                        (key, value) =>
                        {
                            value.EntrustTime = ret.EntrustTime;
                            value.EntrustPrice = ret.EntrustPrice;
                            value.HashValue = ret.HashValue;
                            value.AssetProp = User.AssetProp;
                            return value;
                        });
                }
                else
                {
                    entrust = EntrustDictionary.AddOrUpdate(ret.EntrustNo,  dict,
                        (key, value) =>
                        {
                            value.EntrustTime = ret.EntrustTime;
                            value.EntrustPrice = ret.EntrustPrice;
                            value.HashValue = ret.HashValue;
                            value.AssetProp = User.AssetProp;
                            return value;
                        });
                }
            }
            else if (ret.EntrustType == '2')//撤单委托
            {
                // A cancel return with ReportNo 0 cannot be matched to its original order. It is
                // dropped before NeedUpdate is set, so no refresh is requested either.
                if (ret.ReportNo == 0)
                {
                    return;
                }
                if (isHK)
                {
                    // This is a linear scan of the cached orders. The cancel is applied to the
                    // original order's record, not stored under its own key. If two orders share a
                    // ReportNo, the first one found is used.
                    entrust = HKEntrustDictionary.Values.FirstOrDefault(e => e.ReportNo == ret.ReportNo);
                }
                else
                {
                    entrust = EntrustDictionary.Values.FirstOrDefault(e => e.ReportNo == ret.ReportNo);
                }
                if (entrust == null)
                {
                    // A cancel whose original order is not in the cache is dropped silently.
                    return;
                }
            }

            // The header fields come from the return and the user, and only this entrust message
            // carries HashValue.
            var msg = new SecuEntrustUpdateMessage() { FundAccount = User.FundAccount, IsHKEntrust = isHK, AssetProp = User.AssetProp, AccountCode = ret.AccountCode, EntrustReference = ret.EntrustReference, HashValue = ret.HashValue };
            // The deal handler takes the same EntrustLocker. Merging and copying the status and
            // amounts inside it means the message shows one consistent state of the record.
            lock (EntrustLocker)
            {
                CopyEntrustToDealEntrust(entrust, ret);
                msg.EntrustStatus = entrust.EntrustStatus;
                msg.BusinessAmount = entrust.BusinessAmount;
                msg.BusinessBalance = entrust.BusinessBalance;
                msg.BusinessPrice = entrust.BusinessPrice;
                msg.WithdrawAmount = entrust.WithdrawAmount;
            }
            // EntrustInfo refers to the live cached object, so subscribers can see later changes
            // to it. The scalar fields on msg stay as the snapshot taken under the lock.
            msg.EntrustInfo = entrust;
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(msg);
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 处理成交回报
        /// </summary>
        /// <param name="ret"></param>
        protected override void HandleDealReturn(DealReturn ret)
        {
            // This is the same exclusion filter as for entrust returns, with EntrustProp "/" added
            // here only. Matching deals just set NeedUpdate.
            if (ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && ret.ExchangeType == "H" && (ret.EntrustProp == "6" || ret.EntrustProp == "E" || ret.EntrustProp == "W" || ret.EntrustProp == "U") || (!string.IsNullOrEmpty(ret.EntrustProp) && "1}[]".Contains(ret.EntrustProp)) || (ret.EntrustBS == ' ' && ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && ret.ExchangeType == "@") || (ret.ExchangeType == "@" && ret.StockType == TradeHelperBase.STOCKBUSITYPE_REPOSITORY && @"!,""#$%".Contains(ret.EntrustProp)) || ret.EntrustProp == "4" || ret.EntrustProp == "/" || ret.EntrustProp == "8" || ret.EntrustProp == ":" || ret.EntrustProp == ";" || (ret.ExchangeType == "H" && ret.EntrustProp == "6"))
            {
                NeedUpdate = IsUpdateFundHold;
                return;
            }
            // Only a plain fill (RealType '0', RealStatus '0') is recorded as a deal. For UST and
            // LDPUST nodes BusinessTime is divided by 1000 first. That change stays on ret, so the
            // record built below also gets the scaled time as its EntrustTime.
            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                if (User.NodeType == NodeType.UST ||User.NodeType == NodeType.LDPUST)
                {
                    ret.BusinessTime /= 1000;
                }
                InsertDealInfo(ret);
            }
            // Deals with prop "Z" stop here unless their stock code is in ETFStockCodeDictionary.
            // By then the fill has already been recorded, and NeedUpdate is not set on this path.
            if (ret.EntrustProp == "Z" && !ETFStockCodeDictionary.ContainsKey(ret.StockCode))
            {
                return;
            }
          // isAddNew decides whether a deal also updates the order cache. With SysVersionNo
          // exactly "", UST, LDPUST and KCXP give false. Otherwise only KCXP gives false. So KCXP
          // never updates the cache from deals, and UST/LDPUST do so only when a version is set. A
          // null SysVersionNo takes the second branch.
          var  isAddNew=true;
          if (User.SysVersionNo == "")
          {
              if (User.NodeType != NodeType.UST && User.NodeType != NodeType.LDPUST && User.NodeType != NodeType.KCXP)
              {
                  isAddNew = true;
              }else
              {
                  isAddNew = false;
              }
          }else
          {
              if (User.NodeType != NodeType.KCXP)
              {
                  isAddNew = true;
              }else
              {
                  isAddNew=false;
              }
          }
            if (isAddNew)
            {
                var isHK = ret.ExchangeType == "G" || ret.ExchangeType == "g";
                var dict = ToEntrustResponse(ret, isHK);

                // The key depends on RealType: EntrustNo for '0' and WithdrawNo for '2'. Any other
                // RealType keeps the empty string, so all such deals share the "" entry.
                var key = string.Empty;
                if (ret.RealType == '0')
                {
                    key = ret.EntrustNo;
                }
                else if (ret.RealType == '2')
                {
                    key = ret.WithdrawNo;
                }
                EntrustQryResponse entrust;
                if (isHK)
                {
                    // The update delegate returns the existing value unchanged, so an existing
                    // order keeps its fields and only UpdateEntrustInfo changes it. A new key
                    // stores the record built from the deal.
                    entrust = HKEntrustDictionary.AddOrUpdate(key,  dict, (_, value) => value);
                }
                else
                {
                    entrust = EntrustDictionary.AddOrUpdate(key,  dict, (_, value) => value);
                }
                var msg = new SecuEntrustUpdateMessage() { FundAccount = User.FundAccount, IsHKEntrust = isHK, AssetProp = User.AssetProp, AccountCode = ret.AccountCode, EntrustReference = ret.EntrustReference };
                // This is the same lock HandleEntrustReturn uses, so entrust and deal merges on
                // one record are serialized.
                lock (EntrustLocker)
                {
                    UpdateEntrustInfo(entrust, ret);
                    msg.EntrustStatus = entrust.EntrustStatus;
                    msg.BusinessPrice = entrust.BusinessPrice;
                    msg.BusinessAmount = entrust.BusinessAmount;
                    msg.BusinessBalance = entrust.BusinessBalance;
                    msg.WithdrawAmount = entrust.WithdrawAmount;
                }
                msg.EntrustInfo = entrust;
                EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(msg);
            }
            // NeedUpdate is set whether or not the cache was touched, on every path except the
            // early "Z" return.
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 统一更新委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <param name="ret"></param>
        protected override void UpdateEntrustInfo(EntrustQryResponse entrust, DealReturn ret)
        {
            // A deal whose stock code differs from the cached order leaves the order untouched.
            // This matters when keys such as the shared empty key map unrelated deals to one
            // record.
            if (ret.StockCode != entrust.StockCode)
            {
                return;
            }

            // A blank type, either the zero char or a space, never overwrites the cached type.
            // NORRAVEX and ABOSS nodes never take the entrust type from deals.
            if(User.NodeType!= NodeType.NORRAVEX && User.NodeType != NodeType.ABOSS && ret.EntrustType!=0
                   && ret.EntrustType != ' ')
            {
                entrust.EntrustType = ret.EntrustType;
            }

            // For the listed node types the order keeps the prop it already has. All other node
            // types take the deal's prop.
            if (User.NodeType != NodeType.O32 && User.NodeType != NodeType.BELRALOR && User.NodeType != NodeType.ABOSS && User.NodeType != NodeType.ABOSS5 && User.NodeType!=NodeType.ATP)
            {
                entrust.EntrustProp = ret.EntrustProp;
            }

            // The unit step turns amount times price into money. Average prices below are money
            // divided by amount times step, so step and price must agree in units.
            var stockAmountunitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);

            // Only a non-blank cancel reason replaces the cached one, so a later empty reason does
            // not wipe an earlier one.
            if (!string.IsNullOrEmpty(ret.CancelInfo.Trim()))
            {
                entrust.CancelInfo = ret.CancelInfo;
            }
            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                #region 成交回报

                // sum is the money value of the fills already counted. Example with step 1: 100
                // filled at 10.00 gives 1000. A new fill of 200 at 10.30 makes the amount 300 and
                // the average (1000+2060)/300 = 10.20. If EntrustAmount is 300, the status becomes
                // '8' and EntrustingAmount becomes 0.
                var sum = entrust.BusinessPrice * entrust.BusinessAmount * stockAmountunitStep;
                // Once the order is marked '5', amounts, balance and the average price stop
                // changing, but the status checks below still run.
                if (entrust.EntrustStatus != '5')
                {
                    entrust.BusinessAmount += ret.BusinessAmount;
                    entrust.BusinessBalance += ret.BusinessBalance;
                }
                if (entrust.BusinessAmount > 0)
                {
                    if (entrust.EntrustStatus != '5')
                    {
                        entrust.BusinessPrice = (sum + ret.BusinessPrice * ret.BusinessAmount * stockAmountunitStep) / (entrust.BusinessAmount * stockAmountunitStep);
                    }
                    if (entrust.BusinessAmount >= entrust.EntrustAmount)
                    {
                        // This full-fill check also runs for a record already in '5'. Its amount
                        // is then capped at EntrustAmount and it moves to '8'.
                        entrust.EntrustStatus = '8';
                        entrust.BusinessAmount = entrust.EntrustAmount;
                        entrust.EntrustingAmount = 0;
                    }
                    else if (entrust.EntrustStatus != '5')
                    {
                        // A partly filled order gets '7' and its remaining open amount. A record
                        // in '5' keeps its status here.
                        entrust.EntrustStatus = '7';
                        entrust.EntrustingAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                    }
                }
                #endregion
            }
            else if (ret.RealType == '0' && ret.RealStatus == '4')
            {
                //成交撤销回报
                var sum = entrust.BusinessPrice * entrust.BusinessAmount * stockAmountunitStep;
                // Unlike a plain fill, there is no '5' guard here. The deal's amount and balance
                // are always added, and the status is taken directly from the deal.
                entrust.BusinessAmount += ret.BusinessAmount;
                entrust.BusinessBalance += ret.BusinessBalance;

                if (entrust.BusinessAmount > 0)
                {
                    // When the amount falls to zero or below, the average price is left as it was,
                    // which avoids dividing by zero.
                    entrust.BusinessPrice = (sum + ret.BusinessPrice * ret.BusinessAmount * stockAmountunitStep) / (entrust.BusinessAmount * stockAmountunitStep);
                }
                entrust.EntrustingAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                // EntrustingAmount is recomputed from the new total before the deal's status is
                // applied.
                entrust.EntrustStatus = ret.EntrustStatus;
            }
            else if (ret.RealType == '0' && ret.RealStatus == '2')
            {
                //废单回报
                entrust.EntrustingAmount = 0;
                // For a rejected order only the open amount and the status change. The fill totals
                // already counted stay as they are.
                entrust.EntrustStatus = '9';
            }
            else if (ret.RealType == '2' && ret.RealStatus == '0')
            {
                //撤单成交回报
                entrust.WithdrawAmount = Math.Abs(ret.BusinessAmount);
                // Math.Abs makes the sign of the reported amount irrelevant. Example: 1000 ordered
                // and a cancel of -400 give WithdrawAmount 400 and BusinessAmount 600, then status
                // '5'. If all 1000 are withdrawn, the status is '6'.
                entrust.BusinessAmount = entrust.EntrustAmount - Math.Abs(ret.BusinessAmount);
                entrust.EntrustingAmount = 0;
                if (entrust.BusinessAmount > 0)
                {
                    if (entrust.BusinessPrice > 0)
                    {
                        entrust.BusinessBalance = entrust.BusinessAmount * entrust.BusinessPrice * stockAmountunitStep;
                    }
                    else
                    {
                        // With no average fill price yet, the entrust price is used for both the
                        // balance and the business price.
                        entrust.BusinessBalance = entrust.BusinessAmount * entrust.EntrustPrice * stockAmountunitStep;
                        entrust.BusinessPrice = entrust.EntrustPrice;
                    }
                    entrust.EntrustStatus = '5';
                }
                else
                {
                    entrust.EntrustStatus = '6';
                }
                // A successful cancel clears any failure flag left by an earlier rejected cancel.
                entrust.WithdrawErrorFlag = false;
                entrust.WithdrawErrorInfo = string.Empty;
            }
            else if (ret.RealType == '2' && ret.RealStatus == '2')
            {
                //撤单废单回报
                if (entrust.EntrustStatus == '4')
                {
                    // This undoes the pending-cancel marks that CopyEntrustToDealEntrust sets ('7'
                    // to '4' and '2' to '3'), so the order returns to its status before the
                    // cancel.
                    entrust.EntrustStatus = '7';
                }
                if (entrust.EntrustStatus == '3')
                {
                    entrust.EntrustStatus = '2';
                }
                entrust.WithdrawErrorFlag = true;
                entrust.WithdrawErrorInfo = ret.CancelInfo;
                // IsUpdate set to true stops CopyEntrustToDealEntrust from marking the order
                // pending-cancel again on later cancel entrust returns.
                entrust.IsUpdate = true;
            }
        }


        private EntrustQryResponse ToEntrustResponse(EntrustReturn ret, bool isHK)
        {
            // A blank stock name is looked up by code and exchange type. ret itself is changed, so
            // later steps that read ret see the filled-in name.
            if (string.IsNullOrEmpty(ret.StockName.Trim()))
            {
                ret.StockName = MarketExchangeTypeHelper.GetStockName(ret.StockCode, ret.ExchangeType);
            }
            // HK returns with a blank prop default to "0". This also changes ret, which
            // CopyEntrustToDealEntrust later copies from.
            if (isHK && string.IsNullOrEmpty(ret.EntrustProp.Trim()))
            {
                ret.EntrustProp = "0";
            }

            // EntrustingAmount starts at the full EntrustAmount whatever fills are reported. The
            // CopyEntrustToDealEntrust branch that returns early recomputes it.
            EntrustQryResponse r = new EntrustQryResponse()
            {
                InitDate = ret.InitDate,
                ExchangeType = ret.ExchangeType,
                StockCode = ret.StockCode,
                StockName = ret.StockName,
                EntrustNo = ret.EntrustNo,
                BatchNo = ret.BatchNo,
                EntrustBS = ret.EntrustBS,
                EntrustAmount = ret.EntrustAmount,
                EntrustingAmount = ret.EntrustAmount,
                EntrustPrice = ret.EntrustPrice,
                FundAccount = ret.FundAccount,
                AssetProp = User.AssetProp,
                EntrustStatus = ret.EntrustStatus,
                EntrustType = ret.EntrustType,
                EntrustTime = ret.EntrustTime,
                EntrustProp = ret.EntrustProp,
                BusinessPrice = ret.BusinessPrice,
                BusinessBalance = ret.BusinessBalance,
                BusinessAmount = ret.BusinessAmount,                
                OrderId = ret.OrigOrderId,
                OrigOrderId = ret.OrigOrderId,
                ReportNo = ret.ReportNo,
                CancelInfo = ret.CancelInfo,
                IsUpdate = false,
                IsGetResponse = false,
                ClientName = User.ClientName,
                WithdrawAmount = ret.WithdrawAmount,
                HashValue = ret.HashValue
            };

            // AccountCode is not assigned in the initializer, so a null is replaced with an empty
            // string here.
            if (r.AccountCode == null)
            {
                r.AccountCode = string.Empty;
            }

            if (r.InitDate == 0)
            {
                // A missing trade date falls back to the user's InitDate. If that is also 0,
                // today's local date is used as an eight-digit yyyyMMdd integer.
                r.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
            }
            if(User.NodeType == NodeType.UST || User.NodeType == NodeType.LDPUST)
            {
                r.BusinessAmount = ret.BusinessAmount;
            }

            return r;
        }

        /// <summary>
        /// This overload builds a cache record from a deal instead of an entrust return. It is used
        /// only when a deal arrives for a key the cache may not hold yet.
        /// </summary>
        private EntrustQryResponse ToEntrustResponse(DealReturn ret, bool isHK)
        {
            if (isHK && string.IsNullOrEmpty(ret.EntrustProp.Trim()))
            {
                ret.EntrustProp = "0";
            }

            // BusinessAmount and BusinessBalance are not set, so a new record starts from its
            // defaults and UpdateEntrustInfo adds this deal to them. EntrustTime comes from the
            // deal's BusinessTime.
            EntrustQryResponse r = new EntrustQryResponse()
            {
                InitDate = ret.InitDate,
                ExchangeType = ret.ExchangeType,
                StockCode = ret.StockCode,
                StockName = ret.StockName,
                EntrustNo = ret.EntrustNo,
                BatchNo = ret.BatchNo,
                EntrustBS = ret.EntrustBS,
                EntrustAmount = ret.EntrustAmount,
                FundAccount = ret.FundAccount,
                AssetProp = User.AssetProp,
                EntrustPrice = ret.EntrustPrice,
                EntrustStatus = ret.EntrustStatus,
                EntrustType = ret.EntrustType,
                EntrustTime = ret.BusinessTime,
                EntrustProp = ret.EntrustProp,
                OrderId = ret.OrderId,
                OrigOrderId = ret.OrigOrderId,
                BusinessPrice = ret.BusinessPrice,
                IsUpdate = false,
                IsGetResponse = false,
                ClientName = User.ClientName
            };

            if (r.AccountCode == null)
            {
                r.AccountCode = string.Empty;
            }
            if (r.InitDate == 0)
            {
                r.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
            }

            if (ret.RealType == '2')
            {
                // For cancel deals the record's order number becomes WithdrawNo, matching the key
                // HandleDealReturn stores it under.
                r.EntrustNo = ret.WithdrawNo;
            }

            if (string.IsNullOrEmpty(r.StockName.Trim()))
            {
                // The name lookup runs on the record here, not on ret, so the deal itself keeps
                // its blank name.
                r.StockName = MarketExchangeTypeHelper.GetStockName(r.StockCode, r.ExchangeType);
            }

            if (r.ExchangeType == "G" || r.ExchangeType == "g")
            {
                if (string.IsNullOrEmpty(ret.EntrustProp.Trim()))
                {
                    r.EntrustProp = "0";
                }
            }

            return r;
        }



        private void CopyEntrustToDealEntrust(EntrustQryResponse entrust, EntrustReturn ret)
        {
            if (!string.IsNullOrEmpty(ret.CancelInfo.Trim()))
            {
                entrust.CancelInfo = ret.CancelInfo;
            }

            // Records in '5', '6', '8' or '9', the statuses UpdateEntrustInfo sets when an order
            // ends, only get time and price refreshed. For KCXP the business price is taken from
            // the return, or else computed as balance / amount / step, with 0 when the amount is
            // 0.
            if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6' || entrust.EntrustStatus == '8' || entrust.EntrustStatus == '9')
            {
                entrust.EntrustTime = ret.EntrustTime;
                entrust.EntrustPrice = ret.EntrustPrice;
                if (User.NodeType == NodeType.KCXP)
                {
                    if (ret.BusinessPrice != 0)
                    {
                        entrust.BusinessPrice = ret.BusinessPrice;
                    }
                    else
                    {
                        var stockAmountunitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                        entrust.BusinessPrice = ret.BusinessAmount == 0 ? 0 : (ret.BusinessBalance / ret.BusinessAmount / stockAmountunitStep);
                    }
                }
            }
            else
            {
                if (ret.EntrustType == '0')
                {
                    // The status mostly only moves forward, by ordinal char comparison: cached '2'
                    // with return '7' becomes '7', but cached '7' with return '2' stays '7'. The
                    // exceptions always apply: '7' may move back to '4' or '5', '+' and '-' always
                    // apply, and a cached 'C' is always replaced.
                    if (ret.EntrustStatus > entrust.EntrustStatus || (entrust.EntrustStatus == '7' && ret.EntrustStatus == '4') || (entrust.EntrustStatus == '7' && ret.EntrustStatus == '5') || ret.EntrustStatus == '+' || ret.EntrustStatus == '-' || entrust.EntrustStatus == 'C')
                    {
                        entrust.EntrustStatus = ret.EntrustStatus;
                    }

                    // For these node and version combinations the fill totals come from the
                    // entrust return. The larger of the cached and reported BusinessAmount is
                    // kept, so fills already counted from deal pushes are never reduced.
                    if ((User.NodeType == NodeType.UST && User.SysVersionNo == "") || (User.NodeType == NodeType.LDPUST && User.SysVersionNo == "") || User.NodeType == NodeType.O32 || User.NodeType == NodeType.KCXP||User.NodeType==NodeType.XTP)
                    {
                        if (ret.BusinessAmount > entrust.BusinessAmount)
                        {
                            entrust.BusinessAmount = ret.BusinessAmount;
                            entrust.BusinessBalance = ret.BusinessBalance;
                            if (ret.BusinessPrice != 0)
                            {
                                entrust.BusinessPrice = ret.BusinessPrice;
                            }
                            else
                            {
                                var stockAmountunitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                                // This branch runs only when the reported amount exceeds the
                                // cached one. Example with step 1: a balance of 30600 over an
                                // amount of 300 gives 102.
                                entrust.BusinessPrice = ret.BusinessBalance / ret.BusinessAmount / stockAmountunitStep;
                            }
                        }
                        if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6')
                        {
                            // A non-zero reported withdrawal sets the withdrawn amount and makes
                            // filled = ordered - withdrawn. Otherwise the withdrawn amount is
                            // inferred as ordered - filled.
                            if (ret.WithdrawAmount != 0)
                            {
                                entrust.WithdrawAmount = ret.WithdrawAmount;
                                entrust.BusinessAmount = ret.EntrustAmount - ret.WithdrawAmount;
                            }
                            else
                            {
                                entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                            }


                            entrust.BusinessBalance = ret.BusinessBalance;
                        }
                        else
                        {
                            entrust.EntrustTime = ret.EntrustTime;
                            entrust.EntrustPrice = ret.EntrustPrice;
                            entrust.EntrustProp = ret.EntrustProp;
                        }
                        // The open amount is what remains after fills and withdrawals, and 0 for
                        // '9'. Example: 1000 ordered, 600 filled and 0 withdrawn leave 400.
                        entrust.EntrustingAmount = entrust.EntrustStatus == '9' ? 0 : entrust.EntrustAmount - entrust.BusinessAmount - entrust.WithdrawAmount;

                        // Returning here skips the generic copy below, so for these nodes the
                        // entrust type is never overwritten from the return.
                        return;
                    }

                    // Other nodes copy only the order's terms. Amounts stay as deal pushes left
                    // them.
                    entrust.EntrustTime = ret.EntrustTime;
                    entrust.EntrustType = ret.EntrustType;
                    entrust.EntrustProp = ret.EntrustProp;
                    entrust.EntrustPrice = ret.EntrustPrice;
                }
                else if (ret.EntrustType == '2' && entrust.IsUpdate == false)
                {
                    // A cancel request that is acknowledged with status '2' marks its original
                    // order pending-cancel. Statuses up to '2' by ordinal become '3', and '7'
                    // becomes '4'. UpdateEntrustInfo reverses these marks if the cancel is
                    // rejected.
                    if (entrust.EntrustStatus <= '2' && ret.EntrustStatus == '2')
                    {
                        entrust.EntrustStatus = '3';
                    }
                    else if (entrust.EntrustStatus == '7' && ret.EntrustStatus == '2')
                    {
                        entrust.EntrustStatus = '4';
                    }
                }
            }
        }

        #region 重置数据
        /// <summary>
        /// 订阅消息响应
        /// </summary>
        private void SetMessageSubscribe()
        {
            // The reset runs on a background thread, not the publisher's thread, so clearing does
            // not block whoever publishes InitDataMessage.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe((msg) =>
            {
                ResetData();
            }, null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        private void ResetData()
        {
            // This clears the domestic and HK order and deal caches, both deal hash sets and both
            // lists of unknown returns. After that, later pushes rebuild records from scratch.
            HKEntrustDictionary.Clear();
            EntrustDictionary.Clear();
            DealDictionary.Clear();
            HKDealDictionary.Clear();
            DealReturnHashSet.Clear();
            HKDealReturnHashSet.Clear();
            UnknowSelfEntrustReturns.Clear();
            UnknowSelfDealReturns.Clear();
        }
        #endregion
    }
}
