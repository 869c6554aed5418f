namespace Bribebex.TradeApi
{
    /// <summary>
    /// 掉期账户调账申请查询响应
    /// </summary>
    public class OTCSwapBalanceApplyQryResponse : IResponse
    {

        /// <summary>
        /// 申请日期
        /// </summary>
        public int InitDate
        {
            // Date and time are kept as plain ints. A value of 0 means it was never set.
            get;

            set;
        }

        /// <summary>
        /// 申请编号
        /// </summary>
        public int SerialNo
        {
            get;

            set;
        }

        /// <summary>
        /// 申请时间
        /// </summary>
        public int CurrTime
        {
            // This is kept apart from InitDate, so ordering applications needs both fields.
            get;

            set;
        }

        /// <summary>
        /// 调拨编号
        /// 
        /// 第三方电联生成单子的会返回这个数据，其他情况返回空字符
        /// </summary>
        public string AllotNo
        {
            // An empty string and null are different values; checks for a missing number should
            // handle both.
            get;

            set;
        }

        /// <summary>
        /// 银行帐号
        /// </summary>
        public string BankAccount
        {
            get;

            set;
        }

        /// <summary>
        /// 银行户名
        /// </summary>
        public string BankAccountName
        {
            get;

            set;
        }

        /// <summary>
        /// 分支行名称
        /// </summary>
        public string BankBranchName
        {
            get;

            set;
        }

        /// <summary>
        /// 联行号
        /// </summary>
        public string BankBigpayNo
        {
            get;

            set;
        }

        /// <summary>
        /// 发生金额
        /// </summary>
        public double OccurBalance
        {
            // Amounts use double, so exact equality tests on sums may fail.
            get;

            set;
        }

        /// <summary>
        /// 3	告知撮合已审核
        /// </summary>
        public string OptorderStatus
        {
            // The status is a text code, so comparisons must use the string "3", not the number 3.
            get;

            set;
        }

        /// <summary>
        /// 申请仓位
        /// </summary>
        public string PositionStr
        {
            get;

            set;
        }
    }
}
