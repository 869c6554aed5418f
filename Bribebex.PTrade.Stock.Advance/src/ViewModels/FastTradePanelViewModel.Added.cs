using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the fast-trade panel that its pieces call and no piece holds: its message and
    /// callback registration, the buy and sell order path over the checks of .3 and .4, the
    /// stock lookup that the selection and the timer run (.6's full and light lookups), and the
    /// fields and lists the pieces read.
    /// </summary>
    public partial class FastTradePanelViewModel
    {
        /// <summary>
        /// The panel as the container makes it (its export); the new fast-trade screen makes it
        /// with a group of its own.
        /// </summary>
        public FastTradePanelViewModel() : this(0)
        {
        }

        #region Fields
        // Request id -> text of the order sent under it; an error callback for an id found here is listed.
        ConcurrentDictionary<int, string> ErrorMsgLists;
        BlockingCollection<List<EntrustQryResponse>> _displayItems;
        // The day's orders, other than the two exchange types the panel leaves out.
        ConcurrentDictionary<string, EntrustQryResponse> _viewDictionary;
        System.Timers.Timer timer;
        InputConfirmResponse buyInputConfirm;
        InputConfirmResponse sellInputConfirm;
        bool buyInputConfirmed;
        bool buyMaxAmountQueried;
        bool sellInputConfirmed;
        bool sellMaxAmountQueried;
        string stockNameBuy;
        string stockNameSell;
        object defaultNumberWorth;
        // ETF types, on which the panel refuses the greyed order properties.
        readonly List<string> EtfStockTypes = new List<string> { ConstList.SecurityType.封闭式基金_ETF, ConstList.SecurityType.开放式基金_ETF };
        // The login responses whose send ways the panel lists (another program's: no file of this
        // program fills them, so the panel offers no send way).
        readonly List<IntraloginResponse> IntralogincResponse = new List<IntraloginResponse>();
        #endregion

        #region Properties
        public ObservableCollection<ConfigItem> entrustWays { get; } = new ObservableCollection<ConfigItem>();

        public ObservableCollection<string> ErrorMsgs { get; } = new ObservableCollection<string>();

        public ObservableCollection<Config> DataGridBuyPrice { get; private set; }

        public ObservableCollection<Config> DataGridSellPrice { get; private set; }

        public ObservableCollection<int> EntrustRatios { get; private set; }

        public char SendWay
        {
            get { return GetValue(() => SendWay); }
            set { SetValue(() => SendWay, value); }
        }

        public string HostName
        {
            get { return GetValue(() => HostName); }
            set { SetValue(() => HostName, value); }
        }

        /// <summary>The buy side's price or amount was set by hand or by a click (the snapshot no longer sets its price).</summary>
        public bool IsBuyChanged
        {
            get { return GetValue(() => IsBuyChanged); }
            set { SetValue(() => IsBuyChanged, value); }
        }

        public bool IsSellChanged
        {
            get { return GetValue(() => IsSellChanged); }
            set { SetValue(() => IsSellChanged, value); }
        }

        public object SelectedNumberWorthBuy
        {
            get { return GetValue(() => SelectedNumberWorthBuy); }
            set { SetValue(() => SelectedNumberWorthBuy, value); }
        }

        public object SelectedNumberWorthSell
        {
            get { return GetValue(() => SelectedNumberWorthSell); }
            set { SetValue(() => SelectedNumberWorthSell, value); }
        }

        private bool EntrustListOpened => QueryPlugins?.Current is IQueryEntrustPlugin;
        #endregion

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Runs from the base constructor: the queue exists before the first pushed order.
            _quickEntrustInfoCollection = new BlockingCollection<EntrustQryResponse>();
            SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdated);
            SubscribeMessage<ConfigChangedMessage>(OnReceivedConfigChangedMsg);
            SubscribeMessage<WithdrawSuccessMessage>(OnWithdrawSuccessUpdate);
            SubscribeMessage<WithdrawSuccessMessage>(OnModifyStockSucceeded);
            SubscribeMessage<PositionDoubleClickMessage>(OnPositionSelected, FilterMessage, ThreadOption.UIThread);
            SubscribeMessage<StockMarketMessage>(OnStockMarketMessageUpdate, FilterMessage, ThreadOption.UIThread);
        }

        /// <summary>
        /// Starts the order feed (SubscribeEntrustCallback), the snapshot feed and the error
        /// callback of the orders sent under a request id.
        /// </summary>
        private void InitMoniter()
        {
            Task.Factory.StartNew(SubscribeEntrustCallback, TaskCreationOptions.LongRunning);
            QuaberixContext.QuoteAdapter.OnPublished += OnQuoteSnapshotChanged;
            UfxCallback.OnErrorResponse += UpdateErrorInformation;
        }

        private void FillAmountAndPriceList()
        {
            DataGridBuyPrice = new ObservableCollection<Config>();
            DataGridSellPrice = new ObservableCollection<Config>();
        }

        /// <summary>The shares of the available amount that the adjust commands take (all, 1/2, 1/3, 1/4).</summary>
        private void FillRatioList()
        {
            EntrustRatios = new ObservableCollection<int> { 1, 2, 3, 4 };
        }

        private void ChartData()
        {
            foreach (var snapshot in _quotes.GetConsumingEnumerable())
            {
                try
                {
                    GetHandicapAndChangePrice(snapshot);
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
            }
        }

        /// <summary>
        /// The stock lookup of a side: the full one (price, properties and amount reset) when a
        /// code is selected, the light one (lookup and available amount) on a refresh (0).
        /// </summary>
        private Task GetOrderData(char entrustBs, int queryType = 1)
        {
            return queryType == 0 ? RefreshInputConfirm(entrustBs) : QueryInputConfirm(entrustBs);
        }

        /// <summary>The refresh command: both sides' light lookup.</summary>
        private async void RefreshData()
        {
            await GetOrderData('1', 0);
            await GetOrderData('2', 0);
        }

        private void UpdatePriceCage(char entrustBs)
        {
            UpdateEntrustPrice(entrustBs);
            UpdateEntrustAmount(entrustBs);
            UpdatePrecisionEntrustPrice(entrustBs);
        }

        private void UpdateEntrustPropList(char entrustBs)
        {
            if (entrustBs == '1')
                CreateEntrustPropsBuy();
            else
                CreateEntrustPropsSell();
        }

        private void CheckEntrustStatus(char entrustBs)
        {
            CheckUserEntrustRightByStockAndExchangeType(entrustBs == '1' ? StockTypeBuy : StockTypeSell, entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell);
        }

        /// <summary>
        /// The order properties offered for a stock (the dictionary's, filtered as 028's order
        /// panels filter them).
        /// </summary>
        private List<ConfigItem> GetEntrustProps(string exchangeType, string stockType)
        {
            var props = EntrustPropList.For(Global, exchangeType, stockType, SecuUser.NodeType, out var registration);
            if (registration.HasValue)
                IsRegistration = registration.Value;
            return props;
        }

        private void SetPromptMsgForProdCode(string source)
        {
            var buy = FocusedPanel == FocusedPanel.BuyPanel;
            var code = buy ? StockCodeBuy : StockCodeSell;
            InitTip = string.IsNullOrEmpty(code) ? string.Empty : $"{code} {(buy ? stockNameBuy : stockNameSell)}";
            if (!string.IsNullOrEmpty(source))
            {
                LogInfo(source);
            }
        }

        private void SetPromptMsgForAccount()
        {
            if (SettingService.Read<bool>("QuickTradeShowTradeInfo"))
            {
                InitTip = $"可买：{EnableAmountBuy} 可卖：{EnableAmountSell}";
            }
        }

        private void ErrorMsgWatch()
        {
            HasError = ErrorMsgs.Count > 0;
        }

        /// <summary>The buy amount follows a new price or property when the panel fills amounts.</summary>
        private void EntrustAmountBuyChangedWatch()
        {
            if (!Check('1'))
                return;
            if (IsAutoFillAmount)
                EntrustAmountBuy = CalculateEnableAmount('1');
            UpdateBalanceBuy();
        }

        private void EntrustAmountSellChangedWatch()
        {
            if (!Check('2'))
                return;
            if (IsAutoFillAmount)
                EntrustAmountSell = CalculateEnableAmount('2');
            RefreshBalanceSell();
        }

        #region 委托
        private Task Buy()
        {
            _currentEntrustAmountBuy = EntrustAmountBuy;
            _currentIsConfirmEntrustBuy = IsConfirmEntrustBuy;
            SubmitEntrust('1', _currentIsConfirmEntrustBuy);
            return Task.CompletedTask;
        }

        private Task Sell()
        {
            _currentEntrustAmountSell = EntrustAmountSell;
            _currentIsConfirmEntrustSell = IsConfirmEntrustSell;
            SubmitEntrust('2', _currentIsConfirmEntrustSell);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The checks in order (stock looked up, price, amount, greyed property, the configured
        /// price and amount limits, the limit prices), the confirm dialog when the side asks for
        /// it, then the order.
        /// </summary>
        private void SubmitEntrust(char entrustBs, bool confirm)
        {
            if (!Exec(entrustBs) || !CheckEntrustProp(entrustBs))
                return;
            if (SettingService.Read<bool>(Constant.IS_PRICE_LIMIT) && !CheckIsIllegalPrice(entrustBs))
                return;
            if (SettingService.Read<bool>(Constant.IS_AMOUNT_LIMIT) && !AmountValidation(entrustBs))
                return;
            if (!CheckLimitPrice(entrustBs))
                return;
            if (confirm && !ShowEntrustConfirmDialog(entrustBs))
                return;
            SendEntrust(entrustBs);
        }

        private double BuyPriceLimit() => SettingService.Read<double>(Constant.PRICE_BUY_LIMIT);

        private double SellPriceLimit() => SettingService.Read<double>(Constant.PRICE_SELL_LIMIT);

        private int MaxSingleEntrustAmount() => SettingService.Read<int>(Constant.AMOUNT_LIMIT);

        /// <summary>
        /// The price of an order with no price in its box (its available amount, its confirmation
        /// and the order) and of a market-type order, as the grab-trade panel's default price: the
        /// snapshot's level that the settings name for the focused side (the previous close where
        /// that level is empty); 0 while the side has no quote.
        /// </summary>
        private double GetDefaultEntrustPrice()
        {
            var buy = FocusedPanel == FocusedPanel.BuyPanel;
            var quoteCode = buy ? QuoteCodeBuy : QuoteCodeSell;
            return quoteCode == null ? 0 : QuoteHelper.GetDefaultEntrustPrice(quoteCode.ProdCode, quoteCode.MarketCode, buy ? '1' : '2');
        }

        private bool CheckValue() => SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS);
        #endregion

        /// <summary>A row of the price lists: the rise in percent and its price.</summary>
        public class Config
        {
            public Config(string key, double value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; }

            public double Value { get; }
        }
    }

    /// <summary>
    /// The order properties offered for a stock: the dictionary's, filtered as 028's order panels
    /// filter them (only the limit order where the pair takes no market order; more where the
    /// registration right, read here, holds).
    /// </summary>
    internal static class EntrustPropList
    {
        internal static List<ConfigItem> For(Global global, string exchangeType, string stockType, NodeType nodeType, out bool? registration)
        {
            var filter = "0";
            registration = null;
            if (TradeHelper.GetIsMarketEntrust(stockType, exchangeType, nodeType))
            {
                registration = SpecialRightHelper.GetRightByIndex(4, "1");
                filter = exchangeType == "2" ? "0QSTUV" : (registration.Value || stockType == "e" || stockType == "g") ? "0QSRU" : "0RU";
            }
            return global.SystemConfig["Dictionary"]["EntrustProp"].Items.Where(i => filter.Contains(i.Key))
                .Select(i => new ConfigItem { Key = i.Key, Name = i.Key == "0" ? "限价" : i.Name }).ToList();
        }
    }

    /// <summary>Another program's login response, with the members the fast-trade panel reads.</summary>
    internal class IntraloginResponse
    {
        public string IP { get; set; }

        public IntraloginWayConfig WayConfig { get; set; }
    }

    internal class IntraloginWayConfig
    {
        public string ProcessName { get; set; }
    }

    /// <summary>
    /// The stock types whose market-property price the fast-trade panel checks, as a set: the
    /// "e", "g" and "z" of 028's order panels' same rule (which name is which no file says).
    /// </summary>
    internal static class TradeBaseLogic
    {
        internal const string STOCK_BK_SH_KZZ = "e";
        internal const string STOCK_ZQ_XG_SH_KSG = "g";
        internal const string STOCK_ZQ_SH_KZZ = "z";
    }
}
