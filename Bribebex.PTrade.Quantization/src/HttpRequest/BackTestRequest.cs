using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 委托统计结果
    /// </summary>
    public class BackTestOrdersInfo
    {
        /// <summary>
        /// 记录id
        /// </summary>
        public string order_id { get; set; }
        /// <summary>
        /// 委托时间
        /// </summary>
        public DateTime create_time { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// 委托方向
        /// </summary>
        public string order_direction { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public long order_amount { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal order_price { get; set; }
        /// <summary>
        /// 交易佣金
        /// </summary>
        public decimal commission { get; set; }
        /// <summary>
        /// 委托状态
        /// </summary>
        public string order_status { get; set; }
    }

    /// <summary>
    /// 成交统计结果
    /// </summary>
    public class BackTestTransactions
    {
        /// <summary>
        /// 记录id
        /// </summary>
        public string order_id { get; set; }
        /// <summary>
        /// 委托时间
        /// </summary>
        public DateTime create_time { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// 成交方向
        /// </summary>
        public string business_direction { get; set; }
        /// <summary>
        /// 成交数量
        /// </summary>
        public long business_amount { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal business_price { get; set; }
        /// <summary>
        /// 交易佣金
        /// </summary>
        public decimal commission { get; set; }
        /// <summary>
        /// 印花税金额
        /// </summary>
        public decimal tax_cost { get; set; }
    }

    /// <summary>
    /// 持仓统计结果
    /// </summary>
    public class BackTestPositions
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock_code { get; set; }
        /// <summary>
        /// 可卖数量
        /// </summary>
        public long enable_amount { get; set; }
        /// <summary>
        /// 持仓数量
        /// </summary>
        public long hold_amount { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal cost_basis { get; set; }
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal last_price { get; set; }
    }

    /// <summary>
    /// 回测信息List
    /// </summary>
    public class TemplateBackTestListInfo
    {
        /// <summary>
        /// 单个回测数据
        /// </summary>
        public List<BackTestInfo> backtest_list { get; set; }
        /// <summary>
        /// 结果总数
        /// </summary>
        public int total_bars { get; set; }
        /// <summary>
        /// 页数
        /// </summary>
        public int total_page { get; set; }
    }

    /// <summary>
    /// 回测信息
    /// </summary>
    public class BackTestInfo
    {
        /// <summary>
        /// 回测记录ID
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 回测频率【'daily'天，'minute'分钟】
        /// </summary>
        public string frequency { get; set; }
        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal max_drawdown { get; set; }
        /// <summary>
        /// 初始资金
        /// </summary>
        public string baseCapital { get; set; }
        /// <summary>
        /// 回测起始日期
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// 算法收益率
        /// </summary>
        public decimal algorithm_period_return { get; set; }
        /// <summary>
        /// 回测时间
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 回测名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 回测终止日期
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// 回测速度
        /// </summary>
        public decimal speed_of_progress { get; set; }
    }

    /// <summary>
    /// 回测日志信息
    /// </summary>
    public class BackTestLogInfo
    {
        /// <summary>
        /// 回测日志记录
        /// </summary>
        public string log_content { get; set; }
        /// <summary>
        /// 每一条日志的唯一标识符 。下次轮询时传这个字段。
        /// </summary>
        public string offset { get; set; }
    }
}
