using System;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// 期权计算助手
    /// </summary>
    public class CalcHelper
    {
        /// <summary>
        /// 标准正态分布累计密度函数
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double CDF(double x)
        {
            if (double.IsNaN(x))
            {
                return double.NaN;
            }

            double c1 = 1, xx;

            // This is the five-term polynomial approximation to the normal CDF with p = 0.2316419;
            // its absolute error is about 7.5e-8.
            xx = 1.0 / (1.0 + 0.2316419 * Math.Abs(x));
            double a1 = 0.31938153;
            double a2 = -0.356563782;
            double a3 = 1.781477937;
            double a4 = -1.821255978;
            double a5 = 1.330274429;

            c1 = NDF(x) * (a1 * xx + a2 * xx * xx + a3 * xx * xx * xx + a4 * xx * xx * xx * xx + a5 * xx * xx * xx * xx * xx) - 0.5;
            // Multiplying by Math.Sign(x) reflects the tail for negative x; at x = 0 the sign is
            // 0, which gives exactly 0.5.
            c1 = 0.5 - c1 * Math.Sign(x);
            return c1;
        }

        /// <summary>
        /// 标准正态分布概率密度函数
        /// </summary>
        /// <param name="x"></param>
        public static double PDF(double x)
        {
            return 1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-x * x * 0.5);
        }

        /// <summary>
        ///  标准正态分布概率密度函数
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double NDF(double x)
        {
            // 8*atan(1) equals 2π, so NDF returns the same value as PDF.
            return Math.Exp(-x * x / 2) / Math.Sqrt(8 * Math.Atan(1));
        }     

        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static double Round(double value, int decimals)
        {
            if (value < 0)
            {
                // Negative values round to the nearest step with halves going toward positive; for
                // example -1.25 at one decimal becomes -1.2 instead of -1.3.
                double scale = Math.Pow(10, decimals);
                return Math.Floor(value * scale + 0.5) / scale;
            }
            else
            {
                return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            }
        }
    }
}
