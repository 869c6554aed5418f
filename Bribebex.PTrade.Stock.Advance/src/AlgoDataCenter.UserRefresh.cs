/*
 * Refreshes each user's algorithmic trading data and dispatches pushed messages to handlers.
 * ConsumePushMessages drains a blocking queue of tuples, matches each topic (Item3) against topic
 * names read from settings, unpacks the payload (Item2) with a T2 unpacker and hands it to a
 * scheme handler. RefreshUserStrategyList loads every user once, running the strategy, scheme,
 * detail, entrust and deal refreshes one after another. The day-trade strategy IDs found by
 * RefreshUserStrategyInfo are kept in daytradeStrategyList and read again by later refreshes, and
 * scheme info is cleared and merged under syncObj1.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter : BindableBase
    {
        /// <summary>
        /// Each refresh is awaited before the next starts, so strategy info is in place before any
        /// scheme data is queried.
        /// </summary>
        private async Task RefreshUserAllInfo(IUser user)
        {
            //更新策略信息
            var r0 = await RefreshUserStrategyInfo(user);

            // A scheme code of 0 is below 1, so RefreshUserSchemeInfos clears this user's scheme
            // info before merging the query result.
            await RefreshUserSchemeInfos(user, 0);
            await RefreshSchemeDetailInfos(user, 0);
            await RefreshSchemeEntrustInfos(user, 0, "", "", "", true);
            await RefreshSchemeDealInfos(user, 0, "", "", "", "", true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConsumePushMessages()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends the loop only once
            // the collection is marked complete and drained.
            foreach (var entry in BlockingCollection.GetConsumingEnumerable())
            {
                // The try sits inside the loop, so an exception from one message is logged and
                // consumption carries on with the next entry.
                try
                {
                    var topic = entry.Item3;
                    LogHelper.LogInfo(topic, "Receive");

                    // Topic names are read from settings at each comparison, and a topic that
                    // matches none of the branches is only logged.
                    if (topic == SettingService.Read<string>("SchemeOriginInfo"))
                    {
                        var Unpacker = UcfContext.T2.GetT2UnPacker(entry.Item2);
                        SchemeDataPushEvent(Unpacker);
                        UcfContext.T2.ReleaseT2UnPacker(Unpacker);
                    }
                    else if (topic == SettingService.Read<string>("SchemeStateChanged"))
                    {
                        var Unpacker = UcfContext.T2.GetT2UnPacker(entry.Item2);
                        SchemeDataPushEvent(Unpacker);
                        UcfContext.T2.ReleaseT2UnPacker(Unpacker);
                    }
                    else if (topic == SettingService.Read<string>("SchemeCfgChanged") ||
                            topic == SettingService.Read<string>("VWAPWorkStatsTopic") ||
                            topic == SettingService.Read<string>("TestVWAPWork") ||
                            topic == SettingService.Read<string>("QXETFTendTopic") ||
                            topic == SettingService.Read<string>("QXPostSchemeBufferTopic") ||
                            topic == SettingService.Read<string>("QXSetSchemeBufferTopic"))
                    {
                        var Unpacker = UcfContext.T2.GetT2UnPacker(entry.Item2);
                        SchemeAmountDataPushEvent(Unpacker);
                        UcfContext.T2.ReleaseT2UnPacker(Unpacker);
                    }
                    else if (topic == SettingService.Read<string>("SingleStockStateChanged"))
                    {
                        var Unpacker = UcfContext.T2.GetT2UnPacker(entry.Item2);
                        SchemeDataPushEvent(Unpacker);
                        UcfContext.T2.ReleaseT2UnPacker(Unpacker);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
            }
        }

        public async Task RefreshUserStrategyList()
        {
            // The flag is set before any await, so a second call made while loading is under way
            // returns at once.
            if (isUserStrategyListLoaded) return;
            isUserStrategyListLoaded = true;

            foreach (var user in UserList)
            {
                await RefreshUserAllInfo(user);
            }
        }

        /// <summary>
        /// Being async void, this runs without the caller being able to await it, and users are
        /// refreshed one at a time.
        /// </summary>
        private async void RefreshAllUserStrategyInfos()
        {
            foreach (var user in UserList)
            {
                await RefreshUserStrategyInfo(user);
            }
        }

        public async Task<Reply<QueryStrategyInfoResponse>> RefreshUserStrategyInfo(IUser user)
        {
            var reply = await QueryStrategyInfos(user);

            if (!reply.HasError)
            {
                UpdateStrategyInfo(user, reply.Response);

                List<int> strategyIdList = new List<int>();
                // Example: strategies 5 (DayTrade) and 7 (other class) give the list [5], which
                // replaces daytradeStrategyList and AlgoConfigInfo.DayTradeStrategyList, and 5 is
                // added to DayTradeStrategyDic only if it is not already a key.
                if (reply.Response.StrategyInfos.Any(i => i.AlgoTcaStrategyClass == (int)TcaStrategyClass.DayTrade))
                {
                    strategyIdList = new List<int>(reply.Response.StrategyInfos.Where(i => i.AlgoTcaStrategyClass == (int)TcaStrategyClass.DayTrade).Select(a => a.StrategyId));

                    daytradeStrategyList = strategyIdList;

                    AlgoConfigInfo.DayTradeStrategyList = strategyIdList;
                    foreach (var strategyId in strategyIdList)
                    {
                        var strategyInfo = new Models.StrategyInfo();
                        strategyInfo.StrategyId = strategyId;
                        strategyInfo.IsSingleton = false;
                        strategyInfo.IsAutoDrop = true;
                        if (!AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(strategyInfo.StrategyId))
                        {
                            AlgoConfigInfo.DayTradeStrategyDic.Add(strategyInfo.StrategyId, strategyInfo);
                        }
                    }
                }
                else
                {
                    // With no DayTrade class in this reply, the IDs remembered from an earlier
                    // reply are used, filtered to those still present. Example: remembered [5] and
                    // a reply holding 5 and 9 give [5].
                    strategyIdList = new List<int>(reply.Response.StrategyInfos.Where(IsKnownDayTradeStrategy).Select(a => a.StrategyId));
                }

                UpdateT0StrategyInfo(user, strategyIdList);

                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyDataChangedMessage>>().Publish(new StrategyDataChangedMessage() { });
            }

            // The reply is returned even when it has an error, in which case nothing was updated
            // or published.
            return reply;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsKnownDayTradeStrategy(AlgoStrategyInfo a)
        {
            return daytradeStrategyList.Contains(a.StrategyId);
        }

        private async void RefreshAllUserSchemeInfos()
        {
            foreach (var user in UserList)
            {
                await RefreshUserSchemeInfos(user, 0);
            }
        }

        public async Task<Reply> RefreshUserSchemeInfos(IUser user, long schemeCode)
        {
            // A code below 1 means a full refresh, so the user's scheme info is cleared under the
            // same lock used for merging.
            lock (syncObj1)
            {
                if (schemeCode < 1)
                {
                    ClearSchemeInfo(user);
                }
            }

            bool isChanged = false;

            var reply = await QuerySchemeInfos(user, schemeCode);
            // An error or an empty result merges nothing, and after a full refresh the user's
            // scheme info is left cleared.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                lock (syncObj1)
                {
                    foreach (var info in reply.Result)
                    {
                        // MergeSchemeInfo is written before the OR, so it runs for every info even
                        // after isChanged becomes true.
                        isChanged = MergeSchemeInfo(user.FundAccount, user.AssetProp, info) || isChanged;
                    }
                }
            }

            return reply;
        }
    }
}
