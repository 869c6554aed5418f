/*
 * Holds only the user and factor ids, the same pair of properties found on the fuller factor
 * classes; both start null.
 */
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 扩展选股Id属性
    /// </summary>
    public class StrategyFactorIdInfo
    {
        private string userId;

        /// <summary>
        /// 用户编号
        /// </summary>
        public string user_id
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        private string factorId;

        /// <summary>
        /// 扩展选股因子编号
        /// </summary>
        public string factor_id
        {
            get { return this.factorId; }
            set { this.factorId = value; }
        }
    }
}
