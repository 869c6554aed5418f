/*
 * Holds one account's order draft for multi-account entry: a check flag, security, price,
 * quantity, balances and the account's user objects. The amount and price setters recompute
 * EntrustBalance as amount × price × AmountUnitStep. UpdateData copies another instance into this
 * one property by property, so existing bindings to this object stay in place.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class MulAccountInfo : WPF.Core.BindableBase
    {
        /// <summary>
        /// Unlike the other properties, SortKey is a plain backing field and does not go through
        /// GetValue/SetValue.
        /// </summary>
        private string _SortKey;
        public string SortKey { get { return _SortKey; } set { _SortKey = value; } }

        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        public int EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// Example: with amount 5, price 10.5 and AmountUnitStep 100, the balance is 5 × 10.5 × 100
        /// = 5250. An unset step keeps the default 0, so the balance stays 0.
        /// </summary>
        public int EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value, () => { EntrustBalance = EntrustAmount * EntrustPrice * AmountUnitStep; }); } }

        /// <summary>
        /// Setting the step alone does not recompute EntrustBalance, so set it before the amount or
        /// price.
        /// </summary>
        public int AmountUnitStep { get { return GetValue(() => AmountUnitStep); } set { SetValue(() => AmountUnitStep, value); } }

        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        public string EntrustProp { get { return GetValue(() => EntrustProp); } set { SetValue(() => EntrustProp, value); } }

        /// <summary>
        /// Setting the price recomputes the balance including AmountUnitStep, matching the amount
        /// setter.
        /// </summary>
        public double EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value, () => { EntrustBalance = EntrustAmount * EntrustPrice * AmountUnitStep; }); } }

        public SecuUser SecuUser { get { return GetValue(() => SecuUser); } set { SetValue(() => SecuUser, value); } }

        public CreUser CreUser { get { return GetValue(() => CreUser); } set { SetValue(() => CreUser, value); } }

        public string Account { get { return GetValue(() => Account); } set { SetValue(() => Account, value); } }

        public double EntrustBalance { get { return GetValue(() => EntrustBalance); } set { SetValue(() => EntrustBalance, value); } }

        public double EnableBalance { get { return GetValue(() => EnableBalance); } set { SetValue(() => EnableBalance, value); } }

        /// <summary>
        /// The order of assignments matters, because the amount and price setters recalculate
        /// EntrustBalance from whatever values are already set. accountInfo must not be null.
        /// </summary>
        public void UpdateData(MulAccountInfo accountInfo)
        {
            this.SortKey = accountInfo.SortKey;
            this.IsChecked = accountInfo.IsChecked;
            this.EnableAmount = accountInfo.EnableAmount;
            // The step is copied before the amount so that the amount's callback uses the source's
            // step rather than this object's old one.
            this.AmountUnitStep = accountInfo.AmountUnitStep;
            this.EntrustAmount = accountInfo.EntrustAmount;
            this.StockCode = accountInfo.StockCode;   
            this.StockName = accountInfo.StockName;   
            this.ExchangeType = accountInfo.ExchangeType; 
            this.EntrustProp = accountInfo.EntrustProp;  
            // The price is copied after the amount, so its callback recomputes the balance from
            // the source's amount, price and step together.
            this.EntrustPrice = accountInfo.EntrustPrice; 
            this.SecuUser = accountInfo.SecuUser;
            this.CreUser = accountInfo.CreUser;
            this.Account = accountInfo.Account;  
            // This last step overwrites the recomputed balance with the source's stored
            // EntrustBalance, so both objects end with the same balance even if the source's
            // balance was set directly.
            this.EntrustBalance = accountInfo.EntrustBalance;
            this.EnableBalance = accountInfo.EnableBalance;
        }
    }
}
