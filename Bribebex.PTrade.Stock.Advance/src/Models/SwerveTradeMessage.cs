/*
 * Holds one log line for position-switch trading. Its time, level and text are bindable through
 * the BindableBase GetValue/SetValue helpers. The request id, exchange type, EntrustPrpo and fund
 * account are plain auto-properties that bypass those helpers.
 */
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SwerveTradeMessage : BindableBase
    {
        /// <summary>
        /// 时间
        /// </summary>
        public string InitTime
        {
            // Kept as a preformatted string, so no time parsing or ordering by value happens here.
            get { return GetValue(() => InitTime); }
            set
            {
                SetValue(() => InitTime, value);
            }
        }

        /// <summary>
        /// 级别
        /// </summary>
        public int Level
        {
            // A plain int with no range or enum behind it, so any number is accepted.
            get { return GetValue(() => Level); }
            set
            {
                SetValue(() => Level, value);
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get { return GetValue(() => Message); }
            set
            {
                SetValue(() => Message, value);
            }
        }

        /// <summary>
        /// 委托请求号
        /// </summary>
        public int RequestId { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 方式
        /// </summary>
        public string EntrustPrpo { get; set; }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }
    }
}
