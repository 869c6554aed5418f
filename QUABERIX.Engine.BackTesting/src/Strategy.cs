using System;
using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>一个策略。</summary>
    public interface IStrategy
    {
        string StrategyId { get; }
        string StrategyName { get; }
    }

    /// <summary>策略目录。</summary>
    public interface IStrategyDirectory
    {
        string DirectoryId { get; }
        string DirectoryName { get; }
        string ParentDirectoryId { get; }
    }

    /// <summary>回测的一日明细（各项指标）。</summary>
    public class StrategyDetailInfo
    {
        public DateTime DateTime { get; set; }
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
    }

    /// <summary>
    /// 策略：标识、名称、所用引擎与代码，回测区间、初始资金、基准与频率，回测次数和最近一次的指标。
    /// 各引擎的策略类重写其中的属性。
    /// </summary>
    public class StrategyInfo : IStrategy
    {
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
    }

    /// <summary>引擎运行一个策略所需的包装：策略文件路径、运行方式与交易处理。</summary>
    public class StrategyWrapper
    {
        public const string Type_BackTesting = "BackTesting";

        public string Path { get; set; }
        public string RunType { get; set; }
        public object TradeHandler { get; set; }
    }
}
