using System;
using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>回测中的一笔持仓；各引擎的持仓类重写其中的属性。</summary>
    public class PositionInfo
    {
        public virtual DateTime Date { get; set; }
        public virtual string StockCode { get; set; }
        public virtual long EnableAmount { get; set; }
        public virtual long HoldAmount { get; set; }
        public virtual long FrozeAmount { get; set; }
        public virtual double CostBasis { get; set; }
        public virtual double LastPrice { get; set; }
        public virtual double ContractMultiplier { get; set; }
        public string Side { get; set; }
    }

    /// <summary>回测中的一笔成交。</summary>
    public class TransactionInfo
    {
        public virtual string OrderId { get; set; }
        public virtual DateTime CreateTime { get; set; }
        public virtual string StockCode { get; set; }
        public virtual string BusinessDirection { get; set; }
        public virtual long BusinessAmount { get; set; }
        public virtual double BusinessPrice { get; set; }
        public virtual double Commission { get; set; }
        public virtual double TaxCost { get; set; }
        public virtual string Side { get; set; }
        public virtual double ContractMultiplier { get; set; }
    }

    /// <summary>回测中的一笔委托。</summary>
    public class OrderInfo
    {
        public virtual string StrategyId { get; set; }
        public virtual string OrderId { get; set; }
        public virtual DateTime CreateTime { get; set; }
        public virtual string OrderDirection { get; set; }
        public virtual double OrderAmount { get; set; }
        public virtual double OrderPrice { get; set; }
        public virtual double Commission { get; set; }
        public virtual int OrderStatus { get; set; }
    }

    /// <summary>记录画在图上的方式。</summary>
    public enum PointType
    {
        None
    }

    /// <summary>记录、信号或公告所用的坐标轴。</summary>
    public enum MapType
    {
        Left,
        Right
    }

    public enum SignalType
    {
        Ignore,
        Buy,
        Sell
    }

    /// <summary>策略自定义的一项记录。</summary>
    public class RecordInfo
    {
        public DateTime DateTime { get; set; }
        public string Key { get; set; }
        public double Value { get; set; }
        public PointType PointType { get; set; }
        public MapType MapType { get; set; }
    }

    /// <summary>策略发出的一个买卖信号。</summary>
    public class SignalInfo
    {
        public DateTime DateTime { get; set; }
        public double Price { get; set; }
        public SignalType SignalType { get; set; }
        public MapType MapType { get; set; }
    }

    /// <summary>策略发出的一条公告。</summary>
    public class AnnouncementInfo
    {
        public DateTime DateTime { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public MapType MapType { get; set; }
    }

    /// <summary>一日的记录、信号与公告。</summary>
    public class DailyRecord
    {
        public DailyRecord()
        {
            Records = new List<RecordInfo>();
            Signals = new List<SignalInfo>();
            Announcements = new List<AnnouncementInfo>();
        }

        public DateTime DateTime { get; set; }
        public List<RecordInfo> Records { get; private set; }
        public List<SignalInfo> Signals { get; private set; }
        public List<AnnouncementInfo> Announcements { get; private set; }
    }

    public enum StrategyParamType
    {
        LiveParam
    }

    public enum StrategyValueType
    {
        Int,
        Decimal,
        String,
        Boolean
    }

    /// <summary>策略的一个参数：名称、值与说明。</summary>
    public class StrategyParam
    {
        public StrategyParam(StrategyParamType paramType, StrategyValueType valueType, string category, string key, object value, string description)
        {
            ParamType = paramType;
            ValueType = valueType;
            Category = category;
            Key = key;
            Value = value;
            Description = description;
        }

        public StrategyParamType ParamType { get; set; }
        public StrategyValueType ValueType { get; set; }
        public string Category { get; set; }
        public string Key { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
    }

    /// <summary>引擎在基本回测之外支持的功能。</summary>
    [Flags]
    public enum StrategyEngineAbility
    {
        None = 0,
        MonitorCount = 1,
        RankCount = 2,
        Compare = 4,
        SinglePositionFilter = 8,
        PrivatePosition = 16,
        IgnoreInSessionGuarded = 32,
        IncludeSubop = 64
    }

    /// <summary>策略服务报告的错误。</summary>
    public class StrategyException : Exception
    {
        public int ExceptionNo { get; set; }
        public string ExceptionInfo { get; set; }

        public override string Message
        {
            get { return ExceptionNo + "-" + ExceptionInfo; }
        }
    }

    /// <summary>调试消息参数的键。</summary>
    public static class BackTestConstants
    {
        public const string StrategyCode = "StrategyCode";
        public const string StrategyPath = "StrategyPath";
        public const string EnginePath = "EnginePath";
    }
}
