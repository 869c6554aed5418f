using TORREBEX.Communication;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外电子合同确认返回
    /// </summary>
    public class OfEcontractSignResponse : Response
    {
        /// <summary>
        /// A plain backing field, so the value store sends no change notification.
        /// </summary>
        private int _serialNo;

        /// <summary>
        /// 成功的成交流水
        /// </summary>
        /// 
        public int SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value;}
        }
    }
}
