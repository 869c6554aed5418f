/*
 * Abstract base view model for a securities order-entry panel. When a security code is chosen, it
 * looks the code up and fills in the name, type, steps, order property, default price and
 * available quantity. On submit it runs a fixed chain of checks, agreement signings and
 * confirmations, then sends one entrust request through the securities user's API. Bindable
 * properties are stored through GetValue/SetValue, and several setters run follow-up work, so a
 * change of direction, price or amount re-derives the default price, the available quantity or the
 * balance. Codes arrive from the selection command, from market and position messages through the
 * locked UpdateQuoteCode path, and from a one-second timer that re-runs the lookup after entrust
 * updates. InputConfirmResult holds the last lookup and, with IsValidCode, gates most queries;
 * many steps are virtual hooks whose base versions return true or do nothing.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Derived panels must supply ConfirmEntrust and may replace any virtual step. The submit
    /// pipeline and the selection pipeline below call these steps in a fixed order.
    /// </summary>
    public abstract class EntrustPanel : Plugin, IEntrustPanel
    {
        /// <summary>The margin-trading category of the system config (as 033 reads it).</summary>
        public const string SYS_SEC_MARGIN = "MarginTrading";
        /// <summary>
        /// The message callback starts this timer and EnableAmountUpdateHandler stops it. Its
        /// Enabled state is the only record that a refresh is pending.
        /// </summary>
        protected Timer enableAmountUpdateTimer;
        /// <summary>
        /// Taken only by UpdateQuoteCode, for the whole span from assigning the code to finishing
        /// the lookup.
        /// </summary>
        protected readonly object QuoteCodeLocker = new object();
        /// <summary>
        /// Filled by CheckAppropriate from the in-exchange agreement query and copied into every
        /// entrust request built by Entrust.
        /// </summary>
        protected string AgreementId = string.Empty;//协议ID
        /// <summary>
        /// Copied from each successful lookup in InitialStockCodeInfo. The selection path itself
        /// tests response.NoticeNo directly, not this field.
        /// </summary>
        protected int NoticeNo;//停牌提示编号（1为停牌提示）
        protected string NoticeInfo;//风险提示信息
        /// <summary>
        /// Not assigned anywhere in this class. Its value, possibly null, is sent with the lookup,
        /// buy-quantity, agreement and entrust requests, and is copied into InputConfirmResult
        /// before a sell-quantity query.
        /// </summary>
        protected string StockAccount { get; set; }//股东账户
        /// <summary>
        /// Holds the last successful lookup. Non-null is one of the three conditions in
        /// IsValidCode, and CheckRiskAgreementSign and CheckAppropriate read it without a null
        /// check, so they depend on CheckInput having passed first.
        /// </summary>
        protected InputConfirmResponse InputConfirmResult { get; set; }
        /// <summary>
        /// Recomputed by GetIsShowBondRiskNotice each time a lookup is applied.
        /// </summary>
        protected bool IsShowBondRiskNotice = false;//是否显示债券风险提示协议

        /// <summary>
        /// Called from OnEntrust only when NeedConfirmEntrust is on. Returning false cancels the
        /// submit before IsWaiting is set, so nothing is sent.
        /// </summary>
        protected abstract bool ConfirmEntrust();

        /// <summary>
        /// Set only after a successful signing in HandleRiskAgreemengSign. It keeps its value
        /// across later orders until another signing replaces it.
        /// </summary>
        protected string RiskSignNo { get; set; }//风险测评签署编号
        /// <summary>
        /// Read once, when the panel is constructed. GetIsShowBondRiskNotice only tests whether it
        /// is non-empty.
        /// </summary>
        protected string BondRiskNotice = SettingService.Read<string>("DefaultConfig/BondRiskNotice");//从默认配置读取风险提示文件地址

        public EntrustPanel()
        {
            // Starts as the default trade menu id. UpdateMenu overwrites it, and Entrust sends it
            // as PtEntrustSrc.
            this.TradeMenuId = int.Parse(Constant.MENU_TRADE);
            // The one-second timer delays the refresh of available quantity after entrust updates;
            // it is started only by matching messages.
            this.enableAmountUpdateTimer = new Timer(1000);
            this.enableAmountUpdateTimer.Elapsed += EnableAmountUpdateHandler;
        }
        /// <summary>
        /// The message texts are virtual so derived panels can reword them; the Check methods below
        /// show them.
        /// </summary>
        protected virtual string ERROR_STOCK_CODE => "请输入正确的证券代码！";
        protected virtual string ERROR_ENTRUST_PRICE => "请输入委托价格！";
        protected virtual string ERROR_ENTRUST_AMOUNT => "请输入委托数量！";
        protected virtual string OVER_LIMIT_ENTRUST_PRICE => "委托价格超过价格限制，请重新输入！";
        protected virtual string OVER_LIMIT_ENTRUST_AMOUNT => "委托数量超过数量限制，请重新输入！";
        /// <summary>
        /// Each of these settings is read from SettingService on every access rather than cached,
        /// so a changed setting applies at the next check.
        /// </summary>
        protected virtual bool NeedLimitPrice => SettingService.Read<bool>("SystemSetting/IsPriceLimit");
        /// <summary>
        /// Both limits are fractions of the previous close. CheckPriceLimit multiplies PreClose by
        /// one plus the buy value, or by one minus the sell value.
        /// </summary>
        protected virtual double LimitBuyPrice => SettingService.Read<double>("SystemSetting/PriceBuyLimit");
        protected virtual double LimitSellPrice => SettingService.Read<double>("SystemSetting/PriceSellLimit");
        protected virtual bool NeedLimitAmount => SettingService.Read<bool>("SystemSetting/IsAmountLimit");
        /// <summary>
        /// Compared directly with EntrustAmount in CheckAmountLimit. With NeedLimitAmount on and
        /// this set to 0, every positive amount is rejected.
        /// </summary>
        protected virtual int LimitAmount => SettingService.Read<int>("SystemSetting/AmountLimit");
        protected virtual bool NeedConfirmEntrust => SettingService.Read<bool>("SystemSetting/IsEntrustConfirm");
        protected virtual bool NeedNotifyEntrustSuccess => SettingService.Read<bool>("SystemSetting/IsEntrustSuccess");
        protected virtual bool NeedAddOptional => SettingService.Read<bool>("SystemSetting/IsAddOptionalStock");
        protected virtual string EntrustSuccessSoundFile => SettingService.Read<string>("SystemSetting/EntrustSuccessSound");
        protected virtual string EntrustFailedSoundFile => SettingService.Read<string>("SystemSetting/EntrustFailSound");
        protected virtual bool NeedClearInput => SettingService.Read<bool>("SystemSetting/IsClearStockInfo");
        protected virtual bool NeedClearCode => SettingService.Read<bool>("SystemSetting/IsClearStockCode");
        /// <summary>
        /// Comes from DefaultConfig rather than SystemSetting. It decides whether OnEntrust calls
        /// CheckUpDownPrice at all.
        /// </summary>
        protected virtual bool IsEnableUpDownPrice => SettingService.Read<bool>("DefaultConfig/IsEnableUpDownPrice");
        //是否自动填充委托数量
        protected virtual bool IsAutoFillEntrustAmount => SettingService.Read<bool>("SystemSetting/IsAutoFillEntrustAmount");
        /// <summary>
        /// The setter is empty; derived panels override this to use another user.
        /// </summary>
        protected virtual User CurrentUser { get => SecuUser; set { } }
        /// <summary>
        /// Focus target after a successful lookup, set at the end of OnQuoteCodeSelected.
        /// </summary>
        protected virtual FocusedElement CodeValidFocusedElement => FocusedElement.EntrustPrice;
        /// <summary>
        /// Used as the price whenever none is entered and for market-type orders.
        /// </summary>
        protected virtual double DefaultEntrustPrice => 1;
        /// <summary>
        /// While this is false, CheckAppropriate only resets AgreementId and returns true.
        /// </summary>
        protected virtual bool NeedCheckAppropriate => false;
        /// <summary>
        /// Looked up in the CorpRiskLevel dictionary to fill the mismatch warning in
        /// CheckAppropriate.
        /// </summary>
        protected virtual int CorpRiskLevel => 0;
        /// <summary>
        /// Skips only the non-fund appropriateness branch of CheckAppropriate; the fund agreement
        /// branch still runs.
        /// </summary>
        protected virtual bool IsProfFlag => false;

        /// <summary>
        /// Bindable state is stored through GetValue/SetValue keyed by the property expression.
        /// Setters that pass a third argument register a change callback with SetValue.
        /// </summary>
        public QuoteCode QuoteCode { get => GetValue(() => QuoteCode); set => SetValue(() => QuoteCode, value); }
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }
        public string StockType { get => GetValue(() => StockType); set => SetValue(() => StockType, value); }
        /// <summary>
        /// The change callback resets the default price and re-queries the available quantity. Most
        /// branches compare only against '1' (buy) and treat any other value as the sell side.
        /// </summary>
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value, OnEntrustBSChanged); }
        /// <summary>
        /// Derived from QuoteCode.MarketCode in OnQuoteCodeSelected. Its callback,
        /// OnExchangeTypeChanged, is empty in this base class.
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value, OnExchangeTypeChanged); }
        public char EntrustType { get => GetValue(() => EntrustType); set => SetValue(() => EntrustType, value); }

        public ObservableCollection<ConfigItem> EntrustProps { get => GetValue(() => EntrustProps); set => SetValue(() => EntrustProps, value); }
        /// <summary>
        /// The callback is skipped for a null or empty property, so clearing the selection does not
        /// reset the price.
        /// </summary>
        public string EntrustProp { get => GetValue(() => EntrustProp); set => SetValue(() => EntrustProp, value, () => { if (!string.IsNullOrEmpty(EntrustProp)) OnEntrustPropChanged(); }); }
        /// <summary>
        /// A new price re-queries the buyable quantity through OnEntrustPriceChanged.
        /// </summary>
        public double? EntrustPrice { get => GetValue(() => EntrustPrice); set => SetValue(() => EntrustPrice, value, OnEntrustPriceChanged); }
        public double EntrustPriceInterval { get => GetValue(() => EntrustPriceInterval); set => SetValue(() => EntrustPriceInterval, value); }
        public int PricePrecision { get => GetValue(() => PricePrecision); set => SetValue(() => PricePrecision, value); }

        /// <summary>
        /// Every amount change recomputes EntrustBalance through UpdateEntrustBalance.
        /// </summary>
        public int? EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value, OnEntrustAmountChanged); }
        public int EntrustAmountInterval { get => GetValue(() => EntrustAmountInterval); set => SetValue(() => EntrustAmountInterval, value); }
        public string EntrustAmountUnit { get => GetValue(() => EntrustAmountUnit); set => SetValue(() => EntrustAmountUnit, value); }

        public double? EntrustBalance { get => GetValue(() => EntrustBalance); set => SetValue(() => EntrustBalance, value, OnEntrustBalanceChanged); }
        public double EntrustBalanceInterval { get => GetValue(() => EntrustBalanceInterval); set => SetValue(() => EntrustBalanceInterval, value); }

        /// <summary>
        /// Null means the quantity is unknown. The buy query sets it to null before asking, so a
        /// failed or skipped query leaves it empty.
        /// </summary>
        public int? EnableAmount { get => GetValue(() => EnableAmount); set => SetValue(() => EnableAmount, value); }
        public bool IsWaiting { get => GetValue(() => IsWaiting); set => SetValue(() => IsWaiting, value); }
        public bool IsStarMarketBond { get => GetValue(() => IsStarMarketBond); set => SetValue(() => IsStarMarketBond, value); }//是否为存在星标的科创债票
        public SplitTypeEnum SplitType { get => GetValue(() => SplitType); set => SetValue(() => SplitType, value); }
        /// <summary>
        /// Set only in GetEntrustPropFilter, and only for market-entrust accounts. The default
        /// price, the price check and Entrust all read it.
        /// </summary>
        public bool IsRegistration { get => GetValue(() => IsRegistration); set => SetValue(() => IsRegistration, value); }

        /// <summary>
        /// Never set in this class. InitialValues reads it to decide whether a balance split type
        /// may stay.
        /// </summary>
        public bool IsEnableBalanceSplit { get => GetValue(() => IsEnableBalanceSplit); set => SetValue(() => IsEnableBalanceSplit, value); }
        /// <summary>
        /// Each read of these properties builds a new command instance. The async commands wrap
        /// OnQuoteCodeSelected and OnEntrust.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new AsyncCommand(OnQuoteCodeSelected);

        public ICommand StockCodeChangedCommand => new DelegateCommand(OnStockCodeChanged);
        public ICommand AdjustEntrustRatioCommand => new DelegateCommand<int>(OnAdjustEntrustRatio);
        public ICommand EntrustCommand => new AsyncCommand(OnEntrust);

        /// <summary>
        /// Resolves the chosen QuoteCode. It derives the exchange, broadcasts the code to the
        /// group, looks it up, applies the trade-right, suspension, notice and delisting checks and
        /// the risk letters, and only then fills the panel and moves focus. Any early return leaves
        /// InitialStockCodeInfo unrun.
        /// </summary>
        protected virtual async Task OnQuoteCodeSelected()
        {
            if (QuoteCode == null)
                return;
            // Assigning ExchangeType runs OnExchangeTypeChanged before the lookup starts, and
            // CheckStockCode reads the new value.
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            // The code is published before the lookup, so other panels in the group receive it
            // even if the lookup then fails.
            this.PublistQuoteCodeMessage(this.QuoteCode);
            // The lookup sends the current EntrustProp and StockAccount, so their values at
            // selection time shape the reply.
            var reply = await CheckStockCode(ExchangeType, QuoteCode.ProdCode);
            if (reply.HasError)
            {
                // Suspension notices (NoticeNo 1) come back flagged as errors but are still
                // treated as a usable lookup, and the user is asked about them below.
                if (reply.Response?.NoticeNo == 1)
                {
                    //停牌提示
                }
                else
                {
                    // Error 101015 also clears the price and amount before the error is shown.
                    if (reply.ErrorNo == 101015)
                    {
                        // ClearInput nulls the price and amount, which in turn runs their
                        // callbacks and recomputes the balance.
                        ClearInput();
                    }
                    MessageBox.Error(reply.ErrorInfo);
                    FocusedElement = FocusedElement.StockCode;
                    return;
                }
            }
            // From here the reply either has no error or carries suspension notice 1, and the code
            // below reads Response without a null check.
            var response = reply.Response;

            //场外交易卖出控制
            if (!TradeRightCheck(response))
                return;

            //停牌提示
            if (response.NoticeNo == 1 && MessageBox.Confirm("此标的已停牌，是否继续下单？") == MessageBoxResult.No)
            {
                // Declining the suspension prompt stops before InitialStockCodeInfo, so the new
                // lookup is not stored.
                FocusedElement = FocusedElement.StockCode;
                return;
            }
            else if (!string.IsNullOrEmpty(response.NoticeInfo) && response.NoticeNo != 1)
            {
                // This chain shows at most one of the notice text and the delisting warning, and
                // the notice text only when NoticeNo is not 1. After a Yes to the suspension
                // prompt the chain falls through to the delisting check.
                MessageBox.Warn(response.NoticeInfo);
            }
            else if (response.DelistFlag == '1')
            {
                // A delist date of 0 means no expected date is known, so the message leaves the
                // date out.
                MessageBox.Warn(response.DelistDate == 0 ? "该股票在退市整理期间，请注意退市风险，谨慎投资" : $"该股票在退市整理期间，预计退市日期为{response.DelistDate}，请注意退市风险，谨慎投资");
            }

            // Risk warning letters are skipped in XC mode.
            if (!UfxCallback.IsXCMode)
            {
                //风险警示书
                RiskStockNoticeCheck(response);
            }

            // The panel is filled only after every prompt and risk letter, so a long dialog delays
            // the default price and quantity.
            await InitialStockCodeInfo(response);
            this.FocusedElement = this.CodeValidFocusedElement;
        }

        /// <summary>
        /// Runs from the code text command. It starts no lookup itself; a new lookup comes only
        /// from QuoteCodeSelectedCommand or UpdateQuoteCode.
        /// </summary>
        protected virtual void OnStockCodeChanged()
        {
            if (!IsValidCode())
            {
                ClearInput();
                // ClearAuxiliary reads StockType and EntrustBS as they still are from the previous
                // lookup to decide whether to null EnableAmount.
                ClearAuxiliary();
            }
        }

        /// <summary>
        /// Publishes a sample notification chosen by factor: 1 gives a securities deal, 2 a futures
        /// deal, 3 an option deal, and any other value a plain text message.
        /// </summary>
        protected virtual void OnNotifySimulation(int factor)
        {
            NotifyMessage message = new NotifyMessage();
            if (factor == 1)
            {
                message.Message = new DealReturn() { StockCode = "600000", StockName = "示例科技", BusinessId = "111", BusinessTime = 1720000, BusinessAmount = 100, BusinessPrice = 100, EntrustBS = '1', EntrustProp = "0", RealType = '0', RealStatus = '8' };
                message.NotificationType = NotificationType.Secu;
            }
            else if (factor == 2)
            {
                message.Message = new FutuQryDealResponse() { ContractCode = "111", BusinessId = "111", BusinessTime = 1720000, BusinessPrice = 100, BusinessAmount = 100, EntrustBS = '1', FuturesDirection = '1'/*开多头平空头*/, EntrustStatus = '8' };
                message.NotificationType = NotificationType.Futu;
            }
            else if (factor == 3)
            {
                message.Message = new OptionQryDealResponse() { OptionCode = "111", BusinessId = "111", BusinessTime = 1720000, BusinessPrice = 100, BusinessAmount = 100, EntrustBS = '1', EntrustOC = '1'/*开仓平仓*/, CoveredFlag = '0'/*备兑*/, RealType = '0', RealStatus = '8' };
                message.NotificationType = NotificationType.Option;
            }
            else
            {
                // Here NotificationType is not set, so it keeps its default value.
                message.Message = "登录成功模拟";
            }
            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Publish(message);
        }

        /// <summary>
        /// The factor divides the available quantity. 1 takes all of it, larger factors take a
        /// floored share, and zero or negative factors change nothing.
        /// </summary>
        protected virtual void OnAdjustEntrustRatio(int factor)
        {
            if (factor == 1)
            {
                // The full quantity is used as is, without flooring to the amount step, and a null
                // EnableAmount gives 0.
                EntrustAmount = EnableAmount ?? 0;
            }
            else if (factor > 0)
            {
                // The integer division comes first, then the floor to the step. Example:
                // EnableAmount 1250, factor 3, step 100 gives 416, floored to 400. With a step of
                // zero or less the amount is left unchanged.
                if (EntrustAmountInterval > 0)
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
            }
        }

        /// <summary>
        /// Submit pipeline. Each check returns false to stop with nothing sent, and most of them
        /// show a message or move focus first. The signing and appropriateness steps can record
        /// signatures or journal entries on the server even when a later step then stops the order.
        /// </summary>
        protected virtual async Task OnEntrust()
        {
            // Must come first, because later checks such as CheckPriceLimit,
            // CheckRiskAgreementSign and CheckAppropriate read QuoteCode and InputConfirmResult
            // without null checks.
            if (!CheckInput())
                return;

            if (!CheckStarMarketConfirm())
                return;

            // Can open signing dialogs and call the signing APIs, which set RiskSignNo for this
            // order.
            if (!await CheckRiskAgreementSign())
                return;

            // The && short-circuits, so CheckUpDownPrice is not called while the setting is off.
            if (IsEnableUpDownPrice && !CheckUpDownPrice())
                return;

            // NeedLimitPrice and NeedLimitAmount re-read their settings at this point, so a change
            // applies to the next submit.
            if (NeedLimitPrice)
            {
                if (!CheckPriceLimit())
                    return;
            }

            if (NeedLimitAmount)
            {
                if (!CheckAmountLimit())
                    return;
            }

            // CheckEntrustRisk and ConfirmAutoSplit both return true in this base class; derived
            // panels replace them.
            if (!CheckEntrustRisk())
                return;

            if (!ConfirmAutoSplit())
                return;

            // Must run before Entrust, because it resets AgreementId and may fill it in for this
            // order.
            if (!await CheckAppropriate())
                return;

            if (NeedConfirmEntrust)
            {
                if (!ConfirmEntrust())
                    return;
            }

            // The IsWaiting flag guards against a second submit while an entrust call is pending;
            // it is set only after every check and dialog has passed.
            if (IsWaiting)
                return;
            IsWaiting = true;

            // The finally block below resets IsWaiting even when Entrust throws.
            try
            {
                // Entrust reads the bound price, amount, property and signing state as they are
                // now, after all the dialogs.
                var reply = await Entrust();
                // A failed reply plays the failure sound and shows the server text. The inputs are
                // kept so the user can correct them.
                if (reply.HasError)
                {
                    Utility.PlaySound(EntrustFailedSoundFile);
                    MessageBox.Error(reply.ErrorInfo);
                }
                else
                {
                    // Runs before the success sound and notice; the base version does nothing.
                    UpdateEntrustQueryInfo();

                    Utility.PlaySound(EntrustSuccessSoundFile);
                    if (NeedNotifyEntrustSuccess)
                    {
                        NotifyEntrustSuccess(reply);
                    }

                    // Only buys ('1') add the code to the optional list, and only when that
                    // setting is on.
                    if (EntrustBS == '1' && NeedAddOptional)
                    {
                        AddOptional();
                    }

                    // Clearing the code takes priority over clearing only price and amount when both
                    // settings are on.
                    if (NeedClearInput && NeedClearCode)
                    {
                        ClearCode();
                    }
                    else if (NeedClearInput)
                    {
                        ClearInput();
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// The base version always allows. When an override returns false, selection stops after
        /// the lookup without storing it, and any message or focus change is left to the override.
        /// </summary>
        protected virtual bool TradeRightCheck(InputConfirmResponse response)
        {
            return true;
        }

        /// <summary>
        /// The default price is set before the quantity query because the buy query reads
        /// EntrustPrice.
        /// </summary>
        protected virtual async void OnEntrustBSChanged()
        {
            SetDefaultEntrustPrice();
            await UpdateEnableAmount();
        }

        protected virtual void OnExchangeTypeChanged()
        {
        }

        /// <summary>
        /// Only the default price follows a property change. The amount step is not recomputed
        /// here, although UpdateEntrustAmountInterval uses the property.
        /// </summary>
        protected virtual void OnEntrustPropChanged()
        {
            SetDefaultEntrustPrice();
        }

        protected virtual async void OnEntrustPriceChanged()
        {
            // A price change re-queries the buyable amount only for non-bond buys, since that
            // amount depends on the price.
            if (StockType != "Z" && this.EntrustBS == '1') //非债券买入
                await UpdateEnableBuyAmount();
        }

        /// <summary>
        /// Keeps the balance in step with the amount. The argument passed here is not read by
        /// UpdateEntrustBalance.
        /// </summary>
        protected virtual void OnEntrustAmountChanged()
        {
            UpdateEntrustBalance(false);
        }

        protected virtual void OnEntrustBalanceChanged()
        {
        }

        /// <summary>
        /// The property list is built before InitialValues switches to buy. With no valid code yet,
        /// that switch sets no price and can at most clear EnableAmount.
        /// </summary>
        public override void OnOpened()
        {
            InitialOptions();
            InitialValues();
        }

        /// <summary>
        /// The new id becomes PtEntrustSrc on later orders.
        /// </summary>
        public override void UpdateMenu(int menuid)
        {
            this.TradeMenuId = menuid;
        }

        /// <summary>
        /// Market and position messages pass through FilterMessage from the base plugin. Config
        /// changes are subscribed without a filter.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Subscribe(HandleStockMarketMessage, FilterMessage);
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Subscribe(HandlePositionDoubleClickMessage, FilterMessage);

            RegisterSecuEntrustUpdateMessages();
            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(HandleConfigChangedMessage);
        }

        protected virtual void RegisterSecuEntrustUpdateMessages()
        {
            // A matching entrust update only starts the one-second timer when it is not already
            // running, so repeated messages for the same code collapse into one refresh.
            this.SubscribeMessage<SecuEntrustUpdateMessage>(msg =>
            {
                //某次查账户信息时，触发更新可用数量和可委托比例，定时器延时1s触发
                if (!this.enableAmountUpdateTimer.Enabled)
                {
                    // The update is compared with the typed StockCode, and ignored while no valid
                    // lookup is held.
                    if (this.IsValidCode() && msg.EntrustInfo.StockCode == this.StockCode)
                    {
                        this.enableAmountUpdateTimer.Start();
                    }
                }
            });
        }

        /// <summary>
        /// Returns whether the shortcut was consumed. Keys this switch does not know go to the base
        /// plugin first.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool handled = false;
            switch (shortcut.Key)
            {
                case "FocusCode":
                    this.FocusedElement = FocusedElement.StockCode;
                    handled = true;
                    break;
                case "PrevInput":
                    MoveFocusHelper.MovePrevFocus(shortcut.Source);
                    handled = true;
                    break;
                case "NextInput":
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                    handled = true;
                    break;
                case "Entrust":
                    // Runs the same submit pipeline as the button, including the IsWaiting guard.
                    await OnEntrust();
                    handled = true;
                    break;
                default:
                    handled = await base.HandleShortcut(shortcut);
                    break;
            }
            if (!handled)
            {
                // An Enter that neither this switch nor the base handled moves focus to the next
                // input, so Enter steps through the fields.
                if (shortcut.Value == "Enter")
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                    handled = true;
                }
            }
            return handled;
        }
        protected virtual bool IsValidCode()
        {
            // The code counts as valid only while the typed code still equals the looked-up
            // product and a lookup result is held; editing the code makes it invalid.
            return this.QuoteCode != null && this.StockCode == this.QuoteCode.ProdCode && this.InputConfirmResult != null;
        }

        protected virtual void InitialOptions()
        {
            InitialEntrustProps();
        }

        /// <summary>
        /// Builds the order-property list from the system dictionary, keeps the entries whose key
        /// appears in the filter string, and selects the first one. Example: the filter "0RU" keeps
        /// keys "0", "R" and "U".
        /// </summary>
        protected virtual void InitialEntrustProps()
        {
            // The filter depends on StockType, ExchangeType and the user, so the list must be
            // rebuilt after each lookup, as InitialStockCodeInfo does.
            var filter = GetEntrustPropFilter();
            var props = Global.SystemConfig["Dictionary"]["EntrustProp"].Items
                .Where(i => filter.Contains(i.Key))
                .Select(c => new ConfigItem { Key = c.Key, Name = c.Name }).ToList();
            var tempProps = new List<ConfigItem>();
            foreach (var prop in props)
            {
                // Key "0" is always shown with the limit-order name regardless of the dictionary
                // text.
                if (prop.Key == "0")
                    prop.Name = "限价";
                tempProps.Add(prop);
            }
            // Replaces the whole collection rather than editing it, and the bound list follows the
            // new instance.
            this.EntrustProps = tempProps.GoObservableCollection();
            // Selects the first property, so the filter must leave at least one; an empty list
            // throws.
            EntrustProp = EntrustProps[0].Key;
        }

        /// <summary>
        /// Gives defaults before any code is chosen: amount step, unit and price step for stock
        /// type "0" on exchange "1", and the balance step for type "Z". Each lookup replaces them.
        /// </summary>
        protected virtual void InitialValues()
        {
            //默认买入
            this.EntrustBS = '1';
            // Assigning EntrustBS above runs OnEntrustBSChanged before these steps are set.
            this.EntrustAmountInterval = TradeHelper.GetAmountStep("0", "1", CurrentUser.NodeType);
            this.EntrustAmountUnit = TradeHelper.GetAmountUnit("0", "1", CurrentUser.NodeType);
            this.EntrustPriceInterval = TradeHelper.GetPriceStep("0", "1", CurrentUser.NodeType);
            this.EntrustBalanceInterval = TradeHelper.GetBalanceStep("Z", "1", CurrentUser.NodeType);
            // The setting is stored as an int and cast directly to SplitTypeEnum.
            var splitTypeConf = (SplitTypeEnum)SettingService.Read<int>("SystemSetting/DefaultSplitType");
            // IsEnableBalanceSplit is read now, so a derived panel must set it before OnOpened if
            // a balance split type is to stay.
            if (TradeHelper.IsBalanceSplit(splitTypeConf))
            {
                //模拟盘或者不是担保债券自动拆单账户
                if (RunMode.Simulative == Global.RunMode || !IsEnableBalanceSplit)
                {
                    splitTypeConf = SplitTypeEnum.NoSplit;
                }
            }
            this.SplitType = splitTypeConf;
        }

        /// <summary>
        /// Applies a successful lookup. The result is stored first so that IsValidCode is true for
        /// the price and quantity steps that follow.
        /// </summary>
        protected virtual async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;
            // Both flags are computed from this lookup and replace any values from the previous
            // code.
            IsStarMarketBond = GetStarMarketBondType(inputConfirm);
            this.NoticeNo = inputConfirm.NoticeNo;
            this.NoticeInfo = inputConfirm.NoticeInfo;
            IsShowBondRiskNotice = GetIsShowBondRiskNotice(inputConfirm);
            // Steps, unit and precision are refreshed before the default price so the price uses
            // the new security's settings.
            this.SetEntrustBS();
            UpdateEntrustPriceInterval();
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            UpdatePricePrecision();
            SetDefaultEntrustPrice();
            // The property list is rebuilt on the UI dispatcher because the method may be reached
            // from the timer thread through the quote lock path.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                InitialEntrustProps();
                // SetEntrustProp replaces the first-item default with a property chosen by stock
                // type, and the property callback then resets the default price.
                SetEntrustProp();
            });
            // The default amount is set only after the available quantity is refreshed, because
            // the ratio mode and the company adjustment both read EnableAmount.
            await UpdateEnableAmount();
            // The default amount uses the refreshed EnableAmount and the new amount step.
            SetDefaultEntrustAmount();
        }

        /// <summary>
        /// Timer path. It re-runs the lookup for the current QuoteCode and refreshes the available
        /// quantity. Unlike OnQuoteCodeSelected, it shows no messages and does not refill the name,
        /// steps or price.
        /// </summary>
        protected virtual async Task UpdateInputConfirmResult()
        {
            try
            {
                if (!string.IsNullOrEmpty(ExchangeType) && this.QuoteCode != null)
                {
                    var reply = await CheckStockCode(ExchangeType, QuoteCode.ProdCode);
                    if (reply.HasError)
                    {
                        // A failed re-lookup clears the typed code, which makes IsValidCode false
                        // until a new selection is made.
                        ClearCode();
                        return;
                    }
                    this.InputConfirmResult = reply.Response;
                    await UpdateEnableAmount();
                }
                else
                {
                    // With no exchange or code the quantity cannot be known, so it is cleared.
                    EnableAmount = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or the quantity query leaves the quantity unknown; the
                // error is logged, not shown.
                this.EnableAmount = null;
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Chooses the default property for the new stock type: "4" for "Z", "1" for "3", "3" for
        /// "7", a node-dependent value for "z", and "0" otherwise.
        /// </summary>
        protected virtual void SetEntrustProp()
        {
            if (StockType == "Z") //债券
            {
                EntrustProp = "4";
            }
            else if (StockType == "3")//ETF申购
            {
                EntrustProp = "1";
            }
            else if (StockType == "7")//ETF赎回
            {
                EntrustProp = "3";
            }
            else if (StockType == "z")
            {
                // For type "z", the listed securities node types get "0" and every other node type
                // gets "d". This uses SecuUser's node type, not CurrentUser's.
                EntrustProp = SecuUser.NodeType == NodeType.A_Secu_Control_Z || SecuUser.NodeType == NodeType.A_Secu_Credit || SecuUser.NodeType == NodeType.A_Secu_Branch || SecuUser.NodeType == NodeType.A_Secu_ZT || SecuUser.NodeType == NodeType.A_Secu_Spot ? "0" : "d";
            }
            else
            {
                EntrustProp = "0";
            }
        }

        /// <summary>
        /// The Handicap setting is one shared value when IsTradeRelation is on, and separate buy
        /// and sell values otherwise.
        /// </summary>
        protected virtual void SetDefaultEntrustPrice()
        {
            Handicap defaultPrice;
            if (SettingService.Read<bool>("SystemSetting/IsTradeRelation"))
                defaultPrice = SettingService.Read<Handicap>("SystemSetting/DefaultPrice");
            else
                defaultPrice = EntrustBS == '1' ? SettingService.Read<Handicap>("SystemSetting/DefaultBuyPrice") : SettingService.Read<Handicap>("SystemSetting/DefaultSellPrice");

            // Handicap.FixedPrice, an invalid code or a missing snapshot all leave EntrustPrice as
            // it is.
            if (defaultPrice != Handicap.FixedPrice && IsValidCode())
            {
                var snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
                if (snapshot != null)
                {
                    // For market-type properties on types "e"/"g", or registration on exchange
                    // "1", the default price is the up limit when buying and the down limit when
                    // selling, which serves as a protective limit.
                    if (!string.IsNullOrEmpty(EntrustProp) && "QRSTUV".Contains(EntrustProp) && ((StockType == "e" || StockType == "g") || (IsRegistration && ExchangeType == "1")))
                    {
                        // The snapshot limits are cast to double. Assigning EntrustPrice then runs
                        // the buy-quantity query through its callback.
                        EntrustPrice = EntrustBS == '1' ? (double)snapshot.UpPrice : (double)snapshot.DownPrice;
                    }
                    else
                    {
                        var val = QuoteHelper.GetHandicapPrice(snapshot, defaultPrice);
                        // A handicap price of zero, for example an empty order-book level, falls
                        // back to the previous close.
                        EntrustPrice = val.DoubleEquals(0) == true ? (double)snapshot.PreClose : val;
                    }
                }
            }
        }

        /// <summary>
        /// Works out the default amount in one of three modes read from settings: type 1 is a fixed
        /// amount, type 2 a share of the available quantity, and any other value a fixed amount of
        /// money. The keys follow IsTradeRelation and the direction, as in SetDefaultEntrustPrice.
        /// </summary>
        protected virtual void SetDefaultEntrustAmount()
        {
            int amount = 0;
            bool isTradeRelation = SettingService.Read<bool>("SystemSetting/IsTradeRelation");
            int defaultAmountType = SettingService.Read<int>(isTradeRelation ? "SystemSetting/DefaultAmountType" : (EntrustBS == '1' ? "SystemSetting/DefaultBuyAmountType" : "SystemSetting/DefaultSellAmountType"));
            if (defaultAmountType == 1)
            {
                amount = SettingService.Read<int>(isTradeRelation ? "SystemSetting/DefaultFixedAmount" : (EntrustBS == '1' ? "SystemSetting/DefaultBuyFixedAmount" : "SystemSetting/DefaultSellFixedAmount"));
            }
            else if (defaultAmountType == 2)
            {
                var defaultRatio = SettingService.Read<double>(isTradeRelation ? "SystemSetting/DefaultPositionRatio" : (EntrustBS == '1' ? "SystemSetting/DefaultBuyPositionRatio" : "SystemSetting/DefaultSellPositionRatio"));
                // The ratio mode takes a share of the available quantity and truncates it.
                // Example: 0.5 of 1234 gives 617, which is then floored by the step.
                amount = (int)((EnableAmount ?? 0) * defaultRatio);
            }
            else
            {
                var money = SettingService.Read<double>(isTradeRelation ? "SystemSetting/DefaultFixedMoney" : (EntrustBS == '1' ? "SystemSetting/DefaultBuyFixedMoney" : "SystemSetting/DefaultSellFixedMoney"));
                // The fixed-money default divides the money by the price; with no price the whole
                // expression is null and the amount becomes 0. Example: money 10000 at price 12.5
                // gives 800.
                amount = (int)(money / EntrustPrice ?? 0);
            }
            // A result of 0 skips both the minimum and the step, so the company rule receives 0.
            if (amount != 0)
            {
                // The minimum depends on type, exchange, node, property and direction.
                var min = TradeHelper.GetAmountMin(StockType, ExchangeType, CurrentUser.NodeType, EntrustProp, EntrustBS);
                // A nonzero default below the minimum is raised to the minimum; otherwise it is
                // floored to the amount step. Example: 835 with step 100 gives 800.
                amount = amount < min ? min : Utility.Round(amount, EntrustAmountInterval, RoundType.Floor);
            }
            // The company rule decides the final amount from the available quantity and the
            // computed default. Assigning it also recomputes the balance.
            EntrustAmount = CompanyService.Instance.GetCompany(SecuUser).SetDefaultEntrustAmount(EnableAmount, amount);
        }

        /// <summary>
        /// In this class it runs only from InitialStockCodeInfo, so the step reflects EntrustProp
        /// and EntrustBS as they were at that point.
        /// </summary>
        protected virtual void UpdateEntrustAmountInterval()
        {
            this.EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, CurrentUser.NodeType, EntrustProp, EntrustBS);
            //债券时，根据委托数量步长设置委托金额步长(为了校验委托金额)
            if (StockType == "Z")
            {
                // Only "Z" types refresh the balance step here; other types keep the step set in
                // InitialValues.
                this.EntrustBalanceInterval = TradeHelper.GetBalanceStep(StockType, ExchangeType, CurrentUser.NodeType);
            }
        }

        protected virtual void UpdateEntrustAmountUnit()
        {
            EntrustAmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, CurrentUser.NodeType);
        }

        protected virtual void UpdateEntrustPriceInterval()
        {
            // The price step also feeds UpdatePricePrecision when the snapshot has no market info.
            EntrustPriceInterval = TradeHelper.GetPriceStep(StockType, ExchangeType, CurrentUser.NodeType);
        }

        protected virtual async Task UpdateEnableAmount()
        {
            if (StockType == "Z") //债券
            {
                // Bonds pick the buy or sell query from the company rule, not directly from
                // EntrustBS.
                if (CompanyService.Instance.GetCompany(SecuUser).GetReverseAmountQueryBs(EntrustBS) == '1')
                    await UpdateEnableBuyAmount();
                else
                    await UpdateEnableSellAmount();
            }
            else
            {
                // Non-bond types follow EntrustBS directly: '1' queries the buy quantity and
                // anything else the sell quantity.
                if (this.EntrustBS == '1')  //买入
                    await UpdateEnableBuyAmount();
                else
                    await UpdateEnableSellAmount();
            }
        }

        protected virtual async Task UpdateEnableBuyAmount()
        {
            // Cleared first, so the quantity reads as unknown while the query runs and stays
            // unknown if the query fails or is skipped.
            EnableAmount = null;
            // Non-bond buys need a positive price before querying; bonds query even without a
            // price, using DefaultEntrustPrice.
            if (IsValidCode() && (EntrustPrice.GetValueOrDefault() > 0 || StockType == "Z"))
            {
                // The query always asks as a buy ('1'), even when UpdateEnableAmount chose this
                // path for a bond through the company rule.
                var reply = await EnableBuyQuery(ExchangeType, StockCode, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, '1');
                if (!reply.HasError)
                {
                    EnableAmount = reply.Response.EnableBuyAmount;
                }
            }
        }

        /// <summary>
        /// If the code is not valid, EnableAmount keeps its previous value. ClearAuxiliary is what
        /// clears it for sells.
        /// </summary>
        protected virtual async Task UpdateEnableSellAmount()
        {
            if (IsValidCode())
            {
                // The current stock account is written into the shared lookup result before it is
                // passed to the sell-amount query.
                InputConfirmResult.StockAccount = StockAccount;
                // The company rule does the sell query, with DefaultEntrustPrice standing in for a
                // missing price.
                EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(InputConfirmResult, EntrustPrice ?? DefaultEntrustPrice, EntrustProp);
            }
        }

        protected virtual void UpdateEntrustBalance(bool IsRatio = false)
        {
            // dEntrustAmount is reused below: first as the amount implied by the balance, then as
            // the rebuilt balance.
            int? iEntrustAmount;
            double? dEntrustAmount;

            if (StockType == "Z") //债券
            {
                // For bonds the balance and amount are linked through 1000 per amount step.
                // Example: balance 5000 with step 10 gives an amount of 50.
                dEntrustAmount = EntrustBalance / 1000.0;
                // The cast to int? truncates the fraction, and a null balance gives a null amount.
                iEntrustAmount = (int?)(dEntrustAmount * EntrustAmountInterval);
                if (iEntrustAmount != EntrustAmount)
                {
                    // The balance is rebuilt from the amount only when the two disagree, then
                    // floored to the balance step; a cleared amount leaves the balance unchanged.
                    dEntrustAmount = EntrustAmount == null ? null : (iEntrustAmount == EntrustAmount ? EntrustBalance : EntrustAmount.Value * 1000.0 / EntrustAmountInterval);
                    if (dEntrustAmount != null)
                        EntrustBalance = Math.Floor((double)dEntrustAmount / EntrustBalanceInterval) * EntrustBalanceInterval;
                }
            }
            else
            {
                // The unit step converts amount units into the multiplier used for the balance.
                var unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                // For non-bonds the balance is amount × unit step × price. Example: 200 × 1 × 10.5
                // gives 2100; a null amount or price leaves it null.
                dEntrustAmount = EntrustAmount * unitStep;
                EntrustBalance = dEntrustAmount * EntrustPrice;
            }
        }

        /// <summary>
        /// Prefers the precision from the snapshot's market info, and otherwise derives it from the
        /// price step. Without a QuoteCode the current precision is kept.
        /// </summary>
        protected virtual void UpdatePricePrecision()
        {
            if (QuoteCode == null)
            {
                return;
            }

            var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (snapshot?.MarketInfo != null)
            {
                this.PricePrecision = snapshot.MarketInfo.PricePrecision;
                return;
            }
            this.PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so only the first failing check shows its message and
        /// sets focus.
        /// </summary>
        protected virtual bool CheckInput()
        {
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount();
        }

        protected virtual bool CheckStockCode()
        {
            if (!IsValidCode())
            {
                MessageBox.Info(ERROR_STOCK_CODE);
                FocusedElement = FocusedElement.StockCode;
                return false;
            }
            return true;
        }

        protected virtual bool CheckEntrustPrice()
        {
            // For market-type properties the price check is skipped unless the stock type is "e",
            // "g" or "z", or a registration protective limit applies; those cases fall through to
            // the ordinary non-zero price check below.
            if ("QRSTUV".Contains(EntrustProp))
            {
                // The registration limit uses "QRSU", so properties "T" and "V" never count as a
                // registration limit, even though they are market-type.
                var isRegistrationLimit = true == IsRegistration && "QRSU".Contains(EntrustProp) && ExchangeType == "1";
                //市价类委托无需校验委托价格
                if (this.StockType != "e" && this.StockType != "g" && this.StockType != "z" && !isRegistrationLimit)
                    return true;

                if (isRegistrationLimit)
                {
                    // A protective limit price of 10000 or more, or of zero or less, is only
                    // questioned when the snapshot has a nonzero up or down limit to compare
                    // against.
                    if ((EntrustPrice >= 10000 || EntrustPrice <= 00)
                        && null != QuoteCode)
                    {
                        var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
                        if (snapshot != null && ((snapshot.UpPrice > 0) || (snapshot.DownPrice > 0)))
                        {
                            if (MessageBox.Confirm("保护限价超过上/下限价，是否继续委托？") == MessageBoxResult.Yes)
                            {
                                return true;
                            }
                            FocusedElement = FocusedElement.EntrustPrice;
                            return false;
                        }
                    }
                }
            }

            // Reached by all non-market properties, and by market-type orders that did not return
            // above. Null or zero is rejected.
            if (!EntrustPrice.HasValue || EntrustPrice.Value.DoubleEquals(0))
            {
                MessageBox.Info(ERROR_ENTRUST_PRICE);
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            return true;
        }

        protected virtual bool CheckEntrustAmount()
        {
            // Only null and zero are rejected here; the sign and the step are not checked.
            if (!EntrustAmount.HasValue || EntrustAmount == 0)
            {
                MessageBox.Info(ERROR_ENTRUST_AMOUNT);
                FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }
            return true;
        }

        protected virtual bool CheckPriceLimit()
        {
            // QuoteCode is known to be non-null because CheckInput has already passed.
            var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            // A missing snapshot or a previous close of zero cannot give a limit, so the user
            // chooses whether to skip the check.
            if (snapshot == null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("获取昨收盘价失败，是否跳过价格限制，继续委托？") == MessageBoxResult.Yes)
                    return true;

                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }

            var isOverLimit = false;
            if (EntrustBS == '1')
            {
                // The buy cap is the previous close × (1 + limit). Example: 10 × 1.1 gives 11; a
                // higher price is rejected.
                var limitPrice = (double)snapshot.PreClose * (1 + LimitBuyPrice);
                // A null price, possible for market-type orders that skipped the price check,
                // compares false and passes the limit.
                if (EntrustPrice > limitPrice)
                    isOverLimit = true;
            }
            else
            {
                // The sell floor is the previous close × (1 − limit). Example: 10 × 0.9 gives 9.
                var limitPrice = (double)snapshot.PreClose * (1 - LimitSellPrice);
                if (EntrustPrice < limitPrice)
                    isOverLimit = true;
            }

            if (isOverLimit)
            {
                MessageBox.Error(OVER_LIMIT_ENTRUST_PRICE);
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }

            return true;
        }

        protected virtual bool CheckAmountLimit()
        {
            // A null amount compares false and passes. Example: limit 10000 rejects an amount of
            // 10001.
            if (EntrustAmount > LimitAmount)
            {
                MessageBox.Error(OVER_LIMIT_ENTRUST_AMOUNT);
                FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }

            return true;
        }

        protected virtual bool CheckEntrustRisk()
        {
            return true;
        }

        protected virtual async Task<bool> CheckRiskAgreementSign()
        {
            // Gated by a system config item rather than SettingService. A missing item, or a value
            // that does not cast to true, skips all signing.
            var signConfig = Global.SystemConfig.GetItem("DefaultConfig/IsEnableRiskAgreementSign");
            if (signConfig == null || !signConfig.Value.CastTo<bool>(false))
                return true;
            bool canContinue = true;
            var inputConfirm = InputConfirmResult;
            //风险揭示书签署
            if (inputConfirm.RiskSignFlag == '1')
            {
                canContinue = await RiskAgreemengSign(inputConfirm);
                if (!canContinue)
                    return false;
            }
            // The risk letter is signed before the fund summary; either one failing stops the
            // submit.
            if (inputConfirm.FundSignFlag == '1')
            {
                canContinue = await FundAgreemengSign(inputConfirm);
                if (!canContinue)
                    return false;
            }
            return canContinue;
        }

        protected virtual bool ConfirmAutoSplit()
        {
            return true;
        }

        protected virtual async Task<bool> CheckAppropriate()
        {
            // AgreementId is reset on every submit so an old agreement is never sent with a
            // different order.
            AgreementId = string.Empty;

            // Runs after AgreementId is reset, so a disabled check still sends an empty agreement
            // id.
            if (!NeedCheckAppropriate)
                return true;

            var inputConfirm = InputConfirmResult;
            //场内基金进行场内电子协议检查
            if (("16AJKLMNTijklr").Contains(inputConfirm.StockType))
            {
                if (!SettingService.Read<bool>("DefaultConfig/EnableFundApproprateCheck"))
                    return true;

                // Contract flag 0, '0' or '1' needs no agreement.
                if ((inputConfirm.ConstractFlag == 0) ||
                    (inputConfirm.ConstractFlag == '0') ||
                    (inputConfirm.ConstractFlag == '1'))
                    return true;

                if (inputConfirm.ConstractctrlStr == null)
                    return true;

                // The control string decides whether this code needs an agreement at all. Strings
                // that fail the check are allowed without one.
                if (!CheckFundConstractctrlStr(inputConfirm.ConstractctrlStr))
                    return true;

                //协议模板查询
                var modelReply = await QryExteilgOfAgreementModel(inputConfirm.ExchangeType, inputConfirm.StockCode);
                if (modelReply.HasError)
                {
                    MessageBox.Error($"场内电子协议模板查询失败：{modelReply.ErrorInfo}");
                    return false;
                }
                if (modelReply.Result.Count == 0)
                {
                    MessageBox.Error("场内电子协议模板查询失败：无场内电子协议模板信息！");
                    return false;
                }
                // Only the first template is used for both the signing query and the signing.
                var model = modelReply.Result[0];
                //签署情况查询
                var agreementReply = await QryExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                if (agreementReply.HasError)
                {
                    MessageBox.Error($"场内电子协议查询失败：{agreementReply.ErrorInfo}");
                    return false;
                }
                // An existing signed agreement is reused without showing the dialog.
                if (agreementReply.Result.Count > 0)
                {
                    AgreementId = agreementReply.Result[0].AgreementId;
                    return true;
                }
                // The dialog shows the template's home page; only a true result goes on to
                // signing.
                var plugIn = IoC.Get<IPlugin>("UrlNoticeViewModel");
                var urlNoticeParam = new UrlNoticeParam
                {
                    Title = "风险警示书",
                    UrlNoticeInfos = new List<UrlNoticeInfo>
                    {
                        new UrlNoticeInfo
                        {
                            Url = model.HomePageUrl,
                        }
                    },
                    PreNotice = "您需要仔细阅读并签署以下风险警示书后，才能继续进行委托。",
                    PostNotice = "我已充分阅读上述风险警示书，同意签署并继续委托！"
                };
                plugIn.UpdateParam(urlNoticeParam);
                // A false or null dialog result both stop the submit without any message.
                if (!(base.WindowManager.ShowDialog(plugIn, null, true, false) == true))
                    return false;

                //签署协议
                var signReply = await SignExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                if (signReply.HasError)
                {
                    MessageBox.Error($"场内电子协议签署失败：{signReply.ErrorInfo}");
                    return false;
                }

                //签署后重新查询协议
                agreementReply = await QryExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                if (agreementReply.HasError)
                {
                    MessageBox.Error($"场内电子协议查询失败：{agreementReply.ErrorInfo}");
                    return false;
                }
                if (agreementReply.Result.Count <= 0)
                {
                    MessageBox.Error($"场内电子协议查询失败！");
                    return false;
                }
                AgreementId = agreementReply.Result[0].AgreementId;
            }
            else
            {
                //专业投资者不做适当性检查
                if (IsProfFlag)
                    return true;
                if (!SettingService.Read<bool>("DefaultConfig/EnableApproprateCheck"))
                    return true;
                // EnableFlag '0' and NeedVideoFlag '1' both block outright, with no option to
                // continue.
                if (inputConfirm.EnableFlag == '0')
                {
                    MessageBox.Info("您的风险水平不允许对此代码进行委托！");
                    return false;
                }
                if (inputConfirm.NeedVideoFlag == '1')
                {
                    MessageBox.Info("您需要完成双录才可对此代码进行委托！");
                    return false;
                }
                // A mismatch on risk, investment kind or term flags asks for confirmation using
                // Config/Risk.txt, falling back to built-in text when the file is empty.
                if (inputConfirm.EligRiskFlag == '0' || inputConfirm.EligInvestkindFlag == '0' || inputConfirm.EligTermFlag == '0')
                {
                    var sb = new StringBuilder();
                    try
                    {
                        // The file is read from a relative path with the system default encoding.
                        // A missing or unreadable file logs the error, shows it and stops the
                        // submit.
                        using (StreamReader sr = new StreamReader("Config/Risk.txt", Encoding.Default))
                        {
                            //从文件读取并显示行，直到文件的末尾 
                            String line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                sb.AppendLine(line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        MessageBox.Error($"获取风险揭示书失败，{ex.Message}");
                        return false;
                    }
                    var tip = sb.ToString();
                    if (string.IsNullOrEmpty(tip))
                        tip = $"您的风险评级结果为[CorpRiskLevel]，与此代码的风险类型不匹配！";
                    // The [CorpRiskLevel] placeholder is replaced by the dictionary name of the
                    // level, or "--" when that level is not found.
                    var corpRiskLevelName = Global.SystemConfig["Dictionary"]["CorpRiskLevel"].Items.FirstOrDefault(i => i.Key == CorpRiskLevel.ToString())?.Name;
                    // Only an explicit Yes continues; any other answer stops the submit.
                    if (MessageBox.Confirm($"{tip.Replace("[CorpRiskLevel]", corpRiskLevelName ?? "--")}\r\n\r\n是否继续买入？", "不适当性警示") != MessageBoxResult.Yes)
                        return false;

                    //记录适当性流水及告知信息
                    await Task.Run(async () =>
                    {
                        var replay = await this.SecutradeJour(inputConfirm);
                        if (!replay.HasError)
                        {
                            await this.ImformationRecord(replay.Response.InstrBatchNo);
                        }
                    });
                }
            }
            return true;
        }

        protected virtual bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            // Strings shorter than three characters, or without '1' at index 2, skip the
            // agreement.
            if (constractctrlStr.Length < 3)
                return false;
            // Example: "110" fails because index 2 is '0', while "0010" passes.
            return constractctrlStr[2] == '1';
        }

        protected virtual void AddOptional()
        {
            // Other modules receive the current QuoteCode with an add event through the shared
            // event aggregator.
            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage
            {
                QuoteCode = QuoteCode,
                EventType = EventType.Add
            });
        }

        protected virtual void NotifyEntrustSuccess(Reply reply)
        {
            // Expects the reply from Entrust to be a Reply<EntrustResponse>. For any other reply
            // type the as-cast gives null.
            var response = (reply as Reply<EntrustResponse>).Response;
            MessageBox.Success($"委托成功！委托编号：{GetEntrustNoView(response.EntrustNo)}");
        }

        protected virtual void ClearInput()
        {
            // Nulling the price runs its callback, which for non-bond buys clears EnableAmount;
            // nulling the amount recomputes the balance.
            this.EntrustPrice = null;
            this.EntrustAmount = null;
        }

        protected virtual void ClearAuxiliary()
        {
            // Dropping the lookup makes IsValidCode false, so later queries and default prices do
            // nothing until a new selection.
            this.InputConfirmResult = null;
            if (StockType == "Z") //债券
            {
                EnableAmount = null;
            }
            else
            {
                // Outside bonds only the sell quantity is cleared here; the buy quantity is
                // cleared elsewhere, when the buy query starts.
                if (this.EntrustBS == '2')  //卖出
                    EnableAmount = null;
            }
        }

        protected virtual void ClearCode()
        {
            // Clearing the code makes IsValidCode false, and the quote code is republished to the
            // group.
            this.StockCode = null;
            // QuoteCode itself is kept, so the same code is published again to the group.
            this.PublistQuoteCodeMessage(this.QuoteCode);
        }

        protected virtual void HandleStockMarketMessage(StockMarketMessage message)
        {
            // Price and amount events only fill the inputs. Code events switch the security and
            // may also set direction, price and amount.
            if (message.EventType == StockMarketEventType.Price)
            {
                EntrustPrice = message.Price;
                FocusedElement = FocusedElement.EntrustPrice;
            }
            else if (message.EventType == StockMarketEventType.Amount)
            {
                EntrustPrice = message.Price;
                if (IsAutoFillEntrustAmount)
                {
                    // Amounts from market messages are filled only when auto-fill is enabled; the
                    // price is always taken.
                    EntrustAmount = message.Amount;
                    FocusedElement = FocusedElement.EntrustAmount;
                }
            }
            else if (message.EventType == StockMarketEventType.Code)
            {
                // The direction is set before the code so that the lookup and the default price
                // use the new direction.
                if (message.EntrustBS.HasValue)
                {
                    EntrustBS = message.EntrustBS.Value;
                }
                // UpdateQuoteCode blocks until the lookup has finished, so the price and amount
                // set next replace the defaults it chose.
                this.UpdateQuoteCode(message.QuoteCode);
                if (message.Price.HasValue)
                {
                    EntrustPrice = message.Price.Value;
                }
                if (message.Amount.HasValue)
                {
                    // Amounts from query messages are floored to the amount step.
                    EntrustAmount = Utility.Round(message.Amount.Value, EntrustAmountInterval, RoundType.Floor);
                }
            }
        }

        protected virtual void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            if (message.EntrustBS.HasValue)
            {
                EntrustBS = message.EntrustBS.Value;
            }
            // Same order as code events: direction first, then the blocking code switch.
            this.UpdateQuoteCode(message.QuoteCode);
        }

        protected virtual void UpdateEntrustQueryInfo()
        {
            // The delay task is created but not awaited, so this base version does nothing;
            // derived panels override it.
            Task.Delay(1);
        }

        protected void PublistQuoteCodeMessage(QuoteCode code)
        {
            // GroupId tags the message so that panels in the same group can pick it up.
            H5QuoteCodeMessage msg = new H5QuoteCodeMessage
            {
                QuoteCode = code,
                GroupId = this.GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msg);
        }

        protected void UpdateQuoteCode(QuoteCode code)
        {
            try
            {
                System.Threading.Monitor.Enter(QuoteCodeLocker);
                // QuoteCode is assigned before StockCode so that IsValidCode compares the new
                // pair. A null code throws here and is logged in the catch below.
                this.QuoteCode = code;
                this.StockCode = code.ProdCode;
                // Blocks on the async selection while holding QuoteCodeLocker so two incoming
                // quote messages cannot interleave the code assignment and the lookup that follows
                // it.
                OnQuoteCodeSelected().Wait();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                System.Threading.Monitor.Exit(QuoteCodeLocker);
            }
        }

        /// <summary>
        /// Returns a string of allowed single-character property keys for InitialEntrustProps.
        /// Non-market accounts get only "0"; the branches below are tried in order and the first
        /// match wins.
        /// </summary>
        protected virtual string GetEntrustPropFilter()
        {
            var filter = string.Empty;
            // Reads StockType and ExchangeType, which are still empty when the panel first opens.
            if (!TradeHelper.GetIsMarketEntrust(StockType, ExchangeType, CurrentUser.NodeType))
                filter = "0";
            else
            {
                // Market-entrust accounts read the registration right here, which also updates
                // IsRegistration for later price checks.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "1");
                // This registration-based filter applies only when none of the more specific
                // branches below match.
                filter = IsRegistration ? "0QSRU" : "0RU";
                if (StockType == "Z") //债券
                {
                    filter = "4";
                }
                else if (StockType == "3")//ETF申购
                {
                    filter = "1";
                }
                else if (StockType == "7")//ETF赎回
                {
                    filter = "3";
                }
                else if (ExchangeType == "2")//上海
                {
                    // Example: a non-bond, non-ETF code on exchange "2" allows "0", "Q", "S", "T",
                    // "U" and "V".
                    filter = "0QSTUV";
                }
                else if (ExchangeType == "9" && InputConfirmResult.StbtransType == "B")
                {
                    // Reading InputConfirmResult here relies on InitialStockCodeInfo storing the
                    // lookup before it rebuilds the list.
                    filter = "dQSRU";
                }
                else if (ExchangeType == "9" && (SecuUser.NodeType == NodeType.A_Secu_Branch || SecuUser.NodeType == NodeType.A_Secu_Spot || SecuUser.NodeType == NodeType.A_Secu_Credit || SecuUser.NodeType == NodeType.A_Secu_ZT || SecuUser.NodeType == NodeType.A_Secu_Control_Z))
                {
                    filter = "0QSRU";
                }
                else if (ExchangeType == "9" && (SecuUser.NodeType == NodeType.A_Secu_Specia_Secu || SecuUser.NodeType == NodeType.A_Secu_Credit_specia))
                {
                    filter = "dQSRU";
                }
                else if (ExchangeType == "9")
                {
                    filter = "d";
                }
                else if (StockType == "e" || StockType == "g")
                {
                    filter = "0QSRU";
                }
            }
            return filter;
        }

        /// <summary>
        /// Hook called during InitialStockCodeInfo before the steps are refreshed; derived panels
        /// can set a direction from the new lookup.
        /// </summary>
        protected virtual void SetEntrustBS()
        {

        }

        /// <summary>
        /// The base version always passes. It is only called when IsEnableUpDownPrice is on.
        /// </summary>
        protected virtual bool CheckUpDownPrice()
        {
            return true;
        }

        /// <summary>
        /// Only the split type follows config changes. Its new value is taken directly from the
        /// setting.
        /// </summary>
        protected virtual void HandleConfigChangedMessage(ConfigChangedMessage systemSettingInfo)
        {
            switch (systemSettingInfo.ConfigName)
            {
                case "SystemSetting/DefaultSplitType":
                    this.SplitType = (SplitTypeEnum)SettingService.Read<int>("SystemSetting/DefaultSplitType");
                    break;
            }
        }

        /// <summary>
        /// The base version always passes. It is the second step of OnEntrust.
        /// </summary>
        protected virtual bool CheckStarMarketConfirm()
        {
            return true;
        }

        /// <summary>
        /// Returns false for a null or empty control string before any padding.
        /// </summary>
        private bool GetStarMarketBondType(InputConfirmResponse inputConfirm)
        {
            if (string.IsNullOrEmpty(inputConfirm.StkcodeCtrlStr))
            {
                return false;
            }
            // Pads to 43 and then 44 characters so a short control string reads missing flag
            // positions as '0' rather than throwing; either of positions 42 or 43 set to '1' marks
            // the bond.
            var result = inputConfirm.StkcodeCtrlStr.PadRight(43, '0').Substring(42, 1);
            if (result == "1")
            {
                return true;
            }

            // Example: a 10-character string is padded with '0', so both positions read '0' and
            // the result is false.
            result = inputConfirm.StkcodeCtrlStr.PadRight(44, '0').Substring(43, 1);
            if (result == "1")
                return true;

            return false;
        }

        /// <summary>
        /// Runs on a timer thread once per burst of entrust-update messages; the finally block
        /// stops the timer so the next matching message can restart it, which gives one refresh per
        /// second at most.
        /// </summary>
        private async void EnableAmountUpdateHandler(Object sender, ElapsedEventArgs e)
        {
            try
            {
                await UpdateInputConfirmResult();
            }
            catch (Exception ex)
            {
                LogHelper.LogError($"EnableAmountUpdateHandler报错，GroupId：{GroupId}，错误信息：{ex.Message}");
            }
            finally
            {
                // Stopping in finally lets the next matching message start a new refresh even
                // after an error.
                this.enableAmountUpdateTimer.Stop();
            }
        }
        /// <summary>
        /// 风险警示书
        /// </summary>
        /// <param name="response"></param>
        private void RiskStockNoticeCheck(InputConfirmResponse response)
        {
            var user = CurrentUser;
            // Risk letters are shown only to the securities or credit user.
            if (user != SecuUser && user != CreUser)
            {
                return;
            }
            // Several letters can apply to the same code, and each one is added in the order of
            // the checks below.
            List<RiskStockPromptInfoQryResponse> noticeInfos = new List<RiskStockPromptInfoQryResponse>();

            //F.1.1　证券退市整理期风险警示书。
            if (response.DelistFlag == '1' && Global.RiskStockNoticeDic.TryGetValue('a', out var riskNotice))
            {
                noticeInfos.Add(riskNotice);
            }
            //F.1.2　证券暂停上市风险警示书。
            if (response.StkcodeCtrlStr?.Length >= 45 && response.StkcodeCtrlStr[44] == '1' && Global.RiskStockNoticeDic.TryGetValue('b', out var riskNotice2))
            {
                noticeInfos.Add(riskNotice2);
            }
            //F.1.5　新三板股票投资风险揭示书
            if (response.StockType == "Y" && response.SubStockType == "!" && Global.RiskStockNoticeDic.TryGetValue('c', out var riskNotice3))
            {
                noticeInfos.Add(riskNotice3);
            }
            //F.1.6　协议转让股份交易风险揭示书
            if (response.StockType == "Y" && response.SubStockType == "Y1" && Global.RiskStockNoticeDic.TryGetValue('d', out var riskNotice4))
            {
                noticeInfos.Add(riskNotice4);
            }
            //F.1.10　"风险警示B股退出整理期"风险警示书
            if (response.StockType == "e" && Global.RiskStockNoticeDic.TryGetValue('e', out var riskNotice5))
            {
                noticeInfos.Add(riskNotice5);
            }
            //F.1.18　全国中小企业股份转让系统股票出现重大异常风险警示书
            if (response.StkcodeCtrlStr?.Length >= 18 && response.StkcodeCtrlStr[17] == '3' && Global.RiskStockNoticeDic.TryGetValue('f', out var riskNotice6))
            {
                noticeInfos.Add(riskNotice6);
            }
            //F.1.24　港股通股票投资风险揭示书
            if (response.StockType == "p" && Global.RiskStockNoticeDic.TryGetValue('g', out var riskNotice7))
            {
                noticeInfos.Add(riskNotice7);
            }

            if (noticeInfos.Count == 0)
            {
                return;
            }
            try
            {
                List<string> confirmedNotices = new List<string>();
                //已显示的弹框，不需要重复显示
                var activeUserConfig = Global.UserConfig.GetItem(CurrentUser.ClientId);
                if (activeUserConfig != null)
                {
                    var activeRiskStockNotices = activeUserConfig.Items.FirstOrDefault(i => i.Key == "RiskStockNotice");
                    if (activeRiskStockNotices != null)
                    {
                        foreach (var riskStockNotice in activeRiskStockNotices.Items)
                        {
                            confirmedNotices.Add(riskStockNotice.Key);
                        }
                    }
                }

                foreach (var noticeInfo in noticeInfos)
                {
                    // Letters the client has already confirmed in the user config are not shown
                    // again.
                    if (confirmedNotices.FirstOrDefault(i => i == noticeInfo.RiskStockType.ToString()) == null)
                    {
                        var plugIn = IoC.Get<IPlugin>("RiskStockNoticeViewModel");
                        // The client id is written onto the shared dictionary entry before it is
                        // handed to the dialog.
                        noticeInfo.ClientId = CurrentUser.ClientId;
                        plugIn.UpdateParam(noticeInfo);
                        // The dialog result is not checked, so closing a letter does not stop the
                        // code selection.
                        IoC.Get<WindowManager>().ShowDialog(plugIn, null, true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while showing letters is logged, and the selection continues.
                LogHelper.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when all three hold: a branch or credit node type, the securities or
        /// credit user, and a configured notice path with prompt type 1.
        /// </summary>
        private bool GetIsShowBondRiskNotice(InputConfirmResponse inputConfirm)
        {
            //支持的节点类型有A_Secu_Branch、A_Secu_Credit;
            //三方服务商由于会调UFX的委托，所以三方服务商不再弹窗
            if (CurrentUser.NodeType != NodeType.A_Secu_Branch && CurrentUser.NodeType != NodeType.A_Secu_Credit)
            {
                return false;
            }
            //仅普通或信用用户账户弹窗
            if ((CurrentUser != SecuUser && CurrentUser != CreUser))
            {
                return false;
            }
            //配置文件已配置债券风险提示文件地址，并且提示类型是债券交易提示
            if (!string.IsNullOrEmpty(BondRiskNotice) && inputConfirm.PtradePromptType == 1)
            {
                return true;
            }

            return false;
        }

        private async Task<bool> RiskAgreemengSign(InputConfirmResponse inputConfirm)
        {
            // The check sends the current direction, property and entrust type along with the
            // code.
            var riskCheckReply = await RiskAgreementCheck(inputConfirm.ExchangeType, inputConfirm.StockCode);
            if (riskCheckReply.HasError)
            {
                MessageBox.Error(riskCheckReply.ErrorInfo);
                return false;
            }
            // Only a need-register flag of '1' opens the signing dialog; any other value passes.
            if (riskCheckReply.Response.NeedRegisteFlag != '1')
                return true;
            // Passing true makes HandleRiskAgreemengSign fetch the risk file and record a first
            // signing.
            return await HandleRiskAgreemengSign(true, inputConfirm);
        }

        private async Task<bool> FundAgreemengSign(InputConfirmResponse inputConfirm)
        {
            //投资基金概要书签署
            var entrustPropBS = $"{EntrustBS}_{EntrustProp}";
            // The fund summary is needed only when the "BS_prop" pair, such as "1_0", appears in
            // the comma-separated business list.
            if (!inputConfirm.FundSignBusiness.Split(',').Contains(entrustPropBS))
                return true;
            return await HandleRiskAgreemengSign(false, inputConfirm);
        }

        /// <summary>
        /// Fetches the document, shows it for signing, records the signing flow, and for risk
        /// letters also records a first signing. Any failure shows a message and returns false,
        /// which stops the submit.
        /// </summary>
        private async Task<bool> HandleRiskAgreemengSign(bool isRisk, InputConfirmResponse inputConfirm)
        {
            Reply<RiskAgreementFileGetResponse> fileGetReply;
            if (isRisk)
                fileGetReply = await RiskAgreementFileGet(inputConfirm.ExchangeType, inputConfirm.StockCode);
            else
                fileGetReply = await FundAgreementFileGet(inputConfirm.ExchangeType, inputConfirm.StockCode);
            if (fileGetReply.HasError)
            {
                MessageBox.Error(fileGetReply.ErrorInfo);
                return false;
            }
            // A document with no URL cannot be shown, so the submit stops with a configured or
            // default message.
            if (string.IsNullOrEmpty(fileGetReply.Response.RiskSignUrl))
            {
                var kind = isRisk ? "风险揭示书" : "基金概要书";
                var errorNotice = $"为了确保您的权益，该产品目前没检索到{kind}，我们会尽快解决，也可以拨打95000进行反馈，造成不便，还请见谅！";
                var configKey = isRisk ? "UnExistRiskFileComfirm" : "UnExistFundFileComfirm";
                // A configured text replaces the default message for a missing document.
                var configValue = SettingService.Read<string>($"DefaultConfig/IsEnableRiskAgreementSign/{configKey}");
                if (!string.IsNullOrEmpty(configValue))
                {
                    errorNotice = configValue;
                }
                MessageBox.Error(errorNotice);
                return false;
            }
            var plugIn = IoC.Get<IPlugin>("RiskAgreementSignViewModel");
            plugIn.Title = fileGetReply.Response.TypeName;
            var urlNoticeParam = new UrlNoticeInfo
            {
                Url = fileGetReply.Response.RiskSignUrl,
                Name = fileGetReply.Response.AttTit
            };
            plugIn.UpdateParam(urlNoticeParam);
            if (!(base.WindowManager.ShowDialog(plugIn, null, true, false) == true))
            {
                // Cancelling the dialog reports the document type name, or a generic name when it
                // is empty.
                var agreeName = string.IsNullOrEmpty(fileGetReply.Response.TypeName) ? "协议" : fileGetReply.Response.TypeName;
                MessageBox.Error($"{agreeName}未签署！");
                return false;
            }
            // The version and sign type come from the fetched document; the request is sent with
            // ConfirmFlag '1'.
            var signReply = await RiskAgreementSign(inputConfirm.ExchangeType, inputConfirm.StockCode, fileGetReply.Response.Version, fileGetReply.Response.SignType);
            if (signReply.HasError)
            {
                MessageBox.Error(signReply.ErrorInfo);
                return false;
            }
            // Risk letters also record a first signing using the sign number just returned; fund
            // summaries do not.
            if (isRisk)
            {
                var firstSignReply = await RiskAgreementFirstSign(inputConfirm.ExchangeType, inputConfirm.StockCode, fileGetReply.Response.Version, signReply.Response.RiskSignNo);
                if (firstSignReply.HasError)
                {
                    MessageBox.Error(firstSignReply.ErrorInfo);
                    return false;
                }
            }
            // The sign number is kept and sent with the order as RiskSignNo.
            RiskSignNo = signReply.Response.RiskSignNo;
            // RiskSignNo is set only after every call has succeeded.
            return true;
        }

        protected virtual async Task<Reply> Entrust()
        {
            // After CheckEntrustPrice, a null price is possible only for market-type orders that
            // skipped the price check.
            double price = EntrustPrice ?? DefaultEntrustPrice;
            // Market-type properties send DefaultEntrustPrice in place of the typed price, except
            // for stock types "e" and "g" and for registration-mode protective limits on exchange
            // "1", which keep the entered price.
            if (StockType != "e" && StockType != "g" && !(ExchangeType == "1" && "QRSU".Contains(EntrustProp) && IsRegistration == true) && "QRSTUV".Contains(EntrustProp))
            {
                price = DefaultEntrustPrice;
            }

            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = price,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                PtEntrustSrc = TradeMenuId,
                StockAccount = StockAccount,
                AgreementId = AgreementId,
                RiskSignNo = RiskSignNo
            };
            // The request is sent through SecuUser's API even when a derived panel overrides
            // CurrentUser.
            return await SecuUser.Api.Entrust(request);
        }

        /// <summary>
        /// Looks up a code through the company rule, sending the panel's current EntrustProp and
        /// StockAccount with the exchange and code.
        /// </summary>
        protected virtual async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = EntrustProp,
                StockAccount = StockAccount
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        /// <summary>
        /// The direction is passed in by the caller; UpdateEnableBuyAmount always passes '1'.
        /// </summary>
        protected virtual async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(string exchangeType, string stockCode, double price, string entrustProp, char entrustBs)
        {
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
                StockAccount = StockAccount,
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }

        /// <summary>
        /// Copies the eligibility flags and business risk level from the lookup into the journal
        /// request.
        /// </summary>
        protected virtual async Task<Reply<AppropriateSecutradeJourResponse>> SecutradeJour(InputConfirmResponse inputConfirm)
        {
            var request = new AppropriateSecutradeJourRequest(SecuUser)
            {
                StockCode = inputConfirm.StockCode,
                ExchangeType = inputConfirm.ExchangeType,
                EligRiskFlag = inputConfirm.EligRiskFlag,
                EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                EligTermFlag = inputConfirm.EligTermFlag,
                BusiRiskLevel = inputConfirm.BusiRiskLevel
            };
            return await SecuUser.Api.JourAppropriateSecutrade(request);
        }

        /// <summary>
        /// Takes the batch number returned by SecutradeJour.
        /// </summary>
        protected virtual async Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            var request = new AppropriateImformationRecordRequest(SecuUser)
            {
                InstrBatchNo = instrBatchNo
            };
            return await SecuUser.Api.RecordAppropriateImformation(request);
        }

        protected virtual async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // AcctExchType is the exchange type with "A0" in front; for example "1" becomes "A01".
            var request = new ExteilgOfAgreementQryRequest(SecuUser)
            {
                AcctExchType = "A0" + exchangeType,
                StockCode = stockCode,
                OfAgreeType = "00", //个人
                AgreeModelNo = agreeModelNo
            };
            return await SecuUser.Api.QryExteilgOfAgreement(request);
        }

        protected virtual async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // Today's date is sent as an eight-digit yyyyMMdd integer, and the end date is 30 days
            // later. The stock account is fetched for this exchange rather than taken from
            // StockAccount.
            var request = new ExteilgOfAgreementSignRequest(SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AcctExchType = "A0" + exchangeType,
                OfAgreeType = "00", //个人
                SignDate = DateTime.Now.ToString("yyyyMMdd").CastTo<int>(),
                StockCode = stockCode,
                StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType),
                SubRiskFlag = '1', //订阅
                RiskLevel = SecuUser.CorpRiskLevel,
                CsfcBeginDate = DateTime.Now.ToString("yyyyMMdd").CastTo<int>(),
                CsfcEndDate = DateTime.Now.AddDays(30).ToString("yyyyMMdd").CastTo<int>(),
            };
            return await SecuUser.Api.SignExteilgOfAgreement(request);
        }

        protected virtual async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(string exchangeType, string stockCode)
        {
            // Shares the "A0" account prefix and the personal agreement type with the query and
            // signing requests.
            var request = new ExteilgOfAgreementModelQryRequest(SecuUser)
            {
                AcctExchType = "A0" + exchangeType,
                StockCode = stockCode,
                OfAgreeType = "00", //个人
            };
            return await SecuUser.Api.QryExteilgOfAgreementModel(request);
        }

        protected virtual async Task<Reply<RiskAgreementCheckResponse>> RiskAgreementCheck(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementCheckRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
                EntrustType = this.EntrustType,
                EntrustBs = EntrustBS,
                EntrustProp = this.EntrustProp,
            };
            return await SecuUser.Api.RiskAgreementCheck(request);
        }

        protected virtual async Task<Reply<RiskAgreementFileGetResponse>> RiskAgreementFileGet(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementFileGetRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
            };
            return await SecuUser.Api.RiskAgreementFileGet(request);
        }

        /// <summary>
        /// Sends the same request type as RiskAgreementFileGet but calls the fund document API.
        /// </summary>
        protected virtual async Task<Reply<RiskAgreementFileGetResponse>> FundAgreementFileGet(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementFileGetRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode
            };
            return await SecuUser.Api.FundAgreementFileGet(request);
        }

        protected virtual async Task<Reply<RecordRiskAgreementSignFlowResponse>> RiskAgreementSign(string exchangeType,
            string stockCode, string version, string signType)
        {
            // Records the signing with the panel's current direction, property and entrust type,
            // together with the fetched version and sign type.
            var request = new RecordRiskAgreementSignFlowRequest(SecuUser)
            {
                Version = version,
                SignType = signType,
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
                EntrustType = this.EntrustType,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                ConfirmFlag = '1'
            };
            return await SecuUser.Api.RecordRiskAgreementSignFlow(request);
        }

        /// <summary>
        /// Links the first signing to the sign number returned by RiskAgreementSign and the same
        /// document version.
        /// </summary>
        protected virtual async Task<Reply<RecordRiskAgreementSignBySignNoResponse>> RiskAgreementFirstSign(string exchangeType, string stockCode, string version, string riskSignNo)
        {
            var request = new RecordRiskAgreementSignBySignNoRequest(SecuUser)
            {
                Version = version,
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = this.StockCode,
                EntrustType = this.EntrustType,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                RiskSignNo = riskSignNo
            };
            return await SecuUser.Api.RecordRiskAgreementSignBySignNo(request);
        }
    }
}
