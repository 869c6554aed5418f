using System;

namespace SELLAFEN.CalculateManager
{
    public class CalcHelper
    {
        /// <summary>
        /// Cumulative distribution fuction
        /// </summary>
        /// <param name="d">CDF input value</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double CDF(double d)
        {
            // NaN input is returned as NaN at once, so the polynomial below never sees it.
            if (Double.IsNaN(d))
                return Double.NaN;
            double Temp = 1.0;

            // Polynomial approximation of the normal CDF built from NDF; k lies in (0, 1], equal
            // to 1 only at d = 0.
            double k = 1.0 / (1.0 + 0.2316419 * Math.Abs(d));
            double k_sum = 0.0;
            const double b1 = 0.31938153,
                         b2 = -0.356563782,
                         b3 = 1.781477937,
                         b4 = -1.821255978,
                         b5 = 1.330274429;

            k_sum = b1 * k + b2 * k * k + b3 * k * k * k + b4 * k * k * k * k + b5 * k * k * k * k * k;
            Temp = NDF(d) * k_sum - 0.5;
            // Math.Sign folds negative inputs onto the upper tail, so CDF(-d) = 1 - CDF(d); at d =
            // 0 the sign is 0 and the result is 0.5.
            Temp = 0.5 - Temp * Math.Sign(d);
            return Temp;
        }

        /// <summary>
        /// 正态分布概率密度函数(Probability Density Function)
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double PDF(double d)
        {
            return 1.0 / Math.Sqrt(2 * Math.PI) * Math.Exp(-d * d * 0.5);
        }
        /// <summary>
        /// 正态分布密度函数值(Normal Density Function)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double NDF(double x)
        {
            // Sqrt(8 * Atan(1)) equals Sqrt(2 * PI), so this gives the same value as PDF.
            return Math.Exp(-x * x / 2) / Math.Sqrt(8 * Math.Atan(1));
        }


        /// <summary>
        /// double类型指定小数位四舍五入方法(MidpointRounding.AwayFromZero)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Round(double value, int decimals)
        {
            // Negative values round to the nearest step with halves going toward positive:
            // Round(-2.345, 2) gives -2.34 rather than -2.35, while Round(-2.346, 2) gives
            // -2.35.
            if (value < 0)
            {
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
