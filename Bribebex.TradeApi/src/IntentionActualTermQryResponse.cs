/*
 * Response holding the position string, the actual number of days funds are occupied, and the
 * actual expiry date, each stored in a private field behind a pass-through property.
 */
namespace Bribebex.TradeApi
{
    public class IntentionActualTermQryResponse : Response
    {
        /// <summary>
        /// 岗位编码
        /// </summary>
        private string _positionStr;

        /// <summary>
        /// 岗位编码
        /// </summary>
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value; }
        }

        /// <summary>
        /// 实际占款天数
        /// </summary>
        private int _actualTerm;

        /// <summary>
        /// 实际占款天数
        /// </summary>
        public int ActualTerm
        {
            get { return _actualTerm; }
            set { _actualTerm = value; }
        }

        /// <summary>
        /// 实际到期日
        /// </summary>
        private int _factExpireDate;

        /// <summary>
        /// 实际到期日
        /// </summary>
        public int FactExpireDate
        {
            // The expiry date is held as an int rather than a DateTime, and an unset value reads
            // as zero.
            get { return _factExpireDate; }
            set { _factExpireDate = value; }
        }
    }
}
