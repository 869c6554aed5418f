using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 拆分算法集合
    /// </summary>
    public static class SplitHelper
    {
        /// <summary>
        /// 拆分算法集合──传入条件:数量 
        /// </summary>
        /// <param name="type">拆分类型</param>
        /// <param name="total">总量</param>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="unit">步长</param>
        /// <returns>拆分结果</returns>
        public static List<int> Split(SplitTypeEnum type, int total, int min, int max, int unit, bool isSplitCountLimt, int splitTopLimit)
        {
            switch (type)
            {
                case SplitTypeEnum.AmountDecSplit: 
                    return DecreaseSplit(total, min, max, unit); 
                case SplitTypeEnum.RandomSplit: 
                    return RandomSplit(total, min, max, unit, splitTopLimit, isSplitCountLimt); 
                case SplitTypeEnum.FixedAmountSplit: 
                    return FixedAmountSplit(total, min, max, unit); 
                default: 
                    // An unknown type returns the whole quantity as one order.
                    return new List<int>{total};
            }
        }

        /// <summary>
        /// 拆分算法集合──传入条件:金额
        /// </summary>
        /// <param name="type">拆分类型</param>
        /// <param name="total">总金额</param>
        /// <param name="min">最小拆分金额</param>
        /// <param name="max">最大拆分金额</param>
        /// <param name="step">步长</param>
        /// <param name="price">委托价格</param>
        /// <param name="maxAmount">单次数量上限</param>
        /// <param name="minAmount">单次数量下限</param>
        /// <param name="unitAmount">单次数量步长</param>
        /// <param name="splitTopLimit">拆分上限次数</param>
        /// <param name="isSplitCountLimt">是否启用拆分上限</param>
        /// <returns></returns>
        public static List<int> Split(SplitTypeEnum type, decimal total, int min, int max, int step,
            decimal price, int maxAmount, int minAmount, int unitAmount, int splitTopLimit, bool isSplitCountLimt)
        {
            switch (type)
            {
                case SplitTypeEnum.BalanceDecSplit:
                    return BalanceDecreaseSplit(total, max, step, price, maxAmount, minAmount, unitAmount); 
                case SplitTypeEnum.BalanceRandomSplit:
                     return BalanceRandomSplit(total, min, max, price, maxAmount, minAmount, unitAmount, splitTopLimit, isSplitCountLimt);
                case SplitTypeEnum.FixedBalanceSplit:
                    return FixedBalanceSplit(total, max, price, maxAmount, minAmount, unitAmount);  
                default: 
                    // Unlike the quantity overload, an unknown type here returns an empty list.
                    return new List<int>();
            }
        }

        /// <summary>
        /// Example: total 1000, min 100, max 300, unit 100 → 300, 300, 300, 100. The sum always
        /// equals total, and the last piece is kept at or above min where possible.
        /// </summary>
        public static List<int> FixedAmountSplit(int total, int min, int max, int unit)
        {
            List<int> result = new List<int>();
            int _max = max;
            // max is rounded down to whole units, but is raised to min when below it. min itself
            // is not rounded.
            if (_max < min)
                _max = min;
            else
                _max = Utility.Round(_max, unit, RoundType.Floor);
            if (total - _max <= 0)
            {
                result.Add(total);
                return result;
            }

            total -= min;  //这里先减去，最后统一处理数据不足最小值的情况
            while (total - _max > 0)
            {
                total -= _max;
                result.Add(_max);
            }
            result.Add(total);

            //处理末尾不足最小值的情况
            if (result[result.Count - 1] + min > _max)
            {
                if (result[result.Count - 1] < min)
                    {
                        result[result.Count - 1] = result[result.Count - 1] + min;
                    }
                else
                    {
                        result.Add(min);
                    }
            }
            else
            {
                result[result.Count - 1] = result[result.Count - 1] + min;
            }
             return result;
        }

        /// <summary>
        /// Draws random sizes in [min, max) rounded down to unit, then applies the optional limit
        /// on the number of pieces. A new Random is created per call, so close calls can repeat a
        /// sequence.
        /// </summary>
        public static List<int> RandomSplit(int total, int min, int max, int unit, int splitTopLimit, bool isSplitCountLimt)
        {
            List<int> result = new List<int>();
            int _max = max;
            if (_max < min) _max = min;

            if (total - min <= 0)
            {
                result.Add(total);
                return result;
            }

            total -= min;  //这里先减去，最后统一处理数据不足最小值的情况
            var random = new Random();
            while (total - min > 0)
            {
                int splitAmount = Utility.Round(random.Next(min, Math.Min(_max, total)), unit, RoundType.Floor);
                total -= splitAmount;
                result.Add(splitAmount);   
            }

            //处理末尾不足最小值的情况，或过大时
            if (total + min > _max)
            {
                if (total >= min)
                {
                    result.Add(total);
                    result.Add(min);
                }
                else
                {
                    result.Add(min);
                    if (total > unit)
                    {
                        result.Add(total);
                    }
                    else
                    {
                        // A remainder of one unit or less is spread over earlier pieces up to
                        // _max.
                        for (var i = 0; i < result.Count; i++)
                        {
                            if (total > 0)
                            {
                                if (result[i] < _max)
                                {
                                    var m = _max - result[i] < total ? _max - result[i] : total;
                                    result[i] += m;
                                    total -= m;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                result.Add(total + min);
            }
            return HandleRandomSplitMax(result, _max, splitTopLimit, isSplitCountLimt);
        }


        /// <summary>
        /// Sizes go down by unit from max and wrap back to max below min. Example: total 1000, min
        /// 100, max 300, unit 100 → 300, 200, 100, 300, 100.
        /// </summary>
        public static List<int> DecreaseSplit(int total, int min, int max, int unit)
        {
            List<int> result = new List<int>();
            int _max = max;
            int _unit = unit;
            if (_max < min)
                _max = min;
            int _total = _max;
            if (total - _total <= 0)
            {
                result.Add(total);
                return result;
            }

            total -= min;  //这里先减去，最后统一处理数据不足最小值的情况
            while (total - _total > 0)
            {
                _total = Utility.Round(_total, unit, RoundType.Floor);
                total -= _total;
                result.Add(_total);
                _total -= _unit;
                if (_total < min)
                    _total = _max;
            }
            result.Add(total);

            //处理末尾不足最小值的情况
            if (result[result.Count - 1] + min > _max)
            {
                if (result[result.Count - 1] < min)
                {
                    result[result.Count - 1] = result[result.Count - 1] + min;
                }
                else
                {
                    result.Add(min);
                }
            }
            else
            {
                result[result.Count - 1] = result[result.Count - 1] + min;
            }
            return result;
        }

        /// <summary>
        /// Cuts the amount into slices of max plus a remainder, then turns each into shares.
        /// Example: 10000 at max 3000, price 10, unit 100 → 300, 300, 300, 100.
        /// </summary>
        public static List<int> FixedBalanceSplit(decimal total, int max, decimal price, int maxAmount, int minAmount, int unitAmount)
        {
            List<decimal> list = new List<decimal>();

            while (total >= max)
            {
                list.Add(max);
                total -= max;
            }
            if (total > 0)
            {
                list.Add(total);
            }

            return GetSplitAmountByBalances(list, price, maxAmount, minAmount, unitAmount);
        }

        public static List<int> BalanceRandomSplit(decimal total, int min, int max, decimal price, int maxAmount, int minAmount, int unitAmount, int splitTopLimit, bool isSplitCountLimt)
        {
            var amountList = new List<int>();
            var balanceList = new List<decimal>();
            var random = new Random();
            while (total > 0)
            {
                // Next's upper bound is exclusive, so max + 1 lets a slice reach max. A remainder
                // below min becomes its own slice.
                var totalSplip = Math.Min(random.Next(min, max + 1), total);
                balanceList.Add(totalSplip);
                total -= totalSplip;

                if (total < min)
                {
                    if (total > 0)
                    {
                        balanceList.Add(total);
                    }
                    break;
                }
            }
            amountList = GetSplitAmountByBalances(balanceList, price, maxAmount, minAmount, unitAmount);
            // The piece cap in shares, e.g. max 3000 at price 10, unit 100 → 300.
            var splitMax = (int)Math.Floor(max / price / unitAmount) * unitAmount;
            return HandleRandomSplitMax(amountList, splitMax, splitTopLimit, isSplitCountLimt);
        }

        /// <summary>
        /// Slices start at max and shrink by step, wrapping to max once they reach 0 or less.
        /// </summary>
        public static List<int> BalanceDecreaseSplit(decimal total, int max, int step, decimal price, int maxAmount, int minAmount, int unitAmount)
        {
            List<decimal> list = new List<decimal>();
            var totalSplip = max;
            while (total > 0)
            {
                var temp = Math.Min(totalSplip, total);
                list.Add(temp);
                total -= temp;
                totalSplip -= step;
                if (totalSplip <= 0)
                {
                    totalSplip = max;
                }
            }
            return GetSplitAmountByBalances(list, price, maxAmount, minAmount, unitAmount);
        }

        /// <summary>
        /// Shares per slice are the amount over price, capped at maxAmount and rounded down to
        /// unitAmount, e.g. 345.6 → 300 with unit 100. Slices below minAmount are dropped, so the
        /// share total can fall short of the amount. A zero price throws.
        /// </summary>
        private static List<int> GetSplitAmountByBalances(List<decimal> balances, decimal price, int maxAmount, int minAmount, int unitAmount)
        {
            List<int> amounts = new List<int>();
            foreach (var item in balances)
            {
                var amount = item / price;
                if (amount < minAmount)
                {
                    continue;
                }

                if (amount > maxAmount)
                {
                    amount = maxAmount;
                }

                var unit = (int)Math.Floor(amount / unitAmount) * unitAmount;  //工作下取股
                amounts.Add(unit);
            }
            return amounts;
        }

        /// <summary>
        /// When the limit is on and exceeded, pieces past splitTopLimit are folded into the first
        /// ones up to maxAmount. Anything left is appended. With 6 7 10 8 2, limit 3 and max 10:
        /// 10, 10, 10, 3. The input list is changed in place.
        /// </summary>
        private static List<int> HandleRandomSplitMax(List<int> list, int maxAmount, int splitTopLimit, bool isSplitCountLimt)
        {
            var lastResult = new List<int>();

            if (isSplitCountLimt == false)
            {
                lastResult = list;
            }
            else
            {   
                if (list.Count > splitTopLimit)
                {
                    var sumList = list.Sum() - list.Take(splitTopLimit).Sum();   //6 7 10 8 2  ==== 单次拆分10
                    for (var i = 0; i <= splitTopLimit - 1; i++)
                    {
                        if (sumList > 0 && list[i] < maxAmount)
                        {
                            var t = maxAmount - list[i] < sumList ? maxAmount - list[i] : sumList;
                            list[i] += t;
                            sumList -= t;
                            lastResult.Add(list[i]);
                        }
                        else
                        {
                            lastResult.Add(list[i]);
                        }                       
                    }
                    if (sumList > 0)
                    {
                        lastResult.Add(sumList);
                    }
                }
                else
                {
                    lastResult = list;
                }
            }
            return lastResult;
        }
    }
}
