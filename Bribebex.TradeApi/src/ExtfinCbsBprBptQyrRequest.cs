
/*
 * Holds the filter fields of a query. Each property passes straight through to its private field,
 * and the IUser goes to the Request base.
 */
namespace Bribebex.TradeApi
{
    //质押式回购持仓查询(下偏移量4806J)（发起报价查询）
    public class ExtfinCbsBprBptQyrRequest: Request//继承Request
    {
        //变量仅内部使用
        string PositionStr_; int RequestNum_; string StockCode_; string ExchangeType_;

        public ExtfinCbsBprBptQyrRequest(IUser user) : base(user) { }//构造函数进行上下文注入

        public string PositionStr { get => PositionStr_; set => PositionStr_ = value; }
        /// <summary>
        /// RequestNum defaults to 0 and accepts any int, including negatives.
        /// </summary>
        public int RequestNum { get => RequestNum_; set => RequestNum_ = value; }
        public string StockCode { get => StockCode_; set => StockCode_ = value; }
        public string ExchangeType { get => ExchangeType_; set => ExchangeType_ = value; }

    }
}
