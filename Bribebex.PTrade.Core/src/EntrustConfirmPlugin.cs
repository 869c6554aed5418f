/*
 * Holds the order details a confirmation dialog shows for an entrust, and records whether the user
 * accepted it. Every property stores its value through the Plugin base's GetValue and SetValue,
 * keyed by an expression naming that property. YesCommand and NoCommand route to OnYes and OnNo,
 * which set DialogResult to true or false. Derived classes can override either method to add their
 * own steps.
 */
using System.Windows.Input;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public abstract class EntrustConfirmPlugin : Plugin
    {
        /// <summary>
        /// Nullable: OnYes makes it true and OnNo makes it false; any other value comes only from
        /// code that sets it directly.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => this.DialogResult); }
            set { SetValue<bool?>(() => this.DialogResult, value); }
        }

        public string ExchangeType
        {
            get { return GetValue<string>(() => this.ExchangeType); }
            set { SetValue<string>(() => this.ExchangeType, value); }
        }

        public string StockCode
        {
            get { return GetValue<string>(() => this.StockCode); }
            set { SetValue<string>(() => this.StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue<string>(() => this.StockName); }
            set { SetValue<string>(() => this.StockName, value); }
        }

        public char EntrustBS
        {
            get { return GetValue<char>(() => this.EntrustBS); }
            set { SetValue<char>(() => this.EntrustBS, value); }
        }

        public string EntrustProp
        {
            get { return GetValue<string>(() => this.EntrustProp); }
            set { SetValue<string>(() => this.EntrustProp, value); }
        }

        public double EntrustPrice
        {
            get { return GetValue<double>(() => this.EntrustPrice); }
            set { SetValue<double>(() => this.EntrustPrice, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue<int>(() => this.EntrustAmount); }
            set { SetValue<int>(() => this.EntrustAmount, value); }
        }

        public string StockType
        {
            get { return GetValue<string>(() => this.StockType); }
            set { SetValue<string>(() => this.StockType, value); }
        }

        public bool IsRegistration
        {
            get { return GetValue<bool>(() => this.IsRegistration); }
            set { SetValue<bool>(() => this.IsRegistration, value); }
        }

        /// <summary>
        /// This flag and BondRiskNotice are stored separately; nothing in this class ties one to
        /// the other.
        /// </summary>
        public bool IsShowBondRiskNotice
        {
            get { return GetValue<bool>(() => this.IsShowBondRiskNotice); }
            set { SetValue<bool>(() => this.IsShowBondRiskNotice, value); }
        }

        public string BondRiskNotice
        {
            get { return GetValue<string>(() => this.BondRiskNotice); }
            set { SetValue<string>(() => this.BondRiskNotice, value); }
        }

        /// <summary>
        /// Each read of the getter creates a new DelegateCommand, so two reads return different
        /// instances that call the same method.
        /// </summary>
        public ICommand YesCommand
        {
            get
            {
                return new DelegateCommand(OnYes);
            }
        }

        public ICommand NoCommand
        {
            get
            {
                return new DelegateCommand(OnNo);
            }
        }

        /// <summary>
        /// Only this body and direct assignment set a true result, so an override that replaces it
        /// without calling base leaves DialogResult as it was.
        /// </summary>
        protected virtual void OnYes()
        {
            this.DialogResult = true;
        }

        protected virtual void OnNo()
        {
            this.DialogResult = false;
        }
    }
}
