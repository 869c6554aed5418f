/*
 * Backs a quick futures order panel. After GetParam or UpdateParam supplies a quote code, OnOpened
 * loads saved settings and the account balance, then runs OnCurrentCodeChanged, which resolves the
 * contract record, loads a snapshot and a default price, moves the quote subscription and
 * recomputes openable and closable amounts. Pushed snapshots for the current code refresh the
 * quote display and, unless the price source is LastPrice, recompute EntrustPrice from Handicap,
 * PriceOffset and PriceTick. Every EntrustPrice change recomputes openable amounts. OnEntrust
 * sends one order, or splits a qualifying close order into up to two orders across today's and
 * older positions.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Futures.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using IQuoteAdapter = QUABERIX.Adapter.Quote.IQuoteBase;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Collections.Generic;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 智能下单界面
    /// </summary>
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [System.ComponentModel.Composition.Export("FutuFlashTradeView", typeof(Bribebex.PTrade.Core.IFlashTrade))]
    public class FutuFlashTradeView : FlashTrade
    {

        /// <summary>
        /// 市场代码
        /// </summary>
        private FutuQryContractCodeResponse _ContractCode;

        /// <summary>
        /// 订阅合约
        /// </summary>
        private QUABERIX.Common.Models.QuoteCode _LastCode;

        /// <summary>
        /// 挂牌价集合
        /// </summary>
        public List<Handicap> Handicaps
        {
            get
            {
                // Builds a new list on every read; the six entries are the price sources offered
                // for Handicap, in display order.
                return new List<Bribebex.PTrade.Core.Handicap>() { Handicap.LastPrice, Handicap.UpPrice, Handicap.BidPrice5, Handicap.BidPrice1, Handicap.OfferPrice1 ,Handicap.OfferPrice5 };
            }
        }

        /// <summary>
        /// 采用投保标志
        /// </summary>
        public char HedgeFlag
        {
            get { return GetValue(() => HedgeFlag); }
            // Each assignment is also saved under FutuFlashTradeView_HedgeFlag, which ReadSetting
            // loads back; the value is sent as HedgeType on every order request.
            set { SetValue(() => HedgeFlag, value, () => { SettingService.Save("FutuFlashTradeView_HedgeFlag", value); }); }
        }

        /// <summary>
        /// 挂牌价
        /// </summary>
        public Bribebex.PTrade.Core.Handicap Handicap
        {
            get { return GetValue(() => Handicap); }
            // OnHandicapChanged stores the new choice and recomputes EntrustPrice from the
            // snapshot unless the choice is LastPrice.
            set { SetValue(() => Handicap, value, OnHandicapChanged); }
        }

        /// <summary>
        /// 委托价格的加减价格运算
        /// </summary>
        public int PriceOffset
        {
            get { return GetValue(() => PriceOffset); }
            // Passed with PriceTick to QuoteHelper.GetHandicapPrice in Calculate; changes are
            // saved and trigger a recalculation unless Handicap is LastPrice.
            set { SetValue(() => PriceOffset, value, OnPriceOffsetChanged); }
        }

        /// <summary>
        /// 优先平今
        /// </summary>
        public bool TodayPositionFirst
        {
            get { return GetValue(() => TodayPositionFirst); }
            // Decides in OnEntrust which part of a split close order goes first, today's remaining
            // quantity or the older one; saved on every assignment.
            set { SetValue(() => TodayPositionFirst, value, () => { SettingService.Save("FutuFlashTradeView_TodayPositionFirst", value); }); }
        }

        /// <summary> 
        /// 可开买
        /// </summary>
        public int EnableBuyOpenAmount
        {
            // Computed by UpdateEnableAmount from EnableBalance, EntrustPrice, the contract
            // multiplier and LongMarginRatio; 0 when there is no usable price or contract.
            get { return GetValue(() => EnableBuyOpenAmount); }
            set { SetValue(() => EnableBuyOpenAmount, value); }
        }

        /// <summary>
        /// 可开卖
        /// </summary>
        public int EnableSellOpenAmount
        {
            // Same computation as EnableBuyOpenAmount but with ShortMarginRatio.
            get { return GetValue(() => EnableSellOpenAmount); }
            set { SetValue(() => EnableSellOpenAmount, value); }
        }

        /// <summary>
        /// 可平买
        /// </summary>
        public int EnableBuyCloseAmount
        {
            // Filled by GetSellCloseAmount from the EnableAmount of the short-position hold for
            // the current code, or 0 when none exists.
            get { return GetValue(() => EnableBuyCloseAmount); }
            set { SetValue(() => EnableBuyCloseAmount, value); }
        }

        /// <summary>
        /// 可平卖
        /// </summary>
        public int EnableSellCloseAmount
        {
            // Filled by GetSellCloseAmount from the EnableAmount of the long-position hold for the
            // current code, or 0 when none exists.
            get { return GetValue(() => EnableSellCloseAmount); }
            set { SetValue(() => EnableSellCloseAmount, value); }
        }

        /// <summary>
        /// 可用结余
        /// </summary>
        public double EnableBalance
        {
            // Set by OnAccountChanged from TotalAsset of the first balance record;
            // UpdateEnableAmount divides it by the margin per lot.
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// 总结余
        /// </summary>
        public double TotalBalance
        {
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }

        /// <summary>
        /// 当前选中合约
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode CurrentCode
        {
            // Null after ClearData or after GetProductItem fails to find the code; OnEntrust
            // refuses to send while it is null.
            get { return GetValue(() => CurrentCode); }
            set { SetValue(() => CurrentCode, value); }
        }

        /// <summary>
        /// 合约文本
        /// </summary>
        public string CurrentCodeText
        {
            // Compared with CurrentCode.ProdCode by OnCurrentCodeTextChanged; any difference
            // clears the selection.
            get { return GetValue(() => CurrentCodeText); }
            set { SetValue(() => CurrentCodeText, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public Double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            // Every change, whether typed, computed by Calculate or reset in GetQuantityDefault,
            // recomputes the openable amounts through OnEntrustPriceChanged.
            set { SetValue(() => EntrustPrice, value, OnEntrustPriceChanged); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public Int32? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            // Reset to 1 on every code change; OnEntrust also uses it as the upper bound of each
            // split part.
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary> 
        /// 最小变动价位
        /// </summary>
        public double PriceTick
        {
            // Starts at 1 in ReadSetting and is replaced by the contract's PriceTick in
            // GetProductItem.
            get { return GetValue(() => PriceTick); }
            set { SetValue(() => PriceTick, value); }
        }

        /// <summary> 
        /// 涨停价
        /// </summary>
        public double UpPrice
        {
            // Upper bound checked by UpdateEnableAmount; taken from the snapshot, or 99999 when no
            // snapshot is available so prices up to that pass the check.
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }

        /// <summary> 
        /// 跌停价
        /// </summary>
        public double DownPrice
        {
            // Lower bound checked by UpdateEnableAmount; 0 when no snapshot is available.
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }
        /// <summary>
        /// 红绿
        /// </summary>
        public QuoteSnapshot Snapshot
        {
            get { return GetValue(() => Snapshot); }
            // Replaced by each matching push in OnSnapShotPublished and read by Calculate and
            // UpdateFutureQuote.
            set { SetValue(() => Snapshot, value); }
        }

        /// <summary>
        /// 报价界面显示的报价
        /// </summary>
        public FutureQuote FutureQuote
        {
            get { return GetValue(() => FutureQuote); }
            // Created on first use by UpdateFutureQuote and afterwards updated in place; set to
            // null whenever Snapshot is null.
            set { SetValue(() => FutureQuote, value); }
        }

        /// <summary>
        /// 多仓持仓的判断条件
        /// </summary>
        protected Func<FutuQryHoldResponse, bool> IsLongPosition
        {
            get
            {
                // The hold's EntrustBS code for a long position differs by API: '2' under
                // CTPStand, '1' otherwise. ApiType is read on each call of the delegate, not when
                // it is created.
                return e => this.FutuUser.Api.ApiType == ApiType.CTPStand ? e.EntrustBS == '2' : e.EntrustBS == '1';
            }
        }

        /// <summary>
        /// 空仓持仓的判断条件
        /// </summary>
        protected Func<FutuQryHoldResponse, bool> IsShortPosition
        {
            get
            {
                // Short holds are '3' under CTPStand and '2' otherwise, so under one API a hold
                // never matches both this and IsLongPosition.
                return e => this.FutuUser.Api.ApiType == ApiType.CTPStand ? e.EntrustBS == '3' : e.EntrustBS == '2';
            }
        }


        /// <summary>
        /// 能平今
        /// </summary>
        protected Func<FutuQryContractCodeResponse, bool> HasTodayDrop
        {
            get
            {
                // Selects the exchanges for which OnEntrust splits a close order between today's
                // and older positions: SHFE and INE under CTPStand, their _LOCAL variants under
                // other APIs.
                return e => this.FutuUser.Api.ApiType == ApiType.CTPStand ? (e.ExchangeType == ExchangeType.SHFE || e.ExchangeType == ExchangeType.INE) : (e.ExchangeType == ExchangeType.SHFE_LOCAL || e.ExchangeType == ExchangeType.INE_LOCAL);
            }
        }

        /// <summary>
        /// 今日买入冻结
        /// </summary>
        protected Func<FutuQryEntrustResponse, bool> IsTodayBuyFrozen
        {
            get
            {
                // Matches orders with one direction code, one side code and any of five status
                // codes, all differing by API. OnEntrust sums EntrustAmount minus BusinessAmount
                // of matching orders as today's quantity already tied up by unfilled orders.
                return e => this.FutuUser.Api.ApiType == ApiType.CTPStand ? e.FuturesDirection == '3'
                  && e.EntrustBS == '0'
                  && new char[] { 'a', '9', '3', '7', '6' }.Contains(e.EntrustStatus) :
                e.FuturesDirection == '4'
                  && e.EntrustBS == '1'
                  && new char[] { '1', '3', '8', '7', '6' }.Contains(e.EntrustStatus);
            }
        }

        /// <summary>
        /// 今日卖出冻结
        /// </summary>
        protected Func<FutuQryEntrustResponse, bool> IsTodaySellFrozen
        {
            get
            {
                // Same test as IsTodayBuyFrozen but with the other side code ('1' under CTPStand,
                // '2' otherwise); used when the second flag character is '1'.
                return e => this.FutuUser.Api.ApiType == ApiType.CTPStand ? e.FuturesDirection == '3'
                  && e.EntrustBS == '1'
                  && new char[] { 'a', '9', '3', '7', '6' }.Contains(e.EntrustStatus) : e.FuturesDirection == '4'
                  && e.EntrustBS == '2'
                  && new char[] { '1', '3', '8', '7', '6' }.Contains(e.EntrustStatus);
            }
        }

        public FutuFlashTradeView()
        {
            this.UpdateGroup(132);
        }


        //接收main传递过来的参数
        public override void GetParam(FlashTradeData data)
        {
            // Only stores the code; OnOpened relies on it being set first, since it reads
            // CurrentCode.ProdCode without a null check.
            CurrentCode = data.Quote;
        }

        /// <summary>
        /// 界面打开时触发
        /// </summary>
        public override void OnOpened()
        {
            // Settings load first so HedgeFlag, Handicap and PriceOffset are in place before
            // OnCurrentCodeChanged computes the price; this call also attaches the quote push
            // handler.
            ReadSetting();
            // Balance is read before the code change so UpdateEnableAmount divides by the current
            // EnableBalance.
            OnAccountChanged();

            // Keeps the text in step with the code; OnCurrentCodeTextChanged clears the selection
            // whenever the two differ.
            CurrentCodeText = CurrentCode.ProdCode;

            OnCurrentCodeChanged();
        }

        public override void UpdateParam(object param)
        {
            // The cast throws InvalidCastException unless param is a PluginTransferInfo.
            var info = (PluginTransferInfo)param;
            OnRecivedParam(info);
        }

        /// <summary>
        /// 合约框变更
        /// </summary>
        public ICommand CurrentCodeChangedCommand
        {
            get
            {
                // A new command instance is created on each read of the property.
                return new DelegateCommand(OnCurrentCodeChanged);
            }
        }

        /// <summary>
        /// 合约框文本变更（两者区别：TextBox的值变更后就触发，ComboBox不一定要选中才触发）
        /// </summary>
        public ICommand CurrentCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(OnCurrentCodeTextChanged);
            }
        }

        /// <summary>
        /// 手动修改委托价格
        /// </summary>
        public ICommand ChangeEntrustPriceManualCommand
        {
            get
            {
                // Passes the key event so only Back and Delete, or a null event, switch the price
                // source.
                return new DelegateCommand<KeyEventArgs>(OnChangeEntrustPriceManual);
            }
        }

        /// <summary>
        /// 委托下单
        /// </summary>
        public ICommand EntrustCommand
        {
            get
            {
                // The parameter is a two-character flag: the first character becomes the request's
                // FuturesDirection and the second its EntrustBS.
                return new AsyncCommand<String>(OnEntrust);
            }
        }

        public ICommand TradeGridPreviewKeyDownCommand
        {
            get
            {
                return new DelegateCommand<KeyEventArgs>(OnTradeGridKeyDown);
            }
        }
        
        /// <summary>
        /// 设置合约以及订阅
        /// </summary>
        private void OnCurrentCodeChanged()
        {
            try
            {
                // Throws when the code is unknown; the catch then skips every later step, so the
                // subscription and amounts keep their previous values.
                GetProductItem();
                // Loads the snapshot, limit prices and default EntrustPrice; needs _ContractCode
                // set above because UpdateFutureQuote reads its PriceTick.
                GetQuantityDefault();
                // Resets EntrustAmount to 1.
                GetEntrustPriceDefault();
                // Moves the quote subscription from the previously subscribed code to this one.
                UpdateSnapShot();
                UpdateEnableAmount();
                GetSellCloseAmount();
            }
            catch (Exception ex)
            {
                // Errors from any step, including the unknown-code exception and a null
                // CurrentCode, end here as a message box.
                MessageBox.Error(ex.Message, "错误");
            }
        }

        private void OnCurrentCodeTextChanged()
        {
            // Any edit that makes the text differ from the selected code clears code, snapshot,
            // quote, price and amount, so a contract no longer shown in the box cannot be ordered.
            if (this.CurrentCode == null || this.CurrentCodeText != this.CurrentCode.ProdCode)
            {
                //当文本修改时，清除之前委托的合约信息
                ClearData();
            }
        }

        private void OnChangeEntrustPriceManual(KeyEventArgs e)
        {
            // A null event is treated like a deletion key.
            if (e == null || e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Switching to LastPrice stops pushed snapshots from overwriting the typed price,
                // because OnSnapShotPublished only recalculates for other price sources.
                if (this.Handicap != Core.Handicap.LastPrice)
                {
                    this.Handicap = Core.Handicap.LastPrice;
                    // The tip shows only while NextTimeNoTip reads true, and the flag is then
                    // saved as false, so it appears once until the setting is set true again.
                    if (SettingService.Read<bool>("NextTimeNoTip"))
                    {
                        MessageBox.Info("手动修改涨停价后，挂牌价会被自动修改为【最新价】！", "挂牌价切换成功");
                        SettingService.Save("NextTimeNoTip", false);
                    }

                }
            }
        }

        //界面挂单
        private async Task OnEntrust(string flag)
        {
            // These three checks return before any request is built; EntrustPrice and
            // EntrustAmount are read through .Value afterwards.
            if (this.CurrentCode == null)
            {
                MessageBox.Warn("请先输入合约！", "&gt;_&lt;");
                return;
            }
            if (this.EntrustPrice == null)
            {
                MessageBox.Warn("委托价格不能为空！", "&gt;_&lt;");
                return;
            }
            if (this.EntrustAmount == null)
            {
                MessageBox.Warn("委托数量不能为空！", "&gt;_&lt;");
                return;
            }

            // flag must have at least two characters, otherwise indexing throws.
            char entrustBS = flag[0];
            char entrustOC = flag[1];

            //存在今仓且下单方式为平仓时，弹出选择平今或者平旧的弹框
            if (entrustBS == '1' && HasTodayDrop(_ContractCode))
            {
                // The matching hold and today's unfilled quantity on the same side are gathered
                // with an exact ContractCode match: '0' as second flag character pairs short holds
                // with buy-frozen orders, '1' pairs long holds with sell-frozen orders, and any
                // other value leaves hold null.
                FutuQryHoldResponse hold = null;
                int todayFrozen = 0;
                if (entrustOC == '0')
                {
                    hold = FutuUser.TradeData.HoldInfos.FirstOrDefault(e => e.ContractCode == _ContractCode.ContractCode && IsShortPosition(e));
                    todayFrozen = FutuUser.TradeData.EntrustInfos.Where(e => e.ContractCode == _ContractCode.ContractCode && IsTodayBuyFrozen(e)).Sum(e => e.EntrustAmount - e.BusinessAmount);
                }
                else if (entrustOC == '1')
                {
                    hold = FutuUser.TradeData.HoldInfos.FirstOrDefault(e => e.ContractCode == _ContractCode.ContractCode && IsLongPosition(e));
                    todayFrozen = FutuUser.TradeData.EntrustInfos.Where(e => e.ContractCode == _ContractCode.ContractCode && IsTodaySellFrozen(e)).Sum(e => e.EntrustAmount - e.BusinessAmount);
                }

                // With no hold found, the whole quantity goes out as one order with the first flag
                // character unchanged.
                int restAmount = 0;
                if (hold == null)
                {
                    restAmount = this.EntrustAmount.Value;
                }
                else
                {
                    // Example: TodayHoldAmount 3, todayFrozen 1 and EnableAmount 6 give
                    // todayRestAmount 2 and oldRestAmount 4.
                    int todayRestAmount = hold.TodayHoldAmount - todayFrozen;
                    int oldRestAmount = hold.EnableAmount - todayRestAmount;

                    // Continuing with EntrustAmount 5: today first, the first order takes
                    // min(2,5)=2 with direction '3' and 3 remain; otherwise it takes min(4,5)=4
                    // with direction '1' and 1 remains. When the preferred part is 0 or less, the
                    // whole amount goes in one order with the other direction.
                    if (this.TodayPositionFirst)
                    {
                        if (todayRestAmount > 0)
                        {
                            restAmount = Math.Min(todayRestAmount, this.EntrustAmount.Value);
                            entrustBS = '3';
                        }
                        else
                        {
                            restAmount = this.EntrustAmount.Value;
                            entrustBS = '1';
                        }
                    }
                    else
                    {
                        if (oldRestAmount > 0)
                        {
                            restAmount = Math.Min(oldRestAmount, this.EntrustAmount.Value);
                            entrustBS = '1';
                        }
                        else
                        {
                            restAmount = this.EntrustAmount.Value;
                            entrustBS = '3';
                        }
                    }
                }

                // Codes are set in the CTP form here; the S1 branch below maps them.
                FutuEntrustRequest req = new FutuEntrustRequest(this.FutuUser)
                {
                    FrontId = FutuUser.FrontId,
                    SessionId = FutuUser.SessionId,
                    ExchangeType = _ContractCode.ExchangeType,
                    ContractCode = _ContractCode.ContractCode,
                    HedgeType = this.HedgeFlag,
                    EntrustBS = entrustOC,
                    FuturesDirection = entrustBS,
                    EntrustPrice = this.EntrustPrice.Value,
                    EntrustAmount = restAmount
                };
                // HedgeType, EntrustBS and FuturesDirection are mapped with
                // FutuDictionaryHelper.CTP2HS for the S1 API; the other fields pass unchanged.
                if (this.FutuUser.Api.ApiType == ApiType.S1) //S1接口需地址转换
                {
                    req.HedgeType = FutuDictionaryHelper.CTP2HS<char>("HedgeType", req.HedgeType);
                    req.EntrustBS = FutuDictionaryHelper.CTP2HS<char>("EntrustBS", req.EntrustBS);
                    req.FuturesDirection = FutuDictionaryHelper.CTP2HS<char>("FuturesDirection", req.FuturesDirection);
                }
                // On error nothing more is sent; the second part is only attempted after the first
                // reply has no error.
                Reply<FutuEntrustResponse> reply = await this.FutuUser.Api.Entrust(req);
                if (reply.HasError)
                {
                    MessageBox.Error($"平仓失败！请统一处理平仓，错误信息：{reply.ErrorInfo}", "错误");
                    return;
                }

                // Non-zero only when Math.Min capped the first part; in the other branches
                // restAmount equals EntrustAmount, so no second order follows.
                int remainAmount = this.EntrustAmount.Value - restAmount;
                if (remainAmount > 0)
                {
                    // The remainder goes with the direction opposite to the preference: '1' when
                    // today comes first, '3' otherwise.
                    req = new FutuEntrustRequest(this.FutuUser)
                    {
                        FrontId = FutuUser.FrontId,
                        SessionId = FutuUser.SessionId,
                        ExchangeType = _ContractCode.ExchangeType,
                        ContractCode = _ContractCode.ContractCode,
                        HedgeType = this.HedgeFlag,
                        EntrustBS = entrustOC,
                        FuturesDirection = this.TodayPositionFirst ? '1' : '3',
                        EntrustPrice = this.EntrustPrice.Value,
                        EntrustAmount = remainAmount
                    };
                    if (this.FutuUser.Api.ApiType == ApiType.S1) //S1接口需地址转换
                    {
                        req.HedgeType = FutuDictionaryHelper.CTP2HS<char>("HedgeType", req.HedgeType);
                        req.EntrustBS = FutuDictionaryHelper.CTP2HS<char>("EntrustBS", req.EntrustBS);
                        req.FuturesDirection = FutuDictionaryHelper.CTP2HS<char>("FuturesDirection", req.FuturesDirection);
                    }
                    reply = await this.FutuUser.Api.Entrust(req);
                    if (reply.HasError)
                    {
                        // The first part already got a reply without error, so the message reports
                        // only the quantity of this second part.
                        MessageBox.Error($"平仓失败！委托数量：{remainAmount}，请统一处理平仓，错误信息：{reply.ErrorInfo}", "错误");
                        return;
                    }
                }

                MessageBox.Info("委托成功！", "委托成功");
            }
            else
            {
                // Any other flag, or a contract HasTodayDrop does not match, goes as one request
                // carrying the full EntrustAmount and both flag characters unchanged.
                FutuEntrustRequest req = new FutuEntrustRequest(this.FutuUser)
                {
                    FrontId = FutuUser.FrontId,
                    SessionId = FutuUser.SessionId,
                    ExchangeType = _ContractCode.ExchangeType,
                    ContractCode = _ContractCode.ContractCode,
                    HedgeType = this.HedgeFlag,
                    EntrustBS = entrustOC,
                    FuturesDirection = entrustBS,
                    EntrustPrice = this.EntrustPrice.Value,
                    EntrustAmount = this.EntrustAmount.Value
                };
                if (this.FutuUser.Api.ApiType == ApiType.S1) //S1接口需地址转换
                {
                    req.HedgeType = FutuDictionaryHelper.CTP2HS<char>("HedgeType", req.HedgeType);
                    req.EntrustBS = FutuDictionaryHelper.CTP2HS<char>("EntrustBS", req.EntrustBS);
                    req.FuturesDirection = FutuDictionaryHelper.CTP2HS<char>("FuturesDirection", req.FuturesDirection);
                }
                Reply<FutuEntrustResponse> reply = await this.FutuUser.Api.Entrust(req);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "错误");
                    return;
                }
                MessageBox.Info("委托成功！", "委托成功");
            }
        }


        /// <summary>
        /// 委托界面快捷键
        /// </summary>
        /// <param name="e"></param>
        private void OnTradeGridKeyDown(KeyEventArgs e)
        {
            // Shielded keys leave the event unhandled and skip both shortcut checks below.
            if (ShortcutHandleHelper.ShouldShield(e))
            {
                //屏蔽掉所有快捷键
                return;
            }
            IShortcut shortcut = ShortcutService.FindShortcut(e);
            // Only shortcuts of type 整体 are examined; ctrl+Q and ctrl+W move focus backward and
            // forward and mark the event handled.
            if (shortcut != null && shortcut.Type == "整体")
            {
                switch (shortcut.Key)
                {
                    case "ctrl+Q":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case "ctrl+W":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                }
            }
            string shortcut2 = ShortcutHelper.GetShortcut(e);
            // Tab is handled here only if no shortcut above marked the event handled, and moves
            // focus to the next element.
            if (e.Handled == false)
            {
                if (shortcut2 == "Tab")
                {
                    MoveFocusHelper.MoveNextFocus(e);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void OnSnapShotPublished(Object sender, QuoteSnapshot snapshot)
        {
            //行情变化时刷新
            if (this.CurrentCode != null && snapshot.ProdCode == this.CurrentCode.ProdCode)
            {
                // Pushes for other codes are ignored; Snapshot is replaced before
                // UpdateFutureQuote and Calculate, which both read it.
                this.Snapshot = snapshot;
                UpdateFutureQuote();

                // With LastPrice the price stays where GetQuantityDefault or the user left it;
                // other price sources follow every push.
                if (this.Handicap != Core.Handicap.LastPrice)
                {
                    Calculate();
                }
            }


        }




        /// <summary>
        /// 挂牌价切换时重设价格
        /// </summary>
        private void OnHandicapChanged()
        {
            // Saved as the enum name so ReadSetting can parse it back with Enum.Parse.
            SettingService.Save("FutuFlashTradeView_Handicap", Handicap.ToString());
            if (this.Handicap != Handicap.LastPrice && this.CurrentCode != null)
            {
                Calculate();
            }
        }

        /// <summary>
        /// 偏移量切换时重设价格
        /// </summary>
        private void OnPriceOffsetChanged()
        {
            SettingService.Save("FutuFlashTradeView_PriceOffset", PriceOffset);
            if (this.Handicap != Core.Handicap.LastPrice && this.CurrentCode != null)
            {
                Calculate();
            }
        }

        /// <summary>
        /// Any new price, including null, recomputes EnableBuyOpenAmount and EnableSellOpenAmount.
        /// </summary>
        private void OnEntrustPriceChanged()
        {
            //调整可开单数量
            UpdateEnableAmount();
        }

        /// <summary>
        /// 更新报价显示
        /// </summary>
        private void UpdateFutureQuote()
        {
            // A cleared snapshot also clears the displayed quote.
            if (this.Snapshot == null)
            {
                this.FutureQuote = null;
            }
            else
            {
                // An existing quote object is updated field by field instead of replaced;
                // _ContractCode must be non-null since its PriceTick is copied in both branches.
                if (this.FutureQuote == null)
                {
                    this.FutureQuote = new FutureQuote()
                    {
                        ContractCode = this.Snapshot.ProdCode,
                        ContractName = this.Snapshot.Name,
                        LastPrice = (Double)this.Snapshot.LastPrice,
                        Change = (Double)this.Snapshot.Change,
                        ChangePct = (Double)this.Snapshot.ChangePct,
                        UpPrice = (Double)this.Snapshot.UpPrice,
                        DownPrice = (Double)this.Snapshot.DownPrice,
                        PriceTick = this._ContractCode.PriceTick
                    };
                }
                else
                {
                    this.FutureQuote.ContractCode = this.Snapshot.ProdCode;
                    this.FutureQuote.ContractName = this.Snapshot.Name;
                    this.FutureQuote.LastPrice = (Double)this.Snapshot.LastPrice;
                    this.FutureQuote.Change = (Double)this.Snapshot.Change;
                    this.FutureQuote.ChangePct = (Double)this.Snapshot.ChangePct;
                    this.FutureQuote.UpPrice = (Double)this.Snapshot.UpPrice;
                    this.FutureQuote.DownPrice = (Double)this.Snapshot.DownPrice;
                    this.FutureQuote.PriceTick = this._ContractCode.PriceTick;
                }

                // Bid and Offer come from the first level only, and keep their previous values
                // when the snapshot has no level on that side.
                if (this.Snapshot.BidInfos.Count > 0)
                {
                    var tmp = this.Snapshot.BidInfos[0];
                    this.FutureQuote.Bid = new FutureQuoteLevel()
                    {
                        Price = (Double)tmp.Price,
                        Amount = tmp.Amount
                    };
                }

                if (this.Snapshot.OfferInfos.Count > 0)
                {
                    var tmp = this.Snapshot.OfferInfos[0];
                    this.FutureQuote.Offer = new FutureQuoteLevel()
                    {
                        Price = (Double)tmp.Price,
                        Amount = tmp.Amount
                    };
                }
            }
        }

        /// <summary>
        /// 读取配置（只读一次，所以放这儿）
        /// </summary>
        private void ReadSetting()
        {
            // Values go through the setters, so each setting is saved back and the Handicap and
            // PriceOffset callbacks run.
            this.HedgeFlag = SettingService.Read<char>("FutuFlashTradeView_HedgeFlag");
            // Enum.Parse throws if the stored string is null or not a Handicap name.
            this.Handicap = (Handicap)System.Enum.Parse(typeof(Handicap), SettingService.Read<String>("FutuFlashTradeView_Handicap"));
            this.PriceOffset = SettingService.Read<Int32>("FutuFlashTradeView_PriceOffset");
            this.TodayPositionFirst = SettingService.Read<Boolean>("FutuFlashTradeView_TodayPositionFirst");
            // PriceTick stays 1 until GetProductItem copies the contract's tick.
            this.PriceTick = 1;

#pragma warning disable 618
            // The handler receives pushes for every code and filters by CurrentCode itself.
            QuaberixContext.QuoteAdapter.OnPublished += OnSnapShotPublished;
#pragma warning restore 618
        }

        /// <summary>
        /// 清空所有数据
        /// </summary>
        private void ClearData()
        {
            // _ContractCode, _LastCode and the subscription are left as they were; setting
            // EntrustPrice to null below also zeroes the openable amounts through
            // UpdateEnableAmount.
            this.CurrentCode = null;
            this.Snapshot = null;
            this.FutureQuote = null;
            this.EntrustPrice = default(Double?);
            this.EntrustAmount = default(Int32?);
        }

        /// <summary>
        /// 获取账户
        /// </summary>
        private void OnAccountChanged()
        {
            // Only the first balance record is used; with none, both balances keep their previous
            // values.
            var balance = FutuUser.TradeData.BalanceInfos.FirstOrDefault();
            if (balance != null)
            {
                this.EnableBalance = balance.TotalAsset;
                this.TotalBalance = balance.TotalBalance;
            }
        }


        /// <summary>
        /// 更新可开数量（以实时持仓、报单信息的查询了为准）
        /// </summary>
        private void UpdateEnableAmount()
        {           
            if (this._ContractCode != null)
            {
                // A missing, zero or negative price gives no openable quantity.
                if (this.EntrustPrice == null || this.EntrustPrice <= 0)
                {
                    this.EnableBuyOpenAmount = this.EnableSellOpenAmount = 0;
                    return;
                }
                // A price outside DownPrice..UpPrice returns without touching the amounts, so the
                // previous values stay on screen.
                if (this.EntrustPrice > this.UpPrice || this.EntrustPrice < this.DownPrice)
                {
                    return;
                }
                // Example: price 4000 and Multiplier 10 give 40000 per lot; with EnableBalance
                // 100000 and LongMarginRatio 0.1, floor(100000 / 4000) = 25 lots.
                var price = this.EntrustPrice.Value * this._ContractCode.Multiplier;
                // A ratio of 0 or below gives 0 instead of a division by zero.
                if (this._ContractCode.LongMarginRatio > 0)
                {
                    this.EnableBuyOpenAmount = (int)Math.Floor(this.EnableBalance / (price * this._ContractCode.LongMarginRatio));
                }
                else
                {
                    this.EnableBuyOpenAmount = 0;
                }
                if (this._ContractCode.ShortMarginRatio > 0)
                {
                    this.EnableSellOpenAmount = (int)Math.Floor(this.EnableBalance / (price * this._ContractCode.ShortMarginRatio));
                }
                else
                {
                    this.EnableSellOpenAmount = 0;
                }
            }
            else
            {
                this.EnableBuyOpenAmount = this.EnableSellOpenAmount = 0;
            }
        }

        /// <summary>
        /// 平仓合约能力 (以实时持仓、报单信息的查询了为准)
        /// </summary>
        private void GetSellCloseAmount()
        {
            // Long holds feed EnableSellCloseAmount and short holds EnableBuyCloseAmount; only the
            // first matching hold of each side is read, and codes are compared ignoring case.
            if (this.CurrentCode == null)
            {
                this.EnableSellCloseAmount = 0;
                this.EnableBuyCloseAmount = 0;
                return;
            }
            //卖出平仓
            FutuQryHoldResponse hold = this.FutuUser.TradeData.HoldInfos.FirstOrDefault(e => String.Equals(e.ContractCode, this.CurrentCode.ProdCode, StringComparison.OrdinalIgnoreCase) && IsLongPosition(e));
            if (hold != null)
            {
                this.EnableSellCloseAmount = hold.EnableAmount;
            }
            else
            {
                this.EnableSellCloseAmount = 0;
            }

            //买入平仓
            hold = this.FutuUser.TradeData.HoldInfos.FirstOrDefault(e => String.Equals(e.ContractCode, this.CurrentCode.ProdCode, StringComparison.OrdinalIgnoreCase) && IsShortPosition(e));
            if (hold != null)
            {
                this.EnableBuyCloseAmount = hold.EnableAmount;
            }
            else
            {
                this.EnableBuyCloseAmount = 0;
            }
        }

        /// <summary>
        /// 获取合约信息并切换行情订阅
        /// </summary>
        private void GetProductItem()
        {
            //获取调用合约信息
            FutuQryContractCodeResponse item = FutuTradeData.ContractCodes.FirstOrDefault(e => String.Equals(e.ContractCode, this.CurrentCode.ProdCode, StringComparison.OrdinalIgnoreCase));
            // An unknown code clears CurrentCode and throws; OnCurrentCodeChanged catches it and
            // shows the message.
            if (item == null)
            {
                this.CurrentCode = null;
                throw new Exception("合约代码不存在！");
            }
            // _ContractCode is only replaced on success, so after a failed lookup it still holds
            // the previous contract.
            this._ContractCode = item;
            this.PriceTick = item.PriceTick;
            //通知其他界面切换合约
            PublishMarketCode(this.CurrentCode);

        }

        /// <summary>
        /// 刷新行情
        /// </summary>
        private void GetQuantityDefault()
        {
            // Snapshot is null when no quote is available for the code.
            this.Snapshot = QuoteHelper.GetSnapshot(this.CurrentCode.ProdCode, this.CurrentCode.MarketCode);

            if (this.Snapshot == null)
            {
                //清除之前的报价信息
                this.DownPrice = 0;
                // Without a snapshot the limits open to 0..99999 and EntrustPrice 0, which sets
                // both openable amounts to 0.
                this.UpPrice = 99999;
                this.EntrustPrice = 0;
            }
            else
            {
                // Clearing the price first zeroes the openable amounts before the limits change;
                // the later assignment recomputes them against the new limits.
                this.EntrustPrice = null;
                this.DownPrice = (Double)this.Snapshot.DownPrice;
                this.UpPrice = (Double)this.Snapshot.UpPrice;

                // LastPrice copies the snapshot's last price once; other sources go through
                // Calculate.
                if (this.Handicap == Core.Handicap.LastPrice)
                {
                    this.EntrustPrice = (Double)(this.Snapshot.LastPrice);
                }
                else
                {
                    Calculate();
                }
            }

            //更新报价界面显示
            UpdateFutureQuote();
        }

        /// <summary>
        /// 默认委托数量
        /// </summary>
        private void GetEntrustPriceDefault()
        {
            this.EntrustAmount = 1;
        }

        /// <summary>
        /// 计算与设置挂牌价
        /// </summary>
        private void Calculate()
        {
            if (this.Snapshot != null)
            {
                // The side is always EntrustBS.Buy, whatever order is sent later; PriceOffset is
                // applied as OffsetType.Value together with PriceTick.
                Double priceD = QuoteHelper.GetHandicapPrice(this.Snapshot, this.Handicap, EntrustBS.Buy, OffsetType.Value, this.PriceOffset, this.PriceTick);
                // CorrectPrice may adjust priceD in place against the snapshot before it becomes
                // EntrustPrice.
                QuoteHelper.CorrectPrice(this.Snapshot, ref priceD);
                this.EntrustPrice = priceD;
            }
        }


        /// <summary>
        /// 刷新行情的订阅
        /// </summary>
        private void UpdateSnapShot()
        {
            //退订
            if (this._LastCode != null)
            {
                // The previous code is dropped first; reselecting the same code unsubscribes and
                // then subscribes it again.
                QuaberixContext.QuoteAdapter.Subscribe(this._LastCode, this, SubscribeType.UnSubscribe);
            }

            //订阅合约
            QuaberixContext.QuoteAdapter.Subscribe(this.CurrentCode, this, SubscribeType.Quote);
            //记录上次订阅的合约
            this._LastCode = this.CurrentCode;
        }


        /// <summary>
        /// 推送行情
        /// </summary>
        /// <param name="quoteCode"></param>
        private void PublishMarketCode(QuoteCode quoteCode, bool onlyRefreshMarket = false)
        {
            // Views sharing this GroupId receive the code; IsOnlyRefreshMarket is false as called
            // from GetProductItem.
            H5QuoteCodeMessage msg = new H5QuoteCodeMessage() { QuoteCode = quoteCode, IsOnlyRefreshMarket = onlyRefreshMarket };
            msg.GroupId = this.GroupId;
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msg);
        }

        /// <summary>
        /// 接受其他插件推送的状态栏
        /// </summary>
        /// <param name="param"></param>
        private void OnRecivedParam(PluginTransferInfo info)
        {
            // Follows OnOpened's code steps without reloading settings or balance; a null
            // SelectCode throws on the next line.
            this.CurrentCode = info.SelectCode;
            this.CurrentCodeText = this.CurrentCode.ProdCode;
            OnCurrentCodeChanged();
        }


    }
}
