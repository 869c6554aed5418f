using System;
using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>目录中的一个策略。</summary>
    public interface IStrategy
    {
        StrategyInfo StrategyInfo { get; }
        string DirectoryId { get; }
    }

    /// <summary>策略目录。</summary>
    public interface IStrategyDirectory
    {
        string DirectoryId { get; }
        string DirectoryName { get; }
        string ParentDirectoryId { get; }
    }

    /// <summary>回测的一日明细：各项指标，当日的自定义记录、成交、持仓与委托。</summary>
    public class StrategyDetailInfo
    {
        public DateTime DateTime { get; set; }
        public double AlgorithmPeriodReturn { get; set; }
        public double BenchmarkPeriodReturn { get; set; }
        public double Returns { get; set; }
        public double Pnl { get; set; }
        public double Alpha { get; set; }
        public double Beta { get; set; }
        public double Sharpe { get; set; }
        public double Sortino { get; set; }
        public double MaxDrawdown { get; set; }
        public double AnnualReturn { get; set; }
        public double BenchmarkAnnualReturn { get; set; }
        public double ExcessReturn { get; set; }
        public double ExcessAnnualReturn { get; set; }
        public double DailyWinRatio { get; set; }
        public double TradeWinRatio { get; set; }
        public double ProfitLossRatio { get; set; }
        public int WinTime { get; set; }
        public int LostTime { get; set; }
        public double Information { get; set; }
        public RecordInfo[] Records { get; set; }
        public TransactionInfo[] Transactions { get; set; }
        public PositionInfo[] Positions { get; set; }
        public OrderInfo[] Orders { get; set; }
    }

    /// <summary>策略取到的一根K线。</summary>
    public class StrategyKLineInfo
    {
        public virtual DateTime DateTime { get; set; }
        public virtual decimal OpenPrice { get; set; }
        public virtual decimal HighPrice { get; set; }
        public virtual decimal LowPrice { get; set; }
        public virtual decimal ClosePrice { get; set; }
        public virtual double Balance { get; set; }
        public int PricePricesion { get; set; }
    }

    /// <summary>
    /// 策略：标识、名称、所用引擎与代码，回测区间、初始资金、基准与频率，回测次数、最近一次的指标与参数。
    /// 各引擎的策略类重写其中的属性。
    /// </summary>
    public class StrategyInfo
    {
        public StrategyInfo()
        {
            Params = new List<StrategyParam>();
        }

        public virtual string StrategyId { get; set; }
        public virtual string StrategyName { get; set; }
        public virtual string StrategyEnglishName { get; set; }
        public virtual string StrategyEngine { get; set; }
        public virtual string StrategyContent { get; set; }
        public virtual string BusinessType { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual string StartBalance { get; set; }
        public virtual double StockStartBalance { get; set; }
        public virtual double FutureStartBalance { get; set; }
        public virtual string Benchmark { get; set; }
        public virtual string Frequency { get; set; }
        public virtual string Universe { get; set; }
        public virtual bool ReadOnly { get; set; }
        public virtual int BacktestCount { get; set; }
        public bool EnableDebug { get; set; }
        public bool EnableProfiler { get; set; }
        public StrategyDetailInfo IndexInfo { get; set; }
        public List<StrategyParam> Params { get; set; }
    }

    /// <summary>引擎运行一个策略所需的包装：策略文件路径、运行方式与交易处理。</summary>
    public class StrategyWrapper
    {
        public const string Type_BackTesting = "BackTesting";

        public string Path { get; set; }
        public string RunType { get; set; }
        public Common.BaseTradeHandler TradeHandler { get; set; }
    }
}
