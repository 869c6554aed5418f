using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 交易拆分参数
    /// </summary>
    public class SplitParameter
    {
        /// <summary>
        /// 拆分类型
        /// </summary>
        public SplitTypeEnum SplitType { get; set; }
        /// <summary>
        /// 拆分方式
        /// </summary>
        public SplitModeEnum SplitMode { get; set; }
        /// <summary>
        /// 证券类型
        /// </summary>
        public string StockType { get; set; }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 是否考虑拆分笔数限制
        /// </summary>
        public bool IsSplitCountLimt { get; set; }
        /// <summary>
        /// 挂单节点
        /// </summary>
        public NodeType NodeType { get; set; }
        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public double SplitPrice { get; set; }
    }
}
