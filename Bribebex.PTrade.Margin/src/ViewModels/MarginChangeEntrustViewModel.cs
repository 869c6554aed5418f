/*
 * Runs a dialog that changes the price of an existing margin order. It cancels the order and then
 * places a new order at the new price for the quantity that the cancel withdrew. The constructor
 * seeds the fields from the queried order, and OnOpened loads the price step and precision.
 * OkCommand checks the input and calls Resend, which sends the cancel and sets waitFlag. A deal
 * return or an entrust update on a background thread then reaches OnNewEntrustUpdate, or Resend's
 * 10-second timeout fires. Whichever first clears waitFlag under locker handles the outcome and
 * closes the dialog. IsIdle is false while a cancel is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Bribebex.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared creation gives every resolution its own instance, so the order, price and wait
    /// state of one dialog are never seen by another.
    /// </summary>
    [Export("MarginChangeEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class MarginChangeEntrustViewModel : Plugin
    {
        /// <summary>
        /// 买入限价
        /// </summary>
        protected double LimitBuyPrice
        {
            get
            {
                // Read from settings on every access, so a changed setting applies at the next
                // check. It is a fraction applied as PreClose * (1 + value) in
                // CheckQuotationUpValid.
                return SettingService.Read<double>(Constant.PRICE_BUY_LIMIT);
            }
        }

        /// <summary>
        /// 卖出限价
        /// </summary>
        protected double LimitSellPrice
        {
            get
            {
                // Also a fraction, applied as PreClose * (1 - value) to orders that are not buys.
                return SettingService.Read<double>(Constant.PRICE_SELL_LIMIT);
            }
        }

        /// <summary>
        /// 是否限制价格
        /// </summary>
        protected virtual bool  NeedLimitPrice
        {
            get
            {
                // When false, OkCommand skips the previous-close range check, but the up/down
                // limit check in OnNewEntrustUpdate still runs.
                return SettingService.Read<bool>("NeedLimitPrice");
            }
        }

        /// <summary>
        /// Guards waitFlag, which Resend's timeout and the background-thread message handlers both
        /// test and clear.
        /// </summary>
        protected readonly object locker;

        /// <summary>
        /// True from just before the cancel is sent until one party claims the result; only the
        /// party that flips it to false goes on.
        /// </summary>
        protected bool waitFlag = false;

        /// <summary>
        /// Holds '1' or '0' depending on the ConfirmRegisteFlag setting and is sent as
        /// RegisteSureFlag on the new order.
        /// </summary>
        protected char registeFlag;

        /// <summary>
        /// 原委托价格
        /// </summary>
        private double _OldEntrustPrice;
        /// <summary>
        /// Fixed at open; OkCommand compares NewEntrustPrice to it to reject an unchanged price.
        /// </summary>
        public double OldEntrustPrice
        {
            get
            {
                return _OldEntrustPrice;
            }
            set
            {
                _OldEntrustPrice = value;
            }
        }

        /// <summary>
        /// 行情面板
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue<IQuotationPanel>(() => QuotationPanel); }
            set { SetValue<IQuotationPanel>(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 未成交数量
        /// </summary>
        public int NotTradedAmount
        {
            get { return GetValue<int>(() => NotTradedAmount); }
            set { SetValue<int>(() => NotTradedAmount, value); }
        }

        /// <summary>
        /// 新委托价格
        /// </summary>
        public double? NewEntrustPrice
        {
            // Nullable because the price input can be empty; OkCommand treats null as 0 and
            // rejects it.
            get { return GetValue<double?>(() => NewEntrustPrice); }
            set { SetValue<double?>(() => NewEntrustPrice, value); }
        }

        /// <summary>
        /// 原委托信息
        /// </summary>
        public MarginEntrustQryResponse EntrustInfo
        {
            get { return GetValue<MarginEntrustQryResponse>(() => EntrustInfo); }
            set { SetValue<MarginEntrustQryResponse>(() => EntrustInfo, value); }
        }

        /// <summary>
        /// 标的合约代码
        /// </summary>
        public QuoteCode StockCodeKey
        {
            get { return GetValue<QuoteCode>(() => StockCodeKey); }
            set { SetValue<QuoteCode>(() => StockCodeKey, value); }
        }

        /// <summary>
        /// 价格精度
        /// </summary>
        public int PricePrecision
        {
            get { return GetValue<int>(() => PricePrecision); }
            set { SetValue<int>(() => PricePrecision, value); }
        }

        /// <summary>
        /// 价格最小变化单位
        /// </summary>
        public double EntrustPriceInterval
        {
            get { return GetValue<double>(() => EntrustPriceInterval); }
            set { SetValue<double>(() => EntrustPriceInterval, value); }
        }

        /// <summary>
        /// 改单信息
        /// </summary>
        public string Message
        {
            get { return GetValue<string>(() => Message); }
            set { SetValue<string>(() => Message, value); }
        }
        public MarginChangeEntrustViewModel(MarginEntrustQryResponse  entrustInfo)
        {
            locker = new object();
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("StockMarketViewModel");
            EntrustInfo = entrustInfo;
            OldEntrustPrice = entrustInfo.EntrustPrice;
            NewEntrustPrice = entrustInfo.EntrustPrice;
            // For example, 1000 entrusted with 300 traded gives 700. The re-send does not use this
            // value; it uses the amount reported by the cancel result.
            NotTradedAmount = entrustInfo.EntrustAmount - entrustInfo.BusinessAmount;
            // Used for the snapshot lookup in OnOpened and published to the quotation listeners.
            StockCodeKey = MarketExchangeTypeHelper.StockInfoToQuoteCode(entrustInfo.StockCode, entrustInfo.ExchangeType);
            registeFlag = SettingService.Read<bool>("ConfirmRegisteFlag") ? '1' : '0';
            // Publishes the code so subscribers of H5QuoteCodeMessage switch to this order's
            // instrument.
            ListenQuotation_Con(StockCodeKey);
        }
        public override async void OnOpened()
        {
            // Awaited first because the fallback precision below is derived from the
            // EntrustPriceInterval that this call sets.
            await GetPricePrecision(EntrustInfo);
            // Stays at 2 when StockCodeKey is null.
            PricePrecision = 2;
            if (StockCodeKey != null)
            {
                QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                if (quoteSnapshot != null && quoteSnapshot.MarketInfo != null)
                {
                    PricePrecision = quoteSnapshot.MarketInfo.PricePrecision;
                }
                else
                {
                    // Without snapshot market info, the precision follows the price step, which is
                    // 0.01 unless the query succeeded.
                    PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
                }
            }
            //委托价格
            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Subscribe((obj) =>
            {
                // Only while idle, so a price picked during a pending cancel cannot change the
                // price that OnNewEntrustUpdate is about to send.
                if (IsIdle && obj.EventType == StockMarketEventType.Price)
                {
                    NewEntrustPrice = obj.Price;
                    FocusedElement = FocusedElement.EntrustPrice;
                }
            }, null, ThreadOption.BackgroundThread);
            FocusedElement = FocusedElement.EntrustPrice;
        }
        protected override void RegisterMessages()
        {
            // Deal returns count only for this fund account with AssetProp '7' and RealType '2'.
            // Entrust updates count only for this account, AssetProp '7', the two listed node
            // types and status '5' or '6'.
            base.RegisterMessages();
            //成交回报
            SubscribeMessage<DealReturnMessage>(OnDealReturnRec, (msg) => msg.DealReturn.FundAccount == CreUser.FundAccount && msg.AssetProp == '7' && msg.DealReturn.RealType == '2', ThreadOption.BackgroundThread);
            //委托更新
            SubscribeMessage<MarginEntrustUpdateMessage>(OnEntrustUpdateRec, (msg) => msg.FundAccount == CreUser.FundAccount && msg.AssetProp == '7' && (CreUser.NodeType == NodeType.仓管 || CreUser.NodeType == NodeType.主席) && (msg.EntrustStatus == '6' || msg.EntrustStatus == '5'), ThreadOption.BackgroundThread);
        }
        public DelegateCommand OkCommand => new DelegateCommand(async () =>
        {
            // A null price becomes 0 here, so empty input and non-positive values are both
            // rejected before .Value is read below.
            if ((NewEntrustPrice ?? 0) <= 0)
            {
                MessageBox.Info("委托价格输入错误！", "系统提示");
                return;
            }
            // Compares the doubles exactly, so any different value passes, however small the
            // difference.
            if (OldEntrustPrice == NewEntrustPrice.Value)
            {
                MessageBox.Info("价格不能与原委托价格相同！", "系统提示");
                return;
            }
            // This checks against the previous close. The up/down limit check runs only after the
            // cancel is confirmed.
            if (NeedLimitPrice)
            {
                if (!CheckQuotationUpValid(EntrustInfo, NewEntrustPrice.Value))
                {
                    return;
                }
            }
            await Resend();
        });
        /// <summary>
        /// Closes with false, while every path that ends the change flow closes with true.
        /// </summary>
        public DelegateCommand CancelCommand => new DelegateCommand(() =>
        {
            TryClose(false);
        });
        private void ListenQuotation_Con(QuoteCode stockCode)
        {
            H5QuoteCodeMessage quoteMessage = new H5QuoteCodeMessage { QuoteCode = stockCode };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(quoteMessage);
        }
        /// <summary>
        /// 获取价格精度
        /// </summary>
        private async Task GetPricePrecision(MarginEntrustQryResponse entrustInfo)
        {
            // Default step that stays in place if the query below returns an error.
            EntrustPriceInterval = 0.01;
            SecuCodeEnterRequest secuCodeEnterRequest = new SecuCodeEnterRequest(CreUser)
            {
                EntrustProp = entrustInfo.EntrustProp,
                AssetProp = CreUser.AssetProp,
                StockCode = entrustInfo.StockCode,
                EntrustBs = entrustInfo.EntrustBS,
                ExchangeType = entrustInfo.ExchangeType,
                CashGroupProp = entrustInfo.CashGroupProp
            };
            Reply<InputConfirmResponse> replay = await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(secuCodeEnterRequest);
            if (!replay.HasError)
            {
                // The step depends on the stock type from the reply, the exchange type and the
                // user's node type.
                EntrustPriceInterval = TradeHelper.GetPriceStep(replay.Response.StockType, entrustInfo.ExchangeType, CreUser.NodeType);
            }
        }
        /// <summary>
        /// 重新委托
        /// </summary>
        private async Task Resend()
        {
            // Setting this to false makes the message handlers accept matching messages and stops
            // the price subscription from overwriting NewEntrustPrice.
            IsIdle = false;
            Message = "正在撤单...";
            // Set before the cancel is sent, so a reply that arrives before the await returns is
            // still claimed.
            lock (locker)
            {
                waitFlag = true;
            }
            // The single cancel goes through the batch withdraw call as a one-item list.
            List<MarginWithdrawRequest> withdrawList = new List<MarginWithdrawRequest>();
            MarginWithdrawRequest marginWithdrawRequest = new MarginWithdrawRequest(CreUser)
            {
                EntrustNo = EntrustInfo.EntrustNo,
                AssetProp = CreUser.AssetProp,
                ExchangeType = EntrustInfo.ExchangeType,
                EntrustType = EntrustInfo.EntrustType,
                EntrustProp = EntrustInfo.EntrustProp,
                EntrustBS = EntrustInfo.EntrustBS,
            };
            withdrawList.Add(marginWithdrawRequest);
            Reply<BatchWithdrawResponse> response = await CreUser.BatchWithdraw(withdrawList);
            // A failed send never reaches the handlers, so this path resets the state itself and
            // closes.
            if(response.HasError)
            {
                Message = string.Empty;
                IsIdle = true;
                MessageBox.Error(response.ErrorInfo, "系统提示");
                TryClose(true);
                return;
            }
            Message = "已发送撤单，查询撤单中...(等待10秒)";
            // Handlers may run during this wait; if they finish, IsIdle is true again and nothing
            // below runs.
            await Task.Delay(10000);
            if (!IsIdle)
            {
                lock (locker)
                {
                    // A handler claimed the result first and will close the dialog, so the timeout
                    // does nothing.
                    if (!waitFlag)
                    {
                        return;
                    }
                    waitFlag = false;
                }
                Message = string.Empty;
                IsIdle = true;
                MessageBox.Error("未返回撤单结果，请查看委托查询!", "系统提示");
                TryClose(true);
            }
        }
        /// <summary>
        /// 新委托回报
        /// </summary>
        private async Task OnNewEntrustUpdate(char realStatus, int withdrawAmount)
        {
            // Claims the result. A second message for the same cancel, or a message after the
            // timeout, finds waitFlag false and returns at once.
            lock (locker)
            {
                if (!waitFlag)
                {
                    return;
                }
                waitFlag = false;
            }
            // '0' is the only status that leads to a new order. Entrust updates always arrive here
            // as '0'.
            if (realStatus == '0')
            {
                Message = "委托已返回，确认成交数量...";
                // If the price falls outside the up/down limits, an error is shown and no new
                // order is sent, yet the dialog still closes with the original order cancelled.
                if (CheckQuotationDownValid(EntrustInfo, NewEntrustPrice.Value))
                {
                    // The amount is the quantity the cancel confirmation reports withdrawn, not
                    // NotTradedAmount from when the dialog opened nor EntrustInfo's untraded part,
                    // which fills queued ahead of the cancel may not have reached yet; a part
                    // filled in between is not sent again.
                    int entrustAmount = withdrawAmount;
                    Reply<EntrustResponse> rep = await SendNewEntrust(EntrustInfo, entrustAmount, NewEntrustPrice.Value);
                    if (rep.HasError)
                    {
                        MessageBox.Error(rep.ErrorInfo, "系统提示");
                    }
                    else if (SettingService.Read<bool>("EntrustSucessMessageBox"))
                    {
                        MessageBox.Success($"改单成功！\r\n合约编号:{GetEntrustNoView(rep.Response.EntrustNo)} ", "系统提示");
                    }
                }
            }
            else
            {
                // '2' gets its own message; every other status gets the generic failure message.
                if (realStatus == '2')
                {
                    MessageBox.Error("合约已成交，无需操作！", "系统提示");
                }
                else
                {
                    MessageBox.Error("合约委托失败！", "系统提示");
                }
            }
            // Every path that claimed waitFlag ends here, so the dialog always returns to idle and
            // closes.
            Message = string.Empty;
            IsIdle = true;
            TryClose(true);
            return;
        }
        /// <summary>
        /// 发送新委托请求
        /// </summary>
        private async Task<Reply<EntrustResponse>> SendNewEntrust(MarginEntrustQryResponse entrustInfo, int entrustAmount, double entrustPrice)
        {
            // Copies every field of the original order, including CompactId and CashGroupProp,
            // except the amount and price.
            MarginEntrustRequest marginEntrustRequest = new MarginEntrustRequest(CreUser)
            {
                AssetProp = CreUser.AssetProp,
                ExchangeType = entrustInfo.ExchangeType,
                StockCode = entrustInfo.StockCode,
                EntrustAmount = entrustAmount,
                EntrustPrice = entrustPrice,
                EntrustBs = entrustInfo.EntrustBS,
                EntrustProp = entrustInfo.EntrustProp,
                EntrustType = entrustInfo.EntrustType,
                CompactId = entrustInfo.CompactId,
                CashGroupProp = entrustInfo.CashGroupProp,
                RegisteSureFlag = registeFlag
            };
            Reply<EntrustResponse> rep = await CreUser.Api.MarginEntrust(marginEntrustRequest);
            return rep;
        }

        /// <summary>
        /// 检测合约价格有效性
        /// </summary>
        private bool CheckQuotationDownValid(MarginEntrustQryResponse entrustInfo, double entrustPrice)
        {
            // Applies only to A-share orders of EntrustType '9', and only when the
            // up/down price limit setting is on.
            if (entrustInfo.EntrustProp == Constant.DEAL_ENTRUST_PROP && entrustInfo.EntrustType == '9' && SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_ENABLE_UP_DOWN_PRICE))
            {
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrustInfo.ExchangeType);
                QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(entrustInfo.StockCode, marketCode);
                // With no snapshot the check passes, so a missing quote does not block the order.
                if (quoteSnapshot != null)
                {
                    // A limit of 0 is treated as not set. For example, with UpPrice 11.00 a price
                    // of 11.05 is rejected; with UpPrice 0 only DownPrice is checked.
                    if ((quoteSnapshot.UpPrice > 0 && entrustPrice.DoubleGreaterThan(Convert.ToDouble(quoteSnapshot.UpPrice))) || (quoteSnapshot.DownPrice > 0 && entrustPrice.DoubleLessThan(Convert.ToDouble(quoteSnapshot.DownPrice))))
                    {
                        MessageBox.Error("不能委托无效价格的合约！", "系统提示");
                        return false;
                    }
                }
            }
            return true;
        }
        private bool CheckQuotationUpValid(MarginEntrustQryResponse entrustInfo, double entrustPrice)
        {
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrustInfo.ExchangeType);
            QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(entrustInfo.StockCode, marketCode);
            // With no snapshot or a PreClose of 0, no range can be worked out, so the user
            // decides. Yes allows the order; any other answer returns focus to the price input.
            if (quoteSnapshot == null || quoteSnapshot.PreClose == 0)
            {
                var result = MessageBox.Confirm("无法获取合约前收盘价格，是否无视合约涨跌幅限制继续委托?", "系统提示");
                if (result == MessageBoxResult.Yes)
                {
                    return true;
                }
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            bool isLimit = false;
            // '1' is checked as a buy; every other EntrustBS value is checked as a sell.
            if (entrustInfo.EntrustBS == '1')
            {
                // For example, PreClose 10.00 with LimitBuyPrice 0.1 gives a maximum of 11.00, so
                // 11.01 is rejected and 11.00 passes.
                double buyLimitMax = Convert.ToDouble(quoteSnapshot.PreClose) * (1 + LimitBuyPrice);
                if (entrustPrice.DoubleGreaterThan(buyLimitMax))
                {
                    isLimit = true;
                }
            }
            else
            {
                // For example, PreClose 10.00 with LimitSellPrice 0.1 gives a minimum of 9.00, so
                // 8.99 is rejected.
                double sellLimitMin = Convert.ToDouble(quoteSnapshot.PreClose) * (1 - LimitSellPrice);
                if (entrustPrice.DoubleLessThan(sellLimitMin))
                {
                    isLimit = true;
                }
            }
            if (isLimit)
            {
                MessageBox.Error("新委托价格超出昨收盘价涨跌幅限制!", "系统提示");
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            return true;
        }
        /// <summary>
        /// 当前用户成交回报
        /// </summary>
        /// <param name="msg"></param>
        private async void OnDealReturnRec(DealReturnMessage msg)
        {
            // The cancel is matched by its WithdrawNo equal to the original EntrustNo. Math.Abs
            // makes the withdrawn amount positive whatever its sign in the return.
            if (!IsIdle && EntrustInfo != null && msg.DealReturn.WithdrawNo == EntrustInfo.EntrustNo)
            {
                await OnNewEntrustUpdate(msg.DealReturn.RealStatus, Math.Abs(msg.DealReturn.BusinessAmount));
            }
        }

        private async void OnEntrustUpdateRec(MarginEntrustUpdateMessage msg)
        {
            // Matched by the order's own EntrustNo and ignored while idle, so an update after the
            // timeout or for another order has no effect.
            if (!IsIdle && EntrustInfo != null && msg.EntrustInfo.EntrustNo == EntrustInfo.EntrustNo)
            {
                // Entrust updates are filtered in RegisterMessages to status '5' or '6' and are
                // always passed on as '0', so either status counts as a confirmed cancel and leads
                // to a re-send of what the order has left untraded now.
                char status = '0';
                // For example, an EntrustAmount of 1000 with a BusinessAmount of 400 in the update
                // re-sends 600.
                await OnNewEntrustUpdate(status, msg.EntrustInfo.EntrustAmount - msg.BusinessAmount);
            }
        }
    }
}
