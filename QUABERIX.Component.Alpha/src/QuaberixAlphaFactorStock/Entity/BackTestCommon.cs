using System;
using System.Collections.Generic;
using System.Threading;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    /// <summary>
    /// One dated row of backtest output, holding both the strategy and benchmark figures for that
    /// date. DateTime is virtual so a derived row can change how the date is read or stored. All
    /// metrics are plain doubles without units. Returns and exposures are kept exactly as the
    /// producer sends them, so whether a value is a fraction or a percentage is set outside this
    /// class.
    /// </summary>
    public class BackTestDetails
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        public virtual DateTime DateTime { get; set; }
        /// <summary>
        /// 策略波动率
        /// </summary>
        public double AlgoVolatility { get; set; }
        /// <summary>
        /// 基准波动率
        /// </summary>
        public double BenchmarkVolatility { get; set; }
        /// <summary>
        /// 策略收益率
        /// </summary>
        public double AlgorithmPeriodReturn { get; set; }
        /// <summary>
        ///最大潜在损失
        /// </summary>
        public double Maxdrawdown { get; set; }
        /// <summary>
        /// 总仓位
        /// </summary>
        public double EndingExposure { get; set; }
        /// <summary>
        /// 投资
        /// </summary>
        public double Beta { get; set; }
        /// <summary>
        /// 总杠杆
        /// </summary>
        public double NetLeverage { get; set; }
        /// <summary>
        /// 总盈亏
        /// </summary>
        public double Pnl { get; set; }
        /// <summary>
        /// 现金结余
        /// </summary>
        public double EndingCash { get; set; }
        /// <summary>
        /// 已用现金
        /// </summary>
        public double CapitalUsed { get; set; }
        /// <summary>
        /// 全期Sharpe值
        /// </summary>
        public double Sharpe { get; set; }
        /// <summary>
        /// 期初仓位
        /// </summary>
        public double StartingExposure { get; set; }
        /// <summary>
        /// 收益率
        /// </summary>
        public double Returns { get; set; }
        /// <summary>
        /// 信息量
        /// </summary>
        public double Information { get; set; }
        /// <summary>
        /// 投资组合价值
        /// </summary>
        public double PortfolioValue { get; set; }
        /// <summary>
        /// Alpha
        /// </summary>
        public double Alpha { get; set; }
        /// <summary>
        /// sortino
        /// </summary>
        public double Sortino { get; set; }
        /// <summary>
        /// 基准收益率
        /// </summary>
        public double BenchmarkPeriodReturn { get; set; }
        /// <summary>
        /// 期初现金
        /// </summary>
        public double StartingCash { get; set; }
    }


    /// <summary>
    /// Pairs a model's id and name with its latest backtest result for display. BackTestResult
    /// holds the parameters used, the per-gear backtest ids and the CancellationTokenSource
    /// controlling the running task. A running backtest is cancelled through that token, so the
    /// result object must stay reachable while the task runs. Replacing it loses the only handle
    /// shown here for stopping the work.
    /// </summary>
    public class BackTestModelInfo
    {
        /// <summary>
        /// 模型ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 模型名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///回测结果
        /// </summary>
        public BackTestResult BackTestResult { get; set; }
    }

    /// <summary>
    /// 策略回测参数
    /// </summary>
    public class BackTestParameter
    {
        /// <summary>
        /// 回测名称
        /// </summary>
        public string StrategyName { get; set; }


        /// <summary>
        /// 回测方式
        /// 0：单因子
        /// 1：多因子
        /// </summary>
        public int StrategyType { get; set; }

        /// <summary>
        /// 策略回测开始时间，必传字段
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 策略回测结束时间，必传字段
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 回测模式
        /// DAY:K线回测模式，回测起始时间和结束时间的自然日都会回测， 包括非交易日
        /// S5:秒级回测，5秒
        /// S15:秒级回测，15秒
        /// M1，M5，M60:分钟线回测
        /// </summary>
        public string Frequency { get; set; }


        /// <summary>
        /// 期初现金
        /// </summary>
        public double StartBalance { get; set; }

        /// <summary>
        /// 买卖限制
        /// </summary>
        public float UpDownLimit { get; set; } = 10;

        /// <summary>
        /// 业务类型
        /// </summary>
        public int BusinessType { get; set; }

        /// <summary>
        /// 模型ID
        /// </summary>
        public string ModelID { get; set; }


        /// <summary>
        /// 模型名称
        /// </summary>
        public string ModelName { get; set; }


        /// <summary>
        /// 股票池ID
        /// </summary>
        public string StockPoolID { get; set; }


        /// <summary>
        /// 股票池名称
        /// </summary>
        public string StockPoolName { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string CodeList { get; set; }

        /// <summary>
        /// 高级参数
        /// </summary>
        public AdvancedParams AdvancedParams { get; set; } = new AdvancedParams();

        /// <summary>
        /// 基本参数
        /// </summary>
        public BasicParams BasicParams { get; set; } = new BasicParams();

    }


    /// <summary>
    /// 高级参数
    /// </summary>
    public class AdvancedParams
    {
        /// <summary>
        /// 模型打分方式：线性加权立方和 = 0 ，中位数 = 1 ， 平均值 = 3
        /// </summary>
        public int model_calc_type { get; set; }

        /// <summary>
        /// 因子权重方式：数值 = 0
        /// </summary>
        public int factor_weight_type { get; set; }

        /// <summary>
        /// 收益计算周期
        /// 定义：模型从选出股票至平仓所经过的交易日天数
        /// </summary>
        public int evalue_period { get; set; }

        /// <summary>
        /// 因子评分方式：等分 = 1，按因子值分档（因子数值大小）= 0
        /// </summary>
        public int factor_calc_type { get; set; }

        /// <summary>
        /// 等分档位（因子评分方式只有按因子值分档时）
        /// </summary>
        public int factor_calc_gear { get; set; }

        /// <summary>
        /// 敞口约束
        /// </summary>
        public double exposure_error { get; set; }

        /// <summary>
        /// 持仓成本系数
        /// </summary>
        public double position_cost_ratio { get; set; } = 0.5f;
    }

    /// <summary>
    /// 基本参数
    /// </summary>
    public class BasicParams
    {
        /// <summary>
        /// 基准代码，交易股票池外的个股，如沪深300，上证50， 深证300等
        /// </summary>
        public string benchmark_code { get; set; }

        /// <summary>
        /// 调仓频率：天调仓 = 0
        /// </summary>
        public int position_frequency { get; set; }
    }

    /// <summary>
    /// 回测结果
    /// </summary>
    public class BackTestResult
    {
        /// <summary>
        /// 回测参数
        /// </summary>
        public BackTestParameter BackTestParameter { get; set; }

        /// <summary>
        /// 通过时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 模型回测设置档位信息
        /// </summary>
        public List<BackTestInfo> BackTestInfo { get; set; }

        /// <summary>
        /// userid+batchid
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 任务控制token
        /// </summary>
        public CancellationTokenSource Token { get; set; }
    }

    /// <summary>
    /// 模型回测设置档位信息
    /// </summary>
    public class BackTestInfo
    {
        /// <summary>
        /// 档位代码
        /// </summary>
        public string GearNo { get; set; }

        /// <summary>
        /// 回测ID
        /// </summary>
        public string BackTestID { get; set; }
    }

    /// <summary>
    /// 风险数据模型
    /// </summary>
    public class BackTestRisk
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }


        /// <summary>
        /// 批次ID
        /// </summary>
        public string BatchID { get; set; }


        /// <summary>
        /// 回测任务ID
        /// </summary>
        public string BackTestID { get; set; }

        /// <summary>
        /// 数据归属日期时间
        /// </summary>
        public DateTime DateTime { get; set; }


        /// <summary>
        /// 风险数据
        /// </summary>
        public RiskResult RiskResult { get; set; }

    }

    /// <summary>
    /// Summary risk metrics for one backtest on one date, carried inside BackTestRisk together with
    /// the user, batch and backtest ids. The fields are independent values as received: none is
    /// derived from another here. TotalReturn and AnnualReturn are not recomputed from each other,
    /// and the benchmark fields sit beside the strategy ones for direct comparison.
    /// </summary>
    public class RiskResult
    {
        /// <summary>
        /// Alpha
        /// </summary>
        public double Alpha { get; set; }

        /// <summary>
        /// Beta
        /// </summary>
        public double Beta { get; set; }

        /// <summary>
        /// Sharp
        /// </summary>
        public double Sharp { get; set; }

        /// <summary>
        /// Sortino
        /// </summary>
        public double Sortino { get; set; }

        /// <summary>
        /// 信息比率
        /// </summary>
        public double InfoRatio { get; set; }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public double MaxDrawdown { get; set; }

        /// <summary>
        /// 年度收益率
        /// </summary>
        public double AnnualReturn { get; set; }

        /// <summary>
        /// 交易胜率
        /// </summary>
        public double TradeWinRatio { get; set; }

        /// <summary>
        /// 日胜率
        /// </summary>
        public double DailyWinRatio { get; set; }

        /// <summary>
        /// 盈亏比
        /// </summary>
        public double ProfitLossRatio { get; set; }

        /// <summary>
        /// 算法波动率
        /// </summary>
        public double AlgorithmVolatility { get; set; }

        /// <summary>
        /// 基准波动率
        /// </summary>
        public double BenchmarkVolatility { get; set; }

        /// <summary>
        /// 基准年度收益率
        /// </summary>
        public double BenchmarkAnnualReturn { get; set; }

        /// <summary>
        /// 累计收益率
        /// </summary>
        public double TotalReturn { get; set; }
    }
}
