/*
 * Backs a dialog for entering an algorithmic order. It holds the strategy provider, strategy and
 * parameter choices, a stock list with a select-all switch, the buy/sell side, the amount mode and
 * basket data as bindable properties, plus private caches and option flags. Each property reads
 * and writes through GetValue/SetValue, keyed by a lambda that names the property. The MEF export
 * registers the class as an IScreen under the contract name "AlgoEntrustViewModel", and NonShared
 * gives each import its own instance, so two open dialogs share no state. Passing a scheme to the
 * constructor switches it from add mode to edit mode.
 */
using CsvHelper;
using TORREBEX.Log;
using TORREBEX.Plus;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoEntrustViewModel", typeof(IScreen))]
    public partial class AlgoEntrustViewModel : Plugin
    {
        /// <summary>
        /// Caches strategy lists under an int key. The dictionary starts empty and its indexer
        /// throws KeyNotFoundException for an absent key, so reads should go through ContainsKey or
        /// TryGetValue.
        /// </summary>
        private Dictionary<int, List<AlgoStrategyInfo>> _cbcAlgoStrategyInfoList = new Dictionary<int, List<AlgoStrategyInfo>>();
        /// <summary>
        /// Parallel cache of parameter lists under int keys, with the same rule about absent keys.
        /// </summary>
        private Dictionary<int, List<QueryStrategyParameterResponse>> _cbcAlgoStrategyParameterList = new Dictionary<int, List<QueryStrategyParameterResponse>>();
        /// <summary>
        /// Starts null, unlike the lists around it, so anything that reads it before it is assigned
        /// must handle null.
        /// </summary>
        private List<QuerySchemeInfoResponse> _querySchemeInfoResponses;
        private List<int> _schemes = new List<int>();
        private List<AlgoStockInfo> _stocklist = new List<AlgoStockInfo>();
        /// <summary>
        /// Fixed three-element array, so only indexes 0 to 2 are valid.
        /// </summary>
        private string[] tipinfos = new string[] { "100%实时监控持仓", "						䦺黑名单", "						䦺 略过停牌股票" };
        private double stockchecktotalvalue;
        /// <summary>
        /// Starts as an empty response so the add path never holds null; the edit constructor
        /// replaces it with the caller's scheme.
        /// </summary>
        private QuerySchemeInfoResponse selectschemeresponse = new QuerySchemeInfoResponse();
        /// <summary>
        /// Both warning maps are keyed by string, and Dictionary.Add throws on a duplicate key, so
        /// a repeated code needs the indexer or a prior check.
        /// </summary>
        private Dictionary<string, AlgoStockInfo> warnstock = new Dictionary<string, AlgoStockInfo>();
        private Dictionary<string, List<AlgoStockInfo>> warnstocklist = new Dictionary<string, List<AlgoStockInfo>>();
        private ObservableCollection<PositionQryResponse> stockpositions = new ObservableCollection<PositionQryResponse>();
        /// <summary>
        /// Null until assigned, so readers must handle null.
        /// </summary>
        private List<QueryStrategyStockCodeResponse> _defaultStrategyStockCodes;
        /// <summary>
        /// A non-null scheme sets IsAdd to false and is kept in selectschemeresponse. Null sets
        /// IsAdd to true and returns early, keeping the empty default response. For a call with no
        /// arguments, C# overload resolution prefers the parameterless constructor, so this one
        /// sees null only when null is passed explicitly.
        /// </summary>
        public AlgoEntrustViewModel(QuerySchemeInfoResponse schemeInfo = null)
        {
            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>();
            StrategyInfos = new ObservableCollection<AlgoStrategyInfo>();
            StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>();
            StockInfos = new ObservableCollection<AlgoStockInfo>();
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            // '1' matches the first EntrustBSList entry, so the side starts as buy.
            EntrustBS = '1';
            if (schemeInfo == null)
            {
                IsAdd = true;
                return;
            }
            IsAdd = false;
            selectschemeresponse = schemeInfo;
        }
        /// <summary>
        /// Does the same setup as the other constructor in add mode. When a collection or default
        /// is added, both constructors must be kept in step.
        /// </summary>
        public AlgoEntrustViewModel()
        {
            StrategyProviders = new ObservableCollection<AlgoStrategyProvider>();
            StrategyInfos = new ObservableCollection<AlgoStrategyInfo>();
            StrategyParameters = new ObservableCollection<QueryStrategyParameterResponse>();
            StockInfos = new ObservableCollection<AlgoStockInfo>();
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            EntrustBS = '1';
            IsAdd = true;
        }

        public AlgoBarService Service { get => GetValue(() => Service); set => SetValue(() => Service, value); }

        public bool? DialogResult { get => GetValue(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public ObservableCollection<AlgoStrategyProvider> StrategyProviders { get => GetValue(() => StrategyProviders); set => SetValue(() => StrategyProviders, value); }

        public AlgoStrategyProvider SelectedStrategyProvider { get => GetValue(() => SelectedStrategyProvider); set => SetValue(() => SelectedStrategyProvider, value); }

        public ObservableCollection<AlgoStrategyInfo> StrategyInfos { get => GetValue(() => StrategyInfos); set => SetValue(() => StrategyInfos, value); }

        public AlgoStrategyInfo SelectedStrategyInfo { get => GetValue(() => SelectedStrategyInfo); set => SetValue(() => SelectedStrategyInfo, value); }

        public ObservableCollection<QueryStrategyParameterResponse> StrategyParameters { get => GetValue(() => StrategyParameters); set => SetValue(() => StrategyParameters, value); }

        public string CodeFilterType { get => GetValue(() => CodeFilterType); set => SetValue(() => CodeFilterType, value); }

        public QuoteCode QuoteCode { get => GetValue(() => QuoteCode); set => SetValue(() => QuoteCode, value); }
        /// <summary>
        /// Built anew on every read. BS holds the char that EntrustBS stores ('1' buy, '2' sell),
        /// and Value holds the text shown.
        /// </summary>
        public List<object> EntrustBSList => new List<object> { new { BS = '1', Value = "买入" }, new { BS = '2', Value = "卖出" } };

        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        public bool IsDayTradeStrategy { get => GetValue(() => IsDayTradeStrategy); set => SetValue(() => IsDayTradeStrategy, value); }

        public bool IsExistWhiteList { get => GetValue(() => IsExistWhiteList); set => SetValue(() => IsExistWhiteList, value); }

        public bool IsDayTradeJinNaStrategy { get => GetValue(() => IsDayTradeJinNaStrategy); set => SetValue(() => IsDayTradeJinNaStrategy, value); }
        /// <summary>
        /// The only property here whose setter also passes SelectAllStockInfos to SetValue along
        /// with the value.
        /// </summary>
        public bool IsSelectedAll { get => GetValue(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value, SelectAllStockInfos); }
        public ObservableCollection<AlgoStockInfo> StockInfos { get => GetValue(() => StockInfos); set => SetValue(() => StockInfos, value); }

        public bool EnableAuthBalance { get => GetValue(() => EnableAuthBalance); set => SetValue(() => EnableAuthBalance, value); }

        public int BatchEntrustAmount { get => GetValue(() => BatchEntrustAmount); set => SetValue(() => BatchEntrustAmount, value); }

        /// <summary>
        /// Rebuilt on every read. AmountType 0 is share count and 1 is ratio; the AmountType int
        /// defaults to 0, so share count is the initial mode.
        /// </summary>
        public List<object> AmountTypes => new List<object>() { new { AmountType = 0, Value = "股数" }, new { AmountType = 1, Value = "比例" } };
        /// <summary>
        /// Expected to hold one of the two AmountType values listed in AmountTypes.
        /// </summary>
        public int AmountType { get => GetValue(() => AmountType); set => SetValue(() => AmountType, value); }
        public bool IsAdd { get => GetValue(() => IsAdd); set => SetValue(() => IsAdd, value); }
        public ObservableCollection<AlgoBasketInfo> BasketInfos { get => GetValue(() => BasketInfos); set => SetValue(() => BasketInfos, value); }
        public AlgoBasketInfo BasketInfo { get => GetValue(() => BasketInfo); set => SetValue(() => BasketInfo, value); }

        public bool StockInfosIsIdle { get => GetValue(() => StockInfosIsIdle); set => SetValue(() => StockInfosIsIdle, value); }

        public int BatchEntrustPercent { get => GetValue(() => BatchEntrustPercent); set => SetValue(() => BatchEntrustPercent, value); }

        public bool IsCustomAmount { get => GetValue(() => IsCustomAmount); set => SetValue(() => IsCustomAmount, value); }
        public string TipInfo { get => GetValue(() => TipInfo); set => SetValue(() => TipInfo, value); }

        public string SuggestAuthBalanceDescription { get => GetValue(() => SuggestAuthBalanceDescription); set => SetValue(() => SuggestAuthBalanceDescription, value); }

        public double AuthorMarketValue { get => GetValue(() => AuthorMarketValue); set => SetValue(() => AuthorMarketValue, value); }
        /// <summary>
        /// Starts at 0 for every instance, since each import gets a fresh object.
        /// </summary>
        private int _oldDialogResult = 0;

        /// <summary>
        /// These option switches all start false, so every feature they guard is off until code in
        /// the class sets them. Being private fields, they cannot be targets of WPF bindings.
        /// </summary>
        private bool IsEnableBlackList = false;
        private bool IsEnableWhiteList = false;
        private bool IsEnableStockPoolList = false;
        private bool IgnoreSuspensionStock = false;
        private bool IsAllPosition = false;
        private bool IsRefreshing = false;

        #region 命令

        /// <summary>
        /// 算法策略提供者改变时
        /// </summary>
        public ICommand StrategyProviderChangedCommand => new DelegateCommand(OnSelectedStrategyProviderChanged);
        /// <summary>
        /// 算法策略改变时
        /// </summary>
        public ICommand StrategyInfoChangedCommand => new DelegateCommand(OnSelectedStrategyChanged);

        //点击添加股票池按钮执行的事件
        public ICommand QuoteCodeSelectedCommand => new DelegateCommand(NewStock);

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand(StockDelete);

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand OKCommand => new DelegateCommand(async () => await ConfirmEntrust());

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(Cancel);

        /// <summary>
        /// 保存
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(async () => await ConfirmEntrust());

        /// <summary>
        /// 设置定时股票
        /// </summary>
        public ICommand BasketSetCommand => new DelegateCommand(Basket);
        #endregion
    }
}
