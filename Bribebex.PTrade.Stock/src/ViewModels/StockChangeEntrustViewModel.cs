/*
 * Changes the price of an open order by cancelling it and then placing a new order for the
 * untraded amount. The constructor seeds prices and quantities from the queried order and
 * publishes its quote code. OnOpened works out the price step and precision and starts filling the
 * price from market clicks. OkCommand checks the price, then ReWithdrawAsync sends the cancel and
 * waits up to ten seconds. The first of a matching deal return, a matching entrust update or that
 * timeout claims waitFlag under locker, and only that one finishes the change and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.Threading.Tasks;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared creation gives each change dialog its own instance, so the state of one order's
    /// change never leaks into another.
    /// </summary>
    [Export("StockChangeEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockChangeEntrustViewModel : Plugin
    {
        #region 构造和属性

        /// <summary>
        /// Guards waitFlag, which the cancel timeout and the two background-thread reply handlers
        /// can all reach at once.
        /// </summary>
        protected readonly object locker = new object();
        /// <summary>
        /// Set just before the cancel is sent; whichever path first finds it true clears it and
        /// owns the outcome, so the re-entry or timeout message runs at most once per cancel.
        /// </summary>
        protected bool waitFlag = false;

        /// <summary>
        /// 限价买入价格
        /// </summary>
        protected double LimitBuyPrice
        {
            get
            {
                return SettingService.Read<double>(Constant.PRICE_BUY_LIMIT);
            }
        }
        /// <summary>
        /// 限价卖出价格
        /// </summary>
        protected double LimitSellPrice
        {
            get
            {
                return SettingService.Read<double>(Constant.PRICE_SELL_LIMIT);
            }
        }
        /// <summary>
        /// Virtual so a derived dialog can turn off the previous-close band check done in
        /// ChangeEntrustAsync.
        /// </summary>
        protected virtual bool NeedLimitPrice
        {
            get
            {
                return SettingService.Read<bool>(Constant.IS_PRICE_LIMIT);
            }
        }
        /// <summary>
        /// Plain property holding the order's original price; ChangeEntrustAsync compares against
        /// it to reject an unchanged price.
        /// </summary>
        public double OldEntrustPrice { get; set; }

        public IQuotationPanel QuotationPanel
        {
            get { return GetValue<IQuotationPanel>(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        /// <summary>
        /// Remaining quantity shown to the user; ReEntrustAsync recomputes the same difference from
        /// EntrustInfo rather than reading this property.
        /// </summary>
        public int NotTradedAmount
        {
            get { return GetValue<int>(() => NotTradedAmount); }
            set { SetValue(() => NotTradedAmount, value); }
        }

        /// <summary>
        /// Nullable so an empty price box can be told apart from a typed zero; both are rejected
        /// before any cancel is sent.
        /// </summary>
        public double? NewEntrustPrice
        {
            get { return GetValue<double?>(() => NewEntrustPrice); }
            set { SetValue(() => NewEntrustPrice, value); }
        }

        public EntrustQryResponse EntrustInfo
        {
            get { return GetValue<EntrustQryResponse>(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }

        public QuoteCode StockCodeKey
        {
            get { return GetValue<QuoteCode>(() => StockCodeKey); }
            set { SetValue(() => StockCodeKey, value); }
        }
        public int PricePrecision
        {
            get { return GetValue<int>(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }
        public double EntrustPriceInterval
        {
            get { return GetValue<double>(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        public string Message
        {
            get { return GetValue<string>(() => Message); }
            set { SetValue(() => Message, value); }
        }

        /// <summary>
        /// Assumes entrustInfo is not null; every field below is read from it directly.
        /// </summary>
        public StockChangeEntrustViewModel(EntrustQryResponse entrustInfo)
        {
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            this.EntrustInfo = entrustInfo;
            this.OldEntrustPrice = entrustInfo.EntrustPrice;
            this.NewEntrustPrice = entrustInfo.EntrustPrice;
            // For example, 1000 ordered with 300 already filled leaves 700 to place again after
            // the cancel.
            NotTradedAmount = entrustInfo.EntrustAmount - entrustInfo.BusinessAmount;
            StockCodeKey = MarketExchangeTypeHelper.StockInfoToQuoteCode(entrustInfo.StockCode, entrustInfo.ExchangeType);
            // Announces the order's quote code on the event bus as soon as the dialog is built.
            PublishHKQuoteMessage(StockCodeKey);

        }
        #endregion
        #region 基类重写

        /// <summary>
        /// async void, so the caller does not wait for the price-step query before the dialog is
        /// used.
        /// </summary>
        public async override void OnOpened()
        {
            // Must finish before SetPricePrecision, whose fallback reads the EntrustPriceInterval
            // set here.
            await QueryEntrustPriceInterval(EntrustInfo);
            SetPricePrecision();
            // Market price events overwrite the new price only while the dialog is idle; see
            // UpDateEntrustPrice.
            EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>()
                .Subscribe(arg => UpDateEntrustPrice(arg), null, ThreadOption.BackgroundThread);
            FocusedElement = FocusedElement.EntrustPrice;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Both reply streams are filtered to this account and handled on background threads,
            // which is why waitFlag needs the lock.
            SubscribeMessage<DealReturnMessage>(arg => OnDealReturnMessage(arg), arg => Filter(arg), ThreadOption.BackgroundThread);
            SubscribeMessage<SecuEntrustUpdateMessage>(arg => OnEntrustUpdateMessage(arg), arg => Filter(arg), ThreadOption.BackgroundThread);
        }

        #endregion
        #region 按钮
        /// <summary>
        /// Every read creates a new command that runs the whole change flow.
        /// </summary>
        public DelegateCommand OkCommand
        {
            get { return new DelegateCommand(async () => await ChangeEntrustAsync()); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(() => TryClose(false)); }
        }
        #endregion

        #region 事件Begin


        /// <summary>
        /// 改单
        /// </summary>
        /// <returns></returns>
        private async Task ChangeEntrustAsync()
        {
            // A null price makes the first comparison false, so the explicit null test is what
            // catches an empty box.
            if (NewEntrustPrice <= 0 || NewEntrustPrice == null)
            {
                MessageBox.Info("请输入委托价格!", "提示");
                return;
            }
            else if (OldEntrustPrice == NewEntrustPrice.Value)
            {
                MessageBox.Info("委托价格没有改变!请输入你要修改的委托价格.", "提示");
                return;
            }

            // Only the previous-close band is checked here; the exchange up/down limits are
            // checked later in ReEntrustAsync, after the cancel.
            if (NeedLimitPrice && (!LimitPriceBuySellByMarketInfo(EntrustInfo, NewEntrustPrice.Value)))
            {
                return;
            }

            // The new order is not placed here; it is placed by ReEntrustAsync once a cancel reply
            // arrives.
            await ReWithdrawAsync();
        }

        private void PublishHKQuoteMessage(QUABERIX.Common.Models.QuoteCode quoteCode)
        {
            var message = new H5QuoteCodeMessage();
            message.QuoteCode = quoteCode;

            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>()
                .Publish(message);
        }
        /// <summary>
        /// 查询改单价格精度
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task QueryEntrustPriceInterval(EntrustQryResponse entrustInfo)
        {
            // The Stock Connect exchange types G and S use a fixed tick of 0.001. Other markets start at 0.01 and use the
            // step from the stock info query only if that query succeeds.
            if (entrustInfo.ExchangeType == Constant.DICT_EXCHANGE_TYPE_G || entrustInfo.ExchangeType == Constant.DICT_EXCHANGE_TYPE_S)
            {
                this.EntrustPriceInterval = 0.001;
            }
            else
            {
                this.EntrustPriceInterval = 0.01;
                InputConfirmRequest request = new InputConfirmRequest(SecuUser);
                request.ExchangeType = entrustInfo.ExchangeType;
                request.StockCode = entrustInfo.StockCode;
                request.EntrustProp = entrustInfo.EntrustProp;
                request.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(entrustInfo.ExchangeType);

                var company = CompanyService.Instance.GetCompany(SecuUser);
                var reply = await company.GetStockInfo(request);

                if (!reply.HasError)
                {
                    // Stays at the 0.01 default when the stock info query returns an error.
                    this.EntrustPriceInterval = TradeHelper.GetPriceStep(reply.Response.StockType, entrustInfo.ExchangeType, SecuUser.NodeType);
                }
            }
        }

        /// <summary>
        /// Precision is 2 by default, the snapshot's own market precision when a snapshot with
        /// MarketInfo exists, and otherwise derived from EntrustPriceInterval.
        /// </summary>
        private void SetPricePrecision()
        {
            PricePrecision = 2;
            if (StockCodeKey != null)
            {
                var shot = QuoteHelper.GetSnapshot(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
                if (shot != null && shot.MarketInfo != null)
                {
                    PricePrecision = shot.MarketInfo.PricePrecision;
                    return;
                }
                // Reached only when no usable snapshot was found; with a null StockCodeKey the
                // value stays 2.
                PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
            }
        }

        /// <summary>
        /// Ignored while a change is in progress so a market click cannot alter the price that will
        /// be re-entered.
        /// </summary>
        private void UpDateEntrustPrice(StockMarketMessage msg)
        {
            if (IsIdle && msg.EventType == StockMarketEventType.Price)
            {
                NewEntrustPrice = msg.Price;

                FocusedElement = FocusedElement.EntrustPrice;
            }

        }


        /// <summary>
        /// 撤单
        /// </summary>
        /// <returns></returns>
        private async Task ReWithdrawAsync()
        {
            // Marking the dialog busy is what lets the reply handlers act; they return early while
            // IsIdle is true.
            IsIdle = false;
            Message = "正在撤单，请稍候...";

            // Armed before the cancel is sent so a reply arriving quickly still finds the flag
            // set.
            lock (locker)
            {
                waitFlag = true;
            }

            var withdrawInfos = new List<WithdrawRequest>();
            var withdrawInfo = new WithdrawRequest(SecuUser) { EntrustNo = EntrustInfo.EntrustNo, EntrustProp = EntrustInfo.EntrustProp, ExchangeType = EntrustInfo.ExchangeType, PtEntrustSrc = TradeMenuId };
            withdrawInfos.Add(withdrawInfo);

            // A single cancel is sent through the batch call as a one-item list.
            var reply = await SecuUser.BatchWithdraw(withdrawInfos);

            // An error here leaves waitFlag true, but IsIdle is set back to true, so later replies
            // are dropped by the handlers.
            if (reply.HasError)
            {
                Message = string.Empty;
                IsIdle = true;
                MessageBox.Error(reply.ErrorInfo, "提示");
                TryClose(true);
                return;
            }

            Message = "已发送撤单指令,请稍候...";

            // Gives the reply handlers ten seconds to complete the change before the timeout
            // message below.
            await Task.Delay(10000);


            // IsIdle is already true if a handler finished within the wait; in that case nothing
            // more happens here.
            if (!IsIdle)
            {
                // If a handler already claimed the flag it is still working, such as awaiting the
                // new order, so the timeout yields to it.
                lock (locker)
                {
                    if (!waitFlag)
                        return;
                    waitFlag = false;
                }

                Message = string.Empty;
                IsIdle = true;
                MessageBox.Error("长时间未收到撤单回报,请关闭窗口并点击刷新按钮确认状态!", "提示");
                TryClose(true);
            }
        }

        /// <summary>
        /// 重新委托
        /// </summary>
        /// <param name="realStatus"></param>
        /// <returns></returns>
        private async Task ReEntrustAsync(char realStatus)
        {
            // Only the first caller after a cancel proceeds; duplicate replies or a late timeout
            // find the flag false and return.
            lock (locker)
            {
                if (!waitFlag)
                    return;
                waitFlag = false;
            }

            // '0' is also what OnEntrustUpdateMessage passes, so an order update with status 5 or
            // 6 leads straight to re-entry.
            if (realStatus == '0')
            {
                Message = "正在委托,请稍候...";

                // The cancel has already gone through, so failing this check closes the dialog
                // without a new order.
                if (!LimitPriceBuySellByPriceLimit(EntrustInfo, NewEntrustPrice.Value))
                {
                    Message = string.Empty;
                    IsIdle = true;
                    TryClose(true);
                    return;
                }

                // Re-entry uses the quantity left after fills, e.g. 1000 ordered minus 300 filled
                // gives 700.
                int newEntrustAmount = EntrustInfo.EntrustAmount - EntrustInfo.BusinessAmount;
                var reply = await HKEntrustTAsync(EntrustInfo, newEntrustAmount, NewEntrustPrice.Value);

                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                    Message = string.Empty;
                    IsIdle = true;
                    TryClose(true);
                    return;
                }

                // The success box is shown only when the user setting asks for it; otherwise the
                // dialog just closes.
                if (SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS))
                {
                    MessageBox.Success(string.Format("委托成功! 委托编号为{0}", GetEntrustNoView(reply.Response.EntrustNo)), "提交委托");
                }
            }
            else if (realStatus == '2')
            {
                // For this status the new order is not placed and the user is told the change
                // failed.
                MessageBox.Error("撤单成功,改单失败.", "提示");
            }
            else
            {
                // Any other status stops the change and asks the user to refresh.
                MessageBox.Error("撤单异常,已停止改单,请刷新查询.", "提示");
            }

            // Every path that gets past the flag check, except the early returns above, ends here,
            // making the dialog idle and closing it with true.
            Message = string.Empty;
            IsIdle = true;
            TryClose(true);
        }
        #endregion

        #region 提交毫秒改单


        /// <summary>
        /// 港股通委托改单接口
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustPrice"></param>
        /// <returns></returns>
        private async Task<Reply<EntrustResponse>> HKEntrustTAsync(EntrustQryResponse entrustInfo, int entrustAmount, double entrustPrice)
        {
            // Stock Connect orders (G, S) go through HKEntrust and also carry MaxPriceLevels. All other
            // markets use the plain Entrust call.
            if (entrustInfo.ExchangeType == Constant.DICT_EXCHANGE_TYPE_G ||
                entrustInfo.ExchangeType == Constant.DICT_EXCHANGE_TYPE_S)
            {
                var request = new EntrustRequest(SecuUser)
                {
                    ExchangeType = entrustInfo.ExchangeType,
                    StockCode = entrustInfo.StockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustInfo.EntrustBS,
                    EntrustProp = entrustInfo.EntrustProp,
                    MaxPriceLevels = entrustInfo.MaxPriceLevels,
                    PtEntrustSrc = TradeMenuId
                };

                // Stock Connect orders go through the HK entrust call with MaxPriceLevels copied
                // from the original order.
                return await SecuUser.Api.HKEntrust(request);
            }
            else
            {
                var request = new EntrustRequest(SecuUser)
                {
                    StockCode = entrustInfo.StockCode,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPrice,
                    EntrustBs = entrustInfo.EntrustBS,
                    EntrustProp = entrustInfo.EntrustProp,
                    ExchangeType = entrustInfo.ExchangeType,
                    PtEntrustSrc = TradeMenuId
                };

                return await SecuUser.Api.Entrust(request);
            }
        }

        #endregion
        #region 回报业务

        /// <summary>
        /// Cancels a single order through SecuApiService, building the same fields as the batch
        /// request in ReWithdrawAsync.
        /// </summary>
        private async Task<Reply<WithdrawResponse>> WithdrawAsync(EntrustQryResponse entrustInfo)
        {
            WithdrawRequest request = new WithdrawRequest(SecuUser) { EntrustNo = entrustInfo.EntrustNo, EntrustProp = entrustInfo.EntrustProp, ExchangeType = entrustInfo.ExchangeType, PtEntrustSrc = TradeMenuId };

            return await SecuUser.SecuApiService.Withdraw(request);
        }
        /// <summary>
        /// 成交回报(及普通回报)
        /// </summary>
        /// <param name="obj"></param>
        private async void OnDealReturnMessage(DealReturnMessage obj)
        {
            // Replies that arrive before OK is pressed, or after the change has finished, are
            // ignored.
            if (IsIdle || EntrustInfo == null)
            {
                return;
            }
            // Matched on WithdrawNo against the original order number, and the reply's RealStatus
            // chooses the branch in ReEntrustAsync.
            if (obj.DealReturn.WithdrawNo == EntrustInfo.EntrustNo)
            {
                //撤单回报处理
                await ReEntrustAsync(obj.DealReturn.RealStatus);
            }
        }
        /// <summary>
        /// Passes only deal returns for this user's fund account that have AssetProp '0' and
        /// RealType '2'.
        /// </summary>
        private bool Filter(DealReturnMessage msg)
        {
            return msg.DealReturn.FundAccount == SecuUser.FundAccount &&
                msg.AssetProp == '0' &&
                msg.DealReturn.RealType == '2';
        }
        /// <summary>
        /// 更新委托信息(包含状态及成交量)
        /// </summary>
        /// <param name="msg"></param>
        private async void OnEntrustUpdateMessage(SecuEntrustUpdateMessage msg)
        {
            if (IsIdle || EntrustInfo == null)
            {
                return;
            }
            if (msg.EntrustInfo.EntrustNo == EntrustInfo.EntrustNo)
            {
                // The update carries no status for ReEntrustAsync, so '0' is passed, which means
                // re-entry.
                char status = '0';
                await ReEntrustAsync(status);
            }
        }
        /// <summary>
        /// Passes only updates for this fund account with AssetProp '0', and only when the user's
        /// node type is 港股 or 港股通 and the entrust status is '6' or '5'; all else returns false.
        /// </summary>
        private bool Filter(SecuEntrustUpdateMessage msg)
        {
            if (msg.FundAccount == SecuUser.FundAccount && msg.AssetProp == '0')
            {
                if (SecuUser.NodeType == NodeType.港股 || SecuUser.NodeType == NodeType.港股通)
                {
                    return msg.EntrustStatus == '6' || msg.EntrustStatus == '5';
                }
            }
            return false;
        }

        #endregion

        #region Copy过来校验价格+

        /// <summary>
        /// Checks the new price against a band around the previous close, using the limit
        /// percentages from settings.
        /// </summary>
        private bool LimitPriceBuySellByMarketInfo(EntrustQryResponse entrustInfo, double entrustPrice)
        {
            var market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrustInfo.ExchangeType);
            var snapshot = QuoteHelper.GetSnapshot(entrustInfo.StockCode, market);
            // With no snapshot or a zero previous close there is no band to check, so the user
            // decides; answering no returns focus to the price box.
            if (snapshot == null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("当前行情没有找到该股票,请自行确定该价格是否有效!", "提示") == MessageBoxResult.Yes)
                {
                    return true;
                }
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            bool limitPrice = false;

            if (entrustInfo.EntrustBS == '1')
            {
                // For a buy ('1'), e.g. PreClose 10 and LimitBuyPrice 0.1 give 11, so 11.05 is
                // rejected.
                double buyMaxPrice = (double)snapshot.PreClose * (1 + LimitBuyPrice);

                if (entrustPrice.DoubleGreaterThan(buyMaxPrice))
                {
                    limitPrice = true;
                }
            }
            else
            {
                // Any side other than '1' is treated as a sell, e.g. PreClose 10 and
                // LimitSellPrice 0.1 give 9, so 8.99 is rejected.
                double sellMinPrice = (double)snapshot.PreClose * (1 - LimitSellPrice);

                //卖出    
                if (entrustPrice.DoubleLessThan(sellMinPrice))
                {
                    limitPrice = true;
                }
            }

            if (limitPrice)
            {
                MessageBox.Error("输入价格超出范围", "提示");
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs only when the up/down price setting is on; with no snapshot the price passes.
        /// </summary>
        private bool LimitPriceBuySellByPriceLimit(EntrustQryResponse entrustInfo, double entrustPrice)
        {
            if (SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_ENABLE_UP_DOWN_PRICE))
            {
                string market = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(entrustInfo.ExchangeType);
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(entrustInfo.StockCode, market);
                if (snapshot != null)
                {
                    // A zero UpPrice or DownPrice means that side is not checked, so a missing
                    // limit never blocks the order.
                    if ((snapshot.UpPrice > decimal.Zero && entrustPrice.DoubleGreaterThan((double)snapshot.UpPrice)) || (snapshot.DownPrice > decimal.Zero && entrustPrice.DoubleLessThan(((double)snapshot.DownPrice))))
                    {
                        MessageBox.Error("输入价格超出范围", "提示");
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
