using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the grab-trade panel that its pieces call and no piece holds: its message and
    /// shortcut handling, the stock lookup of a side, the available-amount queries over .EntrustQueries.cs's
    /// calls, the property and command handlers, and the settings its order path reads (those of
    /// 028's order panels).
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel
    {
        #region Fields
        string stockNameBuy;
        string stockNameSell;
        // The order goes out split by the maximum amount (IsSplit's answer).
        bool IsForceSplit;

        // The stock types whose market-property price the panel checks, as a set: the "e", "g"
        // and "z" of 028's order panels' same rule (which name is which no file says).
        const string GlobalBankReverseStockType = "e";
        const string BankReverseStockType = "g";
        const string MarketMakingStockType = "z";
        #endregion

        #region Settings (028's order panels' keys)
        private double LimitBuyPrice => SettingService.Read<double>(Constant.PRICE_BUY_LIMIT);

        private double LimitSellPrice => SettingService.Read<double>(Constant.PRICE_SELL_LIMIT);

        private int LimitAmount => SettingService.Read<int>(Constant.AMOUNT_LIMIT);

        private bool NeedLimitPrice() => SettingService.Read<bool>(Constant.IS_PRICE_LIMIT);

        private bool NeedLimitAmount() => SettingService.Read<bool>(Constant.IS_AMOUNT_LIMIT);

        private bool NeedConfirmEntrust() => SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM);

        private bool NeedNotifyEntrustSuccess() => SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS);

        private bool NeedAddOptional() => SettingService.Read<bool>(Constant.IS_ADD_OPTIONAL_STOCK);

        private bool NeedClearInput() => SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_INFO);

        private bool NeedClearCode() => SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_CODE);
        #endregion

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<SecuEntrustUpdateMessage>(HandleSecuEntrustUpdateMessage);
            SubscribeMessage<MarginEntrustUpdateMessage>(HandleMarginEntrustUpdateMessage);
            SubscribeMessage<PositionDoubleClickMessage>(OnDoubleClickPositionReceived, FilterMessage, ThreadOption.UIThread);
            SubscribeMessage<StockMarketMessage>(OnStockMarketReceived, FilterMessage, ThreadOption.UIThread);
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            await Task.Delay(1);
            switch (shortcut.Key)
            {
                case "BuyEntrust":
                    HotKeyEntrustBuy();
                    return true;
                case "SellEntrust":
                    HotKeyEntrustSell();
                    return true;
            }
            if (shortcut.Value == "Enter")
            {
                OnEnterShortcut(shortcut);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The lookup of a side's code: stock information (name, type, exchange), its steps and
        /// precision, the default price, the order properties, the available amount and the
        /// default amount.
        /// </summary>
        private async Task QueryStockInfo(char entrustBS)
        {
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
            if (quoteCode == null)
                return;
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteCode.MarketCode);
            var reply = await QueryStockInfoAsync(null, quoteCode.ProdCode, entrustBS, exchangeType, entrustBS == '1' ? EntrustPropBuy : EntrustPropSell);
            if (reply.HasError)
            {
                // 101015: the code and the exchange do not match.
                if (reply.ErrorNo == 101015)
                    ClearEntrustInfo(entrustBS);
                MessageBox.Error(reply.ErrorInfo, "错误");
                return;
            }
            var info = reply.Response;
            if (entrustBS == '1')
            {
                buyConfirmResponse = info;
                stockNameBuy = info.StockName;
                StockTypeBuy = info.StockType;
                ExchangeTypeBuy = info.ExchangeType;
            }
            else
            {
                sellConfirmResponse = info;
                stockNameSell = info.StockName;
                StockTypeSell = info.StockType;
                ExchangeTypeSell = info.ExchangeType;
            }
            SetEntrustPriceInterval(entrustBS);
            SetEntrustAmountInterval(entrustBS);
            UpdateEntrustAmountUnit(entrustBS);
            FillEntrustPrice(entrustBS);
            if (entrustBS == '1')
            {
                EntrustPriceBuy = GetDefaultEntrustPrice(entrustBS);
                GetEntrustPropsBuy();
            }
            else
            {
                EntrustPriceSell = GetDefaultEntrustPrice(entrustBS);
                GetEntrustPropsSell();
            }
            await ReQueryCrdtEnableAmount(entrustBS);
            InitEntrust_EntrustBalance(entrustBS);
        }

        /// <summary>The available amount of a side, asked again (after a credit type, price or order change).</summary>
        internal Task ReQueryCrdtEnableAmount(char entrustBS)
        {
            if (entrustBS == '1')
                return UpdateEnableBuyAmount(StockCodeBuy, ExchangeTypeBuy, EntrustPriceBuy ?? GetDefaultFactor(), EntrustPropBuy);
            return UpdateEnableSellAmount(sellConfirmResponse, EntrustPriceSell ?? GetDefaultFactor(), EntrustPropSell);
        }

        /// <summary>
        /// The buyable amount: the credit account's maximum for the credit buy type, else the
        /// cash account's (asked only with a price); a reply for a code no longer shown is dropped.
        /// </summary>
        private async Task UpdateEnableBuyAmount(string stockCode, string exchangeType, double entrustPrice, string entrustProp)
        {
            EnableAmountBuy = null;
            if (!IsSelectedRowValid('1'))
                return;
            Reply<EnableBuyQryResponse> reply;
            if (UseCredit)
                reply = await QueryMarginMaxBuyAsync(stockCode, exchangeType, entrustPrice, '1', entrustProp, GetCollateralRatio('1'));
            else if (EntrustPriceBuy > 0)
                reply = await QueryEnableBuyAsync(stockCode, exchangeType, entrustPrice, entrustProp);
            else
                return;
            if (!reply.HasError && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                EnableAmountBuy = reply.Response.EnableBuyAmount;
        }

        /// <summary>The sellable amount: the credit account's maximum for the credit sell type, else the company's rule.</summary>
        private async Task UpdateEnableSellAmount(InputConfirmResponse inputConfirm, double entrustPrice, string entrustProp)
        {
            EnableAmountSell = null;
            if (!IsSelectedRowValid('2'))
                return;
            int? amount;
            if (UseCredit)
            {
                var reply = await QueryMarginMaxBuyAsync(inputConfirm.StockCode, inputConfirm.ExchangeType, entrustPrice, '2', entrustProp, GetCollateralRatio('2'));
                if (reply.HasError)
                    return;
                amount = reply.Response.EnableAmount;
            }
            else
            {
                amount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirm, entrustPrice, entrustProp);
            }
            if (inputConfirm.StockCode == StockCodeSell && inputConfirm.ExchangeType == ExchangeTypeSell)
                EnableAmountSell = amount;
        }

        /// <summary>
        /// The default price of a side: the snapshot's level that the settings name (the previous
        /// close where that level is empty) plus the side's additional price; none under the
        /// fixed-price setting.
        /// </summary>
        private double? GetDefaultEntrustPrice(char entrustBS)
        {
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
            var handicap = SettingService.Read<Handicap>(entrustBS == '1' ? Constant.DEFAULT_BUY_PRICE : Constant.DEFAULT_SELL_PRICE);
            if (quoteCode == null || handicap == Handicap.FixedPrice)
                return null;
            var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
            if (snapshot == null)
                return null;
            var price = QuoteHelper.GetHandicapPrice(snapshot, handicap);
            if (Bribebex.Core.DoubleHelper.DoubleEquals(price, 0))
                price = (double)snapshot.PreClose;
            return price + (entrustBS == '1' ? ReadAdditionalPriceBuy() : ReadAdditionalPriceSell());
        }

        private List<ConfigItem> GetEntrustProps(string exchangeType, string stockType)
        {
            var props = EntrustPropList.For(Global, exchangeType, stockType, GetCurrentUser().NodeType, out var registration);
            if (registration.HasValue)
                IsRegistration = registration.Value;
            return props;
        }

        /// <summary>A new order property: the side's default price and available amount again.</summary>
        private async void SetEntrustProp(char entrustBS)
        {
            if (!IsSelectedRowValid(entrustBS))
                return;
            if (entrustBS == '1')
                EntrustPriceBuy = GetDefaultEntrustPrice(entrustBS);
            else
                EntrustPriceSell = GetDefaultEntrustPrice(entrustBS);
            await ReQueryCrdtEnableAmount(entrustBS);
        }

        /// <summary>The timer's work after an order of the panel's codes: the available amounts again, once.</summary>
        private async void RefreshEnableAmounts()
        {
            try
            {
                if (IsSelectedRowValid('1'))
                    await ReQueryCrdtEnableAmount('1');
                if (IsSelectedRowValid('2'))
                    await ReQueryCrdtEnableAmount('2');
            }
            catch (Exception ex)
            {
                LogHelper.LogError($"GrabTradeEntrustPanelViewModel.RefreshEnableAmounts：{ex.Message}");
            }
            finally
            {
                refreshTimer.Stop();
            }
        }

        /// <summary>The price and amount steps of the looked-up stocks.</summary>
        private void LoadBoardPoint()
        {
            foreach (var entrustBS in new[] { '1', '2' })
            {
                if (IsSelectedRowValid(entrustBS))
                {
                    SetEntrustPriceInterval(entrustBS);
                    SetEntrustAmountInterval(entrustBS);
                }
            }
        }

        private void OnFocusedPanelChanged(string typeName)
        {
            switch (typeName)
            {
                case "StockCodeBuy":
                case "EntrustPropBuy":
                case "EntrustPriceBuy":
                case "EntrustAmountBuy":
                case "EntrustBalanceBuy":
                case "BuyEntrust":
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "StockCodeSell":
                case "EntrustPropSell":
                case "EntrustPriceSell":
                case "EntrustAmountSell":
                case "EntrustBalanceSell":
                case "SellEntrust":
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
            }
        }

        /// <summary>The split settings page of the system settings.</summary>
        private void OnSplitSettingChanged()
        {
            var settings = IoC.Get<IScreen>("SystemSettingViewModel");
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(new SettingMenuSelectMessage { IsParentMenu = false, SelectMeunName = "StockSplitSettingViewModel" });
            WindowManager.ShowDialog(settings, null, true, false);
        }

        private void OnEntrustAmountBuyChanged()
        {
            if (IsSelectedRowValid('1'))
                EntrustAmountChanged('1');
        }

        private void OnEntrustAmountSellChanged()
        {
            if (IsSelectedRowValid('2'))
                EntrustAmountChanged('2');
        }

        private void OnEntrustBalanceBuyChanged()
        {
            if (IsSelectedRowValid('1'))
                SetEntrustAmountType('1');
        }

        private void OnEntrustBalanceSellChanged()
        {
            if (IsSelectedRowValid('2'))
                SetEntrustAmountType('2');
        }

        private static Reply ServiceError(string message)
        {
            var reply = new Reply();
            reply.SetError(message);
            return reply;
        }
    }

    /// <summary>
    /// The quote market codes of the grab-trade screen's product list and limit rules: the five
    /// markets that 028's order panels support (XSHG/XSHE main boards, the STAR board, the SME
    /// and growth boards).
    /// </summary>
    internal static class MarketCode
    {
        internal const string 上海A股 = "XSHG.ESA.M";
        internal const string 深圳A股 = "XSHE.ESA.M";
        internal const string 上海科创 = "XSHG.KSH";
        internal const string 深圳中小企业 = "XSHE.ESA.SMSE";
        internal const string 深圳创业企业 = "XSHE.ESA.GEM";
    }
}
