using System;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>Texts and formats of the algorithm module's messages and logs.</summary>
    internal static class Strings
    {
        public const string TimeFormat = "HHmmss";
        public const string FlagWork = "_Work";
        public const string Tip = "提示";
        public const string PublicPrice = "公开报价";
        public const string StartAdaptiveTime = "{0} 开始自适应算法";
        public const string RestartWork = "算法{0}重新启动，下一时间片{1}";
        public const string NotInTimeRangeTradeError = "{0} 不在交易时间范围内";
        public const string WorkProcessError = "算法{0}第{1}个时间片执行出错";
        public const string ParameterStartEndTimeError = "开始时间必须早于结束时间";
        public const string ParameterEndTimeError = "结束时间必须晚于当前时间";
        public const string AlgoParamSlicInteralError = "时间片间隔设置有误";
    }

    /// <summary>Display names of the algorithm settings' choices.</summary>
    internal static class DataResource
    {
        public const string AlgoSetting_CodeSZIndex = "深证成指";
    }

    /// <summary>Default values of new algorithm settings.</summary>
    internal static class DefaultSetting
    {
        public const int OffsetAmount = 0;
    }

    /// <summary>Times of the algorithm settings.</summary>
    internal static class QCDateTimeUtility
    {
        /// <summary>Today at the time of day.</summary>
        public static DateTime GetAlgoDateTime(TimeSpan time)
        {
            return DateTime.Today + time;
        }
    }

    /// <summary>The algorithm module as the source of its orders.</summary>
    internal static class AlgoAdapter
    {
        /// <summary>Model ID that the module's orders and withdrawals carry.</summary>
        public const string AdapterID = "SELLAFEN.AlgoTrade";
    }
}
