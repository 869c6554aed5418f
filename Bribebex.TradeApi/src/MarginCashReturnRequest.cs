
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Margin repayment request. CompactId names one contract, while CompactIdStr lists several in
    /// matching order; CashGroupProp marks single or combined repayment and EntrustType marks
    /// normal or collateral transfer.
    /// </summary>
    public class MarginCashReturnRequest : Request
    {
        /// <summary>
        /// Repayment is bound to the signed-in user through the base Request.
        /// </summary>
        public MarginCashReturnRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 币种类型
        /// </summary>
        public string MoneyType { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 发生金额
        /// </summary>
        public double OccurBalance { get; set; }

        /// <summary>
        /// 头寸编号
        /// </summary>
        public string CompactId { get; set; }

        /// <summary>
        /// 头寸编号(依次对应)
        /// </summary>
        public string CompactIdStr { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBs { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }

        /// <summary>
        /// 委托类别（0：正常1：担保品划转）
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 组合标志（0 单独1 组合）
        /// </summary>
        public char CashGroupProp { get; set; }

        /// <summary>
        /// 合约日期
        /// </summary>
        public int CompactDate { get; set; }
    }
}
