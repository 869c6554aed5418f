/*
 * Holds one bank account record as bindable properties with no backing fields of its own. Each
 * accessor passes a lambda naming that same property to the base class's GetValue or SetValue, so
 * the base class stores every value and identifies it by that lambda rather than by a string.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BankInfo : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// Kept as a plain int; this class applies no date format or range check to it.
        /// </summary>
        public int OpenDate
        {
            get
            {
                return GetValue<int>(() => OpenDate);
            }
            set
            {
                SetValue<int>(() => OpenDate, value);
            }
        }

        public string FundAccount
        {
            get
            {
                return GetValue<string>(() => FundAccount);
            }
            set
            {
                SetValue<string>(() => FundAccount, value);
            }
        }

        /// <summary>
        /// Stored apart from BankName; nothing here derives one from the other, so both must be
        /// set.
        /// </summary>
        public string DisplayBankName
        {
            get { return GetValue<string>(() => DisplayBankName); }
            set { SetValue<string>(() => DisplayBankName, value); }
        }
        public string BankNo
        {
            get
            {
                return GetValue<string>(() => BankNo);
            }
            set
            {
                SetValue<string>(() => BankNo, value);
            }
        }
        public string BankName
        {
            get
            {
                return GetValue<string>(() => BankName);
            }
            set
            {
                SetValue<string>(() => BankName, value);
            }
        }
        public string BankAccount
        {
            get
            {
                return GetValue<string>(() => BankAccount);
            }
            set
            {
                SetValue<string>(() => BankAccount, value);
            }
        }
        /// <summary>
        /// A single char code; this class defines no allowed values for it.
        /// </summary>
        public char BkAccountStatus
        {
            get
            {
                return GetValue<char>(() => BkAccountStatus);
            }
            set
            {
                SetValue<char>(() => BkAccountStatus, value);
            }
        }
    }
}
