using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 策略详情消息类
    /// </summary>
    public class StrategyMallTradeMessage : MessageBase
    {
        /// <summary>
        /// 策略详情消息类构造函数
        /// </summary>
        /// <param name="tradeId">历史交易ID</param>
        /// <param name="isHistory">是否为历史交易</param>
        /// <param name="date">历史交易开始日期</param>
        public StrategyMallTradeMessage(string tradeId, bool isHistory, DateTime date)
        {
            // Date is a non-nullable DateTime, so a sender without a start date must still pass
            // some value, such as default(DateTime). A receiver may need IsHistory to decide
            // whether Date matters.
            TradeId = tradeId;
            IsHistory = isHistory;
            Date = date;
        }

        /// <summary>
        /// 历史交易ID
        /// </summary>
        public string TradeId { get; set; }

        /// <summary>
        /// 是否为历史交易
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 历史交易开始日期
        /// </summary>
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// 策略模板参数设置消息类
    /// </summary>
    public class StrategyMallParamsMessage : MessageBase
    {
        /// <summary>
        /// 策略模板参数设置消息类构造函数
        /// </summary>
        /// <param name="module">用何模块</param>
        public StrategyMallParamsMessage(string module)
        {
            // Module is free text naming which module uses the parameters. Receivers compare it
            // themselves, so spelling and case must match on both sides.
            Module = module;
        }

        public string Module { get; set; }
    }

    /// <summary>
    /// 上传策略消息类
    /// </summary>
    public class ResearchStrategyUpLoadMessage : MessageBase
    {
        /// <summary>
        /// 上传策略消息类构造函数
        /// </summary>
        /// <param name="result">是否上传成功</param>
        public ResearchStrategyUpLoadMessage(bool result)
        {
            // Resule holds the upload outcome that was passed in as result.
            Resule = result;
        }


        public bool Resule { get; set; }
    }

    /// <summary>
    /// 刷新策略商城消息类
    /// </summary>
    public class StrategyMallRefreshMessage : MessageBase
    {
        /// <summary>
        /// 刷新策略商城消息类构造函数
        /// </summary>
        /// <param name="result">是否刷新成功</param>
        public StrategyMallRefreshMessage(bool result)
        {
            // Resule holds the refresh outcome that was passed in as result. It is a separate type
            // from the upload message even though the shape is the same.
            Resule = result;
        }


        public bool Resule { get; set; }
    }

    /// <summary>
    /// RSI指标策略消息类
    /// </summary>
    public class RSIStrategyMessage : MessageBase
    {
        /// <summary>
        /// RSI指标策略消息类构造函数
        /// </summary>
        public RSIStrategyMessage()
        {

        }

        /// <summary>
        /// 操作
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
    }
}
