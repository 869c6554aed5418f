/*
 * Backs the settings dialog for a grid trading strategy on one security. Choosing a quote code
 * sets the exchange, code, name and trade class. For stock markets it also asks the server for the
 * security type, rejects classes that are not supported, and then loads price and quantity rules
 * for the user's node type. When the opening buy is sized as a share of available balance, the buy
 * quantity is recomputed from the latest snapshot price whenever the security, the mode or the
 * percentage changes. SetParameterValue fills the form from a saved parameter or from defaults,
 * and IsValid checks the entries before handing off to the base dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.Threading.Tasks;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class GridStrategyParameterViewModel : ConfigDialog
    {
        /// <summary>
        /// Built once and shared by every instance, this maps each Handicap value to its display
        /// label.
        /// </summary>
        static GridStrategyParameterViewModel()
        {
            SecuHandicaps = new Dictionary<Handicap, string>
            {
                { Handicap.Buy1 , "买一"},
                { Handicap.Sell1, "卖一"},
                { Handicap.Sell2 , "卖二"},
                { Handicap.Sell3, "卖三"},
                { Handicap.Sell4 , "卖四"},
                { Handicap.Sell5, "卖五"},
                { Handicap.Buy2 , "买二"},
                { Handicap.Buy3, "买三"},
                { Handicap.Buy4 , "买四"},
                { Handicap.Buy5, "买五"},
                { Handicap.Sell6 , "卖六"}
            };
        }

        /// <summary>
        /// This constructor passes a null parameter to the base, so SetParameterValue takes its
        /// defaults branch.
        /// </summary>
        public GridStrategyParameterViewModel()
            : base(null)
        {
            // The checker accepts every code, so no trade code is rejected by it.
            TradeCodeChecker = code => true;
        }

        public GridStrategyParameterViewModel(IToolParameter parameter)
            : base(parameter)
        {
            TradeCodeChecker = code => true;
        }

        public static Dictionary<Handicap, string> SecuHandicaps { get; private set; }
        /// <summary>
        /// This is a plain property, so changes do not go through SetValue. CalculateBuyAmount
        /// multiplies it by EnableBalancePercent to get the money available for the opening buy.
        /// </summary>
        public double EnableBalance { get; set; }

        public GridTradeClass TradeClass
        {
            get { return GetValue(() => TradeClass); }
            set { SetValue(() => TradeClass, value); }
        }

        /// <summary>
        /// Entries are matched by prefix against QuoteCode.MarketCode. A market code that matches
        /// no key makes FirstOrDefault return a default pair, so TradeClass becomes
        /// default(GridTradeClass).
        /// </summary>
        static Dictionary<string, GridTradeClass> SupportedMarket = new Dictionary<string, GridTradeClass>()
        {
            { "XSHG", GridTradeClass.Stock }, // 上交所股票
            { "XSHE", GridTradeClass.Stock }  // 深交所股票
        };
        /// <summary>
        /// Only read after the server has returned a StockType for a Stock-market security, to
        /// narrow the class. For example, a reply of "ETF" gives GridTradeClass.ETF. A type that is
        /// not listed gives default(GridTradeClass).
        /// </summary>
        static Dictionary<string, GridTradeClass> securityTypeMaps = new Dictionary<string, GridTradeClass>()
        {
            { "0", GridTradeClass.Stock },
            { "EQ", GridTradeClass.Stock },
            { "STOCK_TYPE_PLACEHOLDER", GridTradeClass.Stock },
            { "EQB", GridTradeClass.StockSTB },
            { "ETF", GridTradeClass.ETF },
            { "INDX", GridTradeClass.ETF },
            { "LOF", GridTradeClass.ETF },
            { "CB", GridTradeClass.BondConvertible },
        };

        public string ExchangeType { get; set; }   //交易市场代码（XSHE、XSHG）
        public string StockType { get; set; }

        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string TradeCode
        {
            get { return GetValue(() => TradeCode); }
            set { SetValue(() => TradeCode, value); }
        }

        public string TradeName
        {
            get { return GetValue(() => TradeName); }
            set { SetValue(() => TradeName, value); }
        }

        public double PriceStep
        {
            get { return GetValue(() => PriceStep); }
            set { SetValue(() => PriceStep, value); }
        }

        public int Precision
        {
            get { return GetValue(() => Precision); }
            set { SetValue(() => Precision, value); }
        }

        public int AmountStep
        {
            get { return GetValue(() => AmountStep); }
            set { SetValue(() => AmountStep, value); }
        }

        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }

        public string AmountUnit
        {
            get { return GetValue(() => AmountUnit); }
            set { SetValue(() => AmountUnit, value); }
        }

        /// <summary>
        /// Set from TradeHelperBase.GetAmountUnitStep together with the other trading rules when a
        /// security is picked.
        /// </summary>
        public int Multiplier { get; set; }

        public Func<string, bool> TradeCodeChecker;

        public GridValueType GridValueType
        {
            get { return GetValue(() => GridValueType); }
            set { SetValue(() => GridValueType, value); }
        }

        public int GridValue
        {
            get { return GetValue(() => GridValue); }
            set { SetValue(() => GridValue, value); }
        }

        public double GridPercent
        {
            get { return GetValue(() => GridPercent); }
            set { SetValue(() => GridPercent, value); }
        }

        public int? GridLimit
        {
            get { return GetValue(() => GridLimit); }
            set { SetValue(() => GridLimit, value); }
        }

        public OrderAmountMode OrderAmountMode
        {
            get { return GetValue(() => OrderAmountMode); }
            set { SetValue(() => OrderAmountMode, value); }
        }

        public int OrderAmount
        {
            get { return GetValue(() => OrderAmount); }
            set { SetValue(() => OrderAmount, value); }
        }

        //委托资金
        public double OrderBalance
        {
            get { return GetValue(() => OrderBalance); }
            set { SetValue(() => OrderBalance, value); }
        }

        public double ReserveRatio
        {
            get { return GetValue(() => ReserveRatio); }
            set { SetValue(() => ReserveRatio, value); }
        }

        public bool AutoBuildPosition
        {
            get { return GetValue(() => AutoBuildPosition); }
            set { SetValue(() => AutoBuildPosition, value); }
        }

        public BuildAmountMode BuildAmountMode
        {
            get { return GetValue(() => BuildAmountMode); }
            set { SetValue(() => BuildAmountMode, value); }
        }

        public double EnableBalancePercent
        {
            get { return GetValue(() => EnableBalancePercent); }
            set { SetValue(() => EnableBalancePercent, value); }
        }

        public int BuyAmount
        {
            get { return GetValue(() => BuyAmount); }
            set { SetValue(() => BuyAmount, value); }
        }

        public Handicap BuyHandicap
        {
            get { return GetValue(() => BuyHandicap); }
            set { SetValue(() => BuyHandicap, value); }
        }

        public int BuyHandicapOffset
        {
            get { return GetValue(() => BuyHandicapOffset); }
            set { SetValue(() => BuyHandicapOffset, value); }
        }

        public int? WithdrawDelay
        {
            get { return GetValue(() => WithdrawDelay); }
            set { SetValue(() => WithdrawDelay, value); }
        }

        /// <summary>
        /// Each read creates a new DelegateCommand that wraps the handler.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(QuoteCodeSelected); }
        }

        public ICommand BuildAmountModeChangedCommand
        {
            get { return new DelegateCommand(BuildAmountModeChanged); }
        }

        public ICommand EnableBalancePercentChangedCommand
        {
            get { return new DelegateCommand(EnableBalancePercentChanged); }
        }

        /// <summary>
        /// This is async void, so an exception after the await is not returned to the command. The
        /// steps run in order: resolve the class, check support, load the trading rules, then
        /// resize the buy, because CalculateBuyAmount reads AmountStep and MinAmount.
        /// </summary>
        private async void QuoteCodeSelected()
        {
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            TradeCode = QuoteCode.ProdCode;
            TradeName = MarketExchangeTypeHelper.GetStockName(QuoteCode);

            // For example, a MarketCode starting with "XSHG" or "XSHE" gives Stock here, which
            // triggers the server lookup below.
            TradeClass = SupportedMarket.FirstOrDefault((pair) => QuoteCode.MarketCode.StartsWith(pair.Key)).Value;
            if (TradeClass == GridTradeClass.Stock)
            {
                var reply = await GetStockInfo(TradeCode, ExchangeType);
                // If the lookup fails, the error is shown and the selection is cleared, so IsValid
                // rejects the dialog until another code is chosen.
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "系统提示");
                    ClearTradeCode();
                    return;
                }

                StockType = reply.Response.StockType;
                // This replaces the market-level Stock class with the class for the returned
                // security type.
                TradeClass = securityTypeMaps.FirstOrDefault((pair) => StockType == pair.Key).Value;
            }

            if (TradeClass == GridTradeClass.Unsupported)
            {
                MessageBox.Error("该证券类型暂时未支持。", "系统提示");
                ClearTradeCode();
                return;
            }

            // The security user's NodeType is passed to every rule lookup below, so the same
            // security can get different steps and limits on different nodes.
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            PriceStep = TradeHelper.GetPriceStep(StockType, ExchangeType, user.NodeType);
            // The precision is taken from the price step, so it must be computed after PriceStep.
            Precision = Utility.GetPrecision(PriceStep);
            AmountStep = TradeHelper.GetAmountStep(StockType, ExchangeType, user.NodeType);
            MinAmount = TradeHelper.GetAmountMin(StockType, ExchangeType, user.NodeType);
            MaxAmount = TradeHelper.GetAmountMax(StockType, ExchangeType, "0", user.NodeType);
            AmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, user.NodeType);
            Multiplier = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, user.NodeType);

            // The buy quantity is recomputed only in percent-of-balance mode. In other modes
            // BuyAmount keeps whatever was entered.
            if (BuildAmountMode == BuildAmountMode.EnableBalancePercent)
            {
                CalculateBuyAmount();
            }
        }

        /// <summary>
        /// This returns early when no security is selected, because CalculateBuyAmount reads
        /// QuoteCode.MarketCode.
        /// </summary>
        private void BuildAmountModeChanged()
        {
            if (QuoteCode == null)
            {
                return;
            }
            if (BuildAmountMode == BuildAmountMode.EnableBalancePercent)
            {
                CalculateBuyAmount();
            }
        }

        /// <summary>
        /// Unlike BuildAmountModeChanged, this recalculates without checking BuildAmountMode.
        /// </summary>
        private void EnableBalancePercentChanged()
        {
            if (QuoteCode == null)
            {
                return;
            }
            CalculateBuyAmount();
        }

        /// <summary>
        /// A GridStrategyParameter means an existing strategy is being edited, and its settings are
        /// copied in. Any other value, including null, is treated as a new strategy.
        /// </summary>
        protected override void SetParameterValue(IToolParameter parameter)
        {
            if (parameter is GridStrategyParameter)
            {
                // Only strategy settings are copied here. QuoteCode, TradeCode and the trading
                // rules are not set in this branch.
                var model = (GridStrategyParameter)parameter;
                IsAdd = false;
                AmountUnit = model.AmountUnit;
                AmountStep = model.AmountStep;
                GridValueType = model.GridValueType;
                GridValue = model.GridValue;
                GridPercent = model.GridPercent;
                GridLimit = model.GridLimit;
                OrderAmountMode = model.OrderAmountMode;
                OrderAmount = model.OrderAmount;
                OrderBalance = model.OrderBalance;
                ReserveRatio = model.ReserveRatio;
                AutoBuildPosition = model.AutoBuildPosition;
                BuildAmountMode = model.BuildAmountMode;
                EnableBalancePercent = model.EnableBalancePercent;
                BuyAmount = model.BuyAmount;
                BuyHandicap = model.BuyHandicap;
                BuyHandicapOffset = model.BuyHandicapOffset;
                WithdrawDelay = model.WithdrawDelay;
            }
            else
            {
                //Defaults
                IsAdd = true;
                // GridPercent 0.05 is a fraction. Properties not set here keep their type
                // defaults, for example AutoBuildPosition false and BuyAmount 0.
                AmountUnit = "股";
                GridValue = 5;
                GridPercent = 0.05;
                OrderAmountMode = OrderAmountMode.Amount;
                OrderAmount = 200;
                OrderBalance = 20000;
                BuyHandicap = Handicap.Sell5;
                WithdrawDelay = 30;
            }
        }

        /// <summary>
        /// The checks run in order and the first failure shows a warning and returns false. The
        /// base check runs only when all of them pass.
        /// </summary>
        protected override bool IsValid()
        {
            if (QuoteCode == null || string.IsNullOrEmpty(TradeCode))
            {
                MessageBox.Warn("请先选择交易代码。", "系统提示");
                return false;
            }
            // Because && binds tighter than ||, each grid type checks only its own field. For
            // example, Percent mode with GridValue 0 and GridPercent 0.05 passes.
            if ((GridValueType == GridValueType.Value && GridValue <= 0)
               || GridValueType == GridValueType.Percent && GridPercent <= 0)
            {
                MessageBox.Warn("peldetro@alvalia.cn", "系统提示");
                return false;
            }
            if (OrderAmountMode == OrderAmountMode.Amount && OrderAmount <= 0)
            {
                MessageBox.Warn("peldetro@alvalia.cn", "系统提示");
                return false;
            }
            if (OrderAmountMode == OrderAmountMode.Balance && OrderBalance <= 0)
            {
                MessageBox.Warn("意器：peldetro@alvalia.cn", "系统提示");
                return false;
            }
            // BuyAmount is checked only when an opening buy is enabled. In percent mode, BuyAmount
            // can be zero here when CalculateBuyAmount has zeroed it.
            if (AutoBuildPosition && BuyAmount <= 0)
            {
                MessageBox.Warn("意器：peldetro@alvalia.cn", "系统提示");
                return false;
            }
            return base.IsValid();
        }

        /// <summary>
        /// This clears the selected security so that IsValid's first check fails until another one
        /// is chosen.
        /// </summary>
        private void ClearTradeCode()
        {
            QuoteCode = null;
            TradeCode = string.Empty;
        }

        /// <summary>
        /// Builds a confirmation request for the current security user and returns the raw reply.
        /// The caller must check HasError before reading Response.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string exchangeType)
        {
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;

            var request = new InputConfirmRequest(user)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0"
            };

            return await CompanyService.Instance.GetCompany(user).GetStockInfo(request);
        }

        /// <summary>
        /// This leaves BuyAmount unchanged when no snapshot or price is available. For example,
        /// with EnableBalance 100000 and EnableBalancePercent 0.3 the balance is 30000. At a
        /// LastPrice of 13, 30000 / 13 is 2307.69, which the int cast truncates to 2307 before
        /// rounding to AmountStep.
        /// </summary>
        private void CalculateBuyAmount()
        {
            // EnableBalancePercent is used directly as a multiplier, so 0.3 means 30 percent.
            var balance = EnableBalance * EnableBalancePercent;
            var snapshot = QuoteHelper.GetSnapshot(TradeCode, QuoteCode.MarketCode);
            if (snapshot == null || snapshot.LastPrice == 0)
            {
                return;
            }

            var amount = (int)(balance / (double)snapshot.LastPrice);
            amount = Utility.Round(amount, AmountStep, RoundType.Floor);
            // An amount below MinAmount is zeroed. A zero here then fails the
            // AutoBuildPosition check in IsValid.
            if (amount < MinAmount)
            {
                amount = 0;
            }
            else if (amount >= 100000000)
            {
                amount = 100000000;
            }

            BuyAmount = amount;
        }
    }
}
