/*
 * Backs a dialog that places an algorithmic scheme order for one stock. When it opens, it gets the
 * group's AlgoBarService, fills the option lists with defaults and picks an account. Property
 * setters are chained, so changing the account, direction, price, balance or amount recalculates
 * the order size and the buyable or sellable quantity. Code selection, and prices picked in the
 * embedded quotation panel, feed QuoteCode and EntrustPrice. EntrustCommand checks the inputs,
 * packs the strategy parameters and one AlgoSchemeStock, and sends them through SchemeOrderAsync;
 * on success it sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("AlgoEntrustNorthEastViewModel", typeof(IPlugin))]
    // The new-scheme dialog that the north-east algo tool's scheme list (group 175) builds by this name.
    [Export("NortheastAlgoQueryScheme", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoEntrustNorthEastViewModel : Plugin, IEntrustPanel
    {
        /// <summary>
        /// Resolves the shared "StockMarketViewModel" plugin from IoC and casts it to the quotation
        /// panel hosted by this dialog; UpdateGroup later keeps that panel on the same group.
        /// </summary>
        public AlgoEntrustNorthEastViewModel()
        {
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("StockMarketViewModel");
        }

        #region 属性
        #region AlgoBarService
        /// <summary>
        /// Per-group service shared between dialog instances; it holds the last selected user and
        /// the tool menu id used when building the order request.
        /// </summary>
        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }
        #endregion
        #region IEntrustPanel
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        #endregion
        #region IQuoteCodePanel
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public ObservableCollection<IUser> UserList
        {
            get { return GetValue(() => UserList); }
            set { SetValue(() => UserList, value); }
        }

        public IUser CurrUser
        {
            get { return GetValue(() => CurrUser); }
            // Remembers the chosen account in the service, so the next dialog in this group
            // preselects it, then rebuilds the direction list for the account's asset property.
            // The buyable or sellable quantity is refreshed only when the typed code still matches
            // the selected quote.
            set { SetValue(() => CurrUser, value, async () =>
                {
                    Service.LastSelectedUser = CurrUser;
                    ResetEntrustDirection();
                    if (IsQuoteCodeMatched())
                    {
                        if (EntrustBS == '1') RefreshEnableBuyAmount();
                        else await RefreshEnableSellAmountAsync();
                    }
                }); }
        }

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public ObservableCollection<object> EntrustDirectionList
        {
            get { return GetValue(() => EntrustDirectionList); }
            set { SetValue(() => EntrustDirectionList, value); }
        }

        public string EntrustDirection
        {
            get { return GetValue(() => EntrustDirection); }
            set
            {
                SetValue(() => EntrustDirection, value, async () =>
                {
                    // EntrustBS becomes '1' when the current direction, formatted with resource
                    // 134742, appears in resource 134720, and '2' otherwise; the rest of the class
                    // treats '1' as the buy side for quantity refreshes.
                    EntrustBS = StringResources.Get(134720).Contains(string.Format(StringResources.Get(134742), EntrustDirection)) ? '1' : '2';
                    if (IsQuoteCodeMatched())
                    {
                        if (EntrustBS == '1') RefreshEnableBuyAmount();
                        else await RefreshEnableSellAmountAsync();
                    }
                });
            }
        }

        /// <summary>
        /// '1' selects EnableBuyAmount and '2' selects EnableSellAmount in AdjustAmount and in the
        /// refresh calls.
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public List<object> PriceTypeList
        {
            get { return GetValue(() => PriceTypeList); }
            set { SetValue(() => PriceTypeList, value); }
        }

        /// <summary>
        /// '1' is the first PriceTypeList entry, and the order then sends an InsPrice of 0; '0'
        /// sends EntrustPrice.
        /// </summary>
        public char PriceType
        {
            get { return GetValue(() => PriceType); }
            set { SetValue(() => PriceType, value); }
        }

        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set
            {
                SetValue(() => EntrustPrice, value, () =>
                {
                    // The buyable quantity is refreshed here whatever the direction, because it
                    // divides by the price.
                    if (IsQuoteCodeMatched()) RefreshEnableBuyAmount();
                    // In Balance mode the amount is derived from the balance: balance 5 at price
                    // 12.5 gives 5 × 10000 / 12.5 = 4000, which is then passed through
                    // Utility.Round with 100. A zero price gives 0 instead of a division by zero.
                    // In Quantity mode the balance follows the amount instead.
                    if (AmountType == AlgoAmountType.Balance)
                        EntrustAmount = DoubleHelper.DoubleEquals(EntrustPrice, 0d) ? 0 : Utility.Round((int)(EntrustBalance * 10000d / EntrustPrice), 100);
                    else EntrustBalance = EntrustAmount * EntrustPrice / 10000d;
                });
            }
        }

        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set
            {
                SetValue(() => EntrustBalance, value, () =>
                {
                    // Only Balance mode derives the amount here, and the EntrustAmount setter only
                    // derives the balance in Quantity mode, so the pair never updates each other
                    // in a loop.
                    if (AmountType == AlgoAmountType.Balance)
                        EntrustAmount = DoubleHelper.DoubleEquals(EntrustPrice, 0d) ? 0 : Utility.Round((int)(EntrustBalance * 10000d / EntrustPrice), 100);
                });
            }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set
            {
                SetValue(() => EntrustAmount, value, () =>
                {
                    // Quantity mode example: 3000 shares at price 10 give a balance of 3000 × 10 /
                    // 10000 = 3.
                    if (AmountType == AlgoAmountType.Quantity)
                        EntrustBalance = EntrustAmount * EntrustPrice / 10000d;
                });
            }
        }

        public List<AlgoAmountType> AmountTypeList
        {
            get { return GetValue(() => AmountTypeList); }
            set { SetValue(() => AmountTypeList, value); }
        }

        /// <summary>
        /// Decides which of EntrustBalance and EntrustAmount the user types and which one is
        /// derived; it also decides the input that gets focus in AdjustAmount and in the
        /// zero-amount check.
        /// </summary>
        public AlgoAmountType AmountType
        {
            get { return GetValue(() => AmountType); }
            set { SetValue(() => AmountType, value); }
        }

        public double EnableBuyAmount
        {
            get { return GetValue(() => EnableBuyAmount); }
            set { SetValue(() => EnableBuyAmount, value); }
        }

        public double EnableSellAmount
        {
            get { return GetValue(() => EnableSellAmount); }
            set { SetValue(() => EnableSellAmount, value); }
        }

        public List<object> TimeTypeList
        {
            get { return GetValue(() => TimeTypeList); }
            set { SetValue(() => TimeTypeList, value); }
        }

        public string TimeType
        {
            get { return GetValue(() => TimeType); }
            set { SetValue(() => TimeType, value); }
        }

        /// <summary>
        /// MinTime, MaxTime, StartTime and EndTime are HHmmss values stored as integers, for
        /// example 91000 for 09:10:00.
        /// </summary>
        public int MinTime
        {
            get { return GetValue(() => MinTime); }
            set { SetValue(() => MinTime, value); }
        }

        public int MaxTime
        {
            get { return GetValue(() => MaxTime); }
            set { SetValue(() => MaxTime, value); }
        }

        public int StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        public int DurationTime
        {
            get { return GetValue(() => DurationTime); }
            set { SetValue(() => DurationTime, value); }
        }

        public AlgoStragyType StragyType
        {
            get { return GetValue(() => StragyType); }
            set { SetValue(() => StragyType, value); }
        }

        public List<object> TradeStyleList
        {
            get { return GetValue(() => TradeStyleList); }
            set { SetValue(() => TradeStyleList, value); }
        }

        public string TradeStyle
        {
            get { return GetValue(() => TradeStyle); }
            set { SetValue(() => TradeStyle, value); }
        }

        public double MarketShare
        {
            get { return GetValue(() => MarketShare); }
            set { SetValue(() => MarketShare, value); }
        }

        public List<object> RelativePriceList
        {
            get { return GetValue(() => RelativePriceList); }
            set { SetValue(() => RelativePriceList, value); }
        }

        public string RelativePrice
        {
            get { return GetValue(() => RelativePrice); }
            set { SetValue(() => RelativePrice, value); }
        }

        public List<object> ChangeTypeList
        {
            get { return GetValue(() => ChangeTypeList); }
            set { SetValue(() => ChangeTypeList, value); }
        }

        public string ChangeType
        {
            get { return GetValue(() => ChangeType); }
            set { SetValue(() => ChangeType, value); }
        }

        public double ChangeValue
        {
            get { return GetValue(() => ChangeValue); }
            set { SetValue(() => ChangeValue, value); }
        }
        #endregion
        #endregion
        
        #region 重写方法
        public override void OnOpened()
        {
            base.OnOpened();
            // Service has to be assigned before InitData, because InitUserList reads
            // Service.LastSelectedUser and the CurrUser setter writes it.
            Service = AlgoBarService.GetAlgoBarServiceInstance(GroupId);
            InitData();
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Forwards the group change to the embedded quotation panel, so its selections stay
            // tied to this dialog's group.
            QuotationPanel.UpdateGroup(groupId);
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Price clicks arrive on a background thread after the base FilterMessage check;
            // OnStockMarketMessage handles only the SelectPrice events.
            SubscribeMessage<StockMarketMessage>(OnStockMarketMessage, FilterMessage, ThreadOption.BackgroundThread);
        }
        #endregion

        #region Commands
        public ICommand QuoteCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Takes a local copy, so the awaited refresh and the later lines all use the
                    // same quote even if QuoteCode changes in the meantime.
                    var quoteCode = QuoteCode;
                    if (quoteCode == null) return;

                    // Publishes the code with this GroupId so that other panels in the group
                    // follow the selection.
                    PublishQuoteCode(quoteCode);
                    ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteCode.MarketCode);
                    // The sell quantity is awaited first. Assigning EntrustPrice afterwards
                    // triggers its setter, which refreshes the buy quantity at the new last price.
                    await RefreshEnableSellAmountAsync();
                    EntrustPrice = QuoteHelper.GetLastPrice(quoteCode.ProdCode, quoteCode.MarketCode);
                    FocusedElement = FocusedElement.EntrustPriceInput;
                });
            }
        }

        public ICommand StockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand(OnStockCodeChanged);
            }
        }

        /// <summary>
        /// 调整买卖数量
        /// </summary>
        public ICommand AdjustCommand
        {
            get
            {
                return new DelegateCommand<int>(AdjustAmount);

            }
        }

        /// <summary>
        /// 委托下单
        /// </summary>
        public ICommand EntrustCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // IsIdle blocks a second submit while an order is in flight; it is cleared
                    // before the request and restored in finally.
                    if (!IsIdle) return;

                    if (CurrUser == null)
                    {
                        MessageBox.Info("请选择委托账户");
                        return;
                    }

                    if (!IsQuoteCodeMatched())
                    {
                        MessageBox.Info("请选择标的");
                        FocusedElement = FocusedElement.StockCodeInput;
                        return;
                    }

                    // Each validation stops at the first failure and moves focus to the input the
                    // user must fill.
                    if (EntrustPrice == 0)
                    {
                        MessageBox.Info("请输入委托价格");
                        FocusedElement = FocusedElement.EntrustPriceInput;
                        return;
                    }

                    if (EntrustAmount == 0)
                    {
                        MessageBox.Info("请输入委托数量");
                        FocusedElement = AmountType == AlgoAmountType.Balance ? FocusedElement.EntrustBalanceInput : FocusedElement.EntrustAmountInput;
                        return;
                    }

                    IsIdle = false;

                    // The strategy parameters are sent as strings; the numeric fields use default
                    // ToString formatting.
                    var strategyParams = new Dictionary<string, string>();
                    strategyParams.Add("Stragy", EnumHelper.GetDescription(StragyType));
                    strategyParams.Add("StartTime", StartTime.ToString());
                    strategyParams.Add("EndTime", EndTime.ToString());
                    strategyParams.Add("TimeType", TimeType);
                    strategyParams.Add("DurationTime", DurationTime.ToString());
                    strategyParams.Add("TradeStyle", TradeStyle);
                    strategyParams.Add("MarketShare", MarketShare.ToString());
                    strategyParams.Add("RelativePrice", RelativePrice);
                    strategyParams.Add("ChangeType", ChangeType);
                    strategyParams.Add("ChangeValue", ChangeValue.ToString());

                    // 投资组合算法下单stock参数
                    var schemeStocks = new List<AlgoSchemeStock>()
                    {
                        new AlgoSchemeStock
                        {
                           // The order holds a single stock. With PriceType '1' the price is sent
                           // as 0, otherwise the entered price is sent.
                           ReportCode = StockCode,                         // 证券代码
                           MarketNo = ExchangeType,                        // 交易所类型
                           EntrustDirection = EntrustDirection,            // 委托方向
                           EntrustPriceType = PriceType,                   // 价格类型
                           InsPrice = PriceType == '1' ? 0 : EntrustPrice, // 建仓均价
                           StockTargetType = '2',                          // 标的类型
                           InsAmount = EntrustAmount,                      // 建仓数量
                           BusinClass = '1'                                // 业务分类
                        }
                    };

                    try
                    {
                        var reply = await SchemeOrderAsync(CurrUser, (int)StragyType, strategyParams, schemeStocks);
                        // A reply with an error keeps the dialog open and shows the server's error
                        // text.
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo);
                            IsIdle = true;
                            return;
                        }

                        IsIdle = true;
                        // DialogResult is set to true only after a reply without an error.
                        DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        MessageBox.Error(ex.Message);
                    }
                    finally
                    {
                        // Runs after the error, success and exception paths alike, so the command
                        // becomes usable again on every outcome.
                        IsIdle = true;
                    }
                });
            }
        }
        #endregion

        #region Private Methods
        private void InitData()
        {
            InitUserList();
            // Each list item is an anonymous object whose Key is the displayed text and whose
            // Value is the value bound to the matching property.
            PriceTypeList = new List<object> 
            { 
                new { Key = "对手价", Value = '1' }, 
                new { Key = "指定价", Value = '0' } 
            };
            PriceType = '1';
            AmountTypeList = new List<AlgoAmountType> 
            { 
                AlgoAmountType.Quantity, 
                AlgoAmountType.Balance 
            };
            AmountType = AlgoAmountType.Quantity;
            TimeTypeList = new List<object> 
            { 
                new { Key = "时间(A股9:25-14:57，港股9:30-16:00)", Value = "时间" }, 
                new { Key = "成交量(全天)", Value = "成交量" } 
            };
            TimeType = "时间";
            MinTime = 91000;
            MaxTime = 153000;
            EndTime = 145000;
            // The start time is the current clock time as HHmmss, capped at EndTime. For example,
            // 10:30:15 gives 103015, while any time after 14:50:00 gives 145000.
            StartTime = Math.Min(ObjectHelper.CastTo<int>(DateTime.Now.ToString("HHmmss")), EndTime);
            StragyType = AlgoStragyType.TWAP;
            TradeStyleList = new List<object> 
            { 
                new { Key = "市价", Value = "市价" }, 
                new { Key = "限价", Value = "限价" }, 
                new { Key = "挂买一", Value = "挂买一" }, 
                new { Key = "对盘价", Value = "对盘价" }, 
                new { Key = "挂卖一", Value = "挂卖一" } 
            };
            TradeStyle = "挂买一";
            MarketShare = 33;
            RelativePriceList = new List<object> 
            { 
                new { Key = "相对挂单价", Value = "相对挂单价" }, 
                new { Key = "相对成交价", Value = "相对成交价" }, 
                new { Key = "市价", Value = "市价" }, 
                new { Key = "限价", Value = "限价" }, 
                new { Key = "挂买一", Value = "挂买一" }, 
                new { Key = "对盘价", Value = "对盘价" }, 
                new { Key = "挂卖一", Value = "挂卖一" } 
            };
            RelativePrice = "相对挂单价";
            ChangeTypeList = new List<object> 
            { 
                new { Key = "不变", Value = "不变" }, 
                new { Key = "Tick", Value = "Tick" }, 
                new { Key = "元", Value = "元" } 
            };
            ChangeType = "不变";
        }

        private void InitUserList()
        {
            var userList = new List<IUser>();
            userList.AddRange(MultiAccountService.Instance.MultiSecuUsers);
            userList.AddRange(MultiAccountService.Instance.MultiCreUsers);
            UserList = new ObservableCollection<IUser>(userList);
            // Restores the last user when that user is still among the accounts; otherwise it
            // falls back to the first entry, which requires at least one account. Assigning
            // CurrUser runs its setter, which builds the direction list.
            CurrUser = UserList.Contains(Service.LastSelectedUser) ? Service.LastSelectedUser : UserList[0];
        }

        private void PublishQuoteCode(QuoteCode quoteCode)
        {
            var message = new H5QuoteCodeMessage() { QuoteCode = quoteCode, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        private void OnStockMarketMessage(StockMarketMessage message)
        {
            // Other event types are ignored. A null price becomes 0, and the EntrustPrice setter
            // then recalculates the dependent values.
            if (message.EventType == StockMarketEventType.SelectPrice)
            {
                EntrustPrice = message.Price ?? 0;
                FocusedElement = FocusedElement.EntrustPriceInput;
            }
        }

        /// <summary>
        /// True only when the code the user typed equals the ProdCode of the selected quote. This
        /// keeps refreshes and orders from using a quote that was left over after the user edited
        /// the code.
        /// </summary>
        private bool IsQuoteCodeMatched() => QuoteCode != null && StockCode == QuoteCode.ProdCode;

        protected virtual void OnStockCodeChanged()
        {
            // When the typed code no longer matches the quote, the quantities and the price are
            // cleared. Zeroing the price first makes the Balance-mode amount calculation take its
            // zero-price branch.
            if (!IsQuoteCodeMatched())
            {
                EnableSellAmount = 0;
                EnableBuyAmount = 0;
                EntrustPrice = 0;
                EntrustBalance = 0;
                EntrustAmount = 0;
            }
        }

        private void AdjustAmount(int ratio)
        {
            if (ratio > 0)
            {
                // The cast to int applies before the division, so the division is integer
                // division. For example, EnableBuyAmount 5000 with ratio 3 gives 1666, which is
                // then passed through Utility.Round with 100. A ratio of zero or less does
                // nothing.
                int amount = Utility.Round((int)(EntrustBS == '1' ? EnableBuyAmount : EnableSellAmount) / ratio, 100);
                if (AmountType == AlgoAmountType.Quantity)
                {
                    EntrustAmount = amount;
                    FocusedElement = FocusedElement.EntrustAmountInput;
                    return;
                }
                // In Balance mode the computed amount is turned back into a balance; the
                // EntrustBalance setter then derives EntrustAmount from it.
                EntrustBalance = amount * EntrustPrice / 10000d;
                FocusedElement = FocusedElement.EntrustBalanceInput;
            }
        }

        private void ResetEntrustDirection()
        {
            // A missing user counts as '0'. Since the field starts as '\0', the first call always
            // builds the list.
            char newAssetProp = CurrUser?.AssetProp ?? '0';
            if (_lastAssetProp != newAssetProp)
            {
                _lastAssetProp = newAssetProp;
                // Asset property '7' gets the two common directions plus four more; every other
                // value gets only the two common ones. The list is rebuilt only when the asset
                // property changes.
                EntrustDirectionList = _lastAssetProp != '7'
                    ? new ObservableCollection<object> { new { Key = StringResources.Get(31178), Value = StringResources.Get(32888) }, new { Key = StringResources.Get(31186), Value = StringResources.Get(33356) } }
                    : new ObservableCollection<object>
                    {
                        new { Key = StringResources.Get(31178), Value = StringResources.Get(32888) },
                        new { Key = StringResources.Get(31186), Value = StringResources.Get(33356) },
                        new { Key = StringResources.Get(61694), Value = StringResources.Get(74986) },
                        new { Key = StringResources.Get(61756), Value = StringResources.Get(74994) },
                        new { Key = StringResources.Get(61744), Value = StringResources.Get(75002) },
                        new { Key = StringResources.Get(61706), Value = StringResources.Get(75010) }
                    };
                // The direction is reset to the first entry's value, which also recomputes
                // EntrustBS through its setter.
                EntrustDirection = StringResources.Get(32888);
            }
        }

        private void RefreshEnableBuyAmount()
        {
            try
            {
                // Asset property '7' users are cast to CreUser, and for direction 74986 the
                // enabled balance comes from EnFinCapitalInfo instead of CapitalInfo. All other
                // users are cast to SecuUser.
                double balance = CurrUser.AssetProp == '7'
                    ? (EntrustDirection == StringResources.Get(74986) ? ((CreUser)CurrUser).TradeData.EnFinCapitalInfo.EnableBalance : ((CreUser)CurrUser).TradeData.CapitalInfo.EnableBalance)
                    : ((SecuUser)CurrUser).TradeData.CapitalInfo.EnableBalance;

                double price = EntrustPrice;
                // With no entered price, the last quote price is used; when that is zero too,
                // price 1 avoids a division by zero.
                if (DoubleHelper.DoubleEquals(price, 0))
                {
                    price = QuoteHelper.GetLastPrice(QuoteCode.ProdCode, QuoteCode.MarketCode);
                    if (DoubleHelper.DoubleEquals(price, 0))
                        price = 1;
                }

                // Example: an enabled balance of 10000 at price 12.5 gives 800 before
                // Utility.Round with 1. Any exception, such as a null QuoteCode or a failed cast,
                // leaves the value at 0.
                EnableBuyAmount = Utility.Round(balance / price, 1);
            }
            catch { EnableBuyAmount = 0; }
        }

        private async Task RefreshEnableSellAmountAsync()
        {
            try
            {
                // For direction 75002 the sellable quantity comes from a server max-buy query sent
                // with EntrustBs '2'. The value is zeroed first, so a stale figure is not shown
                // while waiting, and it stays 0 when the reply has an error.
                if (EntrustDirection == StringResources.Get(75002))
                {
                    EnableSellAmount = 0;

                    var req = new SecuMaxBuyQryRequest(CurrUser)
                    {
                        ExchangeType = ExchangeType,
                        StockCode = StockCode,
                        EntrustPrice = 1,
                        EntrustBs = '2',
                        EntrustProp = StringResources.Get(31488),
                        EntrustType = '7',
                        AssetProp = CurrUser.AssetProp,
                        CashGroupProp = '1'
                    };
                    var reply = await ((CreUser)CurrUser).Api.QuerySecuMaxBuy(req);
                    if (reply.HasError) return;
                    // The reply's EnableBuyAmount field is shown as the sellable quantity for this
                    // direction.
                    EnableSellAmount = reply.Response.EnableBuyAmount;
                    return;
                }

                // For other directions, the first position matching both the code and the exchange
                // type supplies EnableAmount; with no match the result is 0.
                var positionInfo = CurrUser.AssetProp == '7'
                    ? ((CreUser)CurrUser).TradeData.GetPositionInfos(MatchCrePosition).FirstOrDefault()
                    : ((SecuUser)CurrUser).TradeData.GetPositionInfos(MatchSecuPosition).FirstOrDefault();
                EnableSellAmount = positionInfo?.EnableAmount ?? 0;
            }
            catch { EnableSellAmount = 0; }
        }

        private async Task<Reply<SchemeOrderResponse>> SchemeOrderAsync(IUser user, int strategyId, Dictionary<string, string> strategyParams, List<AlgoSchemeStock> schemeStocks)
        {
            // OpStation is built from the service's tool menu id and the user, cast to User.
            var req = new SchemeOrderRequest(user)
            {
                StrategyId = strategyId,
                StrategyParams = strategyParams,
                SchemeStocks = schemeStocks,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, user as User)
            };

            // The user's Api is cast to PTradeApi through CreUser for asset property '7' and
            // through SecuUser otherwise; a user of any other type would make the cast throw.
            return user.AssetProp == '7'
                ? await ((PTradeApi)((CreUser)user).Api).SchemeOrder(req)
                : await ((PTradeApi)((SecuUser)user).Api).SchemeOrder(req);
        }

        /// <summary>
        /// Both predicates apply the same test, matching on the stock code and the exchange type
        /// together.
        /// </summary>
        private bool MatchCrePosition(PositionQryResponse posi) => posi.StockCode == StockCode && posi.ExchangeType == ExchangeType;

        private bool MatchSecuPosition(PositionQryResponse posi) => posi.StockCode == StockCode && posi.ExchangeType == ExchangeType;
        #endregion

        #region 字段
        /// <summary>
        /// Holds the asset property the direction list was last built for, so ResetEntrustDirection
        /// skips rebuilding while the account type stays the same.
        /// </summary>
        char _lastAssetProp = '\0';
        #endregion
    }
}
