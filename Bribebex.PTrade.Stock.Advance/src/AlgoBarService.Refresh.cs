/*
 * Sets up shared static state for AlgoBarService, copies algorithm settings from the system
 * configuration into a fresh AlgoConfigInfo, and exposes public refresh and batch-order methods
 * that each await one query or load method of the class and return its result unchanged. The
 * static constructor has to run before any instance work, because it creates the lock and the
 * instance dictionary. InitStrategyDictionary turns the strategy-list reply into a key-to-name
 * map. A post-init message handler and a timer handler start data reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{

    /// <summary>
    /// 支持算法业务
    /// </summary>
    public partial class AlgoBarService : BindableBase
    {
        #region 初始化支持算法列表

        /// <summary>
        /// Runs once, before the first use of the type. It creates the shared lock and the
        /// int-keyed instance dictionary, and sets NDhtbewkUh from the IsTradeByGrid setting, with
        /// false passed as the default.
        /// </summary>
        static AlgoBarService()
        {
            InstanceLock = new object();
            Instances = new Dictionary<int, AlgoBarService>();
            NDhtbewkUh = ConfigHelper.Read<bool>("IsTradeByGrid", "BarService.IsTradeByGrid", false);
        }

        /// <summary>
        /// Assigns a new AlgoConfigInfo before reading any setting, so an exception after that
        /// point leaves a partly filled object in place. An exception before it leaves the previous
        /// object untouched.
        /// </summary>
        public void InitAlgoConfigInfo()
        {
            try
            {
                var global = (Global)IoC.Get<IGlobal>(null);
                var algoStrategyListItem = global.SystemConfig.GetItem(ConfigKey.Algo_StrategyList);
                AlgoConfigInfo = new AlgoConfigInfo();
                foreach (var item in algoStrategyListItem.Items)
                {
                    var scheme = new StrategyInfo();
                    scheme.AlogType = item.GetAttribute(ConfigKey.Algo_StrategyProviderId).CastTo<string>(null);
                    // Keys that cannot be cast fall back to 0, so every such item competes for the
                    // single id 0.
                    scheme.StrategyId = item.Key.CastTo<int>(0);
                    scheme.IsSingleton = item.GetAttribute(ConfigKey.Algo_IsSingleton).CastTo<bool>(false);
                    scheme.IsAutoDrop = item.GetAttribute(ConfigKey.Algo_IsAutoDrop).CastTo<bool>(false);
                    // For duplicate strategy ids, the first item read is kept and later items are
                    // skipped silently.
                    if (!AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(scheme.StrategyId))
                    {
                        AlgoConfigInfo.DayTradeStrategyDic.Add(scheme.StrategyId, scheme);
                    }

                }
                //是否开启沪深双市场交易
                AlgoConfigInfo.EnableExchangeType = global.SecuUser.IsTwoHub;

                //是否开启算法策略的暂停恢复功能
                AlgoConfigInfo.EnableRecoverAndPause = ObjectHelper.CastTo<bool>(global.SystemConfig.GetItem(ConfigKey.Algo_EnableRecoverAndPause).Value, false);
                // Stored as the raw configuration value, without the cast the neighbouring
                // settings use.
                AlgoConfigInfo.EnableStockType = global.SystemConfig.GetItem(ConfigKey.Algo_EnableStockType).Value;
                //设置是否开启算法对接配置
                AlgoConfigInfo.IsAlgoIntegration = global.SystemConfig.GetItem(ConfigKey.IsAlgoIntegration).Value.CastTo<bool>(false);
                AlgoConfigInfo.AlgoIntegrationURL = global.SystemConfig.GetItem(ConfigKey.AlgoIntegrationURL).Value;

                //设置委托次数小于2次，为建议股列表策略
                AlgoConfigInfo.AdviceStockEntrustAmount = global.SystemConfig.GetItem(ConfigKey.Algo_AdviceStockEntrustAmount).Value.CastTo<int>(0);

                //根据系统配置信息判断是否开启剔除 ST
                AlgoConfigInfo.IsExcludeST = global.SystemConfig.GetItem(ConfigKey.Algo_IsExcludeST).Value.CastTo<bool>(false);

                //根据系统配置信息设置 白名单模式类型
                AlgoConfigInfo.WhiteListMode = global.SystemConfig.GetItem(ConfigKey.Algo_WhiteListMode).Value.CastTo<int>(0);
                // Built from every item key, so ids that the dictionary skipped as duplicates
                // still appear here once per item. The same list instance is held both in the
                // field and in AlgoConfigInfo.
                dayTradeStrategyList = algoStrategyListItem.Items.Select(p => p.Key.CastTo<int>()).ToList();
                AlgoConfigInfo.DayTradeStrategyList = dayTradeStrategyList;
                //设置授权占用的资金比例
                AlgoConfigInfo.AuthBalancePercent = ObjectHelper.CastTo<double>(global.SystemConfig.GetItem(ConfigKey.Algo_AuthBalancePercent).Value, 0);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and nothing is rethrown, so callers cannot
                // tell that loading failed.
                LogHelper.LogError(ex.Message, null);
            }
        }


        #endregion


        #region 前置兼容方案.刷新策略信息

        /// <summary>
        /// NoInlining keeps this method as its own frame, so the JIT never merges it into its
        /// callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshSchemeInfos()
        {
            var rep = await QuerySchemeList();
            return rep;
        }
        //查询和刷新指定策略下的方案列表
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<Reply> RefreshSchemeInfos(long schemecode)
        {
            // Forwards the given scheme code directly to AlgoInfoQuery, unlike the parameterless
            // overload, which queries the whole scheme list.
            var rep = await AlgoInfoQuery(schemecode);
            return rep;
        }
        /// <summary>
        /// 刷新指定方案信息
        /// </summary>
        /// <returns>true刷新成功</returns>
        public async Task<Reply> RefreshSchemeDetailInfos()
        {
            // 0 is the scheme code passed to QuerySchemeInsInfosAsync.
            var rep = await QuerySchemeInsInfosAsync(0);

            return rep;
        }

        /// <summary>
        ///刷新当前交易日内方案委托记录
        /// </summary>
        /// <returns>true刷新成功</returns>
        public async Task<Reply> RefreshSchemeEntrustInfos()
        {
            var rep = await QueryEntrustReportQuery();

            return rep;
        }

        /// <summary>
        ///刷新当前交易日内方案成交记录
        /// </summary>
        /// <returns>true刷新成功</returns>
        public async Task<Reply> RefreshSchemeDealInfos()
        {
            var rep = await QueryDealReportQuery();

            return rep;
        }
        #endregion

        #region 批量对方案下单指定方案
        //批量对方案下单指定方案
        public async Task<Reply<BatchEntrustResponse>> BatchSchemeOrder(IList<SchemeOrderRequest> requests)
        {
            // The request list is passed through as is, so any check on empty or null input is
            // left to BasketBatchEntrust.
            var rep = await BasketBatchEntrust(requests);
            return rep;
        }
        #endregion


        #region 刷新历史方案概要信息、刷新历史策略方案详情信息
        /// <summary>
        /// 刷新历史方案概要信息
        /// </summary>
        public async Task RefreshHisSchemeInfos(int beginDate, int endDate, string schemeCode)
        {
            // The dates are passed on as ints, in whatever form LoadHisSchemeInfosAsync expects.
            await LoadHisSchemeInfosAsync(beginDate, endDate, schemeCode);
        }
        /// <summary>
        /// 刷新历史策略方案详情信息
        /// </summary>
        public async Task RefreshHisStrategySchemeDetail(int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            // Also passes schemeInsCode, so the detail load can be limited to one scheme instance
            // within one scheme.
            await LoadHisSchemeDetailInfosAsync(beginDate, endDate, schemeCode, schemeInsCode);
        }
        #endregion


        #region 查询算法赢亏详情
        /// <summary>
        /// 查询方案的盈亏统计：日线
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="fundAccount"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public async Task RefreshQueryAccountStockProfit(int startDate, int endDate, string fundAccount, string strategyId)
        {
            // Loads per-stock profit for one fund account and strategy over the given date range.
            await LoadAccountStockProfitInfosAsync(startDate, endDate, fundAccount, strategyId);

        }
        /// <summary>
        /// 查询账户的盈亏统计：日线
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="fundAccount"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        public async Task RefreshQueryAccountProfit(int startDate, int endDate, string fundAccount, string strategyId)
        {
            // Same arguments as the per-stock profit refresh, but loads profit at account level.
            await LoadAccountProfitInfosAsync(startDate, endDate, fundAccount, strategyId);

        }
        #endregion


        #region 查询策略列表信息，用于登陆之后和刷新处理     2.4
        /// <summary>
        /// 查询策略列表信息
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<QueryStrategyInfoResponse>> RefreshStrategyInfos()
        {
            var res = await QueryStrategyInfosAsync();
            return res;
        }
        #endregion

        #region 查询方案调度信息  3.6
        /// <summary>
        /// 查询方案调度信息
        /// </summary>
        /// <returns></returns>
        public async Task RefreshSchemeSchedule()
        {
            // Nothing is returned, so callers cannot see the outcome of the schedule query.
            await CurrUserQueryAlgoScheduleOfTodayAsync();

        }
        #endregion


        #region 方案策略转为字典
        /// <summary>
        /// 方案策略转为字典
        /// key类型strategyprovidercode_strategycode
        /// value方案策略名称
        /// </summary>
        /// <returns></returns>
        public async Task InitStrategyDictionary()
        {
            var strDict = new Dictionary<string, string>();
            // Goes through RefreshStrategyInfos, which performs the same query as
            // QueryStrategyInfosAsync.
            var response = await RefreshStrategyInfos();
            // A null or failed reply ends the method before any entry is added.
            if (response == null || response.HasError)
            {
                return;
            }

            foreach (var item in response.Response.StrategyInfos)
            {
                // The key is the literal prefix plus the strategy id. For example, id 12 gives
                // "strategycode_12", and for a repeated id the first name is kept.
                if (strDict.ContainsKey("strategycode_" + item.StrategyId))
                {
                    continue;
                }
                strDict.Add("strategycode_" + item.StrategyId, item.StrategyName);
            }
        }
        #endregion


        private void AddStockGradeInfo(QueryAlgoStockGradeResponse stockGradeInfo)
        {
            // The key joins stock code and market number with an underscore. For example, stock
            // code "600000" on market 1 gives "600000_1".
            StockGradeInfos.Add(string.Format("{0}_{1}", stockGradeInfo.StockCode, stockGradeInfo.MarketNo), stockGradeInfo);
        }

        private void OnPostInit(PostInitMessage message)
        {
            // After the post-init message, starts a load with 0L as the argument.
            LoadAlgoInfos(0L);
        }

        private void OnRefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Each timer tick starts a refresh. The event arguments are not used.
            RefreshByTimer();
        }

    }

}
