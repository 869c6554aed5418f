/*
 * Keeps per-account caches of algorithmic trading data for AlgoDataCenter and wraps the queries
 * that fill them. Every cache is keyed by a (FundAccount, AssetProp) tuple: the T0 strategy lists,
 * the strategy info, the scheme info and the nested scheme instruction dictionaries. The Refresh
 * methods forward to query methods and hand back their replies. RefreshSchemeInfos and
 * InitStrategyDictionary chain several queries per user, logging any failure through HsLogger and
 * carrying on with the next step. The Get and Update helpers read and write the caches, and the
 * scheme and instruction updaters keep the first entry stored under a code.
 */
namespace Bribebex.PTrade.Stock.Advance
{
    using System.Linq;
    using TORREBEX.Log;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using TORREBEX.Plus;

    public partial class AlgoDataCenter : BindableBase
    {

        /// <summary>
        /// For each user in UserList, fetches scheme info first. Only when that reply is non-null
        /// and has no error does it go on to query that user's entrusts and then deals. Callers get
        /// no task back, so they cannot await the end of the refresh.
        /// </summary>
        public async void RefreshSchemeInfos()
        {
            if (this.UserList != null)
            {
                foreach (var user in this.UserList)
                {
                    // Scheme code 0 and empty strings are passed here and in the follow-up queries
                    // below to ask for all records rather than one scheme.
                    var rtn = await RefreshUserSchemeInfos(user, 0);
                    if (rtn != null && !rtn.HasError)
                    {
                        // 查询所有委托信息
                        var queryAlgoEntrustReply = RefreshSchemeEntrustInfos(user, 0, "", "", "").Result;

                        // A failed entrust query is only logged. The deal query below still runs.
                        if (queryAlgoEntrustReply.HasError)
                        {
                            HsLogger.Instance.LogWarn(string.Format("[{0}] [{1}]", queryAlgoEntrustReply.ErrorInfo, queryAlgoEntrustReply.ErrorNo), "查询委托信息失败");
                        }

                        // 查询所有成交信息
                        var queryAlgoDealReply = RefreshSchemeEntrustInfos(user, 0, "", "", "", "").Result;

                        if (queryAlgoDealReply.HasError)
                        {
                            HsLogger.Instance.LogWarn(string.Format("[{0}] [{1}]", queryAlgoDealReply.ErrorInfo, queryAlgoDealReply.ErrorNo), "查询委托信息失败");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 查询策略明细信息
        /// </summary>
        public async Task<Reply> RefreshSchemeDetailInfos(IUser user, long schemeCode)
        {
            // Forwards with only the user and scheme code, leaving the other filters at their
            // defaults, and returns that reply unchanged.
            var response = await RefreshSchemeEntrustInfos(user, schemeCode);
            return response;
        }

        public async Task<Reply> RefreshSchemeEntrustInfos(IUser user, long schemeCode, string entrustNo = "",
            string stockCode = "", string marketNo = "", bool clearData = true)
        {
            // Forwards the scheme code, entrust number, stock code and market filters unchanged.
            var response = await RefreshSchemeEntrustInfos(user, schemeCode, entrustNo, stockCode, marketNo);
            return response;
        }

        public async Task<Reply> RefreshSchemeDealInfos(IUser user, long schemeCode, string entrustNo = "",
            string dealNo = "", string stockCode = "", string marketNo = "", bool clearData = true)
        {
            // The deal number goes in as the sixth argument, after the market filter.
            var response = await RefreshSchemeEntrustInfos(user, schemeCode, entrustNo, stockCode, marketNo, dealNo);

            return response;
        }

        /// <summary>
        ///     查询历史算法交易概要信息
        /// </summary>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns>策略列表</returns>
        public async Task<Reply<QueryHisSchemeInfoResponse>> RefreshHisSchemeInfos(IUser user,
            int beginDate, int endDate, string schemeCode)
        {
            // Thin wrapper that returns the reply of QueryHisSchemeInfos as is.
            return await QueryHisSchemeInfos(user, beginDate, endDate, schemeCode);
        }

        /// <summary>
        ///     查询历史算法交易明细信息
        /// </summary>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="schemeCode">策略编号</param>
        /// <returns>策略明细列表</returns>
        public async Task<Reply<QueryHisSchemeDetailInfoResponse>> RefreshHisSchemeDetailInfos(IUser user,
            int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            // Thin wrapper around QueryHisSchemeDetailInfos that narrows the query by both scheme
            // code and instruction code.
            return await QueryHisSchemeDetailInfos(user, beginDate, endDate, schemeCode, schemeInsCode);
        }

        /// <summary>
        ///     查询资金账户收益
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="fundAccount">资金账户</param>
        /// <param name="strategyId">策略ID</param>
        /// <returns>策略明细列表</returns>
        public async Task<Reply<QueryAccountProfitResponse>> RefreshQueryAccountProfit(IUser user,
            int startDate, int endDate, string fundAccount, string strategyId)
        {
            // Thin wrapper that returns the QueryAccountProfit reply as is.
            return await QueryAccountProfit(user, startDate, endDate, fundAccount, strategyId);
        }

        /// <summary>
        /// Runs three queries in order for one user: strategy info, then all entrusts, then all
        /// deals. Each one is awaited, and a failure is logged without stopping the next step.
        /// Unlike RefreshSchemeInfos, nothing here depends on the scheme info query succeeding.
        /// </summary>
        public async Task InitStrategyDictionary(IUser user)
        {
            // 查询指定用户账户的所有策略基本信息
            var queryStrategyInfoReply =
                await this.QueryStrategyInfos(user);

            if (queryStrategyInfoReply.HasError)
            {
                HsLogger.Instance.LogWarn(string.Format("[{0}] [{1}]", queryStrategyInfoReply.ErrorInfo, queryStrategyInfoReply.ErrorNo), "查询所有策略信息失败");
            }

            // 查询所有订单基本信息
            var queryAlgoEntrustReply = await this.RefreshSchemeEntrustInfos(user, 0, "", "", "");
            if (queryAlgoEntrustReply.HasError)
            {
                HsLogger.Instance.LogWarn(string.Format("[{0}] [{1}]", queryAlgoEntrustReply.ErrorInfo, queryAlgoEntrustReply.ErrorNo), "查询所有委托信息失败");
            }

            // 查询所有成交信息
            var queryAlgoDealReply = await this.RefreshSchemeEntrustInfos(user, 0, "", "", "", "");
            if (queryAlgoDealReply.HasError)
            {
                HsLogger.Instance.LogWarn(string.Format("[{0}] [{1}]", queryAlgoDealReply.ErrorInfo, queryAlgoDealReply.ErrorNo), "查询所有成交信息失败");
            }
        }

        /// <summary>
        /// Does a linear scan that returns the first user matching both fund account and asset
        /// property, or null when none matches.
        /// </summary>
        public IUser GetUser(string fundAccount, char assetProp)
        {
            foreach (var udi in this.UserList)
            {
                if (udi.FundAccount == fundAccount && udi.AssetProp == assetProp)
                    return udi;
            }
            return null;
        }
        /// <summary>
        /// T0策略列表
        /// </summary>
        public List<int> GetT0StrategyInfo(IUser user)
        {
            // An empty map short-circuits to a fresh empty list.
            if (API_Stop_AlogStrategyId.Count == 0) return new List<int>();
            // Tuple compares by value, so a newly built key with the same account and property
            // finds the entry stored earlier.
            var key = new Tuple<string, char>(user.FundAccount,
            user.AssetProp);
            if (API_Stop_AlogStrategyId.TryGetValue(key, out var value))
            {
                // This is the stored list instance itself, so changes the caller makes to it alter
                // the cached T0 list.
                return value;
            }
            // On a miss the new empty list is not stored. Adding to it does not register any T0
            // strategies.
            return new List<int>();
        }
        /// <summary>
        /// T0策略列表
        /// </summary>
        public void UpdateT0StrategyInfo(IUser user, List<int> t0StrategyList)
        {
            // Replaces the whole list for the account, or adds it if the account is new. Nothing
            // is merged.
            var key = new Tuple<string, char>(user.FundAccount,user.AssetProp);
            if (API_Stop_AlogStrategyId.ContainsKey(key))
            {
                API_Stop_AlogStrategyId[key] = t0StrategyList;
            }
            else
            {
                API_Stop_AlogStrategyId.TryAdd(key, t0StrategyList);
            }
        }

        public QueryStrategyInfoResponse GetStrategyInfo(IUser user)
        {
            // Returns null both when the map is absent and, through TryGetValue leaving value at
            // its default, when the account has no entry.
            if (API_AlogStrategyInfo == null) return null;
            var key = new Tuple<string, char>(user.FundAccount,
                user.AssetProp);
            API_AlogStrategyInfo.TryGetValue(key, out var value);
            return value;
        }
        public void UpdateStrategyInfo(IUser user, QueryStrategyInfoResponse info)
        {
            var key = new Tuple<string, char>(user.FundAccount,
                user.AssetProp);
            // Unlike the scheme caches, a later call overwrites the stored strategy info.
            if (API_AlogStrategyInfo.ContainsKey(key))
            {
                API_AlogStrategyInfo[key] = info;
            }
            else
            {
                API_AlogStrategyInfo.TryAdd(key, info);
            }
        }

        /// <summary>
        /// Files the scheme under its account bucket and then under OriginNo. It returns TryAdd's
        /// result, so a duplicate OriginNo is rejected and the stored entry kept. Example: adding
        /// OriginNo 5 for an account returns true, and adding OriginNo 5 again returns false.
        /// </summary>
        private bool UpdateSchemeInfo(QuerySchemeInfoResponse info)
        {
            bool rtn = false;

            var key = new Tuple<string, char>(info.FundAccount, info.AssetProp);

            if (!this.API_Scheme.TryGetValue(key, out ConcurrentDictionary<long, QuerySchemeInfoResponse> schemeInfos))
            {
                // For a first-seen account, the inner dictionary is filled before it is published
                // in API_Scheme.
                schemeInfos = new ConcurrentDictionary<long, QuerySchemeInfoResponse>();
                rtn = schemeInfos.TryAdd(info.OriginNo, info);

                this.API_Scheme.TryAdd(key, schemeInfos);
            }
            else
            {
                rtn = schemeInfos.TryAdd(info.OriginNo, info);
            }

            return rtn;
        }

        /// <summary>
        /// Returns null if either the account bucket or the OriginNo within it is missing.
        /// </summary>
        public QuerySchemeInfoResponse GetSchemeInfo(string strFundAccount, char assetProp, long OriginNo)
        {
            var key = new Tuple<string, char>(strFundAccount, assetProp);

            if (this.API_Scheme.TryGetValue(key, out ConcurrentDictionary<long, QuerySchemeInfoResponse> schemeInfos))
            {
                QuerySchemeInfoResponse schemeInfo = null;

                schemeInfos.TryGetValue(OriginNo, out schemeInfo);

                return schemeInfo;
            }

            return null;
        }

        public List<QuerySchemeInfoResponse> GetSchemeInfoList(string strFundAccount, char assetProp)
        {
            var key = new Tuple<string, char>(strFundAccount, assetProp);

            if (this.API_Scheme.TryGetValue(key, out ConcurrentDictionary<long, QuerySchemeInfoResponse> schemeInfos))
            {
                // ToList copies the values, so the caller gets a snapshot that later cache changes
                // do not affect.
                return schemeInfos.Values.ToList();
            }

            // An unknown account yields null rather than an empty list, so callers must check for
            // null.
            return null;
        }

        public void ClearSchemeInfo(IUser user)
        {
            // ReferenceEquals tests for a null user directly, without any equality operator the
            // implementing type might define.
            if (System.Object.ReferenceEquals(user, null))
            {
                // A null user clears the scheme cache of every account.
                this.API_Scheme.Clear();
            }
            else
            {
                var key = new Tuple<string, char>(user.FundAccount, user.AssetProp);

                if (this.API_Scheme.TryGetValue(key, out ConcurrentDictionary<long, QuerySchemeInfoResponse> schemeInfos))
                {
                    // Only empties this account's schemes. The bucket stays in API_Scheme, so
                    // later UpdateSchemeInfo calls reuse it.
                    schemeInfos.Clear();
                }
            }
        }

        /// <summary>
        /// Stores an instruction in three levels: account tuple, then SchemeCode, then
        /// SchemeInsCode. Missing levels are created on the way down. An instruction code already
        /// present keeps its first entry because TryAdd does not overwrite.
        /// </summary>
        private bool UpdateSchemeDetail(QuerySchemeInsInfoResponse info)
        {
            bool rtn = false;

            var key = new Tuple<string, char>(info.FundAccount, info.AssetProp);

            if (this.API_SchemeInstruction.TryGetValue(key, out ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>> dicSchemeDetailInfos))
            {
                ConcurrentDictionary<string, QuerySchemeInsInfoResponse> schemeDetailInfoDictionary = null;
                if (dicSchemeDetailInfos.TryGetValue(info.SchemeCode, out schemeDetailInfoDictionary))
                {
                    schemeDetailInfoDictionary.TryAdd(info.SchemeInsCode, info);
                }
                else
                {
                    // The new instruction map is attached under the scheme code before it is
                    // filled.
                    schemeDetailInfoDictionary = new ConcurrentDictionary<string, QuerySchemeInsInfoResponse>();
                    dicSchemeDetailInfos.TryAdd(info.SchemeCode, schemeDetailInfoDictionary);

                    schemeDetailInfoDictionary.TryAdd(info.SchemeInsCode, info);
                }
            }
            else
            {
                // For a first-seen account, both the scheme-code level and the instruction level
                // are built here.
                dicSchemeDetailInfos = new ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>>();
                this.API_SchemeInstruction.TryAdd(key, dicSchemeDetailInfos);

                var schemeDetailInfoDictionary = new ConcurrentDictionary<string, QuerySchemeInsInfoResponse>();
                dicSchemeDetailInfos.TryAdd(info.SchemeCode, schemeDetailInfoDictionary);

                schemeDetailInfoDictionary.TryAdd(info.SchemeInsCode, info);
            }

            return rtn;
        }

        /// <summary>
        ///策略详情
        /// </summary>
        public QuerySchemeInsInfoResponse GetSchemeDetailInfo(QuerySchemeInsInfoResponse schemeInsInfo)
        {
            // The argument serves only as a lookup key through its account, SchemeCode and
            // SchemeInsCode. The returned object is the cached instance, which may differ from the
            // argument.
            var key = new Tuple<string, char>(schemeInsInfo.FundAccount, schemeInsInfo.AssetProp);

            if (this.API_SchemeInstruction.TryGetValue(key,
                    out ConcurrentDictionary<long, ConcurrentDictionary<string, QuerySchemeInsInfoResponse>>
                        dicSchemeDetailInfos))
            {
                ConcurrentDictionary<string, QuerySchemeInsInfoResponse> schemeDetailInfoDictionary = null;
                if (dicSchemeDetailInfos.TryGetValue(schemeInsInfo.SchemeCode, out schemeDetailInfoDictionary))
                {
                    QuerySchemeInsInfoResponse schemeDetailInfo = null;

                    schemeDetailInfoDictionary.TryGetValue(schemeInsInfo.SchemeInsCode, out schemeDetailInfo);

                    return schemeDetailInfo;
                }
            }
            // Reached when the account or the scheme code is missing. A missing instruction code
            // instead returns null from the TryGetValue above.
            return null;
        }
    }
}
