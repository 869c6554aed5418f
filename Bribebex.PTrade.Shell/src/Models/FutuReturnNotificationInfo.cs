/*
 * Holds the fields of one futures trade notification for binding. Every property reads and writes
 * through the BindableBase GetValue and SetValue helpers, keyed by a lambda that names the
 * property itself.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class FutuReturnNotificationInfo : BindableBase
    {
        /// <summary>
        /// 期货合约代码
        /// </summary>
        public string ContractCode
        {
            // The lambda must name its own property, since it is the only argument that identifies
            // which stored value is read or written.
            get { return base.GetValue(() => ContractCode); }
            set { base.SetValue(() => ContractCode, value); }
        }

        /// <summary>
        /// 委托编码
        /// </summary>
        public string BusinessId
        {
            get { return base.GetValue(() => BusinessId); }
            set { base.SetValue(() => BusinessId, value); }
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int BusinessTime
        {
            get { return base.GetValue(() => BusinessTime); }
            set { base.SetValue(() => BusinessTime, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return base.GetValue(() => BusinessAmount); }
            set { base.SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return base.GetValue(() => BusinessPrice); }
            set { base.SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 委托方向（'B'买'S'卖）
        /// </summary>
        public char EntrustBS
        {
            // Both EntrustBS and FuturesDirection use 'B' and 'S' here, while
            // SecuReturnNotificationInfo documents EntrustBS as '1' and '2'. Code reading the side
            // must therefore know which model it has.
            get { return base.GetValue(() => EntrustBS); }
            set { base.SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 买卖方向（'B'买'S'卖）
        /// </summary>
        public char FuturesDirection
        {
            get { return base.GetValue(() => FuturesDirection); }
            set { base.SetValue(() => FuturesDirection, value); }
        }

        public string BusinessNote
        {
            get { return base.GetValue(() => BusinessNote); }
            set { base.SetValue(() => BusinessNote, value); }
        }

        public Char EntrustStatus
        {
            get
            {
                return base.GetValue(() => EntrustStatus);
            }
            set
            {
                base.SetValue(() => EntrustStatus, value);
            }
        }
    }
}
