/*
 * Drives a multi-account stock order tab: a code, side, price and allocation rule are entered
 * once, and the quantity is spread over the checked accounts before one order per account is sent.
 * Selecting a code runs a stock-info query whose reply sets the type, exchange, steps and a quoted
 * price. Changes to price, side or entrust property re-query every account's buyable or sellable
 * amount, and that query ends in SplitByAmount, which writes each account's EntrustAmount.
 * EntrustCommand validates the inputs, optionally breaks accounts into child orders, asks for
 * confirmation when configured, sends the orders in turn and reports the counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多账户交易
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulAccountTradeViewModel", typeof(IPlugin))]
    // The multi-account screen (MulAccountViewModel) asks for this tab under 001's Constant.MULACCOUNT_J_TRADE.
    [Export(Constant.MULACCOUNT_J_TRADE, typeof(IPlugin))]
    public class MulAccountTradeViewModel : Core.Plugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Compared with the ErrorNo of the stock-info reply in StockCodeSelectedCommand. A match
        /// only clears the view and returns focus to the code box; any other error number is shown
        /// in an error box.
        /// </summary>
        private const int StockNotExistError = 101015;

        /// <summary>
        /// Limit and reference prices of the chosen code, copied from the quote snapshot in
        /// UpdatePrice and zeroed by ClearView. _LastPrice takes the snapshot's PreClose, not a
        /// live price, and is the base of the deviation check in ValidateForSendEntrust. _UpPrice
        /// and _DownPrice stand in for the order price of market-type properties in AssetRatio
        /// allocation. When no snapshot is found, UpdatePrice leaves the previous values in place.
        /// </summary>
        private decimal _LastPrice, _UpPrice, _DownPrice;
        /// <summary>
        /// Holds LastPrice from the stock-info reply; AssetRatio allocation falls back to it when
        /// the limit price for the current side is 0.
        /// </summary>
        private double _P;
        /// <summary>
        /// Name from the stock-info reply, read only when the confirmation dialog rows are built.
        /// </summary>
        private string _stockName;
        private SettingService _settingService;
        /// <summary>
        /// Menu id handed over by CurrGroupChanged; each order derives its entrust way and station
        /// string from it in SendEntrust. It is stored only after every account of the new group
        /// has been registered with the data service.
        /// </summary>
        private int _toolMenuId;
        /// <summary>
        /// Guards the writes of the EnableBalance and EnableAmount totals in CalTotalEnableBalance,
        /// CalTotalEnableAmount and UpdateMulAccountInfo.
        /// </summary>
        private object _lockObj;
        /// <summary>
        /// Overwritten for each account in ValidIfSplitedSecuOrder and ProcessSplitAccount, so
        /// after a loop it holds only the last account's result; read it right after it is
        /// assigned.
        /// </summary>
        private bool _isAutoSplit;
        /// <summary>
        /// Starts true in the constructor and is replaced in OnOpened by a configuration read.
        /// While false, IsSelectedAll and ItemCheckedCommand refuse to check accounts whose
        /// SecuUser.NodeType differs from the others.
        /// </summary>
        private bool _allowMixedNodeType;
        /// <summary>
        /// Read in OnOpened. ProcessSplitAccount refuses to split an account whose split list has
        /// more entries than this, and SplitAccountInfos then blocks the whole submission.
        /// </summary>
        private int _maxSplitCount;

        #region 绑定属性

        /// <summary>
        /// 债券期限
        /// </summary>
        public int? BondTerm
        {
            get { return GetValue(() => BondTerm); }
            set { SetValue(() => BondTerm, value); }
        }

        /// <summary>
        /// 资金占用天数
        /// </summary>
        public int? FundUsedDays
        {
            get { return GetValue(() => FundUsedDays); }
            set { SetValue(() => FundUsedDays, value); }
        }

        /// <summary>
        /// 交易市场（深交所上交所...）
        /// </summary>
        public string ExchangeType
        {
            get { return this.GetValue(() => this.ExchangeType); }
            set { this.SetValue(() => this.ExchangeType, value); }
        }

        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// Unit label for the amount box, taken from TradeHelper.GetAmountUnit for the current
        /// type, exchange and node type. OnOpened seeds it for the default buy property on the SH
        /// exchange, and UpdatePrice and ItemCheckedCommand refresh it.
        /// </summary>
        public string EntrustAmountUnit
        {
            get { return this.GetValue(() => this.EntrustAmountUnit); }
            set { this.SetValue(() => this.EntrustAmountUnit, value); }
        }

        /// <summary>
        /// 账号集合
        /// </summary>
        public ObservableCollection<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set
            {
                // A new account collection changes which accounts are checked and what they can
                // trade. The balance total is therefore summed again, and each account's buyable
                // amount (side '1') or sellable amount is queried again; that query ends in
                // SplitByAmount.
                SetValue(() => AccountInfos, value, () =>
                {
                    CalTotalEnableBalance();
                    if (EntrustBS == '1')
                    {
                        UpdateSplitByAmount();
                    }
                    else
                    {
                        UpdateSellSplitByAmount();
                    }
                });
            }
        }

        /// <summary>
        /// Select-all toggle for the account list. Its setter checks or unchecks every account,
        /// then recomputes both totals and the allocation.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value, () =>
                {
                    // While mixed node types are barred, selecting all is refused when any
                    // account's NodeType differs from the first one. Setting IsSelectedAll back to
                    // false re-enters this setter with false, which unchecks every account and
                    // recomputes the totals; the return then stops the outer pass.
                    if (!_allowMixedNodeType && value && AccountInfos != null && AccountInfos.Count > 0)
                    {
                        var firstNodeType = AccountInfos[0].SecuUser.NodeType;
                        if (AccountInfos.Any(account => account.SecuUser.NodeType != firstNodeType))
                        {
                            MessageBox.Info("请选择相同类型的账户！", "提示");
                            IsSelectedAll = false;
                            return;
                        }
                    }

                    foreach (var accountInfo in AccountInfos)
                    {
                        accountInfo.IsChecked = value;
                    }

                    // Totals are summed from scratch here rather than adjusted one account at a
                    // time as in ItemCheckedCommand, because every account may have changed state
                    // at once.
                    CalTotalEnableBalance();
                    CalTotalEnableAmount();
                    SplitByAmount();
                });
            }
        }

        /// <summary>
        /// Text of the code box. Clearing it empties prices, amounts and steps through ClearView; a
        /// non-empty value alone does nothing, because the stock is chosen by
        /// StockCodeSelectedCommand.
        /// </summary>
        public string Text
        {
            get { return GetValue(() => Text); }
            set
            {
                SetValue(() => Text, value, () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        ClearView();
                    }
                });
            }
        }

        /// <summary>
        /// 当前行情信息
        /// </summary>
        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        /// <summary>
        /// Order side: '1' is buy and every other value is handled as sell, with '2' being the
        /// value tested in UpdatePrice and ValidateForSendEntrust. A change reprices from quotes,
        /// re-queries per-account amounts for the new side and rebuilds the allocation list, since
        /// sell offers fewer rules.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value, UpdatePriceAmountWhenEntrustBsChanged); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set
            {
                // Buyable amounts depend on the price, so each price change re-queries every
                // account. On the buy side, a null or zero price makes UpdateSplitByAmount clear
                // EnableAmount and leave the per-account amounts as they were.
                SetValue(() => EntrustPrice, value, () =>
                {
                    if (EntrustBS == '1')
                    {
                        UpdateSplitByAmount();
                    }
                    else
                    {
                        UpdateSellSplitByAmount();
                    }
                });
            }
        }

        /// <summary>
        /// Up/down step of the price box, from TradeHelper.GetPriceStep. UpdatePriceInterval sets
        /// it for a chosen code, and ClearView restores the default.
        /// </summary>
        public double EntrustPriceInterval
        {
            get { return this.GetValue(() => this.EntrustPriceInterval); }
            set { SetValue(() => this.EntrustPriceInterval, value); }
        }

        /// <summary>
        /// Display format built in UpdatePrice from the snapshot's price precision; for example,
        /// precision 3 gives "f3".
        /// </summary>
        public string PriceStringFormat
        {
            get { return GetValue(() => PriceStringFormat); }
            set { SetValue(() => PriceStringFormat, value); }
        }

        /// <summary>
        /// 可用数量（买入是可买，卖出是可卖）
        /// </summary>
        public int? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 选中账户的可用资金合计
        /// </summary>
        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// Entrust properties offered for the current code, rebuilt by UpdateEntrustProps from the
        /// system config and filtered by GetEntrustPropFilter.
        /// </summary>
        public ObservableCollection<Bribebex.Core.ConfigItem> EntrustProps
        {
            get { return GetValue(() => EntrustProps); }
            set { SetValue(() => EntrustProps, value); }
        }

        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set
            {
                SetValue(() => EntrustProp, value, () =>
                {
                    // An empty property is ignored. Otherwise the price is fetched again, because
                    // market-type properties take the limit price instead of the configured quote,
                    // and per-account amounts are re-queried with the new property.
                    // UpdateEntrustProps sets this property, so loading a new list also runs this
                    // path.
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    if (SelectedStock != null)
                    {
                        UpdatePriceQuote(SelectedStock.ProdCode, SelectedStock.MarketCode);
                    }

                    if (EntrustBS == '1')
                    {
                        UpdateSplitByAmount();
                    }
                    else
                    {
                        UpdateSellSplitByAmount();
                    }
                });
            }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set
            {
                // Amount, ratio, upper limit and lower limit each rerun SplitByAmount on the
                // cached per-account EnableAmount, without a new query.
                SetValue(() => EntrustAmount, value, () =>
                {
                    SplitByAmount();
                });
            }
        }

        /// <summary>
        /// 委托比例
        /// </summary>
        public double? EntrustRatio
        {
            get { return GetValue(() => EntrustRatio); }
            set
            {
                SetValue(() => EntrustRatio, value, () =>
                {
                    SplitByAmount();
                });
            }
        }

        /// <summary>
        /// 委托数量的上限
        /// </summary>
        public int? LimitUp
        {
            get { return GetValue(() => LimitUp); }
            set
            {
                SetValue(() => LimitUp, value, () =>
                {
                    SplitByAmount();
                });
            }
        }

        /// <summary>
        /// 委托数量的下限
        /// </summary>
        public int? LimitDown
        {
            get { return GetValue(() => LimitDown); }
            set
            {
                SetValue(() => LimitDown, value, () =>
                {
                    SplitByAmount();
                });
            }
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
        /// 委托数量基数
        /// </summary>
        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }

        /// <summary>
        /// 拆分类型
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        /// <summary>
        /// 分配方式
        /// </summary>
        public AmountAssignType AmountType
        {
            get { return GetValue(() => AmountType); }
            set
            {
                // Switching the allocation rule empties the four inputs, so values meant for one
                // rule are not read by another. Each assignment that changes a value reruns
                // SplitByAmount, and with all four empty every rule reaches one of its early
                // returns.
                SetValue(() => AmountType, value, () =>
                {
                    EntrustAmount = null;
                    EntrustRatio = null;
                    LimitUp = null;
                    LimitDown = null;
                });
            }
        }

        /// <summary>
        /// 分配方式
        /// </summary>
        public ObservableCollection<object> AmountAssignTypes
        {
            // List bound to the allocation selector, rebuilt by UpdateAmountAssignTypes when the
            // side changes and after a successful submission.
            get { return GetValue(() => AmountAssignTypes); }
            set { SetValue(() => AmountAssignTypes, value); }
        }

        /// <summary>
        /// 市场
        /// </summary>
        public IPlugin StockMarket
        {
            get { return this.GetValue(() => this.StockMarket); }
            set { this.SetValue(() => this.StockMarket, value); }
        }

        /// <summary>
        /// 查询委托
        /// </summary>
        public IQueryPlugin QueryEntrust
        {
            get { return this.GetValue(() => this.QueryEntrust); }
            set { this.SetValue(() => this.QueryEntrust, value); }
        }

        /// <summary>
        /// 查询成交
        /// </summary>
        public IQueryPlugin QueryDeal
        {
            get { return this.GetValue(() => this.QueryDeal); }
            set { this.SetValue(() => this.QueryDeal, value); }
        }

        /// <summary>
        /// 查询持仓
        /// </summary>
        public IQueryPlugin QueryPosition
        {
            get { return this.GetValue(() => this.QueryPosition); }
            set { this.SetValue(() => this.QueryPosition, value); }
        }

        /// <summary>
        /// 查询资金
        /// </summary>
        public IQueryPlugin QueryCapital
        {
            get { return this.GetValue(() => this.QueryCapital); }
            set { this.SetValue(() => this.QueryCapital, value); }
        }

        /// <summary>
        /// 本地数据源
        /// </summary>
        public PluginDataService DataService
        {
            // EntrustCommand records each accepted entrust number in this store for the order's
            // user. CurrGroupChanged registers the group's users with it, and OnClosed closes it.
            get { return this.GetValue(() => this.DataService); }
            set { this.SetValue(() => this.DataService, value); }
        }

        /// <summary>
        /// Tab list for the query area, filled by InitPlugin from OnOpened with the four query tabs
        /// in entrust, deal, position, capital order.
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return this.GetValue(() => this.Plugins); }
            set { this.SetValue(() => this.Plugins, value); }
        }

        public IQueryPlugin Plugin
        {
            get { return this.GetValue(() => this.Plugin); }
            set
            {
                // Choosing a tab runs its OnRefresh, so a switch shows current rows without a
                // manual refresh.
                this.SetValue(() => this.Plugin, value, async () =>
                {
                    await this.Plugin.OnRefresh();
                });
            }
        }

        /// <summary>
        /// Set in GetEntrustPropFilter from a special-right check on the SH exchange. While it is
        /// set, market-type properties on SH take the limit price in UpdatePriceQuote, and
        /// SendEntrust keeps the entered price for the new-share properties instead of 1.0.
        /// </summary>
        public bool IsRegistration
        {
            get { return this.GetValue(() => this.IsRegistration); }
            set { this.SetValue(() => this.IsRegistration, value); }
        }

        /// <summary>
        /// 交易终端是否开启订单拆分
        /// </summary>
        public bool IsSupportSecuEntrustSplit
        {
            // Terminal switch read in OnOpened. When it is false, ProcessSplitAccount never splits
            // and ValidIfSplitedSecuOrder asks nothing, whatever SplitType says.
            get { return this.GetValue(() => this.IsSupportSecuEntrustSplit); }
            set { this.SetValue(() => this.IsSupportSecuEntrustSplit, value); }
        }

        /// <summary>
        /// 代码输入变化
        /// </summary>
        public DelegateCommand StockCodeTextChangedCommand
        {
            get
            {
                // Runs on each edit of the code box. Once the text no longer equals the selected
                // code's ProdCode, or nothing is selected, the view is cleared so prices and
                // amounts of the old code cannot be sent with a new one. A new command object is
                // built on each read of the property.
                return new DelegateCommand(() =>
                {
                    if (SelectedStock == null || Text != SelectedStock.ProdCode)
                    {
                        ClearView();
                    }
                });
            }
        }

        /// <summary>
        /// 代码选中
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (AccountInfos == null || AccountInfos.Count == 0)
                    {
                        MessageBox.Info("请加载账户！", "提示");
                        Text = "";
                        return;
                    }

                    // The stock-info query goes out under the first checked account, or under the
                    // tab's own SecuUser when none is checked, and the exchange type is derived
                    // from the selected quote's market code. SelectedStock must already be set, as
                    // OnPositionDoubleClick does before executing this command.
                    var checkedUser = AccountInfos.FirstOrDefault(e => e.IsChecked)?.SecuUser;
                    var user = checkedUser ?? SecuUser;

                    var confirm = await QueryStockInfo(SelectedStock.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode), user);
                    // A missing code clears the view silently and any other error is shown. In
                    // both cases focus returns to the code box and nothing from the reply is
                    // applied.
                    if (confirm.HasError)
                    {
                        if (confirm.ErrorNo == StockNotExistError)
                        {
                            ClearView();
                        }
                        else
                        {
                            MessageBox.Error(confirm.ErrorInfo);
                        }
                        FocusedElement = FocusedElement.Code;
                        return;
                    }
                    else
                    {
                        // UpdatePrice fills type, exchange, steps, properties and price from the
                        // reply and pushes the per-account fields; focus then moves to the price
                        // box.
                        UpdatePrice(confirm.Response, SelectedStock, user, false);
                        FocusedElement = FocusedElement.EntrustPrice;
                    }
                });
            }
        }

        /// <summary>
        /// 加载设置
        /// </summary>
        public ICommand SplitSettingCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The menu-select message is published before the dialog is shown, so the
                    // settings screen can open on its split-settings page.
                    var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);

                    //菜单栏中点击打开设置
                    var message = new Bribebex.PBOXFAST.Infrastructure.SettingMenuSelectMessage
                    {
                        IsParentMenu = false,
                        SelectMeunName = "拆单设置"
                    };
                    this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
                    WindowManager.ShowDialog(screen, null, true, false);
                });
            }
        }

        public DelegateCommand EntrustCommand
        {
            get
            {
                // Submission path. Each check below shows a message and stops before anything is
                // sent: accounts loaded, at least one checked, code entered, stock resolved, price
                // valid, rule inputs present, deviation and volume limits, split confirmation and
                // split count.
                return new DelegateCommand(async () =>
                {
                    if (this.AccountInfos == null || this.AccountInfos.Count == 0)
                    {
                        MessageBox.Info("请加载账户！", "提示");
                        this.Text = "";
                        return;
                    }

                    // Only checked accounts take part. Their EntrustAmount was written earlier by
                    // SplitByAmount, so the amounts sent are those shown in the grid, possibly
                    // broken up by splitting.
                    var accountInfos = this.AccountInfos.Where(e => e.IsChecked).ToList();
                    if (accountInfos.Count == 0)
                    {
                        MessageBox.Info("请选择至少一个账户！", "提示");
                        return;
                    }

                    if (string.IsNullOrEmpty(this.Text))
                    {
                        MessageBox.Info("请输入代码！", "提示");
                        this.FocusedElement = FocusedElement.Code;
                        return;
                    }

                    if (this.SelectedStock == null)
                    {
                        MessageBox.Info("代码不存在，请输入正确代码！", "提示");
                        this.FocusedElement = FocusedElement.Code;
                        return;
                    }

                    // For ordinary types, ValidateEntrustPrice lets market-type properties through
                    // without a price, since SendEntrust then sends 1.0.
                    if (!this.ValidateEntrustPrice())
                    {
                        return;
                    }

                    // These rule checks match the zeroing conditions in SplitByAmount, so a
                    // submission is refused in the same cases where SplitByAmount left every
                    // amount at 0.
                    if (this.AmountType == AmountAssignType.CapitalRatio || this.AmountType == AmountAssignType.PositionRatio || this.AmountType == AmountAssignType.AssetRatio)
                    {
                        if ((this.EntrustRatio ?? 0) == 0)
                        {
                            MessageBox.Info("使用比例分配时，委托比例不可为空！", "提示");
                            return;
                        }
                    }

                    if (this.AmountType == AmountAssignType.Randam || this.AmountType == AmountAssignType.Increment)
                    {
                        if ((this.LimitUp ?? 0) == 0 || (this.LimitDown ?? 0) == 0)
                        {
                            MessageBox.Info("使用递增或随机分配方式时，委托数量上下限不可为空！", "提示");
                            return;
                        }
                    }

                    if (this.AmountType == AmountAssignType.Quantity ||
                        this.AmountType == AmountAssignType.Average ||
                        this.AmountType == AmountAssignType.Sequence ||
                        this.AmountType == AmountAssignType.TotalAssetRatio ||
                        this.AmountType == AmountAssignType.TotalCapitalRatio)
                    {
                        if ((this.EntrustAmount ?? 0) == 0)
                        {
                            MessageBox.Info("委托数量不可为空！", "提示");
                            this.FocusedElement = FocusedElement.EntrustAmount;
                            return;
                        }
                    }
                    // Random allocation draws from LimitDown up to LimitUp, so the upper limit
                    // must be strictly greater. Increment has no such check, because there LimitUp
                    // is the start value and LimitDown the step.
                    if (this.AmountType == AmountAssignType.Randam)
                    {
                        if ((this.LimitUp ?? 0) <= (this.LimitDown ?? 0))
                        {
                            MessageBox.Info("委托数量的上限不可小于等于下限！", "提示");
                            return;
                        }
                    }

                    // Deviation and volume checks run only when the price-check setting is on.
                    if (!this.ValidateForSendEntrust())
                    {
                        return;
                    }

                    //订单拆分确认
                    if (!this.ValidIfSplitedSecuOrder(accountInfos))
                    {
                        return;
                    }

                    // 处理跨节点拆分
                    var tips = ""; // 拆分后，超出拆分次数的账户
                    // Before this, ValidIfSplitedSecuOrder asks once about all accounts that would
                    // auto-split, and a No stops the submission. SplitAccountInfos then replaces
                    // each splitting account with its child entries. If any account would need
                    // more pieces than _maxSplitCount, tips names it and nothing is sent.
                    var newAccountInfos = SplitAccountInfos(accountInfos, ref tips);
                    if (!tips.IsEmpty())
                    {
                        MessageBox.Info(tips, "提示");
                        return;
                    }

                    // With trade confirmation enabled, a dialog lists each entry with a positive
                    // amount. Entries at 0 are left out here and skipped by the send loop too; if
                    // no entry remains, a message is shown and nothing is sent.
                    if (SettingService.Read<bool>(SettingKeyConstants.TradeConfirm))
                    {
                        var confirmVm = new MulAccountEntrustConfirmViewModel();
                        foreach (var accountInfo in newAccountInfos)
                        {
                            if (accountInfo.EntrustAmount > 0)
                            {
                                var confirmInfo = new MulAccountEntrustConfirmInfo
                                {
                                    FundAccount = accountInfo.SecuUser.FundAccount,
                                    EntrustBS = this.EntrustBS,
                                    ExchangeType = this.ExchangeType,
                                    StockCode = this.SelectedStock.ProdCode,
                                    StockName = this._stockName,
                                    EntrustPrice = this.EntrustPrice ?? 1.0,
                                    EntrustProp = this.EntrustProp,
                                    EntrustAmount = accountInfo.EntrustAmount,
                                    EnableAmount = accountInfo.EnableAmount
                                };
                                // The displayed amount of money uses a unit step that depends on
                                // type, exchange and the account's node type. For the fund type
                                // the price is replaced by 100, so amount 5 with step 10 gives
                                // 5000. Otherwise it is amount times price times step, so 300 at
                                // 12.5 with step 1 gives 3750.
                                var amountUnitStep = TradeHelperBase.GetAmountUnitStep(this.StockType, this.ExchangeType, accountInfo.SecuUser.NodeType);
                                confirmInfo.EntrustBalance = this.StockType == StockTypeConstants.SecurityType_Fund ? accountInfo.EntrustAmount * 100.0 * amountUnitStep : accountInfo.EntrustAmount * (this.EntrustPrice ?? 0) * amountUnitStep;
                                confirmVm.ConfirmInfos.Add(confirmInfo);
                            }
                        }

                        if (confirmVm.ConfirmInfos.Count > 0)
                        {
                            var dialogResult = this.WindowManager.ShowDialog(confirmVm, null, true, false);
                            // Any result other than true, including no result, cancels the whole
                            // submission.
                            if (!(dialogResult == true))
                            {
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Info("当前无可委托交易信息！", "提示");
                            return;
                        }
                    }

                    // Orders are sent one at a time, each awaited before the next, and a failure
                    // does not stop the loop. Each account gets one summary line with its error
                    // text or its entrust number, and accepted numbers are also recorded in
                    // DataService under that account's user.
                    int success = 0, failCount = 0;
                    var sb = new System.Text.StringBuilder();
                    foreach (var mulAccountInfo in newAccountInfos)
                    {
                        // Entries sized to 0 by the allocation are skipped and not counted.
                        if (mulAccountInfo.EntrustAmount <= 0)
                        {
                            continue;
                        }

                        var response = await this.SendEntrust(mulAccountInfo);
                        if (response.HasError)
                        {
                            failCount++;
                            sb.AppendLine(string.Format("【{0}】{1}", mulAccountInfo.SecuUser.FundAccount, response.ErrorInfo));
                        }
                        else
                        {
                            this.DataService.AddEntrust(mulAccountInfo.SecuUser, response.Response.EntrustNo);
                            success++;
                            sb.AppendLine(string.Format("【{0}】{1}", mulAccountInfo.SecuUser.FundAccount, this.GetEntrustNoView(response.Response.EntrustNo)));
                        }
                    }
                    // Counts cover only entries with a positive amount; for example, three sent
                    // with one rejected reads 3 in total, 2 succeeded and 1 failed.
                    sb.AppendLine(string.Format("本次合计下单{0}笔：成功下单{1}笔；失败下单{2}笔。", failCount + success, success, failCount));

                    // A single failure turns the result into an error box with the fail sound and
                    // skips RefreshOnEntrustSucceed, even when other accounts' orders were
                    // accepted.
                    if (failCount > 0)
                    {
                        SettingService.LoadEntrustFailSound(false);
                        MessageBox.Error(sb.ToString());
                        return;
                    }

                    SettingService.LoadEntrustSuccessSound(false);
                    MessageBox.Success(sb.ToString());

                    this.RefreshOnEntrustSucceed();
                });
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // On the capital tab, the balance total is summed again from the cached capital
                // data before that tab reloads.
                return new AsyncCommand(async () =>
                {
                    if (this.Plugin != null)
                    {
                        if (this.Plugin is IQueryCapitalPlugin)
                        {
                            this.CalTotalEnableBalance();
                        }

                        await this.Plugin.OnRefresh();
                    }
                });
            }
        }

        /// <summary>
        /// 处理跨节点拆分
        /// </summary>
        /// <param name="accountInfos"></param>
        /// <param name="tips"></param>
        /// <returns></returns>
        private List<MulAccountInfo> SplitAccountInfos(List<MulAccountInfo> accountInfos, ref string tips)
        {
            // Builds the list that is actually sent. A splitting account contributes its child
            // entries in place of itself. Every other account is kept as is, including one with an
            // amount below 1 or one over the split limit. For example, A split into three pieces
            // plus an unsplit B gives A1, A2, A3, B. Names of over-limit accounts are joined with
            // commas into tips, which the caller treats as a stop.
            var newAccountInfos = new List<MulAccountInfo>();
            var errAccount = ""; // 拆分后，超出拆分次数的账号名
            foreach (var account in accountInfos)
            {
                var tempAccount = "";
                // ProcessSplitAccount appends children directly to newAccountInfos and sets
                // tempAccount only when the split list was too long.
                var isOk = ProcessSplitAccount(account, ref newAccountInfos, ref tempAccount);
                if (!isOk)
                {
                    // 未拆分时添加原账户
                    newAccountInfos.Add(account);
                    // 收集有问题的账号
                    if (!tempAccount.IsEmpty())
                    {
                        if (errAccount.IsEmpty())
                        {
                            errAccount = tempAccount;
                        }
                        else
                        {
                            errAccount = errAccount + "," + tempAccount;
                        }
                    }
                }
            }

            // 拆分后，超出次数账户提示
            if (!errAccount.IsEmpty())
            {
                tips = string.Format("账户【{0}】拆分后拆分次数超过最大允许拆单次数，请重新检查！", errAccount);
            }

            return newAccountInfos;
        }

        /// <summary>
        /// 判断是否使用了拆单功能（提示弹框）
        /// </summary>
        private bool ValidIfSplitedSecuOrder(List<MulAccountInfo> accountInfos)
        {
            //是否拆单确认
            string checkAccount = "";

            //判断当前输入信息在各账户是否满足拆单条件，满足则加入校验机制
            foreach (MulAccountInfo accountInfo in accountInfos)
            {
                // For each account, the automatic-split rule is evaluated with that account's
                // amount and node type and combined with the terminal switch. Accounts that pass
                // are joined into one comma-separated list for a single confirmation. Any answer
                // other than Yes returns false and stops the submission; with no such account,
                // nothing is asked.
                this._isAutoSplit = TradeHelper.IsAutoSplit(SplitType, SplitModeEnum.SecuSplit, StockType, ExchangeType, EntrustProp, accountInfo.EntrustAmount, accountInfo.SecuUser.NodeType) && IsSupportSecuEntrustSplit;

                if (_isAutoSplit)
                {
                    if (checkAccount.IsEmpty())
                    {
                        checkAccount = accountInfo.SecuUser.FundAccount;
                    }
                    else
                    {
                        checkAccount += "," + accountInfo.SecuUser.FundAccount;
                    }
                }
            }

            //判断是否进行订单拆分
            if (!checkAccount.IsEmpty())
            {
                if (MessageBox.Confirm(string.Format("账户{0}存在跨境产品，拆单后的子单只支持成交/部撤自动撤单功能（即该项勾选开/关参数对跨境产品不生效），其余操作（如手动撤单、挂单成交等）不会自动撤销余下的子单。  请确认是否继续使用拆分下单功能?", checkAccount), "提示") != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits one entry into child entries. A split happens only when the terminal supports it
        /// and either a split type is configured, or none is configured but the automatic rule
        /// applies. Returns true only when children were added. False means the caller keeps the
        /// original entry, and failAccount is set only when the list exceeds _maxSplitCount.
        /// </summary>
        private bool ProcessSplitAccount(MulAccountInfo account, ref List<MulAccountInfo> newAccountInfos, ref string failAccount)
        {
            if (account == null || account.EntrustAmount < 1)
            {
                return false;
            }

            _isAutoSplit = TradeHelper.IsAutoSplit(SplitType, SplitModeEnum.SecuSplit, StockType, ExchangeType, EntrustProp, account.EntrustAmount, account.SecuUser.NodeType) && IsSupportSecuEntrustSplit;
            bool needSplit = false;
            if (IsSupportSecuEntrustSplit && _isAutoSplit && SplitType == SplitTypeEnum.NoSplit)
            {
                needSplit = true;
            }
            else if (IsSupportSecuEntrustSplit && SplitType != SplitTypeEnum.NoSplit)
            {
                needSplit = true;
            }

            if (!needSplit)
            {
                return false;
            }

            // The split list depends on the split type, type, exchange, property and the account's
            // node type. For example, a list of 1000, 1000, 500 yields three children as long as
            // _maxSplitCount is at least 3.
            var amountSplitList = TradeHelper.GetSplitAmountList(SplitType, SplitModeEnum.SecuSplit, StockType, ExchangeType, EntrustProp, account.EntrustAmount, true, account.SecuUser.NodeType);
            if (amountSplitList.Count > this._maxSplitCount)
            {
                failAccount = account.SecuUser.FundAccount;
                return false;
            }

            foreach (int amount in amountSplitList)
            {
                // Non-positive pieces produce no child, so the child count can be lower than the
                // list length.
                if (amount <= 0)
                {
                    continue;
                }

                MulAccountInfo newAccountInfo = new MulAccountInfo();
                // Each child copies the parent account through UpdateData and then takes its own
                // piece as EntrustAmount; the parent entry itself is not sent.
                newAccountInfo.UpdateData(account);
                newAccountInfo.EntrustAmount = amount;
                newAccountInfos.Add(newAccountInfo);
            }

            return true;
        }

        /// <summary>
        /// 勾选、按设置获取数据
        /// </summary>
        public ICommand ItemCheckedCommand
        {
            get
            {
                // Runs after a check box changes. If mixed node types are barred and any checked
                // account differs in NodeType from this one, the click is undone and nothing is
                // recalculated. Otherwise the unit label follows the first checked account, the
                // totals are adjusted by this account alone, and the quantity is redistributed.
                return new DelegateCommand<MulAccountInfo>((accountInfo) =>
                {
                    if (!this._allowMixedNodeType && this.AccountInfos.Any(e => e.IsChecked && e.SecuUser.NodeType != accountInfo.SecuUser.NodeType))
                    {
                        accountInfo.IsChecked = false;
                        MessageBox.Show("请选择相同类型的账户！");
                        return;
                    }

                    var user = this.AccountInfos.FirstOrDefault(e => e.IsChecked)?.SecuUser ?? SecuUser;
                    // 更新换算单位 
                    this.EntrustAmountUnit = TradeHelper.GetAmountUnit(this.StockType, this.ExchangeType, user.NodeType);

                    // UpdateMulAccountInfo moves the totals by this one account; the full
                    // redistribution follows.
                    UpdateMulAccountInfo(accountInfo);
                    SplitByAmount();
                });
            }
        }

        #endregion

        #region Override
        /// <summary>
        /// 清空分组数据（切换工具栏时）
        /// </summary>
        /// <param name="groupInfo"></param>
        public async void CurrGroupChanged(List<MulAccountInfo> groupInfo, int toolMenuId)
        {
            // Clearing Text first runs ClearView, so no price or amount from the previous group
            // survives. The incoming list is sorted by Account in place, which sets the order used
            // by Sequence and Increment allocation.
            this.Text = "";
            groupInfo.Sort((x, y) => x.Account.CompareTo(y.Account));
            this.AccountInfos = new ObservableCollection<MulAccountInfo>(groupInfo);
            // 每次切换分组重置选择状态
            this.IsSelectedAll = false;
            // Each user of the group is registered with the data service in turn, and _toolMenuId
            // is stored only after the last registration completes.
            foreach (var account in AccountInfos)
            {
                await this.DataService.RegisterUser(account.SecuUser);
            }
            this._toolMenuId = toolMenuId;
        }

        /// <summary>
        /// Setup on opening. It sets the unit label for the default buy property on SH and adds the
        /// query tabs. It loads the property list for the tab's own user, which selects the first
        /// property and runs its handler. It then builds the allocation list and reads the split
        /// and mixed-type settings.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            EntrustAmountUnit = TradeHelper.GetAmountUnit(EntrustPropConstants.JYJYS0Buy, TradeHelper.ExchangeType__SH, SecuUser.NodeType);
            this.InitPlugin();
            this.UpdateEntrustProps(this.SecuUser);

            UpdateAmountAssignTypes();

            // Terminal configuration switch for order splitting; see IsSupportSecuEntrustSplit.
            this.IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            _maxSplitCount = SettingService.Read<int>(SettingKeyConstants.SecuEntrustSplitNumKey);
            // Replaces the constructor's default of true with the configured value.
            this._allowMixedNodeType = ConfigHelper.Read<bool>(SettingKeyConstants.MultipleAccountConfig, true, false);
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Closes the data service shared with the query tabs when this tab closes.
            this.DataService.Close();
        }

        public override void UpdateGroup(int groupId)
        {
            // Forwards the group id to the quote panel and the four query tabs so that their
            // group-filtered messages match this tab; the tabs must exist before this runs.
            base.UpdateGroup(groupId);

            StockMarket.UpdateGroup(groupId);
            QueryEntrust.UpdateGroup(groupId);
            QueryDeal.UpdateGroup(groupId);
            QueryCapital.UpdateGroup(groupId);
            QueryPosition.UpdateGroup(groupId);
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            this.RegisterSubscribeMessage();
            // Position double-clicks are delivered on a background thread and pass through the
            // base FilterMessage predicate. Market messages are registered in
            // RegisterSubscribeMessage with a group-id filter.
            this.EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Subscribe(new Action<PositionDoubleClickMessage>(this.OnPositionDoubleClick), new Predicate<PositionDoubleClickMessage>(this.FilterMessage), ThreadOption.BackgroundThread);
        }
        #endregion

        #region Private
        /// <summary>
        /// 构造函数
        /// </summary>
        public MulAccountTradeViewModel()
        {
            // Order matters here. The query tabs and quote panel are fetched before UpdateGroup
            // dereferences them, and the data service is created before the tabs receive its name.
            this._settingService = new SettingService();
            this._lockObj = new object();
            this._allowMixedNodeType = true;
            this.Plugins = new ObservableCollection<IQueryPlugin>();
            // The tabs are the multi-account queries, which keep their rows in the data service named by UpdateParam,
            // and 056's quote panel, as the multi-account HK order screen takes them.
            this.QueryEntrust = IoC.Get<Bribebex.PTrade.Core.IQueryPlugin>("MulAccountQueryEntrustViewModel");
            this.QueryDeal = IoC.Get<Bribebex.PTrade.Core.IQueryPlugin>("MulAccountQueryDealViewModel");
            this.QueryPosition = IoC.Get<Bribebex.PTrade.Core.IQueryPlugin>("MulAccountQueryPositionViewModel");
            this.QueryCapital = IoC.Get<Bribebex.PTrade.Core.IQueryPlugin>("MulAccountQueryCapitalViewModel");
            this.StockMarket = IoC.Get<IPlugin>("StockMarketViewModel");
            // Setting the side runs its change handler; with no stock chosen yet, that only clears
            // EnableAmount and loads the buy-side allocation list.
            this.EntrustBS = '1';
            this.UpdateGroup(153);
            this.DataService = PluginDataService.Create("MulAccountTrade");
            this.QueryEntrust.UpdateParam("MulAccountTrade");
            this.QueryDeal.UpdateParam("MulAccountTrade");
            this.QueryPosition.UpdateParam("MulAccountTrade");
            // The position tab takes TradeMenuId as it stands during construction.
            this.QueryPosition.TradeMenuId = this.TradeMenuId;
        }

        /// <summary>
        /// 更新价格、小计、合计小计
        /// </summary>
        private void UpdatePrice(InputConfirmResponse confirm, QuoteCode quoteCode, SecuUser user, bool onlyRefreshMarket = false)
        {
            //行情代码，行情市场
            string prodCode = quoteCode.ProdCode;
            // Applies a stock-info reply. It copies type, name, exchange and last price, and
            // recomputes the steps and the property list for the user that queried. It then reads
            // limit prices and precision from the quote snapshot, sets the order price, and stamps
            // code, name, price and exchange onto every account.
            string marketCode = quoteCode.MarketCode;

            this.StockType = confirm.StockType;
            this._stockName = confirm.StockName;
            this.ExchangeType = confirm.ExchangeType;
            this._P = confirm.LastPrice;

            this.UpdatePriceInterval(this.StockType, this.ExchangeType, user, this.EntrustProp, this.EntrustBS);
            // Reloading the properties resets EntrustProp to the first item allowed for the new
            // code, and that setter itself reprices and re-queries amounts.
            this.UpdateEntrustProps(user);

            //行情信息
            var snapshot = QuoteHelper.GetSnapshot(prodCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(this.ExchangeType).FirstOrDefault());
            // The snapshot is looked up by the first market code mapped from the new exchange
            // type; without one, the old limit prices and format stay.
            if (snapshot != null)
            {
                this._LastPrice = snapshot.PreClose;
                this._UpPrice = snapshot.UpPrice;
                this._DownPrice = snapshot.DownPrice;

                if (snapshot.MarketInfo != null)
                {
                    this.PriceStringFormat = string.Format("f{0}", snapshot.MarketInfo.PricePrecision);
                }
            }

            // UpdatePriceQuote assigns EntrustPrice in each of its branches, with 0 when no
            // configured price exists; the EntrustPrice.Value below relies on this.
            UpdatePriceQuote(prodCode, marketCode);

            EntrustAmountUnit = TradeHelper.GetAmountUnit(this.StockType, this.ExchangeType, user.NodeType);

            //如果存在卖出，重新计算可用
            if (EntrustBS == '2')
            {
                // On the sell side, the sellable amounts are queried again for the new code.
                UpdateSellSplitByAmount();
            }

            // Only the fund type carries bond term and fund-used days; for other types both keep
            // their previous values.
            if (StockType == StockTypeConstants.SecurityType_Fund)
            {
                this.BondTerm = confirm.BondTerm;
                this.FundUsedDays = confirm.FundUsedDays;
            }

            foreach (var mulAccountInfo in AccountInfos)
            {
                // The unit step depends on the account's node type, so accounts in one group can
                // carry different steps.
                int amountUnitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, mulAccountInfo.SecuUser.NodeType);
                mulAccountInfo.AmountUnitStep = amountUnitStep;
                mulAccountInfo.StockCode = confirm.StockCode;
                mulAccountInfo.StockName = confirm.StockName;
                mulAccountInfo.EntrustPrice = EntrustPrice.Value;
                mulAccountInfo.ExchangeType = ExchangeType;
            }

            // Publishes the code to the quote panel of the same group.
            RefreshOnStockChanged(quoteCode, false);
        }

        /// <summary>
        /// 刷新行情板块数据 
        /// </summary>
        /// <param name="quoteCode"></param>
        /// <param name="onlyRefreshMarket"></param>
        private void RefreshOnStockChanged(QuoteCode quoteCode, bool onlyRefreshMarket = false)
        {
            // GroupId travels with the message so that only panels of this tab's group react;
            // onlyRefreshMarket is copied into IsOnlyRefreshMarket.
            var message = new H5QuoteCodeMessage()
            {
                QuoteCode = quoteCode,
                IsOnlyRefreshMarket = onlyRefreshMarket,
                GroupId = this.GroupId
            };

            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 初始化查询插件
        /// </summary>
        private void InitPlugin()
        {
            // Called from OnOpened; the order added here is the tab order in Plugins.
            this.Plugins.Add(this.QueryEntrust);//查询插件
            this.Plugins.Add(this.QueryDeal);//查询插件
            this.Plugins.Add(this.QueryPosition);//查询插件
            this.Plugins.Add(this.QueryCapital);//查询插件
        }

        /// <summary>
        /// 加载委托属性值
        /// </summary>
        /// <param name="user"></param>
        private void UpdateEntrustProps(SecuUser user)
        {
            // The filter is a string, and a config item is kept when its key occurs in that
            // string, so the filter's content decides which properties the user may pick.
            string filter = this.GetEntrustPropFilter(user);
            var configs = this.Global.SystemConfig[ConfigConstants.PO][ConfigConstants.EntrustProp].Items;
            var configItems = new List<Bribebex.Core.ConfigItem>();
            foreach (var configItem in configs.Where(i => filter.Contains(i.Key)).Select(c => new Bribebex.Core.ConfigItem
            {
                Key = c.Key,
                Name = c.Name
            }))
            {
                // The plain limit property is shown under a combined buy/sell label.
                if (configItem.Key == EntrustPropConstants.JYJYS0Buy)
                {
                    configItem.Name = "买入（卖出）";
                }
                configItems.Add(configItem);
            }

            this.EntrustProps = configItems.GoObservableCollection();
            // Selecting the first allowed property runs the EntrustProp handler; this indexing
            // requires the list to be non-empty.
            this.EntrustProp = this.EntrustProps[0].Key;
        }

        /// <summary>
        /// 更新价格、数量输入步长（股转手需要用到）
        /// </summary>
        /// <param name="stockType"></param>
        /// <param name="exchangeType"></param>
        /// <param name="user"></param>
        /// <param name="prop"></param>
        /// <param name="bs"></param>
        private void UpdatePriceInterval(string stockType, string exchangeType, SecuUser user, string prop, char bs)
        {
            // The amount step also depends on property and side; the price step depends only on
            // type, exchange and node type.
            this.EntrustAmountInterval = TradeHelper.GetAmountStep(stockType, exchangeType, user.NodeType, prop, bs);
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, user.NodeType);
        }

        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="prod"></param>
        /// <param name="marketCode"></param>
        private void UpdatePriceQuote(string prod, string marketCode)
        {
            // Market-type properties on bond or exchange types, or on SH while IsRegistration is
            // set, take the limit price from the snapshot: the upper limit when buying, the lower
            // when selling. The && binds tighter than the ||, so the SH condition is a single
            // alternative.
            if (!string.IsNullOrEmpty(this.EntrustProp) && EntrustPropConstants.MarketEntrustPropList.Contains(this.EntrustProp) &&
                (this.StockType == StockTypeConstants.SecurityType_Bond ||
                this.StockType == StockTypeConstants.SecurityType_Exchange ||
                this.IsRegistration && this.ExchangeType == TradeHelper.ExchangeType__SH))
            {
                //市价
                var snapshot = QuoteHelper.GetSnapshot(prod, marketCode);
                this.EntrustPrice = EntrustBS == '1' ? (double)snapshot.UpPrice : (double)snapshot.DownPrice;
                return;
            }

            // Otherwise the quote field comes from settings: one shared market-quote choice when
            // updating from quotes is enabled, else the buy or sell choice for the current side.
            // With no price found, the order price becomes 0.
            var settingKey = SettingService.Read<bool>(SettingKeyConstants.UpdateEntrustPriceFromMarketQuote) ? SettingService.Read<string>(SettingKeyConstants.MarketQuotePriceSetting) : EntrustBS == '1' ? SettingService.Read<string>(SettingKeyConstants.BuyEntrustPriceSetting) : SettingService.Read<string>(SettingKeyConstants.SellEntrustPriceSetting);//买价,卖价,最新价
            var price = QuoteHelper.GetSettingPrice(prod, marketCode, settingKey);
            if (price == null)
            {
                this.EntrustPrice = 0;
            }
            else
            {
                this.EntrustPrice = Convert.ToDouble(price);
            }
        }

        /// <summary>
        /// 涨跌幅价格设置检测
        /// </summary>
        private bool ValidateForSendEntrust()
        {
            // Runs only when the price-check setting is on. The stored percent is a fraction added
            // to or taken from 1. Buying with a previous close of 10.00 and percent 0.05 refuses
            // any price above 10.50; selling with the same values refuses prices below 9.50.
            bool enableEntrustPriceCheck = SettingService.Read<bool>(SettingKeyConstants.EnableEntrustPriceCheck);
            string key = EntrustBS == '1' ? SettingKeyConstants.BuyChangePriceSetting : SettingKeyConstants.SellChangePriceSetting;
            if (enableEntrustPriceCheck)
            {
                decimal percent = SettingService.Read<decimal>(key);
                decimal coefficient = EntrustBS == '1' ? 1 + percent : 1 - percent;
                decimal changePrice = _LastPrice * coefficient;

                if (EntrustBS == '1' && EntrustPrice > (double)changePrice)
                {
                    MessageBox.Info("委托价格高于设置值!", "提示");
                    FocusedElement = FocusedElement.EntrustPrice;
                    return false;
                }

                if (EntrustBS == '2' && EntrustPrice < (double)changePrice)
                {
                    MessageBox.Info("委托价格低于设置值!", "提示");
                    FocusedElement = FocusedElement.EntrustPrice;
                    return false;
                }

                // The volume limit compares the single amount typed in the form, not any
                // per-account amount, and only asks for confirmation; answering No cancels the
                // submission.
                int limitVolume = SettingService.Read<int>(SettingKeyConstants.MaxVolumeLimitSetting);
                if (EntrustAmount > limitVolume && MessageBoxResult.Yes != MessageBox.Confirm("委托数量超过设置值，是否确定委托?", "提示"))
                {
                    FocusedElement = FocusedElement.EntrustAmount;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 清理界面数据
        /// </summary>
        private void ClearView()
        {
            // Resetting each property runs its handler when the value changes. The amount and
            // ratio setters rerun SplitByAmount, which now finds no stock and sets the checked
            // accounts' amounts to 0.
            this._LastPrice = this._UpPrice = this._DownPrice = 0;
            this._P = 0;
            this.SelectedStock = null;
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this.EntrustRatio = null;
            this.LimitDown = null;
            this.LimitUp = null;
            this.EntrustBalance = null;
            this.EnableAmount = null;

            var user = this.SecuUser;
            // Steps return to the defaults of the plain limit property on SH for the tab's own
            // user.
            this.EntrustAmountInterval = TradeHelper.GetAmountStep(EntrustPropConstants.JYJYS0Buy, TradeHelper.ExchangeType__SH, user.NodeType, string.Empty, ' ');
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(EntrustPropConstants.JYJYS0Buy, TradeHelper.ExchangeType__SH, user.NodeType);
        }

        #region 买卖公用方法

        /// <summary>
        /// Handler for a side change: it reprices for the new side, re-queries buyable or sellable
        /// amounts, and rebuilds the allocation list.
        /// </summary>
        private void UpdatePriceAmountWhenEntrustBsChanged()
        {
            if (this.SelectedStock != null)
            {
                this.UpdatePriceQuote(this.SelectedStock.ProdCode, this.SelectedStock.MarketCode);
            }

            //买卖可用和最大可买可卖在account里面分别为EnableBalance和EnableAmount，进行区分
            if (EntrustBS == '1')
            {
                UpdateSplitByAmount();
            }
            else
            {
                UpdateSellSplitByAmount();
            }
            UpdateAmountAssignTypes();
        }

        #endregion

        /// <summary>
        /// 校验委托价格
        /// </summary>
        /// <returns></returns>
        private bool ValidateEntrustPrice()
        {
            // For market-type properties, ordinary types (not bond, exchange or convertible) pass
            // without a price. The exception is SH new-share properties under IsRegistration,
            // which are checked below.
            if (EntrustPropConstants.MarketEntrustPropList.Contains(this.EntrustProp))
            {
                if (this.StockType != StockTypeConstants.SecurityType_Bond &&
                    this.StockType != StockTypeConstants.SecurityType_Exchange &&
                    this.StockType != StockTypeConstants.SecurityType_Convertible &&
                    (!this.IsRegistration || !EntrustPropConstants.SJD3XinGuFenXingList.Contains(this.EntrustProp) || this.ExchangeType != TradeHelper.ExchangeType__SH) //新股申购属性单独判断 方便后面的扩展
                    )
                {
                    return true;
                }

                if (this.IsRegistration && EntrustPropConstants.SJD3XinGuFenXingList.Contains(this.EntrustProp) && this.ExchangeType == TradeHelper.ExchangeType__SH)
                {
                    // For those new-share orders, a price outside the range above 0 and below
                    // 10000 is accepted only after a confirmation, and only when the snapshot has
                    // a limit price; without one, the check falls through to the non-zero test.
                    if (this.EntrustPrice >= 10000 || this.EntrustPrice <= 0)
                    {
                        var snapshot = QuoteHelper.GetSnapshot(this.SelectedStock.ProdCode, this.SelectedStock.MarketCode);
                        if (snapshot != null && (snapshot.UpPrice > 0 || snapshot.DownPrice > 0))
                        {
                            if (MessageBox.Confirm("委托价格将使用挂单价格信息，是否继续录入？", "提示") == MessageBoxResult.Yes)
                            {
                                return true;
                            }

                            this.FocusedElement = FocusedElement.EntrustPrice;
                            return false;
                        }
                    }
                }
            }

            // Every other case needs a non-zero price; null counts as 0.
            if ((this.EntrustPrice ?? 0) == 0)
            {
                MessageBox.Info("委托价格不能为空！", "提示");
                this.FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 拆分委托
        /// </summary>
        private void SplitByAmount()
        {
            // Recomputes EntrustAmount for every checked account from the chosen rule, using the
            // cached per-account EnableAmount and capital data; it sends nothing and queries
            // nothing. Unchecked accounts keep whatever amount they had.
            if (this.AccountInfos == null)
            {
                return;
            }

            var accountInfos = this.AccountInfos.Where(p => p.IsChecked).ToList();

            if (accountInfos.Count == 0)
            {
                return;
            }

            // Without a code or a resolved stock, every checked amount is set to 0 rather than
            // left stale.
            if (string.IsNullOrEmpty(this.Text))
            {
                accountInfos.ForEach(e => e.EntrustAmount = 0);
                return;
            }

            if (this.SelectedStock == null)
            {
                accountInfos.ForEach(e => e.EntrustAmount = 0);
                return;
            }

            // Lot size. Non-fund results are rounded down to a multiple of it by integer division;
            // for example, 1234 / 100 * 100 gives 1200. Fund results on SH or SZ use 10 instead.
            var total = this.EntrustAmountInterval;

            // Missing rule inputs set all checked amounts to 0; EntrustCommand repeats the same
            // tests before sending.
            if (this.AmountType == AmountAssignType.CapitalRatio || this.AmountType == AmountAssignType.PositionRatio || this.AmountType == AmountAssignType.AssetRatio)
            {
                if ((this.EntrustRatio ?? 0) == 0)
                {
                    accountInfos.ForEach(e => e.EntrustAmount = 0);
                    return;
                }
            }

            if (this.AmountType == AmountAssignType.Randam || this.AmountType == AmountAssignType.Increment)
            {
                if ((this.LimitUp ?? 0) == 0 || (this.LimitDown ?? 0) == 0)
                {
                    accountInfos.ForEach(e => e.EntrustAmount = 0);
                    return;
                }
            }

            if (this.AmountType == AmountAssignType.Quantity ||
                 this.AmountType == AmountAssignType.Average ||
                 this.AmountType == AmountAssignType.Sequence ||
                 this.AmountType == AmountAssignType.TotalAssetRatio ||
                 this.AmountType == AmountAssignType.TotalCapitalRatio)
            {
                if ((this.EntrustAmount ?? 0) == 0)
                {
                    accountInfos.ForEach(e => e.EntrustAmount = 0);
                    return;
                }
            }

            if (this.AmountType == AmountAssignType.Randam)
            {
                if ((this.LimitUp ?? 0) <= (this.LimitDown ?? 0))
                {
                    accountInfos.ForEach(e => e.EntrustAmount = 0);
                    return;
                }
            }

            // Both sums cover only checked accounts, and every checked amount is reset to 0 first.
            // Rules that fill only some accounts, such as Sequence, therefore leave the rest at 0.
            double totalCapitalbalance = 0.0;
            double totalPositionBalance = 0.0;//总可用资金
            int EntrustAmount = 0;
            foreach (var accountInfo in accountInfos)
            {
                accountInfo.EntrustAmount = 0;
                totalCapitalbalance += (accountInfo.SecuUser.TradeData.CapitalInfo?.AssetBalance).Value;
                totalPositionBalance += (accountInfo.SecuUser.TradeData.CapitalInfo?.EnableBalance).Value;
            }

            // For the fund type, the typed amount is divided by 100 before allocation, so 5000
            // becomes 50; other types use it as typed.
            if (this.StockType == StockTypeConstants.SecurityType_Fund)
            {
                EntrustAmount = (this.EntrustAmount ?? 0) / 100;
            }
            else
            {
                EntrustAmount = this.EntrustAmount ?? 0;
            }

            switch (this.AmountType)
            {
                // Quantity: every checked account gets the typed amount, capped at its own
                // EnableAmount; input 1000 with 600 available gives 600.
                case AmountAssignType.Quantity:
                    foreach (var accountInfo in accountInfos)
                    {
                        accountInfo.EntrustAmount = (EntrustAmount >= accountInfo.EnableAmount) ? accountInfo.EnableAmount : EntrustAmount;
                    }
                    break;
                // CapitalRatio takes the percentage of each account's EnableAmount. For example,
                // 2350 available at 30% gives 705, which a lot of 100 turns into 700. Fund results
                // are rounded to 10 and not capped.
                case AmountAssignType.CapitalRatio://按资金比例
                    foreach (var accountInfo in accountInfos)
                    {
                        var ratio = (this.EntrustRatio ?? 0) / 100;
                        if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SH)
                        {
                            accountInfo.EntrustAmount = (int)(accountInfo.EnableAmount * ratio) / 10 * 10;
                        }
                        else if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SZ)
                        {
                            accountInfo.EntrustAmount = (int)(accountInfo.EnableAmount * ratio) / 10 * 10;
                        }
                        else
                        {
                            accountInfo.EntrustAmount = (int)(accountInfo.EnableAmount * ratio) / total * total >= accountInfo.EnableAmount ? accountInfo.EnableAmount : (int)(accountInfo.EnableAmount * ratio) / total * total;
                        }
                    }
                    break;
                // PositionRatio starts from the EnableAmount of the first position record for this
                // code, and an account without one gets 0. For example, 1500 in position at 50%
                // with a lot of 100 gives 750, rounded to 700, then capped at EnableAmount.
                case AmountAssignType.PositionRatio://按持仓比例
                    foreach (var accountInfo in accountInfos)
                    {
                        var positionInfos = accountInfo.SecuUser.TradeData.PositionInfos.Where(t => t.StockCode == this.SelectedStock.ProdCode);
                        if (positionInfos == null || positionInfos.Count() == 0)
                        {
                            accountInfo.EntrustAmount = 0;
                            continue;
                        }

                        var amountByPosition = positionInfos.FirstOrDefault().EnableAmount;
                        var ratio = (this.EntrustRatio ?? 0) / 100;
                        accountInfo.EntrustAmount = (int)(amountByPosition * ratio) / total * total >= accountInfo.EnableAmount ? accountInfo.EnableAmount : (int)(amountByPosition * ratio) / total * total;
                    }
                    break;
                case AmountAssignType.AssetRatio://按资产比例
                    {
                        // AssetRatio converts each account's AssetBalance to a quantity at one
                        // price: the order price, or 1.0 when empty. For market-type properties
                        // other than bond and exchange, the limit price for the side is used
                        // instead, falling back to _P when that is 0.
                        double price = EntrustPrice ?? 1.0;
                        if (EntrustPropConstants.MarketEntrustPropList.Contains(this.EntrustProp) &&
                            this.StockType != StockTypeConstants.SecurityType_Bond && this.StockType != StockTypeConstants.SecurityType_Exchange)
                        {
                            // 委买使用UpPrice，委卖使用DownPrice
                            price = (double)(this.EntrustBS == '1' ? this._UpPrice : this._DownPrice);
                            if (price == 0)
                            {
                                price = this._P;
                            }
                        }
                        // For example, assets of 100000 at price 20 and 10% give 500. Non-fund
                        // results are rounded to the lot and capped at EnableAmount; fund results
                        // are only rounded to 10.
                        foreach (var accountInfo in accountInfos)
                        {
                            var ratio = (this.EntrustRatio ?? 0) / 100;
                            if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SH)
                            {
                                accountInfo.EntrustAmount = (int)((accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / price) * ratio) / 10 * 10;
                            }
                            else if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SZ)
                            {
                                accountInfo.EntrustAmount = (int)((accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / price) * ratio) / 10 * 10;
                            }
                            else
                            {
                                var ammount = (int)((accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / price) * ratio) / total * total;
                                accountInfo.EntrustAmount = ammount >= accountInfo.EnableAmount ? accountInfo.EnableAmount : ammount;
                            }
                        }
                        break;
                    }
                // Average divides the typed amount evenly before rounding. For example, 1000 over
                // 3 accounts with a lot of 100 gives 333, then 300 each, so the remainder is
                // dropped. Each share is capped at the account's EnableAmount.
                case AmountAssignType.Average:
                    var cc = 0;
                    if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SH)
                    {
                        cc = EntrustAmount / accountInfos.Count / 10 * 10;
                    }
                    else if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SZ)
                    {
                        cc = EntrustAmount / accountInfos.Count / 10 * 10;
                    }
                    else
                    {
                        cc = EntrustAmount / accountInfos.Count / total * total;
                    }

                    foreach (var accountInfo in accountInfos)
                    {
                        accountInfo.EntrustAmount = (cc >= accountInfo.EnableAmount) ? accountInfo.EnableAmount : cc;
                    }
                    break;
                case AmountAssignType.Sequence:
                    // Sequence fills accounts in list order, each up to its EnableAmount, until
                    // the smaller of the typed amount and the summed EnableAmount is used. For
                    // example, 1000 typed with 400, 500 and 800 available gives 400, 500 and 100.
                    // Accounts after the one that uses up the amount stay at 0, and no lot
                    // rounding is applied.
                    int n = (this.EnableAmount > EntrustAmount) ? EntrustAmount : this.EnableAmount.Value;
                    foreach (var accountInfo in accountInfos)
                    {
                        if (n > accountInfo.EnableAmount)
                        {
                            var a = accountInfo.EnableAmount;
                            n -= accountInfo.EnableAmount;
                            accountInfo.EntrustAmount = a;
                        }
                        else
                        {
                            var a = n;
                            n -= accountInfo.EnableAmount;
                            accountInfo.EntrustAmount = a;
                            break;
                        }
                    }
                    break;
                // TotalAssetRatio splits the typed amount in proportion to each account's share of
                // the summed AssetBalance. For example, 1000 over assets of 300000 and 100000
                // gives 750 and 250, which a lot of 100 turns into 700 and 200.
                case AmountAssignType.TotalAssetRatio://资产比例再相乘
                    foreach (var accountInfo in accountInfos)
                    {
                        if (totalCapitalbalance == 0.0)
                        {
                            accountInfo.EntrustAmount = 0;
                            continue;
                        }
                        if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SH)
                        {
                            accountInfo.EntrustAmount = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / totalCapitalbalance)) / 10 * 10;
                        }
                        else if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SZ)
                        {
                            accountInfo.EntrustAmount = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / totalCapitalbalance)) / 10 * 10;
                        }
                        else
                        {
                            var allowNum = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.AssetBalance / totalCapitalbalance)) / total * total;
                            accountInfo.EntrustAmount = (allowNum >= accountInfo.EnableAmount) ? accountInfo.EnableAmount : allowNum;
                        }
                    }
                    break;
                // TotalCapitalRatio does the same with EnableBalance as the weight. A summed
                // EnableAmount of 0, or a balance sum of 0, gives every account 0.
                case AmountAssignType.TotalCapitalRatio://资金比例再相乘
                    foreach (var accountInfo in accountInfos)
                    {
                        if (this.EnableAmount == 0)
                        {
                            accountInfo.EntrustAmount = 0;
                            continue;
                        }
                        if (totalPositionBalance == 0.0)
                        {
                            accountInfo.EntrustAmount = 0;
                            continue;
                        }
                        if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SH)
                        {
                            accountInfo.EntrustAmount = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.EnableBalance / totalPositionBalance)) / 10 * 10;
                        }
                        else if (this.StockType == StockTypeConstants.SecurityType_Fund && this.ExchangeType == TradeHelper.ExchangeType__SZ)
                        {
                            accountInfo.EntrustAmount = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.EnableBalance / totalPositionBalance)) / 10 * 10;
                        }
                        else
                        {
                            var allowNum = (int)((EntrustAmount) * (accountInfo.SecuUser.TradeData.CapitalInfo.EnableBalance / totalPositionBalance)) / total * total;
                            accountInfo.EntrustAmount = (allowNum >= accountInfo.EnableAmount) ? accountInfo.EnableAmount : allowNum;
                        }
                    }
                    break;
                case AmountAssignType.Randam:
                    // A new Random is created on every call, so any input change redraws the
                    // amounts. Random.Next takes values from LimitDown up to, but not including,
                    // LimitUp. Each draw is rounded down to the lot and capped at EnableAmount,
                    // and fund limits are divided by 100 like the typed amount.
                    var rd = new Random();
                    var up = this.LimitUp ?? 0;
                    var down = this.LimitDown ?? 0;
                    if (this.StockType == StockTypeConstants.SecurityType_Fund)
                    {
                        up /= 100;
                        down /= 100;
                    }
                    foreach (var accountInfo in accountInfos)
                    {
                        var add = rd.Next(down, up) / total * total;
                        accountInfo.EntrustAmount = add >= accountInfo.EnableAmount ? accountInfo.EnableAmount : add;
                    }
                    break;
                // Increment gives account i the amount LimitUp + LimitDown * i, capped at
                // EnableAmount and not rounded. With 1000 and 200, three accounts get 1000, 1200
                // and 1400.
                case AmountAssignType.Increment:
                    var up1 = this.LimitUp ?? 0;
                    var down1 = this.LimitDown ?? 0;
                    if (this.StockType == StockTypeConstants.SecurityType_Fund)
                    {
                        up1 /= 100;
                        down1 /= 100;
                    }
                    for (int i = 0; i < accountInfos.Count; i++)
                    {
                        if (accountInfos[i].EnableAmount <= (up1 + down1 * i))
                        {
                            accountInfos[i].EntrustAmount = accountInfos[i].EnableAmount;
                            continue;
                        }
                        accountInfos[i].EntrustAmount = up1 + down1 * i;
                    }
                    break;
            }
        }

        /// <summary>
        /// 计算总可用余额
        /// </summary>
        private void CalTotalEnableBalance()
        {
            // Sums the capital EnableBalance of checked accounts from cached trade data; the total
            // is left as is when there is no account collection.
            if (this.AccountInfos != null)
            {
                double enableBalance = 0.0;
                foreach (MulAccountInfo account in AccountInfos)
                {
                    if (account.IsChecked)
                    {
                        enableBalance += account.SecuUser.TradeData.CapitalInfo.EnableBalance;
                    }
                }
                lock (_lockObj)
                {
                    EnableBalance = enableBalance;
                }
            }
        }

        /// <summary>
        /// 计算可用数量
        /// </summary>
        private void CalTotalEnableAmount()
        {
            // Sums the cached per-account EnableAmount of checked accounts into the form's total.
            if (this.AccountInfos != null)
            {
                int enableAmount = 0;
                foreach (MulAccountInfo account in this.AccountInfos)
                {
                    if (account.IsChecked)
                    {
                        enableAmount += account.EnableAmount;
                    }
                }
                lock (_lockObj)
                {
                    EnableAmount = enableAmount;
                }
            }
        }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        /// <param name="account"></param>
        private void UpdateMulAccountInfo(MulAccountInfo account)
        {
            // Adjusts the two totals by one account instead of summing all, and only once that
            // account's trade data has been initialized. A checked account is added. An unchecked
            // one is subtracted, and both totals are then clamped at 0.
            if (account.SecuUser.TradeData.TradeDataInitialized)
            {
                lock (_lockObj)
                {
                    //汇总累加
                    if (account.IsChecked)
                    {
                        // 可用余额
                        EnableBalance = EnableBalance + account.SecuUser.TradeData.CapitalInfo.EnableBalance;

                        // 可用数量
                        EnableAmount = EnableAmount + account.EnableAmount;
                        return;
                    }

                    // 可用余额
                    EnableBalance = EnableBalance - account.SecuUser.TradeData.CapitalInfo.EnableBalance;
                    // 可用数量
                    EnableAmount = EnableAmount - account.EnableAmount;

                    if (EnableBalance < 0.0)
                    {
                        EnableBalance = 0.0;
                    }

                    if (EnableAmount < 0)
                    {
                        EnableAmount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 获取委托属性过滤条件
        /// </summary>
        /// <returns></returns>
        private string GetEntrustPropFilter(SecuUser user)
        {
            // Chooses which entrust properties are offered. A code that does not trade at market
            // gets only the plain limit property. Otherwise the special-right check runs and is
            // stored in IsRegistration, which picks the base list; the fund type, then the SZ
            // exchange, then bond and exchange types override it, in that priority.
            string filter = string.Empty;
            if (!TradeHelper.GetIsMarketEntrust(this.StockType, this.ExchangeType, user.NodeType))//非市价交易
            {
                filter = EntrustPropConstants.JYJYS0Buy;
            }
            else
            {
                //判断是否存在新股权限
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, TradeHelper.ExchangeType__SH);

                filter = (IsRegistration ? EntrustPropConstants.BondOrInterbankEntrustProp : EntrustPropConstants.MarketEntrustPropList);
                if (this.StockType == StockTypeConstants.SecurityType_Fund)
                {
                    filter = EntrustPropConstants.SJD3FundEntrustPropList;
                }
                else if (this.ExchangeType == TradeHelper.ExchangeType__SZ)
                {
                    filter = EntrustPropConstants.SJD3ShenSequenceTypeList;
                }
                else if (this.StockType == StockTypeConstants.SecurityType_Bond || this.StockType == StockTypeConstants.SecurityType_Exchange)
                {
                    filter = EntrustPropConstants.BondOrInterbankEntrustProp;
                }
            }

            return filter;
        }

        /// <summary>
        /// 查询证券信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="user"></param>
        private async Task<Reply<InputConfirmResponse>> QueryStockInfo(string stockCode, string exchangeType, SecuUser user)
        {
            // The stock-info query always uses the plain limit property, whatever property and
            // side are selected, and is tagged with the tab's menu id.
            var rq = new InputConfirmRequest(user)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = EntrustPropConstants.JYJYS0Buy
            };
            rq.PtEntrustSrc = this.TradeMenuId;
            return await CompanyService.Instance.GetCompany(user)
                .GetStockInfo(rq);
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="mulAccountInfo"></param>
        /// <returns></returns>
        private async Task<Reply<EntrustResponse>> SendEntrust(MulAccountInfo mulAccountInfo)
        {
            // The order price is the entered price, or 1.0 when empty. For market-type properties
            // it is replaced by 1.0, except on bond and exchange types and for SH new-share
            // properties under IsRegistration, which keep the entered price.
            double price = this.EntrustPrice ?? 1.0;

            // 市价委托时使用1.0委托价格（特定证券类型及沪市新股申购除外）
            if (this.StockType != StockTypeConstants.SecurityType_Bond && this.StockType != StockTypeConstants.SecurityType_Exchange &&
                (!this.IsRegistration || !EntrustPropConstants.SJD3XinGuFenXingList.Contains(this.EntrustProp) || this.ExchangeType != TradeHelper.ExchangeType__SH))
            {
                if (EntrustPropConstants.MarketEntrustPropList.Contains(this.EntrustProp))
                {
                    price = 1.0;
                }
            }

            // Code, side, property and price are shared by every account; only the amount and the
            // user-derived way and station differ per entry.
            var rq = new EntrustRequest(mulAccountInfo.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this._toolMenuId, mulAccountInfo.SecuUser),
                ExchangeType = this.ExchangeType,
                StockCode = this.SelectedStock.ProdCode,
                EntrustAmount = mulAccountInfo.EntrustAmount,
                EntrustPrice = price,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp, // 公共参数提交
                PtEntrustSrc = this.TradeMenuId,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(this._toolMenuId, mulAccountInfo.SecuUser)
            };

            return await mulAccountInfo.SecuUser.Api.Entrust(rq);
        }

        /// <summary>
        /// 更新分配方式
        /// </summary>
        private void UpdateAmountAssignTypes()
        {
            // Buy offers ten rules; sell drops CapitalRatio and AssetRatio, which size quantities
            // from money. Each item carries the enum in Key and its description in Value.
            if (EntrustBS == '1')
            {
                this.AmountAssignTypes = new ObservableCollection<object>
                {
                    new {Key=AmountAssignType.Quantity,Value=AmountAssignType.Quantity.GetDescription()},
                    new {Key=AmountAssignType.CapitalRatio,Value=AmountAssignType.CapitalRatio.GetDescription()},
                    new {Key=AmountAssignType.PositionRatio,Value=AmountAssignType.PositionRatio.GetDescription()},
                    new {Key=AmountAssignType.Average,Value=AmountAssignType.Average.GetDescription()},
                    new {Key=AmountAssignType.Randam,Value=AmountAssignType.Randam.GetDescription()},
                    new {Key=AmountAssignType.Increment,Value=AmountAssignType.Increment.GetDescription()},
                    new {Key=AmountAssignType.Sequence,Value=AmountAssignType.Sequence.GetDescription()},
                    new {Key=AmountAssignType.TotalAssetRatio,Value=AmountAssignType.TotalAssetRatio.GetDescription()},
                    new {Key=AmountAssignType.TotalCapitalRatio,Value=AmountAssignType.TotalCapitalRatio.GetDescription()},
                    new {Key=AmountAssignType.AssetRatio,Value=AmountAssignType.AssetRatio.GetDescription()}
                };
            }
            else
            {
                this.AmountAssignTypes = new ObservableCollection<object>
                {
                    new {Key=AmountAssignType.Quantity,Value=AmountAssignType.Quantity.GetDescription()},
                    new {Key=AmountAssignType.PositionRatio,Value=AmountAssignType.PositionRatio.GetDescription()},
                    new {Key=AmountAssignType.Average,Value=AmountAssignType.Average.GetDescription()},
                    new {Key=AmountAssignType.Randam,Value=AmountAssignType.Randam.GetDescription()},
                    new {Key=AmountAssignType.Increment,Value=AmountAssignType.Increment.GetDescription()},
                    new {Key=AmountAssignType.Sequence,Value=AmountAssignType.Sequence.GetDescription()},
                    new {Key=AmountAssignType.TotalAssetRatio,Value=AmountAssignType.TotalAssetRatio.GetDescription()},
                    new {Key=AmountAssignType.TotalCapitalRatio,Value=AmountAssignType.TotalCapitalRatio.GetDescription()}
                };
            }
        }

        /// <summary>
        /// 计算最大可卖
        /// </summary>
        private async void UpdateSellSplitByAmount()
        {
            // Refreshes every account's sellable amount for the chosen code, checked or not,
            // awaiting one account at a time. Only checked accounts count toward the total, which
            // is written after the last reply and followed by SplitByAmount.
            if (this.SelectedStock == null)
            {
                return;
            }

            int enableAmount = 0;
            string stockCode = this.SelectedStock.ProdCode;
            foreach (var accountInfo in this.AccountInfos)
            {
                var nodeType = accountInfo.SecuUser.NodeType;
                // For the fund type on the listed node types, the enable-buy query is used, and a
                // failed query keeps the account's previous EnableAmount. Every other account asks
                // its company object for a multi-account sellable amount at the order price, or at
                // 1.0 when empty.
                if (this.StockType == StockTypeConstants.SecurityType_Fund &&
                    (nodeType == NodeType.HJ || nodeType == NodeType.SG_GTA || nodeType == NodeType.SZ_HK || nodeType == NodeType.YX || nodeType == NodeType.XK))
                {
                    var enableBuyResult = await this.QueryEnableBuy(stockCode, this.ExchangeType, this.EntrustPrice ?? 1.0, this.EntrustProp, '1', accountInfo.SecuUser);
                    if (!enableBuyResult.HasError)
                    {
                        accountInfo.EnableAmount = enableBuyResult.Response.EnableBuyAmount;
                    }
                }
                else
                {
                    var rq = new InputConfirmRequest(accountInfo.SecuUser)
                    {
                        ExchangeType = this.ExchangeType,
                        StockCode = stockCode,
                        EntrustProp = this.EntrustProp
                    };
                    rq.PtEntrustSrc = this.TradeMenuId;
                    var company = CompanyService.Instance.GetCompany(accountInfo.SecuUser);
                    accountInfo.EnableAmount = await company.GetMulAccountEnableSellAmount(rq, this.EntrustPrice ?? 1.0);
                }

                // The account's own price follows the form price, with 0 when empty.
                accountInfo.EntrustPrice = this.EntrustPrice ?? 0;
                if (accountInfo.IsChecked)
                {
                    enableAmount += accountInfo.EnableAmount;
                }
            }

            this.EnableAmount = enableAmount;
            this.SplitByAmount();
        }

        /// <summary>
        /// 计算最大可买
        /// </summary>
        private async void UpdateSplitByAmount()
        {
            // Without a stock, or with a zero price, there is nothing to size, so the total is
            // cleared and per-account amounts are left untouched.
            if (this.SelectedStock == null || (this.EntrustPrice ?? 0) == 0)
            {
                this.EnableAmount = null;
                return;
            }

            int enableAmount = 0;
            foreach (var accountInfo in this.AccountInfos)
            {
                var nodeType = accountInfo.SecuUser.NodeType;
                // For the fund type on node types outside the listed set, the sellable-amount call
                // is used; every other account goes through the enable-buy query at the order
                // price.
                if (this.StockType == StockTypeConstants.SecurityType_Fund &&
                    nodeType != NodeType.HJ && nodeType != NodeType.SG_GTA && nodeType != NodeType.SZ_HK && nodeType != NodeType.YX && nodeType != NodeType.XK)
                {
                    var rq = new InputConfirmRequest(accountInfo.SecuUser)
                    {
                        ExchangeType = this.ExchangeType,
                        StockCode = this.SelectedStock.ProdCode,
                        EntrustProp = this.EntrustProp
                    };
                    rq.PtEntrustSrc = this.TradeMenuId;
                    var company = CompanyService.Instance.GetCompany(accountInfo.SecuUser);
                    accountInfo.EnableAmount = await company.GetMulAccountEnableSellAmount(rq, this.EntrustPrice ?? 1.0);
                }
                else
                {
                    var enableBuyResult = await this.QueryEnableBuy(this.SelectedStock.ProdCode, this.ExchangeType, this.EntrustPrice.Value, this.EntrustProp, '1', accountInfo.SecuUser);
                    if (enableBuyResult.HasError)
                    {
                        // When the query fails, YX accounts fall back to funds divided by price.
                        // Any other node type logs the error and gets an amount of 0, and the
                        // loop goes on to the remaining accounts.
                        if (accountInfo.SecuUser.NodeType == NodeType.YX)
                        {
                            // 接口无可买数量时，按可用资金/委托价计算
                            accountInfo.EnableAmount = this.GetMaxBuyAmountByBalance(accountInfo.SecuUser);
                        }
                        else
                        {
                            LogHelper.LogError(enableBuyResult.ErrorInfo, null);
                            accountInfo.EnableAmount = 0;
                        }
                    }
                    else if (accountInfo.SecuUser.NodeType == NodeType.YX &&
                        this.IsOverAmountMax(enableBuyResult.Response.EnableBuyAmount, accountInfo.SecuUser))
                    {
                        // 可买数量超过最大委托数量时，按可用资金/委托价计算
                        accountInfo.EnableAmount = this.GetMaxBuyAmountByBalance(accountInfo.SecuUser);
                    }
                    else
                    {
                        accountInfo.EnableAmount = enableBuyResult.Response.EnableBuyAmount;
                    }
                }

                accountInfo.EntrustPrice = this.EntrustPrice ?? 0;
                if (accountInfo.IsChecked)
                {
                    enableAmount += accountInfo.EnableAmount;
                }
            }

            // Totalling matches the sell side: only checked accounts count, and SplitByAmount then
            // redistributes.
            this.EnableAmount = enableAmount;
            this.SplitByAmount();
        }

        /// <summary>
        /// 可买数量是否达到最大委托数量
        /// </summary>
        /// <param name="enableBuyAmount"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private bool IsOverAmountMax(int enableBuyAmount, User user)
        {
            // Reaching the maximum order amount already counts as over, so a reported amount equal
            // to the maximum switches a YX account to the balance-based estimate.
            int amountMax = TradeHelper.GetAmountMax(StockType, ExchangeType, EntrustProp, user.NodeType);
            return enableBuyAmount >= amountMax;
        }

        /// <summary>
        /// 查询可买
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(string stockCode, string exchangeType, double price, string prop, char entrustBs, SecuUser user)
        {
            // Builds the enable-buy request with the current EntrustProp and the tab's menu id.
            var rq = new EnableBuyQryRequest(user)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = this.EntrustProp,
                EntrustBs = entrustBs
            };
            rq.PtEntrustSrc = this.TradeMenuId;
            return await user.Api.QueryEnableBuy(rq);
        }

        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private async Task<Reply<CapitalQryResponse>> QueryCapitalInfo(SecuUser user)
        {
            var rq = new CapitalQryRequest(user);
            return await user.Api.QueryCapital(rq);
        }

        /// <summary>
        /// 获取可买上限
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private int GetMaxBuyAmountByBalance(SecuUser user)
        {
            // Limit orders divide the account's EnableBalance by the order price, giving 0 when
            // there is no positive price; other properties divide by the snapshot's upper limit.
            // The quotient is clamped to int.MaxValue before the cast, then rounded down to
            // EntrustAmountInterval. For example, 10000 at 3.3 gives 3030, then 3000 with a step
            // of 100.
            double num = 0;
            if (this.EntrustProp == EntrustPropConstants.JYJYS0Buy)
            {
                //委托价格非空时计算，否则返回0
                if (EntrustPrice > 0)
                {
                    num = user.TradeData.CapitalInfo.EnableBalance / EntrustPrice.Value;
                }
            }
            else
            {
                var snapshot = QuoteHelper.GetSnapshot(SelectedStock.ProdCode, SelectedStock.MarketCode);
                if (snapshot != null && snapshot.UpPrice > 0)
                {
                    num = user.TradeData.CapitalInfo.EnableBalance / (double)snapshot.UpPrice;
                }
            }
            if (num > int.MaxValue)
            {
                num = int.MaxValue;
            }

            return (int)num / EntrustAmountInterval * EntrustAmountInterval;
        }
        #endregion

        #region 订阅消息
        private void RegisterSubscribeMessage()
        {
            // Quote-panel clicks reach this tab only when their GroupId matches.
            this.EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Subscribe(new Action<StockMarketMessage>(this.OnStockMarketMessage), new Predicate<StockMarketMessage>(this.FilterStockMarketMessage));
        }

        /// <summary>
        /// 市场消息
        /// </summary>
        /// <param name="stockMarketMessage">市场消息</param>
        private void OnStockMarketMessage(StockMarketMessage stockMarketMessage)
        {
            // A clicked price sets the order price. A clicked volume sets the amount first and
            // then the price, so the price change re-queries amounts and the allocation runs again
            // with them.
            if (stockMarketMessage.EventType == StockMarketEventType.SelectPrice)
            {
                this.EntrustPrice = stockMarketMessage.Price;
                this.FocusedElement = FocusedElement.EntrustPrice;
            }
            else if (stockMarketMessage.EventType == StockMarketEventType.SelectVol)
            {
                this.EntrustAmount = stockMarketMessage.Amount;
                this.EntrustPrice = stockMarketMessage.Price;
                this.FocusedElement = FocusedElement.EntrustAmount;
            }
        }

        private bool FilterStockMarketMessage(StockMarketMessage stockMarketMessage)
        {
            return stockMarketMessage.GroupId == this.GroupId;
        }
        #endregion

        #region 代码扫描框

        /// <summary>
        /// 切换代码刷新页面
        /// </summary>
        private void OnPositionDoubleClick(PositionDoubleClickMessage message)
        {
            // The side is applied before the stock so the stock-info path prices and sizes for
            // that side. SelectedStock is set before the command runs, because the command reads
            // it.
            if (message.EntrustBS.HasValue)
            {
                this.EntrustBS = message.EntrustBS.Value;
            }

            this.SelectedStock = message.QuoteCode;
            this.Text = message.QuoteCode.ProdCode;
            this.StockCodeSelectedCommand.Execute(null);
        }

        /// <summary>
        /// 更新页面效果
        /// </summary>
        private void RefreshOnEntrustSucceed()
        {
            //加入新股自选重点监控
            if (SettingService.Read<bool>(SettingKeyConstants.SJD3XinGuShanFenXing))
            {
                // With the new-share setting on, the ordered code is published for the watch list.
                var message = new OptionalStockMessage()
                {
                    QuoteCode = this.SelectedStock,
                    EventType = EventType.SendNewShare
                };

                this.EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(message);
            }

            // There are three outcomes. Clearing the code empties the whole view through the Text
            // setter. Otherwise, clearing the price empties only price and amount. Otherwise the
            // amounts are re-queried, since the orders just sent change what each account can
            // trade, and the allocation list is rebuilt.
            bool clearEntrustBalance = SettingService.Read<bool>(SettingKeyConstants.ClearEntrustCapitalAfterEntrust),
            //清空委托价格
            clearEntrustPrice = SettingService.Read<bool>(SettingKeyConstants.ClearEntrustPriceAfterEntrust);
            if (clearEntrustBalance)
            {
                this.Text = string.Empty;
                this.FocusedElement = FocusedElement.Code;
            }
            else if (clearEntrustPrice)
            {
                this.EntrustPrice = null;
                this.EntrustAmount = null;
                this.FocusedElement = FocusedElement.Code;
            }
            else
            {
                if (this.EntrustBS == '1')
                {
                    this.UpdateSplitByAmount();
                }
                else
                {
                    this.UpdateSellSplitByAmount();
                }

                this.UpdateAmountAssignTypes();
            }
        }
        #endregion

        /// <summary>
        /// Called by MEF once imports are satisfied; gives the four query tabs their short
        /// one-character titles.
        /// </summary>
        public void OnImportsSatisfied()
        {
            QueryEntrust.Title = "委";
            QueryDeal.Title = "成";
            QueryPosition.Title = "持";
            QueryCapital.Title = "资";
        }
    }
}
