/*
 * Holds a dividend record query: the product, registrar and account fields narrow the results,
 * while RequestNum and PositionStr page through them. The values are only stored, and the
 * constructor passes the user to the base Request.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class SecumDividendQryRequest : Request
    {
        private string prodCode;
        private string prodtaNo;
        /// <summary>
        /// Optional filters and paging together; each unset string stays null and RequestNum stays
        /// 0.
        /// </summary>
        private string prodAccount;
        /// <summary>
        /// A RequestNum of 0 is stored as is, and no minimum or maximum page size is enforced in
        /// this class.
        /// </summary>
        private int requestNum;
        private string positionStr;

        public SecumDividendQryRequest(IUser user) : base(user)
        {
        }

        public string ProdCode
        {
            get => 
                this.prodCode;
            set => 
                this.prodCode = value;
        }

        public string ProdtaNo
        {
            get => 
                this.prodtaNo;
            set => 
                this.prodtaNo = value;
        }

        public string ProdAccount
        {
            get => 
                this.prodAccount;
            set => 
                this.prodAccount = value;
        }

        public int RequestNum
        {
            get => 
                this.requestNum;
            set => 
                this.requestNum = value;
        }

        /// <summary>
        /// Stored without a check, so a null position is passed on as null.
        /// </summary>
        public string PositionStr
        {
            get => 
                this.positionStr;
            set => 
                this.positionStr = value;
        }
    }
}
