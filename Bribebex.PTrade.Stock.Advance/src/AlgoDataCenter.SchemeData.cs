/*
 * Keeps per-account caches of algorithmic trading schemes and applies pushed T2 packets to them.
 * Scheme instruction details, algo entrusts and algo deals are each held in nested concurrent
 * dictionaries. The outer key is the (FundAccount, AssetProp) tuple, then the scheme code, and for
 * entrusts and deals also a (StockCode, MarketNo) tuple, then the entrust or deal number. Each
 * push handler parses a packet, takes the lock for its store, and looks for a stored record along
 * the same key path. If none exists it adds one; if the push is newer it updates the stored record
 * in place. It then publishes a change message through the event aggregator. Query methods walk
 * the same path and return null when a level is absent, while Clear methods empty the innermost
 * dictionary, or the whole store when the user is null.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    public partial class AlgoDataCenter : BindableBase
    {
        #region AlgoSchemeDetail

        /// <summary>
        /// 获取委托详情数据列表
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方案编号</param>
        public List<QuerySchemeInsInfoResponse> GetSchemeDetailList(IUser user, long schemeCode)
        {
            // Tuple compares by value, so this freshly built key finds the entry stored under the
            // same fund account and asset property.
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>> secondLevelInfo;
            if (API_SchemeInstruction.TryGetValue(topKey, out secondLevelInfo))
            {
                // A scheme code of 0 or below means every scheme under the account, so details
                // from all schemes are merged into one list.
                if (schemeCode < 1)
                {
                    List<QuerySchemeInsInfoResponse> schemes = null;
                    // Keys are read first and each one is looked up again, so a scheme removed
                    // between the two steps is skipped rather than causing an error.
                    foreach (var scheme in secondLevelInfo.Keys)
                    {
                        ConcurrentDictionary<string, QuerySchemeInsInfoResponse> detailData;
                        if (secondLevelInfo.TryGetValue(scheme, out detailData))
                        {
                            if (schemes == null)
                            {
                                // The first scheme found seeds the accumulator and later ones are
                                // appended; if no scheme yields data, schemes stays null.
                                schemes = detailData.Values.ToList();
                            }
                            else
                            {
                                var temp = detailData.Values.ToList();
                                schemes.AddRange(temp);
                            }
                        }
                    }

                    var result = new List<QuerySchemeInsInfoResponse>();
                    if (schemes != null && schemes.Count > 0)
                    {
                        // Records are grouped by their own SchemeCode, and each group is sorted by
                        // UpdateItemId, newest first. Every member of a group shares the key, so
                        // the filter keeps the whole sorted group. For example, A(id 3), A(id 5),
                        // B(id 1) comes out as A5, A3, B1, with groups in order of first
                        // appearance.
                        foreach (var info in schemes.GroupBy(s => s.SchemeCode))
                        {
                            if (info != null)
                            {
                                var list = info.OrderByDescending(u => u.UpdateItemId).ToList();
                                if (list != null && list.Count > 0)
                                {
                                    var realSchemeCode = list.First().SchemeCode;
                                    List<QuerySchemeInsInfoResponse> temp = list.Where(s => s.SchemeCode == realSchemeCode).ToList();
                                    result.AddRange(temp);
                                }
                            }
                        }
                    }
                    // When the account exists but holds no detail records, the caller gets an
                    // empty list rather than null.
                    return result;
                }
                else
                {
                    ConcurrentDictionary<string, QuerySchemeInsInfoResponse> detailData;
                    // Looks up a single scheme. The list is a snapshot of the dictionary values,
                    // and it has no defined order.
                    if (secondLevelInfo.TryGetValue(schemeCode, out detailData))
                    {
                        return detailData.Values.ToList();
                    }
                }
            }
            // Null means the account has no entry or, for a positive scheme code, that scheme was
            // never stored.
            return null;
        }

        /// <summary>
        /// 清空某方案详细数据
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方案编号</param>
        public void ClearSchemeDetail(IUser user, long schemeCode)
        {
            // A null user clears detail data for every account at once, not just one scheme.
            if (user == null)
            {
                API_SchemeInstruction.Clear();
                return;
            }
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>> secondLevelInfo;
            if (API_SchemeInstruction.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<string, QuerySchemeInsInfoResponse> detailData;
                if (secondLevelInfo.TryGetValue(schemeCode, out detailData))
                {
                    // Only the innermost dictionary is emptied. The scheme key stays registered,
                    // so a later GetSchemeDetailList for it returns an empty list rather than
                    // null.
                    detailData.Clear();
                }
            }
        }

        #endregion

        #region AlgoSchemeEntrust

        /// <summary>
        /// 获取某方案算法委托
        /// </summary>
        /// <param name="schemeEntrust">委托回报</param>
        public QueryAlgoEntrustResponse GetSchemeEntrust(QueryAlgoEntrustResponse schemeEntrust)
        {
            // Finds the stored entrust with the same account, scheme, stock/market and entrust
            // number as the incoming report. SchemeEntrustDataPushEvent uses this to choose
            // between adding and updating.
            Tuple<string, char> topKey = new Tuple<string, char>(schemeEntrust.FundAccount, schemeEntrust.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>> secondLevelInfo;
            if (API_AlgoStrategyEntrust.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeEntrust.SchemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoEntrustResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(schemeEntrust.StockCode, schemeEntrust.MarketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        QueryAlgoEntrustResponse schemeEntrustInfo = null;
                        // On a miss TryGetValue leaves the variable null, so an unknown entrust
                        // number also yields null.
                        detailInfo.TryGetValue(schemeEntrust.EntrustNo, out schemeEntrustInfo);
                        return schemeEntrustInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取成交回报对应的方案算法委托
        /// </summary>
        /// <param name="schemeDeal">委托成交回报</param>
        public QueryAlgoEntrustResponse GetSchemeEntrust(QueryAlgoDealResponse schemeDeal)
        {
            // Reads the entrust store, not the deal store. It follows the deal's account, scheme,
            // stock/market and EntrustNo to find the entrust the deal was filled against.
            Tuple<string, char> topKey = new Tuple<string, char>(schemeDeal.FundAccount, schemeDeal.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>> secondLevelInfo;
            if (API_AlgoStrategyEntrust.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeDeal.SchemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoEntrustResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(schemeDeal.StockCode, schemeDeal.MarketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        QueryAlgoEntrustResponse schemeEntrustInfo = null;
                        detailInfo.TryGetValue(schemeDeal.EntrustNo, out schemeEntrustInfo);
                        return schemeEntrustInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取某方案算法委托
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="stockCode">证券代码编号</param>
        /// <param name="marketNo">市场编号</param>
        public List<QueryAlgoEntrustResponse> GetSchemeEntrustList(IUser user, long schemeCode, string stockCode, string marketNo)
        {
            // Returns every entrust for one stock and market under a scheme as a snapshot list.
            // Null means the account, the scheme or the stock/market pair is absent.
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>> secondLevelInfo;
            if (API_AlgoStrategyEntrust.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoEntrustResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(stockCode, marketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        return detailInfo.Values.ToList();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 清空某方案委托信息
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方策编号</param>
        /// <param name="stockCode">证券代码编号</param>
        /// <param name="marketNo">市场编号</param>
        public void ClearSchemeEntrust(IUser user, long schemeCode, string stockCode, string marketNo)
        {
            // A null user clears the entrust store for all accounts.
            if (user == null)
            {
                API_AlgoStrategyEntrust.Clear();
                return;
            }
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>> secondLevelInfo;
            if (API_AlgoStrategyEntrust.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoEntrustResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(stockCode, marketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        // Leaves the account, scheme and stock/market keys in place. Afterwards
                        // GetSchemeEntrustList for them returns an empty list instead of null.
                        detailInfo.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 新增某方案算法委托
        /// </summary>
        /// <param name="info">委托回报</param>
        private bool AddSchemeEntrust(QueryAlgoEntrustResponse info)
        {
            var bResult = false;
            // Builds the key path top-down. The first level that is missing is created together
            // with every level beneath it, and then the report is stored. After any branch, the
            // full path from account to entrust number exists.
            Tuple<string, char> topKey = new Tuple<string, char>(info.FundAccount, info.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>> secondLevelInfo;
            if (!API_AlgoStrategyEntrust.TryGetValue(topKey, out secondLevelInfo))
            {
                secondLevelInfo = new ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>>();
                // The new account level is registered before its inner levels are filled, so the
                // nested dictionaries are reached through the stored reference.
                API_AlgoStrategyEntrust.TryAdd(topKey, secondLevelInfo);

                var innerLevelInfo = new ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>();
                secondLevelInfo.TryAdd(info.SchemeCode, innerLevelInfo);

                var detailInfo = new ConcurrentDictionary<string, QueryAlgoEntrustResponse>();
                var innerKey = new Tuple<string, string>(info.StockCode, info.MarketNo);
                innerLevelInfo.TryAdd(innerKey, detailInfo);

                detailInfo.TryAdd(info.EntrustNo, info);
                return bResult;
            }

            ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>> myinnerLevelInfo;
            // The account exists, but this scheme code does not yet, so the scheme level and the
            // stock/market level are created together.
            if (!secondLevelInfo.TryGetValue(info.SchemeCode, out myinnerLevelInfo))
            {
                myinnerLevelInfo = new ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoEntrustResponse>>();
                secondLevelInfo.TryAdd(info.SchemeCode, myinnerLevelInfo);

                var mydetailInfo = new ConcurrentDictionary<string, QueryAlgoEntrustResponse>();
                var myinnerKey = new Tuple<string, string>(info.StockCode, info.MarketNo);
                myinnerLevelInfo.TryAdd(myinnerKey, mydetailInfo);

                mydetailInfo.TryAdd(info.EntrustNo, info);
                return bResult;
            }

            ConcurrentDictionary<string, QueryAlgoEntrustResponse> mydetaiInfo;
            var innerKeyNew = new Tuple<string, string>(info.StockCode, info.MarketNo);
            // The scheme exists, but this stock/market pair does not, so only the innermost
            // dictionary is created.
            if (!myinnerLevelInfo.TryGetValue(innerKeyNew, out mydetaiInfo))
            {
                mydetaiInfo = new ConcurrentDictionary<string, QueryAlgoEntrustResponse>();
                myinnerLevelInfo.TryAdd(innerKeyNew, mydetaiInfo);

                mydetaiInfo.TryAdd(info.EntrustNo, info);
                return bResult;
            }
            // Every level already exists. TryAdd keeps any entrust already stored under this
            // number rather than replacing it; changes to an existing entrust go through Update in
            // the push handler.
            mydetaiInfo.TryAdd(info.EntrustNo, info);
            return bResult;
        }

        #endregion

        #region AlgoSchemeDeal

        /// <summary>
        /// 获取某方案算法成交
        /// </summary>
        /// <param name="schemeDeal">委托成交回报</param>
        public QueryAlgoDealResponse GetSchemeDeal(QueryAlgoDealResponse schemeDeal)
        {
            // Same lookup path as the entrust store, but it reads the deal store and is keyed at
            // the innermost level by DealNo.
            Tuple<string, char> topKey = new Tuple<string, char>(schemeDeal.FundAccount, schemeDeal.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>> secondLevelInfo;
            if (API_AlgoStrategyDeal.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeDeal.SchemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoDealResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(schemeDeal.StockCode, schemeDeal.MarketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        QueryAlgoDealResponse schemeDealInfo = null;
                        // An unknown deal number leaves schemeDealInfo null, so the method returns
                        // null just as it does for a missing level.
                        detailInfo.TryGetValue(schemeDeal.DealNo, out schemeDealInfo);
                        return schemeDealInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取某方案算法成交列表
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方案编号</param>
        /// <param name="stockCode">证券代码编号</param>
        /// <param name="marketNo">市场编号</param>
        public List<QueryAlgoDealResponse> GetSchemeDealList(IUser user, long schemeCode, string stockCode, string marketNo)
        {
            // Snapshot of all deals for one stock and market under a scheme. Null when any level
            // along the path is missing.
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>> secondLevelInfo;
            if (API_AlgoStrategyDeal.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoDealResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(stockCode, marketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        return detailInfo.Values.ToList();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 清空某方案算法成交信息
        /// </summary>
        /// <param name="user">用户会话</param>
        /// <param name="schemeCode">方策编号</param>
        /// <param name="stockCode">证券代码编号</param>
        /// <param name="marketNo">市场编号</param>
        public void ClearSchemeDeal(IUser user, long schemeCode, string stockCode, string marketNo)
        {
            // A null user clears deals for all accounts.
            if(user == null)
            {
                API_AlgoStrategyDeal.Clear();
                return;
            }
            Tuple<string, char> topKey = new Tuple<string, char>(user.FundAccount, user.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>> secondLevelInfo;
            if (API_AlgoStrategyDeal.TryGetValue(topKey, out secondLevelInfo))
            {
                ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>> innerLevelInfo;
                if (secondLevelInfo.TryGetValue(schemeCode, out innerLevelInfo))
                {
                    ConcurrentDictionary<string, QueryAlgoDealResponse> detailInfo;
                    var innerKey = new Tuple<string, string>(stockCode, marketNo);
                    if (innerLevelInfo.TryGetValue(innerKey, out detailInfo))
                    {
                        // Empties the deals for one stock/market pair but keeps the key, so a
                        // later list query returns an empty list.
                        detailInfo.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 新增某方案算法成交
        /// </summary>
        /// <param name="info">委托成交回报</param>
        private bool AddSchemeDeal(QueryAlgoDealResponse info)
        {
            var bResult = false;
            // Creates missing levels in the same top-down way as AddSchemeEntrust, with DealNo as
            // the innermost key.
            Tuple<string, char> topKey = new Tuple<string, char>(info.FundAccount, info.AssetProp);
            ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>> secondLevelInfo;
            if (!API_AlgoStrategyDeal.TryGetValue(topKey, out secondLevelInfo))
            {
                secondLevelInfo = new ConcurrentDictionary<long, ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>>();
                API_AlgoStrategyDeal.TryAdd(topKey, secondLevelInfo);

                var innerLevelInfo = new ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>();
                secondLevelInfo.TryAdd(info.SchemeCode, innerLevelInfo);

                var detailInfo = new ConcurrentDictionary<string, QueryAlgoDealResponse>();
                var innerKey = new Tuple<string, string>(info.StockCode, info.MarketNo);
                innerLevelInfo.TryAdd(innerKey, detailInfo);

                detailInfo.TryAdd(info.DealNo, info);
                return bResult;
            }

            ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>> myinnerLevelInfo;
            // Account found but no entry for this scheme code: the scheme and stock/market levels
            // are built together.
            if (!secondLevelInfo.TryGetValue(info.SchemeCode, out myinnerLevelInfo))
            {
                myinnerLevelInfo = new ConcurrentDictionary<Tuple<string, string>, ConcurrentDictionary<string, QueryAlgoDealResponse>>();
                secondLevelInfo.TryAdd(info.SchemeCode, myinnerLevelInfo);

                var mydetailInfo = new ConcurrentDictionary<string, QueryAlgoDealResponse>();
                var myinnerKey = new Tuple<string, string>(info.StockCode, info.MarketNo);
                myinnerLevelInfo.TryAdd(myinnerKey, mydetailInfo);

                mydetailInfo.TryAdd(info.DealNo, info);
                return bResult;
            }

            ConcurrentDictionary<string, QueryAlgoDealResponse> mydetaiInfo;
            var innerKeyNew = new Tuple<string, string>(info.StockCode, info.MarketNo);
            // Scheme found but no entry for this stock/market pair: only the innermost deal
            // dictionary is created.
            if (!myinnerLevelInfo.TryGetValue(innerKeyNew, out mydetaiInfo))
            {
                mydetaiInfo = new ConcurrentDictionary<string, QueryAlgoDealResponse>();
                myinnerLevelInfo.TryAdd(innerKeyNew, mydetaiInfo);

                mydetaiInfo.TryAdd(info.DealNo, info);
                return bResult;
            }
            // A deal number that is already stored is left as it is; deals are only ever added
            // here, never updated.
            mydetaiInfo.TryAdd(info.DealNo, info);
            return bResult;
        }       

        #endregion

        #region T2包处理

        /// <summary>
        /// 方案状态和方策且不需要排队时，状态的推送
        /// </summary>
        private void SchemeDataPushEvent(IT2UnPacker unpacker)
        {
            #region 从T2包中解析数据，封装到对象中
            // The mcode field decides the packet kind. A non-empty value is parsed as a scheme
            // instruction detail, and an empty value as a scheme-level record.
            var code = unpacker.GetStr(FieldDefine.mcode);
            var oriStrategyId = unpacker.GetStr(FieldDefine.WTFS);
            var market = unpacker.GetChar(FieldDefine.market, ' ');
            
            if (!code.IsEmpty())
            {
                var schemeDetailInfo = ParseSchemeInsInfo(unpacker);                
                // The lookup and the add or update share syncObj2. Two pushes handled here for the
                // same detail therefore run one after the other, and both cannot see null and add.
                lock (syncObj2)
                {
                    var current = GetSchemeDetailInfo(schemeDetailInfo);
                    if (current == null)
                    {
                        //当前查询所无此方案，则添加
                        UpdateSchemeDetail(schemeDetailInfo);
                        // A message is published both for a new detail and for an applied status
                        // update.
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailDataChangedMessage>>().Publish(new SchemeDetailDataChangedMessage(schemeDetailInfo.SchemeCode));
                    }
                    else
                    {
                        //委托方案订阅推送方法
                        if (schemeDetailInfo.UpdateItemId > current.UpdateItemId)
                        {
                            // Applied only when the push's UpdateItemId is strictly greater than
                            // the stored one. Equal or older pushes arriving out of order are
                            // dropped without a message.
                            current.UpdateStatusData(schemeDetailInfo);
                            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailDataChangedMessage>>().Publish(new SchemeDetailDataChangedMessage(schemeDetailInfo.SchemeCode));
                        }
                    }
                }
            }
            else
            {
                // Scheme-level records are guarded by syncObj1, separate from the detail lock, so
                // the two kinds of push do not block each other.
                var schemeInfo = ParseSchemeInfo(unpacker);
                lock (syncObj1)
                {
                    // An existing scheme is looked up by its account and origin number (the keys
                    // the store files it under), not by scheme code. This lets a later scheme with
                    // a new code replace the record kept for the same origin.
                    var current = GetSchemeInfo(schemeInfo.FundAccount, schemeInfo.AssetProp, schemeInfo.OriginNo);
                    if (current == null)
                    {
                        //当前查询所无此方案，则添加
                        UpdateSchemeInfo(schemeInfo);
                        // A message is sent only when a scheme is first added; neither update path
                        // below publishes one.
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDataChangedMessage>>().Publish(new SchemeDataChangedMessage(schemeInfo.SchemeCode,schemeInfo.StrategyId));
                    }
                    else
                    {
                        //全量信息刷新
                        if (schemeInfo.SchemeCode > current.SchemeCode)
                        {
                            // A higher scheme code under the same origin replaces all fields. The
                            // same code with a higher UpdateItemId refreshes only the status
                            // fields, and anything else is ignored. For example, with stored code
                            // 100 and item 4, a push of code 101 calls UpdateData, code 100 with
                            // item 5 calls UpdateStatusData, and code 99 changes nothing.
                            current.UpdateData(schemeInfo);
                        }
                        else
                        {
                            if (schemeInfo.SchemeCode == current.SchemeCode && schemeInfo.UpdateItemId > current.UpdateItemId)
                            {
                                current.UpdateStatusData(schemeInfo);
                            }
                        }
                    }                    
                }
            }
            #endregion
        }

        /// <summary>
        /// 方案金额推送
        /// </summary>
        private void SchemeAmountDataPushEvent(IT2UnPacker unpacker)
        {   
            // Amount pushes reach the same detail store as status pushes, but their ordering is
            // judged by MessageId instead of UpdateItemId.
            var schemeDetailInfo = ParseSchemeInsInfo(unpacker);
            bool isChange = false;
            lock (syncObj2)
            {
                // The lookup and the add or update share syncObj2 with SchemeDataPushEvent, so
                // amount and status pushes for a detail do not interleave.
                var current = GetSchemeDetailInfo(schemeDetailInfo);
                if (current == null)
                {
                    //当前查询所无此方案，则添加
                    UpdateSchemeDetail(schemeDetailInfo);
                    isChange = true;
                }
                else
                {
                    //委托方案订阅推送方法
                    if (schemeDetailInfo.MessageId > current.MessageId)
                    {
                        // Only amount fields are copied, so status values set by an earlier status
                        // push are kept. Pushes with an equal or lower MessageId are ignored.
                        current.UpdateAmountData(schemeDetailInfo);
                        isChange = true;
                    }
                }                   
            }
            // The isChange flag lets the message and the statistics update run after the lock is
            // released.
            if(isChange)
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailDataChangedMessage>>().Publish(new SchemeDetailDataChangedMessage(schemeDetailInfo.SchemeCode));                
                // UpdateSchemeStatistics runs only when the amounts actually changed, and it receives
                // the raw unpacker as well as the parsed record.
                UpdateSchemeStatistics(schemeDetailInfo, unpacker);
            }            
        }

        /// <summary>
        /// 方案下的算法委托推送
        /// </summary>
        private void SchemeEntrustDataPushEvent(IT2UnPacker unpacker)
        {
            // Entrust pushes are serialized on syncObj3, their own lock separate from the detail
            // and deal stores.
            var entrustInfo = ParseAlgoEntrust(unpacker);
            bool isChange = false;
            lock (syncObj3)
            {
                var current = GetSchemeEntrust(entrustInfo);
                if (current == null)
                {
                    //当前查询所无此委托，则添加
                    AddSchemeEntrust(entrustInfo);
                    isChange = true;
                }
                else
                {
                    // The stored entrust decides through IsNeedUpdate whether the push is newer.
                    // isChange is not set on this path, so only a newly added entrust publishes
                    // SchemeEntrustDataChangedMessage.
                    if (current.IsNeedUpdate(entrustInfo))
                    {
                        current.Update(entrustInfo);
                    }
                }
            }
            if (isChange)
            {
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeEntrustDataChangedMessage>>().Publish(new SchemeEntrustDataChangedMessage(entrustInfo.SchemeCode, entrustInfo.StockCode, entrustInfo.MarketNo));
            }
        }

        /// <summary>
        /// 方案下的算法成交数据主推
        /// </summary>
        private void SchemeDealDataPushEvent(IT2UnPacker unpacker)
        {
            // Deal pushes are serialized on syncObj4. A deal already stored under its DealNo is
            // neither updated nor announced.
            var dealInfo = ParseAlgoDeal(unpacker);
            bool isChange = false;
            lock (syncObj4)
            {
                var current = GetSchemeDeal(dealInfo);
                if (current == null)
                {
                    //当前查询所无此委托，则添加
                    AddSchemeDeal(dealInfo);
                    isChange = true;
                }
            }
            if (isChange)
            {
                //主动推送变更数据
                JumpParentOrder(dealInfo, unpacker);
                // Runs only for a newly added deal and outside the lock, after JumpParentOrder has
                // been given the deal and the raw packet.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDealDataChangedMessage>>().Publish(new SchemeDealDataChangedMessage(dealInfo.SchemeCode, dealInfo.StockCode, dealInfo.MarketNo));
            }
        }

        #endregion
    }
}
