/*
 * Carries the parameters of a detail query: a contract id, a value date as int and a trade unit,
 * each in a plain private field with no checks.
 */
namespace Bribebex.TradeApi
{
    public class SwapOptiStruDetailQryRequest : Request
    {
        private string _ContractId;
        private int _ValueDate;
        private string _TradeUnit;

        /// <summary>
        /// The user goes straight to the Request base constructor; this class keeps no reference of
        /// its own.
        /// </summary>
        public SwapOptiStruDetailQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId
        {
            get
            {
                return this._ContractId;
            }
            set
            {
                this._ContractId = value;
            }
        }

        /// <summary>
        /// An unset ValueDate reads 0, the int default.
        /// </summary>
        public int ValueDate
        {
            get
            {
                return this._ValueDate;
            }
            set
            {
                this._ValueDate = value;
            }
        }

        public string TradeUnit
        {
            get
            {
                return this._TradeUnit;
            }
            set
            {
                this._TradeUnit = value;
            }
        }
    }
}
