using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the grab limit-up order panel that its pieces call and no piece holds: the
    /// starters of the state machines in .StateMachines.cs (the bodies of the panel's async handlers), the order
    /// command over the checks of .EntrustAmount.cs/.Validation.cs and the sending of .DoEntrust.cs, the message subscriptions and the
    /// values the pieces read.
    /// </summary>
    public partial class GrabLimitUpEntrustPanelViewModel
    {
        /// <summary>
        /// The buy side's order code, the one every order of the panel sends as a buy.
        /// </summary>
        private static class InputConfirm
        {
            internal const char ENTRUST_BS_BUY = '1';
        }

        /// <summary>
        /// Stock types and order properties the checks compare with (inert tokens: no confirmation
        /// reply carries them, so the bond branches never run).
        /// </summary>
        private static class SecurityProp
        {
            internal const string Bonds_KZZ = "{SecurityProp:Bonds_KZZ}";
            internal const string Bonds_KNBJ_460 = "{SecurityProp:Bonds_KNBJ_460}";
            internal const string Bonds_KNBJ_464 = "{SecurityProp:Bonds_KNBJ_464}";
            internal const string Bonds_CoventionalBonds_CompanyBond = "{SecurityProp:Bonds_CoventionalBonds_CompanyBond}";
        }

        /// <summary>
        /// The convertible pre-trade amount kind (an inert token: a value outside the kinds the
        /// panel offers, so its branch never runs).
        /// </summary>
        private static class EntrustAmountTypes
        {
            internal const EntrustAmountType bonds_spec_amount = (EntrustAmountType)(-1);
        }

        /// <summary>
        /// The suspended kind the order-type text compares the exchange with (inert token).
        /// </summary>
        private static class OrigVirtualPrice
        {
            internal const string Security = "{OrigVirtualPrice:Security}";
        }

        /// <summary>
        /// The focus shortcuts' names (only their names are read) and the buy-only switch (an
        /// own-name key: nothing ships under it, so it reads off).
        /// </summary>
        private static class ConstantCodes
        {
            internal const string G_TradeOne1 = nameof(G_TradeOne1);
            internal const string J_TradeOne1 = nameof(J_TradeOne1);
            internal const string ZQ_TradeOne1 = nameof(ZQ_TradeOne1);
            internal const string HG_TradeOne1 = nameof(HG_TradeOne1);
            internal const string G_TradeTwo1 = nameof(G_TradeTwo1);
            internal const string J_TradeTwo1 = nameof(J_TradeTwo1);
            internal const string ZQ_TradeTwo1 = nameof(ZQ_TradeTwo1);
            internal const string HG_TradeTwo1 = nameof(HG_TradeTwo1);
            internal const string ONLYBUY = "GrabLimitUpEntrustPanel_ONLYBUY";
        }

        /// <summary>
        /// The other half of RefreshStockCodeRelationStateMachine in GrabLimitUpEntrustPanelViewModel.StateMachines.cs.
        /// </summary>
        private partial struct RefreshStockCodeRelationStateMachine
        {
            public int state;

            public AsyncVoidMethodBuilder builder;

            public GrabLimitUpEntrustPanelViewModel owner;

            public TaskAwaiter quoteCodeSelectedAwaiter;
        }

        /// <summary>
        /// Names of the order properties (CreatePropNameArray).
        /// </summary>
        private List<string> propNames;

        /// <summary>
        /// Timer of the margin target-stock query.
        /// </summary>
        private Timer _targetStockTimer;

        /// <summary>
        /// Markets whose codes the panel takes from a position double-click.
        /// </summary>
        private List<string> _marketCodes;

        /// <summary>
        /// Whether CheckSplitTrade found that the order goes out split.
        /// </summary>
        private bool isSplitEntrust;

        /// <summary>
        /// Stock names of the buy and sell confirmations.
        /// </summary>
        private string buyStockName;

        private string sellStockName;

        private void OnIsStockCodeRelationChanged()
        {
            if (IsStockCodeRelation)
            {
                RefreshStockCodeRelation();
            }
        }

        private void RefreshStockCodeRelation()
        {
            RefreshStockCodeRelationStateMachine stateMachine = default(RefreshStockCodeRelationStateMachine);
            stateMachine.owner = this;
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        private void EntrustPropSellChangedExec(char entrustBS)
        {
            EntrustPropSellChangedExecStateMachine stateMachine = default(EntrustPropSellChangedExecStateMachine);
            stateMachine.owner = this;
            stateMachine.entrustBS = entrustBS;
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        private void OnEntrustPriceBuyChanged()
        {
            OnEntrustPriceBuyChangedStateMachine stateMachine = default(OnEntrustPriceBuyChangedStateMachine);
            stateMachine.owner = this;
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        private void OnEntrustPriceSellChanged()
        {
            OnEntrustPriceSellChangedStateMachine stateMachine = default(OnEntrustPriceSellChangedStateMachine);
            stateMachine.owner = this;
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        /// <summary>
        /// The side's code lookup: its confirmation, steps, default price and available amount.
        /// </summary>
        private Task QuoteCodeSelected(char entrustBS)
        {
            QuoteCodeSelectedStateMachine stateMachine = default(QuoteCodeSelectedStateMachine);
            stateMachine.owner = this;
            stateMachine.entrustBS = entrustBS;
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        private Task ApplyInputConfirm(char entrustBS, InputConfirmResponse inputConfirm)
        {
            ApplyInputConfirmStateMachine stateMachine = default(ApplyInputConfirmStateMachine);
            stateMachine.owner = this;
            stateMachine.entrustBS = entrustBS;
            stateMachine.inputConfirm = inputConfirm;
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// The side's available amount again, at its current price and order property.
        /// </summary>
        private Task RequeryEnableAmount(char entrustBS)
        {
            RequeryEnableAmountStateMachine stateMachine = default(RequeryEnableAmountStateMachine);
            stateMachine.owner = this;
            stateMachine.entrustBS = entrustBS;
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// The order properties a stock may take: those of the dictionary whose key the side's
        /// order-type text names, and the limit order, as 028's MultiEntrustPanel lists them.
        /// </summary>
        private List<ConfigItem> EntrustPropConfigs(string exchangeType, string stockType)
        {
            var filter = new EntrustPropConfigsClosure { filter = "0" + GetEntrustTypeView(exchangeType, stockType) };
            var parameters = Global.SystemConfig["Dictionary"]["EntrustProp"].Items;
            return parameters.Where(filter.FilterContainsKey).Select(EntrustPropConfigsLambdas.Instance.CopyKeyAndName).ToList();
        }

        /// <summary>
        /// The side's default price: the quote level the system settings name for it, the
        /// previous close where that level is empty (028's MultiEntrustPanel's keys).
        /// </summary>
        private double? GetSideDefaultPrice(char entrustBS)
        {
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
            if (quoteCode == null)
            {
                return null;
            }
            var handicap = SettingService.Read<Handicap>(entrustBS == '1' ? Constant.DEFAULT_BUY_PRICE : Constant.DEFAULT_SELL_PRICE);
            if (handicap == Handicap.FixedPrice)
            {
                return null;
            }
            var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
            if (snapshot == null)
            {
                return null;
            }
            var price = QuoteHelper.GetHandicapPrice(snapshot, handicap);
            return DoubleHelper.DoubleEquals(price, 0) ? (double)snapshot.PreClose : price;
        }

        /// <summary>
        /// The price a market order sends, 028's MultiEntrustPanel's DefaultEntrustPrice.
        /// </summary>
        private double MarketOrderPrice()
        {
            return 1;
        }

        /// <summary>
        /// A whole-proportion amount: the side's available amount.
        /// </summary>
        private void SetWholeProportionAmount(char entrustBS)
        {
            if (entrustBS == '1')
            {
                BuyAdjustEntrustRatio(1);
            }
            else
            {
                SellAdjustEntrustRatio(1);
            }
        }

        /// <summary>
        /// The buy and sell slide-limit rates over the previous close (own-name keys: nothing
        /// ships under them).
        /// </summary>
        private double GetBuySlideRate()
        {
            return SettingService.Read<double>("GrabLimitUpEntrustPanel_BuySlideRate");
        }

        private double GetSellSlideRate()
        {
            return SettingService.Read<double>("GrabLimitUpEntrustPanel_SellSlideRate");
        }

        /// <summary>
        /// The focused side's per-order maximum.
        /// </summary>
        private int GetFocusedAmountMax()
        {
            bool buy = FocusedPanel == FocusedPanel.BuyPanel;
            return TradeHelper.GetAmountMax(buy ? StockTypeBuy : StockTypeSell, buy ? ExchangeTypeBuy : ExchangeTypeSell, buy ? EntrustPropBuy : EntrustPropSell, SelectedUser.NodeType);
        }

        private void SetEntrustOnceFinished(char entrustBS)
        {
            if (entrustBS == '1')
            {
                IsWaitingBuy = false;
            }
            else
            {
                IsWaitingSell = false;
            }
        }

        private void RegisterMessenger()
        {
            _marketCodes.AddRange(MarketExchangeTypeHelper.GetKeyboardMarketCodes());
            SubscribeMessage<PositionDoubleClickMessage>(EntrustPanelViewModelPositionPositionChanged, FilterMessage, ThreadOption.UIThread);
            SubscribeMessage<StockMarketMessage>(EntrustPanelViewModelMarketPriceChanged, FilterMessage, ThreadOption.UIThread);
            SubscribeMessage<SecuEntrustUpdateMessage>(InstrStatusResponseExec);
            SubscribeMessage<MarginEntrustUpdateMessage>(LoanEntrustResponseExec);
            _queryTimer = new Timer(2000);
            _queryTimer.Elapsed += (sender, e) => NormalAccountHandler();
        }

        private async void TargetStockTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _targetStockTimer.Stop();
            if (CreUser == null)
            {
                return;
            }
            var rep = await CreUser.Api.QueryMarginTargetStockInfo(new MarginTargetStockInfoQryRequest(CreUser));
            if (!rep.HasError)
            {
                TargetStockInfos = rep.Result;
            }
        }

        private void SplitSetting()
        {
            var vm = IoC.Get<IScreen>("SystemSettingViewModel");
            var message = new SettingMenuSelectMessage { IsParentMenu = false, SelectMeunName = "StockSplitSettingViewModel" };
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
            WindowManager.ShowDialog(vm, null, true, false);
        }

        /// <summary>
        /// The order command: the side's checks, the confirmation where the settings ask for it,
        /// the (split) order, then the result and the settings' follow-ups.
        /// </summary>
        private async Task Entrust(char entrustBS)
        {
            if (!CheckInput(entrustBS) || !CheckSplitTrade(entrustBS))
            {
                return;
            }
            if (SettingService.Read<bool>(ConstIdentifier.EntrustConfirm) && !ConfirmEntrust(entrustBS))
            {
                return;
            }
            SetWaitingStatus(entrustBS);
            try
            {
                Reply reply = await DoSplitEntrust(entrustBS);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                    return;
                }
                EntrustSuccess(reply);
                if (entrustBS == '1' && SettingService.Read<bool>(ConstIdentifier.AutoSelfSelect))
                {
                    AddOptional(entrustBS);
                }
                if (SettingService.Read<bool>(ConstIdentifier.IsClearMark2))
                {
                    ClearAndResetValue(entrustBS);
                }
                if (SettingService.Read<bool>(ConstIdentifier.IsClearStockCode))
                {
                    ClearStockCode(entrustBS);
                }
            }
            finally
            {
                SetEntrustOnceFinished(entrustBS);
            }
        }

        private async Task<Reply> DoMarginBatchEntrust(List<int> amountList, Func<int, MarginEntrustRequest> func)
        {
            return await CreUser.BatchEntrust(amountList.Select(func).ToList());
        }

        private async Task<Reply> DoEntrustBatchEntrust(List<int> amountList, Func<int, EntrustRequest> func)
        {
            return await SecuUser.BatchEntrust(amountList.Select(func).ToList());
        }
    }
}
