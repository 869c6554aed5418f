using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the algo order panel that its pieces call and no piece holds. The panel, in add
    /// mode, is also the new-scheme dialog the algo scheme list's build command asks for by the name
    /// "AlgoQueryScheme" (T0 and T2 groups).
    /// </summary>
    [Export("AlgoQueryScheme", typeof(IPlugin))]
    public partial class AlgoEntrustViewModel
    {
        #region Fields

        /// <summary>The stocks of the scheme being edited, by code (the self-selected basket).</summary>
        private Dictionary<string, AlgoStockInfo> _selfSelectedStockDic = new Dictionary<string, AlgoStockInfo>();

        /// <summary>The stocks of each basket, by basket key.</summary>
        private Dictionary<string, List<AlgoStockInfo>> BasketDictionary = new Dictionary<string, List<AlgoStockInfo>>();

        /// <summary>The algo switch of the system settings, and the pilot strategies of the day-trade list.</summary>
        private bool _isAlgoSwitchOn;
        private List<int> _pilotStrategyIds = new List<int>();

        /// <summary>
        /// Whether the authorised amount is taken whole (no deduction of what running schemes hold,
        /// no deduction of committed instruction amounts), from the system settings.
        /// </summary>
        private bool _isEnableExclude;

        /// <summary>The white-list mode of the algo settings (1: only white-listed stocks stay).</summary>
        private int _whiteListMode;

        /// <summary>An authorised-amount request that came during a run, and whether a run was started.</summary>
        private bool _authBalanceRerun;
        private bool _authBalanceChanged;

        /// <summary>What the account's running schemes already hold of the authorised amount.</summary>
        private double _usedAuthBalance;

        #endregion

        #region Properties

        public bool IsExcludeST { get => GetValue(() => IsExcludeST); set => SetValue(() => IsExcludeST, value); }

        /// <summary>The tries of the account's schemes.</summary>
        public int TrialOperationNum { get => GetValue(() => TrialOperationNum); set => SetValue(() => TrialOperationNum, value); }

        /// <summary>Whether a day-trade scheme passes over new shares (an own-name system setting).</summary>
        private bool IsNewShareForbidden => Global.SystemConfig.GetItem("AlgoNewShareForbidden").Value.CastTo(false);

        /// <summary>The day-trade strategies of the JinNA kind.</summary>
        private List<int> DayTradeJinNaStrategyList => Service.AlgoConfigInfo.DayTradeStrategyDic
            .Where(s => s.Value.AlogType == Dictionarys.StrategyAlogType_JinNA).Select(s => s.Key).ToList();

        /// <summary>The strategies of the account's schemes that have not ended (4 to 8 are ended, as a recover or pause takes them).</summary>
        private IEnumerable<StrategyInfo> CurrentSchemeStrategies => Service.SchemeInfos
            .Where(s => !"45678".Contains(s.SchemeStatus) && Service.AlgoConfigInfo.DayTradeStrategyDic.ContainsKey(s.StrategyId))
            .Select(s => Service.AlgoConfigInfo.DayTradeStrategyDic[s.StrategyId]);

        #endregion

        #region Methods

        /// <summary>An empty list starts from the grid's top.</summary>
        private void ResetScrollPosition()
        {
            FocusedElement = FocusedElement.StockEntrustGrid;
        }

        /// <summary>
        /// Each checked stock's share of what the checked stocks are worth at the previous close, in
        /// percent.
        /// </summary>
        private void CalculateProportions()
        {
            var checkedStocks = StockInfos.Where(s => s.IsChecked).ToList();
            stockchecktotalvalue = checkedStocks.Sum(s => s.EntrustAmount * s.PreClosePrice);
            foreach (var stock in StockInfos)
            {
                stock.Percent = stock.IsChecked && stockchecktotalvalue > 0 ? stock.EntrustAmount * stock.PreClosePrice / stockchecktotalvalue * 100 : 0;
            }
        }

        /// <summary>A change of a stock's amount recounts the shares and the authorised amount.</summary>
        private void BindStockInfosCustomEvents(IEnumerable<AlgoStockInfo> stockInfos)
        {
            foreach (var stockInfo in stockInfos)
            {
                stockInfo.AmountChanged -= OnStockAmountChanged;
                stockInfo.AmountChanged += OnStockAmountChanged;
            }
        }

        private void OnStockAmountChanged()
        {
            CalculateProportions();
            UpdateAuthBalance();
        }

        /// <summary>Each stock's previous close, from its snapshot.</summary>
        private void UpdateLastPrices(IEnumerable<AlgoStockInfo> stockInfos)
        {
            foreach (var stockInfo in stockInfos)
            {
                var snapshot = QuoteHelper.GetSnapshot(stockInfo.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(stockInfo.ExchangeType));
                if (snapshot != null)
                {
                    stockInfo.PreClosePrice = (double)snapshot.PreClose;
                }
            }
        }

        /// <summary>
        /// The strategy answer as the panel keeps it: the providers are listed, the strategies kept by
        /// provider; the parameters come per strategy (LoadStrategyParameters), so none yet.
        /// </summary>
        private (ObservableCollection<QueryStrategyParameterResponse>, Dictionary<int, List<AlgoStrategyInfo>>) ConvertToStrategyData(Reply<QueryStrategyInfoResponse> reply)
        {
            var strategyInfos = new Dictionary<int, List<AlgoStrategyInfo>>();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Languages.T(32376));
            }
            else
            {
                StrategyProviders = new ObservableCollection<AlgoStrategyProvider>(reply.Response.StrategyProviders);
                foreach (var group in reply.Response.StrategyInfos.GroupBy(s => s.StrategyProviderId))
                {
                    strategyInfos.Add(group.Key, group.ToList());
                }
            }
            return (new ObservableCollection<QueryStrategyParameterResponse>(), strategyInfos);
        }

        /// <summary>The strategy parameter of the advised authorised amount.</summary>
        private bool IsAuthBalanceParameter(QueryStrategyParameterResponse parameter)
        {
            return parameter.ParamName != null && parameter.ParamName.Contains("AdviceSchemeAuthBalance");
        }

        /// <summary>
        /// What the account's other running schemes already hold of the authorised amount, from the
        /// schemes queried again.
        /// </summary>
        private async Task QueryUsedAuthBalanceAsync()
        {
            await Service.RefreshSchemeInfos();
            _usedAuthBalance = Service.SchemeInfos
                .Where(s => !"45678".Contains(s.SchemeStatus) && (IsAdd || s.SchemeCode != selectschemeresponse.SchemeCode))
                .Sum(s => s.SchemeAuthBalance);
        }

        /// <summary>The strategy parameter that a per-stock scheme splits between its stocks.</summary>
        private bool KeyVauleBlackListFilter(KeyValuePair<string, string> pair)
        {
            return AuthBalanceMirrorParams.Contains(pair.Key);
        }

        #endregion

        #region Keys and tokens

        /// <summary>
        /// Stand-in for the hidden string table of the panel: nothing is decoded; T gives an opaque
        /// token made from the key, the same one each time.
        /// </summary>
        private static class Languages
        {
            internal static string T(int key)
            {
                return "[Languages:" + key + "]";
            }
        }

        /// <summary>The system setting of the exclusion (an own-name key; shipped off).</summary>
        private static class SystemConfig
        {
            internal const string STOCK_ISSHOWEXCLUDE = "STOCK_ISSHOWEXCLUDE";
        }

        /// <summary>The service's exchange types of the code filter (tokens: the filter stays on both).</summary>
        private static class ExchangeTypes
        {
            internal const string STOCK = "{ExchangeTypes:STOCK}";
            internal const string HONGKONG = "{ExchangeTypes:HONGKONG}";
        }

        /// <summary>The spot account's white-list mode (-1: no mode the settings give).</summary>
        private static class OmsAccountType
        {
            internal const int JY_SPOT = -1;
        }

        /// <summary>The parameter types of the total, the authorised amount and the authorised volume.</summary>
        private enum ValueInputType
        {
            QS102001,
            QS102002,
            QS102003
        }

        /// <summary>The parameter names of a scheme's lifetime (own names) and the form of its dates (the counter's yyyyMMdd).</summary>
        private const string LifeTime = "LifeTime";
        private const string LifeTimeEnd = "LifeTimeEnd";
        private const string DateOnlyDisplayPattern = "yyyyMMdd";

        /// <summary>The parameters that take the authorised amount too (a token: no parameter has the name).</summary>
        private static readonly string[] AuthBalanceMirrorParams = { "{AlgoEntrust:AuthBalanceMirrorParam}" };

        #endregion
    }
}
