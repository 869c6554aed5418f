/*
 * Bindable row model for one order-book level: its position, which Handicap level it is, a text
 * label, and that level's price and quantity.
 */
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 盘口信息
    /// </summary>
    public class HandicapSweepHandicapInfo : BindableBase
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get { return GetValue(() => Index); }
            set { SetValue(() => Index, value); }
        }

        /// <summary>
        /// 盘口
        /// </summary>
        public Handicap Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        /// <summary>
        /// 盘口描述
        /// </summary>
        public string HandicapDescription
        {
            get { return GetValue(() => HandicapDescription); }
            set { SetValue(() => HandicapDescription, value); }
        }

        /// <summary>
        /// 盘口价格
        /// </summary>
        public decimal? Price
        {
            // Price and Amount are nullable, so a row can exist with no price or quantity set;
            // both start as null rather than zero.
            get { return GetValue(() => Price); }
            set { SetValue(() => Price, value); }
        }

        /// <summary>
        /// 盘口数量
        /// </summary>
        public long? Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }
    }
}
