/*
 * Handles pushed messages and trade returns for one securities account. Byte-buffer pushes are
 * read field by field through an unpacker that is always released, mapped to a response object,
 * logged as JSON and published on the event aggregator. Order answers, order returns and fill
 * returns all meet in one cached order per order number, kept in HKEntrustDictionary for exchange
 * types TH and YS and in EntrustDictionary otherwise. Since these can arrive in any order, each
 * path reuses an existing cached instance, and the IsUpdate flag set by fill returns stops a later
 * order or withdrawal return from overwriting a fill-derived status. Snapshots of order fields for
 * update messages are taken under EntrustLocker.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class SecuTradeData : TradeData
    {
        /// <summary>
        /// 处理持仓变动信息
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleHoldingChangeReturn(byte[] data)
        {
            // info stays null when the buffer is empty, so nothing is logged or published in that
            // case.
            MajorShareholderQryResponse info = null;
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                info = new MajorShareholderQryResponse
                {
                    FundAccount = unpacker.GetStr("Khh"),
                    ExchangeType = unpacker.GetStr("Market"),
                    StockCode = unpacker.GetStr("Stkcode"),
                    EntrustBS = unpacker.GetChar("EntrustBs"),
                    PlanAmount = unpacker.GetInt("PlanAmount"),
                    OrderAmount = unpacker.GetInt("ChushiAmount"),
                    BusinessAmount = unpacker.GetInt("BusinessAmount"),
                    BeginDate = unpacker.GetInt("BeginDate"),
                    EndDate = unpacker.GetInt("EndDate"),
                    PositionStr = unpacker.GetStr("PositionStr"),
                };
            }
            // The unpacker is released on both paths, including an empty buffer, before anything
            // is published.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);

            if (info != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(info), "持仓变动推送");
                // Subscribers receive the whole parsed record; the same record was logged just
                // above.
                EventAggregator.GetEvent<PubSubEvent<HoldingChangeReturnMessage>>().Publish(new HoldingChangeReturnMessage
                {
                    HoldingChangeReturn = info
                });
            }
        }

        /// <summary>
        /// 强制客户端强制退出
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleClientLogoutReturn(byte[] data)
        {
            // These start as defaults and are overwritten only from a non-empty buffer.
            string fundAccount = string.Empty;
            char assetProp = '\0';
            string opStation = string.Empty;
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                fundAccount = unpacker.GetStr("Khh");
                assetProp = unpacker.GetChar("AssetProp");
                opStation = unpacker.GetStr("OpStation");
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            // All three pushed fields must equal the current user's account, asset property and
            // station; a push for any other login of the same account is ignored.
            if (fundAccount == User.FundAccount && assetProp == User.AssetProp && opStation == User.OpStation)
            {
                // When this trade data belongs to the global securities user, the whole
                // application is asked to exit; any other securities account only gets a
                // ClientLogoutMessage naming it, with UserType.Secu.
                if (User == ((Global)Bribebex.WPF.Core.IoC.Get<IGlobal>()).SecuUser)
                {
                    EventAggregator.GetEvent<PubSubEvent<ExistMessage>>().Publish(new ExistMessage
                    {
                        Remark = "当前账户已在其他地方登陆,将要退出系统"
                    });
                }
                else
                {
                    var clientLogoutMessage = new ClientLogoutMessage()
                    {
                        FundAccount = User.FundAccount,
                        UserType = UserType.Secu,
                    };

                    EventAggregator.GetEvent<PubSubEvent<ClientLogoutMessage>>().Publish(clientLogoutMessage);
                }
            }
        }

        /// <summary>
        /// 自动退出推送
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleAutoSettReturn(byte[] data)
        {
            /*
            TITAN_KCBP D_29_1	1	0:查询成功 1:查询成功 2:查询失败   
            TITAN_KCBP V_452703048	29	0:证券 1:票据 2:保证金 5:账户
            TITAN_KCBP `Sys_Reqid`	7	内部请求序号   
            TITAN_KCBP `Sys_Rspid`	7	请求应答请求orsp_id   
            TITAN_KCBP `Sys_RspIndex`	3	应答包个数--当前应答的包序号   
            TITAN_KCBP `Sys_RspCount`	3	应答包个数   
            TITAN_KCBP `Sys_Type`	9	货币类型   
            TITAN_KCBP `Sys_Flag`	4	[操作标志:新增NEW 修改UPD 删除DEL  添加应答ANS]   
            TITAN_KCBP `Sys_Tid`	s32	事务Id   
            TITAN_KCBP c_550103	11	客户机终端IP
            TITAN_KCBP workstation	80	操作站点   
            TITAN_KCBP funcid	4	功能ID   
            TITAN_KCBP c_520101	12	客户的资产账户
            TITAN_KCBP khqz	40	客户姓名   
            TITAN_KCBP opcode	10	操作码   
            TITAN_KCBP content	250	回传应答内容   
            TITAN_KCBP wbfr	2048	回传应答内容
            TITAN_KCBP ypxx	2048	回传应答内容-压像数据
            E_388_106	0	AUTOSETT_STATUS-用于操作站点互踢   
            */
            char autoSett_Status = '\0';
            // The status stays '\0' for an empty buffer, which matches neither checked value.
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                autoSett_Status = unpacker.GetChar("E_388_106");
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            // Only status '1' or '3' publishes an exit request; every other value, including an
            // empty buffer, does nothing.
            if (autoSett_Status == '1' || autoSett_Status == '3')
            {
                EventAggregator.GetEvent<PubSubEvent<ExistMessage>>().Publish(new ExistMessage
                {
                    Remark = "有其他客户端自动退出推送"
                });
            }
        }

        /// <summary>
        /// 系统通知
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleNoticPushReturn(byte[] data)
        {
            // InitDate is filled from the NoticeID field, with 0 when it is absent.
            TerminalNoticeQryResponse bull = null;
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                bull = new TerminalNoticeQryResponse
                {
                    InitDate = unpacker.GetInt("NoticeID", 0),
                    BullNo = unpacker.GetStr("BullNo"),
                    BullTitle = unpacker.GetStr("BullTitle"),
                    BullContent = unpacker.GetStr("BullContent"),

                    StartDate = unpacker.GetInt("Send_Startdate"),
                    EndDate = unpacker.GetInt("Send_Enddate"),
                    UpdateDate = unpacker.GetInt("UpdateDate"),
                    UpdateTime = unpacker.GetInt("UpdateTime"),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            if (bull != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(bull), "系统通知推送");
                // The notification carries only the title inside a formatted text; the full record
                // goes only to the log.
                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
                {
                    NotificationType = NotificationType.TerminalNotice,
                    Message = string.Format("收到新系统通知:{0}", bull.BullTitle)
                });
            }
        }

        /// <summary>
        /// 风险预警推送
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleRiskWarnPush(byte[] data)
        {
            /*
            TITAN_KCBP funcid	4	功能ID   
            TITAN_KCBP khh	12	客户号   
            TITAN_KCBP kchname	80	客户名称   
            TITAN_KCBP zjzh	12	资金账号   
            TITAN_KCBP zyxh	10	资源序号   
            TITAN_KCBP khqz	40	客户权限   
            TITAN_KCBP BranchNo	S32	分支机构   
            TITAN_KCBP menucode	s32	菜单代码   
            TITAN_KCBP MenuItemCode	s32	业务类型
            TITAN_KCBP RiskcontrolKind	1	风控类型 2-暂停交易；4-暂停接受 5强行平仓  
            TITAN_KCBP EntrustClob	2048	控制语句
            TITAN_KCBP D_1417_1	1	折算比例类型   
            */
            RiskWarnData riskWarnInfo = null;
            // EntrustClob is read with GetRaw, not as a string.
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                riskWarnInfo = new RiskWarnData
                {
                    BranchNo = unpacker.GetInt("BranchNo"),
                    FundAccount = unpacker.GetStr("Khh"),
                    RiskcontrolKind = unpacker.GetChar("RiskcontrolKind"),
                    EntrustClob = unpacker.GetRaw("EntrustClob"),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            if (riskWarnInfo != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(riskWarnInfo), "风险预警推送");
                // Unlike the system notice, Message here is the whole RiskWarnData object rather
                // than a text.
                EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(new NotifyMessage
                {
                    NotificationType = NotificationType.RiskWarn,
                    Message = riskWarnInfo,

                });
            }
        }

        /// <summary>
        /// 委托返回
        /// </summary>
        /// <param name="ret"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleEntrustReturn(EntrustReturn ret)
        {
            // Only EntrustType '0' (order) and '2' (withdrawal) are handled; any other type is
            // ignored.
            if (ret.EntrustType == '0')
            {
                EntrustQryResponse entrust = null;
                lock (EntrustLocker)
                {
                    // The lookup picks the HK or the ordinary dictionary by ExchangeType and keys
                    // it by EntrustNo.
                    entrust = GetEntrustByNo(ret.EntrustNo, ret.ExchangeType);  
                    if (entrust == null)
                    {
                        // Built only when no answer, query or fill has cached this order yet.
                        // EntrustTime uses integer division, so a ReportTime of 93015123 gives
                        // 93015.
                        entrust = new EntrustQryResponse()
                        {
                            ExchangeType = ret.ExchangeType,
                            StockCode = ret.StockCode,
                            EntrustNo = ret.EntrustNo,
                            BatchNo = ret.BatchNo,
                            EntrustBS = ret.EntrustBS,
                            EntrustAmount = ret.EntrustAmount,
                            EntrustPrice = ret.EntrustPrice,
                            EntrustStatus = ret.EntrustStatus,
                            EntrustType = ret.EntrustType,
                            EntrustTime = ret.ReportTime / 1000,
                            IsUpdate = false
                        };
                        entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
                        // If another thread added the same number in the meantime, AddEntrust
                        // returns that cached instance and this new object is dropped.
                        entrust = AddEntrust(entrust);
                    }
                    // An order that was already cached only takes the pushed status if no fill report
                    // has set it since. AddEntrust has just reset new orders to '2', and here that is
                    // overwritten with the pushed status.
                    // Under the lock that the fill report's update takes, as the two queues run on
                    // their own threads.
                    if (!entrust.IsUpdate)
                    {
                        entrust.EntrustStatus = ret.EntrustStatus;
                    }
                    // The snapshot of status and amounts is taken while the lock is still held, so
                    // it cannot mix values from a fill update running at the same time.
                    EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(new SecuEntrustUpdateMessage
                    {
                        FundAccount = User.FundAccount,
                        AssetProp = User.AssetProp,
                        IsHKEntrust = entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS,
                        EntrustInfo = entrust,
                        EntrustStatus = entrust.EntrustStatus,
                        BusinessAmount = entrust.BusinessAmount,
                        BusinessPrice = entrust.BusinessPrice,
                        BusinessBalance = entrust.BusinessBalance,
                        WithdrawAmount = entrust.WithdrawAmount,
                    });
                }
                // Published after the lock is released, with the cached instance that subscribers
                // share.
                EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(
                    new EntrustReturnMessage { EntrustReturn = entrust, EntrustReturnType = NotificationType.Secu, });
                // The flag is copied from IsUpdateFundHold rather than set to true.
                NeedUpdate = IsUpdateFundHold;
            }
            //撤单返回
            else if (ret.EntrustType == '2')
            {
                // A withdrawal return is matched by the string form of ReportNo, not by EntrustNo.
                EntrustQryResponse entrust = null;
                lock (EntrustLocker)
                {
                    entrust = GetEntrustByNo(ret.ReportNo.ToString(), ret.ExchangeType);
                }
                if (entrust != null)
                {
                    // When a fill report has marked the order, its status is left alone and
                    // nothing is published for this return.
                    if (!entrust.IsUpdate)
                    {
                        // Only '2' becomes '3' and '7' becomes '4'; any other status is kept but
                        // still published.
                        if (entrust.EntrustStatus == '2')//已报
                        {
                            entrust.EntrustStatus = '3';//已报撤
                        }
                        else if (entrust.EntrustStatus == '7')//部成
                        {
                            entrust.EntrustStatus = '4';//部分成交撤单
                        }
                        // Only the publish is under the lock; the status change above is not.
                        lock (EntrustLocker)
                        {
                            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(new SecuEntrustUpdateMessage
                            {
                                FundAccount = User.FundAccount,
                                AssetProp = User.AssetProp,
                                IsHKEntrust = entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS,
                                EntrustInfo = entrust,
                                EntrustStatus = entrust.EntrustStatus,
                                BusinessAmount = entrust.BusinessAmount,
                                BusinessPrice = entrust.BusinessPrice,
                                BusinessBalance = entrust.BusinessBalance,
                                WithdrawAmount = entrust.WithdrawAmount,
                            });
                        }
                        EventAggregator.GetEvent<PubSubEvent<EntrustReturnMessage>>().Publish(
                            new EntrustReturnMessage { EntrustReturn = entrust, EntrustReturnType = NotificationType.Secu, });
                    }
                    // The flag is cleared whether or not it was set, so the next order or
                    // withdrawal return for this order applies its status again.
                    entrust.IsUpdate = false;
                }
            }
        }

        /// <summary>
        /// Returns the cached order for the number, or null when none exists, from the dictionary
        /// chosen by exchange type; callers in this file hold EntrustLocker around it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EntrustQryResponse GetEntrustByNo(string entrustNo, string exchangeType)
        {
            EntrustQryResponse entrust;
            // TH and YS select the HK dictionary everywhere in this file; the same number can
            // exist once in each dictionary.
            var dict = (exchangeType == AssetEnum.EXCHANGE_TYPE_TH || exchangeType == AssetEnum.EXCHANGE_TYPE_YS) ? HKEntrustDictionary : EntrustDictionary;
            if (dict.TryGetValue(entrustNo, out entrust))
            {
                return entrust;
            }
            return null;
        }

        /// <summary>
        /// 将新委托加入委托缓存列表中
        /// </summary>
        /// <param name="entrust">新委托</param>
        /// <returns>该委托号下缓存的委托（委托应答或查询已先加入时，为先加入的那条）</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EntrustQryResponse AddEntrust(EntrustQryResponse entrust)
        {
            // Status and the four business fields are reset before insertion, so a fresh row
            // starts at status '2' with zero filled, zero withdrawn and zero balance.
            entrust.EntrustStatus = '2';
            entrust.BusinessAmount = 0;
            entrust.BusinessPrice = 0;
            entrust.BusinessBalance = 0;
            entrust.WithdrawAmount = 0;
            var dict = (entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS) ? HKEntrustDictionary : EntrustDictionary;
            // GetOrAdd keeps an existing entry, so when the number is already cached the reset
            // above touches only the discarded object and the cached one is returned unchanged.
            return dict.GetOrAdd(entrust.EntrustNo, entrust);
        }

        /// <summary>
        /// 成交返回
        /// </summary>
        /// <param name="ret"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleDealReturn(DealReturn ret)
        {
            //成交返回
            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                // Only a fill with RealType '0' and RealStatus '0' is added to the deal list;
                // reversal and withdrawal reports only update the order.
                InsertDealInfo(ret);
            }
            EntrustQryResponse entrust = null;
            lock (EntrustLocker)
            {
                // A fill can arrive before the order answer or return, so the order is created
                // here from the fill's own fields if needed.
                entrust = GetEntrustByNo(ret.EntrustNo, ret.ExchangeType);
                if (entrust == null)
                {
                    // Unlike the order return path, EntrustTime takes ReportTime unchanged and no
                    // status is set, so AddEntrust's '2' holds until UpdateEntrustInfo runs.
                    entrust = new EntrustQryResponse()
                    {
                        ExchangeType = ret.ExchangeType,
                        StockCode = ret.StockCode,
                        EntrustNo = ret.EntrustNo,
                        BatchNo = ret.BatchNo,
                        EntrustBS = ret.EntrustBS,
                        EntrustAmount = ret.EntrustAmount,
                        EntrustPrice = ret.EntrustPrice,
                        EntrustType = ret.EntrustType,
                        EntrustProp = ret.EntrustProp,
                        EntrustTime = ret.ReportTime
                    };
                    entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
                    entrust = AddEntrust(entrust);
                }
                // Called under the lock, so the fill's changes and its published snapshot do not
                // interleave with an order return for the same order.
                UpdateEntrustInfo(entrust, ret);
            }
            var secuEntrustMessage = new SecuEntrustUpdateMessage();
            // As in the order return path, the flag follows IsUpdateFundHold.
            NeedUpdate = IsUpdateFundHold;
        }

        /// <summary>
        /// 插入成交查询信息
        /// </summary>
        /// <param name="ret"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InsertDealInfo(DealReturn ret)
        {
            // Builds the deal row from the fill; ClientName comes from the current user, not from
            // the return.
            var Deal = new DealQryResponse()
            {
                InitDate = ret.InitDate,
                EntrustNo = ret.EntrustNo,
                BusinessId = ret.BusinessId,
                StockCode = ret.StockCode,
                EntrustBS = ret.EntrustBS,
                FundAccount = ret.FundAccount,
                BusinessPrice = ret.BusinessPrice,
                BusinessAmount = ret.BusinessAmount,
                BusinessBalance = ret.BusinessBalance,
                BusinessTime = ret.BusinessTime,
                ExchangeType = ret.ExchangeType,
                RealType = ret.RealType,
                EntrustProp = ret.EntrustProp,
                EntrustType = ret.EntrustType,
                AccountCode = ret.AccountCode,
                ClientName = User.ClientName,
                HashValue = ret.HashValue,//hashCode
            };
            Deal.StockName = MarketExchangeTypeHelper.GetStockName(Deal.StockCode, Deal.ExchangeType);
            // A missing trade date falls back to the user's InitDate, and if that is 0 as well, to
            // today's date as a yyyyMMdd integer.
            if (Deal.InitDate == 0)
            {
                Deal.InitDate = User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
            }
            // The key combines EntrustNo, BusinessId and StockCode, so two fills differing in any
            // one of these are kept apart.
            DealDictionaryKey key = new DealDictionaryKey(Deal.EntrustNo, Deal.BusinessId, Deal.StockCode);
            if (ret.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || ret.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS)
            {
                // The first deal stored for a key is kept; a later one with the same key does not
                // replace it.
                if (!HKDealDictionary.ContainsKey(key))
                {
                    HKDealDictionary.TryAdd(key, Deal);
                }
            }
            else
            {
                if (!DealDictionary.ContainsKey(key))
                {
                    DealDictionary.TryAdd(key, Deal);
                }
            }
            // The message is published even when the key already existed, carrying this call's
            // Deal object rather than the stored one.
            EventAggregator.GetEvent<PubSubEvent<DealInfoInsertMessage>>().Publish(new DealInfoInsertMessage
            {
                FundAccount = User.FundAccount,
                AssetProp = User.AssetProp,
                DealDictionaryKey = key,
                Deal = Deal
            });
        }

        /// <summary>
        /// 更新委托编号信息
        /// </summary>
        /// <param name="entrust"></param>
        /// <param name="ret"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateEntrustInfo(EntrustQryResponse entrust, DealReturn ret)
        {
            // A fill whose stock code differs from the cached order's changes nothing, publishes
            // nothing and leaves IsUpdate unset.
            if (ret.StockCode != entrust.StockCode)
            {
                return;
            }
            if (ret.RealType == '0' && ret.RealStatus == '0')
            {
                // Amount and balance accumulate over fills, so each fill must be applied once.
                entrust.BusinessAmount += ret.BusinessAmount;
                entrust.BusinessBalance += ret.BusinessBalance;
                // The unit step depends on stock type, exchange type and the user's node type, and
                // divides the balance per amount unit.
                int unitStep = TradeHelperBase.GetAmountUnitStep(ret.StockType, ret.ExchangeType, User.NodeType);
                // Average price is total balance over total amount times unit step: 200 filled for
                // a balance of 2000 with a step of 1 gives 10, and with a step of 10 gives 1.
                entrust.BusinessPrice = (entrust.BusinessAmount == 0) ? 0 : (entrust.BusinessBalance / (entrust.BusinessAmount * unitStep));
                // With 300 ordered and fills of 200 and 200, the total 400 reaches the order size,
                // so the status becomes '8' and the amount is capped at 300; the price above was
                // already worked out from the uncapped 400.
                if (entrust.BusinessAmount >= entrust.EntrustAmount)
                {
                    entrust.EntrustStatus = '8';
                    entrust.BusinessAmount = entrust.EntrustAmount;
                }
                else
                {
                    // Any fill short of the full order amount gives status '7'.
                    entrust.EntrustStatus = '7';
                }
            }
            else if (ret.RealType == '0' && ret.RealStatus == '2')//已成交冲正
            {
                // A fill reversal only sets status '9'; the accumulated amount and balance are not
                // reduced.
                entrust.EntrustStatus = '9';
            }
            else if (ret.RealType == '2' && ret.RealStatus == '0')
            {
                // The withdrawn amount is whatever has not been filled: 1000 ordered with 300
                // filled gives 700.
                entrust.EntrustStatus = ret.EntrustStatus;
                entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
            }
            else if (ret.RealType == '2' && ret.RealStatus == '2')//撤单冲正
            {
                // A withdrawal reversal takes the pushed status and leaves WithdrawAmount as it
                // was.
                entrust.EntrustStatus = ret.EntrustStatus;
            }
            // Set for every handled fill report; HandleEntrustReturn reads it to keep this status
            // from being overwritten by a later order return.
            entrust.IsUpdate = true;
            // Called from HandleDealReturn while EntrustLocker is held, so this snapshot is
            // consistent.
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(new SecuEntrustUpdateMessage
            {
                FundAccount = User.FundAccount,
                AssetProp = User.AssetProp,
                IsHKEntrust = entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS,
                EntrustInfo = entrust,
                EntrustStatus = entrust.EntrustStatus,
                BusinessAmount = entrust.BusinessAmount,
                BusinessPrice = entrust.BusinessPrice,
                BusinessBalance = entrust.BusinessBalance,
                WithdrawAmount = entrust.WithdrawAmount,
            });
        }

        /// <summary>
        /// 风险标的提示推送
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleRiskStockNoticePush(byte[] data)
        {
            // Absent fields default to a space for the three flags and an empty string for the
            // text.
            RiskStockPromptInfoQryResponse riskStockNotice = null;
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                riskStockNotice = new RiskStockPromptInfoQryResponse
                {
                    RiskStockType = unpacker.GetChar("D_361_1", ' '),
                    ForceNoticeFlag = unpacker.GetChar("D_362_2", ' '),
                    EnableFlag = unpacker.GetChar("D_362_1", ' '),
                    RiskNoticeInfo = unpacker.GetStr("V_1101087345", ""),
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            if (riskStockNotice != null)
            {
                UcfContext.LogInfo(JsonConvert.SerializeObject(riskStockNotice), "风险标的提示推送");
                // The shared notice table holds at most one entry per RiskStockType, and the
                // latest push for a type decides it.
                if (@global.RiskStockNoticeDic.ContainsKey(riskStockNotice.RiskStockType))
                {
                    // EnableFlag '1' replaces the stored notice; any other flag removes the type.
                    if (riskStockNotice.EnableFlag == '1')
                    {
                        @global.RiskStockNoticeDic[riskStockNotice.RiskStockType] = riskStockNotice;
                    }
                    else
                    {
                        RiskStockPromptInfoQryResponse temp;
                        @global.RiskStockNoticeDic.TryRemove(riskStockNotice.RiskStockType, out temp);
                    }
                }
                else
                {
                    // A push that is not enabled for a type not yet stored changes nothing.
                    if (riskStockNotice.EnableFlag == '1')
                    {
                        @global.RiskStockNoticeDic.TryAdd(riskStockNotice.RiskStockType, riskStockNotice);
                    }
                }
            }
        }

        /// <summary>
        /// 恢复初始可用额度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitAmAssetInfos()
        {
            // Reads the list saved under a folder named after the fund account; the false and
            // TypeNameHandling.None arguments are passed straight to LoadUserJsonData.
            ObservableCollection<AmAssetQryResponse> infos = LoadUserJsonData(string.Format("{0}\\AmAssetInfos.json", User.FundAccount), false, TypeNameHandling.None);
            if (infos != null)
            {
                // Only entries whose Date equals TradeHelperBase.GetNextOrToday() are kept; saved
                // entries for any other date are dropped.
                var temp = infos.Where(x => x.Date == TradeHelperBase.GetNextOrToday());
                AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(temp);
            }
            else
            {
                // With no saved file the list starts empty, not null.
                AmAssetInfos = new ObservableCollection<AmAssetQryResponse>();
            }
        }

        /// <summary>
        /// 插入成交hashCode返回前 判断插入是否在推送之前
        /// </summary>
        /// <param name="deal"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BeforeDealQueue(DealReturn deal)
        {
            // Reversals always pass, so they are never treated as repeats.
            bool result = true;
            if (deal.RealStatus == '2')//冲正
            {
                return result;
            }
            // The same three-part key as InsertDealInfo, kept in a separate HK or ordinary set
            // chosen by exchange type.
            DealDictionaryKey key = new DealDictionaryKey(deal.EntrustNo, deal.BusinessId, deal.StockCode);
            if (deal.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || deal.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS)
            {
                // The result is what the set's Add returns for the key, so only a key seen for the
                // first time passes.
                result = HKDealReturnHashSet.Add(key);
            }
            else
            {
                result = DealReturnHashSet.Add(key);
            }
            return result;
        }

        /// <summary>
        /// Merges an order answer into the cache and publishes its state; when only the user's own
        /// data is kept, it then replays returns that were held back for this order number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessEntrust(EntrustQryResponse entrust)
        {
            // Decides both which dictionary is used and the IsHKEntrust flag of the message.
            bool isHKEntrust = entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS;
            bool isExist = false;
            if (isHKEntrust)
            {
                // AddOrUpdate keeps the cached instance when the number already exists (a return may
                // come before the answer), so later returns mutate the same object the screens hold;
                // the kept row is marked answered and takes the answer's request id, by which the screens
                // find their order. isExist records that the number was already there.
                entrust = HKEntrustDictionary.AddOrUpdate(entrust.EntrustNo,
                    entrust, (key, val) =>
                    {
                        isExist = true;
                        val.IsGetResponse = true;
                        val.RequestId = entrust.RequestId;
                        return val;
                    });
            }
            else
            {
                // The same merge for ordinary orders: an existing row is kept, marked answered and
                // given the answer's request id.
                entrust = EntrustDictionary.AddOrUpdate(entrust.EntrustNo,
                entrust, (key, val) =>
                {
                    isExist = true;
                    val.IsGetResponse = true;
                    val.RequestId = entrust.RequestId;
                    return val;
                });
            }
            // IsByEntrustResponse marks this update as coming from an order answer rather than a
            // return.
            var message = new SecuEntrustUpdateMessage
            {
                FundAccount = User.FundAccount,
                IsHKEntrust = isHKEntrust,
                AssetProp = User.AssetProp,
                AccountCode = entrust.AccountCode,
                IsByEntrustResponse = true
            };
            // Status and amounts are copied under the lock, since a fill update may be changing
            // the same cached instance.
            lock (EntrustLocker)
            {
                message.EntrustInfo = entrust;
                message.EntrustStatus = entrust.EntrustStatus;
                message.BusinessAmount = entrust.BusinessAmount;
                message.BusinessBalance = entrust.BusinessBalance;
                message.BusinessPrice = entrust.BusinessPrice;
                message.WithdrawAmount = entrust.WithdrawAmount;
            }
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Publish(message);
            // Only a number seen for the first time sets NeedUpdate; a merge into an existing row
            // leaves it unchanged.
            if (!isExist)
            {
                NeedUpdate = true;
            }
            // Returns held back for this number are processed now that the order is cached: order
            // returns first, then deal returns. The lists are not removed from their tables here.
            if (isOnlySelfData)
            {
                List<EntrustReturn> entrustReturns;
                if (UnknowSelfEntrustReturns.TryGetValue(entrust.EntrustNo, out entrustReturns))
                {
                    for (int i = 0; i < entrustReturns.Count; i++)
                    {
                        var entrustReturn = entrustReturns[i];
                        ProcessEntrustReturn(entrustReturn);
                    }
                }

                List<DealReturn> dealReturns;
                if (UnknowSelfDealReturns.TryGetValue(entrust.EntrustNo, out dealReturns))
                {
                    for (int i = 0; i < dealReturns.Count; i++)
                    {
                        var dealReturn = dealReturns[i];
                        ProcessDealReturn(dealReturn);
                    }
                }
            }
        }

        /// <summary>
        /// 量化服务器变动提示
        /// </summary>
        /// <param name="data"></param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void HandleQuantServerChangeNoticePush(byte[] data)
        {
            /*
            0请求成功，5不存在记录
            SysCommHead:请求应答公共命令包
            DictionaryInfo:固定字典表信息
            V_108_401:返回值
            V_108_6:应答信息
            V_143_4:量化服务器标识
            */
            string quantServerId = "";
            // quantServerId stays empty for an empty buffer or a missing field.
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(data);
            if (!unpacker.IsEmpty)
            {
                quantServerId = unpacker.GetStr("V_143_4", "");
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            // The user's id is overwritten and the change published on every push, even when the
            // new id is empty.
            User.QuantServerId = quantServerId;
            EventAggregator.GetEvent<PubSubEvent<QuantizationServerIdChangeMessage>>().Publish(
            new QuantizationServerIdChangeMessage { QuantServerId = quantServerId });
        }
    }
}
