/*
 * Runs an order ticket for single ETF-related entrusts. A security code is confirmed with the
 * trading service, the form is filled with steps, a default price, a default quantity and the
 * available quantity, and an order is sent only after a chain of checks passes. Code switches come
 * through QuoteCodeSelectedCommand or UpdateQuoteCode, and both run OnQuoteCodeSelected, which
 * stores the confirmation in InputConfirmResult. IsValidCode needs that confirmation and a typed
 * code matching QuoteCode, and it gates the quantity queries and the order checks. Bound property
 * setters hand change handlers to SetValue, so price, quantity and balance keep one another up to
 * date. Subclasses supply ConfirmEntrust and can override any step.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;
using Application = System.Windows.Application;
using Constant = Bribebex.PBOXFAST.Infrastructure.Constant;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// ETF申赎委托
    /// 包括ETF单笔申购委托、ETF单笔赎回委托等
    /// </summary>
    public abstract class NewETFTrendSingleEntrustModel : ToolPlugin
    {
        /// <summary>
        /// UpdateQuoteCode holds this lock for a whole code switch, so callers on different threads
        /// switch codes one at a time. Monitor is re-entrant, so a nested call on the same thread
        /// is not held back.
        /// </summary>
        protected readonly object QuoteCodeLocker = new object();
        /// <summary>
        /// Passed unchanged into the code confirmation and entrust requests.
        /// </summary>
        protected string StockAccount { get; set; }

        /// <summary>
        /// The last code confirmation from the trading service. InitialStockCodeInfo and
        /// UpdateInputConfirmResult set it, and ClearAuxiliary clears it. IsValidCode treats null
        /// as an unconfirmed code, which blocks the quantity queries and ordering.
        /// </summary>
        protected InputConfirmResponse InputConfirmResult { get; set; }

        #region 界面属性

        /// <summary>
        /// The selected security. Its ProdCode must equal StockCode for IsValidCode to pass, and
        /// its MarketCode picks the snapshot used for default prices and limits.
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// The code shown in the input box. OnStockCodeChanged compares it with QuoteCode.ProdCode
        /// to decide whether the confirmation still applies.
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// Derived from QuoteCode.MarketCode in OnQuoteCodeSelected and sent with every request.
        /// The string "1" is tested in the registration price rules.
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// Taken from the confirmation. Most branches compare it against Constant.SMCode_* values,
        /// and the OTCFND_SECU type switches how quantity and balance are handled.
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// OnEntrustBSChanged is handed to SetValue, so a change of direction reloads the default
        /// price and the available quantity.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value, OnEntrustBSChanged); }
        }

        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// Price-property choices bound to the view. InitialEntrustProps rebuilds them each time a
        /// code is confirmed.
        /// </summary>
        public ObservableCollection<ConfigItem> EntrustProps
        {
            get { return GetValue(() => EntrustProps); }
            set { SetValue(() => EntrustProps, value); }
        }

        /// <summary>
        /// Its change handler reloads the default price. CheckEntrustPrice and Entrust look this
        /// value up in the limit lists to decide whether a typed price is needed.
        /// </summary>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value, OnEntrustPropChanged); }
        }

        /// <summary>
        /// Nullable so the box can be empty; null or 0 fails CheckEntrustPrice. Its change handler
        /// refreshes the buy quantity and the balance.
        /// </summary>
        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value, OnEntrustPriceChanged); }
        }

        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        public int PricePrecision
        {
            get { return GetValue(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }

        /// <summary>
        /// Nullable order quantity; null or 0 fails CheckEntrustAmount. Its change handler
        /// recomputes EntrustBalance.
        /// </summary>
        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value, OnEntrustAmountChanged); }
        }

        /// <summary>
        /// Quantity step. OnAdjustEntrustRatio does nothing while it is 0 or less, and default
        /// quantities are rounded to it.
        /// </summary>
        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }

        public string EntrustAmountUnit
        {
            get { return GetValue(() => EntrustAmountUnit); }
            set { SetValue(() => EntrustAmountUnit, value); }
        }

        /// <summary>
        /// Order value, derived from the quantity in UpdateEntrustBalance. Its change handler is
        /// empty in this class.
        /// </summary>
        public double? EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value, OnEntrustBalanceChanged); }
        }

        public double EntrustBalanceInterval
        {
            get { return GetValue(() => EntrustBalanceInterval); }
            set { SetValue(() => EntrustBalanceInterval, value); }
        }

        /// <summary>
        /// Maximum quantity returned by the buy or sell query. It is null while unknown and caps
        /// the default quantity.
        /// </summary>
        public int? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// True while an order request is in flight. OnEntrust returns before sending while it is
        /// set.
        /// </summary>
        public bool IsWaiting
        {
            get { return GetValue(() => IsWaiting); }
            set { SetValue(() => IsWaiting, value); }
        }

        public bool IsStarMarketBond
        {
            get { return GetValue(() => IsStarMarketBond); }
            set { SetValue(() => IsStarMarketBond, value); }
        }

        /// <summary>
        /// Read from settings when the tool opens, and again whenever OnConfigChanged sees that
        /// setting change.
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        /// <summary>
        /// Set as a side effect of GetFilter from a special right. Together with ExchangeType "1"
        /// it selects the registration price rules.
        /// </summary>
        public bool IsRegistration
        {
            get { return GetValue(() => IsRegistration); }
            set { SetValue(() => IsRegistration, value); }
        }

        #endregion

        /// <summary>
        /// 代码无效时提示信息
        /// </summary>
        protected virtual string ERROR_STOCK_CODE
        {
            get { return "证券代码无效，请检查"; }
        }

        /// <summary>
        /// 价格无效时提示信息
        /// </summary>
        protected virtual string ERROR_ENTRUST_PRICE
        {
            get { return "委托价格不能为空，请检查"; }
        }

        /// <summary>
        /// 数量无效时提示信息
        /// </summary>
        protected virtual string ERROR_ENTRUST_AMOUNT
        {
            get { return "委托数量不能为空，请检查"; }
        }

        /// <summary>
        /// 高于价格限制时提示消息
        /// </summary>
        protected virtual string OVER_LIMIT_ENTRUST_PRICE
        {
            get { return "委托价格超出限制，请修正"; }
        }

        /// <summary>
        /// 高于数量限制时提示消息
        /// </summary>
        protected virtual string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get { return "委托数量超出限制，请修正"; }
        }

        /// <summary>
        /// 是否需要价格风控
        /// </summary>
        protected virtual bool NeedLimitPrice
        {
            // This switch and the ones below read their setting on every access, so a changed
            // setting applies to the next order without reopening the tool.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_LimitPrice_Check_Enable); }
        }

        /// <summary>
        /// 限制的买入溢价比例
        /// </summary>
        protected virtual double LimitBuyPrice
        {
            // Buy premium ratio applied to the previous close in CheckPriceLimit. With 0.1, a buy
            // price up to 110% of the close is allowed.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>(Constant.ETFTrend_LimitPrice_Buy); }
        }

        /// <summary>
        /// 限制的卖出折价比例
        /// </summary>
        protected virtual double LimitSellPrice
        {
            // Sell discount ratio. With 0.1, a sell price below 90% of the previous close is
            // rejected.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>(Constant.ETFTrend_LimitPrice_Sell); }
        }

        /// <summary>
        /// 是否需要数量风控
        /// </summary>
        protected virtual bool NeedLimitAmount
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_LimitAmount_Check_Enable); }
        }

        /// <summary>
        /// 限制的最大委托数量
        /// </summary>
        protected virtual int LimitAmount
        {
            // Upper bound used by CheckAmountLimit; a quantity equal to it passes.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<int>(Constant.ETFTrend_LimitAmount); }
        }

        /// <summary>
        /// 是否需要委托确认
        /// </summary>
        protected virtual bool NeedConfirmEntrust
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_EntrustConfirmed); }
        }

        /// <summary>
        /// 是否委托成功提示
        /// </summary>
        protected virtual bool NeedNotifyEntrustSuccess
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_NotifyEntrustSucceeded); }
        }

        /// <summary>
        /// 加入自选股
        /// </summary>
        protected virtual bool NeedAddOptional
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_AddOptionalStock); }
        }

        /// <summary>
        /// 委托成功时的提示音
        /// </summary>
        protected virtual string EntrustSuccessSoundFile
        {
            // Passed to Utility.PlaySound after a successful order; the failure sound below is
            // played on an error reply.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<string>(Constant.ETFTrend_EntrustSucceededSound); }
        }

        /// <summary>
        /// 委托失败时的提示音
        /// </summary>
        protected virtual string EntrustFailedSoundFile
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<string>(Constant.ETFTrend_EntrustFailedSound); }
        }

        /// <summary>
        /// 是否需要清空输入框
        /// </summary>
        protected virtual bool NeedClearInput
        {
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_AutoClearInput); }
        }

        /// <summary>
        /// 是否需要清除代码
        /// </summary>
        protected virtual bool NeedClearCode
        {
            // Takes effect only together with NeedClearInput; see the branch after a successful
            // order in OnEntrust.
            get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Constant.ETFTrend_AutoClearInstrumentId); }
        }

        protected virtual User CurrentUser
        {
            // Node type for the step, unit and minimum lookups comes from this user, while
            // requests are built with SecuUser.
            get { return this.SecuUser; }
        }

        protected virtual FocusedElement CodeValidFocusedElement
        {
            // The field focused after a code is accepted or re-confirmed.
            get { return FocusedElement.ETFApply; }
        }

        /// <summary>
        /// Price used when EntrustPrice is null, for limit properties that Entrust sends without
        /// the typed price, and as the fallback in the quantity queries.
        /// </summary>
        protected virtual double DefaultEntrustPrice { get { return 1; } }

        /// <summary>
        /// When false, CheckAppropriate returns true without any query or dialog.
        /// </summary>
        protected virtual bool NeedCheckAppropriate { get { return false; } }

        /// <summary>
        /// Key looked up in the stock risk-level config to fill the risk notice placeholder.
        /// </summary>
        protected virtual int CorpRiskLevel { get { return 0; } }

        /// <summary>
        /// True skips the risk-match checks for stock types outside the agreement list.
        /// </summary>
        protected virtual bool IsProfFlag { get { return false; } }

        /// <summary>
        /// Final user confirmation, asked only when NeedConfirmEntrust is set. Returning false
        /// cancels the order before anything is sent.
        /// </summary>
        protected abstract bool ConfirmEntrust();

        #region 初始化

        public NewETFTrendSingleEntrustModel()
        {
            // The menu id is sent as PtEntrustSrc with each order; UpdateMenu can replace it
            // later.
            TradeMenuId = int.Parse(Constant.TOOL_ETF_TREND);
        }

        #endregion

        #region Command

        #region QuoteCodeSelectedCommand 外部请求变更证券

        public ICommand QuoteCodeSelectedCommand
        {
            // Each access creates a new command that wraps OnQuoteCodeSelected.
            get { return new AsyncCommand(OnQuoteCodeSelected); }
        }

        /// <summary>
        /// Confirms QuoteCode with the trading service and loads its details; nothing happens when
        /// QuoteCode is null. On an error the message is shown and focus returns to the code box,
        /// and error 101015 also clears price and quantity. TradeRightCheck can refuse the code
        /// before any field is loaded. A delisting flag only warns, and the date is left blank when
        /// it is 0.
        /// </summary>
        protected virtual async Task OnQuoteCodeSelected()
        {
            var code = QuoteCode;
            if (code != null)
            {
                // Must be set before the confirm call, which sends ExchangeType.
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(code.MarketCode);
                // Published before the confirmation, so linked views in the same group switch code
                // even when the confirmation fails.
                PublistQuoteCodeMessage(code);
                var confirmResponse = await CheckStockCode(ExchangeType, code.ProdCode);
                if (confirmResponse.HasError)
                {
                    if (confirmResponse.ErrorNo == 101015)
                    {
                        ClearInput();
                    }
                    MessageBox.Error(confirmResponse.ErrorInfo, "温馨提示");
                    FocusedElement = FocusedElement.ETFCode;
                    return;
                }
                InputConfirmResponse inputConfirm = confirmResponse.Response;

                if (!TradeRightCheck(inputConfirm))
                {
                    return;
                }

                if (inputConfirm.DelistFlag == '1')
                {
                    MessageBox.Warn(string.Format("该标已列入黑名单，预计最后交易日为{0}", inputConfirm.DelistDate != 0 ? inputConfirm.DelistDate.ToString() : string.Empty), "风险提示");
                }
                
                await InitialStockCodeInfo(inputConfirm);
                FocusedElement = CodeValidFocusedElement;
            }
        }

        #endregion

        #region StockCodeChangedCommand 输入框变更代码 

        /// <summary>
        /// 代码变化时触发
        /// </summary>
        public ICommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeChanged); }
        }

        /// <summary>
        /// Runs on each edit of the code box. While the typed code still matches the confirmed
        /// QuoteCode nothing changes. Otherwise price, quantity and the confirmation are cleared,
        /// so no order can go out for a code that was never confirmed.
        /// </summary>
        protected virtual void OnStockCodeChanged()
        {
            if (IsValidCode())
            {
                return;
            }
            ClearInput();
            ClearAuxiliary();
        }

        #endregion

        #region NotifySimulationCommand 内部回调用于模拟 暂时还是用这个方案 没有找到合适替代

        /// <summary>
        /// Publishes a fixed sample NotifyMessage through the event aggregator. Factor 1 builds a
        /// securities deal, 2 a futures deal and 3 an option deal. Any other value sends a plain
        /// text message, and no notification type is set for it.
        /// </summary>
        protected virtual void OnNotifySimulation(int factor)
        {
            var notifyMessage = new NotifyMessage();
            if (factor == 1)
            {
                notifyMessage.Message = new DealReturn
                {
                    StockCode = "159919",
                    StockName = "沪深300",
                    BusinessId = "452222",
                    BusinessTime = 1720000,
                    BusinessAmount = 100,
                    BusinessPrice = 100,
                    EntrustBS = '1',
                    EntrustProp = "0",
                    RealType = '0',
                    RealStatus = '8'
                };
                notifyMessage.NotificationType = NotificationType.Secu;
            }
            else if (factor == 2)
            {
                notifyMessage.Message = new FutuQryDealResponse
                {
                    ContractCode = "452222",
                    BusinessId = "452222",
                    BusinessTime = 1720000,
                    BusinessPrice = 100,
                    BusinessAmount = 100,
                    EntrustBS = '1',
                    FuturesDirection = '1',
                    EntrustStatus = '8'
                };
                notifyMessage.NotificationType = NotificationType.Futu;
            }
            else if (factor == 3)
            {
                notifyMessage.Message = new OptionQryDealResponse
                {
                    OptionCode = "452222",
                    BusinessId = "452222",
                    BusinessTime = 1720000,
                    BusinessPrice = 100,
                    BusinessAmount = 100,
                    EntrustBS = '1',
                    EntrustOC = '1',
                    CoveredFlag = '0',
                    RealType = '0',
                    RealStatus = '8'
                };
                notifyMessage.NotificationType = NotificationType.Option;
            }
            else
            {
                notifyMessage.Message = "内部模拟消息";
            }
            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(notifyMessage);
        }

        #endregion

        #region AdjustEntrustRatioCommand 委托数量调整

        public ICommand AdjustEntrustRatioCommand
        {
            // Bound to the view with an integer divisor.
            get { return new DelegateCommand<int>(OnAdjustEntrustRatio); }
        }

        /// <summary>
        /// 调整委托数量
        /// <param name="factor">1/4,1/3,1/2,全仓</param>
        /// </summary>
        protected virtual void OnAdjustEntrustRatio(int factor)
        {
            // Sets the quantity to the available quantity divided by factor, rounded to the
            // quantity step. For example, EnableAmount 1000 and factor 3 give 333 by integer
            // division before Utility.Round applies EntrustAmountInterval. A null EnableAmount
            // counts as 0.
            if (factor > 0 && EntrustAmountInterval > 0)
            {
                EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval);
            }
        }

        #endregion

        #region EntrustCommand 委托

        public ICommand EntrustCommand
        {
            get { return new AsyncCommand(OnEntrust); }
        }

        /// <summary>
        /// 委托逻辑
        /// </summary>
        protected virtual async Task OnEntrust()
        {
            // The order goes through CheckInput, then the price and quantity limits when enabled,
            // the split hook, the appropriateness check and the optional confirmation. The first
            // step that fails ends the call and shows its own message. A call that arrives while
            // an earlier order is in flight still runs these checks and dialogs, and stops only at
            // the IsWaiting test.
            if (CheckInput())
            {
                if (NeedLimitPrice && !CheckPriceLimit())
                {
                    return;
                }

                if (NeedLimitAmount && !CheckAmountLimit())
                {
                    return;
                }

                if (!ConfirmAutoSplit())
                {
                    return;
                }

                if (!await CheckAppropriate())
                {
                    return;
                }

                if (NeedConfirmEntrust && !ConfirmEntrust())
                {
                    return;
                }

                if (IsWaiting)
                {
                    return;
                }

                IsWaiting = true;
                // IsWaiting is reset in the finally block, even if Entrust throws.
                try
                {
                // A reply with HasError plays the failure sound and shows ErrorInfo; the inputs
                // stay as entered.
                var result = await Entrust();
                if (result.HasError)
                {
                    Utility.PlaySound(EntrustFailedSoundFile);
                    MessageBox.Error(result.ErrorInfo, "温馨提示");
                }
                else
                {
                    UpdateEntrustQueryInfo();
                    Utility.PlaySound(EntrustSuccessSoundFile);
                    if (NeedNotifyEntrustSuccess)
                    {
                        NotifyEntrustSuccess(result);
                    }

                    // Only buy orders add the security to the watch list.
                    if (EntrustBS == '1' && NeedAddOptional)
                    {
                        AddOptional();
                    }

                    // With both clear settings on, the code is dropped and no re-query follows.
                    // Otherwise the inputs are cleared if that setting is on, and the code is
                    // confirmed again to refresh InputConfirmResult and the available quantity.
                    if (NeedClearInput && NeedClearCode)
                    {
                        ClearCode();
                    }
                    else
                    {
                        if (NeedClearInput)
                        {
                            ClearInput();
                        }

                        await UpdateInputConfirmResult();
                    }
                }
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Hook called after a successful confirmation and before any field is loaded. Returning
        /// false leaves the form as it was; the base accepts every code.
        /// </summary>
        protected virtual bool TradeRightCheck(InputConfirmResponse response)
        {
            return true;
        }

        #region 响应界面属性变化的方法

        /// <summary>
        /// The default price is set first, so the buy query that follows has a price to use.
        /// </summary>
        protected virtual async void OnEntrustBSChanged()
        {
            SetDefaultEntrustPrice();
            await UpdateEnableAmount();
        }

        /// <summary>
        /// A different price property can call for the up- or down-limit price instead of a
        /// handicap price, so the default price is set again.
        /// </summary>
        protected virtual void OnEntrustPropChanged()
        {
            SetDefaultEntrustPrice();
        }

        /// <summary>
        /// Nothing is recomputed for the OTCFND_SECU type. For buys, the available quantity is
        /// queried again at the new price before the balance is recomputed.
        /// </summary>
        protected virtual async void OnEntrustPriceChanged()
        {
            if (StockType != Constant.SMCode_OTCFND_SECU)
            {
                if (EntrustBS == '1')
                {
                    await UpdateEnableBuyAmount();
                }
                UpdateEntrustBalance();
            }
        }

        protected virtual void OnEntrustAmountChanged()
        {
            UpdateEntrustBalance();
        }

        /// <summary>
        /// Empty in the base class.
        /// </summary>
        protected virtual void OnEntrustBalanceChanged()
        {
        }

        #endregion

        #region 重写基类方法

        /// <summary>
        /// Builds the price-property list before InitialValues sets the buy direction, because that
        /// direction's change handler reads EntrustProp.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            InitialOptions();
            InitialValues();
        }

        /// <summary>
        /// Replaces the menu id sent as the entrust source.
        /// </summary>
        public override void UpdateMenu(int menuid)
        {
            this.TradeMenuId = menuid;
        }

        /// <summary>
        /// F2 focuses the code box, N and M move focus back and forward, and the Enter key runs
        /// OnEntrust; other keys go to the base class. When the base does not handle a shortcut
        /// whose Value is "Enter", focus moves to the next field instead, so Enter steps through
        /// the form.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool result = false;
            switch (shortcut.Key)
            {
                case "F2":
                    this.FocusedElement = FocusedElement.ETFCode;
                    result = true;
                    break;
                case "N":
                    MoveFocusHelper.MovePrevFocus(shortcut.Source);
                    result = true;
                    break;
                case "M":
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                    result = true;
                    break;
                case "Enter":
                    await OnEntrust();
                    result = true;
                    break;
                default:
                    result = await base.HandleShortcut(shortcut);
                    break;
            }
            if (!result && shortcut.Value == "Enter")
            {
                MoveFocusHelper.MoveNextFocus(shortcut.Source);
                result = true;
            }
            return result;
        }

        #endregion

        #region 初始化创建动态属性 &属性变化

        /// <summary>
        /// 顺序初始化选项
        /// </summary>
        protected virtual void InitialOptions()
        {
            InitialEntrustProps();
        }

        /// <summary>
        /// A code is valid only when a QuoteCode exists, the typed code equals its ProdCode and a
        /// confirmation is stored. For example, typing one more digit after the selected code makes
        /// this false until a new selection is confirmed.
        /// </summary>
        protected virtual bool IsValidCode()
        {
            return QuoteCode != null && StockCode == this.QuoteCode.ProdCode && InputConfirmResult != null;
        }

        /// <summary>
        /// 初始化委托属性
        /// 看子类实现
        /// </summary>
        protected virtual void InitialEntrustProps()
        {
            // GetFilter returns one string, and an item is kept when its key occurs inside that
            // string. This is a substring test, not an exact match.
            var filter = GetFilter();

            var items = Global.SystemConfig[Constant.SystemConfig_Stock][Constant.SystemConfigT2_Item_StockPriceProp].Items;
            var allProps = new List<ConfigItem>();
            foreach (var item in items.Where(i => filter.Contains(i.Key)).Select(c => new ConfigItem { Key = c.Key, Name = c.Name }))
            {
                // The at-price property gets its own display name here.
                if (item.Key == Constant.StockPriceProp_AtPrice)
                {
                    item.Name = "定价限价";
                }
                allProps.Add(item);
            }

            EntrustProps = new ObservableCollection<ConfigItem>(allProps);
            // Selects the first matching property, so at least one config item must match the
            // filter.
            EntrustProp = EntrustProps[0].Key;
        }

        protected virtual void InitialValues()
        {
            // Setting the direction runs its change handler, which reads the default price and the
            // available quantity.
            EntrustBS = Constant.DICT_ENTRUST_BUY;
            // Steps and unit start from the at-price property with exchange "1". They are replaced
            // once a code is confirmed and the Update* methods run.
            EntrustAmountInterval = TradeHelper.GetAmountStep(Constant.StockPriceProp_AtPrice, "1", CurrentUser.NodeType);
            EntrustAmountUnit = TradeHelper.GetAmountUnit(Constant.StockPriceProp_AtPrice, "1", CurrentUser.NodeType);
            EntrustPriceInterval = TradeHelper.GetPriceStep(Constant.StockPriceProp_AtPrice, "1", CurrentUser.NodeType);
            EntrustBalanceInterval = TradeHelper.GetBalanceStep(Constant.SMCode_OTCFND_SECU, "1", CurrentUser.NodeType);
            // Stored as an int setting and cast to SplitTypeEnum.
            SplitType = (SplitTypeEnum)Bribebex.PBOXFAST.Infrastructure.SettingService.Read<int>(Constant.ETFTrend_SplitType);
        }

        #endregion

        #region ETF 相关逻辑

        /// <summary>
        /// 证券代码变化后续查询
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <returns></returns>
        protected virtual async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Stored first because IsValidCode and GetFilter, called further down, depend on it.
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            IsStarMarketBond = IsStarMarketBondCode(inputConfirm);
            // Steps, unit and precision must be in place before the default price and quantity are
            // worked out.
            UpdateEntrustPriceInterval();
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            UpdatePricePrecision();
            SetDefaultEntrustPrice();
            // EntrustProps is a collection bound to the view, so it is rebuilt on the UI
            // dispatcher. Setting EntrustProp there runs its change handler, which sets the
            // default price again for the new property.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InitialEntrustProps();
                SetEntrustProp();
            });

            // The available quantity comes before the default quantity, because ratio mode and the
            // final cap both read EnableAmount.
            await UpdateEnableAmount();

            SetDefaultEntrustAmount();
        }

        /// <summary>
        /// 提交时二次请求证券代码
        /// </summary>
        /// <returns></returns>
        protected virtual async Task UpdateInputConfirmResult()
        {
            // Confirms the current QuoteCode again after an order or an order status update. On an
            // error the code is cleared and focus goes to the code box; on success the
            // confirmation and available quantity are refreshed.
            var confirmResponse = await this.CheckStockCode(ExchangeType, this.QuoteCode.ProdCode);
            if (confirmResponse.HasError)
            {
                ClearCode();
                FocusedElement = FocusedElement.ETFCode;
                return;
            }
            InputConfirmResult = confirmResponse.Response;
            await UpdateEnableAmount();
            this.FocusedElement = CodeValidFocusedElement;
        }

        /// <summary>
        /// 根据证券类型变化 设置委托属性
        /// </summary>
        protected virtual void SetEntrustProp()
        {
            // Maps the confirmed stock type to its starting price property. Unlisted types fall
            // back to the at-price property.
            if (StockType == Constant.SMCode_OTCFND_SECU)
            {
                EntrustProp = Constant.StockPriceProp_BestPrice_5;
            }
            else if (StockType == Constant.SMCode_OTCFND_PRIME)
            {
                EntrustProp = "1";
            }
            else if (StockType == Constant.SMCode_ETF_SECU)
            {
                EntrustProp = Constant.SMCode_OTCFND_PRIME;
            }
            else if (StockType == Constant.SMCode_ETF_PRIME)
            {
                EntrustProp = Constant.StockPriceProp_FixedPrice;
            }
            else
            {
                EntrustProp = Constant.StockPriceProp_AtPrice;
            }
        }

        /// <summary>
        /// 设置默认委托价格
        /// </summary>
        protected virtual void SetDefaultEntrustPrice()
        {
            // Uses the custom handicap when that setting is on; otherwise it picks the buy or sell
            // handicap by direction.
            Handicap handicap = SettingService.Read<bool>(Constant.SystemSetting_UseCustomHandicap)
                ? SettingService.Read<Handicap>(Constant.TradeNew_LightningBar_CustomPrice)
                : EntrustBS == Constant.DICT_ENTRUST_BUY
                    ? SettingService.Read<Handicap>(Constant.TradeNew_LightningBar_BuyPrice)
                    : SettingService.Read<Handicap>(Constant.TradeNew_LightningBar_SellPrice);
            // A handicap of 0, no QuoteCode or a missing snapshot leaves the current price
            // unchanged.
            if (handicap != 0 && QuoteCode != null)
            {
                var snapshot = QuoteHelper.GetSnapshot(StockCode, this.QuoteCode.MarketCode);
                if (snapshot != null)
                {
                    // For limit properties on A-share types, or on registration stocks with
                    // exchange "1", buys default to the up-limit price and sells to the down-limit
                    // price.
                    if (!string.IsNullOrEmpty(EntrustProp) && Constant.StockPriceProp_Limit.Contains(EntrustProp)
                        && (StockType == Constant.SMCode_A_SECU || StockType == Constant.SMCode_A_INDEX || IsRegistration && ExchangeType == "1"))
                    {
                        EntrustPrice = EntrustBS == Constant.DICT_ENTRUST_BUY ? (double)snapshot.UpPrice : (double)snapshot.DownPrice;
                    }
                    else
                    {
                        // Otherwise the handicap price is read from the snapshot, and a result of
                        // 0 falls back to the previous close.
                        double price = QuoteHelper.GetHandicapPrice(snapshot, handicap);
                        EntrustPrice = price == 0 ? (double)snapshot.PreClose : price;
                    }
                }
            }
        }

        /// <summary>
        /// 设置默认委托数量
        /// </summary>
        protected virtual void SetDefaultEntrustAmount()
        {
            // The default-quantity mode comes from settings: 1 uses a fixed quantity, 2 a ratio of
            // EnableAmount, and any other value a money amount divided by the price.
            int amount = 0;
            bool useCustomSetting = SettingService.Read<bool>(Constant.SystemSetting_UseCustomHandicap);
            int type = SettingService.Read<int>(useCustomSetting ? Constant.TradeNew_LightningBar_CustomDefault : (EntrustBS == Constant.DICT_ENTRUST_BUY ? Constant.TradeNew_LightningBar_BuyDefault : Constant.TradeNew_LightningBar_SellDefault));
            if (type == 1)
            {
                amount = SettingService.Read<int>(useCustomSetting ? Constant.TradeNew_LightningBar_CustomSetAmount : (EntrustBS == Constant.DICT_ENTRUST_BUY ? Constant.TradeNew_LightningBar_BuySetAmount : Constant.TradeNew_LightningBar_SellSetAmount));
            }
            else if (type == 2)
            {
                double ratio = SettingService.Read<double>(useCustomSetting ? Constant.TradeNew_LightningBar_CustomSetRatio : (EntrustBS == Constant.DICT_ENTRUST_BUY ? Constant.TradeNew_LightningBar_BuySetRatio : Constant.TradeNew_LightningBar_SellSetRatio));
                // For example, EnableAmount 1000 and ratio 0.5 give 500; the cast drops the
                // fraction.
                amount = (int)((EnableAmount ?? 0) * ratio);
            }
            else
            {
                double balance = SettingService.Read<double>(useCustomSetting ? Constant.TradeNew_LightningBar_CustomSetBalance : (EntrustBS == Constant.DICT_ENTRUST_BUY ? Constant.TradeNew_LightningBar_BuySetBalance : Constant.TradeNew_LightningBar_SellSetBalance));
                // For example, a balance of 10000 at price 2.5 gives 4000; a null price gives 0.
                amount = (int)((EntrustPrice != null) ? balance / EntrustPrice : 0);
            }

            // A non-zero quantity below the minimum is raised to the minimum; otherwise it is
            // rounded to the step. The cap then gives 0 for a null EnableAmount, because both
            // lifted comparisons are false. With EnableAmount 300 and a quantity of 500 it gives
            // 300, and a negative EnableAmount gives 0.
            if (amount != 0)
            {
                var amountMin = TradeHelper.GetAmountMin(StockType, ExchangeType, CurrentUser.NodeType);
                amount = amount < amountMin ? amountMin : Utility.Round(amount, EntrustAmountInterval);
            }

            // 限制委托数量小于等于最大可委托数量
            EntrustAmount = (EnableAmount < 0) ? 0 : ((amount < EnableAmount) ? amount : EnableAmount ?? 0);
        }

        /// <summary>
        /// 根据证券类型更新委托数量步长
        /// </summary>
        protected virtual void UpdateEntrustAmountInterval()
        {
            // The balance step is reloaded only for the OTCFND_SECU type, whose balance is derived
            // from the quantity.
            EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, CurrentUser.NodeType);
            if (StockType == Constant.SMCode_OTCFND_SECU)
            {
                EntrustBalanceInterval = TradeHelper.GetBalanceStep(StockType, ExchangeType, CurrentUser.NodeType);
            }
        }

        /// <summary>
        /// 根据证券类型更新委托数量单位
        /// </summary>
        protected virtual void UpdateEntrustAmountUnit()
        {
            EntrustAmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, CurrentUser.NodeType);
        }

        /// <summary>
        /// 根据证券类型更新委托价格步长
        /// </summary>
        protected virtual void UpdateEntrustPriceInterval()
        {
            EntrustPriceInterval = TradeHelper.GetPriceStep(StockType, ExchangeType, CurrentUser.NodeType);
        }

        /// <summary>
        ///  更新可申赎数量
        /// </summary>
        protected virtual async Task UpdateEnableAmount()
        {
            // For the OTCFND_SECU type the company adapter maps the direction to a query side, and
            // '1' means the buy query. Other types choose the query by EntrustBS directly.
            if (StockType == Constant.SMCode_OTCFND_SECU)
            {
                if (CompanyService.Instance.GetCompany(this.SecuUser).GetReverseAmountQueryBs(EntrustBS) == '1')
                {
                    await UpdateEnableBuyAmount();
                }
                else
                {
                    await UpdateEnableSellAmount();
                }
                return;
            }
            if (EntrustBS == '1')
            {
                await UpdateEnableBuyAmount();
            }
            else
            {
                await UpdateEnableSellAmount();
            }
        }

        /// <summary>
        /// 更新可买入数量
        /// </summary>
        protected virtual async Task UpdateEnableBuyAmount()
        {
            // Cleared first, so a skipped or failed query leaves the quantity unknown instead of
            // showing the old value.
            EnableAmount = null;
            // Needs a valid code and, except for the OTCFND_SECU type, a positive price; a null
            // price counts as not positive.
            if (!IsValidCode() || (!(EntrustPrice > 0) && StockType != Constant.SMCode_OTCFND_SECU))
            {
                return;
            }
            var response = await EnableBuyQuery(ExchangeType, StockCode, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, '1');
            if (!response.HasError)
            {
                EnableAmount = response.Response.EnableBuyAmount;
            }
        }

        /// <summary>
        /// 更新可卖出数量
        /// </summary>
        protected virtual async Task UpdateEnableSellAmount()
        {
            // Unlike the buy query, this one keeps the previous value when the code is invalid.
            if (!IsValidCode())
            {
                return;
            }
            EnableAmount = await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableSellAmount(InputConfirmResult, EntrustPrice ?? DefaultEntrustPrice, EntrustProp);
        }

        /// <summary>
        /// 更新委托金额
        /// </summary>
        protected virtual void UpdateEntrustBalance()
        {
            // For the OTCFND_SECU type the balance is quantity × 1000 ÷ quantity step, floored to
            // the balance step. For example, step 100 and quantity 500 give 5000, which stays 5000
            // with a balance step of 1000. Nothing is recomputed when the current balance already
            // maps back to the same quantity.
            if (StockType == Constant.SMCode_OTCFND_SECU)
            {
                var percent = (int?)((EntrustBalance / 1000d) * EntrustAmountInterval);
                if (EntrustAmount != percent)
                {
                    double? balance = EntrustAmount * 1000d / EntrustAmountInterval;
                    if (balance != null)
                    {
                        EntrustBalance = Math.Floor(balance.Value / EntrustBalanceInterval) * EntrustBalanceInterval;
                    }
                }
            }
            else
            {
                // Other types use quantity × unit step × price, for example 200 × 1 × 1.5 = 300.
                // Any null input makes the balance null.
                var step = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                EntrustBalance = EntrustAmount * step * EntrustPrice;
            }
        }

        /// <summary>
        /// 更新价格精度
        /// </summary>
        protected virtual void UpdatePricePrecision()
        {
            if (this.QuoteCode == null)
            {
                return;
            }
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);
            // 优先使用行情的
            if (snapshot != null && snapshot.MarketInfo != null)
            {
                this.PricePrecision = snapshot.MarketInfo.PricePrecision;
                return;
            }
            // Used when no snapshot or market info is available.
            PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
        }

        #endregion

        #region 风控检查

        /// <summary>
        /// 检查录入信息
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckInput()
        {
            // Stops at the first failing check, so only that check shows its message and moves
            // focus.
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount();
        }

        /// <summary>
        /// 检查代码
        /// </summary>
        /// <returns>True:表示代码正确 False:反之</returns>
        protected virtual bool CheckStockCode()
        {
            // Fails for an unconfirmed code or one edited after confirmation.
            if (!IsValidCode())
            {
                MessageBox.Info(ERROR_STOCK_CODE, "提示");
                this.FocusedElement = FocusedElement.ETFCode;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查价格
        /// </summary>
        /// <returns>True:表示价格正确 False:反之</returns>
        protected virtual bool CheckEntrustPrice()
        {
            // For limit properties a price is needed only on A-share types, the ETF_PRIME type and
            // the registration case with exchange "1". Other types return true at once.
            if (Constant.StockPriceProp_Limit.Contains(EntrustProp))
            {
                if (StockType != Constant.SMCode_A_SECU && StockType != Constant.SMCode_A_INDEX && StockType != Constant.SMCode_ETF_PRIME 
                    && (!IsRegistration || !Constant.Trade_Registration_LimitPrice.Contains(EntrustProp) || ExchangeType != "1"))
                {
                    return true;
                }

                // Registration case with a price of 10000 or more, or of 0 or less. When the
                // snapshot has an up or down limit, the user either sends it as a limit order
                // (true) or goes back to edit the price (false). Without such a snapshot the
                // general check below decides.
                if (IsRegistration && Constant.Trade_Registration_LimitPrice.Contains(EntrustProp) && ExchangeType == "1" 
                    && (EntrustPrice >= 10000 || EntrustPrice <= 0))
                {
                    QuoteSnapshot quote = QuoteHelper.GetSnapshot(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);
                    if (quote != null && (quote.UpPrice > 0 || quote.DownPrice > 0))
                    {
                        if (MessageBox.Confirm("委托价格不合理，当天转二成开市该股票是否存在涨跌幅是否存在涨跌幅限制? \n点击“确定”将转转为限价委托，点击“取消”将修改价格后重新委托", "确认") == MessageBoxResult.OK)
                        {
                            return true;
                        }
                        this.FocusedElement = FocusedElement.ETFApply;
                        return false;
                    }
                }
            }

            // General rule: any price that is neither null nor zero passes.
            if (EntrustPrice != null && EntrustPrice != 0)
            {
                return true;
            }
            MessageBox.Info(ERROR_ENTRUST_PRICE, "提示");
            this.FocusedElement = FocusedElement.ETFApply;
            return false;
        }

        /// <summary>
        /// 检查数量
        /// </summary>
        /// <returns>True:表示数量正确 False:反之</returns>
        protected virtual bool CheckEntrustAmount()
        {
            // Null and 0 are rejected here; the upper bound is checked separately in
            // CheckAmountLimit.
            if (EntrustAmount != null && EntrustAmount != 0)
            {
                return true;
            }
            MessageBox.Info(ERROR_ENTRUST_AMOUNT, "提示");
            this.FocusedElement = FocusedElement.EntrustAmount;
            return false;
        }

        protected virtual bool CheckPriceLimit()
        {
            // Without a snapshot or a previous close the bounds cannot be worked out, so the user
            // decides whether to continue.
            var snapshot = QuoteHelper.GetSnapshot(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);
            if (snapshot == null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("行情服务器连接失败，无法进行价格风控，继续委托？", "确认") == MessageBoxResult.OK)
                {
                    return true;
                }
                this.FocusedElement = FocusedElement.ETFApply;
                return false;
            }

            var over = false;
            // With a previous close of 2.00 and both ratios at 0.1, a buy above 2.20 or a sell
            // below 1.80 is rejected. A null price makes the comparison false and passes.
            if (this.EntrustBS == Constant.DICT_ENTRUST_BUY)
            {
                if (EntrustPrice > (double)snapshot.PreClose * (1 + LimitBuyPrice))
                {
                    over = true;
                }
            }
            else
            {
                if (EntrustPrice < (double)snapshot.PreClose * (1 - LimitSellPrice))
                {
                    over = true;
                }
            }
            if (over)
            {
                MessageBox.Error(OVER_LIMIT_ENTRUST_PRICE, "温馨提示");
                this.FocusedElement = FocusedElement.ETFApply;
                return false;
            }
            return true;
        }

        protected virtual bool CheckAmountLimit()
        {
            // A null quantity compares as false and passes; CheckEntrustAmount has already
            // rejected it.
            if (EntrustAmount > LimitAmount)
            {
                MessageBox.Error(OVER_LIMIT_ENTRUST_AMOUNT, "温馨提示");
                this.FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hook for split confirmation; the base lets every order through.
        /// </summary>
        protected virtual bool ConfirmAutoSplit()
        {
            return true;
        }

        /// <summary>
        /// 冻结两市交易权限 
        /// 需要签署而未签署协议时，跳转至协议签署窗口（弹窗）进行签署；
        /// 无需签署或已签属协议时，跳转至协议查询窗口（弹窗）进行查询；
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> CheckAppropriate()
        {
            // There are two routes by stock type: the listed types go through the fund
            // trading-right agreement flow, and all others through the risk-match flow. Each
            // returns true unless a check fails or the user declines.
            if (!NeedCheckAppropriate)
                return true;

            var inputConfirm = this.InputConfirmResult;
            //需风险测评
            if (new string[] { Constant.SMCode_A_SECU, Constant.SMCode_A_INDEX, Constant.SMCode_OTCFND_SECU, Constant.SMCode_OTCFND_PRIME, Constant.SMCode_B_SECU, "0b", "0g", "0h", Constant.SMCode_ETF_SECU, Constant.SMCode_ETF_PRIME, Constant.SMCode_SECU_REGISTER, Constant.SMCode_ETF_REGISTER, Constant.SMCode_FUND_SECU, Constant.SMCode_FUND_PRIME, Constant.SMCode_INDEX_SECU, Constant.SMCode_STOCKOTHER_SECU }.Contains(inputConfirm.StockType))
            {
                // A setting can switch off the agreement flow.
                if (!SettingService.Read<bool>(Constant.Trade_SecuEvaluationCheck_Enable))
                {
                    return true;
                }
                // Only the first agreement model returned is used. A query error or an empty list
                // blocks the order.
                var result = await QryExteilgOfAgreementModel(inputConfirm.ExchangeType, inputConfirm.StockCode);
                if (result.HasError)
                {
                    MessageBox.Error(string.Format("证券代码不存在：{0}", result.ErrorInfo), "温馨提示");
                    return false;
                }
                else
                {
                    ExteilgOfAgreementModelQryResponse model;
                    if (result.Result.Count == 0)
                    {
                        MessageBox.Error("查询交易权限失败，请检查是否已签署交易权限协议。", "温馨提示");
                        return false;
                    }
                    else
                    {
                        model = result.Result[0];
                    }

                    string[] constractctrlStr = inputConfirm.ConstractctrlStr.Split(',');

                    // ConstractFlag '0' or '1' needs no signing. With '2', signing is needed only
                    // when the third character of the control string is '1', and an agreement
                    // already on record skips the dialog. Any other flag, or '2' with no agreement
                    // on record, goes on to the signing dialog.
                    if (inputConfirm.ConstractFlag == '0' || inputConfirm.ConstractFlag == '1')
                    {
                        return true;
                    }
                    else if (inputConfirm.ConstractFlag == '2')
                    {
                        if (!CheckFundConstractctrlStr(inputConfirm.ConstractctrlStr))
                        {
                            return true;
                        }
                        else
                        {
                            var response = await QryExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                            if (response.HasError)
                            {
                                MessageBox.Error(string.Format("公募基金交易权限协议查询失败：{0}", response.ErrorInfo), "温馨提示");
                                return false;
                            }
                            else
                            {
                                // Any returned record counts as an agreement already signed.
                                if (response.Result.Count > 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // Shows the page at the model's HomePageUrl in a dialog; any result other than
                    // true cancels the order.
                    IPlugin window = IoC.Get<IPlugin>("UrlNoticeViewModel");
                    var param = new UrlNoticeParam
                    {
                        Title = "基金交易权限签署",
                        UrlNoticeInfos = new List<UrlNoticeInfo>() { new UrlNoticeInfo { Url = model.HomePageUrl } },
                        PreNotice = "根据监管要求，您需要了解交易对象（公募基金）的性质、特征和交易风险，在申购或参与交易前签署公募基金交易权限协议。请阅读 《证券交易所债券基金交易权限告知书》 ，签署后方可买卖 “该”\\\"公募基金。",
                        PostNotice = "温馨提示 ： 股票型 LOF 与可转换债券基金属于相似品种，在签署“该”公募基金交易权限协议后，默认获得两类基金品种的交易权限。"
                    };
                    window.UpdateParam(param);
                    if (WindowManager.ShowDialog(window) != true)
                    {
                        return false;
                    }
                    // Signs the agreement; on success the method goes on to return true.
                    var signReply = await SignExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                    if (signReply.HasError)
                    {
                        MessageBox.Error(string.Format("交易权限签署失败：{0}", signReply.ErrorInfo), "温馨提示");
                        return false;
                    }
                }
            }
            else
            {
                // Risk-match flow: professional investors and a disabled setting skip it.
                if (this.IsProfFlag) //专业投资者
                {
                    return true;
                }
                if (!SettingService.Read<bool>(Constant.Trade_AppropriateRequestCheck_Enable))
                {
                    return true;
                }
                // EnableFlag '0' or NeedVideoFlag '1' blocks trading. When none of the three
                // eligibility flags is '0', the match passes without a prompt.
                if (inputConfirm.EnableFlag == '0')
                {
                    MessageBox.Info("该客户风险承受能力不能投资/参与该产品，不允许交易", "提示");
                    return false;
                }
                else if (inputConfirm.NeedVideoFlag == '1') //录制风险上传
                {
                    MessageBox.Info("该客户需要视频录制风险告知", "提示");
                    return false;
                }
                else if (inputConfirm.EligRiskFlag != '0' && inputConfirm.EligInvestkindFlag != '0' && inputConfirm.EligTermFlag != '0')
                {
                    //客户风险匹配结果通过
                }
                else
                {
                    var sb = new StringBuilder();
                    string line = null;
                    try
                    {
                        // The notice text is read line by line from a path relative to the working
                        // directory, using the system default encoding. A read error is logged and
                        // blocks the order.
                        using (StreamReader sr = new StreamReader("txt/ForbiddenTrade_SecuRiskNotice.txt", Encoding.Default))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                sb.AppendLine(line);
                            }
                            line = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        MessageBox.Error(string.Format("风险交易提示窗口初始化失败。{0}", ex.Message), "温馨提示");
                        return false;
                    }
                    string message = sb.ToString();
                    // An empty file falls back to a built-in prompt.
                    if (string.IsNullOrEmpty(message))
                    {
                        message = "\n\n\n          此项交易可能给您带来一定的投资风险，是否继续委托??";
                    }
                    // The risk-level name comes from the stock config entry whose key equals
                    // CorpRiskLevel. Without a match, a fixed text replaces the placeholder.
                    string stkRiskLevel = Global.SystemConfig[Constant.SystemConfig_Stock]["SystemConfigT2_Item___StkRiskLevel"].Items.FirstOrDefault(a => a.Key == this.CorpRiskLevel.ToString())?.Name;
                    if (MessageBox.Confirm(string.Format("{0}", message.Replace("%(投资者风险承受能力)", stkRiskLevel ?? "请联系示例证券")), "市场交易风险提示") != MessageBoxResult.OK)
                    {
                        return false;
                    }
                    // After the user accepts, the risk journal is written, and its batch number is
                    // recorded only if that succeeds. Error replies from these calls do not block
                    // the order.
                    var task = Task.Run(async () =>
                    {
                        var jour = await SecutradeJour(inputConfirm);
                        if (!jour.HasError)
                        {
                            await ImformationRecord(jour.Response.InstrBatchNo);
                        }
                    });
                    await task;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when the third character is '1'; strings shorter than 3 give false.
        /// </summary>
        protected virtual bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            if (constractctrlStr.Length < 3)
                return false;
            return constractctrlStr[2] == '1';
        }

        #endregion

        #region 自身事物逻辑

        /// <summary>
        /// 添加推荐股票
        /// </summary>
        protected virtual void AddOptional()
        {
            // Publishes an add request for the current QuoteCode to the watch-list listeners.
            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage() { QuoteCode = QuoteCode, EventType = EventType.Add });
        }

        /// <summary>
        /// 委托成功提示及发送消息通知查询
        /// </summary>
        /// <param name="reply"></param>
        protected virtual void NotifyEntrustSuccess(Reply reply)
        {
            // Relies on the reply from Entrust being a Reply<EntrustResponse>.
            var response = (reply as Reply<EntrustResponse>).Response;
            MessageBox.Success(string.Format("委托成功，委托编号：{0}", GetEntrustNoView(response.EntrustNo)), "提示");
        }

        /// <summary>
        /// 清空委托价格、数量
        /// </summary>
        protected virtual void ClearInput()
        {
            // Clears only price and quantity; the code and confirmation stay.
            EntrustPrice = null;
            EntrustAmount = null;
        }

        /// <summary>
        /// 清空辅助属性
        /// </summary>
        protected virtual void ClearAuxiliary()
        {
            // Without a confirmation IsValidCode fails until the code is confirmed again.
            // EnableAmount is cleared for the OTCFND_SECU type and for sells; a buy on any other
            // type keeps its last value.
            InputConfirmResult = null;
            if (StockType == Constant.SMCode_OTCFND_SECU)
            {
                EnableAmount = null;
            }
            else if (EntrustBS == Constant.DICT_ENTRUST_SELL)
            {
                EnableAmount = null;
            }
        }

        protected virtual void ClearCode()
        {
            // Empties the code box, which makes IsValidCode false, and publishes the current
            // QuoteCode again to the linked group.
            this.StockCode = null;
            this.PublistQuoteCodeMessage(QuoteCode);
        }

        /// <summary>
        /// 处理证券事件
        /// </summary>
        /// <param name="message"></param>
        protected virtual void HandleStockMarketMessage(StockMarketMessage message)
        {
            // Price events set only the price, and amount events set price and quantity. Code
            // events apply the direction first, then switch the code and wait for its
            // confirmation, so the incoming price and rounded quantity replace the defaults loaded
            // during the switch.
            if (message.EventType == Core.StockMarketEventType.Price)
            {
                this.EntrustPrice = message.Price;
                this.FocusedElement = FocusedElement.ETFApply;
            }
            else if (message.EventType == Core.StockMarketEventType.Amount)
            {
                this.EntrustPrice = message.Price;
                this.EntrustAmount = message.Amount;
                this.FocusedElement = FocusedElement.EntrustAmount;
            }
            else if (message.EventType == Core.StockMarketEventType.Code)
            {
                if (message.EntrustBS != null)
                {
                    EntrustBS = message.EntrustBS.Value;
                }
                UpdateQuoteCode(message.QuoteCode);
                if (message.Price != null)
                {
                    EntrustPrice = message.Price.Value;
                }
                if (message.Amount != null)
                {
                    EntrustAmount = Utility.Round(message.Amount.Value, EntrustAmountInterval);
                }
            }
        }

        protected virtual void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            // The direction is applied before the code switch, so the default price and quantity
            // are loaded for the new side.
            if (message.EntrustBS != null)
            {
                this.EntrustBS = message.EntrustBS.Value;
            }
            UpdateQuoteCode(message.QuoteCode);
        }
        #endregion

        #region 查询相关

        /// <summary>
        /// 更新数据
        /// </summary>
        protected virtual void UpdateEntrustQueryInfo()
        {
            Task.Delay(1);
        }

        #endregion

        protected void PublistQuoteCodeMessage(QuoteCode code)
        {
            // GroupId ties the message to the views linked with this tool.
            H5QuoteCodeMessage message = new H5QuoteCodeMessage { QuoteCode = code, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        protected void UpdateQuoteCode(QuoteCode code)
        {
            // Sets QuoteCode and StockCode together so IsValidCode sees a matching pair, then runs
            // the full selection synchronously. A null code fails at ProdCode; that exception,
            // like any thrown by the selection, is logged and not rethrown.
            try
            {
                //避免同时触发和累加触发，导致校验之类的问题
                Monitor.Enter(QuoteCodeLocker);
                this.QuoteCode = code;
                this.StockCode = code.ProdCode;
                // On the UI thread the wait keeps processing dispatcher messages, so awaited
                // continuations that need that thread can still run.
                WaitWithDispatcher(this.OnQuoteCodeSelected());
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                Monitor.Exit(QuoteCodeLocker);
            }

        }

        private static void WaitWithDispatcher(Task task)
        {
            // Off the UI thread, or when there is no application, the task is waited on directly,
            // and a failure then comes wrapped in an AggregateException.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || !dispatcher.CheckAccess())
            {
                task.Wait();
                return;
            }
            // On the UI thread a nested dispatcher frame runs until the task completes. The
            // continuation runs on the thread pool to end the frame, and GetResult rethrows the
            // task's own exception.
            var frame = new System.Windows.Threading.DispatcherFrame();
            task.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            task.GetAwaiter().GetResult();
        }

        private async void OnSecuEntrustUpdate(object message)
        {
            // For a success or failure status on a confirmed code, it waits one second and then
            // confirms the code again, so the available quantity reflects the order.
            if ((message as SecuEntrustUpdateMessage).EntrustStatus.ToString().In(Constant.Entrust_Status_Success, Constant.Entrust_Status_Failure)
                && IsValidCode())
            {
                await Task.Delay(1000);
                await UpdateInputConfirmResult();
            }
        }

        private void OnConfigChanged(ConfigChangedMessage m)
        {
            // Reloads only the split-type setting; other config changes are ignored.
            if (m.ConfigName == Constant.ETFTrend_SplitType)
                SplitType = (SplitTypeEnum)Bribebex.PBOXFAST.Infrastructure.SettingService.Read<int>(Constant.ETFTrend_SplitType);
        }

        private string GetFilter()
        {
            string filter = string.Empty;
            // Without market-entrust support only the at-price property is offered. Otherwise
            // IsRegistration is refreshed here, and the filter is chosen by stock type first and
            // then by exchange.
            if (!TradeHelper.GetIsMarketEntrust(StockType, ExchangeType, CurrentUser.NodeType))
            {
                filter = Constant.StockPriceProp_AtPrice;
            }
            else
            {
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "1");
                filter = IsRegistration ? Constant.Trade_SecuRegistration_ProperyStr : Constant.Trade_Registration_ProperyStr;

                if (StockType == Constant.SMCode_OTCFND_SECU)
                {
                    filter = Constant.StockPriceProp_BestPrice_5;
                }
                else if (StockType == Constant.SMCode_OTCFND_PRIME)
                {
                    filter = "1";
                }
                else if (StockType == Constant.SMCode_ETF_SECU)
                {
                    filter = Constant.SMCode_OTCFND_PRIME;
                }
                else if (ExchangeType == Bribebex.TradeApi.ExchangeType.Sse)
                {
                    filter = Constant.Trade_SH_StockPriceProp_Filter;
                }
                else if (ExchangeType == Constant.Trade_ExchangeType_SH_KC)
                {
                    // This branch reads InputConfirmResult, so it needs a confirmed code.
                    if (InputConfirmResult.StbtransType == Constant.StockType_StocketBasedSecurities)
                    {
                        filter = Constant.STAR_StockPriceProp_Filter;
                    }
                    else
                    {
                        filter = Constant.StockPriceProp_FixedPrice;
                    }
                }
                else if (StockType == Constant.SMCode_A_SECU || StockType == Constant.SMCode_A_INDEX)
                {
                    filter = Constant.Trade_SecuRegistration_ProperyStr;
                }
            }

            return filter;
        }

        private bool IsStarMarketBondCode(InputConfirmResponse inputConfirm)
        {
            // Checks the 43rd and 44th characters of the control string. The string is padded with
            // '0' first, so a short string reads those positions as '0' and gives false.
            if (string.IsNullOrEmpty(inputConfirm.StkcodeCtrlStr))
            {
                return false;
            }
            if (inputConfirm.StkcodeCtrlStr.PadRight(43, '0').Substring(42, 1) == "1")
            {
                return true;
            }
            if (inputConfirm.StkcodeCtrlStr.PadRight(44, '0').Substring(43, 1) == "1")
            {
                return true;
            }
            return false;
        }

        #region API请求

        #region 公用API

        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<Reply> Entrust()
        {
            // A null price falls back to DefaultEntrustPrice.
            double entrustPrice = EntrustPrice ?? DefaultEntrustPrice;

            // Limit properties on non-A-share types, outside the registration case with exchange
            // "1", are sent with DefaultEntrustPrice instead of the typed price.
            if (StockType != Constant.SMCode_A_SECU && StockType != Constant.SMCode_A_INDEX
                && (!IsRegistration || !Constant.Trade_Registration_LimitPrice.Contains(EntrustProp) || ExchangeType != "1")
                && Constant.StockPriceProp_Limit.Contains(EntrustProp))
            {
                entrustPrice = DefaultEntrustPrice;
            }

            // A null quantity is sent as 0, and TradeMenuId is sent as the entrust source.
            EntrustRequest request = new EntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = entrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                PtEntrustSrc = TradeMenuId,
                StockAccount = StockAccount
            };
            return await SecuUser.Api.Entrust(request);
        }

        /// <summary>
        /// 异步查询标的是否可交易可委托
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            // The current EntrustProp and StockAccount are sent along with the code.
            InputConfirmRequest request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = EntrustProp,
                StockAccount = StockAccount
            };
            return await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(request);
        }

        /// <summary>
        /// 分级基金单笔申购买入查询 
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="price"></param>
        /// <param name="entrustProp"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(string exchangeType, string stockCode, double price, string entrustProp, char entrustBs)
        {
            // Called from UpdateEnableBuyAmount with direction '1'; the price passed in already
            // has the default applied.
            EnableBuyQryRequest request = new EnableBuyQryRequest(this.SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs
            };
            return await (CompanyService.Instance.GetCompany(this.SecuUser).GetEnableBuyQuery(request));
        }

        /// <summary>
        /// 记录交易权限日志
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<AppropriateSecutradeJourResponse>> SecutradeJour(InputConfirmResponse inputConfirm)
        {
            // Copies the three eligibility flags and the business risk level from the
            // confirmation. The reply's InstrBatchNo is what ImformationRecord then records.
            AppropriateSecutradeJourRequest reqeust = new AppropriateSecutradeJourRequest(this.SecuUser)
            {
                StockCode = inputConfirm.StockCode,
                ExchangeType = inputConfirm.ExchangeType,
                EligRiskFlag = inputConfirm.EligRiskFlag,
                EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                EligTermFlag = inputConfirm.EligTermFlag,
                BusiRiskLevel = inputConfirm.BusiRiskLevel
            };
            return await this.SecuUser.Api.JourAppropriateSecutrade(reqeust);
        }

        /// <summary>
        /// 记录风险告知
        /// </summary>
        /// <param name="instrBatchNo"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            AppropriateImformationRecordRequest reqeust = new AppropriateImformationRecordRequest(this.SecuUser)
            {
                InstrBatchNo = instrBatchNo
            };

            return await this.SecuUser.Api.RecordAppropriateImformation(reqeust);
        }

        /// <summary>
        /// 查询产品类型对应的协议信息
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="agreeModelNo"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // The account-exchange field is "1|" followed by the exchange type. The same agreement
            // type code is used in the model query and the signing request.
            ExteilgOfAgreementQryRequest reqeust = new ExteilgOfAgreementQryRequest(this.SecuUser)
            {
                AcctExchType = $"1|{exchangeType}",
                StockCode = stockCode,
                OfAgreeType = "081032",
                AgreeModelNo = agreeModelNo
            };

            return await this.SecuUser.Api.QryExteilgOfAgreement(reqeust);
        }

        /// <summary>
        /// 定制协议签署
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="agreeModelNo"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // The sign date and start date are today's date as an eight-digit yyyyMMdd integer,
            // and the end date is 30 days later in the same form. The stock account for the
            // exchange is fetched before the request is sent.
            ExteilgOfAgreementSignRequest reqeust = new ExteilgOfAgreementSignRequest(this.SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AcctExchType = $"1|{exchangeType}",
                OfAgreeType = "081032",
                SignDate = DateTime.Now.ToString("yyyyMMdd").CastTo<int>(),
                StockCode = stockCode,
                StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType),
                SubRiskFlag = '1',
                RiskLevel = this.SecuUser.CorpRiskLevel,
                CsfcBeginDate = DateTime.Now.ToString("yyyyMMdd").CastTo<int>(),
                CsfcEndDate = DateTime.Now.AddDays(30).ToString("yyyyMMdd").CastTo<int>(),
            };
            return await this.SecuUser.Api.SignExteilgOfAgreement(reqeust);
        }

        /// <summary>
        /// 风险揭示模板
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        protected virtual async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(string exchangeType, string stockCode)
        {
            // Returns the agreement models for the code; CheckAppropriate uses only the first.
            ExteilgOfAgreementModelQryRequest reqeust = new ExteilgOfAgreementModelQryRequest(this.SecuUser)
            {
                AcctExchType = $"1|{exchangeType}",
                StockCode = stockCode,
                OfAgreeType = "081032",
            };

            return await this.SecuUser.Api.QryExteilgOfAgreementModel(reqeust);
        }

        #endregion

        #endregion
    }
}
