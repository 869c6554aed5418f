using System.Collections.Generic;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 累计方差估计：每加入一个值给出自首值以来全部值的方差（除以个数）
    /// </summary>
    public class TTVREstimatorValue<T> where T : struct
    {
        private readonly List<T> results = new List<T>();
        private dynamic mean = default(T);
        private dynamic sumSquares = default(T);
        private int count;

        public void Add(T value)
        {
            // Welford 递推：均值与离差平方和
            dynamic delta = (dynamic)value - mean;
            count++;
            mean += delta / count;
            sumSquares += delta * ((dynamic)value - mean);
            results.Add((T)(sumSquares / count));
        }

        public List<T> GetValueList()
        {
            return results;
        }

        public void ClearValueList()
        {
            results.Clear();
        }
    }
}
