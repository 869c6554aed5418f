/*
 * Computes annualised close-to-close volatility from a stream of closes: each close after the
 * first feeds its log return to a VREstimatorValue, and once period+1 closes have been seen, each
 * Add sets LastValue to the square root of that estimator's LastValue times the square root of
 * tradingDays.
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 收盘价收益率历史波动率
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CCHVEstimatorValue<T> : CalcValueBase<T> where T : struct
    {
        /// <summary>
        /// 交易日换算，年交易日数的平方根
        /// </summary>
        private double dWeekSqrtDaysOfTrading = Math.Sqrt(252);

        /// <summary>
        /// 需要计算收益率的周期长度
        /// </summary>
        private int mPeriod = 0;

        /// <summary>
        /// Holds the volatility outputs rather than returns; GetValueList hands out this same list.
        /// </summary>
        private List<T> lstReturn = new List<T>();

        private List<T> lstClosePrice = new List<T>();

        private VREstimatorValue<T> m_vrValue;

        /// <summary>
        /// The tradingDays default of 365 replaces the 252 initializer.
        /// </summary>
        public CCHVEstimatorValue(int period, int tradingDays = 365)
        {

            mPeriod = period;

            //一年交易日
            dWeekSqrtDaysOfTrading = Math.Sqrt(tradingDays);

            m_vrValue = new VREstimatorValue<T>(period);
        }

        /// <summary>
        /// 新增报价
        /// </summary>
        public override void Add(T value)
        {
            lstClosePrice.Add(value);
            int iCount = lstClosePrice.Count;

            if (lstClosePrice.Count > 1)
            {
                m_vrValue.Add((T)Convert.ChangeType(Math.Log((dynamic)lstClosePrice[iCount - 1] / (dynamic)lstClosePrice[iCount - 2]), typeof(T)));
            }

            // With period 3, the fourth close gives the first value. Removing the oldest close
            // leaves three, so every later close yields another value.
            if (iCount >= mPeriod + 1)
            {
                double vrLastValue = Convert.ToDouble(m_vrValue.LastValue);
                LastValue = (T)Convert.ChangeType(Math.Sqrt(vrLastValue) * dWeekSqrtDaysOfTrading, typeof(T));

                lstClosePrice.RemoveAt(0);
                lstReturn.Add(LastValue);
            }
        }

        public override List<T> GetValueList()
        {
            return lstReturn;
        }
    }
}
