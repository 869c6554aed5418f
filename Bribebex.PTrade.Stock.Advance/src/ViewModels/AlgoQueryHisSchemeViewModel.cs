/*
 * Loads historical strategy records, their details, and per-account profit and fee figures for a
 * chosen query type and date range, and exposes each result as a bindable collection. The
 * constructor reads two system configuration flags, which decide the query types Init offers, and
 * seeds the date range from settings. OnOpened then fills CurrDayStrategyList from a strategy
 * query. QueryHisInfosAsync uses that list to split the returned strategy records: ids in the list
 * go to the T0 collections and the rest go to the ordinary ones. IsIdle is cleared while a query
 * runs and set again on success or on a reported error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports the view model under this contract name as an IPlugin, and NonShared gives every
    /// import its own instance, so state such as CurrDayStrategyList is never shared between open
    /// views.
    /// </summary>
    [Export("AlgoQueryHisSchemeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoQueryHisSchemeViewModel : QueryPlugin
    {
        #region 字段

        /// <summary>
        /// These six texts serve both as the entries Init puts in QueryTypeInfos and as the keys
        /// QueryHisInfosAsync compares QueryTypeInfo against, so an entry only runs a query if its
        /// text matches one of these fields exactly.
        /// </summary>
        private string OrdinarySchemeText = "普通策略";
        private string OrdinarySchemeInsText = "普通策略明细";
        private string T0SchemeText = "算法策略";
        private string T0SchemeInsText = "算法策略明细";
        private string AccountProfitText = "策略费用查询";
        private string AccountStockProfitText = "策略证券费用查询";

        /// <summary>
        /// Integer forms of BeginDate and EndDate, set by their setters and passed as the date
        /// range to every service query.
        /// </summary>
        private int _initDay;
        private int _today;
        /// <summary>
        /// Strategy ids that count as T0 strategies; it stays empty until UpdateStockCodeListAsync
        /// succeeds.
        /// </summary>
        private List<int> _currDayStrategyList;

        private bool _isTrialProductionApp;
        private bool _isTrialProductionUser;
        public List<int> CurrDayStrategyList
        {
            get
            {
                return _currDayStrategyList;
            }
            set
            {
                _currDayStrategyList = value;
            }
        }

        #endregion 字段

        #region 属性


        public List<object> QueryTypeInfos
        {
            get { return GetValue(() => QueryTypeInfos); }
            set { SetValue(() => QueryTypeInfos, value); }
        }


        public string QueryTypeInfo
        {
            get { return GetValue(() => QueryTypeInfo); }
            set { SetValue(() => QueryTypeInfo, value); }
        }

        public string BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set
            {
                SetValue(() => BeginDate, value);
                // An eight-digit yyyyMMdd string parses to the same digits as an int, while empty
                // or non-numeric text makes TryParse leave _initDay at 0.
                Int32.TryParse(BeginDate, out _initDay);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                // Parsed the same way as BeginDate, so a bad EndDate makes _today 0 rather than
                // keeping the previous value.
                Int32.TryParse(EndDate, out _today);
            }
        }

        /// <summary>
        /// SchemeCode and SchemeInsCode filter the strategy and detail queries, while OperatorNo
        /// and StrategyId below filter only the two profit queries.
        /// </summary>
        public string SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }

        public string SchemeInsCode
        {
            get { return GetValue(() => SchemeInsCode); }
            set { SetValue(() => SchemeInsCode, value); }
        }

        public AlgoDataCenter Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        public AlgoBarService QueryService
        {
            get { return GetValue(() => QueryService); }
            set { SetValue(() => QueryService, value); }
        }

        public string OperatorNo
        {
            get { return GetValue(() => OperatorNo); }
            set { SetValue(() => OperatorNo, value); }
        }

        public string StrategyId
        {
            get { return GetValue(() => StrategyId); }
            set { SetValue(() => StrategyId, value); }
        }


        public ObservableCollection<QueryHisSchemeInfoResponse> HisT0SchemeInfos
        {
            get { return GetValue(() => HisT0SchemeInfos); }
            set { SetValue(() => HisT0SchemeInfos, value); }
        }

        public ObservableCollection<QueryHisSchemeDetailInfoResponse> HisT0SchemeDetailInfos
        {
            get { return GetValue(() => HisT0SchemeDetailInfos); }
            set { SetValue(() => HisT0SchemeDetailInfos, value); }
        }


        public ObservableCollection<QueryHisSchemeInfoResponse> HisOrdinarySchemeInfos
        {
            get { return GetValue(() => HisOrdinarySchemeInfos); }
            set { SetValue(() => HisOrdinarySchemeInfos, value); }
        }

        public ObservableCollection<QueryHisSchemeDetailInfoResponse> HisOrdinarySchemeDetailInfos
        {
            get { return GetValue(() => HisOrdinarySchemeDetailInfos); }
            set { SetValue(() => HisOrdinarySchemeDetailInfos, value); }
        }


        public ObservableCollection<QueryAccountProfitResponse> AccountProfitInfos
        {
            get { return GetValue(() => AccountProfitInfos); }
            set { SetValue(() => AccountProfitInfos, value); }
        }

        public ObservableCollection<QueryAccountProfitResponse> AccountStockProfitInfos
        {
            get { return GetValue(() => AccountStockProfitInfos); }
            set { SetValue(() => AccountStockProfitInfos, value); }
        }
        #endregion 属性

        #region 构造函数
        public AlgoQueryHisSchemeViewModel()
        {
            // The list is created first so that the filters in QueryHisInfosAsync never see null,
            // even before OnOpened has filled it.
            _currDayStrategyList = new List<int>();
            // UpdateGroup runs before GroupId is read for QueryService.
            UpdateGroup(201);
            // Both flags must be read before Init, because Init decides from them which query
            // types to add.
            _isTrialProductionApp = ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("8019").Value, false);
            _isTrialProductionUser = ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("9008").Value, false);
            // Assigning through the properties, rather than the backing values, also fills
            // _initDay and _today.
            BeginDate = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate = SettingService.GetEndDate().ToString("yyyyMMdd");
            Service = AlgoDataCenter.Instance;
            QueryService = AlgoBarService.GetAlgoBarServiceInstance(GroupId);
            Init();
            IsIdle = true;
        }
        #endregion 构造函数

        #region 命令

        public async override void OnOpened()
        {
            // Until this await completes, CurrDayStrategyList is empty, so a T0 query returns no
            // rows and an ordinary query returns every row.
            await UpdateStockCodeListAsync();
        }

        public ICommand QueryHisInfosCommand
        {
            get
            {
                // Each read of the property builds a new AsyncCommand that wraps
                // QueryHisInfosAsync.
                return new AsyncCommand(() => QueryHisInfosAsync());
            }
        }
        #endregion 命令

        #region 功能
        /// <summary>
        /// 异步查询历史策略数据
        /// </summary>
        /// <returns></returns>
        private async Task QueryHisInfosAsync()
        {
            IsIdle = false;
            // The branches are separate ifs, but the six texts differ, so at most one runs. An
            // unknown QueryTypeInfo runs none and just restores IsIdle.
            if (QueryTypeInfo == T0SchemeText)
            {
                // The T0 and ordinary summaries make the same service call and differ only in the
                // filter applied to its result.
                var strategyReply = await Service.RefreshHisSchemeInfos(SecuUser, _initDay, _today, SchemeCode);
                if (strategyReply.HasError)
                {
                    MessageBox.Error(strategyReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                // Keeps only strategies whose id is in CurrDayStrategyList; the ordinary branches
                // keep the complement.
                var dayHisStrategyList = strategyReply.Result.Where(s => CurrDayStrategyList.Contains(s.StrategyId)).ToList();
                HisT0SchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>(dayHisStrategyList); ;
            }

            if (QueryTypeInfo == T0SchemeInsText)
            {
                var strategyReply = await Service.RefreshHisSchemeDetailInfos(SecuUser, _initDay, _today, SchemeCode, SchemeInsCode);
                if (strategyReply.HasError)
                {
                    MessageBox.Error(strategyReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                var dayHisStrategyList = strategyReply.Result.Where(s => CurrDayStrategyList.Contains(s.StrategyId)).ToList();
                List<QueryHisSchemeDetailInfoResponse> responses = new List<QueryHisSchemeDetailInfoResponse>();
                // Rows are grouped by scheme and then by report code, and each report code yields
                // one merged row built from its first buy entrust and first sell entrust. For
                // example, two buys and one sell produce a single row from the first buy and that
                // sell, while a report code with only a buy, or only a sell, is dropped.
                foreach (var g in dayHisStrategyList.GroupBy(i => i.SchemeCode))
                {
                    foreach (var sg in g.GroupBy(gg => gg.ReportCode))
                    {
                        var b = sg.FirstOrDefault(t => t.EntrustDirection == "买入委托");
                        var s = sg.FirstOrDefault(t => t.EntrustDirection == "卖出委托");
                        if (b != null && s != null)
                        {
                            responses.Add(b.UpdateDetailInfo(b, s));
                        }
                    }
                }
                HisT0SchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>(responses);
            }

            if (QueryTypeInfo == OrdinarySchemeText)
            {
                var strategyReply = await Service.RefreshHisSchemeInfos(SecuUser, _initDay, _today, SchemeCode);
                if (strategyReply.HasError)
                {
                    MessageBox.Error(strategyReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                var dayHisStrategyList = strategyReply.Result.Where(s => !CurrDayStrategyList.Contains(s.StrategyId)).ToList();
                HisOrdinarySchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>(dayHisStrategyList);
            }


            if (QueryTypeInfo == OrdinarySchemeInsText)
            {
                var strategyReply = await Service.RefreshHisSchemeDetailInfos(SecuUser, _initDay, _today, SchemeCode, SchemeInsCode);
                if (strategyReply.HasError)
                {
                    MessageBox.Error(strategyReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                var dayHisStrategyList = strategyReply.Result.Where(s => !CurrDayStrategyList.Contains(s.StrategyId)).ToList();
                // Ordinary detail rows are shown as returned, with no buy/sell pairing.
                HisOrdinarySchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>(dayHisStrategyList);
            }

            if (QueryTypeInfo == AccountProfitText)
            {
                var profitReply = await Service.RefreshQueryAccountProfit(SecuUser, _initDay, _today, OperatorNo, StrategyId);
                if (profitReply.HasError)
                {
                    MessageBox.Error(profitReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                // Rows sharing fund account, asset property, business date, strategy id and
                // strategy name collapse into one row with summed Profit and Fee. For example,
                // profits 10 and -3 with fees 1 and 2 give profit 7 and fee 3. OrderBy is stable,
                // so rows with the same date keep their group order.
                var dayAccountProfitList = profitReply.Result.GroupBy(a => new { a.FundAccount, a.AssetProp, a.BusinessDate, a.StrategyId, a.StrategyName })
                    .Select(i => new QueryAccountProfitResponse()
                {
                    BusinessDate = i.Key.BusinessDate,
                    FundAccount = i.Key.FundAccount,
                    AssetProp = i.Key.AssetProp,
                    StrategyId = i.Key.StrategyId,
                    StrategyName = i.Key.StrategyName,
                    Profit = i.Sum(g => g.Profit),
                    Fee = i.Sum(g => g.Fee)
                }).OrderBy(b => b.BusinessDate).ToList();
                AccountProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(dayAccountProfitList);
            }

            if (QueryTypeInfo == AccountStockProfitText)
            {
                var profitReply = await Service.RefreshQueryAccountProfit(SecuUser, _initDay, _today, OperatorNo, StrategyId);
                if (profitReply.HasError)
                {
                    MessageBox.Error(profitReply.ErrorInfo, caption: "委托查询");
                    IsIdle = true;
                    return;
                }
                // The key swaps StrategyName for StockCode and MarketNo, giving one row per
                // security per strategy and day, so StrategyName is left unset on these rows.
                var dayAccountProfitList = profitReply.Result.GroupBy(a => new { a.FundAccount, a.AssetProp, a.BusinessDate, a.StrategyId, a.StockCode, a.MarketNo })
                    .Select(i => new QueryAccountProfitResponse()
                    {
                        BusinessDate = i.Key.BusinessDate,
                        FundAccount = i.Key.FundAccount,
                        AssetProp = i.Key.AssetProp,
                        StrategyId = i.Key.StrategyId,
                        Profit = i.Sum(g => g.Profit),
                        Fee = i.Sum(g => g.Fee),
                        StockCode = i.Key.StockCode,
                        MarketNo = i.Key.MarketNo
                    }).OrderBy(b => b.BusinessDate).ToList();
                AccountStockProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(dayAccountProfitList);
            }
            IsIdle = true;
        }

        /// <summary>
        /// 初始化(填充查询类型列表)
        /// </summary>
        private void Init()
        {
            // The two T0 entries are always offered. Type and Value both hold the same text.
            QueryTypeInfos = new List<object>()
            {
                new
                {
                    Type = T0SchemeText,
                    Value = T0SchemeText
                },
                new
                {
                    Type = T0SchemeInsText,
                    Value = T0SchemeInsText
                }
            };


            // The ordinary strategy entries are added only when the _isTrialProductionUser flag is
            // false.
            if (!_isTrialProductionUser)
            {
                QueryTypeInfos.Add(new
                {
                    Type = OrdinarySchemeText,
                    Value = OrdinarySchemeText
                });
                QueryTypeInfos.Add(new
                {
                    Type = OrdinarySchemeInsText,
                    Value = OrdinarySchemeInsText
                });
            }
            // The profit entries are added only when the _isTrialProductionApp flag is false,
            // independently of the user flag.
            if (!_isTrialProductionApp)
            {
                QueryTypeInfos.Add(new
                {
                    Type = AccountProfitText,
                    Value = AccountProfitText
                });

                QueryTypeInfos.Add(new
                {
                    Type = AccountStockProfitText,
                    Value = AccountStockProfitText
                });
            }
            // Selects the first entry as the default, so a query run without changing the
            // selection loads T0 summaries.
            QueryTypeInfo = T0SchemeText;
        }


        /// <summary>
        /// 更新日交易策略编码列表
        /// </summary>
        /// <returns></returns>
        private async Task UpdateStockCodeListAsync()
        {
            List<int> dayTradeStrategyList = new List<int>();
            var config = Global.SystemConfig.GetItem("DayTradeStrategy");
            // Every key of the DayTradeStrategy item must be an integer string, since int.Parse
            // throws on any other key. The list is read before the query but only used when no
            // returned strategy has class 5 or 6.
            dayTradeStrategyList = config.Items.Select(i => int.Parse(i.Key)).ToList();
            var result = await ((PTradeApi)SecuUser.Api).QueryH5StrategyInfos(new QueryH5StrategyInfoRequest(SecuUser));
            // When the query fails, CurrDayStrategyList keeps its previous value and an error is
            // shown.
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, caption: "委托查询");
            }
            else
            {
                // If any returned strategy has class 5 or 6, those ids alone form the list and the
                // configured ids are ignored. Otherwise the list holds the returned ids that also
                // appear in the configuration. For example, if strategy 101 has class 5 and
                // strategy 102 has class 2, and the configuration lists 102, the list becomes just
                // 101.
                if (result.Result.Any(i => i.AlgoTcaStrategyClass == 6 || i.AlgoTcaStrategyClass == 5))
                {
                    var strs = result.Result.Where(i => i.AlgoTcaStrategyClass == 6 || i.AlgoTcaStrategyClass == 5);
                    // A new list replaces the old one rather than being updated in place, so
                    // queries that run later see a complete set.
                    CurrDayStrategyList = new List<int>(strs.Select(a => a.StrategyId));
                }
                else
                {
                    var strs = result.Result.Where(s => dayTradeStrategyList.Contains(s.StrategyId));
                    CurrDayStrategyList = new List<int>(strs.Select(a => a.StrategyId));
                }
            }
        }
        #endregion 功能

    }
}
