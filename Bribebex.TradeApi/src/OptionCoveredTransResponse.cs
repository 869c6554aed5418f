/*
 * Carries the data returned by a covered-instruction query on top of the shared Response type.
 * InitDate, EntrustNo and EntrustTime keep their values in private fields of this class. The other
 * six properties route every read and write through GetValue and SetValue instead.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询备兑指令返回的Response
    /// </summary>
    public class OptionCoveredTransResponse : Response
    {
        //int	Y	交易所开市日期 8
        private int _initDate;
        /// <summary>
        /// 交易所开市日期 8
        /// </summary>
        public int InitDate
        {
            // Reads and writes go straight to the private field, with no checks or conversion.
            get { return _initDate; }
            set { _initDate = value; }
        }


        //String	Y	合同交易的号码	8
        private string _entrustNo;
        /// <summary>
        ///合同交易的号码	8
        /// </summary>
        public string EntrustNo
        {
            get { return _entrustNo; }
            set { _entrustNo = value; }
        }


        //int	Y	成交时间	6
        private int _entrustTime;
        /// <summary>
        ///成交时间	6
        /// </summary>
        public int EntrustTime
        {
            get { return _entrustTime; }
            set { _entrustTime = value; }
        }
        /// <summary>
        /// Each accessor passes a lambda naming this same property, so GetValue and SetValue
        /// receive which property is being read or assigned rather than a string key.
        /// </summary>
        public string CertifyType { get { return GetValue(() => CertifyType); } set { SetValue(() => CertifyType, value); } }
        public string IdNo { get { return GetValue(() => IdNo); } set { SetValue(() => IdNo, value); } }
        public int Pid { get { return GetValue(() => Pid); } set { SetValue(() => Pid, value); } }
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }
        public string PositionStr { get { return GetValue(() => PositionStr); } set { SetValue(() => PositionStr, value); } }
    }
}
