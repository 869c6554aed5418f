/*
 * Places one stock order against an account chosen from a sorted group of accounts. The order
 * property switches the form between relation-contact fields and seat/terminal fields. Choosing a
 * quote code fetches stock info for the current account, which sets exchange and stock type,
 * steps, the property list, a default price, the enable amount and a default amount. It then
 * broadcasts the code to other plugins in the same group. Price, side, property and reduction
 * setters re-query the enable amount, and amount and price changes recompute the entrust balance.
 * Submitting validates input, optionally asks for confirmation, sends the order through the
 * account's API and then clears or refreshes fields according to stored settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.PTrade.Algorithm;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under a named contract; NonShared makes the container create a separate
    /// instance for every import, so each instance keeps its own group id and input state.
    /// </summary>
    [Export("MulAccountSecuptTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountSecuptTradeViewModel : Plugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Filled from the stock info reply in UpdateStockInfo and only read when building the
        /// confirmation row in Entrust.
        /// </summary>
        private string stockName;

        public bool IsWaiting
        {
            get { return GetValue(() => IsWaiting); }
            set { SetValue(() => IsWaiting, value); }
        }

        public string RelationName { get { return GetValue(() => RelationName); } set { SetValue(() => RelationName, value); } }

        public string RelationTel { get { return GetValue(() => RelationTel); } set { SetValue(() => RelationTel, value); } }

        public string ReductionType { get { return GetValue(() => ReductionType); } set { SetValue(() => ReductionType, value); } }

        public string CbpconferId { get { return GetValue(() => CbpconferId); } set { SetValue(() => CbpconferId, value); } }

        public string PropSeatNo { get { return GetValue(() => PropSeatNo); } set { SetValue(() => PropSeatNo, value); } }

        public bool IsReduction
        {
            get { return GetValue(() => IsReduction); }
            // Changing the reduction flag re-runs the enable amount query for the current side,
            // because QueryEnableBuy sends a reduction type derived from it.
            set { SetValue(() => IsReduction, value, async () => { if (EntrustBS == '1') await QueryEnableBuyAmount(); else await QueryEnableSellAmount(); }); }
        }

        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        public string StockType { get { return GetValue(() => StockType); } set { SetValue(() => StockType, value); } }

        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            // Every amount change recomputes EntrustBalance through SetBalance; the enable amount
            // is not re-queried here.
            set { SetValue(() => EntrustAmount, value, () => SetBalance()); }
        }

        public ObservableCollection<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        public MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            // Switching account clears Text, which reaches ClearInput through the Text setter, and
            // points the entrust query plugin at the new account; a null account skips both steps.
            set { SetValue(() => CurrAccountInfo, value, async () =>
            {
                if (CurrAccountInfo != null && QueryEntrust != null)
                {
                    Text = "";
                    QueryEntrust.UpdateParam(CurrAccountInfo.Account);
                }
            }); }
        }

        public string Text
        {
            get { return GetValue(() => Text); }
            // Only a null or empty value clears the input; any other text is left for the
            // code-changed and code-selected commands to resolve.
            set { SetValue(() => Text, value,  async () =>
            {
                if (string.IsNullOrEmpty(value))
                {
                    ClearInput();
                }
            }); }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            // '1' is treated as buy throughout this class and any other value takes the sell path
            // here, while UpdateStockInfo tests for '2' explicitly.
            set { SetValue(() => EntrustBS, value, async () => { if (EntrustBS == '1') await QueryEnableBuyAmount(); else await QueryEnableSellAmount(); }); }
        }

        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            // A new price re-queries the enable amount first and then recomputes the balance; for
            // buy, a null or zero price clears EnableAmount.
            set { SetValue(() => EntrustPrice, value, async () => { if (EntrustBS == '1') await QueryEnableBuyAmount(); else await QueryEnableSellAmount(); SetBalance(); }); }
        }

        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }

        public string PriceStringFormat
        {
            get { return GetValue(() => PriceStringFormat); }
            set { SetValue(() => PriceStringFormat, value); }
        }

        public int? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        public ObservableCollection<ConfigItem> EntrustProps
        {
            get { return GetValue(() => EntrustProps); }
            set { SetValue(() => EntrustProps, value); }
        }

        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set
            {
                // A null property skips the enable amount query.
                SetValue(() => EntrustProp, value, async () => { if (EntrustProp == null) return; if (EntrustBS == '1') await QueryEnableBuyAmount(); else await QueryEnableSellAmount(); });
            }
        }

        public IPlugin StockMarket
        {
            get { return GetValue(() => StockMarket); }
            set { SetValue(() => StockMarket, value); }
        }

        public IQueryPlugin QueryEntrust
        {
            get { return GetValue(() => QueryEntrust); }
            set { SetValue(() => QueryEntrust, value); }
        }

        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public IQueryPlugin Plugin
        {
            get { return GetValue<IQueryPlugin>(() => Plugin); }
            // Selecting a plugin refreshes it at once through OnRefresh.
            set { SetValue(() => Plugin, value, async () => await OnRefresh()); }
        }

        public string EntrustAmountUnit
        {
            get { return GetValue(() => EntrustAmountUnit); }
            set { SetValue(() => EntrustAmountUnit, value); }
        }

        public double? EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        #region Commands

        /// <summary>
        /// Each command getter builds a new command object on every read rather than caching one.
        /// </summary>
        public ICommand AdjustEntrustRatioCommand
        {
            get { return new DelegateCommand<int>(OnAdjustEntrustRatio); }
        }

        public AsyncCommand EntrustCommand
        {
            get { return new AsyncCommand(Entrust); }
        }

        public DelegateCommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeChanged); }
        }

        public AsyncCommand QuoteCodeSelectedCommand
        {
            get { return new AsyncCommand(OnQuoteCodeSelected); }
        }

        public ICommand RefreshCommand
        {
            get { return new AsyncCommand(OnRefresh); }
        }

        #endregion
        /// <summary>
        /// A factor of 1 takes the whole enable amount without rounding. Other positive factors use
        /// integer division before rounding down by the amount step, e.g. EnableAmount 1003 and
        /// factor 4 give 250 before rounding. Zero or negative factors, or a zero step, leave the
        /// amount unchanged.
        /// </summary>
        protected virtual void OnAdjustEntrustRatio(int factor)
        {
            if (factor == 1)
            {
                EntrustAmount = EnableAmount ?? 0;
                return;
            }

            if (factor > 0 && EntrustAmountInterval > 0)
            {
                EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Down);
            }
        }

        /// <summary>
        /// StockMarket and QueryEntrust are fetched before UpdateGroup because the override
        /// forwards the group id to both. Setting EntrustBS to '1' runs the buy query, which with
        /// no stock selected leaves EnableAmount null.
        /// </summary>
        public  MulAccountSecuptTradeViewModel()
        {
            this.Plugins = new ObservableCollection<IQueryPlugin>();
            this.QueryEntrust = IoC.Get<IQueryPlugin>("MulSecuptQueryEntrustViewModel");
            this.StockMarket = IoC.Get<IPlugin>("StockMarketViewModel");
            this.EntrustBS = '1';
            UpdateGroup(153);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            SubscribeToGroupEvents();
            this.EntrustAmountUnit = TradeHelper.GetAmountUnit("A", "XSHE", SecuUser.NodeType);
            AddPlugins();
            // ExchangeType is still unset when the view opens, so the property list is built from
            // the non-XSHE filter.
            AddEntrustPropsItems();
        }

        /// <summary>
        /// Keeps the market and entrust query plugins in the same group as this view, which the
        /// group-filtered events and published messages depend on.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            StockMarket.UpdateGroup(groupId);
            QueryEntrust.UpdateGroup(groupId);
        }

        #region 委托
        /// <summary>
        /// IsWaiting is raised before the optional confirmation and cleared on every exit path
        /// after it: cancel, refused confirmation, failed reply or success.
        /// </summary>
        private async Task Entrust()
        {
            if (CheckInput())
            {
                IsWaiting = true;
                if (SettingService.Read<bool>(UniversalConst.委托风险提示))
                {
                    MulAccountEntrustConfirmViewModel vm = new MulAccountEntrustConfirmViewModel();

                    // Only a positive amount adds a confirmation row; with no row the order is
                    // refused with a prompt instead of being sent.
                    if (EntrustAmount > 0)
                    {
                        MulAccountEntrustConfirmInfo confirmInfo = new MulAccountEntrustConfirmInfo()
                        {
                            FundAccount = CurrAccountInfo.SecuUser.FundAccount,
                            EntrustBS = EntrustBS,
                            ExchangeType = ExchangeType,
                            StockCode = SelectedStock.ProdCode,
                            StockName = this.stockName,
                            EntrustPrice = EntrustPrice ?? 1D,
                            EntrustProp = EntrustProp,
                            EntrustAmount = EntrustAmount.Value,
                            EnableAmount = CurrAccountInfo.EnableAmount
                        };
                        // Confirmation balance is amount times unit step times price, e.g. 300 × 1
                        // × 12.5 = 3750; a null price makes the product null and it falls back to
                        // 0.
                        confirmInfo.EntrustBalance = ((double)EntrustAmount.Value * TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrAccountInfo.SecuUser.NodeType) * EntrustPrice) ?? 0;
                        vm.ConfirmInfos.Add(confirmInfo);
                    }

                    if (vm.ConfirmInfos.Count > 0)
                    {
                        // Any dialog result other than true, including a closed window with a null
                        // result, cancels the order.
                        if (WindowManager.ShowDialog(vm, null, true, false) != true)
                        {
                            IsWaiting = false;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Info("当前委托信息未通过检查,请检查界面显示信息是否一致", "提示");
                        IsWaiting = false;
                        return;
                    }
                }

                try
                {
                    // On a failed reply the fail sound plays and the error is shown; the finally
                    // block still clears IsWaiting, but no post-order clearing or refresh happens.
                    var result = await Entrust(CurrAccountInfo);
                    if (result.HasError)
                    {
                        SettingService.LoadEntrustFailSound();
                        MessageBox.Error(result.ErrorInfo, "错误提示");
                        return;
                    }
                    else
                        SettingService.LoadEntrustSuccessSound();

                    MessageBox.Success(String.Format("委托成功!{0}", GetEntrustNoView(result.Response.EntrustNo)), "成功提示");
                    // Post-order settings are applied only after a successful reply.
                    await OnEntrustCompleted();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// Optionally publishes the stock to the optional-stock list, then clears the code, or the
        /// price and amount, or neither. Clearing the code takes precedence over clearing price and
        /// amount, and the entrust list is refreshed in every case.
        /// </summary>
        private async Task OnEntrustCompleted()
        {
            if (SettingService.Read<bool>(UniversalConst.委托后加入自选股))
            {
                this.EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage() { QuoteCode = SelectedStock, EventType = EventType.Add });
            }

            bool clearCode = SettingService.Read<bool>(UniversalConst.委托后清空代码);
            bool clearPriceAndAmount = SettingService.Read<bool>(UniversalConst.委托后清空价格数量);
            if (clearCode)
            {
                Text = string.Empty;
                FocusedElement = FocusedElement.Text;
            }
            else if (clearPriceAndAmount)
            {
                EntrustPrice = null;
                EntrustAmount = null;
                FocusedElement = FocusedElement.Text;
            }
            else
            {
                // When nothing is cleared, the enable amount and available balance are re-read,
                // since the order may have changed them.
                if (EntrustBS == '1')
                    await QueryEnableBuyAmount();
                else
                    await QueryEnableSellAmount();
                RefreshEnableBalance();
            }

            await QueryEntrust.OnRefresh();
        }

        private void RefreshEnableBalance()
        {
            // Requires a current account; the value comes from the account's cached capital info,
            // not from a new query.
            EnableBalance = CurrAccountInfo.SecuUser.TradeData.CapitalInfo.EnableBalance;
        }

        private void OnStockCodeChanged()
        {
            // Clears the input once the typed text no longer equals the selected code, so price,
            // amount and enable amount are not kept for a different code than the one shown.
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                ClearInput();
            }
        }

        private async Task OnQuoteCodeSelected()
        {
            if (CurrAccountInfo == null)
            {
                MessageBox.Info("当前无可用账户请联系客户经理", "提示");
                Text = "";
                return;
            }

            var prodCode = SelectedStock.ProdCode;

            // The quote's market code is converted to the trade exchange type that the stock info
            // request expects.
            var inputConfirmResponse = await GetStockInfo(prodCode,
                MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode), CurrAccountInfo.SecuUser);
            if (inputConfirmResponse.HasError)
            {
                // Error number 101015 clears the form without a message; every other error is
                // shown, and focus returns to the code box in both cases.
                if (inputConfirmResponse.ErrorNo == 101015)
                    ClearInput();
                else
                    MessageBox.Error(inputConfirmResponse.ErrorInfo, "错误提示");

                FocusedElement = FocusedElement.Text;
                return;
            }

            // On success the form is filled for the new code and focus moves to the price box.
            await UpdateStockInfo(inputConfirmResponse.Response, SelectedStock, CurrAccountInfo.SecuUser);

            FocusedElement = FocusedElement.EntrustPrice;
        }

        #endregion

        private async Task OnRefresh()
        {
            if (Plugin != null)
            {
                await Plugin.OnRefresh();
            }
        }

        public void CurrGroupChanged(List<MulAccountInfo> groupInfo, int toolMenuId)
        {
            Text = "";
            // List.Sort reorders the caller's list in place by account. The first account is then
            // selected; an empty group leaves CurrAccountInfo null, which CheckInput rejects.
            groupInfo.Sort((x, y) => x.Account.CompareTo(y.Account));
            AccountInfos = new ObservableCollection<MulAccountInfo>(groupInfo);
            CurrAccountInfo = AccountInfos.FirstOrDefault();
        }

        #region 输入检查
        /// <summary>
        /// Checks in order: an account, the code text, a resolved stock, a nonzero price, a nonzero
        /// amount, then the property-specific fields. The first failure shows a prompt, focuses the
        /// related box where there is one, and returns false.
        /// </summary>
        protected bool CheckInput()
        {
            if (CurrAccountInfo == null || AccountInfos.Count == 0)
            {
                MessageBox.Info("当前无可用账户请联系客户经理", "提示");
                Text = "";
                return false;
            }
            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.Info("请输入证券代码", "提示");
                FocusedElement = FocusedElement.Text;
                return false;
            }

            if (SelectedStock == null)
            {
                MessageBox.Info("请选择或输入有效的证券代码", "提示");
                FocusedElement = FocusedElement.Text;
                return false;
            }

            if (EntrustPrice == null || DoubleHelper.DoubleEquals(EntrustPrice.Value, 0))
            {
                MessageBox.Info("请输入委托价格", "提示");
                FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }

            if (EntrustAmount== null||EntrustAmount == 0)
            {
                MessageBox.Info("请输入委托数量", "提示");
                FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }
            // 'secuprt' needs a seat number and a receiving terminal id; every other property
            // needs the relation name and phone instead.
            if (EntrustProp != "secuprt")
            {
                if (string.IsNullOrEmpty(RelationName))
                {
                    MessageBox.Info("请填写与投资者本人关系", "提示");
                    return false;
                }

                if (string.IsNullOrEmpty(RelationTel))
                {
                    MessageBox.Info("请填写投资者联系电话", "提示");
                    return false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(PropSeatNo))
                {
                    MessageBox.Info("请选择前台席位编码", "提示");
                    return false;
                }
                if (string.IsNullOrEmpty(CbpconferId))
                {
                    MessageBox.Info("请选择接收方交易终端编号", "提示");
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 清空界面输入

        /// <summary>
        /// SelectedStock is cleared first, so the enable-amount queries fired by the price setter
        /// find no stock. The buy query then sets EnableAmount null, and the sell query does
        /// nothing. Steps fall back to the stock type A on XSHE defaults, using the plugin's own
        /// SecuUser rather than the current account.
        /// </summary>
        private void ClearInput()
        {
            SelectedStock = null;
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this.EnableAmount = null;
            this.EntrustAmountInterval =
                TradeHelper.GetAmountStep("A", "XSHE", this.SecuUser.NodeType);
            this.EntrustPriceInterval = TradeHelper.GetPriceStep("A", "XSHE",
                this.SecuUser.NodeType);
        }
        #endregion

        #region 检查输入

        /// <summary>
        /// Stock and exchange type are set before the steps and the property list, which read them.
        /// The default price comes before the enable amount query, and the default amount comes
        /// last because it reads both EnableAmount and EntrustPrice. Any exception is logged and
        /// swallowed, which can leave the form partly filled.
        /// </summary>
        private async Task UpdateStockInfo(InputConfirmResponse inputConfirmInfo, QuoteCode selectedCode, SecuUser user, bool isDefault = false)
        {
            try
            {
                var stockCode = selectedCode.ProdCode;
                this.StockType = inputConfirmInfo.StockType;
                this.stockName = inputConfirmInfo.StockName;
                this.ExchangeType = inputConfirmInfo.ExchangeType;
                this.SetIntervalAndUnit(StockType, ExchangeType, user);

                //加载信息
                this.AddEntrustPropsItems();
                this.SetDefaultEntrustPrice();
                // Only the first market code mapped from the exchange type is used for the
                // snapshot.
                var snapShot = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(stockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(ExchangeType).FirstOrDefault());
                if (snapShot != null && snapShot.MarketInfo != null)
                {
                    // Price format follows the snapshot's precision, e.g. precision 2 gives "F2";
                    // without a snapshot or market info the previous format stays.
                    this.PriceStringFormat = string.Format("F{0:D}", snapShot.MarketInfo.PricePrecision);
                }
                this.EntrustAmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, user.NodeType);
                if (EntrustBS == '2') //卖
                {
                    await QueryEnableSellAmount();
                }
                else
                {
                    await QueryEnableBuyAmount();
                }
                this.SetDefaultEntrustAmount();

                // Publishes the code so other plugins in this group show the same stock.
                this.PushToOtherPlugins(selectedCode, false);

            }
            catch (Exception e)
            {
                LogHelper.LogException(e);
            }
        }
        #endregion

        #region 查询可买入/可卖出/可申购信息

        private async Task QueryEnableSellAmount()
        {
            if (SelectedStock != null && CurrAccountInfo != null)
            {
                // The account is captured before the await, so the result is written to the
                // account that was current when the query started even if the selection changes
                // meanwhile; a missing price is sent as 1.
                var curAccInfo = CurrAccountInfo;
                var stockCode = SelectedStock.ProdCode;
                var request = new InputConfirmRequest(curAccInfo.SecuUser)
                {
                    ExchangeType = ExchangeType,
                    StockCode = stockCode,
                    EntrustProp = EntrustProp,
                    PtEntrustSrc = this.TradeMenuId
                };
                var result = await CompanyService.Instance.GetCompany(curAccInfo.SecuUser)
                    .GetMulAccountEnableSellAmount(request, EntrustPrice ?? 1);
                curAccInfo.EnableAmount = result;
                this.EnableAmount = curAccInfo.EnableAmount;
            }
        }

        /// <summary>
        /// Needs a stock and a nonzero price, otherwise EnableAmount is cleared. A failed reply is
        /// only logged and keeps the previous amount. The price is recorded on the account whether
        /// the reply failed or not.
        /// </summary>
        private async Task QueryEnableBuyAmount()
        {
            if (SelectedStock != null && EntrustPrice != null && EntrustPrice.Value != 0)
            {
                if (CurrAccountInfo != null)
                {
                    var curAccInfo = CurrAccountInfo;

                    var result = await QueryEnableBuy(SelectedStock.ProdCode, ExchangeType, EntrustPrice.Value, EntrustProp, '1', curAccInfo.SecuUser);
                    if (result.HasError)
                    {
                        LogHelper.LogError(result.ErrorInfo);
                    }
                    else
                    {
                        curAccInfo.EnableAmount = result.Response.EnableBuyAmount;
                        this.EnableAmount = curAccInfo.EnableAmount;
                    }
                    curAccInfo.EntrustPrice = EntrustPrice ?? 0;
                }
            }
            else
            {
                this.EnableAmount = null;
            }
        }

        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string ExchangeType, SecuUser user)
        {
            // The stock info request always uses property "A", whatever property is chosen in the
            // form.
            var request = new InputConfirmRequest(user)
            {
                ExchangeType = ExchangeType,
                StockCode = stockCode,
                EntrustProp = "A",
                PtEntrustSrc = this.TradeMenuId
            };

            var company = CompanyService.Instance.GetCompany(user);
            var result = await company.GetStockInfo(request);
            return result;
        }

        private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(string stockCode,
       string ExchangeType, double price, string entrustProp, char entrustBs, SecuUser user)
        {
            // Reduction type is forced to '0' for exchange type "H" when the chosen property
            // appears in the listed string. For example, "H" with "ofd" gives '0' even when
            // IsReduction is set; otherwise the type follows IsReduction. The check reads the
            // EntrustProp property, not the entrustProp argument.
            var reductionType = ExchangeType == "H" && ("asse,raa,ofd,secuprt").Contains(EntrustProp) ? '0' : (IsReduction ? '1' : '0');
            var request = new EnableBuyQryRequest(user)
            {
                StockCode = stockCode,
                ExchangeType = ExchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
                PtEntrustSrc = this.TradeMenuId,
                ReductionType = reductionType
            };

            var result = await user.Api.QueryEnableBuy(request);
            return result;
        }
        #endregion

        #region 委托下单
        private async Task<Reply<EntrustResponse>> Entrust(MulAccountInfo mulAccountInfo)
        {
            // Builds the order from the current form values for the given account; a missing price
            // falls back to 1 and a missing amount to 0.
            double entrustPrice = EntrustPrice ?? 1D;
            var reductionType = ExchangeType == "H" && ("asse,raa,ofd,secuprt").Contains(EntrustProp) ? '0' : (IsReduction ? '1' : '0');
            var request = new SecuprtEntrustRequest(mulAccountInfo.SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = SelectedStock.ProdCode,
                EntrustPrice = entrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustProp,
                EntrustBS = EntrustBS,
                ReductionType = reductionType,
            };
            // Seat number and terminal id are sent for 'secuprt' or TradeConst.PROP_ENTRUST_PROP;
            // any other property sends the relation name and phone.
            if (EntrustProp == "secuprt" || EntrustProp == TradeConst.PROP_ENTRUST_PROP)
            {
                request.PropSeatNo = PropSeatNo;
                request.CbpconferId = CbpconferId;
            }
            else
            {
                request.RelationName = RelationName;
                request.Relation_Tel = RelationTel;
            }

            var result = await mulAccountInfo.SecuUser.Api.SecuprtEntrust(request);
            return result;
        }

        #endregion

        /// <summary>
        /// A code is valid only when the selected stock exists and its code equals the text
        /// exactly; SetDefaultEntrustPrice relies on this before reading a snapshot by Text.
        /// </summary>
        protected virtual bool IsValidCode()
        {
            return SelectedStock != null && Text == SelectedStock.ProdCode;
        }

        #region 默认委托数量/委托价格

        protected void SetDefaultEntrustPrice()
        {
            bool isCatcherOrProp = SettingService.Read<bool>(UniversalConst.是否启用委托属性捕手类型);
            // When the catcher setting is on, its default price parameter is used for both sides;
            // otherwise buy and sell each read their own parameter.
            var handicap = isCatcherOrProp ? SettingService.Read<Handicap>(UniversalConst.缺省委托价格参数捕手类型) :
                this.EntrustBS == '1'
                    ? SettingService.Read<Handicap>(UniversalConst.缺省委托价格参数买入类型)
                    : SettingService.Read<Handicap>(UniversalConst.缺省委托价格参数卖出类型);

            // A handicap of 0 or an unmatched code leaves the price as it is.
            if (handicap == 0 || !IsValidCode())
            {
                return;
            }
            var snapshot = Bribebex.PTrade.Core.QuoteHelper.GetSnapshot(Text, SelectedStock.MarketCode);
            if (snapshot != null)
            {
                var price = Bribebex.PTrade.Core.QuoteHelper.GetHandicapPrice(snapshot, handicap);
                // When the handicap price from the snapshot is zero, the previous close is used
                // instead.
                EntrustPrice = DoubleHelper.DoubleEquals(price, 0) ? (double)snapshot.PreClose : price;
            }
        }

        protected void SetDefaultEntrustAmount()
        {

            bool isCatcherOrProp = SettingService.Read<bool>(UniversalConst.是否启用委托属性捕手类型);
            // Type 1 reads a fixed amount, type 2 a fraction of EnableAmount, and any other type
            // divides a money amount by the price, each truncated to int. For example, 0.5 of 1000
            // gives 500, and 10000 at price 12.5 gives 800; a null price gives 0.
            int defaultEntrustType = SettingService.Read<int>(isCatcherOrProp ? UniversalConst.缺省委托数量捕手类型 : (EntrustBS == '1' ? UniversalConst.缺省委托数量买入类型 : UniversalConst.缺省委托数量卖出类型));
            int result;
            if (defaultEntrustType == 1)
            {
                result = SettingService.Read<int>(isCatcherOrProp ? UniversalConst.缺省委托数量参数捕手 : (EntrustBS == '1' ? UniversalConst.缺省买入委托数量参数 : UniversalConst.缺省委托数量参数)); //固定值
            }
            else if (defaultEntrustType == 2)
            {
                double percent =
                    SettingService.Read<double>(isCatcherOrProp ? UniversalConst.缺省委托数量比例参数捕手 : (EntrustBS == '1' ? UniversalConst.缺省委托数量比例参数买入 : UniversalConst.缺省委托数量比例参数卖出));
                result = (int)((EnableAmount ?? 0) * percent);
            }
            else
            {
                double money =
                    SettingService.Read<double>(isCatcherOrProp ? UniversalConst.缺省委托数量金额参数捕手 : (EntrustBS == '1' ? UniversalConst.缺省委托数量金额参数买入 : UniversalConst.缺省委托数量金额参数卖出));
                var tmpNum = (money/EntrustPrice);
                result = (int)(tmpNum??0D);
            }

            // A nonzero result below the minimum is raised to the minimum, otherwise it is rounded
            // down by the amount step; zero skips both.
            if (result != 0)
            {
                var amountMin = TradeHelper.GetAmountMin(this.StockType, this.ExchangeType, CurrAccountInfo.SecuUser.NodeType);
                result = result < amountMin ? amountMin : Utility.Round(result, EntrustAmountInterval, RoundType.Down);
            }
            // The company service receives EnableAmount and the computed value and returns the
            // amount that is finally set.
            EntrustAmount = CompanyService.Instance.GetCompany(this.SecuUser).SetDefaultEntrustAmount(this.EnableAmount, result);
        }
        #endregion
        #region 委托属性下拉选项

        private void AddEntrustPropsItems()
        {
            var filter = "secuprt,codserow,ltr,rr,cprasset,asse";
            if (ExchangeType == "XSHE")
            {
                filter = "asse,raa,ofd,secuprt";
            }
            else
            {
                filter = "asse,ofd,secuprt";
            }

            // Keeps config items whose key appears in the filter, tested with string.Contains
            // against the whole comma-separated text.
            var items = Global.SystemConfig[TradeConst.CATEGORY_TRADE][TradeConst.ITEM_ENTRUST_PROPS].Items;
            var list = new List<ConfigItem>();
            foreach (var i in items.Where(i => filter.Contains(i.Key)).Select(c => new ConfigItem(){Key = c.Key, Name = c.Name}))
            {
                list.Add(i);
            }
            EntrustProps = list.GoObservableCollection();
            // The first kept item becomes the selected property, which re-queries the enable
            // amount through the EntrustProp setter.
            EntrustProp = EntrustProps[0].Key;
        }
        #endregion
        #region 证券行情插件信息设置

        /// <summary>
        /// Steps follow the selected code's stock and exchange type and the user's node type;
        /// ClearInput resets them to the A/XSHE defaults.
        /// </summary>
        private void SetIntervalAndUnit(string stockType, string exchangeType, SecuUser user)
        {

            EntrustAmountInterval = TradeHelper.GetAmountStep(stockType, exchangeType, user.NodeType);
            EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, user.NodeType);

        }
        #endregion

        #region 订阅证券行情下单事件

        private void SubscribeToGroupEvents()
        {
            // Messages from other groups are dropped by the filter. SelectPrice sets only the
            // price. SelectVol sets the amount before the price, so the price change recomputes
            // the balance with both values in place and also re-queries the enable amount.
            this.EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Subscribe(a =>
           {
               if (a.EventType == StockMarketEventType.SelectPrice)
               { //证券行情插件报价
                   this.EntrustPrice = a.Price;
                   this.FocusedElement = FocusedElement.EntrustPrice;
               }
               else if (a.EventType == StockMarketEventType.SelectVol)
               {//证券行情插件挂单
                   this.EntrustAmount = a.Amount;
                   this.EntrustPrice = a.Price;
                   this.FocusedElement = FocusedElement.EntrustAmount;
               }
           }, a => a.GroupId == this.GroupId);

        }
        #endregion
        #region 插件绑定
        public void OnImportsSatisfied()
        {
            // QueryEntrust is already assigned in the constructor, so its title can be set once
            // the imports are satisfied.
            this.QueryEntrust.Title = "委托查询";
        }
        private void AddPlugins()
        {
            // Called from OnOpened; each call adds QueryEntrust to the list again.
            this.Plugins.Add(QueryEntrust);
        }
        #endregion

        #region 插件通用事件

        private void PushToOtherPlugins(QuoteCode quoteCode, bool onlyRefreshMarket = false)
        {
            var message = new H5QuoteCodeMessage();
            message.QuoteCode = quoteCode;
            message.IsOnlyRefreshMarket = onlyRefreshMarket;
            // Carries this view's group id so subscribers that filter by group only pick up this
            // view's code.
            message.GroupId = this.GroupId;
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

       
        private void SetBalance()
        {
            // Runs on every amount or price change and reads CurrAccountInfo.SecuUser. Without a
            // current account the balance is left empty.
            if (CurrAccountInfo == null)
            {
                EntrustBalance = null;
                return;
            }
            // Balance is amount times unit step times price, e.g. 200 × 1 × 10.5 = 2100; a null
            // amount or price makes the balance null.
            int unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrAccountInfo.SecuUser.NodeType);
            double? result;
            double? num = EntrustAmount*unitStep;
            double? price = EntrustPrice;
            result = num*price;
            EntrustBalance = result;
        }
        #endregion

    }
}
