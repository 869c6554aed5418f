using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.Enums;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Only ImportStatus and Remark go through BindableBase's GetValue/SetValue. The strategy
    /// parameters are plain auto-properties, so changing one after binding raises no change
    /// notification and the screen will not refresh. To make a parameter update the screen live,
    /// route it through GetValue/SetValue the same way.
    /// </summary>
    public class GridTradeInfoProxy : BindableBase
    {
        #region 股票网格交易参数属性

        /// <summary>
        /// 资产属性
        /// </summary>
        public AssetProp AssetProp { get; set; }

        /// <summary>
        /// 交易证券代码
        /// </summary>
        public string TradeCode { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 初始交易价格
        /// </summary>
        public double InitPrice { get; set; }

        /// <summary>
        /// 上限交易价格
        /// </summary>
        public double UpLimitPrice { get; set; }

        /// <summary>
        /// 下限交易价格
        /// </summary>
        public double DownLimitPrice { get; set; }

        /// <summary>
        /// 网格类型
        /// </summary>
        public GridValueType GridValueType { get; set; }

        /// <summary>
        /// 网格值
        /// </summary>
        public string GridValue { get; set; }

        /// <summary>
        /// 买卖数量类型
        /// </summary>
        public OrderAmountMode OrderAmountMode { get; set; }

        /// <summary>
        /// 买卖数量：股数、市值比例、持仓比例
        /// </summary>
        public int OrderAmountValue { get; set; }

        /// <summary>
        /// 网格数量策略
        /// </summary>
        public OrderAmountStrategy OrderAmountStrategy { get; set; }

        /// <summary>
        /// 网格数量调整因子
        /// </summary>
        public double OrderAmountFactor { get; set; }

        /// <summary>
        /// 委托方式：涨跌价，市价
        /// </summary>
        public OrderMode OrderMode { get; set; }

        /// <summary>
        /// 网格档数
        /// </summary>
        public int OrderGridCount { get; set; }

        /// <summary>
        /// 触发滑点
        /// </summary>
        public int? SlippageLimit { get; set; }

        /// <summary>
        /// 启动时机
        /// </summary>
        public StartMode StartMode { get; set; }

        /// <summary>
        /// 买入档位
        /// </summary>
        public Handicap BuyHandicap { get; set; }

        /// <summary>
        /// 买入偏移
        /// </summary>
        public int BuyHandicapOffset { get; set; }

        /// <summary>
        /// 卖出档位
        /// </summary>
        public Handicap SellHandicap { get; set; }
        
        /// <summary>
        /// 卖出偏移
        /// </summary>
        public int SellHandicapOffset { get; set; }

        /// <summary>
        /// 单日单向买入金额上限，单位万元，100万以为100万。
        /// </summary>
        public decimal BuyTurn { get; set; }

        /// <summary>
        /// 单日单向卖出金额上限，单位万元，100万以为100万。
        /// </summary>
        public decimal SellTurn { get; set; }

        /// <summary>
        /// 融资还是融券
        /// </summary>
        public CreditTradeDirection CreditTradeDirection { get; set; }

        /// <summary>
        /// 交易日期起
        /// </summary>
        public int BeginDate { get; set; }

        /// <summary>
        /// 交易日期止
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 交易时间起
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>
        /// 交易时间止
        /// </summary>
        public int EndTime { get; set; }

        /// <summary>
        /// 最小持仓张数
        /// </summary>
        public int? MinHoldAmount { get; set; }

        /// <summary>
        /// 最大持仓张数
        /// </summary>
        public int? MaxHoldAmount { get; set; }

        /// <summary>
        /// 最低持仓市值
        /// </summary>
        public double? MinHoldBalance { get; set; }

        /// <summary>
        /// 最高持仓市值
        /// </summary>
        public double? MaxHoldBalance { get; set; }

        /// <summary>
        /// 价格笼子
        /// </summary>
        public double? PriceCage { get; set; }

        /// <summary>
        /// 降低资金量自动从柜台划出
        /// </summary>
        public bool AutoWithdraw { get; set; }

        /// <summary>
        /// 只自动划出买入资金
        /// </summary>
        public bool OnlyAutoWithdrawBuy { get; set; }

        /// <summary>
        /// 重买重卖
        /// </summary>
        public bool ContinousTrade { get; set; }

        /// <summary>
        /// 出DR时暂停
        /// </summary>
        public bool SleepWhenDR { get; set; }

        /// <summary>
        /// 备兑开仓标志（仅针对投资者标识状态为是的合约）
        /// </summary>
        public bool CoverFlag { get; set; }

        #endregion

        /// <summary>
        /// Leaves every parameter at its default. Enums take their zero member and strings are
        /// null. Nullable limits such as SlippageLimit, MinHoldAmount, MaxHoldBalance and PriceCage
        /// stay null, unlike zero. Numeric ranges, dates and times start at 0, so callers must fill
        /// them before the settings mean anything.
        /// </summary>
        public GridTradeInfoProxy()
        {
        }

        #region 界面相关属性

        /// <summary>
        /// 导入状态
        /// </summary>
        public GridTradeImportStatus ImportStatus { get => GetValue(() => ImportStatus); set => SetValue(() => ImportStatus, value); }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }

        #endregion
    }
}
