/*
 * Drives an order panel where the user enters a fund balance that is turned into an order amount,
 * and an amount that is turned back into a balance. Both directions use step sizes looked up for
 * code "204". It overrides hooks of StockEntrustPanel. InitialValues loads fixed settings and
 * steps, and InitialStockCodeInfo fills in a confirmed code's details in a set order. The balance
 * and amount handlers keep the two fields consistent. The check methods run before submission;
 * each shows a message and returns false on the first failed rule.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Stock.Models;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared means MEF creates a new instance for each import of the
    /// "ReverseRepoEntrustPanelViewModel" IPlugin contract, so panels never share state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ReverseRepoEntrustPanelViewModel", typeof(IPlugin))]
    public class ReverseRepoEntrustPanelViewModel : StockEntrustPanel
    {

        /// <summary>
        /// These overrides supply the panel-specific validation and limit messages that the base
        /// class shows.
        /// </summary>
        protected override string ERROR_STOCK_CODE
        {
            get
            {
                return "请先输入正确的周期品种代码！";
            }
        }
        protected override string ERROR_ENTRUST_PRICE
        {
            get
            {
                return "请先输入委托价格！";
            }
        }
        protected override string ERROR_ENTRUST_AMOUNT
        {
            get
            {
                return "请先输入拟融入资金额！";
            }
        }
        protected override string OVER_LIMIT_ENTRUST_PRICE
        {
            get
            {
                return "委托价格超出价格限制，请检查委托价格是否正确！";
            }
        }
        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get
            {
                return "拟融入资金额超出本日最大可委托额度，请检查拟融入资金额是否正确！";
            }
        }

        public bool IsSupportBuyRepo
        {
            get { return GetValue(() => IsSupportBuyRepo); }
            set { SetValue(() => IsSupportBuyRepo, value); }
        }

        public int? BondTerm
        {
            get { return GetValue(() => BondTerm); }
            set { SetValue(() => BondTerm, value); }
        }

        public int? FundUsedDays
        {
            get { return GetValue(() => FundUsedDays); }
            set { SetValue(() => FundUsedDays, value); }
        }

        /// <summary>
        /// Converts balance to amount with nullable arithmetic. For example, a balance of 100000
        /// with an interval of 10 gives a Unit of 100 and an amount of 1000. A null balance yields
        /// a null amount.
        /// </summary>
        protected override void OnEntrustBalanceChanged()
        {
            var Unit = EntrustBalance / 1000;
            var Interval = EntrustAmountInterval;
            EntrustAmount = (int?)(Unit * Interval);
        }

        protected override void InitialOptions()
        {
        }

        /// <summary>
        /// The four step values all come from TradeHelper for code "204" and depend on ExchangeType
        /// and the user's NodeType, so both must already be set.
        /// </summary>
        protected override void InitialValues()
        {
            EntrustBS = '2';
            EntrustProp = "100";
            PricePrecision = 3;
            EntrustAmountInterval = TradeHelper.GetAmountStep("204", ExchangeType, CurrentUser.NodeType);
            EntrustAmountUnit = TradeHelper.GetAmountUnit("204", ExchangeType, CurrentUser.NodeType);
            EntrustPriceInterval = TradeHelper.GetPriceStep("204", ExchangeType, CurrentUser.NodeType);
            EntrustBalanceInterval = TradeHelper.GetBalanceStep("204", ExchangeType, CurrentUser.NodeType);

            IsSupportBuyRepo = CompanyService.Instance.GetCompany(SecuUser).GetIsSupportBuyRepo();
        }

        /// <summary>
        /// Price and amount steps are updated before the defaults that use them. UpdateEnableAmount
        /// is awaited so it finishes before the default amount is set.
        /// </summary>
        protected async override Task InitialStockCodeInfo(TradeApi.InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            UpdateEntrustPriceInterval();
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            SetDefaultEntrustPrice();
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
            BondTerm = inputConfirm.BondTerm;
            FundUsedDays = inputConfirm.FundUsedDays;
        }

        /// <summary>
        /// Only rewrites the balance when the amount no longer matches the balance, which avoids
        /// looping with OnEntrustBalanceChanged.
        /// </summary>
        protected override void UpdateEntrustBalance(bool IsRatio = false)
        {
            // The int cast truncates any fractional result toward zero.
            var tempEntrustAmount = (int?)(EntrustBalance / 1000 * EntrustAmountInterval);
            if (tempEntrustAmount != EntrustAmount)
            {
                double? tmp;
                if (EntrustAmount != null)
                {
                    if (tempEntrustAmount == EntrustAmount)
                    {
                        tmp = EntrustBalance;
                    }
                    else
                    {
                        // Reverses the balance-to-amount formula. For example, an amount of 1005
                        // with an interval of 10 gives 100500.
                        tmp = EntrustAmount.Value * 1000.0 / EntrustAmountInterval;
                    }
                }
                else
                {
                    tmp = null;
                }
                if (tmp != null)
                {
                    // Rounds down to a multiple of the balance step. With a step of 1000, 100500
                    // becomes 100000.
                    EntrustBalance = Math.Floor(tmp.Value / EntrustBalanceInterval) * EntrustBalanceInterval;
                }
            }
        }

        protected override void ClearInput()
        {
            base.ClearInput();
            // Also clears the balance, which the base class does not know about.
            EntrustBalance = null;
        }

        /// <summary>
        /// Replaces the base behaviour without calling it, dropping the confirmed-code details and
        /// the enable amount.
        /// </summary>
        protected override void ClearAuxiliary()
        {
            InputConfirmResult = null;
            EnableAmount = null;
            BondTerm = null;
            FundUsedDays = null;
        }

        protected override bool CheckEntrustAmount()
        {
            if (StockType == "204")
            {
                if (EntrustBalance == null || EntrustBalance == 0)
                {
                    MessageBox.Info("可融金额不能为零！");
                    return false;
                }

                // Recomputes the balance from the amount and floors it to the balance step. For
                // example, a balance of 100500 gives an amount of 1005 and a calc of 100000, which
                // does not match, so the balance is rejected.
                double calc = EntrustAmount == null ? EntrustBalance.Value : Math.Floor(EntrustAmount.Value * 1000.0 / EntrustAmountInterval / EntrustBalanceInterval) * EntrustBalanceInterval;
                if (calc != EntrustBalance)
                {
                    var balanceStep1 = TradeHelper.GetBalanceStep("204", ExchangeType, CurrentUser.NodeType);
                    var balanceStep2 = TradeHelper.GetBalanceStep("204", ExchangeType, CurrentUser.NodeType);
                    MessageBox.Info(string.Format("普通委托模式的委托数量必须为{0}的倍数,蓝鲸模式的委托数量必须为{1}的倍数!", balanceStep1, balanceStep2));
                    return false;
                }
            }

            // For every stock type, a null or zero amount still fails here.
            if (EntrustAmount == null || EntrustAmount == 0)
            {
                MessageBox.Info(ERROR_ENTRUST_AMOUNT);
                FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }
            return true;
        }

        protected override bool CheckAmountLimit()
        {
            if (NeedLimitAmount)
            {
                // A null EntrustAmount compares as false, so it passes this check.
                if (EntrustAmount > LimitAmount)
                {
                    MessageBox.Error(OVER_LIMIT_ENTRUST_AMOUNT, "委托不输出提示！");
                    FocusedElement = FocusedElement.EntrustAmount;
                    return false;
                }
            }
            return true;
        }
    }
}
