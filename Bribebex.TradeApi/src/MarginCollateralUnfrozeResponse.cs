/*
 * Holds the outcome of releasing frozen collateral: a serial number, the amount requested for
 * release and the amount that can be released. It keeps each value in a private field initialised
 * to zero, exposed through plain get/set properties.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 解冻担保物返回结果
    /// </summary>
    public class MarginCollateralUnfrozeResponse : IResponse
    {
        private int serialNo = default(int);
        /// <summary>
        /// 序号
        /// </summary>
        public int SerialNo
        {
            get { return this.serialNo; }
            set { this.serialNo = value; }
        }
        /// <summary>
        /// CurrentAmount and EnableAmount are set separately and may hold any values, including a
        /// requested amount above the releasable one.
        /// </summary>
        private double currentAmount = default(double);
        /// <summary>
        /// 当前需要解冻的资金金额
        /// </summary>
        public double CurrentAmount
        {
            get { return this.currentAmount; }
            set { this.currentAmount = value; }
        }
        private double enableAmount = default(double);
        /// <summary>
        /// 当前可以解冻的资金金额
        /// </summary>
        public double EnableAmount
        {
            get { return this.enableAmount; }
            set { this.enableAmount = value; }
        }
    }
}
