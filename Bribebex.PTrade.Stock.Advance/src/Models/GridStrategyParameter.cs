using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格策略参数[通用+网格策略参数]
    /// </summary>
    public class GridStrategyParameter : Core.IToolParameter
    {
        #region 通用参数
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsUsed { get; set; }
        /// <summary>
        /// 价格小数点保留位数
        /// </summary>
        public int Precision { get; set; }
        /// <summary>
        /// 价格最小变动值
        /// </summary>
        public double PriceStep { get; set; }
        /// <summary>
        /// 数量最小变动值
        /// </summary>
        public int AmountStep { get; set; }
        /// <summary>
        /// 最小买入量
        /// </summary>
        public int MinAmount { get; set; }
        /// <summary>
        /// 最大买入量
        /// </summary>
        public int MaxAmount { get; set; }
        /// <summary>
        /// 数量单位
        /// </summary>
        public string AmountUnit { get; set; }
        /// <summary>
        /// 数量倍数
        /// </summary>
        public int Multiplier { get; set; }
        #endregion

        #region 网格策略参数
        /// <summary>
        /// 网格类型
        /// </summary>
        public GridValueType GridValueType { get; set; }
        /// <summary>
        /// 网格大小
        /// </summary>
        public int GridValue { get; set; }
        /// <summary>
        /// 网格比率[0~1]
        /// </summary>
        public double GridPercent { get; set; }
        /// <summary>
        /// 网格限制
        /// </summary>
        public int? GridLimit { get; set; }
        /// <summary>
        /// 委托数量模式
        /// </summary>
        public OrderAmountMode OrderAmountMode { get; set; }
        /// <summary>
        /// 最大委托数量
        /// </summary>
        public int OrderAmount { get; set; }
        /// <summary>
        /// 最大委托额度
        /// </summary>
        public double OrderBalance { get; set; }
        /// <summary>
        /// 保留资金比率[0~1]
        /// </summary>
        public double ReserveRatio { get; set; }
        /// <summary>
        /// 是否自动补仓
        /// </summary>
        public bool AutoBuildPosition { get; set; }
        /// <summary>
        /// 补仓数量模式
        /// </summary>
        public BuildAmountMode BuildAmountMode { get; set; }
        /// <summary>
        /// 启用余额百分比
        /// </summary>
        public double EnableBalancePercent { get; set; }
        /// <summary>
        /// 买入数量
        /// </summary>
        public int BuyAmount { get; set; }
        /// <summary>
        /// 买入价格档
        /// </summary>
        public Handicap BuyHandicap { get; set; }
        /// <summary>
        /// 买入价格偏移
        /// </summary>
        public int BuyHandicapOffset { get; set; }
        /// <summary>
        /// 撤单延迟
        /// </summary>
        public int? WithdrawDelay { get; set; }

        #endregion
    }
}
