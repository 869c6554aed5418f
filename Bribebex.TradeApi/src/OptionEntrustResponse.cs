namespace Bribebex.TradeApi
{
    /// <summary>
    /// 委托返回的Response
    /// </summary>
    public class OptionEntrustResponse : Response
    {
        //int	Y	交易所开市日期 8
        private int _initDate;
        /// <summary>
        /// 交易所开市日期 8
        /// </summary>
        public int InitDate
        {
            // Plain int with no check. A value of 0 means the reply never set it.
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
            // Kept as a string, so leading zeros survive. An unset value reads null, not 0.
            get { return _entrustNo; }
            set { _entrustNo = value; }
        }


        //int	Y	申报号	12
        private int _reportNo;
        /// <summary>
        /// 申报号	12
        /// </summary>
        public int ReportNo
        {
            // The setter accepts any int and does not check the 12 noted above.
            get { return _reportNo; }
            set { _reportNo = value; }
        }
        

        //int	Y	批量序号	-
        private int _batchNo;
        /// <summary>
        ///批量序号
        /// </summary>
        public int BatchNo
        {
            // No size is noted for this field. It defaults to 0 when absent.
            get { return _batchNo; }
            set { _batchNo = value; }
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

    }
}
