using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询历史方案流水的响应。
    /// </summary>
    public class QueryHisSchemeInfoResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 对应资金账号：外部资金账户
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 资产属性：A-自营业务资产 B-委托资产
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 方案创建日期
        /// </summary>
        public int CreateDate { get; set; }
        /// <summary>
        /// 方案创建时间
        /// </summary>
        public int CreateTime { get; set; }
        /// <summary>
        /// 方案模板ID
        /// </summary>
        public int StrategyId { get; set; }
        /// <summary>
        /// 方案提供方
        /// </summary>
        public int StrategyProviderId { get; set; }
        /// <summary>
        /// 方案模板名称
        /// </summary>
        public string StrategyName { get; set; }
        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode { get; set; }
        /// <summary>
        /// 交易所类型
        /// 枚举值：
        ///        SH       ： 上海证券交易所
        ///        SZ       ： 深圳证券交易所
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 撤销原因
        /// </summary>
        public string RevokeCause { get; set; }
        /// <summary>
        /// 方案起始时间：yyyyMMdd HH:mm:ss
        /// </summary>
        public string SchemeStartTime { get; set; }
        /// <summary>
        /// 方案结束时段：yyyyMMdd HH:mm:ss
        /// </summary>
        public string SchemeEndTime { get; set; }
        /// <summary>
        /// 方案授权交易金额
        /// </summary>
        public double SchemeAuthBalance { get; set; }
        /// <summary>
        /// 方案状态
        /// 方案状态取值范围：
        ///    1：待代理（未启动）
        ///    2：已启动
        ///    3：暂停中
        ///    4：已完成
        ///    5：撤销中
        ///    6：已撤销
        /// </summary>
        public char SchemeStatus { get; set; }
        /// <summary>
        /// 方案结束日期
        /// </summary>
        public int EndDate { get; set; }
        /// <summary>
        /// 方案算法类型及参数
        /// </summary>
        public string AlgostrategyParams { get; set; }
        /// <summary>
        /// 方案盈亏（正数为盈利，负数为亏损）
        /// </summary>
        public double ProfitBalance { get; set; }
        /// <summary>
        /// 方案手续费
        /// </summary>
        public double Fee { get; set; }
        /// <summary>
        /// 方案盈亏含费(正数为盈利，负数为亏损）
        /// </summary>
        public double ProfitBalanceContainFee { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public int BusinessDate { get; set; }
    }
}
