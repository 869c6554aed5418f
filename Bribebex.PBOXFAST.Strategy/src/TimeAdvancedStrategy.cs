/*
 * A time-of-day trigger: once the trading session is open, Verify returns true from the configured
 * clock time onward. Times are compared as HHmmss integers built from the local clock, so the
 * trigger's date is ignored.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class TimeAdvancedStrategy : Strategy
    {
        //触发时间
        private DateTime triggerTime;

        /// <summary>
        /// 触发时间
        /// </summary>
        [DisplayName("触发时间"), DisplayFormat(DataFormatString = "HH:mm:ss")]
        public DateTime TriggerTime
        {
            get { return triggerTime; }
            set { triggerTime = value; }
        }

        /// <summary>
        /// Defaults the trigger to the moment of creation, so a new rule matches at once in trading hours.
        /// </summary>
        protected override void Initialize()
        {
            AllowActionType = ActionType.Trade;
            TriggerTime = DateTime.Now;
        }

        public override object Clone()
        {
            // Initialize first sets TriggerTime to now, then the object initializer replaces it
            // with this instance's time.
            return new TimeAdvancedStrategy
            {
                ExchangeType = ExchangeType,
                StockType = StockType,
                NodeType = NodeType,

                TriggerTime = TriggerTime
            };
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            //是否在交易时间段
            if (!TradeHelper.IsTradeTime(StockType, ExchangeType, nodeType))
            {
                return false;
            }

            // The 24-hour HH format keeps numeric order equal to clock order: 09:30:00 becomes
            // 93000 and 14:05:30 becomes 140530.
            int _nNowTime1 = int.Parse(DateTime.Now.ToString("HHmmss"));

            // With a trigger at 10:15:00 (101500), a check at 10:14:59 gives 101459 and returns
            // false; at 10:15:00 it returns true.
            int _nPreTime1 = int.Parse(TriggerTime.ToString("HHmmss"));

            // Within trading hours this stays true from the trigger time on.
            if (_nNowTime1 >= _nPreTime1)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.AppendFormat("{0} {1}", TriggerTime, "元");
            return result.ToString();
        }
    }
}
