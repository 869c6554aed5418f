using System;
using System.Collections.Generic;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>回测引擎发出的消息。</summary>
    public interface IMessage
    {
        DateTime Time { get; }
    }

    public abstract class MessageBase : IMessage
    {
        protected MessageBase(DateTime time)
        {
            Time = time;
        }

        public DateTime Time { get; set; }
    }

    /// <summary>回测进度，0 到 1。</summary>
    public class ProgressMessage : MessageBase
    {
        public ProgressMessage(DateTime time, decimal progress) : base(time)
        {
            Progress = progress;
        }

        public decimal Progress { get; private set; }
    }

    /// <summary>一行运行日志。</summary>
    public class LogMessage : MessageBase
    {
        public LogMessage(DateTime time, string message) : base(time)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>运行出错。</summary>
    public class ErrorMessage : MessageBase
    {
        public ErrorMessage(DateTime time, string message, string stackTrace) : base(time)
        {
            Message = message;
            StackTrace = stackTrace;
        }

        public string Message { get; private set; }
        public string StackTrace { get; private set; }
    }

    /// <summary>性能分析的结果（引擎给出的原文）。</summary>
    public class ProfilerMessage : MessageBase
    {
        public ProfilerMessage(DateTime time, string data) : base(time)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    /// <summary>引擎发来的、类型不认识的消息（原文）。</summary>
    public class UnknownMessage : MessageBase
    {
        public UnknownMessage(DateTime time, string message) : base(time)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>回测中得到的一日明细。</summary>
    public class DetailMessage : MessageBase
    {
        public DetailMessage(StrategyDetailInfo detail) : base(detail.DateTime)
        {
            Detail = detail;
        }

        public StrategyDetailInfo Detail { get; private set; }
    }

    /// <summary>引擎以 JSON 发来的消息的类型。</summary>
    public enum MessageType
    {
        Progress,
        Log,
        Result,
        Profiler
    }

    public enum DebugStatus
    {
        Running,
        Alert,
        Critical,
        ForceStop
    }

    /// <summary>调试状态的变化。</summary>
    public class DebugMessage : MessageBase
    {
        public DebugMessage(DebugStatus status, string message) : base(DateTime.Now)
        {
            Status = status;
            Message = message;
            Params = new Dictionary<string, string>();
        }

        public DebugStatus Status { get; private set; }
        public string Message { get; private set; }
        public Dictionary<string, string> Params { get; private set; }
    }

    /// <summary>回测结果：所回测的策略、每日明细、每日记录与耗时。</summary>
    public class ResultMessage : MessageBase
    {
        public ResultMessage() : this(DateTime.Now)
        {
        }

        public ResultMessage(DateTime time) : base(time)
        {
            Details = new List<StrategyDetailInfo>();
            DailyRecords = new List<DailyRecord>();
        }

        public StrategyInfo StrategyInfo { get; set; }
        public List<StrategyDetailInfo> Details { get; set; }
        public List<DailyRecord> DailyRecords { get; set; }
        public double CostTime { get; set; }
    }
}
