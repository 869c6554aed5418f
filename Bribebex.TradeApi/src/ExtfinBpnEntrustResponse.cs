namespace Bribebex.TradeApi
{
    /// <summary>
    /// B100普通产品认购申请【先申请再支付】
    /// </summary>
    public class ExtfinBpnEntrustResponse : EntrustResponse
    {

        /// <summary>
        /// 合同序号
        /// </summary>
        public string SerialNo
        {
            // The contract serial is a string, so any leading zeros survive; this order applies
            // first and pays later.
            get;
            set;
        }

    }
}
