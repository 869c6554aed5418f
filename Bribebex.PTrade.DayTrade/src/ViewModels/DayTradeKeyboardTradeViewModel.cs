/*
 * A keyboard-driven day-trade order panel that keeps separate buy and sell price/amount pairs,
 * each with a total balance that is recomputed whenever its price or amount changes. EntrustBS
 * picks the active side ('1' buy, '2' sell). Ctrl+D and SwitchPanelCommand change it, and
 * FocusedTo redirects generic focus targets to that side's fields. Default-fill, clear and
 * external-fill routines populate both pairs. On submit, OnEntrust copies the active pair into the
 * shared EntrustPrice/EntrustAmount before the base class places the order.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// 当日交易-五档键盘交易-下单
    /// </summary>
    [Export("DayTradeKeyboardTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeKeyboardTradeViewModel : DayTradeEntrustPlugin
    {
        protected override bool IsKeyBoard
        {
            get
            {
                return true;
            }
        }

        protected override int? PriceLeftClickAmount
        {
            get
            {
                // A price left-click uses the active side's amount; any EntrustBS other than '1'
                // takes the sell amount.
                return EntrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            }
        }

        protected override double? QueryPrice
        {
            get
            {
                // Price queries always read the buy-side price, even while the sell side is
                // active.
                return EntrustPriceBuy;
            }
        }

        /// <summary>
        /// Margin mode: the day-trade credit setting (SystemSetting/DayTradeEnableCredit).
        /// </summary>
        protected bool IsRzrqModel => ConfigBindableData.DayTradeEnbaleCredit;

        public double? EntrustPriceBuy
        {
            get
            {
                return GetValue(() => EntrustPriceBuy);
            }
            set
            {
                SetValue(() => EntrustPriceBuy, value, async () =>
                {
                    // The available buy amount is refreshed in every case except margin mode with
                    // an A-share or fund on Sse; in that one case only the balance below is
                    // recomputed.
                    if (!IsRzrqModel || (StockType != StockTypes.A && StockType != StockTypes.Fund) || ExchangeType != Bribebex.TradeApi.ExchangeType.Sse)
                    {
                        await UpdateEnableBuyAmount();
                    }

                    //刷新买入总金额
                    RefreshEntrustBalanceBuy();
                });
            }
        }

        public int? EntrustAmountBuy
        {
            get
            {
                return GetValue(() => EntrustAmountBuy);
            }
            set
            {
                SetValue(() => EntrustAmountBuy, value, () =>
                {
                    //刷新买入总金额
                    RefreshEntrustBalanceBuy();
                });
            }
        }

        public double? EntrustBalanceBuy
        {
            get
            {
                return GetValue(() => EntrustBalanceBuy);
            }
            set
            {
                SetValue(() => EntrustBalanceBuy, value);
            }
        }


        public double? EntrustPriceSell
        {
            get
            {
                return GetValue(() => EntrustPriceSell);
            }
            set
            {
                SetValue(() => EntrustPriceSell, value, () =>
                {
                    //刷新卖出总金额
                    RefreshEntrustBalanceSell();

                });
            }
        }

        public int? EntrustAmountSell
        {
            get
            {
                return GetValue(() => EntrustAmountSell);
            }
            set
            {
                SetValue(() => EntrustAmountSell, value, () =>
                {
                    //刷新卖出总金额
                    RefreshEntrustBalanceSell();
                });
            }
        }

        public double? EntrustBalanceSell
        {
            get
            {
                return GetValue(() => EntrustBalanceSell);
            }
            set
            {
                SetValue(() => EntrustBalanceSell, value);
            }
        }

        public ICommand SwitchPanelCommand
        {
            // The command parameter is converted to a char, with '\0' passed to CastTo as the
            // fallback, and becomes the active side.
            get { return new RelayCommand<object>(d => EntrustBS = d.CastTo<char>('\0')); }
        }

        private void RefreshEntrustBalanceBuy()
        {
            int unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, DayTradeService.NodeType);

            // Balance = amount × unit step × price, e.g. 5 × 100 × 10.5 = 5250; a null amount or
            // price makes the balance null through lifted nullable arithmetic.
            EntrustBalanceBuy = EntrustAmountBuy * unitStep * EntrustPriceBuy;

        }


        private void RefreshEntrustBalanceSell()
        {
            int unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, DayTradeService.NodeType);

            EntrustBalanceSell = EntrustAmountSell * unitStep * EntrustPriceSell;

        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="entrustBS"></param>
        protected override void OnEntrust(char entrustBS)
        {
            // Only '2' selects the sell pair; every other value submits the buy pair.
            if(entrustBS=='2')
            {
                EntrustPrice = EntrustPriceSell;
                EntrustAmount = EntrustAmountSell;
                
            }
            else
            {
                EntrustPrice = EntrustPriceBuy;
                EntrustAmount = EntrustAmountBuy;
            }
            // The base call must come after the copy so that it sees the chosen side's price and
            // amount.
            base.OnEntrust(entrustBS);
        }

        /// <summary>
        /// 处理快捷键命令
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "CtrlD":
                    // Toggles between buy and sell; any value other than '1', including '\0',
                    // becomes '1'. Returning true marks the key as handled, and all other keys
                    // fall through to the base handler.
                    EntrustBS = EntrustBS == '1' ? '2' : '1';
                    return true;
                default:
                    return await base.HandleShortcut(shortcut);
            }
        }

        protected override void OnEntrustBSChanged()
        {
            
            // Without a valid code, focus goes to SecurityCode, which FocusedTo turns into the
            // active side's price field; otherwise focus goes to that side's amount field.
            if (!IsValidCode())
            {
                FocusedTo(FocusedElement.SecurityCode);
                return;
            }
            FocusedTo(FocusedElement.EntrustAmount);
        }

        protected override void SetDefaultEntrustPrice()
        {
            //填充买卖价格
            base.SetDefaultEntrustPrice();
            // Both sides start from the same default price computed by the base class.
            EntrustPriceBuy = EntrustPrice;
            EntrustPriceSell = EntrustPrice;
        }

        protected override void SetDefaultEntrustAmount()
        {
            //填充买卖数量
            base.SetDefaultEntrustAmount();
            EntrustAmountBuy = EntrustAmount;
            EntrustAmountSell = EntrustAmount;

            // Filling with the position overrides only one side. A long position fills the sell
            // amount, a short one fills the buy amount with its absolute value, and both are
            // rounded with RoundType.Ceiling to EntrustAmountInterval. A zero position keeps both
            // defaults.
            if (IsFillWithPosition)
            {
                //持仓填满
                int amount = IncomeInfo.PositionAmount;
                if (amount > 0)
                {
                    EntrustAmountSell =  Utility.Round(amount, EntrustAmountInterval, RoundType.Ceiling);
                }
                else if (amount < 0)
                {
                    EntrustAmountBuy = Utility.Round(-amount, EntrustAmountInterval, RoundType.Ceiling);
                }
            }
        }

        protected override void ClearInput()
        {
            base.ClearInput();
            EntrustPriceBuy = null;
            EntrustAmountBuy = null;
            EntrustPriceSell = null;
            EntrustAmountSell = null;
        }

        protected override void FillTradeInfo(char? entrustBS, double? entrustPrice, int? entrustAmount)
        {
            // A null entrustBS keeps the current side, and the null checks below then fill both
            // sides.
            EntrustBS = entrustBS ?? EntrustBS;           
            int positionAmount = IncomeInfo.PositionAmount;
            //买入
            if (entrustBS == null || EntrustBS == '1')
            {
                EntrustPriceBuy = entrustPrice;
                int? amount = entrustAmount;

                // A short position replaces the supplied amount so that the buy closes it out.
                if (IsFillWithPosition && positionAmount < 0)
                {
                    //持仓填满，T+0，持有空仓平仓买入
                    amount = -positionAmount;
                }
                // A null amount stays null and skips rounding, which clears the field.
                if (null != amount)
                {
                    amount = Utility.Round(amount.Value, EntrustAmountInterval, RoundType.Ceiling);
                }
                EntrustAmountBuy = amount;                
            }

            //卖出
            if (entrustBS == null || EntrustBS == '2')
            {
                EntrustPriceSell = entrustPrice;
                int? amount = entrustAmount;
                // A long position replaces the supplied amount so that the sell covers all of it.
                if (IsFillWithPosition && positionAmount > 0)
                {
                    //持仓填满，
                    amount = positionAmount;
                }
                if (null != amount)
                {
                    amount = Utility.Round(amount.Value, EntrustAmountInterval, RoundType.Ceiling);
                }
                EntrustAmountSell = amount;                
            }
            FocusedTo(FocusedElement.EntrustAmount);
        }

        protected override void FocusedTo(FocusedElement element)
        {
            // The generic targets SecurityCode, EntrustAmount and EntrustButton map to the buy or
            // sell variant of the price field, amount field or third quick-amount control. Any
            // other element passes through unchanged.
            if (element == FocusedElement.SecurityCode)
            {
                element = EntrustBS == '1'
                    ? FocusedElement.FiveEntrustPriceBuy
                    : FocusedElement.FiveEntrustPriceSell;
               
            }
            else if (element == FocusedElement.EntrustAmount)
            {
                element = EntrustBS == '1'
                    ? FocusedElement.FiveEntrustAmountBuy
                    : FocusedElement.FiveEntrustAmountSell;
            }
            else if (element == FocusedElement.EntrustButton)
            {
                element = EntrustBS == '1'
                    ? FocusedElement.FiveEntrustQuickAmount3
                    : FocusedElement.FiveEntrustQuickAmountReverse3;
            }
            base.FocusedTo(element);
        }
    }
}
