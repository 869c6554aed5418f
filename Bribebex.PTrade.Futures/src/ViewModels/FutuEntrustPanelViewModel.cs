/*
 * Drives a futures order-entry panel: picking a contract fills in its details, entrust price and
 * default amount, subscribes to its quotes, and works out how many lots can be opened or closed.
 * Quote snapshots from the adapter's OnPublished event keep Snapshot, FutureQuote and, when a
 * handicap is chosen, the entrust price up to date. Balance and hold messages refresh the openable
 * and closable amounts. Placing an order turns the chosen open/close code and buy/sell code into a
 * FutuEntrustRequest; for contracts matched by HasTodayDrop it may split the order into a today
 * part and a remainder. Several trade codes differ by FutuUser.Api.ApiType and are mapped with
 * FutuDictionaryHelper.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Futures.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// NonShared creation gives each panel that imports this export its own instance, so each has
    /// its own selected contract, subscription and input state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("FutuEntrustPanelViewModel", typeof(IPlugin))]
    public class FutuEntrustPanelViewModel : FutuEntrustPanel
    {
        /// <summary>
        /// Contract details for the selected QuoteCode, set only by FillBaseInfo; price limits,
        /// margin ratios, multiplier, exchange and code in requests all come from it, so it must be
        /// filled before those steps run.
        /// </summary>
        private FutuQryContractCodeResponse selectcontractCode;
        /// <summary>
        /// Last contract subscribed through the quote adapter; Subscribe uses it to unsubscribe
        /// that contract before subscribing the next one, and ClearInput leaves it set.
        /// </summary>
        private QuoteCode oldQuoteCode;

        #region 属性

        /// <summary>
        /// Builds a new list on every read, so a view bound to it gets a fresh list each time the
        /// property is read.
        /// </summary>
        public List<Handicap> Handicaps
        {
            get
            {
                return new List<Handicap> { Handicap.None, Handicap.UpPrice, Handicap.Buy5, Handicap.Buy1, Handicap.Sell1, Handicap.Sell5 };
            }
        }

        /// <summary>
        /// 投机套保标志
        /// </summary>
        public char HedgeFlag
        {
            // Saved to the "TG_FutuHedgeFlag" setting on each change; for CTPSimNow and CTPLive
            // the value held here is in CTP form and is mapped with CTP2HS when requests are built
            // and holds are matched.
            get => GetValue(() => HedgeFlag);
            set => SetValue(() => HedgeFlag, value, () => SettingService.Save("TG_FutuHedgeFlag", value));
        }
        /// <summary>
        /// 盘口
        /// </summary>
        public Handicap Handicap
        {
            get => GetValue(() => Handicap);
            // Setting it saves the value and may reprice the order, see OnHandicapChanged.
            set => SetValue(() => Handicap, value, OnHandicapChanged);
        }

        /// <summary>
        /// Open/close code taken from the first character of the FutuEntrustCommand parameter; only
        /// '1' makes OnEntrust take the split path for contracts matched by HasTodayDrop.
        /// </summary>
        private char direction;
        /// <summary>
        /// 偏移量
        /// </summary>
        public int PriceOffset
        {
            get => GetValue(() => PriceOffset);
            // Setting it saves the value and may reprice the order, see OnPriceOffsetChanged.
            set => SetValue(() => PriceOffset, value, OnPriceOffsetChanged);
        }
        /// <summary>
        /// 优先今仓
        /// </summary>
        public bool TodayPositionFirst
        {
            get => GetValue(() => TodayPositionFirst);
            // Besides being saved, this decides in ReturnEnsureTodayEntrustInfo and DoEntrustToday
            // which of the two split parts is sent first.
            set => SetValue(() => TodayPositionFirst, value, () => SettingService.Save("Future_TodayPositionFirst", value));
        }

        /// <summary>
        /// 可开买
        /// </summary>
        public int EnableBuyOpenAmount
        {
            get => GetValue(() => EnableBuyOpenAmount);
            // Filled by UpdateEnableAmount from EnableBalance, entrust price, multiplier and
            // LongMarginRatio.
            set => SetValue(() => EnableBuyOpenAmount, value);
        }
        /// <summary>
        /// 可开卖
        /// </summary>
        public int EnableSellOpenAmount
        {
            get => GetValue(() => EnableSellOpenAmount);
            // Filled by UpdateEnableAmount using ShortMarginRatio.
            set => SetValue(() => EnableSellOpenAmount, value);
        }
        /// <summary>
        /// 可平买
        /// </summary>
        public int EnableBuyCloseAmount
        {
            get => GetValue(() => EnableBuyCloseAmount);
            // Filled by UpdateClosePosition from the short hold of the selected contract, clamped
            // at 0.
            set => SetValue(() => EnableBuyCloseAmount, value);
        }
        /// <summary>
        /// 可平卖
        /// </summary>
        public int EnableSellCloseAmount
        {
            get => GetValue(() => EnableSellCloseAmount);
            // Filled by UpdateClosePosition from the long hold of the selected contract, clamped
            // at 0.
            set => SetValue(() => EnableSellCloseAmount, value);
        }
        /// <summary>
        /// 可用余额（实际可用资金）
        /// </summary>
        public double EnableBalance
        {
            get => GetValue(() => EnableBalance);
            // Taken from the company service in InitialCapital; it is the balance divided up in
            // UpdateEnableAmount.
            set => SetValue(() => EnableBalance, value);
        }
        /// <summary>
        /// 静态权益（静态金额）
        /// </summary>
        public double TotalBalance
        {
            get => GetValue(() => TotalBalance);
            // Set only when FutuUser has at least one balance record; otherwise it keeps its last
            // value.
            set => SetValue(() => TotalBalance, value);
        }
        /// <summary>
        /// 最小变动价位
        /// </summary>
        public double PriceTick
        {
            get => GetValue(() => PriceTick);
            // Starts at 1 in InitialSetting and is then taken from the contract in FillBaseInfo;
            // passed to the handicap price calculation with PriceOffset.
            set => SetValue(() => PriceTick, value);
        }
        /// <summary>
        /// 涨停价格
        /// </summary>
        public double UpPrice
        {
            get => GetValue(() => UpPrice);
            // Taken from the snapshot in FillEntrustPrice, or 99999 when there is no snapshot;
            // UpdateEnableAmount skips prices above it.
            set => SetValue(() => UpPrice, value);
        }
        /// <summary>
        /// 跌停价格
        /// </summary>
        public double DownPrice
        {
            get => GetValue(() => DownPrice);
            // Taken from the snapshot in FillEntrustPrice, or 0 when there is no snapshot;
            // UpdateEnableAmount skips prices below it.
            set => SetValue(() => DownPrice, value);
        }
        #region 行情面板数据
        /// <summary>
        /// 行情快照
        /// </summary>
        public QuoteSnapshot Snapshot
        {
            // Set in FillEntrustPrice and by UpdateSnapshot only for updates whose ProdCode
            // matches QuoteCode; FillFutureQuote reads it.
            get => GetValue(() => Snapshot);
            set => SetValue(() => Snapshot, value);
        }
        /// <summary>
        /// 行情面板数据
        /// </summary>
        public FutureQuote FutureQuote
        {
            get => GetValue(() => FutureQuote);
            // Built or updated in place by FillFutureQuote from Snapshot.
            set => SetValue(() => FutureQuote, value);
        }
        /// <summary>
        /// 是否处于判断是否为多仓
        /// </summary>
        protected Func<FutuQryHoldResponse, bool> IsLongPosition => hold =>
        {
            // The EntrustBS code that marks a long hold depends on the API type: '2' for
            // ApiType.CTP, '1' for any other type. Each read of the property makes a new delegate,
            // and the API type is checked when the delegate is called.
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                return hold.EntrustBS == '2';
            }
            return hold.EntrustBS == '1';
        };
        /// <summary>
        /// 是否处于判断是否为空仓
        /// </summary>
        protected Func<FutuQryHoldResponse, bool> IsShortPosition => hold =>
        {
            // Same split as IsLongPosition: '3' marks a short hold for ApiType.CTP, '2' for other
            // types.
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                return hold.EntrustBS == '3';
            }
            return hold.EntrustBS == '2';
        };
        /// <summary>
        /// 拥有今仓合约代码
        /// </summary>
        protected Func<FutuQryContractCodeResponse, bool> HasTodayDrop => code =>
        {
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                // Exchanges are matched by name under ApiType.CTP and by code under other types; a
                // match sends '1' orders through the splitting path in OnEntrust.
                return code.ExchangeType == "SHFE" || code.ExchangeType == "INE"; //上期所及能源交易所
            }
            return code.ExchangeType == "4" || code.ExchangeType == "5"; //估计上级所及能源交易所	
        };
        /// <summary>
        /// 今天买入的冻结订单
        /// </summary>
        protected Func<FutuQryEntrustResponse, bool> IsTodayBuyFrozen => entrust =>
        {
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                // True for an unfinished order of the selected kind in one of six listed statuses;
                // ReturnEnsureTodayEntrustInfo sums the unfilled part of these orders and deducts
                // it from the today hold.
                return entrust.FuturesDirection == '3' && entrust.EntrustBS == '0'
                    && new char[] { MySignText.EntrustStatus_Init, MySignText.EntrustStatus_Repeated, MySignText.EntrustStatus_Accepted, MySignText.EntrustStatus_Part, MySignText.EntrustStatus_Cnceling, MySignText.EntrustStatus_Cncel_Part }.Contains(entrust.EntrustStatus);
            }
            // Non-CTP form of the same test, with different direction and EntrustBS codes and the
            // same status list.
            return entrust.FuturesDirection == '4' && entrust.EntrustBS == '1' && new char[] { MySignText.EntrustStatus_Init, MySignText.EntrustStatus_Repeated,
                MySignText.EntrustStatus_Accepted, MySignText.EntrustStatus_Part, MySignText.EntrustStatus_Cnceling, MySignText.EntrustStatus_Cncel_Part }.Contains(entrust.EntrustStatus);
        };
        /// <summary>
        /// 今天卖出的冻结订单
        /// </summary>
        protected Func<FutuQryEntrustResponse, bool> IsTodaySellFrozen => entrust =>
        {
            if (FutuUser.Api.ApiType == ApiType.CTP)
            {
                // Sell-side match for the same six statuses; only the EntrustBS code differs from
                // IsTodayBuyFrozen under each API type.
                return entrust.FuturesDirection == '3' && entrust.EntrustBS == '1'
                    && new char[] { MySignText.EntrustStatus_Init, MySignText.EntrustStatus_Repeated, MySignText.EntrustStatus_Accepted, MySignText.EntrustStatus_Part, MySignText.EntrustStatus_Cnceling, MySignText.EntrustStatus_Cncel_Part }.Contains(entrust.EntrustStatus);
            }
            // Non-CTP sell-side codes, again with the same status list.
            return entrust.FuturesDirection == '4' && entrust.EntrustBS == '2' && new char[] { MySignText.EntrustStatus_Init, MySignText.EntrustStatus_Repeated,
                MySignText.EntrustStatus_Accepted, MySignText.EntrustStatus_Part, MySignText.EntrustStatus_Cnceling, MySignText.EntrustStatus_Cncel_Part }.Contains(entrust.EntrustStatus);
        };
        /// <summary>
        /// 是否与订单投保标志相同
        /// </summary>
        protected Func<FutuQryHoldResponse, bool> IsHedgeType => hold =>
        {
            // Unlike the other predicates this checks CTPSimNow and CTPLive, where HedgeFlag is
            // kept in CTP form, so it is mapped with CTP2HS before comparing with the hold's
            // HedgeType.
            if (FutuUser.Api.ApiType == ApiType.CTPSimNow || FutuUser.Api.ApiType == ApiType.CTPLive)
            {
                // Looks up the "TG_HedgeFlag_CTP" mapping to turn the panel's flag into the code
                // stored on holds.
                return hold.HedgeType == FutuDictionaryHelper.CTP2HS<char>("TG_HedgeFlag_CTP", HedgeFlag);
            }
            return hold.HedgeType == HedgeFlag;
        };

        /// <summary>
        /// Keys of exchange-type config items whose Type attribute is "外盘", filled by
        /// GetOutsideFutures.
        /// </summary>
        public List<string> OutsideFutures { get => GetValue(() => OutsideFutures); set => SetValue(() => OutsideFutures, value); }

        #endregion
        #endregion

        #region 重写父类方法
        /// <summary>
        /// 错误股票代码
        /// </summary>
        protected override string ERROR_STOCK_CODE => "输入的代码格式不正确!";
    
        /// <summary>
        /// 初始化默认属性值
        /// </summary>
        protected override void InitialValues()
        {
            //获取外盘外汇
            GetOutsideFutures();
            // Restores saved handicap, offset, hedge and today-first settings and attaches the
            // snapshot handler. The handicap and offset setters save the values again, and they
            // only reprice once a QuoteCode is set.
            InitialSetting();
            // Loads the balances used by UpdateEnableAmount.
            InitialCapital();
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterMessages()
        {
            // Keeps the base class subscriptions before adding the futures ones.
            base.RegisterMessages();
            // Balance updates are filtered to this panel's fund account; each one reloads the
            // balances and then recomputes the openable amounts from them, so the order of these
            // two calls matters.
            EventAggregator.GetEvent<PubSubEvent<BalanceUpdateMessage>>().Subscribe(x =>
            {
                InitialCapital();
                UpdateEnableAmount();
            }, x => x.FundAccount == FutuUser.FundAccount);
            // Hold updates are not filtered by account; each one recomputes the closable amounts
            // for the selected contract.
            EventAggregator.GetEvent<PubSubEvent<HoldUpdateMessage>>().Subscribe(x => UpdateClosePosition());
            EventAggregator.GetEvent<PubSubEvent<FutuPositionDoubleClickMessage>>().Subscribe(async msg =>
            {
                // Double-clicking a position copies its hedge flag, mapped to CTP form for
                // CTPSimNow and CTPLive, then selects its contract the same way a manual pick
                // does.
                HedgeFlag = (FutuUser.Api.ApiType == ApiType.CTPSimNow || FutuUser.Api.ApiType == ApiType.CTPLive) ? FutuDictionaryHelper.HS2CTP<char>("TG_HedgeFlag_CTP", msg.HedgeFlag) : msg.HedgeFlag;
                QuoteCode = msg.ContractCode;
                // StockCode must equal QuoteCode.ProdCode or IsValidCode fails and
                // OnStockCodeChanged clears the selection.
                StockCode = QuoteCode.ProdCode;
                await OnQuoteCodeSelected();
            });
        }
        /// <summary>
        /// 合约选择
        /// </summary>
        protected override async Task OnQuoteCodeSelected()
        {
            try
            {
                // Runs first because selectcontractCode, which it sets, is read by
                // FillFutureQuote, UpdateEnableAmount and request building. It throws when the
                // contract is unknown, which skips all later steps.
                FillBaseInfo();         //补全合约信息
                // Sets DownPrice and UpPrice before UpdateEnableAmount runs, because that method
                // checks the price against them.
                FillEntrustPrice();     //确定委托价格
                FillEntrustAmount();    //确定委托数量
                Subscribe();            //向行情适配器订阅行情
                UpdateEnableAmount();   //更新可委托数量
                UpdateClosePosition();  //更新可平仓位
                await Task.Delay(1);
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including an unknown contract, is shown as
                // an error box instead of being passed on.
                MessageBox.Error(ex.Message);
            }
        }
        /// <summary>
        /// 输入股票代码
        /// </summary>
        protected override void OnStockCodeChanged()
        {
            // Typing any code that differs from the selected contract drops the selection and its
            // quote data, so an order can only be placed for a contract picked through selection.
            if (QuoteCode == null || StockCode != QuoteCode.ProdCode)
            {
                ClearInput();
            }
        }
        /// <summary>
        /// 输入委托价格
        /// </summary>
        protected override void OnEntrustPriceChanged()
        {
            // The openable amounts depend on the price, so each price edit recomputes them.
            UpdateEnableAmount();
        }
        /// <summary>
        /// 点击委托按钮
        /// </summary>
        protected override async Task OnEntrust()
        {
            if (!CheckInput())
                return;
            // IsWaiting is set just before the request is sent, so a second click while a request
            // is pending does nothing.
            if (!IsWaiting)
            {
                try
                {
                    Reply reply = new Reply();
                    // Only the order with open/close code '1' on a contract matched by
                    // HasTodayDrop may be split. ReturnEnsureTodayEntrustInfo returns the first
                    // part's amount and code as an object array.
                    if (direction == '1' && HasTodayDrop(selectcontractCode))
                    {
                        object[] afterchange = ReturnEnsureTodayEntrustInfo(EntrustBS, direction);
                        int entrustamount = int.Parse(afterchange[0].ToString());
                        char futuresdirection = Convert.ToChar(afterchange[1]);
                        FutuEntrustRequest request = ReturnFutuEntrustRequest(EntrustBS, futuresdirection, entrustamount);
                        // Cancelling the confirmation returns before IsWaiting is set; the finally
                        // block still clears it.
                        if (NeedConfirmEntrust && !ConfirmEntrust())
                        {
                            return;
                        }
                        IsWaiting = true;
                        // DoEntrustToday sends the first part and, if EntrustAmount is larger than
                        // that part, sends the remainder as a second order.
                        reply = await DoEntrustToday(request);
                    }
                    else
                    {
                        // EntrustAmount is cast to int, so CheckInput is relied on to have ensured
                        // it is set.
                        FutuEntrustRequest request = ReturnFutuEntrustRequest(EntrustBS, direction, (int)EntrustAmount);
                        if (NeedConfirmEntrust && !ConfirmEntrust())
                        {
                            return;
                        }
                        IsWaiting = true;
                        reply = await FutuUser.Api.Entrust(request);
                    }
                    // Reply shows an error if the send failed. On the split path that can be the
                    // first send, or the second send with its message rewritten by DoEntrustToday.
                    if (reply.HasError) //委托失败
                    {
                        Utility.PlaySound(EntrustFailedSoundFile);
                        MessageBox.Error(reply.ErrorInfo);
                    }
                    else //委托成功
                    {
                        Utility.PlaySound(EntrustSuccessSoundFile);
                        if (NeedNotifyEntrustSuccess)
                            NotifyEntrustSuccess(reply);
                        if (NeedAddOptional)
                            AddOptional();
                        // When both clear flags are set, ClearCode is called instead of
                        // ClearInput.
                        if (NeedClearInput && NeedClearCode)
                            ClearCode();
                        else if (NeedClearInput)
                            ClearInput();
                    }
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// 判断输入是否正确
        /// </summary>
        protected override bool IsValidCode()
        {
            // A contract must be selected and the typed code must still match its ProdCode.
            return QuoteCode != null && StockCode == QuoteCode.ProdCode;
        }
        /// <summary>
        /// 委托成功提示
        /// </summary>
        /// <param name="reply"></param>
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            MessageBox.Success("委托成功!", "成功确认");
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        protected override void ClearInput()
        {
            // Clearing QuoteCode makes UpdateSnapshot ignore later snapshots; selectcontractCode
            // and oldQuoteCode are left as they are.
            QuoteCode = null;
            Snapshot = null;
            FutureQuote = null;
            EntrustPrice = null;
            EntrustAmount = null;
            EnableSellCloseAmount = 0;
            EnableBuyCloseAmount = 0;
        }
        /// <summary>
        /// 委托买卖切换时
        /// </summary>
        protected override async void OnEntrustBSChanged()
        {
            await Task.Delay(1);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 更改委托价格命令
        /// </summary>
        public ICommand ChangeEntrustPriceManualCommand => new DelegateCommand<KeyEventArgs>((e) =>
        {
            // A null event, Backspace or Delete counts as a manual price edit and switches off
            // handicap pricing, so quote updates stop overwriting the typed price.
            if (e == null || e.Key == Key.Back || e.Key == Key.Delete)
            {
                    if (Handicap != Handicap.None)
                    {
                        Handicap = Handicap.None;
                    // When the "FTTS_SetHandicap" setting is on, the notice is shown and the
                    // setting is then turned off, so it appears at most once until the setting is
                    // turned back on.
                    if (SettingService.Read<bool>("FTTS_SetHandicap"))
                    {
                        MessageBox.Info("由于手动更改了委托价格，盘口价格自动切换为不使用盘口", "提示信息");
                        SettingService.Save("FTTS_SetHandicap", false);
                    }
                }
            }
        });

        /// <summary>
        /// 快捷键
        /// </summary>
        public ICommand TradeGridPreviewKeyDownCommand => new DelegateCommand<KeyEventArgs>((e) =>
        {
            // Keys that ShortcutHandleHelper marks for shielding leave the handler before any
            // shortcut lookup.
            if (ShortcutHandleHelper.ShouldShield(e))
                return;
            var shortcut = ShortcutService.FindShortcut(e);
            // Only shortcuts of the direction type are handled here; "左" moves focus back and "右"
            // moves it forward, and both mark the key as handled.
            if (shortcut != null && shortcut.Type == "方向快捷键")
            {
                switch (shortcut.Key)
                {
                    case "左":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case "右":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                    default:
                        break;
                }
            }
            var shortcut1 = ShortcutHelper.GetShortcut(e);
            // Ctrl+Alt+H moves focus to the next control only when a direction shortcut has not
            // already handled the key.
            if (!e.Handled && shortcut1 == "Ctrl+Alt+H")
            {
                MoveFocusHelper.MoveNextFocus(e);
                e.Handled = true;
            }
        });

        /// <summary>
        /// 委托命令
        /// </summary>
        public ICommand FutuEntrustCommand => new AsyncCommand<string>(async (flag) =>
        {
            // The parameter must have at least two characters: the first is the open/close code
            // and the second the buy/sell code. A shorter string throws before OnEntrust runs.
            direction = flag[0];
            EntrustBS = flag[1];
            await OnEntrust();
        });
        #endregion

        #region 其它方法
        /// <summary>
        /// 更新行情快照
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateSnapshot(object sender, QuoteSnapshot e)
        {
            //判断是否点选的行情是否与之前订阅行情代码相同
            if (QuoteCode != null && e.ProdCode == QuoteCode.ProdCode)
            {
                // The adapter publishes snapshots for any code, so only those whose ProdCode
                // matches the selected contract are kept.
                Snapshot = e;
                FillFutureQuote();
                //盘口不是使用委托价格时,跟随行情变化调整最新价
                if (Handicap != Handicap.None)
                {
                    // With a handicap chosen, each new snapshot reprices the order; with
                    // Handicap.None the typed price is kept.
                    UpdateEntrustPrice();
                }
            }
        }
        /// <summary>
        /// 盘口修改时
        /// </summary>
        private void OnHandicapChanged()
        {
            // The handicap is saved by name, which is the form Enum.Parse in InitialSetting reads
            // back.
            SettingService.Save("Future_Handicap", Handicap.ToString());
            if (Handicap != Handicap.None && QuoteCode != null)
            {
                // Nothing is repriced without a selected contract; UpdateEntrustPrice also needs a
                // Snapshot.
                UpdateEntrustPrice();
            }
        }
        /// <summary>
        /// 偏移量修改时
        /// </summary>
        private void OnPriceOffsetChanged()
        {
            // Same rule as OnHandicapChanged: the offset only changes the price when a handicap is
            // in use.
            SettingService.Save("Future_PriceOffset", PriceOffset);
            if (Handicap != Handicap.None && QuoteCode != null)
            {
                UpdateEntrustPrice();
            }
        }
        /// <summary>
        /// 获取自定义行情
        /// </summary>
        private void FillFutureQuote()
        {
            // Clearing FutureQuote here keeps the panel from showing data from an earlier
            // contract.
            if (Snapshot == null)
            {
                FutureQuote = null;
                return;
            }
            if (FutureQuote == null)
            {
                // PriceTick is read from selectcontractCode, so this needs FillBaseInfo to have
                // run; later snapshots update the same instance field by field.
                FutureQuote = new Models.FutureQuote
                {
                    ContractCode = Snapshot.ProdCode,
                    ContractName = Snapshot.Name,
                    LastPrice = (double)Snapshot.LastPrice,
                    Change = (double)Snapshot.Change,
                    ChangePct = (double)Snapshot.ChangePct,
                    UpPrice = (double)Snapshot.UpPrice,
                    DownPrice = (double)Snapshot.DownPrice,
                    PriceTick = selectcontractCode.PriceTick
                };
            }
            else
            {
                FutureQuote.ContractCode = Snapshot.ProdCode;
                FutureQuote.ContractName = Snapshot.Name;
                FutureQuote.LastPrice = (double)Snapshot.LastPrice;
                FutureQuote.Change = (double)Snapshot.Change;
                FutureQuote.ChangePct = (double)Snapshot.ChangePct;
                FutureQuote.UpPrice = (double)Snapshot.UpPrice;
                FutureQuote.DownPrice = (double)Snapshot.DownPrice;
                FutureQuote.PriceTick = selectcontractCode.PriceTick;
            }
            // Bid is only replaced when the snapshot has at least one bid level; with no levels
            // the previous Bid stays. The same applies to Offer below.
            if (Snapshot.BidInfos.Count > 0)
            {
                var bid = Snapshot.BidInfos[0];
                FutureQuote.Bid = new FutureQuoteLevel { Price = (double)bid.Price, Amount = bid.Amount };
            }
            if (Snapshot.OfferInfos.Count > 0)
            {
                var ask = Snapshot.OfferInfos[0];
                FutureQuote.Offer = new FutureQuoteLevel { Price = (double)ask.Price, Amount = ask.Amount };
            }
        }
        #region 初始化数据相关
        /// <summary>
        /// 初始化设置
        /// </summary>
        private void InitialSetting()
        {
            // Reads the saved settings back. Enum.Parse throws if the stored handicap text is
            // missing or is not a Handicap name.
            HedgeFlag = SettingService.Read<char>("TG_FutuHedgeFlag");
            Handicap = (Handicap)Enum.Parse(typeof(Handicap), SettingService.Read<string>("Future_Handicap"));
            PriceOffset = SettingService.Read<int>("Future_PriceOffset");
            TodayPositionFirst = SettingService.Read<bool>("Future_TodayPositionFirst");
            //默认值
            PriceTick = 1;
            //订阅快照事件
            QuaberixContext.QuoteAdapter.OnPublished += UpdateSnapshot;
        }

        /// <summary>
        /// 初始化个资金
        /// </summary>
        private void InitialCapital()
        {
            // The company service computes the usable balance from FutuUser and SecuUser.
            EnableBalance = CompanyService.Instance.GetCompany(FutuUser).GetFutuEnableBalance(SecuUser);
            // Only the first balance record is read.
            var balanceInfo = FutuUser.TradeData.BalanceInfos.FirstOrDefault();
            if (balanceInfo != null)
            {
                TotalBalance = balanceInfo.TotalBalance;
            }
        }
        #endregion
        #region 可委托数相关
        /// <summary>
        /// 更新可委托数量
        /// </summary>
        private void UpdateEnableAmount()
        {
            // Openable amounts are lots = floor(balance / (price × multiplier × margin ratio)),
            // and 0 when there is no contract, no positive price or a non-positive ratio. For
            // example, balance 100000, price 4000, multiplier 10 and ratio 0.1 give floor(100000 /
            // 4000) = 25.
            if (selectcontractCode != null)
            {
                if (EntrustPrice != null && EntrustPrice > 0)
                {
                    // A price outside the limit prices returns early and leaves the previous
                    // amounts as they were, instead of setting them to 0.
                    if (EntrustPrice > UpPrice || EntrustPrice < DownPrice)
                        return;
                    double tmpPrice = (double)EntrustPrice * selectcontractCode.Multiplier;
                    if (selectcontractCode.LongMarginRatio > 0)
                    {
                        int val = (int)Math.Floor(EnableBalance / (tmpPrice * selectcontractCode.LongMarginRatio));
                        // Negative results, which can come from a negative balance, are shown as
                        // 0.
                        EnableBuyOpenAmount = val < 0 ? 0 : val;
                    }
                    else { EnableBuyOpenAmount = 0; }

                    if (selectcontractCode.ShortMarginRatio > 0)
                    {
                        int val = (int)Math.Floor(EnableBalance / (tmpPrice * selectcontractCode.ShortMarginRatio));
                        EnableSellOpenAmount = val < 0 ? 0 : val;
                    }
                    else { EnableSellOpenAmount = 0; }
                }
                else
                {
                    EnableBuyOpenAmount = EnableSellOpenAmount = 0;
                }
            }
            else { EnableBuyOpenAmount = EnableSellOpenAmount = 0; }
        }
        #endregion
        #region 可平仓位相关
        /// <summary>
        /// 更新可平仓位
        /// </summary>
        private void UpdateClosePosition()
        {
            // Without a selected contract both closable amounts are reset to 0.
            if (QuoteCode == null)
            {
                EnableSellCloseAmount = 0;
                EnableBuyCloseAmount = 0;
                return;
            }
            //可平多
            var band = FutuUser.TradeData.HoldInfos.FirstOrDefault(hold => string.Equals(hold.ContractCode, QuoteCode.ProdCode, StringComparison.OrdinalIgnoreCase) && IsHedgeType(hold) && IsLongPosition(hold));
            if (band != null)
            {
                EnableSellCloseAmount = band.EnableAmount < 0 ? 0 : band.EnableAmount;
            }
            else
            {
                EnableSellCloseAmount = 0;
            }
            //可平空
            var skan = FutuUser.TradeData.HoldInfos.FirstOrDefault(hold => string.Equals(hold.ContractCode, QuoteCode.ProdCode, StringComparison.OrdinalIgnoreCase) && IsHedgeType(hold) && IsShortPosition(hold));
            if (skan != null)
            {
                EnableBuyCloseAmount = skan.EnableAmount < 0 ? 0 : skan.EnableAmount;
            }
            else
            {
                EnableBuyCloseAmount = 0;
            }
        }
        #endregion
        #region 刷新合约信息相关
        /// <summary>
        /// 补全合约相关信息
        /// </summary>
        private void FillBaseInfo()
        {
            // Looks up the contract ignoring case in the contract list; the first match is used.
            var band = FutuTradeData.ContractCodes.FirstOrDefault(code => string.Equals(code.ContractCode, QuoteCode.ProdCode, StringComparison.OrdinalIgnoreCase));
            if (band == null)
                throw new Exception("查询不到合约: ");
            selectcontractCode = band;
            PriceTick = band.PriceTick;
            // Publishes the selected contract to the H5 view of the same GroupId, with the flag
            // that limits the refresh to market data off.
            NotifyH5TransferQuoteCode(QuoteCode);
        }
        #endregion
        #region 刷新委托价格相关
        /// <summary>
        /// 补全委托价格
        /// </summary>
        private void FillEntrustPrice()
        {
            // The snapshot is fetched directly here instead of waiting for the next published
            // update, so price limits and price are available right away.
            Snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (Snapshot != null)
            {
                EntrustPrice = null;
                DownPrice = (double)Snapshot.DownPrice;
                UpPrice = (double)Snapshot.UpPrice;
                //盘口为最新价时不进一步修正价格
                if (Handicap == Handicap.None)
                {
                    // Without a handicap the order is priced at the last traded price.
                    EntrustPrice = (double)Snapshot.LastPrice;
                }
                else
                {
                    UpdateEntrustPrice();
                }
            }
            else
            {
                // With no snapshot the limits are opened to 0 and 99999 and the price is set to 0;
                // UpdateEnableAmount then shows 0 openable lots.
                DownPrice = 0;
                UpPrice = 99999;
                EntrustPrice = 0;
            }
            FillFutureQuote();
        }
        /// <summary>
        /// 根据盘口更新委托价格
        /// </summary>
        private void UpdateEntrustPrice()
        {
            if (Snapshot != null)
            {
                // Computes the price for the chosen handicap from the snapshot, shifted by
                // PriceOffset using PriceTick. CorrectPrice then adjusts it by ref against the
                // same snapshot before it becomes the entrust price.
                double fixedPrice = QuoteHelper.GetHandicapPrice(Snapshot, Handicap, 0, 0, PriceOffset, PriceTick); //重新计算盘口价格
                QuoteHelper.CorrectPrice(Snapshot, ref fixedPrice);
                EntrustPrice = fixedPrice;
            }
        }
        #endregion
        #region 刷新委托数量相关
        /// <summary>
        /// 补全委托数量
        /// </summary>
        private void FillEntrustAmount()
        {
            // Each new selection resets the amount to one lot.
            EntrustAmount = 1;
        }
        #endregion
        #region 向H5推送相关
        /// <summary>
        /// 向行情适配器订阅
        /// </summary>
        private void Subscribe()
        {
            // At most one contract stays subscribed for this panel: the previous one is
            // unsubscribed before the new one is subscribed.
            if (oldQuoteCode != null)
            {
                //取消订阅前次合约
                QuaberixContext.QuoteAdapter.Subscribe(oldQuoteCode, this, SubscribeType.Unsubscribe);
            }
            //只订阅选中的合约
            QuaberixContext.QuoteAdapter.Subscribe(QuoteCode, this, SubscribeType.Quotation);
            oldQuoteCode = QuoteCode;
        }
        /// <summary>
        /// 向H5推送合约数据
        /// </summary>
        /// <param name="quote">合约</param>
        private void NotifyH5TransferQuoteCode(QuoteCode quote, bool onlyRefreshMarket = false)
        {
            // GroupId limits the message to views in the same group.
            var msg = new H5QuoteCodeMessage { QuoteCode = quote, IsOnlyRefreshMarket = onlyRefreshMarket, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msg);
        }
        #endregion
        #region 插件数据转发相关
        /// <summary>
        /// 转发插件数据
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // The parameter is cast directly, so any other type throws InvalidCastException.
            PluginTransferInfo PluginTransferInfo = (PluginTransferInfo)param;
            TransferQuoteCode(PluginTransferInfo);
        }
        /// <summary>
        /// 选中被转发合约
        /// </summary>
        /// <param name="transferPram"></param>
        private async void TransferQuoteCode(PluginTransferInfo transferPram)
        {
            //获取被转发合约
            QuoteCode = transferPram.SelectCode;
            // As with a double-click, StockCode is synced with the forwarded contract before
            // selection runs.
            StockCode = QuoteCode.ProdCode;
            await OnQuoteCodeSelected();
        }
        #endregion
        /// <summary>
        /// 获取外盘外汇
        /// </summary>
        private void GetOutsideFutures()
        {
            OutsideFutures = new List<string>();
            // Walks every item of the "TG_ExchangeType" system config entry; the list is rebuilt
            // from scratch each call.
            foreach (var item in ((Global)IoC.Get<IGlobal>(null)).SystemConfig["TG_ExchangeType"].Items)
            {
                if (item.GetAttribute("Type").ToString() == "外盘")
                {
                    OutsideFutures.Add(item.Key);
                }
            }
        }
        #region 委托相关
        /// <summary>
        /// 特殊委托类型判断 针对上级所和能源交易所
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <param name="futuresDirection"></param>
        /// <returns></returns>
        private object[] ReturnEnsureTodayEntrustInfo(char entrustBS, char futuresDirection)
        {
            // Works out the first part of a split order. For a buy it looks at the short hold, for
            // a sell at the long hold, matching the contract code exactly. Unfilled amounts of
            // that side's unfinished orders are summed as frozen.
            FutuQryHoldResponse band = null;
            var entrustamount = 0;
            if (entrustBS == '0') //买入
            {
                band = FutuUser.TradeData.HoldInfos.FirstOrDefault(hold => hold.ContractCode == selectcontractCode.ContractCode && IsShortPosition(hold));
                entrustamount = FutuUser.TradeData.EntrustInfos.Where(entrust => entrust.ContractCode == selectcontractCode.ContractCode && IsTodayBuyFrozen(entrust)).Sum(en => en.EntrustAmount - en.BusinessAmount);
            }
            else if (entrustBS == '1') //卖出
            {
                band = FutuUser.TradeData.HoldInfos.FirstOrDefault(hold => hold.ContractCode == selectcontractCode.ContractCode && IsLongPosition(hold));
                entrustamount = FutuUser.TradeData.EntrustInfos.Where(entrust => entrust.ContractCode == selectcontractCode.ContractCode && IsTodaySellFrozen(entrust)).Sum(en => en.EntrustAmount - en.BusinessAmount);
            }

            int entAmount = 0;
            // With no opposite hold the whole EntrustAmount is returned, and the code passed in is
            // returned unchanged.
            if (band == null)
            {
                entAmount = (int)EntrustAmount;
            }
            else
            {
                // Lots closable from today's hold = today hold − frozen; the rest of EnableAmount
                // is counted as earlier hold. Example: TodayHoldAmount 5, frozen 2, EnableAmount 8
                // gives 3 today and 5 earlier lots; with today-first and EntrustAmount 4 the first
                // part is min(3, 4) = 3 lots with code '3'.
                var todaycanenter = band.TodayHoldAmount - entrustamount;
                var yescanenter = band.EnableAmount - todaycanenter;
                // TodayPositionFirst decides which pool is used first. If that pool is empty, the
                // whole amount goes out with the other pool's code, so DoEntrustToday finds
                // nothing left to send.
                if (TodayPositionFirst)
                {
                    if (todaycanenter > 0)
                    {
                        entAmount = Math.Min(todaycanenter, (int)EntrustAmount);
                        futuresDirection = '3';
                    }
                    else
                    {
                        entAmount = (int)EntrustAmount;
                        futuresDirection = '1';
                    }
                }
                else
                {
                    if (yescanenter > 0)
                    {
                        entAmount = Math.Min(yescanenter, (int)EntrustAmount);
                        futuresDirection = '1';
                    }
                    else
                    {
                        entAmount = (int)EntrustAmount;
                        futuresDirection = '3';
                    }
                }
            }
            // Returns the amount and the code as boxed objects; OnEntrust reads them back with
            // int.Parse and Convert.ToChar.
            return new object[] { entAmount, futuresDirection };
        }
        /// <summary>
        /// 获取委托请求
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <param name="direction">开平方向</param>
        /// <param name="amount">委托数量</param>
        /// <returns></returns>
        private FutuEntrustRequest ReturnFutuEntrustRequest(char entrustBS, char direction, int amount)
        {
            // Builds the request from selectcontractCode, HedgeFlag and EntrustPrice; EntrustPrice
            // is cast from a nullable value, so it must be set.
            var request = new FutuEntrustRequest(FutuUser)
            {
                FrontId = FutuUser.FrontId,
                SessionId = FutuUser.SessionId,
                ExchangeType = selectcontractCode.ExchangeType,
                ContractCode = selectcontractCode.ContractCode,
                ContractName = selectcontractCode.ContractCodeName, //服务端需要 到了omp跟柜台交互过程中在置空
                HedgeType = HedgeFlag,
                EntrustBS = entrustBS,
                FuturesDirection = direction,
                EntrustPrice = (double)EntrustPrice,
                EntrustAmount = amount
            };
            // The copy used for confirmation has no FrontId or SessionId and is filled before the
            // CTP mapping below, so the confirmation shows the panel's own codes.
            ConfirmEntrustInfos = new FutuEntrustRequest(FutuUser)
            {
                ExchangeType = selectcontractCode.ExchangeType,
                ContractCode = selectcontractCode.ContractCode,
                ContractName = selectcontractCode.ContractCodeName,
                HedgeType = HedgeFlag,
                EntrustBS = entrustBS,
                FuturesDirection = direction,
                EntrustPrice = (double)EntrustPrice,
                EntrustAmount = amount
            };
            // For CTPSimNow and CTPLive the hedge, buy/sell and open/close codes are mapped with
            // CTP2HS before the request is sent.
            if (FutuUser.Api.ApiType == ApiType.CTPSimNow || FutuUser.Api.ApiType == ApiType.CTPLive)
            {
                request.HedgeType = FutuDictionaryHelper.CTP2HS<char>("TG_HedgeFlag_CTP", request.HedgeType);
                request.EntrustBS = FutuDictionaryHelper.CTP2HS<char>("TG_EntrustBS_Buy", request.EntrustBS);
                request.FuturesDirection = FutuDictionaryHelper.CTP2HS<char>("TG_FuturesDirection_Open", request.FuturesDirection);
            }
            return request;
        }
        /// <summary>
        /// 针对上级所和能源交易所合约做合约特殊处理委托 里头有进一步的拆单操作
        /// </summary>
        /// <param name="FFRequest"></param>
        /// <returns></returns>
        private async Task<Reply<FutuEntrustResponse>> DoEntrustToday(FutuEntrustRequest FFRequest)
        {
            Reply<FutuEntrustResponse> reply = new Reply<FutuEntrustResponse>();
            // Holds the first part's amount; the remainder is EntrustAmount minus this. In the
            // example of 4 requested lots with a first part of 3, one more lot is sent.
            int noDodrop = FFRequest.EntrustAmount;
            var replayList = await FutuUser.Api.Entrust(FFRequest);
            // A failed first send ends the split, and no remainder order is sent.
            if (replayList.HasError) //回报对上级所和能源交易所合约部分成交并不存在的
            {
                return replayList;
            }
            int last = (int)(EntrustAmount - noDodrop); //剩余 能真正将数量除今后部分下单
            if (last > 0)
            {
                FFRequest = new FutuEntrustRequest(FutuUser)
                {
                    FrontId = FutuUser.FrontId,
                    SessionId = FutuUser.SessionId,
                    ExchangeType = selectcontractCode.ExchangeType,
                    ContractCode = selectcontractCode.ContractCode,
                    ContractName = selectcontractCode.ContractCodeName,
                    HedgeType = HedgeFlag,
                    EntrustBS = EntrustBS
                };
                // The remainder uses the code of the pool not used first: '1' after a today-first
                // split, '3' otherwise, the same pair ReturnEnsureTodayEntrustInfo chooses
                // between.
                FFRequest.FuturesDirection = TodayPositionFirst ? '1' : '3';
                FFRequest.EntrustPrice = (double)EntrustPrice;
                FFRequest.EntrustAmount = last;
                // The remainder gets the same CTP code mapping as ReturnFutuEntrustRequest
                // applies. No confirmation copy is built for it.
                if (FutuUser.Api.ApiType == ApiType.CTPSimNow || FutuUser.Api.ApiType == ApiType.CTPLive)
                {
                    FFRequest.HedgeType = FutuDictionaryHelper.CTP2HS<char>("TG_HedgeFlag_CTP", FFRequest.HedgeType);
                    FFRequest.EntrustBS = FutuDictionaryHelper.CTP2HS<char>("TG_EntrustBS_Buy", FFRequest.EntrustBS);
                    FFRequest.FuturesDirection = FutuDictionaryHelper.CTP2HS<char>("TG_FuturesDirection_Open", FFRequest.FuturesDirection);
                }
                replayList = await FutuUser.Api.Entrust(FFRequest);
                if (replayList.HasError)
                {
                    // On a failed remainder the error text is rewritten to include the first
                    // part's lot count and the original error.
                    replayList.SetError(string.Format("在送委托{0}笔{1}出现问题,", noDodrop, replayList.ErrorInfo));
                }
            }
            // The reply returned is the last send's reply, so a successful remainder hides the
            // first reply.
            reply = replayList;
            return reply;
        }
        #endregion



        #endregion
    }
}
