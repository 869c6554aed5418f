/*
 * Backs a rapid-order panel for same-day stock trading. A code is typed, restored or chosen by
 * shortcut, then checked with the trade service; after that the quote, income, deal, order and
 * availability data are loaded, and orders are placed or cancelled from the inputs, from clicks on
 * quote levels or from shortcuts. Code switches run on pool threads under QuoteCodeLocker.
 * IsValidCode (a QuoteCode matching StockCode plus a stored check result) gates validation, list
 * refreshes and availability queries. Pushed quote snapshots are queued by the adapter handler and
 * drained by a background loop started in OnOpened, which updates prices and the price warning. In
 * keyboard mode, clicks and shortcuts only fill the inputs; otherwise they submit at once through
 * FastEntrust and OnEntrust.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.ViewModels;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.DayTrade.Models
{
    /// <summary>
    /// 闪电下单(股票当日交易)
    /// </summary>
    public class DayTradeEntrustPlugin : DayTradePlugin, IDayTradeEntrustPlugin
    {
        #region 变量
        /// <summary>
        /// 快速单击行情价，记录进行委托的次数
        /// </summary>
        int _fastEntrustCount;

        /// <summary>
        /// Unbounded queue between the quote adapter's OnPublished handler, which adds every pushed
        /// snapshot, and the loop started by HandleQuoteSnapshotCocurrent, which takes the
        /// snapshots one at a time and passes each to HandleSnapshot.
        /// </summary>
        BlockingCollection<QuoteSnapshot> _collection;

        /// <summary>
        /// 委托响应, 用于查询标的维持担保比例，操作限制等基本数据
        /// </summary>
        Bribebex.TradeApi.InputConfirmResponse _inputConfirmResult;

        /// <summary>
        /// 切换股票代码是使用的锁对象
        /// </summary>
        protected readonly object QuoteCodeLocker;

        /// <summary>
        /// 操作委托列表使用的锁对象
        /// </summary>
        protected readonly object EntrustInfoLocker;
        #endregion

        #region 属性

        /// <summary>
        /// Message shown by CheckStockCode when IsValidCode fails. The text is looked up in the
        /// language table on every read.
        /// </summary>
        protected virtual string ERROR_STOCK_CODE
        {
            get
            {
                return LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0011");
            }
        }

        /// <summary>
        /// Keyboard mode and quick mode use separate message keys. CheckEntrustPrice also moves
        /// focus back to the price box only in keyboard mode.
        /// </summary>
        protected virtual string ERROR_ENTRUST_PRICE
        {
            get
            {
                if (IsKeyBoard)
                    return LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0012");
                else
                    return LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0020");
            }
        }

        /// <summary>
        /// Chosen by mode like the price message. CheckEntrustAmount focuses the keyboard amount
        /// box or the quick amount box to match.
        /// </summary>
        protected virtual string ERROR_ENTRUST_AMOUNT
        {
            get
            {
                if (IsKeyBoard)
                    return LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0013");
                else
                    return LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0021");
            }
        }

        /// <summary>
        /// Each of these settings is read again on every access, so a changed option affects the
        /// next order without reopening the panel. With NeedClearCode also on, a successful entrust
        /// clears only the code. With this on alone, it clears price and amounts.
        /// </summary>
        protected virtual bool NeedClearInput
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_INFO);
            }
        }

        protected virtual bool NeedClearCode
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_CODE);
            }
        }

        /// <summary>
        /// When on, a successful entrust publishes the current QuoteCode through AddOptional.
        /// </summary>
        protected virtual bool NeedAddOptional
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_ADD_OPTIONAL_STOCK);
            }
        }

        /// <summary>
        /// When on, OnEntrust shows the dialog built in ConfirmEntrust and stops unless the dialog
        /// returns true.
        /// </summary>
        protected virtual bool NeedConfirmEntrust
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM);
            }
        }

        protected virtual bool NeedNotifyEntrustSuccess
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS);
            }
        }

        /// <summary>
        /// Read by a literal key, not a Constant. When this is false, ConfirmWithdraw returns true
        /// without showing any dialog.
        /// </summary>
        protected virtual bool NeedConfirmWithdraw
        {
            get
            {
                return SettingService.Read<bool>("NeedConfirmWithdraw");
            }
        }
        /// <summary>
        /// Controls only the success message in HandleWithdraw. The success sound plays either way.
        /// </summary>
        protected virtual bool NeedNotifyWithdrawSuccess
        {
            get
            {
                return SettingService.Read<bool>("NeedNotifyWithdrawSuccess");
            }
        }

        /// <summary>
        /// Sound file paths are read per call and passed to Utility.PlaySound by OnEntrust (entrust
        /// result) and HandleWithdraw (withdraw result).
        /// </summary>
        protected virtual string EntrustSuccessSoundFile
        {
            get
            {
                return SettingService.Read<string>(Constant.ENTRUST_SUCCESS_SOUND);
            }
        }

        protected virtual string EntrustFailedSoundFile
        {
            get
            {
                return SettingService.Read<string>(Constant.ENTRUST_FAIL_SOUND);
            }
        }

        protected virtual string WithdrawSuccessSoundFile
        {
            get
            {
                return SettingService.Read<string>(Constant.CANCEL_ORDER_SUCCESS_SOUND);
            }
        }

        protected virtual string WithdrawFailedSoundFile
        {
            get
            {
                return SettingService.Read<string>(Constant.CANCEL_ORDER_FAIL_SOUND);
            }
        }

        /// <summary>
        /// A value of 0 means no configured default. SetDefaultEntrustAmount then stores 0 in both
        /// EntrustAmount and DefaultAmount.
        /// </summary>
        protected virtual int ConfigDefaultAmount
        {
            get
            {
                return SettingService.Read<int>(Constant.DAYTRADE_DEFAULT_AMOUNT);
            }
        }

        /// <summary>
        /// When on, FillTradeInfo replaces the amount with the open position size for an order that
        /// reduces the position. OnEntrust also keeps the submitted amount as DefaultAmount after
        /// an order in the position's direction.
        /// </summary>
        protected virtual bool IsFillWithPosition
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_FILL_WITH_POSITION);
            }
        }

        /// <summary>
        /// When on, MarketRelation publishes the newly validated QuoteCode to this panel's group
        /// after each code switch.
        /// </summary>
        protected virtual bool DayTradeMarketRelation
        {
            get
            {
                return SettingService.Read<bool>(Constant.DAYTRADE_MARKET_RELATION);
            }
        }

        /// <summary>
        /// Makes OnWithdrawChecked open the delayed-withdraw window instead of cancelling at once.
        /// </summary>
        protected virtual bool DayTradeDelayWithdraw
        {
            get
            {
                return SettingService.Read<bool>(Constant.DAYTRADE_DELAY_WITHDRAW);
            }
        }

        /// <summary>
        /// Every mode branch in this class reads this property rather than EnableKeyboard directly,
        /// so an override changes all of them together.
        /// </summary>
        protected virtual bool IsKeyBoard
        {
            get
            {
                return EnableKeyboard;
            }
        }

        /// <summary>
        /// 输入验证正确后，光标位置
        /// </summary>
        protected virtual FocusedElement CodeValidFocusedElement
        {
            get
            {
                // Keyboard mode moves to the price box for manual entry. Quick mode moves to the
                // quick amount box.
                if (IsKeyBoard)
                    return FocusedElement.EntrustPrice;
                else
                    return FocusedElement.FastEntrustAmount;
            }
        }

        /// <summary>
        /// 快速委托窗口，委托数量
        /// </summary>
        protected virtual int? PriceLeftClickAmount
        {
            get
            {
                // Keyboard mode keeps the amount already in EntrustAmount. Quick mode uses
                // DefaultAmount, which SetDefaultEntrustAmount sets and successful same-direction
                // orders may overwrite.
                if (IsKeyBoard)
                    return EntrustAmount;

                else
                    return DefaultAmount;
            }
        }
        
        protected virtual double? QueryPrice
        {
            get
            {
                // Price passed to the enable-buy query and to the sell availability query. A null
                // or zero price makes both leave their amount null.
                return LastPrice;
            }
        }

        /// <summary>
        /// 闪电下单, 可用数量
        /// </summary>
        protected virtual int? LimitEnableBuyAmount
        {
            get
            {
                // Returns the value last stored by UpdateEnableBuyAmount. For ordinary stocks that
                // value is already capped by the income data.
                return this.EnableBuyAmount;
            }
        }

        /// <summary>
        /// 是否显示快速下单面板
        /// </summary>
        public bool IsExpanded
        {
            get { return GetValue(() => IsExpanded); }
            set { SetValue(() => IsExpanded, value); }
        }

        /// <summary>
        /// 是否开启软键盘输入
        /// </summary>
        public bool EnableKeyboard
        {
            get { return GetValue(() => EnableKeyboard); }
            set { SetValue(() => EnableKeyboard, value); }
        }
        /// <summary>
        /// 是否正在委托
        /// </summary>
        public bool IsEntrusting
        {
            get { return GetValue(() => IsEntrusting); }
            // Set only around the service call in OnEntrust. Any further OnEntrust call made while
            // it is true returns without submitting.
            set { SetValue(() => IsEntrusting, value); }
        }

        /// <summary>
        /// 闪电下单,收益信息
        /// </summary>
        public DayTradeIncomeInfo IncomeInfo
        {
            get { return GetValue(() => IncomeInfo); }
            set { SetValue(() => IncomeInfo, value); }
        }

        /// <summary>
        /// 委托信息列表
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            // UpdateEntrustInfos replaces the whole collection when the code is valid and clears
            // it in place under EntrustInfoLocker when it is not. The withdraw handlers read it
            // under that same lock.
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 当前选中的委托信息
        /// </summary>
        public IEntrustQryResponse SelectedEntrustInfo
        {
            get { return GetValue(() => SelectedEntrustInfo); }
            set { SetValue(() => SelectedEntrustInfo, value); }
        }

        /// <summary>
        /// 成交信息列表
        /// </summary>
        public ObservableCollection<IDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            // Replaced by a new collection for a valid code and cleared in place otherwise, both
            // in UpdateDealInfos.
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// 是否只显示可撤单委托
        /// </summary>
        public virtual bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Changing the filter immediately rebuilds EntrustInfos and the enable amounts through
            // UpdateEntrustInfos.
            set { SetValue(() => OnlyShowCanCancel, value, UpdateEntrustInfos); }
        }

        /// <summary>
        /// 股票代码 
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            // Code and market of the validated instrument. IsValidCode requires its ProdCode to
            // equal StockCode, so editing StockCode alone invalidates the code until
            // HandleCodeCompleted succeeds again.
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            // Raw typed or restored code. OnCodeCompleted re-validates it only when it differs
            // from QuoteCode.ProdCode.
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        protected Bribebex.TradeApi.InputConfirmResponse InputConfirmResult
        {
            // Result of the last successful code check. A null value makes IsValidCode false.
            // UpdateEnableSellAmount passes this object to the sell availability query.
            get { return _inputConfirmResult; }
            set
            {
                _inputConfirmResult = value;
            }
        }

        /// <summary>
        /// 交易所类型
        /// </summary>
        protected string ExchangeType
        {
            // Set from the position list, the T0 stock list, a shortcut's market code or the check
            // reply. HandleSnapshot uses it to ignore snapshots from other markets.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// 委托方向, 买或者卖(1: 买, 2: 卖)
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            // The setter calls OnEntrustBSChanged, which is empty here and left for derived
            // classes.
            set { SetValue(() => EntrustBS, value, OnEntrustBSChanged); }
        }

        /// <summary>
        /// 可用买入
        /// </summary>
        public int? EnableBuyAmount
        {
            get { return GetValue(() => EnableBuyAmount); }
            set { SetValue(() => EnableBuyAmount, value); }
        }

        /// <summary>
        /// 可用卖出
        /// </summary>
        public int? EnableSellAmount
        {
            get { return GetValue(() => EnableSellAmount); }
            set { SetValue(() => EnableSellAmount, value); }
        }

        public int? DefaultAmount
        {
            // Amount used by quick-mode clicks, and by stock-code shortcuts that carry no amount.
            // ClearInput sets it to null.
            get { return GetValue(() => DefaultAmount); }
            set { SetValue(() => DefaultAmount, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            // Both the price setter and the amount setter recompute EntrustBalance.
            set { SetValue(() => EntrustPrice, value, OnEntrustPriceChanged); }
        }

        /// <summary>
        /// 委托价格小数点的位数
        /// </summary>
        public int PricePrecision
        {
            get { return GetValue(() => PricePrecision); }
            // Number of decimals. It comes from the snapshot's market info when present; otherwise
            // it is derived from EntrustPriceInterval.
            set { SetValue(() => PricePrecision, value); }
        }

        /// <summary>
        /// 委托价格递增量
        /// </summary>
        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value, OnEntrustAmountChanged); }
        }

        /// <summary>
        /// 委托数量递增量
        /// </summary>
        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double? EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 最新价格
        /// </summary>
        public double? LastPrice
        {
            get { return GetValue(() => LastPrice); }
            // Every set, whether from HandleSnapshot on the consumer thread, from InitMarketInfo
            // or from ClearAuxiliary, runs TriggerWarning with the new value.
            set { SetValue(() => LastPrice, value, OnLastPriceChanged); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double? UpDownPercent
        {
            get { return GetValue(() => UpDownPercent); }
            set { SetValue(() => UpDownPercent, value); }
        }

        /// <summary>
        /// 昨日收盘价
        /// </summary>
        public double? PreClosePrice
        {
            get { return GetValue(() => PreClosePrice); }
            set { SetValue(() => PreClosePrice, value); }
        }

        /// <summary>
        /// 开盘价
        /// </summary>
        public double? OpenPrice
        {
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }

        /// <summary>
        /// 涨停价
        /// </summary>
        public double? UpPrice
        {
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }

        /// <summary>
        /// 跌停价
        /// </summary>
        public double? DownPrice
        {
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }

        /// <summary>
        /// 触发行情快速委托的控件
        /// </summary>
        public System.Windows.Controls.Control ClickControl
        {
            get { return GetValue(() => ClickControl); }
            set { SetValue(() => ClickControl, value); }
        }

        /// <summary>
        /// 预警价格
        /// </summary>
        public double? WarningPrice
        {
            get { return GetValue(() => WarningPrice); }
            // Setting it recomputes ShowWarningPanel and WarnDirection against the current
            // LastPrice. OnUpdateWarning stores null for values at or below 0.
            set { SetValue(() => WarningPrice, value, OnWarningPriceChanged); }
        }

        /// <summary>
        /// 预警价格, 增减(用于临时修改)
        /// </summary>
        public double? WarningPriceTemp
        {
            get { return GetValue(() => WarningPriceTemp); }
            // A right click on a quote level fills this as the starting value of the warning
            // editor. It is not copied to WarningPrice here; OnUpdateWarning sets WarningPrice
            // from the value its command receives.
            set { SetValue(() => WarningPriceTemp, value); }
        }

        /// <summary>
        /// 预警价方向(1: 上涨时预警，-1: 下跌时预警，0: 其他情况)
        /// </summary>
        public int WarnDirection
        {
            get { return GetValue(() => WarnDirection); }
            // With 0, only an exact match between the last price and the warning price triggers
            // the warning.
            set { SetValue(() => WarnDirection, value); }
        }

        /// <summary>
        /// 是否显示预警价修改部分
        /// </summary>
        public bool ShowWarningPanel
        {
            get { return GetValue(() => ShowWarningPanel); }
            set { SetValue(() => ShowWarningPanel, value); }
        }

        /// <summary>
        /// 触发预警
        /// </summary>
        public bool IsShowWarning
        {
            get { return GetValue(() => IsShowWarning); }
            // While true, left clicks on quote levels are ignored. Enter in the warning editor
            // sets it back to false.
            set { SetValue(() => IsShowWarning, value); }
        }

        /// <summary>
        /// 预警闪烁
        /// </summary>
        public bool IsWarning
        {
            get { return GetValue(() => IsWarning); }
            // Set by TriggerWarning and reset only by OnUpdateWarning, so the flashing continues
            // after the price moves back.
            set { SetValue(() => IsWarning, value); }
        }
        #endregion

        #region 命令控制
        public DayTradeEntrustPlugin()
        {
            // The queue, both locks and both lists are created before anything else runs. This
            // lets the Clear calls in UpdateDealInfos and UpdateEntrustInfos work before any code
            // has been entered.
            _collection = new BlockingCollection<QuoteSnapshot>();
            QuoteCodeLocker = new object();
            EntrustInfoLocker = new object();
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>();
            DealInfos = new ObservableCollection<IDealQryResponse>();
        }

        /// <summary>
        /// 代码处理
        /// </summary>
        public ICommand CodeCompletedCommand
        {
            // Each getter builds a new command instance on every read.
            get { return new DelegateCommand(OnCodeCompleted); }
        }

        /// <summary>
        /// 代码清空
        /// </summary>
        public ICommand CodeClearCommand
        {
            get { return new DelegateCommand(OnCodeClear); }
        }

        /// <summary>
        /// 委托
        /// </summary>
        public ICommand EntrustCommand
        {
            // The bound parameter is converted to the side character with Convert.ToChar before
            // OnEntrust runs.
            get { return new DelegateCommand<object>((d) => OnEntrust(Convert.ToChar(d))); }
        }

        /// <summary>
        /// 行情左键
        /// </summary>
        public ICommand PriceLeftClickCommand
        {
            get { return new DelegateCommand<QuoteLevelInfo>(OnPriceLeftClick); }
        }

        /// <summary>
        /// 行情右键
        /// </summary>
        public ICommand PriceRightClickCommand
        {
            get { return new DelegateCommand<QuoteLevelInfo>(OnPriceRightClick); }
        }

        public ICommand WarningPricePreviewKeyDownCommand
        {
            get { return new DelegateCommand<KeyEventArgs>(OnWarningPricePreviewKeyDown); }
        }

        public ICommand UpdateWarningCommand
        {
            // RelayCommand with a decimal parameter. OnUpdateWarning converts it to double or
            // clears the warning.
            get { return new RelayCommand<decimal>(OnUpdateWarning); }
        }

        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(OnRefresh); }
        }

        /// <summary>
        /// 撤单(撤销选中的委托)
        /// </summary>
        public ICommand WithdrawSelectedEntrustCommand
        {
            // Uses the same handler as the WithdrawChecked shortcut.
            get { return new DelegateCommand(OnWithdrawChecked); }
        }
        #endregion

        #region 事件
        protected virtual void OnCodeCompleted()
        {
            //回车键的响应引导到后台线程
            Task.Run(() =>
            {
                try
                {
                    // QuoteCodeLocker is taken only when the typed code differs from the loaded
                    // one, so this waits behind any UpdateQuoteCode switch in progress.
                    // HandleCodeCompleted is waited on synchronously while the lock is held.
                    if (StockCode != QuoteCode?.ProdCode)
                    {
                        Monitor.Enter(QuoteCodeLocker);
                        HandleCodeCompleted().Wait();
                    }
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
                finally
                {
                    // Releases the lock only if this thread entered it. That covers both the
                    // skipped case and an exception thrown before Enter.
                    if (Monitor.IsEntered(QuoteCodeLocker))
                        Monitor.Exit(QuoteCodeLocker);
                }
            });
        }

        protected virtual void OnCodeClear()
        {
            // Clears inputs and loaded data only when the code is no longer valid, for example
            // after StockCode is edited away from QuoteCode.ProdCode. A still-valid code is left
            // as it is.
            if (!IsValidCode())
            {
                ClearInput();
                ClearAuxiliary();
            }
        }

        protected virtual async void OnEntrust(char entrustBS)
        {
            // Shared order path for the entrust command, the buy and sell shortcuts and
            // FastEntrust. Steps in order: set the side, validate code, price and amount (the
            // first failure shows a message and stops), optional confirmation, then a silent stop
            // if IncomeInfo is null or an order is already in flight.
            EntrustBS = entrustBS;

            if (!CheckInput())
                return;

            //委托确认
            if (NeedConfirmEntrust && !ConfirmEntrust())
                return;

            //闪电是下单，应该确保收益信息是最新的
            if (IncomeInfo == null)
                return;

            if (IsEntrusting)
                return;

            IsEntrusting = true;

            try
            {
                // Read once and reused below, so DefaultAmount becomes exactly the amount that was
                // submitted.
                var entrustAmount = EntrustAmount.Value;
                // Computed before the await, from the position before the order. It is true when
                // buying while long or flat, or selling while short or flat. Example: position 500
                // with side '2' gives 500 × -1 = -500, so false. Position 0 gives true for either
                // side.
                var sameAsPosition = IncomeInfo.PositionAmount * (EntrustBS == '1' ? 1 : -1) >= 0;
                var reply = await DayTradeService.Entrust(StockCode, ExchangeType, EntrustPrice.Value, entrustAmount, EntrustBS, StockType);
                if (reply.HasError)
                {
                    Bribebex.PTrade.Core.Utility.PlaySound(EntrustFailedSoundFile);
                    ShowEntrustError(reply.ErrorInfo);
                }
                else
                {
                    Bribebex.PTrade.Core.Utility.PlaySound(EntrustSuccessSoundFile);
                    if (NeedNotifyEntrustSuccess)
                        NotifyEntrustSuccess(reply);
                    if (NeedAddOptional)
                        AddOptional();
                    // After a buy while long or flat, or a sell while short or flat, the submitted
                    // amount becomes the quick-mode default.
                    if (IsFillWithPosition && sameAsPosition)
                        DefaultAmount = entrustAmount;
                    // With both settings on, only StockCode is cleared, which makes IsValidCode
                    // false, and no new check is made. Otherwise the code is checked again, so
                    // InputConfirmResult and the enable amounts reflect the new order.
                    if (NeedClearInput && NeedClearCode)
                    {
                        ClearCode();
                    }
                    else
                    {
                        if (NeedClearInput)
                            ClearInput();
                        await UpdateInputConfirmResult();
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                MessageBox.Error(ex.Message, LanguageManager.BribebexError);
            }
            finally
            {
                // Reset in finally, so an exception from the service call does not leave every
                // later order refused by the IsEntrusting check.
                IsEntrusting = false;
            }
        }

        /// <summary>
        /// 委托失败处理
        /// </summary>
        /// <param name="errorInfo">错误信息</param>
        protected virtual void ShowEntrustError(string errorInfo)
        {
            // Called after the failure sound has played. This version shows the service's error
            // text in an error dialog.
            MessageBox.Error(errorInfo, LanguageManager.BribebexError);
        }

        /// <summary>
        /// 行情左键处理
        /// </summary>
        /// <param name="info">行情信息</param>
        protected virtual void OnPriceLeftClick(QuoteLevelInfo info)
        {
            //有买价或者卖价才做响应
            if (info != null && (info.Price ?? 0) != 0 && !IsShowWarning)
            {
                // Clicking a level whose side is '1' produces a sell ('2'). Any other side value
                // produces a buy.
                var entrustBS = info.EntrustBS == '1' ? '2' : '1';
                // The price is already known to be non-null and non-zero here. It is cast to
                // double for the entrust fields.
                var entrustPrice = info.Price == null ? default(double?) : Bribebex.Core.ObjectHelper.CastTo<double>(info.Price ?? 0);

                // Keyboard mode only fills side, price and amount and waits for an explicit
                // entrust. Quick mode submits at once through FastEntrust with
                // PriceLeftClickAmount.
                if (IsKeyBoard)
                {
                    FillTradeInfo(entrustBS, entrustPrice, PriceLeftClickAmount);
                }
                else
                {
                    FastEntrust(entrustBS, entrustPrice, PriceLeftClickAmount);
                }
            }
        }

        /// <summary>
        /// 行情右键处理
        /// </summary>
        /// <param name="info">行情信息</param>
        protected virtual void OnPriceRightClick(QuoteLevelInfo info)
        {
            //有买价或者卖价才做响应
            if (info != null && (info.Price ?? 0) != 0)
            {
                // Seeds the warning editor with the clicked price and opens it. Left clicks are
                // then ignored until Enter closes the editor.
                WarningPriceTemp = (double)info.Price.Value;
                IsShowWarning = true;
                FocusedTo(FocusedElement.WarningPricePreview);
            }
        }

        protected virtual void OnWarningPricePreviewKeyDown(KeyEventArgs args)
        {
            // Enter closes the editor and returns focus to the code box. The configured
            // previous-input and next-input shortcuts are marked handled here; other keys pass on
            // unchanged.
            string shortcut = ShortcutHelper.GetShortcut(args);
            if (shortcut == "Enter")
            {
                IsShowWarning = false;
                FocusedTo(FocusedElement.StockCode);
                args.Handled = true;
            }
            else if (shortcut == ShortcutService.ShortcutRead(Constant.SHORTCUT_PREV_INPUT)?.Value || shortcut == ShortcutService.ShortcutRead(Constant.SHORTCUT_NEXT_INPUT)?.Value)
            {
                args.Handled = true;
            }
        }

        protected virtual void OnUpdateWarning(decimal newWarningPrice)
        {
            // Zero or negative clears the warning, and OnWarningPriceChanged then hides the panel.
            // In both branches the flashing stops.
            if (newWarningPrice <= 0)
                WarningPrice = null;
            else
                WarningPrice = (double)newWarningPrice;
            IsWarning = false;
        }

        protected async void OnRefresh()
        {
            // IsIdle works as a re-entry guard, so a refresh requested while one is running is
            // ignored. The code check and availability are refreshed first, then deals, then
            // orders.
            if (!IsIdle)
                return;

            IsIdle = false;
            await UpdateInputConfirmResult();

            //刷新成交
            await DayTradeService.QueryDealInfos();

            //刷新委托
            await DayTradeService.QueryEntrustInfos();
            IsIdle = true;
        }
        #endregion

        #region 事件注册
        public override void OnOpened()
        {
            //注册委托后刷新其他界面事件，用于系统独立运行时，通过快捷键修改委托及持仓信息
            DayTradeHelper.DealInfosRefresh += UpdateDealInfos;
            DayTradeHelper.EntrustInfosRefresh += UpdateEntrustInfos;

            // InitialValues sets the buy side and generic steps before any code is known. Each
            // call here starts one more consumer loop for queued snapshots.
            InitialValues();
            HandleQuoteSnapshotCocurrent();
            FocusedTo(FocusedElement.StockCode);
        }

        public override void OnClosed()
        {
            //反注册刷新委托通知
            DayTradeHelper.DealInfosRefresh -= UpdateDealInfos;
            DayTradeHelper.EntrustInfosRefresh -= UpdateEntrustInfos;

            base.OnClosed();
        }

        protected override void RegisterMessages()
        {
            SubscribeMessage<ShortcutMessage>(d =>
            {
                //只处理来源于当前模块的快捷键
                HandleShortcut(d.Shortcut);
            }, d => d.Source == this);

            // Delayed-withdraw requests are accepted only when their Source is this panel and
            // their GroupId matches, the two values DelayWithdraw gives its window. They run on
            // the publishing thread.
            SubscribeMessage<DayTradeDelayWithdrawMessage>(d =>
            {
                HandleDelayWithdraw(d.EntrustNo, d.ExchangeType, d.EntrustProp);
            }, d => d.GroupId == GroupId && d.Source == this,ThreadOption.PublisherThread);

            //加载行情至缓存中，用于缓存更新股票信息
            QuaberixContext.QuoteAdapter.OnPublished +=
                (sender, quote) =>
                {
                    //记录行情，并等待处理
                    _collection.Add(quote);
                };
        }

        protected override async System.Threading.Tasks.Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Returns whether the shortcut was consumed. Stock-code and fast-entrust types are
            // dispatched by type; a matching type whose object is not the expected class leaves
            // the result false. All other shortcuts go by key, and unknown keys go to the base
            // handler.
            var result = false;

            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                if (shortcut is StockCodeShortcut scs)
                {
                    HandleStockCodeShortcut(scs);
                    result = true;
                }
            }
            else if (shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                if (shortcut is FastEntrustShortcut scs)
                {
                    HandleFastEntrustShortcut(scs);
                    result = true;
                }
            }

            //具体快捷键处理对于各个功能的实现
            else
            {
                switch (shortcut.Key)
                {
                    case "PrevInput":
                        //聚焦上一个
                        MoveFocusHelper.MovePrevFocus(shortcut.Source);
                        result = true;
                        break;

                    case "NextInput":
                        //聚焦下一个
                        MoveFocusHelper.MoveNextFocus(shortcut.Source);
                        result = true;
                        break;
                    
                    case "WithdrawChecked":
                        //撤销选中
                        OnWithdrawChecked();
                        result = true;
                        break;

                    case "WithdrawBuy":
                        //撤买
                        OnWithdrawBuy();
                        result = true;
                        break;

                    case "WithdrawSell":
                        //撤卖
                        OnWithdrawSell();
                        result = true;
                        break;

                    case "WithdrawLast":
                        //撤上
                        OnWithdrawLast();
                        result = true;
                        break;

                    case "WithdrawAll":
                        //全撤
                        OnWithdrawAll();
                        result = true;
                        break;

                    case "FocusCode":
                        //聚焦代码
                        FocusedTo(FocusedElement.StockCode);
                        result = true;
                        break;

                    case ShortcutKey.BoxFreshDayTradeInterface:
                        //刷新界面
                        ShortcutPublish(shortcut);
                        result = true;
                        break;

                    case ShortcutKey.BoxFilterEntrust:
                        //委托过滤
                        ShortcutPublish(shortcut);
                        result = true;
                        break;

                    case "Refresh":
                        //刷新可用
                        OnRefresh();
                        result = true;
                        break;

                    case "ExpandShortcut":
                        //收放
                        IsExpanded = !IsExpanded;
                        result = true;
                        break;
                    case "EntrustBuyShortcut":

                        // Buy and sell shortcuts act only in keyboard mode. In quick mode the
                        // result stays false and the Enter fallback below still applies.
                        if (!IsKeyBoard)
                            break;

                        OnEntrust('1');
                        result = true;
                        break;
                    case "EntrustSellShortcut":
                        if (!IsKeyBoard)
                            break;

                        OnEntrust('2');
                        result = true;
                        break;
                    default:
                        result = await base.HandleShortcut(shortcut);
                        break;
                }
            }

            // Fallback for any Enter not consumed above: focus moves to the next input.
            if (!result && shortcut.Value == "Enter")
            {
                MoveFocusHelper.MoveNextFocus(shortcut.Source);
                result = true;
            }

            return result;
        }

        public override LayoutInfo GetLayoutInfo()
        {
            // The two keys written here are the same ones RestoreLayout reads back.
            var result = base.GetLayoutInfo();
            result.ViewModelSettings.Add("DayTradeStockCode", StockCode);
            result.ViewModelSettings.Add("IsExpanded", IsExpanded);

            return result;
        }

        public override void RestoreLayout(LayoutInfo layoutInfo)
        {
            // Only StockCode is restored; QuoteCode and the check result are not rebuilt here. The
            // code therefore stays invalid until it is completed and checked again.
            IsExpanded = Bribebex.Core.ObjectHelper.CastTo<bool>(layoutInfo.ViewModelSettings["IsExpanded"], false);
            StockCode = layoutInfo.ViewModelSettings["DayTradeStockCode"]?.ToString();
            base.RestoreLayout(layoutInfo);
        }
        #endregion

        #region 方法
        protected override void InitDayTradeService()
        {
            // After the service is re-initialised, income data is reloaded only while a validated
            // code is loaded.
            base.InitDayTradeService();

            if (IsValidCode())
                InitIncomeInfo();
        }
        /// <summary>
        /// 委托价格修改事件
        /// </summary>
        protected virtual void OnEntrustPriceChanged()
        {
            UpdateEntrustBalance();
        }

        /// <summary>
        /// 委托数量修改事件
        /// </summary>
        protected virtual void OnEntrustAmountChanged()
        {
            UpdateEntrustBalance();
        }

        /// <summary>
        /// 最新价格
        /// </summary>
        protected virtual void OnLastPriceChanged()
        {
            // Runs on whichever thread set LastPrice, including the quote consumer thread. A null
            // price is passed as 0.
            TriggerWarning(LastPrice ?? 0);
        }

        /// <summary>
        /// 委托方向修改事件
        /// </summary>
        protected virtual void OnEntrustBSChanged()
        {
        }

        protected virtual void OnWarningPriceChanged()
        {
            // 判断价格是否已经突破警戒线
            // 如果当前价格与设置的预警价格相等时，处理为突破
            
            var price = WarningPrice;
            // LastPrice is compared only at the moment the warning is set. Later price moves do
            // not change WarnDirection.
            var quote = LastPrice;

            //判断是否显示预警价格委托
            ShowWarningPanel = Bribebex.Core.DoubleHelper.DoubleGreaterThan(price??0, 0);

            if (ShowWarningPanel)
            {
                //价格大于预警价：向上突破记为1
                //价格小于预警价：向下突破记为-1
                //价格相等，则认为是0
                WarnDirection = price == quote ? 0 : (price > (quote ?? 0) ? 1 : -1);
            }
        }

        /// <summary>
        /// 设置初始值
        /// </summary>
        protected virtual void InitialValues()
        {
            // Buy is the default side. The steps use an empty type and exchange until a code is
            // validated and UpdateEntrustPriceInterval and UpdateEntrustAmountInterval replace
            // them.
            EntrustBS = '1';
            this.EntrustAmountInterval = TradeHelper.GetAmountStep("", "", DayTradeService.NodeType);
            this.EntrustPriceInterval = TradeHelper.GetPriceStep("", "", DayTradeService.NodeType);
        }

        /// <summary>
        /// 股票代码处理, 第一步就是股票代码确定、冲正后的股票代近
        /// 委托价格默认为最新价格
        /// 委托数量根据不同的股票类型有所不同
        /// </summary>
        /// <returns></returns>
        protected virtual async Task HandleCodeCompleted(QuoteCode quoteCode = null)
        {
            // A QuoteCode passed by a shortcut switch fixes the market directly. Typed codes look
            // for an exchange in the position list first, then in the T0 stock list. Lookup errors
            // are swallowed, so the exchange may still be empty when the check is called.
            if (quoteCode != null)
            {
                QuoteCode = quoteCode;
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            }
            else
            {
                //先从持仓信息中取
                try
                {
                    ExchangeType = this.DayTradeService.PositionStockInfos.FirstOrDefault(x => x.StockCode == this.StockCode)?.ExchangeType;
                    if (string.IsNullOrEmpty(ExchangeType))
                    {
                        var t0info = DayTradeT0StocksService.GetDayTradeT0Stocks().FirstOrDefault(x => x.ProdCode == this.StockCode);

                        if (t0info != null)
                            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(t0info.MarketCode);
                    }
                }
                catch
                {
                }
            }

            // A failed check resets the panel. For error number 10015 only a placeholder name is
            // set; any other error shows the service text in a dialog. In both cases inputs and
            // loaded data are cleared and focus returns to the code box.
            var reply = await DayTradeService.CheckStockCode(StockCode, ExchangeType);
            if (reply.HasError)
            {
                if (reply.ErrorNo == 10015)
                {
                    StockName = "暂无股票信息";
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo, LanguageManager.BribebexError);
                }

                ClearInput();
                ClearAuxiliary();

                FocusedTo(FocusedElement.StockCode);
                return;
            }

            // When no QuoteCode is set, one is built from the exchange returned by the check, and
            // that exchange replaces any guessed one.
            if (QuoteCode == null)
            {
                ExchangeType = reply.Response.ExchangeType;
                var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(ExchangeType);
                QuoteCode = new QuoteCode() { ProdCode = StockCode, MarketCode = marketCode };
            }

            // Focus moves only after all stock data, including the awaited availability, has
            // loaded.
            await InitialStockCodeInfo(reply.Response);

            FocusedTo(CodeValidFocusedElement);
        }

        /// <summary>
        /// 委托价格默认为行情最新价格
        /// </summary>
        protected virtual void SetDefaultEntrustPrice()
        {
            // Called after InitMarketInfo, so LastPrice already holds the snapshot price or the
            // check-reply price.
            this.EntrustPrice = this.LastPrice;
        }

        /// <summary>
        /// 优先加载用户指定委托数量(预警参数设置的)
        /// 参数设置为空，则根据委托信息长度判断
        /// 委托数量输入框有任何清空，都会自动填写默认数量
        /// </summary>
        protected virtual void SetDefaultEntrustAmount()
        {
            // Example with minimum 100 and step 100: a setting of 250 becomes 200 (floored), 50
            // becomes 100 (raised to the minimum), and 0 stays 0. The result goes into both
            // EntrustAmount and DefaultAmount.
            int tradingLimit = 0;
            var argument = ConfigDefaultAmount;
            if (argument != 0)
            {
                tradingLimit = TradeHelper.GetAmountMin(StockType, ExchangeType, this.DayTradeService.NodeType);
                argument = ConfigDefaultAmount < tradingLimit ? tradingLimit : Utility.Round(argument, this.EntrustAmountInterval, RoundType.Floor);
            }

            EntrustAmount = DefaultAmount = argument;
        }

        /// <summary>
        /// 清空输入
        /// </summary>
        protected virtual void ClearInput()
        {
            // Clears only the order inputs. The loaded code and its data stay.
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this.DefaultAmount = null;
        }

        /// <summary>
        /// 清空辅助信息
        /// </summary>
        protected virtual void ClearAuxiliary()
        {
            // InputConfirmResult and QuoteCode are nulled first so IsValidCode is false when the
            // lists refresh below. That refresh empties the deal and order lists and sets the
            // enable amounts to null.
            InputConfirmResult = null;
            QuoteCode = null;
            StockName = null;
            ExchangeType = null;

            StockType = null;
            EnableBuyAmount = null;
            EnableSellAmount = null;

            UpdateDealInfos();
            UpdateEntrustInfos();
            IncomeInfo = null;

            // Clearing WarningPrice first hides the warning panel, so resetting LastPrice
            // afterwards cannot set IsWarning.
            WarningPrice = null;
            UpPrice = null;
            DownPrice = null;
            LastPrice = null;
            OpenPrice = null;
            PreClosePrice = null;
            UpDownPercent = null;
        }

        protected virtual void FillTradeInfo(char? entrustBS, double? entrustPrice, int? entrustAmount)
        {
            // A null side keeps the current one; stock-code shortcuts pass null.
            EntrustBS = entrustBS ?? EntrustBS;
            this.EntrustPrice = entrustPrice;

            if (IsFillWithPosition && IncomeInfo != null)
            {
                var positionAmount = IncomeInfo.PositionAmount;
                // Replaces the amount with the whole position when the order reduces it. Long 300
                // with a sell, or short -300 with a buy, both give 300.
                if (positionAmount > 0 && EntrustBS == '2'
                    || positionAmount < 0 && EntrustBS == '1')
                    entrustAmount = Math.Abs(positionAmount);
            }

            if (entrustAmount != null)
                entrustAmount = Utility.Round(entrustAmount.Value, this.EntrustAmountInterval, RoundType.Floor);

            EntrustAmount = entrustAmount;

            // Focus always goes to the price box, whatever the mode.
            FocusedTo(FocusedElement.EntrustPrice);
        }

        /// <summary>
        /// 定位控件界面
        /// </summary>
        /// <param name="element">控件</param>
        protected virtual void FocusedTo(FocusedElement element)
        {
            this.FocusedElement = element;
        }

        /// <summary>
        /// 判断代码是否有效
        /// </summary>
        protected bool IsValidCode()
        {
            // All three must hold: a QuoteCode exists, its ProdCode matches the typed code, and a
            // check result is stored. Clearing any one of them invalidates the code.
            return QuoteCode != null && this.StockCode == QuoteCode.ProdCode && _inputConfirmResult != null;
        }

        /// <summary>
        /// 异步处理行情
        /// </summary>
        protected void HandleQuoteSnapshotCocurrent()
        {
            // Starts a consumer that blocks on the queue and handles snapshots one by one off the
            // UI thread. By BlockingCollection semantics, the loop ends only if adding to the
            // collection is marked complete.
            Task.Factory.StartNew(() =>
                {
                    foreach (var snapshot in _collection.GetConsumingEnumerable())
                    {
                        HandleSnapshot(snapshot);
                    }
                });
        }

        /// <summary>
        /// 处理行情
        /// </summary>
        /// <param name="snapshot"></param>
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            // 查询行情的时候，没有传市场类型，会查询到同品种的多个市场的行情
            // 有行情改用品种+市场类型  进行查询

            var exchangeType= Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            // Ignored unless a validated code is loaded and both the product code and the exchange
            // derived from the snapshot's market match.
            if (IsValidCode() && snapshot.ProdCode == StockCode && exchangeType == ExchangeType)
            {
                LastPrice = (double)snapshot.LastPrice;
                // ChangePct is divided by 100: 2.5 becomes 0.025.
                UpDownPercent = (double)snapshot.ChangePct / 100;

                // Previous close, open and the price limits are reloaded only when the snapshot's
                // market differs from the stored one, and the stored market is then updated. Later
                // snapshots for the same market update only the last price and the change.
                if (snapshot.MarketCode != QuoteCode.MarketCode)
                {
                    QuoteCode.MarketCode = snapshot.MarketCode;

                    PreClosePrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.PreClose);
                    OpenPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.OpenPrice);
                    UpPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.UpPrice);
                    DownPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.DownPrice);
                }
            }
        }

        /// <summary>
        /// 依据股票代码初始化相关信息
        /// </summary>
        /// <returns></returns>
        protected async Task InitialStockCodeInfo(Bribebex.TradeApi.InputConfirmResponse inputConfirm)
        {
            // The check result is stored first because IsValidCode depends on it, and through it
            // the list and availability updates below.
            InputConfirmResult = inputConfirm;

            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            // The steps are set before InitMarketInfo, whose precision fallback reads
            // EntrustPriceInterval, and before SetDefaultEntrustAmount, which floors to the amount
            // step.
            UpdateEntrustPriceInterval();
            UpdateEntrustAmountInterval();
            InitMarketInfo();
            InitIncomeInfo();
            UpdateDealInfos();
            UpdateEntrustInfos();
            // The default price needs LastPrice from InitMarketInfo. The availability query below
            // needs both LastPrice and IncomeInfo, which InitIncomeInfo has just loaded.
            SetDefaultEntrustPrice();

            await UpdateEnableAmount();

            // The default amount is set only after availability has been awaited. The instrument
            // is then linked to the group and subscribed for snapshot pushes.
            SetDefaultEntrustAmount();
            MarketRelation();
            SubscribeStockCode();
        }

        /// <summary>
        /// 更新委托价格的小数位及递增价
        /// </summary>
        protected void UpdateEntrustPriceInterval()
        {
            EntrustPriceInterval = TradeHelper.GetPriceStep(StockType, ExchangeType, DayTradeService.NodeType);
        }

        /// <summary>
        /// 更新委托数量的小数位及递增量
        /// </summary>
        protected void UpdateEntrustAmountInterval()
        {
            EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, DayTradeService.NodeType);
        }

        /// <summary>
        /// 初始化市场相关信息 - 最新价格，小数位，涨跌幅
        /// </summary>
        protected void InitMarketInfo()
        {
            // Uses the cached snapshot when one exists and adopts its market code. Otherwise it
            // falls back to the prices in the check reply and leaves previous close, open and
            // change as they were.
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode, null);
            if (snapshot != null)
            {
                this.QuoteCode.MarketCode = snapshot.MarketCode;
                LastPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.LastPrice);
                UpDownPercent = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.ChangePct) / 100;

                PreClosePrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.PreClose);
                OpenPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.OpenPrice);
                UpPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.UpPrice);
                DownPrice = Bribebex.Core.ObjectHelper.CastTo<double>(snapshot.DownPrice);

                PricePrecision = snapshot.MarketInfo?.PricePrecision ?? Utility.GetPrecision(EntrustPriceInterval);
            }
            else
            {
                LastPrice = InputConfirmResult.LastPrice;
                UpPrice = InputConfirmResult.UpPrice;
                DownPrice = InputConfirmResult.DownPrice;

                PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
            }
        }

        /// <summary>
        /// 初始化交易收益信息
        /// </summary>
        protected void InitIncomeInfo()
        {
            // While this is null, OnEntrust stops without sending and the enable-buy amount stays
            // null.
            this.IncomeInfo = DayTradeService.GetStockIncomeInfo(StockCode, ExchangeType);
        }

        /// <summary>
        /// 更新成交列表
        /// </summary>
        protected void UpdateDealInfos()
        {
            // 在有代码有持仓的情况下，成交列表从服务中获取
            if (!IsValidCode())
            {
                // For an invalid code the existing list is emptied in place. For a valid code a
                // new collection replaces it, and bindings pick that up through the property
                // change.
                DealInfos.Clear();
                return;
            }
            var dealInfos = DayTradeService.GetStockDealInfos(StockCode, ExchangeType);
            DealInfos = new ObservableCollection<IDealQryResponse>(dealInfos);
        }

        /// <summary>
        /// 更新委托列表
        /// </summary>
        protected async void UpdateEntrustInfos()
        {
            // async void, so callers such as ClearAuxiliary and the OnlyShowCanCancel setter do
            // not wait for the availability refresh at the end.
            if (!IsValidCode())
            {
                lock (EntrustInfoLocker)
                {
                    EntrustInfos.Clear();
                }
            }
            else
            {
                //更新委托信息
                var entrustInfos = DayTradeService.GetStockEntrustInfos(StockCode, ExchangeType);
                if (OnlyShowCanCancel)
                {
                    entrustInfos = entrustInfos.FindAll(i => i.CanCancel);
                }

                EntrustInfos = new ObservableCollection<IEntrustQryResponse>(entrustInfos);
            }
            // Every list refresh, including those raised through DayTradeHelper's refresh event,
            // also recomputes the enable amounts.
            await UpdateEnableAmount();
        }

        /// <summary>
        /// 更新可用数量
        /// </summary>
        protected async Task UpdateEnableAmount()
        {
            // Buy first, then sell, each awaiting its own query.
            await UpdateEnableBuyAmount();
            await UpdateEnableSellAmount();
        }

        /// <summary>
        /// 港股怎样关联
        /// </summary>
        protected void MarketRelation()
        {
            // The code is published to this panel's group only when market relation is on.
            if (DayTradeMarketRelation)
            {
                var message = new H5QuoteCodeMessage()
                {
                    QuoteCode = this.QuoteCode,
                    GroupId = this.GroupId
                };

                EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
            }
        }

        /// <summary>
        /// 注册行情交易
        /// </summary>
        protected void SubscribeStockCode()
        {
            QuoteHelper.SubscribeSnapshot(QuoteCode, this, SubscribeType.Once, null);
        }

        /// <summary>
        /// 更新可用买
        /// </summary>
        protected async Task UpdateEnableBuyAmount()
        {
            // Null when the code is invalid, income data is missing, or no non-zero price is
            // available.
            if (!IsValidCode() || IncomeInfo == null)
            {
                EnableBuyAmount = null;
                return;
            }

            var price = QueryPrice ?? 0;
            if (Bribebex.Core.DoubleHelper.DoubleEquals(price, 0))
            {
                EnableBuyAmount = null;
                return;
            }

            //通过查询可用来获取，要判断查询数量与收益数量大小
            var reply = await DayTradeService.EnableBuyQuery(StockCode, ExchangeType, price);
            if (!reply.HasError)
            {
                var amount = reply.Response.EnableBuyAmount;
                // For StockTypes.港股通三方代码 and for T0 stocks the queried amount is used as it is.
                // Other stocks are capped by the income's day buy amount: a query of 1000 with 600
                // in the income data gives 600. On a query error the previous value stays.
                if (StockType == StockTypes.港股通三方代码 || DayTradeT0StocksService.IsDayTradeT0Stock(QuoteCode))
                {
                    EnableBuyAmount = amount;
                }
                else
                {
                    EnableBuyAmount = Math.Min(amount, IncomeInfo.HodiernalEnableBuyAmount);
                }
            }
        }

        /// <summary>
        /// 更新可用卖
        /// </summary>
        protected async Task UpdateEnableSellAmount()
        {
            if (!IsValidCode())
            {
                this.EnableSellAmount = null;
                return;
            }

            // For the same two kinds of stock, the sell amount comes from a price-based query
            // using the stored check result. Otherwise it is the income's day sell amount, or null
            // when income data is missing.
            if (StockType == StockTypes.港股通三方代码 || DayTradeT0StocksService.IsDayTradeT0Stock(QuoteCode))
            {
                var price = QueryPrice ?? 0;
                if (Bribebex.Core.DoubleHelper.DoubleEquals(price, 0))
                {
                    this.EnableSellAmount = null;
                    return;
                }

                this.EnableSellAmount = await DayTradeService.GetSellEnableAmount(InputConfirmResult, price);
            }
            else
            {
                this.EnableSellAmount = IncomeInfo?.HodiernalEnableSellAmount;
            }
        }

        /// <summary>
        /// 委托价格*委托数量*最小交易单位(前端显示计算，为方便查看而使用，意义不大)
        /// </summary>
        protected void UpdateEntrustBalance()
        {
            // Example: amount 3, an amount unit step of 100 and price 10.5 give 3 × 100 × 10.5 =
            // 3150. A null amount or price makes the balance null.
            var amountUnitStep = Bribebex.PBOXFAST.Infrastructure.TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, DayTradeService.NodeType);
            double? tempAmount = EntrustAmount * amountUnitStep;
            var price = EntrustPrice;
            EntrustBalance = tempAmount * price;
        }

        /// <summary>
        /// 委托信息验证
        /// </summary>
        /// <returns>输入是否合法</returns>
        protected bool CheckInput()
        {
            // Short-circuits, so only the first failing check shows its message and moves focus.
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount();
        }

        protected bool CheckStockCode()
        {
            if (!IsValidCode())
            {
                MessageBox.Info(ERROR_STOCK_CODE, LanguageManager.BribebexInfomation);
                FocusedTo(FocusedElement.StockCode);
                return false;
            }

            return true;
        }

        protected bool CheckEntrustPrice()
        {
            // Null, zero and negative prices fail. Focus returns to the price box only in keyboard
            // mode.
            if (EntrustPrice == null || Bribebex.Core.DoubleHelper.DoubleLessThanEquals(EntrustPrice.Value, 0))
            {
                MessageBox.Info(ERROR_ENTRUST_PRICE, LanguageManager.BribebexInfomation);
                if (IsKeyBoard)
                    FocusedTo(FocusedElement.EntrustPrice);
                return false;
            }

            return true;
        }

        protected bool CheckEntrustAmount()
        {
            // Null and non-positive amounts fail. The amount box that receives focus depends on
            // the mode.
            if (EntrustAmount == null || EntrustAmount <= 0)
            {
                MessageBox.Info(ERROR_ENTRUST_AMOUNT, LanguageManager.BribebexInfomation);
                var focusedElement = IsKeyBoard ? FocusedElement.EntrustAmount : FocusedElement.FastEntrustAmount;
                FocusedTo(focusedElement);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 委托确认
        /// </summary>
        /// <returns>确认按钮</returns>
        protected bool ConfirmEntrust()
        {
            // Null price and amount are shown as 0. When called from OnEntrust, CheckInput has
            // already rejected them.
            var vm = new DayTradeEntrustConfirmViewModel()
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustPrice = EntrustPrice ?? 0,
                EntrustAmount = EntrustAmount ?? 0
            };

            // ShowDialog returns a nullable bool, so a closed window or cancel (false or null)
            // both stop the order.
            return WindowManager.ShowDialog(vm) == true;
        }

        /// <summary>
        /// 委托成功提醒
        /// </summary>
        /// <param name="reply">委托返回</param>
        protected void NotifyEntrustSuccess(Reply reply)
        {
            // For a batch reply, the order number is shown when exactly one order succeeded and
            // the count otherwise. Any other reply is cast to Reply<EntrustResponse>.
            if (reply is Reply<BatchEntrustResponse> batchReply)
            {
                if (batchReply.Response.SuccessNum == 1)
                    MessageBox.Success(string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0001"), GetEntrustNoView(batchReply.Response.Responses[0].EntrustNo)), LanguageManager.BribebexNotice);
                else
                    MessageBox.Success(string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0002"), batchReply.Response.SuccessNum), LanguageManager.BribebexNotice);
            }
            else
            {
                var response = ((Reply<EntrustResponse>)reply).Response;
                MessageBox.Success(string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0001"), GetEntrustNoView(response.EntrustNo)), LanguageManager.BribebexNotice);
            }
        }

        /// <summary>
        /// 关注价格所代表的股票
        /// </summary>
        protected void AddOptional()
        {
            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>()
                .Publish(new OptionalStockMessage() { QuoteCode = QuoteCode, EventType = EventType.Add });
        }

        /// <summary>
        /// 清空代码
        /// </summary>
        protected void ClearCode()
        {
            // Only the code is cleared. QuoteCode remains but no longer matches, so IsValidCode
            // becomes false.
            StockCode = null;
        }

        /// <summary>
        /// 更新优质性数据
        /// </summary>
        protected async Task UpdateInputConfirmResult()
        {
            // On failure only the code is cleared and focus returns to it. On success the check
            // result and availability are refreshed, and focus goes back to the mode's input.
            var checkReply = await DayTradeService.CheckStockCode(StockCode, ExchangeType);
            if (checkReply.HasError)
            {
                ClearCode();
                FocusedElement = FocusedElement.StockCode;
                return;
            }

            InputConfirmResult = checkReply.Response;

            //重新计算可用
            await UpdateEnableAmount();

            FocusedElement = CodeValidFocusedElement;
        }


        /// <summary>
        /// 确认撤单
        /// </summary>
        protected bool ConfirmWithdraw(string message)
        {
            // Returns true at once when confirmation is off. Otherwise only a Yes answer
            // continues.
            return !NeedConfirmWithdraw || MessageBox.Confirm(message, LanguageManager.WithdrawText) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// 撤单处理
        /// </summary>
        /// <param name="batchEntrustInfos">批量撤销委托</param>
        protected async void HandleWithdraw(List<IEntrustQryResponse> batchEntrustInfos)
        {
            // Sends the whole list as one batch. The method is async void, so callers return
            // before the result arrives. The success message tells one cancelled order apart from
            // several.
            var batchWithdrawReply = await DayTradeService.BatchWithdraw(batchEntrustInfos);
            if (batchWithdrawReply.HasError)
            {
                Bribebex.PTrade.Core.Utility.PlaySound(WithdrawFailedSoundFile);
                MessageBox.Error(batchWithdrawReply.ErrorInfo, LanguageManager.BribebexError);
            }
            else
            {
                Bribebex.PTrade.Core.Utility.PlaySound(WithdrawSuccessSoundFile);
                if (NeedNotifyWithdrawSuccess)
                {
                    if (batchWithdrawReply.Response.SuccessNum == 1)
                    {
                        MessageBox.Success(string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0040")), LanguageManager.BribebexNotice);
                    }
                    else
                    {
                        MessageBox.Success(string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0041"), batchWithdrawReply.Response.SuccessNum), LanguageManager.BribebexNotice);
                    }
                }
            }
        }
        /// <summary>
        /// 更新预警相关
        /// </summary>
        /// <param name="lastPrice">最新价格</param>
        protected void TriggerWarning(double lastPrice)
        {
            // Fires when the price equals the warning price or has passed it in the recorded
            // direction. With WarnDirection 1, a price of 10.6 against a warning of 10.5 gives 0.1
            // × 1 > 0. The flag is only set here, never cleared.
            if (ShowWarningPanel && (lastPrice == WarningPrice
                || ((lastPrice - WarningPrice) * WarnDirection > 0)))
            {
                IsWarning = true;
            }
        }

        /// <summary>
        /// 注意 # 899： 冲突处理，增加锁，未获取行情前不修改成交委托列表数据。
        /// </summary>
        /// <param name="code"></param>
        protected void UpdateQuoteCode(QuoteCode code)
        {
            try
            {
                // The counter is incremented before waiting for the lock, so each queued switch
                // can tell whether a later one arrived. Example: switches A (index 1) and B (index
                // 2) wait behind another holder; A then sees a count of 2 and skips, and B sees 2
                // and loads its code.
                var index = ++_fastEntrustCount;

                //使用锁保证切换顺序
                Monitor.Enter(QuoteCodeLocker);

                //保证最后一次切换股票先得到更新
                if (index == _fastEntrustCount)
                {
                    StockCode = code.ProdCode;
                    HandleCodeCompleted(code).Wait();
                }

                //没有并发调用
                if (_fastEntrustCount == index)
                {
                    // Reset only when no later switch incremented the counter meanwhile, so
                    // indices start again from 1 after a quiet period.
                    _fastEntrustCount = 0;
                }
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

        /// <summary>
        /// 标的代码快捷键处理
        /// </summary>
        /// <param name="scs">标的代码品种</param>
        protected void HandleStockCodeShortcut(StockCodeShortcut scs)
        {
            // Runs on a pool thread. The switch first waits on QuoteCodeLocker. If the new code
            // then validated, the price comes from the requested level, the amount from the
            // shortcut or DefaultAmount, and the current side is kept.
            Task.Run(() =>
            {
                UpdateQuoteCode(scs.QuoteCode);

                if (IsValidCode())
                {
                    var price = GetHandicapPrice(scs.Handicap);
                    var amount = scs.Amount ?? DefaultAmount;
                    FillTradeInfo(null, price, amount);
                }
            });
        }

        /// <summary>
        /// 处理闪电相关快捷键
        /// </summary>
        /// <param name="fes">相关快捷键</param>
        protected void HandleFastEntrustShortcut(FastEntrustShortcut fes)
        {
            //标的代码有效才做处理
            if (IsValidCode())
            {
                var entrustBS = fes.EntrustBS;
                var price = GetHandicapPrice(fes.Handicap);
                // The amount is a fraction of the chosen side's availability: enable-buy 1000 with
                // PositionRate 0.5 gives 500. In keyboard mode FillTradeInfo then floors it to the
                // step.
                var amount = Bribebex.Core.ObjectHelper.CastTo<int>((entrustBS == '1' ? EnableBuyAmount : EnableSellAmount) * fes.PositionRate);

                //委托询问
                if (IsKeyBoard)
                {
                    FillTradeInfo(entrustBS, price, amount);
                }
                else
                {
                    FastEntrust(entrustBS, price, amount);
                }
            }
        }

        /// <summary>
        /// 快速委托，不启用窗口时使用
        /// 行情快速委托处理
        /// </summary>
        /// <param name="entrustBS">委托方向</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustAmount">委托数量</param>
        protected void FastEntrust(char entrustBS, double? entrustPrice, int? entrustAmount)
        {
            // A null amount becomes 0, which CheckEntrustAmount rejects. A null price is rejected
            // by CheckEntrustPrice, so neither case sends an order.
            this.EntrustPrice = entrustPrice;
            this.EntrustAmount = entrustAmount ?? 0;
            OnEntrust(entrustBS);
        }

        /// <summary>
        /// 不同快捷键对应的委托价
        /// </summary>
        /// <param name="handicap">盘口档位</param>
        /// <returns></returns>
        protected double? GetHandicapPrice(Handicap handicap)
        {
            // Handicap.None gives null, meaning no price. Any other level is read from the quote
            // cache for the loaded code.
            double? price = null;

            if (handicap != Handicap.None)
            {
                price = QuoteHelper.GetHandicapPrice(QuoteCode.ProdCode, QuoteCode.MarketCode, handicap);
            }
            return price;
        }

        /// <summary>
        /// 撤销选中处理
        /// </summary>
        protected void OnWithdrawChecked()
        {
            IEntrustQryResponse entrustInfo = SelectedEntrustInfo;
            // Nothing happens without a selected order. In delay mode the delay window opens
            // directly, with no confirmation and no CanCancel check here. Otherwise confirmation
            // comes first, and a non-cancellable order is then refused with a message.
            if (entrustInfo == null)
                return;
            if (DayTradeDelayWithdraw)
            {
                DelayWithdraw(entrustInfo);
            }
            else
            {
                //确认撤单
                var message = string.Format(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0042"), GetEntrustNoView(entrustInfo.EntrustNo));
                if (ConfirmWithdraw(message))
                {
                    // 不能撤单的委托给出提示
                    if (!entrustInfo.CanCancel)
                    {
                        MessageBox.Info(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0048"), LanguageManager.BribebexInfomation);
                        return;
                    }

                    var batchEntrustInfos = new List<IEntrustQryResponse>() { entrustInfo };
                    HandleWithdraw(batchEntrustInfos);
                }
            }
        }

        protected void DelayWithdraw(IEntrustQryResponse entrustInfo)
        {
            // Source and group are set so that a DayTradeDelayWithdrawMessage carrying them passes
            // the filter registered in RegisterMessages.
            DayTradeDelayWithdrawViewModel dwvm = new DayTradeDelayWithdrawViewModel()
            {
                Source = this,
                StockCode = entrustInfo.StockCode,
                StockName = entrustInfo.StockName,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustBS = entrustInfo.EntrustBS,
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                EntrustType = entrustInfo.EntrustType
            };
            dwvm.UpdateGroup(GroupId);
            WindowManager.ShowWindow(dwvm);
        }

        protected void HandleDelayWithdraw(string entrustNo, string exchangeType, string entrustProp)
        {
            // The message carries only the order number, exchange and order property, so the batch
            // item holds just those three fields.
            var entrustInfo = new EntrustQryResponse() { EntrustNo = entrustNo, ExchangeType = exchangeType, EntrustProp = entrustProp };
            var batchEntrustInfos = new List<IEntrustQryResponse>();
            batchEntrustInfos.Add(entrustInfo);
            HandleWithdraw(batchEntrustInfos);
        }

        /// <summary>
        /// 撤上处理
        /// </summary>
        protected void OnWithdrawLast()
        {
            // Confirmation is asked before the list is searched. The first cancellable order, in
            // the list's current order, is withdrawn.
            if (ConfirmWithdraw(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0043")))
            {
                IEntrustQryResponse entrustInfo = null;
                lock (EntrustInfoLocker)
                {
                    entrustInfo = EntrustInfos.FirstOrDefault(e => e.CanCancel);
                }

                if (entrustInfo == null)
                {
                    MessageBox.Info(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0031"), LanguageManager.BribebexInfomation);
                    return;
                }

                //撤销委托列表
                var batchEntrustInfos = new List<IEntrustQryResponse>() { entrustInfo };
                HandleWithdraw(batchEntrustInfos);
            }
        }

        /// <summary>
        /// 撤买处理
        /// </summary>
        protected void OnWithdrawBuy()
        {
            if (ConfirmWithdraw(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0044")))
            {
                //撤销委托列表
                var batchEntrustInfos = new List<IEntrustQryResponse>();
                lock (EntrustInfoLocker)
                {
                    // Cancellable buy orders ('1') are copied under the lock, and that copy is
                    // what gets sent.
                    batchEntrustInfos = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '1').ToList();
                }

                // An empty selection shows a message instead of sending an empty batch.
                if (batchEntrustInfos.Count <= 0)
                {
                    MessageBox.Info(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0031"), LanguageManager.BribebexInfomation);
                    return;
                }
                HandleWithdraw(batchEntrustInfos);
            }
        }

        /// <summary>
        /// 撤卖处理
        /// </summary>
        protected void OnWithdrawSell()
        {
            if (ConfirmWithdraw(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0045")))
            {
                //撤销委托列表
                var batchEntrustInfos = new List<IEntrustQryResponse>();
                lock (EntrustInfoLocker)
                {
                    // Same as the buy case, for cancellable sell orders ('2').
                    batchEntrustInfos = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '2').ToList();
                }
                if (batchEntrustInfos.Count <= 0)
                {
                    MessageBox.Info(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0031"), LanguageManager.BribebexInfomation);
                    return;
                }

                HandleWithdraw(batchEntrustInfos);
            }
        }
        protected void OnWithdrawAll()
        {
            if (ConfirmWithdraw(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0046")))
            {
                //撤销委托列表
                var batchEntrustInfos = new List<IEntrustQryResponse>();
                lock (EntrustInfoLocker)
                {
                    // Every cancellable order on either side goes into one batch.
                    batchEntrustInfos = EntrustInfos.Where(e => e.CanCancel).ToList();
                }
                if (batchEntrustInfos.Count <= 0)
                {
                    MessageBox.Info(LanguageManager.GetLanguageKeyValue(LanguageManager.PMESSAGE + "0031"), LanguageManager.BribebexInfomation);
                    return;
                }

                HandleWithdraw(batchEntrustInfos);
            }
        }
        #endregion
    }
}
