/*
 * Holds one stock trade notification for binding. It uses the same per-property GetValue and
 * SetValue storage as the futures notification model, but names the security by code and name and
 * carries a remark.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models 
{
    public class SecuReturnNotificationInfo : BindableBase 
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode 
        {
            get { return base.GetValue(() => StockCode); }
            set { base.SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName 
        {
            get { return base.GetValue(() => StockName); }
            set { base.SetValue(() => StockName, value); }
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
            // BusinessTime, like BusinessAmount, is an int; BusinessPrice alone is a double, so
            // prices keep fractions while amounts are whole.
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
        /// 委托方向（买入:1,卖出:2）
        /// </summary>
        public char EntrustBS
        {
            // Tests on this side must use the characters '1' and '2', not the futures model's 'B'
            // and 'S', even though both are chars.
            get { return base.GetValue(() => EntrustBS); }
            set { base.SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return base.GetValue(() => Remark); }
            set { base.SetValue(() => Remark, value); }
        }
    }
}
