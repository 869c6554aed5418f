/*
 * Runs a fast order-entry panel with a buy side and a sell side. Orders of entrust type '0' are
 * sent through SecuUser, and all other types go through CreUser as margin orders. The constructor
 * resolves a quote panel and nine query plugins and arranges them into tab groups. OnResize and
 * the credit-login handler rebuild those groups for a compact or full layout, based on window
 * height and on whether a credit account is logged in. Type-change hooks refresh the available
 * quantity and recompute amount or balance, HandleEntrust and Entrust gate and send orders, and
 * the fill handlers copy a filled quantity onto the opposite side.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance for every import of this IPlugin export, so each
    /// opened panel has its own query plugins and its own state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("FastTradeViewModel", typeof(IPlugin))]
    public class FastTradeViewModel : MultiEntrustPanel
    {
        /// <summary>
        /// Nine query plugins are resolved once in InitQueryPlugins and reused by every layout
        /// rebuild. The same instance can appear in the compact group and in one of the full-layout
        /// groups, depending on which layout was built last.
        /// </summary>
        private IQueryPlugin _chigu = null;
        private IQueryPlugin _chiguAll = null;
        private IQueryPlugin _weituo = null;
        private IQueryPlugin _weituoAll = null;
        private IQueryPlugin _chengjiao = null;
        private IQueryPlugin _kexushouli = null;
        private IQueryPlugin _chenjiaohuizong = null;
        private IQueryPlugin _kexuspdt = null;
        private IQueryPlugin _spdt_history = null;

        public bool IsSmallSize
        {
            // Holds the size class of the last layout applied by OnResize. It starts false, which
            // matches the full layout InitQueryPlugins builds, and OnResize compares against it so
            // groups are only rebuilt when the class changes.
            get { return GetValue(() => IsSmallSize); }
            set { SetValue(() => IsSmallSize, value); }
        }

        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public IQueryGroupPanel EntrustQueryPlugins
        {
            // Used only in the full layout, together with PositionQueryPlugins, DealQueryPlugins
            // and DealSummaryQueryPlugins. Each group property gets the result of its own IoC.Get
            // call in InitQueryPlugins.
            get { return GetValue(() => EntrustQueryPlugins); }
            set { SetValue(() => EntrustQueryPlugins, value); }
        }

        public IQueryGroupPanel PositionQueryPlugins
        {
            get { return GetValue(() => PositionQueryPlugins); }
            set { SetValue(() => PositionQueryPlugins, value); }
        }

        public IQueryGroupPanel DealQueryPlugins
        {
            get { return GetValue(() => DealQueryPlugins); }
            set { SetValue(() => DealQueryPlugins, value); }
        }

        public IQueryGroupPanel DealSummaryQueryPlugins
        {
            get { return GetValue(() => DealSummaryQueryPlugins); }
            set { SetValue(() => DealSummaryQueryPlugins, value); }
        }

        public IQueryGroupPanel SmallSizeQueryPlugins
        {
            // Used instead of the four full-layout groups when the window is small, holding all
            // tabs in one group. It stays empty until ResizeQueryPlugins first takes the compact
            // branch.
            get { return GetValue(() => SmallSizeQueryPlugins); }
            set { SetValue(() => SmallSizeQueryPlugins, value); }
        }

        public bool IsCrdtLogined
        {
            // Set from the presence of CreUser at construction and set to true by a credit
            // UserLoginMessage. It decides three things: whether credit-only tabs are added,
            // whether credit available amounts are queried, and whether non-'0' entrust types pass
            // ValidateEntrustAmountRelation.
            get { return GetValue(() => IsCrdtLogined); }
            set { SetValue(() => IsCrdtLogined, value); }
        }

        public bool IsEnableBalanceSplit
        {
            get { return GetValue(() => IsEnableBalanceSplit); }
            set { SetValue(() => IsEnableBalanceSplit, value); }
        }

        /// <summary>
        /// 是否现金组合标志-买
        /// </summary>
        public bool IsCashGroupPropBuy
        {
            // Reset to false whenever the buy entrust type changes. Entrust maps true to
            // CashGroupProp '2' and false to '1' on margin requests, single or split.
            get { return GetValue(() => IsCashGroupPropBuy); }
            set { SetValue(() => IsCashGroupPropBuy, value); }
        }

        /// <summary>
        /// 是否现金组合标志-卖
        /// </summary>
        public bool IsCashGroupPropSell
        {
            // Reset to false whenever the sell entrust type changes, and mapped to CashGroupProp
            // '2' or '1' on sell margin requests in the same way as the buy flag.
            get { return GetValue(() => IsCashGroupPropSell); }
            set { SetValue(() => IsCashGroupPropSell, value); }
        }

        public FastTradeViewModel()
        {
            // Order matters here. TradeMenuId must be set before InitQueryPlugins because every
            // plugin copies it there, and IsCrdtLogined must be computed first because it decides
            // which credit tabs are added.
            TradeMenuId = int.Parse(Constant.TOOL_FAST_ENTRUST_TRADE);
            IsCrdtLogined = CreUser != null;
            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();

            // This panel, the quote panel and every query group set up below are all given group
            // 204 through UpdateGroup.
            UpdateGroup(204);
            // If the resolved plugin is not an IQuotationPanel, QuotationPanel is null and the
            // null-conditional UpdateGroup call is skipped.
            QuotationPanel = IoC.Get<IPlugin>(Constant.ModuleName_Quote) as IQuotationPanel;
            (QuotationPanel as IPlugin)?.UpdateGroup(204);

            InitQueryPlugins(IsCrdtLogined);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Checked only once the view is open, since IsViewSmall measures the hosting window. A
            // small window replaces the initial full layout with the compact one here.
            OnResize();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<MarginEntrustUpdateMessage>(Handle);
            // Login messages are delivered on a background thread. That is why
            // Handle(UserLoginMessage) sends its UI work through Execute.OnUIThread.
            SubscribeMessage<UserLoginMessage>(Handle, null, ThreadOption.BackgroundThread);
        }

        protected override bool ConfirmEntrust(char entrustBS)
        {
            // Every value is taken from the side chosen by entrustBS: '1' reads the Buy properties
            // and any other character reads the Sell ones.
            var entrustType = entrustBS == '1' ? EntrustTypeBuy.EntrustType : EntrustTypeSell.EntrustType;
            var entrustProp = entrustBS == '1' ? this.EntrustPropBuy : this.EntrustPropSell;
            var exchangeType = entrustBS == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var stockCode = entrustBS == '1' ? this.StockCodeBuy : this.StockCodeSell;
            var stockName = entrustBS == '1' ? this.StockNameBuy : this.StockNameSell;
            // A null amount on the chosen side is shown as 0 in the confirmation.
            var entrustAmount = entrustBS == '1' ? this.EntrustAmountBuy ?? 0 : this.EntrustAmountSell ?? 0;

            var confirmInfo = new TradeConfirmInfo
            {
                EntrustBS = entrustBS,
                ExchangeType = exchangeType,
                StockCode = stockCode,
                StockName = stockName,
                EntrustPrice = GetEntrustPrice(entrustBS),
                EntrustProp = entrustProp,
                EntrustAmount = entrustAmount,
                EntrustType = entrustType,
            };
            var confirmViewModel = new EntrustConfirmViewModel
            {
                EntrustInfo = confirmInfo,
                EntrustAmountContent = "数量：",

            };

            // Only a dialog result of true confirms. Closing the dialog yields null, which counts
            // as a cancel.
            return WindowManager.ShowDialog(confirmViewModel) == true;
        }

        public ICommand SizeChangedCommand
        {
            // Each read returns a new DelegateCommand wrapping OnResize, so the size-changed
            // binding re-checks the size class on every resize.
            get { return new DelegateCommand(OnResize); }
        }

        private void OnResize()
        {
            // Rebuilds only when the size class flips. For example, a window shrinking from 700 to
            // 650 high stays full and nothing happens, while going from 650 to 600 rebuilds into
            // the compact group.
            var isSmallSize = IsViewSmall();
            //1 调整显示顺序
            if (IsSmallSize != isSmallSize)
            {
                ResizeQueryPlugins(isSmallSize, IsCrdtLogined);
                // Updated after the rebuild, so the next call compares against the layout actually
                // shown.
                IsSmallSize = isSmallSize;
            }
        }

        protected override List<EntrustTypeInfo> InitEntrustTypes(char entrustBs)
        {
            // With Global.HasCreditRight, each side offers four types: buy in the order 0, 9, 6, 7
            // and sell in the order 0, 9, 7, 6. Otherwise only type '0' is offered. This checks
            // the right, not IsCrdtLogined, so credit types can be listed while no credit user is
            // logged in; ValidateEntrustAmountRelation rejects them at submit.
            if (entrustBs == '1')
            {
                if (Global.HasCreditRight)
                {
                    return new List<EntrustTypeInfo>
                    {
                        new EntrustTypeInfo { EntrustBS = '1', EntrustType = '0', Description = "买入(0)" },
                        new EntrustTypeInfo { EntrustBS = '1', EntrustType = '9', Description = "买入(9)" },
                        new EntrustTypeInfo { EntrustBS = '1', EntrustType = '6', Description = "买入(6)" },
                        new EntrustTypeInfo { EntrustBS = '1', EntrustType = '7', Description = "买入(7)" }
                    };
                }
                return new List<EntrustTypeInfo>
                {
                    new EntrustTypeInfo { EntrustBS = '1', EntrustType = '0', Description = "买入(0)" }
                };
            }
            if (Global.HasCreditRight)
            {
                return new List<EntrustTypeInfo>
                {
                    new EntrustTypeInfo { EntrustBS = '2', EntrustType = '0', Description = "卖出(0)" },
                    new EntrustTypeInfo { EntrustBS = '2', EntrustType = '9', Description = "卖出(9)" },
                    new EntrustTypeInfo { EntrustBS = '2', EntrustType = '7', Description = "卖出(7)" },
                    new EntrustTypeInfo { EntrustBS = '2', EntrustType = '6', Description = "卖出(6)" }
                };
            }
            return new List<EntrustTypeInfo>
            {
                new EntrustTypeInfo { EntrustBS = '2', EntrustType = '0', Description = "卖出(0)" }
            };
        }

        protected override async void OnEntrustTypeBuyChanged()
        {
            // The cash-group flag is cleared on every type change, so a flag chosen for one type
            // never carries over to another.
            IsCashGroupPropBuy = false;
            // For an invalid buy code, the method returns right after clearing the flag, leaving
            // quantity, amount and balance untouched.
            if (!IsValidCode('1'))
            {
                return;
            }

            //1 更新可买数量
            await UpdateEnableBuyAmount(StockCodeBuy, ExchangeTypeBuy,
                EntrustPriceBuy ?? DefaultEntrustPrice, EntrustPropBuy);

            //2 更新参考委托金额
            if (EntrustAmountTypeBuy == EntrustAmountType.FixedAmount)
            {
                // With a fixed amount, the balance is recomputed from that amount; otherwise the
                // amount is derived from the entered balance below.
                UpdateEntrustBalance('1');
            }
            else
            {
                var stepValue = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
                var rate = EntrustPriceBuy * stepValue;
                // rate is the price times the unit step, and the balance divided by rate is
                // truncated to int before Utility.Round with the buy interval and RoundType.Floor.
                // For example, a balance of 10000, a price of 10.5 and a step of 1 give a rate of
                // 10.5 and a quotient of 952. A null or zero price makes rate null or 0, so the
                // amount is set to 0 instead of dividing; a null balance also yields 0.
                EntrustAmountBuy = (rate ?? 0) == 0 ? 0 : Utility.Round((int) (EntrustBalanceBuy / rate ?? 0), EntrustAmountBuyInterval, RoundType.Floor);
            }
        }

        protected async override void OnEntrustTypeSellChanged()
        {

            IsCashGroupPropSell = false;
            //整体大宗状态下选择保密标志-偿还融券-无法添加保密标志
            if (EntrustTypeSell.EntrustBS == '2' && EntrustTypeSell.EntrustType == '7')
            {
                // If no option with key "b" exists, the current property is kept. Because Any is
                // checked first, First cannot throw.
                if (EntrustPropsSell.Any(e => e.Key == "b"))
                {
                    EntrustPropSell = EntrustPropsSell.First(e => e.Key == "b").Key;
                }
            }
            // Follows the same flow as the buy side, but passes InputConfirmResultSell instead of
            // a code and exchange pair.
            if (IsValidCode('2'))
            {
                //1 更新可卖数量
                await UpdateEnableSellAmount(InputConfirmResultSell, EntrustPriceSell ?? DefaultEntrustPrice, EntrustPropSell);

                //2 更新参考委托金额
                if (EntrustAmountTypeSell == EntrustAmountType.FixedAmount)
                {
                    UpdateEntrustBalance('2');
                }
                else
                {
                    var stepValue = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
                    var rate = EntrustPriceSell * stepValue;
                    // Uses the same balance-to-amount arithmetic as the buy side, with the sell
                    // price, stock type and interval.
                    EntrustAmountSell = (rate ?? 0) == 0 ? 0 : Utility.Round((int) (EntrustBalanceSell / rate ?? 0), EntrustAmountSellInterval, RoundType.Floor);
                }
            }
        }

        protected override async Task UpdateEnableBuyAmount(string stockCode, string exchangeType, double entrustPrice, string entrustProp)
        {
            // Cleared first so no stale quantity is shown while querying, when the code is
            // invalid, or when the query fails.
            EnableAmountBuy = null;
            if (IsValidCode('1'))
            {
                //重置可买数量
                if (EntrustTypeBuy.EntrustType == '0') //现货
                {
                    // Type '0' is queried only when the current EntrustPriceBuy property, not the
                    // entrustPrice argument, is positive. Other types use the credit path only
                    // when IsCrdtLogined; otherwise the value stays null.
                    if (EntrustPriceBuy > 0)
                    {
                        var reply = await EnableBuyQuery(exchangeType, stockCode, entrustPrice, entrustProp);
                        // After the await, the reply is kept only if it has no error and the buy
                        // code and exchange still equal the queried ones. This stops a user who
                        // switched stock during the query from seeing the old stock's quantity.
                        if (!reply.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                        {
                            EnableAmountBuy = reply.Response.EnableBuyAmount;
                        }
                    }
                }
                else if (IsCrdtLogined) //融资
                {
                    var reply = await EnableBuyCreditQuery(exchangeType, stockCode, entrustPrice, entrustProp, EntrustTypeBuy.EntrustBS, EntrustTypeBuy.EntrustType);
                    if (!reply.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                    {
                        EnableAmountBuy = reply.Response.EnableBuyAmount;
                    }
                }
            }
        }

        protected override async Task UpdateEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // Cleared first and re-checked against the current sell code after each await, as on
            // the buy side.
            EnableAmountSell = null;
            if (IsValidCode('2'))
            {
                //重置可卖数量
                if (EntrustTypeSell.EntrustType == '0')
                {
                    // For type '0', the sell limit comes from the company service for SecuUser,
                    // using the input-confirm result, price and property.
                    var maxSell = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
                    // There is no HasError check on this path: whatever GetEnableSellAmount
                    // returns is shown if the sell code and exchange still match.
                    if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                    {
                        EnableAmountSell = maxSell;
                    }
                }
                else if (IsCrdtLogined)
                {
                    // Other types reuse EnableBuyCreditQuery with the sell side's BS and type, and
                    // read EnableAmount instead of EnableBuyAmount.
                    var reply = await EnableBuyCreditQuery(inputConfirmResult.ExchangeType, inputConfirmResult.StockCode, entrustPrice, entrustProp, EntrustTypeSell.EntrustBS, EntrustTypeSell.EntrustType);
                    if (!reply.HasError && inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
                    {
                        EnableAmountSell = reply.Response.EnableAmount;
                    }
                }
            }
        }

        protected override async Task HandleEntrust(char entrustBS)
        {
            // The credit check runs before the base submission flow. When it fails, the base is
            // not called at all.
            if (ValidateEntrustAmountRelation(entrustBS))
            {
                await base.HandleEntrust(entrustBS);
            }
        }

        private void ResizeQueryPlugins(bool isSmallSize, bool isCrdtLogined)
        {
            // Clearing each group before adding keeps repeated calls from duplicating tabs.
            // Credit-only tabs are added only when isCrdtLogined.
            IQueryPlugin selected;
            if (isSmallSize)
            {
                // Current is read before Clear so the previous tab, or _weituo by default, can be
                // selected again after the refill.
                selected = SmallSizeQueryPlugins.Current == null ? _weituo : SmallSizeQueryPlugins.Current;
                SmallSizeQueryPlugins.Panels.Clear();
                SmallSizeQueryPlugins.Panels.Add(_weituo);
                SmallSizeQueryPlugins.Panels.Add(_chigu);
                SmallSizeQueryPlugins.Panels.Add(_chengjiao);
                SmallSizeQueryPlugins.Panels.Add(_chiguAll);
                SmallSizeQueryPlugins.Panels.Add(_chenjiaohuizong);
                if (isCrdtLogined)
                {
                    SmallSizeQueryPlugins.Panels.Add(_weituoAll);
                    SmallSizeQueryPlugins.Panels.Add(_spdt_history);
                    SmallSizeQueryPlugins.Panels.Add(_kexushouli);
                    SmallSizeQueryPlugins.Panels.Add(_kexuspdt);
                }
                // The compact branch refills only SmallSizeQueryPlugins and leaves the four
                // full-layout groups as they were.
                SmallSizeQueryPlugins.Select(selected);
                (SmallSizeQueryPlugins as IPlugin)?.UpdateGroup(204);
            }
            else
            {
                // In the full branch, only the position group keeps its current tab (default
                // _chigu).
                selected = PositionQueryPlugins.Current == null ? _chigu : PositionQueryPlugins.Current;
                PositionQueryPlugins.Panels.Clear();
                PositionQueryPlugins.Panels.Add(_chigu);
                PositionQueryPlugins.Panels.Add(_chiguAll);
                if (isCrdtLogined)
                {
                    PositionQueryPlugins.Panels.Add(_spdt_history);
                    PositionQueryPlugins.Panels.Add(_kexuspdt);
                }

                PositionQueryPlugins.Select(selected);
                (PositionQueryPlugins as IPlugin)?.UpdateGroup(204);

                EntrustQueryPlugins.Panels.Clear();
                EntrustQueryPlugins.Panels.Add(_weituo);
                if (isCrdtLogined)
                {
                    EntrustQueryPlugins.Panels.Add(_weituoAll);
                }
                // The entrust, deal and summary groups are always reset to their first tab,
                // whatever was selected before.
                EntrustQueryPlugins.Select(_weituo);
                (EntrustQueryPlugins as IPlugin)?.UpdateGroup(204);

                DealQueryPlugins.Panels.Clear();
                DealQueryPlugins.Panels.Add(_chengjiao);
                if (isCrdtLogined)
                {
                    DealQueryPlugins.Panels.Add(_kexushouli);
                }
                DealQueryPlugins.Select(_chengjiao);
                (DealQueryPlugins as IPlugin)?.UpdateGroup(204);

                DealSummaryQueryPlugins.Panels.Clear();
                DealSummaryQueryPlugins.Panels.Add(_chenjiaohuizong);
                DealSummaryQueryPlugins.Select(_chenjiaohuizong);
                (DealSummaryQueryPlugins as IPlugin)?.UpdateGroup(204);
            }
        }

        private void InitQueryPlugins(bool isCrdtLogined)
        {
            // Each plugin gets a title, has its own refresh hidden and copies TradeMenuId. The
            // casts assume every resolved plugin implements IQueryPlugin.
            _chigu=IoC.Get<IPlugin>(Constant.TOOL_CHIGU) as IQueryPlugin;
            _chigu.Title = "持股";
            _chigu.ShowRefresh = false;
            _chigu.TradeMenuId = TradeMenuId;
            // _chigu, _weituo, _chengjiao and _chenjiaohuizong get a Filter that drops rows whose
            // ExchangeType is "H" or "I". The other five plugins get no Filter here.
            _chigu.Filter = o => (o as PositionQryResponse).ExchangeType != "H" && (o as PositionQryResponse).ExchangeType != "I";

            _chiguAll = IoC.Get<IPlugin>(Constant.TOOL_CHIGU_ALL) as IQueryPlugin;
            _chiguAll.Title = "全部持股";
            _chiguAll.ShowRefresh = false;
            _chiguAll.TradeMenuId = TradeMenuId;

            _weituo=IoC.Get<IPlugin>(Constant.TOOL_WEITUO) as IQueryPlugin;
            _weituo.Title = "未成交";
            _weituo.ShowRefresh = false;
            _weituo.TradeMenuId = TradeMenuId;
            _weituo.Filter = o => (o as EntrustQryResponse).ExchangeType != "H" && (o as EntrustQryResponse).ExchangeType != "I";

            _weituoAll = IoC.Get<IPlugin>(Constant.TOOL_WEITUO_ALL) as IQueryPlugin;
            _weituoAll.Title = "全部委托";
            _weituoAll.ShowRefresh = false;
            _weituoAll.TradeMenuId = TradeMenuId;

            _chengjiao=IoC.Get<IPlugin>(Constant.TOOL_CJ) as IQueryPlugin;
            _chengjiao.Title = "成交";
            _chengjiao.ShowRefresh = false;
            _chengjiao.TradeMenuId = TradeMenuId;
            _chengjiao.Filter = o => (o as DealQryResponse).ExchangeType != "H" && (o as DealQryResponse).ExchangeType != "I";

            _kexushouli = IoC.Get<IPlugin>(Constant.TOOL_KXSL) as IQueryPlugin;
            _kexushouli.Title = "可申赎ETF";
            _kexushouli.ShowRefresh = false;
            _kexushouli.TradeMenuId = TradeMenuId;

            _chenjiaohuizong=IoC.Get<IPlugin>(Constant.TOOL_CJHZ) as IQueryPlugin;
            _chenjiaohuizong.Title = "成交汇总";
            _chenjiaohuizong.ShowRefresh = false;
            _chenjiaohuizong.TradeMenuId = TradeMenuId;
            _chenjiaohuizong.Filter = o => (o as DealQryResponse).ExchangeType != "H" && (o as DealQryResponse).ExchangeType != "I";

            _kexuspdt=IoC.Get<IPlugin>(Constant.TOOL_KXSPDT) as IQueryPlugin;
            _kexuspdt.Title = "可现券还券";
            _kexuspdt.ShowRefresh = false;
            _kexuspdt.TradeMenuId = TradeMenuId;

            _spdt_history=IoC.Get<IPlugin>(Constant.TOOL_SPDT_HISTORY) as IQueryPlugin;
            _spdt_history.Title = "历史融券";
            _spdt_history.ShowRefresh = false;
            _spdt_history.TradeMenuId = TradeMenuId;

            EntrustQueryPlugins = IoC.Get<IPlugin>(Constant.TOOL_TABCONTAINER) as IQueryGroupPanel;
            PositionQueryPlugins = IoC.Get<IPlugin>(Constant.TOOL_TABCONTAINER) as IQueryGroupPanel;
            DealQueryPlugins = IoC.Get<IPlugin>(Constant.TOOL_TABCONTAINER) as IQueryGroupPanel;
            DealSummaryQueryPlugins = IoC.Get<IPlugin>(Constant.TOOL_TABCONTAINER) as IQueryGroupPanel;
            SmallSizeQueryPlugins = IoC.Get<IPlugin>(Constant.TOOL_TABCONTAINER) as IQueryGroupPanel;

            // This initial full layout repeats the full branch of ResizeQueryPlugins, so any
            // change to a tab set must be made in both places.
            PositionQueryPlugins.Panels.Add(_chigu);
            PositionQueryPlugins.Panels.Add(_chiguAll);
            if (isCrdtLogined)
            {
                PositionQueryPlugins.Panels.Add(_spdt_history);
                PositionQueryPlugins.Panels.Add(_kexuspdt);
            }
            PositionQueryPlugins.Select(_chigu);
            (PositionQueryPlugins as IPlugin)?.UpdateGroup(204);

            EntrustQueryPlugins.Panels.Add(_weituo);
            if (isCrdtLogined)
            {
                EntrustQueryPlugins.Panels.Add(_weituoAll);
            }
            EntrustQueryPlugins.Select(_weituo);
            (EntrustQueryPlugins as IPlugin)?.UpdateGroup(204);

            DealQueryPlugins.Panels.Add(_chengjiao);
            if (isCrdtLogined)
            {
                DealQueryPlugins.Panels.Add(_kexushouli);
            }
            DealQueryPlugins.Select(_chengjiao);
            (DealQueryPlugins as IPlugin)?.UpdateGroup(204);

            DealSummaryQueryPlugins.Panels.Add(_chenjiaohuizong);
            DealSummaryQueryPlugins.Select(_chenjiaohuizong);
            (DealSummaryQueryPlugins as IPlugin)?.UpdateGroup(204);
        }

        private void Handle(MarginEntrustUpdateMessage obj)
        {
            // Converts the pushed margin update to the ordinary EntrustQryResponse shape and
            // appends it to the base entrustReturns list, so margin and ordinary returns share one
            // list.
            var entrustReturn = UpdateEntrustUpdateMessage(obj.EntrustInfo);
            entrustReturns.Add(entrustReturn);
        }

        private void Handle(UserLoginMessage msg)
        {
            // Only credit logins are handled. The flag is set on the background thread, but the
            // tab rebuild is sent to the UI thread.
            if (msg.UserType == UserType.Credit)
            {
                IsCrdtLogined = true;
                Execute.OnUIThread(AfterEq);
            }
        }

        private void AfterEq()
        {
            // Rebuilds for the current size with credit tabs forced on. Unlike OnResize, it runs
            // even when the size class is unchanged, because the tab set itself changes;
            // IsSmallSize is left as is.
            var isSmallSize = IsViewSmall();
            ResizeQueryPlugins(isSmallSize, true);
        }

        #region 私有变量及方法
        private bool IsViewSmall()
        {
            // Measures the hosting CWindow rather than the view itself. A height of exactly 600
            // counts as small.
            return VisualHelper.FindVisualParent<CWindow>(View).ActualHeight <= 600;
        }

        /// <summary>
        /// 校验委托合法性
        /// </summary>
        private bool ValidateEntrustAmountRelation(char entrustBS)
        {
            // Any entrust type other than '0' needs a logged-in credit user. Without one, the
            // method shows an error, moves focus back to that side's entrust button and returns
            // false.
            if ((entrustBS == '1' ? EntrustTypeBuy : EntrustTypeSell).EntrustType != '0' && !IsCrdtLogined)
            {
                MessageBox.Error("没有信用权限，不能进行信用交易。", "提示");
                FocusedElement = entrustBS == '1' ? FocusedElement.BtnEntrustBuy : FocusedElement.BtnEntrustSell;
                return false;
            }

            return true;
        }

        private EntrustQryResponse UpdateEntrustUpdateMessage(MarginEntrustQryResponse item)
        {
            // Copies the listed properties one by one. Any EntrustQryResponse property not listed
            // here keeps its default value on the result.
            return new EntrustQryResponse
            {
                RequestId = item.RequestId,
                ExchangeType = item.ExchangeType,
                FundAccount = item.FundAccount,
                StockAccount = item.StockAccount,
                StockCode = item.StockCode,
                EntrustBS = item.EntrustBS,
                BusinessPrice = item.BusinessPrice,
                BusinessAmount = item.BusinessAmount,
                EntrustNo = item.EntrustNo,
                StockName = item.StockName,
                ReportNo = item.ReportNo,
                EntrustProp = item.EntrustProp,
                OrderId = item.OrderId,
                OrigOrderId = item.OrigOrderId,
                BatchNo = item.BatchNo,
                CancelInfo = item.CancelInfo,
                EntrustAmount = item.EntrustAmount,
                EntrustDate = item.EntrustDate,
                EntrustPrice = item.EntrustPrice,
                EntrustStatus = item.EntrustStatus,
                EntrustTime = item.EntrustTime,
                EntrustType = item.EntrustType,
                InitDate = item.InitDate,
                ReportTime = item.ReportTime,
                WithdrawAmount = item.WithdrawAmount,
                BusinessBalance = item.BusinessBalance,
                StockType = item.StockType,
                ClientName = item.ClientName,
                CancelFlag = item.CancelFlag,
                AccountCode = item.AccountCode,
                AssetNo = item.AssetNo
            };
        }

        protected override void HandleAmountRelationOnReply()
        {
            // Runs after a reply, locating the last order through LastestEntrustNo and
            // LastestEntrustType. An empty number ends the method early.
            if (string.IsNullOrEmpty(LastestEntrustNo))
                return;
            if (LastestEntrustType != '0')
            {
                MarginEntrustQryResponse marginEntrustQryResponse;
                // Credit types are looked up in CreUser's entrust dictionary and must also match
                // the stored type. Type '0' is looked up in SecuUser's dictionary with no type
                // check. Either way, only orders with a positive BusinessAmount count.
                if (CreUser.TradeData.EntrustDictionary.TryGetValue(LastestEntrustNo, out marginEntrustQryResponse) &&
                    marginEntrustQryResponse.EntrustType == LastestEntrustType && marginEntrustQryResponse.BusinessAmount > 0)
                {
                    // A filled buy on the sell side's stock sets the sell amount to the filled
                    // quantity, and a filled sell on the buy side's stock sets the buy amount. For
                    // example, if a buy of code X fills 300 while IsSellRelation is on and
                    // StockCodeSell is X, EntrustAmountSell becomes 300.
                    if (IsSellRelation && marginEntrustQryResponse.StockCode == StockCodeSell &&
                        marginEntrustQryResponse.EntrustBS == '1')
                    {
                        EntrustAmountSell = marginEntrustQryResponse.BusinessAmount;
                    }

                    if (IsBuyRelation && marginEntrustQryResponse.StockCode == StockCodeBuy &&
                        marginEntrustQryResponse.EntrustBS == '2')
                    {
                        EntrustAmountBuy = marginEntrustQryResponse.BusinessAmount;
                    }
                }
            }
            else
            {
                EntrustQryResponse entrustQryResponse;
                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(LastestEntrustNo, out entrustQryResponse) &&
                    entrustQryResponse.BusinessAmount > 0)
                {
                    if (IsSellRelation && entrustQryResponse.StockCode == StockCodeSell && entrustQryResponse.EntrustBS == '1')
                    {
                        EntrustAmountSell = entrustQryResponse.BusinessAmount;
                    }

                    if (IsBuyRelation && entrustQryResponse.StockCode == StockCodeBuy && entrustQryResponse.EntrustBS == '2')
                    {
                        EntrustAmountBuy = entrustQryResponse.BusinessAmount;
                    }
                }
            }
        }

        protected override void HandleAmountRelationOnReturn(EntrustQryResponse entrustReturn)
        {
            // The same fill rule applies to pushed returns, matched directly on entrust number and
            // type instead of through a dictionary lookup.
            if (string.IsNullOrEmpty(LastestEntrustNo))
                return;
            // The return must carry the last entrust number and type and a positive filled amount
            // before either side's amount is copied.
            if (LastestEntrustNo == entrustReturn.EntrustNo && LastestEntrustType == entrustReturn.EntrustType &&
                entrustReturn.BusinessAmount > 0)
            {
                if (IsSellRelation && entrustReturn.StockCode == StockCodeSell && entrustReturn.EntrustBS == '1')
                {
                    EntrustAmountSell = entrustReturn.BusinessAmount;
                }

                if (IsBuyRelation && entrustReturn.StockCode == StockCodeBuy && entrustReturn.EntrustBS == '2')
                {
                    EntrustAmountBuy = entrustReturn.BusinessAmount;
                }
            }
        }


        protected override async Task<Reply> Entrust(char entrustBS)
        {
            // Every value is taken from the side chosen by entrustBS, and a null amount becomes 0.
            var splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            var stockCode = entrustBS == '1' ? this.StockCodeBuy : this.StockCodeSell;
            var stockType = entrustBS == '1' ? this.StockTypeBuy : this.StockTypeSell;
            var exchangeType = entrustBS == '1' ? this.ExchangeTypeBuy : this.ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? this.EntrustPropBuy : this.EntrustPropSell;
            var entrustAmount = entrustBS == '1' ? this.EntrustAmountBuy ?? 0 : this.EntrustAmountSell ?? 0;
            var entrustType = entrustBS == '1' ? EntrustTypeBuy : EntrustTypeSell;
            var isCashGroupProp = entrustBS == '1' ? this.IsCashGroupPropBuy : this.IsCashGroupPropSell;

            // 普通交易
            if (splitType == SplitTypeEnum.NoSplit && !isAutoSplit)
            {
                if (entrustType.EntrustType == '0')
                {
                    var entrust = new EntrustRequest(SecuUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        EntrustPrice = GetEntrustPrice(entrustBS),
                        EntrustAmount = entrustAmount,
                        EntrustBs = entrustBS,
                        EntrustProp = entrustProp,
                        PtEntrustSrc = TradeMenuId
                    };
                    return await SecuUser.Api.Entrust(entrust);
                }
                else
                {
                    // Margin requests map the confirm-and-report setting to '1' or '0' and the
                    // side's cash-group flag to '2' or '1'.
                    var entrust = new MarginEntrustRequest(CreUser)
                    {
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = GetEntrustPrice(entrustBS),
                        EntrustAmount = entrustAmount,
                        EntrustBs = entrustBS,
                        EntrustType = entrustType.EntrustType,
                        EntrustProp = entrustProp,
                        RegisteSureFlag = SettingService.Read<bool>(Constant.CONFIRM_AND_REPORT) ? '1' : '0',//委托同时确认上报
                        CashGroupProp = isCashGroupProp ? '2' : '1',
                        PtEntrustSrc = TradeMenuId
                    };
                    return await CreUser.Api.MarginEntrust(entrust);
                }
            }

            // 自动拆单
            else
            {
                // 根据拆分类型获取拆分数量
                var splitParam = new SplitParameter
                {
                    SplitType = splitType,
                    SplitMode = SplitModeEnum.不拆分,
                    StockType = stockType,
                    ExchangeType = exchangeType,
                    EntrustProp = entrustProp,
                    EntrustAmount = entrustAmount,
                    IsSplitCountLimt = true,
                    NodeType = CurrentUser.NodeType
                };
                if (TradeHelper.IsBalanceSplit(splitType))
                {
                    splitParam.EntrustBalance = entrustBS == '1' ? EntrustBalanceBuy ?? 0 : EntrustBalanceSell ?? 0;
                    var entrustPrice = this.GetEntrustPrice(entrustBS);
                    splitParam.SplitPrice = TradeHelper.GetSplitPrice(stockCode, exchangeType, entrustPrice, entrustProp,
                        entrustBS);
                }

                var amounts = TradeHelper.GetSplitAmountList(splitParam);

                //拆单数量大于系统设置的最大拆单限制
                var maximum = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
                // The count is checked against SPLIT_TOP_LIMIT before anything is sent, so an
                // over-limit split returns an error Reply and no child order goes out. For
                // example, a limit of 5 with 6 amounts cancels the whole order.
                if (amounts.Count > maximum)
                {
                    var reply = new Reply();
                    reply.SetError("拆单次数大于系统限定次数，已取消");
                    return reply;
                }

                if (entrustType.EntrustType == '0')
                {
                    // Each child amount becomes one request with the same code, price and
                    // property. GetEntrustPrice is called once per child as ToList enumerates.
                    var entrusts = amounts.Select(a => new EntrustRequest(SecuUser)
                    {
                        ExchangeType = exchangeType,
                        StockCode = stockCode,
                        EntrustPrice = GetEntrustPrice(entrustBS),
                        EntrustAmount = a,
                        EntrustBs = entrustBS,
                        EntrustProp = entrustProp,
                        PtEntrustSrc = TradeMenuId
                    }).ToList();
                    return await SecuUser.BatchEntrust(entrusts);
                }
                else
                {
                    // Credit children carry the same type, confirm-and-report and cash-group
                    // values as the single margin request, and go out as one batch through
                    // CreUser.BatchEntrust.
                    var entrusts = amounts.Select(a => new MarginEntrustRequest(CreUser)
                    {
                        StockCode = stockCode,
                        ExchangeType = exchangeType,
                        EntrustPrice = GetEntrustPrice(entrustBS),
                        EntrustAmount = a,
                        EntrustBs = entrustBS,
                        EntrustType = entrustType.EntrustType,
                        EntrustProp = entrustProp,
                        RegisteSureFlag = SettingService.Read<bool>(Constant.CONFIRM_AND_REPORT) ? '1' : '0',//委托同时确认上报
                        CashGroupProp = isCashGroupProp ? '2' : '1',
                        PtEntrustSrc = TradeMenuId
                    }).ToList();
                    return await CreUser.BatchEntrust(entrusts);
                }
            }
        }

        /// <summary>
        /// 调用接口重新获取融资融券可买数量
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> EnableBuyCreditQuery(string exchangeType, string stockCode, double price,
            string entrustProp, char entrustBs, char entrustType)
        {
            // Serves both buy and sell: the request carries the caller's BS and type, the credit
            // user's AssetProp and a fixed CashGroupProp of '1'. The UI cash-group flags are not
            // passed into this query.
            var req = new SecuMaxBuyQryRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustBs = entrustBs,
                EntrustProp = entrustProp,
                EntrustType = entrustType,
                AssetProp = CreUser.AssetProp,
                CashGroupProp = '1'
            };

            return await CreUser.Api.QuerySecuMaxBuy(req);
        }
        #endregion
    }
}
