namespace Bribebex.TradeApi
{
    /// <summary>
    /// B101普通产品认购申请【先支付再申请】
    /// </summary>
    public class ExtfinBprEntrustResponse : EntrustResponse
    {

        /// <summary>
        /// 合同序号
        /// </summary>
        public string SerialNo
        {
            // The contract serial is a string, so any leading zeros survive; this order pays first
            // and applies later.
            get;
            set;
        }

    }
}
