
/*
 * Holds the fields of an entrust request deriving from Request. The constructor gives the IUser to
 * the base, and the seven properties store values exactly as assigned in private fields, so unset
 * strings remain null.
 */
namespace Bribebex.TradeApi
{
    //质押式回购委托预约入库(下偏移量4809S)（质押式回购委托预约入库）
    public class ExtfinCbsBprBpuEntrustRequest: Request//继承Request
    {
        //变量仅内部使用
        string StockAccount_; string TraderId_; string OppoTraderId_; double ExpireYearRate_; string OrigReportId_;
        string EntrustReference_; string Remark_;

        public ExtfinCbsBprBpuEntrustRequest(IUser user) : base(user) { }//构造函数进行上下文注入

        public string StockAccount { get => StockAccount_; set => StockAccount_ = value; }
        public string TraderId { get => TraderId_; set => TraderId_ = value; }
        public string OppoTraderId { get => OppoTraderId_; set => OppoTraderId_ = value; }
        /// <summary>
        /// ExpireYearRate is a double and defaults to 0.0, which cannot be told apart from an
        /// explicit zero.
        /// </summary>
        public double ExpireYearRate { get => ExpireYearRate_; set => ExpireYearRate_ = value; }
        public string OrigReportId { get => OrigReportId_; set => OrigReportId_ = value; }
        public string EntrustReference { get => EntrustReference_; set => EntrustReference_ = value; }
        public string Remark { get => Remark_; set => Remark_ = value; }

    }
}
