
/*
 * Holds the fields of an entrust declaration as a partial class deriving from Request. The
 * constructor passes the IUser to the base, and each property reads or writes its matching private
 * field with no validation.
 */
namespace Bribebex.TradeApi
{
    //回购式交易(下偏移量3622F)（委托申报(部分字段回传物理放弃) ）
    public partial class ExtfinBprEntrustRequest : Request//继承Request
    {
        //变量仅内部使用
        string StockAccount_; double EntrustBalance_; char EntrustBs_; double ExpireYearRate_;
        string OrigReportId_; int OriginalDate_; string TraderId_; string OppoTraderId_;

        public ExtfinBprEntrustRequest(IUser user) : base(user) { }//构造函数进行上下文注入

        public string StockAccount { get => StockAccount_; set => StockAccount_ = value; }
        public double EntrustBalance { get => EntrustBalance_; set => EntrustBalance_ = value; }
        public char EntrustBs { get => EntrustBs_; set => EntrustBs_ = value; }
        public double ExpireYearRate { get => ExpireYearRate_; set => ExpireYearRate_ = value; }
        public string OrigReportId { get => OrigReportId_; set => OrigReportId_ = value; }
        /// <summary>
        /// OriginalDate is an int, so any date placed in it is kept as a bare number with no format
        /// check.
        /// </summary>
        public int OriginalDate { get => OriginalDate_; set => OriginalDate_ = value; }
        /// <summary>
        /// TraderId and OppoTraderId default to null until set.
        /// </summary>
        public string TraderId { get => TraderId_; set => TraderId_ = value; }
        public string OppoTraderId { get => OppoTraderId_; set => OppoTraderId_ = value; }

    }
}
