/*
 * Backs a day-trade order panel that keeps separate buy and sell prices, amounts and balances,
 * with EntrustBS choosing the active side. Changing a side's price or amount recomputes that
 * side's balance. Fill, default and clear operations write to the side-specific fields. At order
 * time, OnEntrust copies the chosen side's values into the base EntrustPrice and EntrustAmount
 * before the base class places the order. Generic focus requests are mapped to the control of the
 * active side.
 */
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeQuotaDistributionCommonTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionCommonTradeViewModel : DayTradeQuotaDistributionEntrustPlugin
    {
        /// <summary>
        /// When a quote price is clicked, this reuses the amount already typed on the active side.
        /// Any EntrustBS other than '1' reads the sell amount.
        /// </summary>
        protected override int? PriceLeftClickAmount
        {
            get { return EntrustBS != '1' ? EntrustAmountSell : EntrustAmountBuy; }
        }

        #region 属性

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                // A code shorter than six characters clears the code-dependent state. Six or more
                // characters trigger OnCodeCompleted.
                SetValue(() => StockCode, value, () =>
                {
                    if (StockCode.Length < 6)
                    {
                        OnCodeClear();
                        return;
                    }

                    OnCodeCompleted();
                });
            }
        }



        public double? EntrustPriceBuy
        {
            get { return GetValue(() => EntrustPriceBuy); }
            set
            {
                SetValue(() => EntrustPriceBuy, value, () =>
                {
                    OnBuyEntrustPriceChanged();
                });
            }
        }

        public int? EntrustAmountBuy
        {
            get { return GetValue(() => EntrustAmountBuy); }
            set
            {
                SetValue(() => EntrustAmountBuy, value, () =>
                {
                    OnBuyEntrustAmountChanged();
                });
            }
        }


        public double? EntrustBalanceBuy
        {
            get { return GetValue(() => EntrustBalanceBuy); }
            set
            {
                SetValue(() => EntrustBalanceBuy, value);
            }
        }

        public double? EntrustPriceSell
        {
            get { return GetValue(() => EntrustPriceSell); }
            set
            {
                SetValue(() => EntrustPriceSell, value, () =>
                {
                    OnSellEntrustPriceChanged();
                });
            }
        }

        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set
            {
                SetValue(() => EntrustAmountSell, value, () =>
                {
                    OnSellEntrustAmountChanged();
                });
            }
        }

        public double? EntrustBalanceSell
        {
            get { return GetValue(() => EntrustBalanceSell); }
            set
            {
                SetValue(() => EntrustBalanceSell, value);
            }
        }
        #endregion

        private void OnBuyEntrustPriceChanged()
        {
            CalculateEntrustBalanceBuy();
        }

        private void OnBuyEntrustAmountChanged()
        {
            CalculateEntrustBalanceBuy();
        }

        private void OnSellEntrustPriceChanged()
        {
            CalculateEntrustBalanceSell();
        }

        private void OnSellEntrustAmountChanged()
        {
            CalculateEntrustBalanceSell();
        }



        #region 命令

        /// <summary>
        /// A new command is built on each get. Its parameter is cast to char and becomes the active
        /// side.
        /// </summary>
        public ICommand SwitchPanelCommand
        {
            get { return new DelegateCommand<object>(p => EntrustBS = p.CastTo<char>()); }
        }

        public ICommand AdjustEntrustBuyRatioCommand
        {
            get
            {
                // The enabled buy amount is scaled by the ratio, truncated by the int cast, then
                // rounded to EntrustAmountInterval. For example, 1234 × 0.5 gives 617 before
                // rounding. Nothing happens without a valid code.
                return new DelegateCommand<double>(ratio =>
                {
                    if (IsValidCode())
                    {
                        var amount = (int)(IncomeInfo.HodiernalEnableBuyAmount * ratio);
                        EntrustAmountBuy = amount.Round(EntrustAmountInterval);
                        FocusedTo(FocusedElement.EntrustAmountBuyUnit);
                    }
                });
            }
        }

        public ICommand AdjustEntrustSellRatioCommand
        {
            get
            {
                return new DelegateCommand<double>(ratio =>
                {
                    if (IsValidCode())
                    {
                        var amount = (int)(IncomeInfo.HodiernalEnableSellAmount * ratio);
                        EntrustAmountSell = amount.Round(EntrustAmountInterval);
                        FocusedTo(FocusedElement.EntrustAmountSellUnit);
                    }
                });
            }
        }

        #endregion


        protected override void OnEntrust(char entrustBS)
        {
            // Here only '2' selects the sell fields and any other value uses the buy fields.
            // Elsewhere in the class only '1' counts as buy. The base properties must be set
            // before base.OnEntrust runs.
            if (entrustBS == '2')
            {
                EntrustPrice = EntrustPriceSell;
                EntrustAmount = EntrustAmountSell;
            }
            else
            {
                EntrustPrice = EntrustPriceBuy;
                EntrustAmount = EntrustAmountBuy;
            }

            base.OnEntrust(entrustBS);
        }

        protected override void OnEntrustBSChanged()
        {
            // Without a valid code, a StockCode focus is requested, which FocusedTo turns into the
            // active side's price input.
            if (!IsValidCode())
            {
                FocusedTo(FocusedElement.StockCode);
                return;
            }

            FocusedTo(FocusedElement.EntrustPriceUnit);
        }

        protected override void SetDefaultEntrustPrice()
        {
            // The base sets EntrustPrice first. Copying it to both sides then recomputes both
            // balances through the setters.
            base.SetDefaultEntrustPrice();
            EntrustPriceBuy = EntrustPrice;
            EntrustPriceSell = EntrustPrice;
        }

        protected override void SetDefaultEntrustAmount()
        {
            base.SetDefaultEntrustAmount();

            // Both sides start from the base default amount. A long position (positive) preloads
            // the sell amount with the holding. A short position (negative, e.g. −300) preloads
            // the buy amount with its magnitude, 300. With a zero position both sides keep the
            // base default.
            EntrustAmountSell = EntrustAmountBuy = EntrustAmount;
            var amount = IncomeInfo.PositionAmount;
            if (amount > 0)
            {
                EntrustAmountSell = amount.Round(EntrustAmountInterval);
            }
            else if (amount < 0)
            {
                EntrustAmountBuy = (-amount).Round(EntrustAmountInterval);
            }
        }

        protected override void ClearInput()
        {
            // Nulling the four fields also nulls both balances, because the setters recompute them
            // from null operands.
            base.ClearInput();

            EntrustPriceBuy = null;
            EntrustAmountBuy = null;
            EntrustPriceSell = null;
            EntrustAmountSell = null;
        }

        protected override void OnPriceLeftClick(QuoteLevelInfo info)
        {
            // A null quote level, or one whose price is null or zero, is ignored.
            if (info != null && (info.Price ?? 0) != 0)
                FillTradeInfo(EntrustBS, info.Price?.CastTo<double>(), PriceLeftClickAmount);
        }

        protected override void FillTradeInfo(char? entrustBS, double? entrustPrice, int? entrustAmount)
        {
            // A null side keeps the current EntrustBS. A null price or amount clears the
            // corresponding field on that side.
            EntrustBS = entrustBS ?? EntrustBS;
            if (entrustAmount != null)
                entrustAmount = entrustAmount.Value.Round(EntrustAmountInterval);
            if (EntrustBS == '1')
            {
                EntrustPriceBuy = entrustPrice;
                EntrustAmountBuy = entrustAmount;
            }
            else
            {
                EntrustPriceSell = entrustPrice;
                EntrustAmountSell = entrustAmount;
            }
            FocusedTo(FocusedElement.EntrustPriceUnit);
        }

        protected override void FocusedTo(FocusedElement element)
        {
            // Generic elements are translated to the buy or sell variant according to EntrustBS.
            // Any other element passes through unchanged.
            if (element == FocusedElement.StockCode)
                element = EntrustBS == '1' ? FocusedElement.EntrustPriceBuyInput : FocusedElement.EntrustPriceSellInput;
            else if (element == FocusedElement.EntrustPriceUnit)
                element = EntrustBS == '1' ? FocusedElement.EntrustPriceBuyUnit : FocusedElement.EntrustPriceSellUnit;
            else if (element == FocusedElement.EntrustAmountUnit)
                element = EntrustBS == '1' ? FocusedElement.EntrustAmountBuyUnit : FocusedElement.EntrustAmountSellUnit;
            base.FocusedTo(element);
        }

        private void CalculateEntrustBalanceBuy()
        {
            // The balance is amount × unit step × price, so 5 lots of a 100-share step at 10.5
            // gives 5250. If either the amount or the price is null, the lifted arithmetic yields
            // a null balance.
            var unit = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, DayTradeService.NodeType);
            EntrustBalanceBuy = (EntrustAmountBuy * unit) * EntrustPriceBuy;
        }

        private void CalculateEntrustBalanceSell()
        {
            var unit = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, DayTradeService.NodeType);
            EntrustBalanceSell = (EntrustAmountSell * unit) * EntrustPriceSell;
        }

        /// <summary>
        /// Only ReceiveLevel events are handled. They update the quoted code and switch the side
        /// when the message carries one.
        /// </summary>
        private void OnStockMarketMessageReceived(StockMarketMessage message)
        {
            //任何时候接收到的股票代码行情消息, 应该更新订阅的股票代码信息
            if (message.EventType == StockMarketEventType.ReceiveLevel)
            {
                UpdateQuoteCode(message.QuoteCode);
                if (message.EntrustBS.HasValue)
                    EntrustBS = message.EntrustBS.Value;
            }
        }
    }
}
