/*
 * Plain data holder for one order record in grid trading: a key string plus flags for withdrawal,
 * redemption and added points, with no logic of its own.
 */
namespace SELLAFEN.GridTrade
{
    public class GTEntrustInfo
    {
        public GTEntrustInfo()
        {
            // Only isRedeem is set here; the other flags start at the bool default of false.
            this.isRedeem = false;
        }
        public bool isWithdrawed { get; set; }
        public string EntrsutKey { get; set; }
        public bool NeedWithdrawed { get; set; }

        /// <summary>
        /// 这个可能不用记录下来 这个是为了标记该笔委托单是否是为了达到修正交易价格的赎回单
        /// </summary>
        public bool isRedeem { get; set; }

        /// <summary>
        /// 2017-3-20注解：标记该笔委托单是否需要补单 原先的目的是为了处理卖点加入赎回单买入价后造成最大持有量为当前应该持有仓时需要补一笔卖单。
        /// 现在不去计算修正价，而是直接用赎回单买入价作为修正价后补单这个逻辑可能暂时不需要了。
        /// </summary>
        public bool IsNeedAddPoint { get; set; }
        public bool IsAddedPonit { get; set; }
    }
}
