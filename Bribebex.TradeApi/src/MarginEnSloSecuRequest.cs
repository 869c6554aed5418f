/*
 * Holds the inputs of a Request subtype: a StockCode, a PositionStr, a one-character CashGroupProp
 * and an int RequestNum. Each property reads and writes its private field directly, with no
 * checks.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MarginEnSloSecuRequest : Request
    {
        private string stockCode;
        private string positionStr;
        private char cashGroupProp;
        private int requestNum;

        /// <summary>
        /// Only forwards the user to the base constructor. Until a caller sets them, the strings
        /// stay null, the char stays '\0' and the int stays 0.
        /// </summary>
        public MarginEnSloSecuRequest(IUser user) : base(user)
        {
        }

        public string StockCode
        {
            get => 
                this.stockCode;
            set => 
                this.stockCode = value;
        }

        public string PositionStr
        {
            get => 
                this.positionStr;
            set => 
                this.positionStr = value;
        }

        public char CashGroupProp
        {
            get => 
                this.cashGroupProp;
            set => 
                this.cashGroupProp = value;
        }

        public int RequestNum
        {
            get => 
                this.requestNum;
            set => 
                this.requestNum = value;
        }
    }
}
