/*
 * Holds one option trade notice: the option code, a serial id, time, quantity, price, three
 * single-character flags and a remark. Every property keeps its value through BindableBase
 * GetValue/SetValue, keyed by a lambda naming that property. No field is validated, converted or
 * derived from another, so callers may fill them in any order and read back exactly what they
 * wrote.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class OptionReturnNotificationInfo : BindableBase
    {
        /// <summary>
        /// 期权代码
        /// </summary>
        public string OptionCode
        {
            get { return GetValue(() => OptionCode); }
            set { SetValue(()=>OptionCode,value); }
        }

        /// <summary>
        /// 业务流水号
        /// </summary>
        public string BusinessId
        {
            get { return GetValue(() => BusinessId); }
            set { SetValue(()=>BusinessId,value); }
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        public int BusinessTime
        {
            // A plain int; nothing here checks its range or turns it into a time value, so
            // formatting is left to whoever reads it.
            get { return GetValue(() => BusinessTime); }
            set { SetValue(()=>BusinessTime,value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            // No sign check, so zero or negative quantities are stored as given.
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(()=>BusinessAmount,value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double BusinessPrice
        {
            // A double price is stored unrounded; any tick-size rounding must happen elsewhere.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(()=>BusinessPrice,value); }
        }

        /// <summary>
        ///投资标志
        /// </summary>
        public char EntrustBS
        {
            // This and the next two flags are single chars, stored with no check against a set of
            // allowed codes.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        ///开平标志
        /// </summary>
        public char EntrustOC
        {
            get { return GetValue(() => EntrustOC); }
            set { SetValue(() => EntrustOC, value); }
        }

        /// <summary>
        ///备兑开平标志
        /// </summary>
        public char CoveredFlag
        {
            get { return GetValue(() => CoveredFlag); }
            set { SetValue(() => CoveredFlag, value); }
        }

        /// <summary>
        /// 成交序号,废弃
        /// </summary>
        public string BusinessNote
        {
            // Still stored and bound like the other fields.
            get { return GetValue(() => BusinessNote); }
            set { SetValue(()=>BusinessNote,value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

    }
}
