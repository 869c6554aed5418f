/*
 * Computes statistics over numeric series through dynamic arithmetic on a struct type T: a
 * one-pass Pearson correlation, a sample standard deviation, a difference of two log returns in
 * percent, and two residual procedures. Each residual procedure fits an ordinary least-squares
 * line, either to the spread first minus second against its position or to first against second,
 * then passes the residuals to ADFTest and returns its first two outputs (NaN becomes zero) with
 * the residuals. Input these methods cannot use gives default(T).
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using SELLAFEN.CorrelationAnalysis;

namespace TimeSeriesAnalysis
{
   internal class SeriesStatistics
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static T ComputeCorrelation<T>(List<T> first, List<T> second) where T : struct
      {
         int count = 0;
         dynamic covariance = default(T), meanFirst = default(T), meanSecond = default(T), varianceFirst = default(T), varianceSecond = default(T);
         using (IEnumerator<T> firstEnumerator = first.GetEnumerator())
         using (IEnumerator<T> secondEnumerator = second.GetEnumerator())
         {
            while (firstEnumerator.MoveNext())
            {
               // If second runs out before first, the lengths differ and the result is default(T);
               // the check after the loop catches the opposite case.
               if (!secondEnumerator.MoveNext())
                  return default(T);
               dynamic firstValue = firstEnumerator.Current, secondValue = secondEnumerator.Current;
               dynamic firstDelta = firstValue - meanFirst;
               // count is incremented first, so the step is delta divided by the new count; both
               // deltas are taken against the means from before this item.
               dynamic firstStep = firstDelta / (++count);
               meanFirst += firstStep;
               // Adds delta × (x − new mean), the running sum of squared deviations; the
               // covariance below uses the same old-mean deltas scaled by (n−1)/n. Example: first
               // 1,3 and second 2,6 give 2, 8 and 4, so r = 4/√16 = 1.
               varianceFirst += firstStep * firstDelta * (count - 1);
               dynamic secondDelta = secondValue - meanSecond;
               dynamic secondStep = secondDelta / count;
               meanSecond += secondStep;
               varianceSecond += secondStep * secondDelta * (count - 1);
               covariance += firstDelta * secondDelta * (count - 1) / count;
            }
            if (secondEnumerator.MoveNext())
               return default(T);
         }
         // Fewer than two items or a constant series leaves a variance at zero and gives
         // default(T).
         if (varianceFirst == 0 || varianceSecond == 0)
            return default(T);
         return (T)Convert.ChangeType(((double)covariance / Math.Sqrt((double)(varianceFirst * varianceSecond))), typeof(T));
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      public static Tuple<T, T, List<T>> ComputeDetrendedSpreadStatistics<T>(List<T> first, List<T> second, int lag) where T : struct
      {
         // Spread length follows first; second is read at the same indexes.
         var spread = new List<T>(first.Count);
         for (int i = 0; i < first.Count; i++)
         {
            dynamic firstValue = first[i], secondValue = second[i];
            spread.Add(firstValue - secondValue);
         }
         // Item1 is the mean of the positions 0..n−1 and Item2 the mean of the spread; for three
         // items the position mean is 1.
         var means = ComputeIndexAndValueMeans(spread);
         // index runs 0, 1, 2… in step with the items, as the x value of the fit.
         dynamic covariance = default(T), variance = default(T), index = default(T), value = default(T);
         foreach (var item in spread)
         {
            value = item;
            covariance += (index - means.Item1) * (value - means.Item2);
            variance += (decimal)Math.Pow((double)(index - means.Item1), 2);
            index++;
         }
         // Least-squares slope of spread against position; the intercept then makes the line pass
         // through the two means.
         dynamic slope = covariance / variance;
         dynamic intercept = means.Item2 - slope * means.Item1;
         var residuals = new List<T>(spread.Count);
         dynamic position = default(T);
         foreach (var item in spread)
         {
            // Residual is the spread minus the fitted line at that position.
            residuals.Add(item - intercept - slope * position);
            position++;
         }

         var result = RunAdfTest(residuals.Select(it => (double)(dynamic)it).ToList(), lag);
         // The first two ADF outputs are returned in order, each mapped to zero when NaN.
         return Tuple.Create<T, T, List<T>>((T)Convert.ChangeType(double.IsNaN(result[0]) ? 0 : result[0], typeof(T)),
              (T)Convert.ChangeType(double.IsNaN(result[1]) ? 0 : result[1], typeof(T)), residuals);
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      static Tuple<T, T> ComputeIndexAndValueMeans<T>(IEnumerable<T> values) where T : struct
      {
         int count = 0;
         dynamic indexSum = default(T), valueSum = default(T);
         foreach (var value in values)
         {
            count++;
            // Adds count − 1, so the positions summed are 0..n−1.
            indexSum += count - 1;
            valueSum += value;
         }
         return (dynamic)Tuple.Create(indexSum / count, valueSum / count);
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      public static Tuple<T, T, List<T>> ComputeCovarianceStatistics<T>(List<T> first, List<T> second, int lag) where T : struct
      {
         // Null lists or lists of different lengths give two defaults and an empty list.
         if (first != null && second != null && first.Count == second.Count)
         {
            // Item1 is the mean of second and Item2 the mean of first, so second is the regressor.
            var means = ComputeMeans(first, second);
            dynamic covariance = default(T), variance = default(T), secondValue = default(T), firstValue = default(T);
            for (int i = 0; i < first.Count; i++)
            {
               firstValue = first[i];
               secondValue = second[i];
               covariance += (secondValue - means.Item1) * (firstValue - means.Item2);
               variance += (decimal)Math.Pow((double)(secondValue - means.Item1), 2);
            }
            // A constant second series has no slope, so defaults are returned.
            if (variance == 0)
               return Tuple.Create<T, T, List<T>>(default(T), default(T), new List<T>());
            dynamic slope = covariance / variance;
            dynamic intercept = means.Item2 - slope * means.Item1;
            var residuals = new List<T>(first.Count);
            for (int i = 0; i < first.Count; i++)
            {
               // Residual is first minus its value fitted from second.
               residuals.Add(first[i] - intercept - slope * second[i]);
            }
            var result = RunAdfTest(residuals.Select(it => (double)(dynamic)it).ToList(), lag);
            return Tuple.Create<T, T, List<T>>((T)Convert.ChangeType(double.IsNaN(result[0]) ? 0 : result[0], typeof(T)),
                 (T)Convert.ChangeType(double.IsNaN(result[1]) ? 0 : result[1], typeof(T)), residuals);
         }
         else
             return Tuple.Create<T, T, List<T>>(default(T), default(T), new List<T>());
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      static Tuple<T, T> ComputeMeans<T>(List<T> first, List<T> second) where T : struct
      {
         int count = 0;
         dynamic secondSum = default(T), firstSum = default(T);
         for (int i = 0; i < first.Count; i++)
         {
            count++;
            secondSum += second[i];
            firstSum += first[i];
         }
         // Order is (mean of second, mean of first), which callers rely on.
         return Tuple.Create<T, T>(secondSum / count, firstSum / count);
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      static double[] RunAdfTest(List<double> values, int lag)
      {
         var test = new ADFTest();
         // The series is passed as an n×1 matrix, one value per row.
         var matrix = new double[values.Count, 1];

         for (int i = 0; i < values.Count; i++)
         {
            matrix[i, 0] = values[i];
         }
         var result = test.adfTest(matrix, lag);
         return result;
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      public static T ComputeLogReturnPercent<T>(T firstValue, T firstBase, T secondValue, T secondBase) where T : struct
      {
         dynamic firstCurrent = firstValue;
         dynamic firstPrevious = firstBase;
         dynamic secondCurrent = secondValue;
         dynamic secondPrevious = secondBase;
         // A zero base would divide by zero, so default(T) is returned.
         if (firstPrevious == 0 || secondPrevious == 0)
            return default(T);
         // Example: first 110 from 100 and second flat give ln(1.1) × 100 ≈ 9.53.
         return (T)Convert.ChangeType(((Math.Log((double)(firstCurrent / firstPrevious)) - Math.Log((double)(secondCurrent / secondPrevious))) * 100), typeof(T));
      }


      [MethodImpl(MethodImplOptions.NoInlining)]
      public static T ComputeStandardDeviation<T>(List<T> values) where T : struct
      {
         // The n − 1 divisor needs at least two values.
         if (values.Count == 0 || values.Count == 1)
            return default(T);
         dynamic sum = default(T);
         dynamic avg = default(T);
         dynamic sSum = default(T);
         var count = values.Count;
         values.ForEach(x => sum += x);
         avg = sum / count;
         values.ForEach(x => sSum += (x - avg) * (x - avg));
         // Sample deviation: values 2 and 4 give mean 3, squared sum 2, divided by 1, so √2 ≈
         // 1.414.
         return (T)Convert.ChangeType(Math.Sqrt((double)(sSum / (count - 1))), typeof(T));
      }


   }
}
