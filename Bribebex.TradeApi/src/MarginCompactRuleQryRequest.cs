
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询融资融券合约前端业务规则(MarginCompactRuleQry)
    /// </summary>
    public class MarginCompactRuleQryRequest : Request
    {
        /// <summary>
        /// Status is a char code from '0' to '4'; unset it is '\0', which lies outside that range.
        /// </summary>
        public MarginCompactRuleQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约状态
        /// 0 系统维护态 -- 1 交易维护态 -- 2 正常态 -- 3 只能买和直接还款 -- 4只能卖出
        /// </summary>
        public char Status { get; set; }
    }
}
