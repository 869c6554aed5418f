/*
 * Backs a dialog that configures grid trading on one security, and also loads rows for a batch
 * path. Settings start from saved user defaults (InitData) or from a passed parameter object
 * (SetParameterValue). When a security is chosen, either in the dialog (QuoteCodeSelected) or from
 * a row (LoadFromGridTradeInfoProxy), the code classifies it through the market-prefix and
 * stock-type tables plus a stock-info query. It then sets tick and lot sizes and fills the
 * reference and limit prices from quote snapshots or K-line indicators. After validation,
 * GetPriceList builds a price ladder sorted highest first, and DefineGridTradeGrids turns each
 * adjacent price pair into a GridTradeGrid with a planned amount. Callers plug in behaviour
 * through TradeCodeChecker, TradeSizeChecker and CreateAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.Enums;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GridTradeParameterViewModel : ConfigDialog
    {
        /// <summary>
        /// Resolved once when the type is initialised and shared by every instance; used for
        /// SaveUserConfig and HasCreditRight, while methods that need SecuUser resolve
        /// IoC.Get&lt;IGlobal&gt;() again at call time.
        /// </summary>
        private static Global Global = (Global)IoC.Get<IGlobal>();

        /// <summary>
        /// Display labels for the Handicap choices: only BidPrice1 and the offer levels 1 through
        /// 10 are listed, so any other Handicap value has no label here.
        /// </summary>
        private static Dictionary<Handicap, string> secuHandicaps = new Dictionary<Handicap, string>
        {
            { Handicap.BidPrice1, "买一价" },
            { Handicap.OfferPrice1, "卖一价" },
            { Handicap.OfferPrice2, "卖二价" },
            { Handicap.OfferPrice3, "卖三价" },
            { Handicap.OfferPrice4, "卖四价" },
            { Handicap.OfferPrice5, "卖五价" },
            { Handicap.OfferPrice6, "卖六价" },
            { Handicap.OfferPrice7, "卖七价" },
            { Handicap.OfferPrice8, "卖八价" },
            { Handicap.OfferPrice9, "卖九价" },
            { Handicap.OfferPrice10, "卖十价" }
        };

        /// <summary>
        /// Static, so assigning a new dictionary replaces the label map for every instance, not
        /// just this dialog.
        /// </summary>
        public static Dictionary<Handicap, string> SecuHandicaps
        {
            get { return secuHandicaps; }
            set { secuHandicaps = value; }
        }

        /// <summary>
        /// Given a trade code and the credit flag, returns the strategy already set for that code,
        /// or null when there is none; the result drives the overwrite and running checks in
        /// IsValid and LoadFromGridTradeInfoProxy.
        /// </summary>
        public Func<string, bool, GridTradeInfo> TradeCodeChecker;
        /// <summary>
        /// Receives this fully built view model (TradeGrids filled) when OnOK runs in multiplex
        /// mode, and at the end of a successful LoadFromGridTradeInfoProxy.
        /// </summary>
        public Action<GridTradeParameterViewModel> CreateAction;

        /// <summary>
        /// Cap passed to TradeSizeChecker and shown in the warning text; it stays 100 unless
        /// InitData replaces it from config, which happens only in the parameterless constructor.
        /// </summary>
        private int addLimit = 100;

        /// <summary>
        /// Called with addLimit only when no strategy exists yet for the code; returning false
        /// blocks the new entry.
        /// </summary>
        public Func<int, bool> TradeSizeChecker;


        /// <summary>
        /// Only market codes that start with XSHG or XSHE are supported.
        /// </summary>
        private static Dictionary<string, GridTradeClass> SupportedMarket = new Dictionary<string, GridTradeClass>
        {
            {"XSHG", GridTradeClass.Stock},{"XSHE", GridTradeClass.Stock},
        };

        /// <summary>
        /// Maps the StockType string from the stock-info reply to a class by exact key match; a
        /// type with no entry makes FirstOrDefault return a default pair, so TradeClass becomes 0,
        /// which later counts as unsupported.
        /// </summary>
        private static Dictionary<string, GridTradeClass> SecurityClassIdx = new Dictionary<string, GridTradeClass>
        {
            {"0", GridTradeClass.Stock},
            {"CDR", GridTradeClass.Stock},
            {"SHBCB", GridTradeClass.Stock},
            {"SHNBCB", GridTradeClass.Stock},
            {"STKSTAR", GridTradeClass.StockSTB},
            {"SHOtherFund", GridTradeClass.ETF},
            {"SHFundIndex", GridTradeClass.ETF},
            {"SHStockFund", GridTradeClass.ETF},
            {"SHConBond", GridTradeClass.BondConvertible},
        };

        /// <summary>
        /// Add-mode constructor: the three delegates get harmless defaults so they can be invoked
        /// without null checks, and InitData then loads the saved defaults, including addLimit and
        /// IsMultiplex.
        /// </summary>
        public GridTradeParameterViewModel()
            : base(null)
        {
            // Default checker reports no existing strategy, so every code is treated as new.
            TradeCodeChecker = (code, flag) => { return null; };
            CreateAction = vm => { };
            // Default size check always passes, so addLimit never blocks anything unless a caller
            // replaces this.
            TradeSizeChecker = size => { return true; };
            IsAdd = true;
            InitData();
        }

        /// <summary>
        /// Parameter constructor: IsAdd is true for any AddMode other than None, and InitData is
        /// not called, so addLimit keeps 100 and the saved defaults are not read here.
        /// </summary>
        public GridTradeParameterViewModel(IToolParameter parameter, AddMode mode = AddMode.None)
            : base(parameter)
        {
            TradeCodeChecker = (code, flag) => { return null; };
            CreateAction = vm => { };
            TradeSizeChecker = size => { return true; };
            AddMode = mode;
            IsAdd = mode != AddMode.None;
        }

        /// <summary>
        /// Starts from the market-prefix table and is then refined by stock type; the value 0 is
        /// the marker both load paths use to reject a security.
        /// </summary>
        public GridTradeClass TradeClass
        {
            get { return GetValue(() => TradeClass); }
            set { SetValue(() => TradeClass, value); }
        }

        /// <summary>
        /// Result of the latest TradeCodeChecker call, left on the instance so whoever receives the
        /// view model can see which strategy is being overwritten; null when none exists.
        /// </summary>
        public GridTradeInfo ExistGridTradeInfo { get; set; }

        /// <summary>
        /// Checked only by LoadFromGridTradeInfoProxy, where rows for credit assets are refused
        /// while this is false.
        /// </summary>
        public bool IsCreditLogin { get; set; }

        /// <summary>
        /// Filled from the quote's market code or from a proxy row; together with StockType it
        /// selects tick size, lot size and limits in SetStockValue and ContinousGridTradeGrids.
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// Set from the stock-info reply while a security is being loaded; SetStockValue and the
        /// grid builders pass it to the TradeHelper lookups.
        /// </summary>
        public string StockType { get; set; }

        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        /// <summary>
        /// Each change is written straight to config under JsonKey, outside SaveCommand; InitData
        /// reads it back with true as the fallback. When true, OnOK passes the model to
        /// CreateAction instead of setting DialogResult.
        /// </summary>
        public bool IsMultiplex
        {
            get { return GetValue(() => IsMultiplex); }
            set
            {
                // The third argument is a callback that runs as part of the set, so toggling the
                // option persists it immediately.
                SetValue(() => IsMultiplex, value, () => ConfigHelper.Save(SystemGridKey, JsonKey, value: value));
            }
        }

        /// <summary>
        /// Only read and written here through GetValue and SetValue; the view or callers use it.
        /// </summary>
        public bool IsRunning
        {
            get { return GetValue(() => IsRunning); }
            set { SetValue(() => IsRunning, value); }
        }

        public AddMode AddMode
        {
            get { return GetValue(() => AddMode); }
            set { SetValue(() => AddMode, value); }
        }

        public bool ClearProfitFlag
        {
            get { return GetValue(() => ClearProfitFlag); }
            set { SetValue(() => ClearProfitFlag, value); }
        }

        public bool IsCredit
        {
            get { return GetValue(() => IsCredit); }
            set { SetValue(() => IsCredit, value); }
        }

        /// <summary>
        /// Null until a security is resolved and reset to null by Clear; every command that fetches
        /// quote data checks it first, because the price calculators dereference it.
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode QuoteCode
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

        /// <summary>
        /// Tick size for the current security: ladder prices are rounded to it, Value-mode grids
        /// are measured in multiples of it, and AP steps are multiplied by it.
        /// </summary>
        public double PriceStep
        {
            get { return GetValue(() => PriceStep); }
            set { SetValue(() => PriceStep, value); }
        }

        /// <summary>
        /// Number of decimals passed to Math.Round for ladder prices and indicator results, derived
        /// from PriceStep.
        /// </summary>
        public int Precision
        {
            get { return GetValue(() => Precision); }
            set { SetValue(() => Precision, value); }
        }

        /// <summary>
        /// Lot size: GetOrderAmount rounds every planned amount to it, and the Incremental strategy
        /// uses it as the default per-grid increase.
        /// </summary>
        public int AmountStep
        {
            get { return GetValue(() => AmountStep); }
            set { SetValue(() => AmountStep, value); }
        }

        /// <summary>
        /// Plain property without change notification; it is the starting amount in Amount mode and
        /// the floor below which GetOrderAmount plans 0.
        /// </summary>
        public int MinAmount
        {
            get; set;
        }

        public string AmountUnit
        {
            get { return GetValue(() => AmountUnit); }
            set { SetValue(() => AmountUnit, value); }
        }

        public int Multiplier
        {
            get; set;
        }

        /// <summary>
        /// Chooses how CalcuInitPrice fills InitPrice; any type not listed there, such as
        /// FixedPrice, leaves the entered value untouched.
        /// </summary>
        public InitPriceType InitPriceType
        {
            get { return GetValue(() => InitPriceType); }
            set { SetValue(() => InitPriceType, value); }
        }

        /// <summary>
        /// Reference price at which the ladder starts; it also anchors the volatility and ATR limit
        /// types, so it has to be settled before the limits are computed.
        /// </summary>
        public double InitPrice
        {
            get { return GetValue(() => InitPrice); }
            set { SetValue(() => InitPrice, value); }
        }

        /// <summary>
        /// The Vol and ATR types set the upper limit to InitPrice plus an indicator value, while
        /// HighPrice and LowPrice copy a snapshot field directly.
        /// </summary>
        public LimitPriceType UpLimitType
        {
            get { return GetValue(() => UpLimitType); }
            set { SetValue(() => UpLimitType, value); }
        }

        public double UpLimitPrice
        {
            get { return GetValue(() => UpLimitPrice); }
            set { SetValue(() => UpLimitPrice, value); }
        }

        public LimitPriceType DownLimitType
        {
            get { return GetValue(() => DownLimitType); }
            set { SetValue(() => DownLimitType, value); }
        }

        /// <summary>
        /// Must end up non-zero, at or below InitPrice and below UpLimitPrice, or
        /// CheckAdvanceParameters rejects the settings.
        /// </summary>
        public double DownLimitPrice
        {
            get { return GetValue(() => DownLimitPrice); }
            set { SetValue(() => DownLimitPrice, value); }
        }
        /// <summary>
        /// Chooses the ladder builder: DynamicPercent and AP have their own methods, Value measures
        /// steps in ticks, and any other value is treated as a fixed percentage of InitPrice.
        /// </summary>
        public GridValueType GridValueType
        {
            get { return GetValue(() => GridValueType); }
            set { SetValue(() => GridValueType, value); }
        }

        /// <summary>
        /// In Value mode a tick count, truncated to an int when used; in the percentage modes a
        /// percent of price, so 2 means 2%.
        /// </summary>
        public double GridValue
        {
            get { return GetValue(() => GridValue); }
            set { SetValue(() => GridValue, value); }
        }

        /// <summary>
        /// Built from a stored or typed string; IsOK and Remark feed validation, and Get(index)
        /// supplies per-step tick counts to GetAPPriceList.
        /// </summary>
        public APGridValue APGridValue
        {
            get { return GetValue(() => APGridValue); }
            set { SetValue(() => APGridValue, value); }
        }

        /// <summary>
        /// In Amount mode OrderAmountValue is a quantity; in other modes GetOrderAmount divides it
        /// by the grid price, treating it as money.
        /// </summary>
        public OrderAmountMode OrderAmountMode
        {
            get { return GetValue(() => OrderAmountMode); }
            set { SetValue(() => OrderAmountMode, value); }
        }

        /// <summary>
        /// Base amount for the first grid level; zero or less fails validation, and
        /// QuoteCodeSelected fills it only when it is not yet positive.
        /// </summary>
        public int OrderAmountValue
        {
            get { return GetValue(() => OrderAmountValue); }
            set { SetValue(() => OrderAmountValue, value); }
        }

        public OrderAmountStrategy OrderAmountStrategy
        {
            get { return GetValue(() => OrderAmountStrategy); }
            set { SetValue(() => OrderAmountStrategy, value); }
        }

        /// <summary>
        /// Growth per grid level: a multiplier raised to the power of the level for most
        /// strategies, or an amount added per level for Incremental.
        /// </summary>
        public double OrderAmountFactor
        {
            get { return GetValue(() => OrderAmountFactor); }
            set { SetValue(() => OrderAmountFactor, value); }
        }

        public OrderMode OrderMode
        {
            get { return GetValue(() => OrderMode); }
            set { SetValue(() => OrderMode, value); }
        }

        /// <summary>
        /// Must be at least 1 when OrderMode is TriggerOrder; for other modes it is not checked.
        /// </summary>
        public int OrderGridCount
        {
            get { return GetValue(() => OrderGridCount); }
            set { SetValue(() => OrderGridCount, value); }
        }

        public StartMode StartMode
        {
            get { return GetValue(() => StartMode); }
            set { SetValue(() => StartMode, value); }
        }

        /// <summary>
        /// Nullable: stays null when nothing was saved or passed.
        /// </summary>
        public int? SlippageLimit
        {
            get { return GetValue(() => SlippageLimit); }
            set { SetValue(() => SlippageLimit, value); }
        }

        /// <summary>
        /// Falls back to OfferPrice5 in both InitData and the default branch of SetParameterValue.
        /// </summary>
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

        /// <summary>
        /// Falls back to OfferPrice6 in InitData and in SetParameterValue defaults.
        /// </summary>
        public Handicap SellHandicap
        {
            get { return GetValue(() => SellHandicap); }
            set { SetValue(() => SellHandicap, value); }
        }

        public int SellHandicapOffset
        {
            get { return GetValue(() => SellHandicapOffset); }
            set { SetValue(() => SellHandicapOffset, value); }
        }

        public decimal BuyTurn
        {
            get { return GetValue(() => BuyTurn); }
            set { SetValue(() => BuyTurn, value); }
        }

        public decimal SellTurn
        {
            get { return GetValue(() => SellTurn); }
            set { SetValue(() => SellTurn, value); }
        }

        public CreditTradeDirection CreditTradeDirection
        {
            get { return GetValue(() => CreditTradeDirection); }
            set { SetValue(() => CreditTradeDirection, value); }
        }

        /// <summary>
        /// Date held as an eight-digit yyyyMMdd integer, so comparing integers gives chronological
        /// order; CheckGridParameters requires it to parse and not exceed EndDate.
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        /// <summary>
        /// Time held as an HHmmss integer without leading zero, e.g. 93000 for 09:30:00;
        /// CheckGridParameters pads it to six digits before parsing.
        /// </summary>
        public int BeginTime
        {
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// The hold bounds are nullable and stay null when nothing was configured.
        /// </summary>
        public int? MinHoldAmount
        {
            get { return GetValue(() => MinHoldAmount); }
            set { SetValue(() => MinHoldAmount, value); }
        }

        public int? MaxHoldAmount
        {
            get { return GetValue(() => MaxHoldAmount); }
            set { SetValue(() => MaxHoldAmount, value); }
        }

        public double? MinHoldBalance
        {
            get { return GetValue(() => MinHoldBalance); }
            set { SetValue(() => MinHoldBalance, value); }
        }

        public double? MaxHoldBalance
        {
            get { return GetValue(() => MaxHoldBalance); }
            set { SetValue(() => MaxHoldBalance, value); }
        }

        public int? WithdrawDelay
        {
            get { return GetValue(() => WithdrawDelay); }
            set { SetValue(() => WithdrawDelay, value); }
        }

        public bool AutoWithdraw
        {
            get { return GetValue(() => AutoWithdraw); }
            set { SetValue(() => AutoWithdraw, value); }
        }

        public bool OnlyAutoWithdrawBuy
        {
            get { return GetValue(() => OnlyAutoWithdrawBuy); }
            set { SetValue(() => OnlyAutoWithdrawBuy, value); }
        }

        public bool ContinousTrade
        {
            get { return GetValue(() => ContinousTrade); }
            set { SetValue(() => ContinousTrade, value); }
        }

        public bool SleepWhenDR
        {
            get { return GetValue(() => SleepWhenDR); }
            set { SetValue(() => SleepWhenDR, value); }
        }

        /// <summary>
        /// Nullable setting copied, saved and loaded like the others; nothing else in this code
        /// reads it.
        /// </summary>
        public double? PriceCage
        {
            get { return GetValue(() => PriceCage); }
            set { SetValue(() => PriceCage, value); }
        }

        /// <summary>
        /// Plain property filled by DefineGridTradeGrids, one entry per adjacent pair of ladder
        /// prices, ordered from the highest band down.
        /// </summary>
        public List<GridTradeGrid> TradeGrids
        {
            get; set;
        }

        /// <summary>
        /// Copied from Global in OnOpened, so it is current as of the last opening.
        /// </summary>
        public bool HasCreditRight
        {
            get { return GetValue(() => HasCreditRight); }
            set { SetValue(() => HasCreditRight, value); }
        }

        /// <summary>
        /// A new command object is created on every get; the async handler is awaited inside the
        /// delegate, so QuoteCodeSelected runs through its awaits without blocking the UI thread.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(async () => { await QuoteCodeSelected(); }); }
        }

        /// <summary>
        /// Recomputes InitPrice when the reference type changes; the limits are not recomputed
        /// here.
        /// </summary>
        public ICommand InitPriceTypeChangedCommand
        {
            get { return new DelegateCommand(() => { if (QuoteCode != null) CalcuInitPrice(); }); }
        }

        /// <summary>
        /// Guarded on QuoteCode because the limit calculators read its ProdCode and MarketCode.
        /// </summary>
        public ICommand UpLimitTypeChangedCommand
        {
            get { return new DelegateCommand(() => { if (QuoteCode != null) UpdateUpLimitPrice(); }); }
        }

        public ICommand DownLimitTypeChangedCommand
        {
            get { return new DelegateCommand(() => { if (QuoteCode != null) UpdateDownLimitPrice(); }); }
        }

        /// <summary>
        /// Resets OrderAmountValue to the default for the new mode (MinAmount or 10000),
        /// overwriting what was typed.
        /// </summary>
        public ICommand OrderAmountModeChangedCommand
        {
            get { return new DelegateCommand(() => { if (QuoteCode != null) InitOrderAmount(); }); }
        }

        /// <summary>
        /// Resets OrderAmountFactor to a default for each strategy. Average and Martingale use 1,
        /// which keeps a constant amount. Pyramid uses 2: base 100 gives 100, 200, 400 on grid
        /// levels 1 to 3. InvertedPyramid uses 0.5, halving each level. Incremental uses
        /// AmountStep, adding one lot per level.
        /// </summary>
        public ICommand OrderAmountStrategyChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (OrderAmountStrategy == OrderAmountStrategy.Average)
                    {
                        OrderAmountFactor = 1;
                    }
                    else if (OrderAmountStrategy == OrderAmountStrategy.Pyramid)
                    {
                        OrderAmountFactor = 2;
                    }
                    else if (OrderAmountStrategy == OrderAmountStrategy.InvertedPyramid)
                    {
                        OrderAmountFactor = 0.5;
                    }
                    else if (OrderAmountStrategy == OrderAmountStrategy.Martingale)
                    {
                        OrderAmountFactor = 1;
                    }
                    else if (OrderAmountStrategy == OrderAmountStrategy.Incremental)
                    {
                        OrderAmountFactor = AmountStep;
                    }
                });
            }
        }

        /// <summary>
        /// Writes every current setting to config under SystemGridKey as the user default, then
        /// persists the whole user config once; IsMultiplex is not included because its setter
        /// saves it on change.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    ConfigHelper.Save(SystemGridKey, InitPriceTypeKey, InitPriceType);
                    ConfigHelper.Save(SystemGridKey, InitPriceKey, InitPrice);
                    ConfigHelper.Save(SystemGridKey, UpLimitTypeKey, UpLimitType);
                    ConfigHelper.Save(SystemGridKey, UpLimitPriceKey, UpLimitPrice);
                    ConfigHelper.Save(SystemGridKey, DownLimitTypeKey, DownLimitType);
                    ConfigHelper.Save(SystemGridKey, DownLimitPriceKey, DownLimitPrice);
                    ConfigHelper.Save(SystemGridKey, GridValueTypeKey, GridValueType);
                    ConfigHelper.Save(SystemGridKey, GridValueKey, GridValue);
                    ConfigHelper.Save(SystemGridKey, APGridValueKey, APGridValue);
                    ConfigHelper.Save(SystemGridKey, orderAmountModeKey, OrderAmountMode);
                    ConfigHelper.Save(SystemGridKey, orderAmountValueKey, OrderAmountValue);
                    ConfigHelper.Save(SystemGridKey, orderAmountStrategyKey, OrderAmountStrategy);
                    ConfigHelper.Save(SystemGridKey, orderAmountFactorKey, OrderAmountFactor);
                    ConfigHelper.Save(SystemGridKey, OrderModeKey, OrderMode);
                    ConfigHelper.Save(SystemGridKey, OrderGridCountKey, OrderGridCount);
                    ConfigHelper.Save(SystemGridKey, StartModeKey, StartMode);
                    ConfigHelper.Save(SystemGridKey, SlippageLimitKey, SlippageLimit);
                    ConfigHelper.Save(SystemGridKey, BuyHandicapKey, BuyHandicap);
                    ConfigHelper.Save(SystemGridKey, BuyHandicapOffsetKey, BuyHandicapOffset);
                    ConfigHelper.Save(SystemGridKey, SellHandicapKey, SellHandicap);
                    ConfigHelper.Save(SystemGridKey, SellHandicapOffsetKey, SellHandicapOffset);
                    ConfigHelper.Save(SystemGridKey, BuyTurnKey, BuyTurn);
                    ConfigHelper.Save(SystemGridKey, SellTurnKey, SellTurn);
                    ConfigHelper.Save(SystemGridKey, CreditTradeDirectionKey, CreditTradeDirection);
                    ConfigHelper.Save(SystemGridKey, BeginDateKey, BeginDate);
                    ConfigHelper.Save(SystemGridKey, EndDateKey, EndDate);
                    ConfigHelper.Save(SystemGridKey, BeginTimeKey, BeginTime);
                    ConfigHelper.Save(SystemGridKey, EndTimeKey, EndTime);
                    ConfigHelper.Save(SystemGridKey, MinHoldAmountKey, MinHoldAmount);
                    ConfigHelper.Save(SystemGridKey, MaxHoldAmountKey, MaxHoldAmount);
                    ConfigHelper.Save(SystemGridKey, MinHoldBalanceKey, MinHoldBalance);
                    ConfigHelper.Save(SystemGridKey, MaxHoldBalanceKey, MaxHoldBalance);
                    ConfigHelper.Save(SystemGridKey, AutoWithdrawKey, value: AutoWithdraw);
                    ConfigHelper.Save(SystemGridKey, OnlyAutoWithdrawBuyKey, value: OnlyAutoWithdrawBuy);
                    ConfigHelper.Save(SystemGridKey, ContinousTradeKey, value: ContinousTrade);
                    ConfigHelper.Save(SystemGridKey, PriceCageKey, PriceCage);
                    ConfigHelper.Save(SystemGridKey, SleepWhenDRKey, value: SleepWhenDR);
                    // The individual Save calls only stage values; nothing reaches storage until
                    // SaveUserConfig, and its bool result picks the success or the error message.
                    if (Global.SaveUserConfig(true))
                    {
                        MessageBox.Success("默认参数保存成功", "系统消息");
                    }
                    else
                    {
                        MessageBox.Error("默认参数保存失败", "系统提示");
                    }
                });
            }
        }

        /// <summary>
        /// Copies every field from the parameter when it is a GridTradeParameter; any other object
        /// or null falls to fixed defaults that match the fallbacks InitData uses.
        /// </summary>
        protected override void SetParameterValue(IToolParameter parameter)
        {
            var para = parameter as GridTradeParameter;
            if (para != null)
            {
                IsCredit = para.IsCredit;
                AmountUnit = para.AmountUnit;
                InitPriceType = para.InitPriceType;
                InitPrice = para.InitPrice;
                GridValueType = para.GridValueType;
                GridValue = para.GridValue;
                APGridValue = para.APGridValue;
                UpLimitType = para.UpLimitType;
                UpLimitPrice = para.UpLimitPrice;
                DownLimitType = para.DownLimitType;
                DownLimitPrice = para.DownLimitPrice;
                OrderAmountMode = para.OrderAmountMode;
                OrderAmountValue = para.OrderAmountValue;
                OrderAmountStrategy = para.OrderAmountStrategy;
                OrderAmountFactor = para.OrderAmountFactor;
                OrderMode = para.OrderMode;
                OrderGridCount = para.OrderGridCount;
                StartMode = para.StartMode;
                SlippageLimit = para.SlippageLimit;
                BuyHandicap = para.BuyHandicap;
                BuyHandicapOffset = para.BuyHandicapOffset;
                SellHandicap = para.SellHandicap;
                SellHandicapOffset = para.SellHandicapOffset;
                BuyTurn = para.BuyTurn;
                SellTurn = para.SellTurn;
                CreditTradeDirection = para.CreditTradeDirection;
                BeginDate = para.BeginDate;
                EndDate = para.EndDate;
                BeginTime = para.BeginTime;
                EndTime = para.EndTime;
                MinHoldAmount = para.MinHoldAmount;
                MaxHoldAmount = para.MaxHoldAmount;
                MinHoldBalance = para.MinHoldBalance;
                MaxHoldBalance = para.MaxHoldBalance;
                WithdrawDelay = para.WithdrawDelay;
                AutoWithdraw = para.AutoWithdraw;
                OnlyAutoWithdrawBuy = para.OnlyAutoWithdrawBuy;
                ContinousTrade = para.ContinousTrade;
                PriceCage = para.PriceCage;
                Precision = para.Precision;
                PriceStep = para.PriceStep;
                AmountStep = para.AmountStep;
                MinAmount = para.MinAmount;
                AmountUnit = para.AmountUnit;
                Multiplier = para.Multiplier;
                SleepWhenDR = para.SleepWhenDR;
            }
            else
            {
                // Defaults used when no usable parameter is given: shares with a multiplier of 1,
                // five-tick grids, Average strategy, and a trading window from today onward.
                AmountUnit = "股";
                Multiplier = 1;

                GridValueType = GridValueType.Value;
                GridValue = 5;

                OrderAmountStrategy = OrderAmountStrategy.Average;
                OrderAmountFactor = 1;
                OrderGridCount = 1;

                BuyHandicap = Handicap.OfferPrice5;
                SellHandicap = Handicap.OfferPrice6;

                IsCredit = false;
                CreditTradeDirection = CreditTradeDirection.Collateral;

                // Today's date formatted as yyyyMMdd and parsed to an int; 29991231 acts as an
                // open end, and 93000 and 150000 are 09:30:00 and 15:00:00 in HHmmss form.
                BeginDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                EndDate = 29991231;
                BeginTime = 93000;
                EndTime = 150000;
            }
        }

        /// <summary>
        /// Runs when the user picks a security. It resolves exchange, code and name, classifies the
        /// security, loads tick and lot sizes, then fills InitPrice, both limits and, if needed,
        /// the order amount. Any rejection shows a message and calls Clear.
        /// </summary>
        private async Task QuoteCodeSelected()
        {
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            TradeCode = QuoteCode.ProdCode;
            TradeName = MarketExchangeTypeHelper.GetStockName(QuoteCode);
            // Only market codes starting with a key of SupportedMarket match; with no match
            // FirstOrDefault yields a default pair whose Value is 0, which the check below
            // rejects.
            TradeClass = SupportedMarket.FirstOrDefault(m => QuoteCode.MarketCode.StartsWith(m.Key)).Value;
            if (TradeClass == GridTradeClass.Stock)
            {
                // Every SupportedMarket entry maps to Stock, so each accepted market goes through
                // this query, and StockType is always fresh when SetStockValue runs.
                var answer = await QueryStockInfo(TradeCode, ExchangeType);
                if (answer.HasError)
                {
                    MessageBox.Error(answer.ErrorInfo, "系统提示");
                    Clear();
                    return;
                }
                StockType = answer.Response.StockType;
                TradeClass = SecurityClassIdx.FirstOrDefault(m => StockType == m.Key).Value;
            }

            // Catches both an unsupported market prefix and a stock type missing from
            // SecurityClassIdx.
            if (TradeClass == 0)
            {
                MessageBox.Error("您选择的标的不是股票", "系统提示");
                Clear();
                return;
            }

            // Must run before the price calculations, because the indicator results are rounded to
            // the Precision it sets.
            SetStockValue();

            // Requests the last price right away; CalcuInitPrice below makes the same request
            // again for this type, and each callback assigns InitPrice when it runs.
            if (InitPriceType == InitPriceType.LastPrice)
            {
                QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { InitPrice = (double)a.LastPrice; }, null);
            }

            // Reference price first, then limits, because the Vol and ATR limit types add to or
            // subtract from InitPrice.
            CalcuInitPrice();
            UpdateUpLimitPrice();
            UpdateDownLimitPrice();
            // A positive saved amount is kept; only zero or negative values get the mode default.
            if (OrderAmountValue <= 0)
            {
                InitOrderAmount();
            }
        }

        /// <summary>
        /// After the base open logic, new entries put focus on the reference price. Rebuild mode
        /// rebuilds QuoteCode from the stored code and exchange and refreshes both limits. If that
        /// lookup fails it returns early, so HasCreditRight is not refreshed on that path.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            if (IsAdd && AddMode != AddMode.Rebuild)
            {
                FocusedElement = FocusedElement.InitPrice;
            }
            if (AddMode == AddMode.Rebuild)
            {
                QuoteCode = MarketExchangeTypeHelper.StockInfoToQuoteCode(TradeCode, ExchangeType);
                if (QuoteCode == null)
                {
                    return;
                }
                UpdateUpLimitPrice();
                UpdateDownLimitPrice();
            }
            HasCreditRight = Global.HasCreditRight;
        }

        /// <summary>
        /// Edit mode only validates and closes. Add mode also builds the ladder and grids. In
        /// multiplex mode it hands the model to CreateAction and returns without setting
        /// DialogResult.
        /// </summary>
        protected override void OnOK()
        {
            if (!IsValid())
            {
                return;
            }
            if (IsAdd)
            {
                var priceList = GetPriceList();
                // The grid count is the price count minus one, since each grid spans two adjacent
                // prices. Accepted ladders have 3 to 10000 prices, so 2 to 9999 grids; with 2
                // prices the warning reports 1 grid.
                if (priceList.Count > 10000 || priceList.Count <= 2)
                {
                    MessageBox.Warn(string.Format("根据您的策略设置，将会设置{0}个网格，超出系统可设置范围，您需要修改价格上下限或加大价格步长，请重新设置。", priceList.Count - 1), "系统消息");
                    return;
                }

                // TradeGrids is filled before CreateAction or the dialog result, so receivers
                // always see the grids for the current settings.
                DefineGridTradeGrids(priceList);
                if (IsMultiplex)
                {
                    CreateAction.Invoke(this);
                    return;
                }
            }
            DialogResult = true;
        }

        /// <summary>
        /// In add mode a code must be chosen, and an existing strategy must not be running and
        /// needs confirmation to overwrite; otherwise the size check applies. Then come the grid
        /// and date/time checks, and finally the base validation.
        /// </summary>
        protected override bool IsValid()
        {
            if (IsAdd)
            {
                if (QuoteCode == null || string.IsNullOrEmpty(TradeCode))
                {
                    MessageBox.Warn("输入标的代码", "系统消息");
                    return false;
                }

                // The result is kept on the instance for later use; only a non-null result leads
                // to the running and overwrite checks.
                ExistGridTradeInfo = TradeCodeChecker(TradeCode, IsCredit);
                if (ExistGridTradeInfo != null)
                {
                    if (ExistGridTradeInfo.TradeStatus == GridTradeStatus.Running)
                    {
                        MessageBox.Warn("该标的正在执行网格交易，您需要停止该网格交易后才能重新设置", "系统消息");
                        return false;
                    }
                    // Any answer other than Yes leaves the existing strategy untouched and fails
                    // validation.
                    if (MessageBox.Confirm("已存在该标的的网格策略，您可以覆盖已经设置的网格策略或直接修改原有策略，是否确认覆盖？", "系统询问") != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
                else if (!TradeSizeChecker(addLimit))
                {
                    // Reached only for a code without an existing strategy when TradeSizeChecker
                    // rejects addLimit.
                    MessageBox.Warn(string.Format("您预设的网格交易数量过大，未防止与爆仓，单次最多只能添加{0}个标的", addLimit), "系统消息");
                    return false;
                }
            }

            string msg;
            if (!CheckGridParameters(out msg))
            {
                MessageBox.Warn(msg, "系统消息");
                return false;
            }

            // The base check runs only after all grid-specific checks pass, so its own messages
            // never mix with the ones above.
            return base.IsValid();
        }

        /// <summary>
        /// 初始化本地配置
        /// </summary>
        private void InitData()
        {
            // Loads each setting from user config under SystemGridKey. Calls that pass an explicit
            // fallback, such as five-tick Value grids, Average strategy, OfferPrice5 and
            // OfferPrice6, and the default trading window, use it when the key is absent; the
            // type-only calls take whatever Read returns for a missing key.
            addLimit = ConfigHelper.Read(SystemGridKey, GridAddLimitKey, 100, false);
            IsMultiplex = ConfigHelper.Read(SystemGridKey, JsonKey, value: true);
            InitPriceType = ConfigHelper.Read<InitPriceType>(SystemGridKey, InitPriceTypeKey);
            InitPrice = ConfigHelper.Read<double>(SystemGridKey, InitPriceKey);
            UpLimitType = ConfigHelper.Read<LimitPriceType>(SystemGridKey, UpLimitTypeKey);
            UpLimitPrice = ConfigHelper.Read<double>(SystemGridKey, UpLimitPriceKey);
            DownLimitType = ConfigHelper.Read<LimitPriceType>(SystemGridKey, DownLimitTypeKey);
            DownLimitPrice = ConfigHelper.Read<double>(SystemGridKey, DownLimitPriceKey);
            GridValueType = ConfigHelper.Read(SystemGridKey, GridValueTypeKey, GridValueType.Value);
            GridValue = ConfigHelper.Read(SystemGridKey, GridValueKey, 5d);
            // The saved text is handed to the APGridValue constructor, which parses it and sets
            // IsOK and Remark.
            APGridValue = new APGridValue(ConfigHelper.Read<string>(SystemGridKey, APGridValueKey));

            OrderAmountMode = ConfigHelper.Read<OrderAmountMode>(SystemGridKey, orderAmountModeKey);
            OrderAmountValue = ConfigHelper.Read<int>(SystemGridKey, orderAmountValueKey);
            OrderAmountStrategy = ConfigHelper.Read(SystemGridKey, orderAmountStrategyKey, OrderAmountStrategy.Average);
            OrderAmountFactor = ConfigHelper.Read(SystemGridKey, orderAmountFactorKey, 1d);

            OrderMode = ConfigHelper.Read<OrderMode>(SystemGridKey, OrderModeKey);
            OrderGridCount = ConfigHelper.Read(SystemGridKey, OrderGridCountKey, 1);
            StartMode = ConfigHelper.Read<StartMode>(SystemGridKey, StartModeKey);
            SlippageLimit = ConfigHelper.Read<int?>(SystemGridKey, SlippageLimitKey);
            BuyHandicap = ConfigHelper.Read(SystemGridKey, BuyHandicapKey, Handicap.OfferPrice5);
            BuyHandicapOffset = ConfigHelper.Read<int>(SystemGridKey, BuyHandicapOffsetKey);
            SellHandicap = ConfigHelper.Read(SystemGridKey, SellHandicapKey, Handicap.OfferPrice6);
            SellHandicapOffset = ConfigHelper.Read<int>(SystemGridKey, SellHandicapOffsetKey);

            BuyTurn = ConfigHelper.Read<decimal>(SystemGridKey, BuyTurnKey);
            SellTurn = ConfigHelper.Read<decimal>(SystemGridKey, SellTurnKey);

            CreditTradeDirection = ConfigHelper.Read<CreditTradeDirection>(SystemGridKey, CreditTradeDirectionKey);

            // The fallback start date is computed at load time, so an unsaved start date always
            // means today.
            BeginDate = ConfigHelper.Read(SystemGridKey, BeginDateKey, int.Parse(DateTime.Now.ToString("yyyyMMdd")));
            EndDate = ConfigHelper.Read(SystemGridKey, EndDateKey, 29991231);
            BeginTime = ConfigHelper.Read(SystemGridKey, BeginTimeKey, 93000);
            EndTime = ConfigHelper.Read(SystemGridKey, EndTimeKey, 150000);

            MinHoldAmount = ConfigHelper.Read<int?>(SystemGridKey, MinHoldAmountKey);
            MaxHoldAmount = ConfigHelper.Read<int?>(SystemGridKey, MaxHoldAmountKey);
            MinHoldBalance = ConfigHelper.Read<double?>(SystemGridKey, MinHoldBalanceKey);
            MaxHoldBalance = ConfigHelper.Read<double?>(SystemGridKey, MaxHoldBalanceKey);
            AutoWithdraw = ConfigHelper.Read<bool>(SystemGridKey, AutoWithdrawKey);
            OnlyAutoWithdrawBuy = ConfigHelper.Read<bool>(SystemGridKey, OnlyAutoWithdrawBuyKey);
            ContinousTrade = ConfigHelper.Read<bool>(SystemGridKey, ContinousTradeKey);
            PriceCage = ConfigHelper.Read<double?>(SystemGridKey, PriceCageKey);
            SleepWhenDR = ConfigHelper.Read<bool>(SystemGridKey, SleepWhenDRKey);
        }
        /// <summary>
        /// Resets only the security selection; derived fields such as TradeName, TradeClass and the
        /// step sizes keep earlier values, but IsValid still fails because QuoteCode is null.
        /// </summary>
        private void Clear()
        {
            QuoteCode = null;
            TradeCode = string.Empty;
        }

        /// <summary>
        /// Sends a stock-info request for the current securities user, with EntrustProp "0",
        /// through that user's company service; callers read HasError and ErrorInfo before
        /// Response.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> QueryStockInfo(string stockCode, string exchangeType)
        {
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            var request = new InputConfirmRequest(user)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0",
            };
            return await CompanyService.Instance.GetCompany(user).GetStockInfo(request);
        }

        /// <summary>
        /// Batch counterpart of the dialog flow for one row. Every rejection writes a message to
        /// info.Remark and returns without showing a message box; success ends by invoking
        /// CreateAction. Overwriting is governed by info.CoverFlag instead of a confirmation
        /// prompt.
        /// </summary>
        internal async Task LoadFromGridTradeInfoProxy(GridTradeInfoProxy info)
        {
            // Credit rows need a credit login; this is checked before anything else on the row.
            if (info.AssetProp == AssetProp.Credit && !IsCreditLogin)
            {
                info.Remark = "您没有登录信用账号，无法设置和执行融资交易";
                return;
            }
            if (string.IsNullOrEmpty(info.TradeCode))
            {
                info.Remark = "请选择或输入证券代码";
                return;
            }
            // Set before TradeCodeChecker runs, because existing strategies are looked up by code
            // together with the credit flag.
            IsCredit = info.AssetProp == AssetProp.Credit;
            TradeCode = info.TradeCode;
            ExchangeType = info.ExchangeType;
            TradeName = MarketExchangeTypeHelper.GetStockName(TradeCode, ExchangeType);
            // Returns null for a code and exchange it cannot map; that row is reported as
            // unrecognised.
            QuoteCode = MarketExchangeTypeHelper.StockInfoToQuoteCode(TradeCode, ExchangeType);
            if (QuoteCode == null)
            {
                info.Remark = "无法识别该证券代码";
                return;
            }

            // QuoteCode comes from StockInfoToQuoteCode here and is used once it is not null.
            TradeClass = SupportedMarket.FirstOrDefault(m => QuoteCode.MarketCode.StartsWith(m.Key)).Value;
            if (TradeClass == GridTradeClass.Stock)
            {
                //判断类型
                var answer = await QueryStockInfo(TradeCode, ExchangeType);
                if (answer.HasError)
                {
                    info.Remark = answer.ErrorInfo;
                    return;
                }
                StockType = answer.Response.StockType;
                TradeClass = SecurityClassIdx.FirstOrDefault(m => StockType == m.Key).Value;
            }

            // Same rejection rule as QuoteCodeSelected: an unmatched market prefix or stock type
            // leaves 0.
            if (TradeClass == 0)
            {
                info.Remark = "您选择的标的不是股票";
                return;
            }

            // Loads tick and lot sizes first; the row overload that follows copies the row's
            // prices and order settings.
            SetStockValue();

            double gridValue;
            // The parsed number is discarded. This check ensures that the double.Parse in
            // SetStockValue(info) succeeds, and AP text is exempt because APGridValue parses it
            // itself.
            if (info.GridValueType != GridValueType.AP && !double.TryParse(info.GridValue, out gridValue))
            {
                info.Remark = "网格参数格式不正确";
                return;
            }

            //设置参数
            SetStockValue(info);

            // Unlike IsValid, an existing strategy is refused first for a missing CoverFlag and
            // then for running status.
            ExistGridTradeInfo = TradeCodeChecker.Invoke(TradeCode, IsCredit);
            if (ExistGridTradeInfo != null)
            {
                if (!info.CoverFlag)//不可以覆盖
                {
                    info.Remark = "已经设置过网格交易，无法覆盖原有网格策略，您需要勾选允许覆盖才可以进行设置。";
                    return;
                }
                if (ExistGridTradeInfo.TradeStatus == GridTradeStatus.Running)
                {
                    info.Remark = "该标的正在执行网格交易，您需要停止该网格交易后才能重新设置";
                    return;
                }
            }
            else if (!TradeSizeChecker(addLimit))
            {
                info.Remark = string.Format("您预设的网格交易数量过大，未防止与爆仓，单次最多只能添加{0}个标的", addLimit);
                return;
            }

            string msg;
            // Called with IsAdd as set by the constructor, so the price and amount checks apply
            // only when this instance is in add mode.
            if (!CheckGridParameters(out msg))
            {
                info.Remark = msg;
                return;
            }

            //生成网格
            var priceList = GetPriceList();
            // Same bounds as OnOK: 3 to 10000 prices, reported as the price count minus one grids.
            if (priceList.Count > 10000 || priceList.Count <= 2)
            {
                info.Remark = string.Format("根据您的策略设置，将会设置{0}个网格，超出系统可设置范围，您需要修改价格上下限或加大价格步长，请重新设置。", priceList.Count - 1);
                return;
            }

            DefineGridTradeGrids(priceList);
            // Reached only after every check passed and TradeGrids was rebuilt for this row.
            CreateAction.Invoke(this);
        }

        /// <summary>
        /// 根据选择的证券代码，设置相关价格信息
        /// </summary>
        private void SetStockValue()
        {
            // Tick size, precision, lot size, minimum amount, unit and multiplier all come from
            // TradeHelper lookups keyed by StockType, ExchangeType and the user's NodeType, so
            // StockType and ExchangeType must be set first.
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            PriceStep = TradeHelper.GetPriceStep(StockType, ExchangeType, user.NodeType);
            Precision = Utility.GetPrecision(PriceStep);
            AmountStep = TradeHelper.GetAmountStep(StockType, ExchangeType, user.NodeType);
            MinAmount = TradeHelper.GetAmountMin(StockType, ExchangeType, user.NodeType);
            AmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, user.NodeType);
            Multiplier = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, user.NodeType);
        }

        /// <summary>
        /// Copies a row's settings with all three price types forced to FixedPrice, so no quote
        /// data is fetched. The Average, Pyramid and InvertedPyramid factors are reset to 1, 2 and
        /// 0.5; any other strategy, such as Martingale or Incremental, keeps the row's factor.
        /// </summary>
        private void SetStockValue(GridTradeInfoProxy info)
        {
            InitPriceType = InitPriceType.FixedPrice;
            UpLimitType = LimitPriceType.FixedPrice;
            DownLimitType = LimitPriceType.FixedPrice;
            InitPrice = info.InitPrice;
            UpLimitPrice = info.UpLimitPrice;
            DownLimitPrice = info.DownLimitPrice;
            GridValueType = info.GridValueType;
            // AP text goes to the APGridValue parser, and every other type is read as a plain
            // number.
            if (GridValueType==GridValueType.AP)
            {
                APGridValue = new APGridValue(info.GridValue);
            }
            else
            {
                // The grid value text has already been checked by the caller to parse as a
                // double.
                GridValue = double.Parse(info.GridValue);
            }
            OrderAmountMode = info.OrderAmountMode;
            OrderAmountValue = info.OrderAmountValue;
            OrderAmountStrategy = info.OrderAmountStrategy;
            if (OrderAmountStrategy == OrderAmountStrategy.Average)
            {
                OrderAmountFactor = 1;
            }
            else if (OrderAmountStrategy == OrderAmountStrategy.Pyramid)
            {
                OrderAmountFactor = 2;
            }
            else if (OrderAmountStrategy == OrderAmountStrategy.InvertedPyramid)
            {
                OrderAmountFactor = 0.5;
            }
            else
            {
                OrderAmountFactor = info.OrderAmountFactor;
            }
            OrderMode = info.OrderMode;
            OrderGridCount = info.OrderGridCount;
            SlippageLimit = info.SlippageLimit;
            StartMode = info.StartMode;
            BuyHandicap = info.BuyHandicap;
            BuyHandicapOffset = info.BuyHandicapOffset;
            SellHandicap = info.SellHandicap;
            SellHandicapOffset = info.SellHandicapOffset;
            BuyTurn = info.BuyTurn;
            SellTurn = info.SellTurn;

            CreditTradeDirection = info.CreditTradeDirection;
            MinHoldAmount = info.MinHoldAmount;
            MaxHoldAmount = info.MaxHoldAmount;
            MinHoldBalance = info.MinHoldBalance;
            MaxHoldBalance = info.MaxHoldBalance;
            AutoWithdraw = info.AutoWithdraw;
            OnlyAutoWithdrawBuy = info.OnlyAutoWithdrawBuy;
            ContinousTrade = info.ContinousTrade;
            PriceCage = info.PriceCage;
            SleepWhenDR = info.SleepWhenDR;
        }

        /// <summary>
        /// Price and amount checks run only in add mode; the date and time checks always run. Both
        /// dates must be real yyyyMMdd dates with begin not after end, and both times valid HHmmss
        /// with begin strictly before end.
        /// </summary>
        private bool CheckGridParameters(out string msg)
        {
            if (IsAdd && !CheckAdvanceParameters(out msg))
            {
                return false;
            }

            DateTime dt;
            // Padding to eight digits before the exact parse means a value with fewer digits still
            // has to form a real date after zeros are added on the left.
            if (!DateTime.TryParseExact(BeginDate.ToString().PadLeft(8, '0'), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                msg = "交易日期起始必须设置为符合要求的8位日期格式";
                return false;
            }
            if (!DateTime.TryParseExact(EndDate.ToString().PadLeft(8, '0'), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                msg = "交易日期结束必须设置为符合要求的8位日期格式";
                return false;
            }
            if (BeginDate > EndDate)
            {
                msg = "交易日期起始不可以大于交易日期结束";
                return false;
            }

            // Padding restores the dropped leading zero: 93000 becomes "093000", which parses as
            // 09:30:00.
            if (!DateTime.TryParseExact(BeginTime.ToString().PadLeft(6, '0'), "HHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                msg = "交易时间起始必须设置为符合要求的6位日期格式";
                return false;
            }
            if (!DateTime.TryParseExact(EndTime.ToString().PadLeft(6, '0'), "HHmmss", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                msg = "交易时间结束必须设置为符合要求的6位日期格式";
                return false;
            }
            // Equal times are rejected, so the window must cover at least one second.
            if (BeginTime >= EndTime)
            {
                msg = "交易时间起始不可以大于等于交易时间结束";
                return false;
            }
            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// Uses the tolerance-based DoubleHelper comparisons for prices. It requires a non-zero
        /// InitPrice, a valid grid value, non-zero limits with Up above Down, InitPrice within the
        /// limits, and a positive amount and factor. Trigger orders also need at least one grid
        /// count.
        /// </summary>
        private bool CheckAdvanceParameters(out string msg)
        {
            if (Bribebex.Core.DoubleHelper.DoubleEquals(InitPrice, 0))
            {
                msg = "初始参考价必须输入或选择，不可以是0";
                return false;
            }
            if (GridValueType == GridValueType.AP)
            {
                // For AP, validity and message both come from APGridValue itself, so GridValue is
                // ignored.
                if (!APGridValue.IsOK)
                {
                    msg = APGridValue.Remark;
                    return false;
                }                
            }
            else if (GridValue == 0)
            {
                msg = "网格参数必须输入或选择，不可以是0";
                return false;
            }
            if (Bribebex.Core.DoubleHelper.DoubleEquals(UpLimitPrice, 0))
            {
                msg = "价格上限必须输入或选择，不可以是0";
                return false;
            }
            if (Bribebex.Core.DoubleHelper.DoubleEquals(DownLimitPrice, 0))
            {
                msg = "价格下限必须输入或选择，不可以是0";
                return false;
            }
            if (Bribebex.Core.DoubleHelper.DoubleLessThanEquals(UpLimitPrice, DownLimitPrice))
            {
                msg = "价格上限不可以小于等于价格下限";
                return false;
            }
            // Bounds are inclusive: an InitPrice exactly equal to either limit passes.
            if (Bribebex.Core.DoubleHelper.DoubleLessThan(InitPrice, DownLimitPrice)
               || Bribebex.Core.DoubleHelper.DoubleGreaterThan(InitPrice, UpLimitPrice))
            {
                msg = "初始参考价必须在价格上下限之间";
                return false;
            }
            // Zero and negative values are rejected here.
            if (OrderAmountValue <= 0)
            {
                msg = "单次交易数量必须大于0";
                return false;
            }
            // A factor of zero or less is refused for every strategy, including Incremental, where
            // it is an added amount rather than a multiplier.
            if (OrderAmountFactor <= 0)
            {
                msg = "递增或递减幅度必须大于0";
                return false;
            }
            if (OrderMode == OrderMode.TriggerOrder && OrderGridCount <= 0)
            {
                msg = "递增或递减幅度最少也要循环1次";
                return false;
            }
            msg = string.Empty;
            return true;
        }

        /// <summary>
        /// Snapshot-based types assign InitPrice in the GetSnapshot callback, while the moving
        /// averages are computed inline from K-lines. Any other type leaves InitPrice unchanged,
        /// and QuoteCode must not be null.
        /// </summary>
        private void CalcuInitPrice()
        {
            switch (InitPriceType)
            {
                case InitPriceType.LastPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { InitPrice = (double)a.LastPrice; }, null);
                    break;
                case InitPriceType.PrevClosePrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { InitPrice = (double)a.PreClose; }, null);
                    break;
                case InitPriceType.OpenPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { InitPrice = (double)a.OpenPrice; }, null);
                    break;
                case InitPriceType.AvgMin5:
                    InitPrice = GetAvgPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 5);
                    break;
                case InitPriceType.AvgMin10:
                    InitPrice = GetAvgPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 10);
                    break;
                case InitPriceType.AvgDay5:
                    InitPrice = GetAvgPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 5);
                    break;
                case InitPriceType.AvgDay10:
                    InitPrice = GetAvgPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 10);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// HighPrice and LowPrice copy a snapshot field in its callback; the Vol types add
        /// GetVolPrice and the ATR types add GetATR to InitPrice. For example, InitPrice 10.00 with
        /// a volatility of 0.35 gives an upper limit of 10.35.
        /// </summary>
        private void UpdateUpLimitPrice()
        {
            switch (UpLimitType)
            {
                case LimitPriceType.HighPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { UpLimitPrice = (double)a.HighPrice; }, null);
                    break;
                case LimitPriceType.LowPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { UpLimitPrice = (double)a.LowPrice; }, null);
                    break;
                case LimitPriceType.VolMin5:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 5);
                    break;
                case LimitPriceType.VolMin10:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 10);
                    break;
                case LimitPriceType.VolMin20:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 20);
                    break;
                case LimitPriceType.VolDay5:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 5);
                    break;
                case LimitPriceType.VolDay10:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 10);
                    break;
                case LimitPriceType.VolDay20:
                    UpLimitPrice = InitPrice + GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 20);
                    break;
                case LimitPriceType.ATR5:
                    UpLimitPrice = InitPrice + GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 5);
                    break;
                case LimitPriceType.ATR10:
                    UpLimitPrice = InitPrice + GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 10);
                    break;
                case LimitPriceType.ATR20:
                    UpLimitPrice = InitPrice + GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 20);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors UpdateUpLimitPrice but subtracts the indicator, so InitPrice 10.00 with a
        /// volatility of 0.35 gives 9.65; HighPrice and LowPrice copy the same snapshot fields.
        /// </summary>
        private void UpdateDownLimitPrice()
        {
            switch (DownLimitType)
            {
                case LimitPriceType.HighPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { DownLimitPrice = (double)a.HighPrice; }, null);
                    break;
                case LimitPriceType.LowPrice:
                    QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, a => { DownLimitPrice = (double)a.LowPrice; }, null);
                    break;
                case LimitPriceType.VolMin5:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 5);
                    break;
                case LimitPriceType.VolMin10:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 10);
                    break;
                case LimitPriceType.VolMin20:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Minute, 20);
                    break;
                case LimitPriceType.VolDay5:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 5);
                    break;
                case LimitPriceType.VolDay10:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 10);
                    break;
                case LimitPriceType.VolDay20:
                    DownLimitPrice = InitPrice - GetVolPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, QUABERIX.Common.Models.KLinePeriod.Day, 20);
                    break;
                case LimitPriceType.ATR5:
                    DownLimitPrice = InitPrice - GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 5);
                    break;
                case LimitPriceType.ATR10:
                    DownLimitPrice = InitPrice - GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 10);
                    break;
                case LimitPriceType.ATR20:
                    DownLimitPrice = InitPrice - GetATR(QuoteCode.ProdCode, QuoteCode.MarketCode, 20);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Amount mode starts at MinAmount, one minimum order; Balance mode starts at 10000, which
        /// GetOrderAmount later divides by price. Any other mode leaves the value as is.
        /// </summary>
        private void InitOrderAmount()
        {
            if (OrderAmountMode == OrderAmountMode.Amount)
            {
                OrderAmountValue = MinAmount;
            }
            else if (OrderAmountMode == OrderAmountMode.Balance)
            {
                OrderAmountValue = 10000;
            }
        }

        #region 指标计算

        /// <summary>
        /// Mean closing price of the requested bars. Any exception, including the one Average
        /// throws when no bars come back, is logged and 0 is returned, which validation then
        /// rejects as a missing reference price.
        /// </summary>
        private double GetAvgPrice(string code, string marketCode, QUABERIX.Common.Models.KLinePeriod period, int num)
        {
            try
            {
                return (double)QUABERIX.Core.QuaberixContext.QuoteAdapter.GetKLineByOffset(code, marketCode, period, 0, -1, num).Average(k => k.ClosePrice);
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                return 0;
            }
        }

        /// <summary>
        /// Population standard deviation of closing prices, dividing by the count rather than count
        /// minus one, rounded to Precision. Closes 10, 11 and 12 give a mean of 11 and squared
        /// deviations summing to 2; 2/3 is about 0.667, its square root about 0.816, or 0.82 at two
        /// decimals. No bars or an exception gives 0.
        /// </summary>
        private double GetVolPrice(string code, string marketCode, QUABERIX.Common.Models.KLinePeriod period, int num)
        {
            try
            {
                var list = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetKLineByOffset(code, marketCode, period, 0, -1, num);
                if (list.Count == 0)
                {
                    return 0;
                }
                double start = 0;
                double avg = (double)list.Average(k => k.ClosePrice);
                foreach (var kLineInfo in list)
                {
                    start += Math.Pow((double)kLineInfo.ClosePrice - avg, 2);
                }
                return Math.Round(Math.Sqrt(start / list.Count), Precision);
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                return 0;
            }
        }

        /// <summary>
        /// Average true range over daily bars: each bar counts max(high, previous close) minus
        /// min(low, previous close). High 10.5, low 9.8 and previous close 10.6 give 10.6 minus
        /// 9.8, which is 0.8. The sum is divided by the bar count and rounded to Precision; no bars
        /// or an exception gives 0.
        /// </summary>
        private double GetATR(string code, string marketCode, int num)
        {
            try
            {
                var list = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetKLineByOffset(code, marketCode, QUABERIX.Common.Models.KLinePeriod.Day, 0, -1, num);
                if (list.Count == 0)
                {
                    return 0;
                }
                decimal start = 0;
                foreach (var kLineInfo in list)
                {
                    start += Math.Max(kLineInfo.HighPrice, kLineInfo.PreClosePrice) - Math.Min(kLineInfo.LowPrice, kLineInfo.PreClosePrice);
                }
                return (double)Math.Round(start / list.Count, Precision);
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                return 0;
            }
        }

        #endregion 指标计算

        #region 面板和组件相关算法

        /// <summary>
        /// Builds the ladder with the highest price first. The rounded start price goes in, lower
        /// levels are appended down to DownLimitPrice, then higher levels are inserted at the front
        /// up to UpLimitPrice, both bounds inclusive. InitPrice 10.00, tick 0.01, five-tick grids
        /// and limits 9.90 to 10.10 give [10.10, 10.05, 10.00, 9.95, 9.90].
        /// </summary>
        private List<double> GetPriceList()
        {
            if (GridValueType == GridValueType.DynamicPercent)
            {
                return GetDynamicPriceList();
            }
            if (GridValueType == GridValueType.AP)
            {
                return GetAPPriceList();
            }
            var priceList = new List<double>();
            var startGridPrice = Bribebex.PTrade.Core.Utility.Round(InitPrice, PriceStep, RoundType.Round);
            priceList.Add(startGridPrice);
            // Value mode truncates GridValue to whole ticks, so 5.7 counts as 5. The percentage
            // mode computes the step once from InitPrice: 1.5% of 10.00 is 0.15 for every level.
            var upDown = GridValueType == GridValueType.Value ? ((int)GridValue) * PriceStep : Bribebex.PTrade.Core.Utility.Round(InitPrice * GridValue / 100, PriceStep, RoundType.Ceiling);
            // A step is never smaller than one tick, so 0.5 ticks, which truncates to 0, still
            // moves one tick, and the loops below always advance.
            if (Bribebex.Core.DoubleHelper.DoubleLessThan(upDown, PriceStep))
            {
                upDown = PriceStep;
            }
            // Each new level is rounded to Precision so repeated subtraction does not build up
            // floating-point drift before the bound comparison.
            double newDown = Math.Round(startGridPrice - upDown, Precision);
            while (Bribebex.Core.DoubleHelper.DoubleGreaterThanEquals(newDown, DownLimitPrice))
            {
                priceList.Add(newDown);
                newDown = Math.Round(newDown - upDown, Precision);
            }
            double newUp = Math.Round(startGridPrice + upDown, Precision);
            while (Bribebex.Core.DoubleHelper.DoubleLessThanEquals(newUp, UpLimitPrice))
            {
                priceList.Insert(0, newUp);
                newUp = Math.Round(newUp + upDown, Precision);
            }
            return priceList;
        }
        //根据动态百分比设置交易价格，这部分主要是为了满足固定百分比波动基础上的自动交易
        private List<double> GetDynamicPriceList()
        {
            // Recomputes the percentage step from the current level at each step, so gaps shrink
            // going down and grow going up. With a start of 10.00 and 10%, the downward levels are
            // 9.00 and then 8.10 (step 0.90), and the upward levels are 11.00 and then 12.10 (step
            // 1.10).
            var priceList = new List<double>();
            var startGridPrice = Bribebex.PTrade.Core.Utility.Round(InitPrice, PriceStep, RoundType.Round);
            priceList.Add(startGridPrice);
            var newDown = startGridPrice;
            var upDown = Bribebex.PTrade.Core.Utility.Round(newDown * GridValue / 100, PriceStep, RoundType.Ceiling);
            newDown = Math.Round(newDown - upDown, Precision);
            while (Bribebex.Core.DoubleHelper.DoubleGreaterThanEquals(newDown, DownLimitPrice))
            {
                priceList.Add(newDown);
                upDown = Bribebex.PTrade.Core.Utility.Round(newDown * GridValue / 100, PriceStep, RoundType.Ceiling);
                newDown = Math.Round(newDown - upDown, Precision);
            }
            // Resets to the start price so the upward side begins from the same first step size as
            // the downward side.
            newDown = startGridPrice;
            upDown = Bribebex.PTrade.Core.Utility.Round(newDown * GridValue / 100, PriceStep, RoundType.Ceiling);
            var newUp = Math.Round(startGridPrice + upDown, Precision);
            while (Bribebex.Core.DoubleHelper.DoubleLessThanEquals(newUp, UpLimitPrice))
            {
                priceList.Insert(0, newUp);
                upDown = Bribebex.PTrade.Core.Utility.Round(newUp * GridValue / 100, PriceStep, RoundType.Ceiling);
                newUp = Math.Round(newUp + upDown, Precision);
            }
            return priceList;
        }
        /// <summary>
        /// 按文档的格式生成网格内容
        /// </summary>
        /// <returns></returns>
        private List<double> GetAPPriceList()
        {
            // Steps come from APGridValue in ticks. The downward side asks for indices 0, -1, -2,
            // and so on, the upward side for 0, 1, 2, and so on, so both first steps use index 0.
            // Levels are rounded to Precision and compared to the limits with plain operators.
            var priceList = new List<double>();
            var startGridPrice = Bribebex.PTrade.Core.Utility.Round(InitPrice, PriceStep, RoundType.Round);
            priceList.Add(startGridPrice);
            var newDown = startGridPrice;
            int index = 0;
            var upDown = APGridValue.Get(index--) * PriceStep;
            newDown = Math.Round(newDown - upDown, Precision);
            while (newDown >= DownLimitPrice)
            {
                priceList.Add(newDown);
                upDown = APGridValue.Get(index--) * PriceStep;
                newDown = Math.Round(newDown - upDown, Precision);
            }
            index = 0;
            upDown = APGridValue.Get(index++) * PriceStep;
            var newUp = Math.Round(startGridPrice + upDown, Precision);
            while (newUp <= UpLimitPrice)
            {
                priceList.Insert(0, newUp);
                upDown = APGridValue.Get(index++) * PriceStep;
                newUp = Math.Round(newUp + upDown, Precision);
            }
            return priceList;
        }
        /// <summary>
        /// The grid style follows the value stored in config under ContinousTradeKey, with false as
        /// the fallback, not the ContinousTrade property of this instance.
        /// </summary>
        private void DefineGridTradeGrids(IList<double> priceList)
        {
            if (Bribebex.PTrade.Core.ConfigHelper.Read(GridTradeParameterViewModel.SystemGridKey, GridTradeParameterViewModel.ContinousTradeKey, false, false))
            {
                ContinousGridTradeGrids(priceList);
            }
            else
            {
                NormalGridTradeGrids(priceList);
            }
        }

        /// <summary>
        /// Numbers grid levels outward from the reference price in both directions, so growth
        /// strategies scale away from InitPrice. With [10.10, 10.05, 10.00, 9.95, 9.90] and the
        /// start at index 2, the four grids get levels 2, 1, 1, 2. If the rounded InitPrice is not
        /// found by exact equality, it returns and leaves TradeGrids unchanged.
        /// </summary>
        private void ContinousGridTradeGrids(IList<double> priceList)
        {
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            // Largest amount allowed for one order on this security; GetOrderAmount caps every
            // planned amount at it.
            var singleMax = TradeHelper.GetAmountMax(StockType, ExchangeType, "0", user.NodeType);
            var gridTradeGrids = new List<GridTradeGrid>();
            if (priceList.Count > 1)
            {
                var initPrice = Bribebex.PTrade.Core.Utility.Round(InitPrice, PriceStep, RoundType.Round);
                var index = priceList.IndexOf(initPrice);
                if (index == -1)
                {
                    return;
                }
                var up = priceList[0];
                for (int i = 1; i < priceList.Count; i++)
                {
                    var down = priceList[i];
                    var gridTradeGrid = new GridTradeGrid
                    {
                        UpPrice = up,
                        DownPrice = down,
                    };
                    int labPrice;
                    if (i <= index)
                        labPrice = index - i + 1;
                    else
                        labPrice = i - index;
                    gridTradeGrid.PlanAmount = GetOrderAmount(labPrice, down, MinAmount, singleMax);
                    gridTradeGrids.Add(gridTradeGrid);
                    up = down;
                }

                TradeGrids = gridTradeGrids;
            }

        }

        /// <summary>
        /// Numbers grid levels from the top band down, so the highest grid gets the base amount and
        /// growth continues downward. Base 100 with Pyramid factor 2 plans 100, 200, 400 and 800
        /// for four grids, before lot rounding and the cap.
        /// </summary>
        private void NormalGridTradeGrids(IList<double> priceList)
        {
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            var singleMax = TradeHelper.GetAmountMax(StockType, ExchangeType, "0", user.NodeType);
            var gridTradeGrids = new List<GridTradeGrid>();
            if (priceList.Count > 1)
            {
                var up = priceList[0];
                for (int i = 1; i < priceList.Count; i++)
                {
                    var down = priceList[i];
                    var gridTradeGrid = new GridTradeGrid
                    {
                        UpPrice = up,
                        DownPrice = down,
                    };
                    gridTradeGrid.PlanAmount = GetOrderAmount(i, down, MinAmount, singleMax);
                    gridTradeGrids.Add(gridTradeGrid);
                    up = down;
                }
            }
            // Assigned even when the ladder has fewer than two prices, which leaves an empty list
            // instead of stale grids.
            TradeGrids = gridTradeGrids;
        }

        /// <summary>
        /// Incremental adds OrderAmountFactor per level after the first; other strategies multiply
        /// by the factor to the power of level minus one. Non-Amount modes divide by the grid's
        /// lower price: 10000 at 9.95 is about 1005 shares before lot rounding. The result is
        /// rounded to AmountStep, then clamped to singleMax, or set to 0 when below minAmount.
        /// </summary>
        private int GetOrderAmount(int index, double price, int minAmount, int singleMax)
        {
            int result;
            if (OrderAmountStrategy == OrderAmountStrategy.Incremental)
            {
                // Level minus one makes the first level receive exactly OrderAmountValue; level 3
                // with factor 100 adds 200.
                var addAmount = OrderAmountFactor * (index - 1);
                if (OrderAmountMode == OrderAmountMode.Amount)
                {
                    result = (int)Math.Round(this.OrderAmountValue + addAmount);
                }
                else
                {
                    result = (int)Math.Round((this.OrderAmountValue + addAmount) / price);
                }
            }
            else
            {
                double pow = Math.Pow(OrderAmountFactor, index - 1);
                if (OrderAmountMode == OrderAmountMode.Amount)
                {
                    result = (int)Math.Round(OrderAmountValue * pow);
                }
                else
                {
                    result = (int)Math.Round(OrderAmountValue * pow / price);
                }
            }
            // Rounded to the lot size before the bounds, so the cap and minimum checks apply to
            // the amount that will actually be planned.
            result = Bribebex.PTrade.Core.Utility.Round(result, AmountStep, RoundType.Round);
            // A negative or over-limit amount is replaced by the single-order maximum instead of
            // being refused.
            if (result < 0 || result > singleMax)
            {
                result = singleMax;
            }
            else if (result < minAmount)
            {
                // Amounts below the minimum order become 0, so that grid plans no order at all.
                result = 0;
            }
            return result;
        }



        #endregion 面板和组件相关算法

    }
}
