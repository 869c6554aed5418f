/*
 * Drives a time-sliced order schedule. Init resets the slice state and divides the run's time
 * window into SliceCount slices of SliceTimeStep seconds. On each OrderCore call the current slice
 * is derived from the time; entering a new slice asks the subclass's CalculateSliceOrderAmount to
 * load SliceToOrderAmount, while further orders within the same slice wait for NextOrderTime.
 * GetEntrustAmount turns that amount into a tradable quantity.
 */
using Bribebex.PTrade.Core;
using System;
using System.Linq;
using Bribebex.Core;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 基于切片的水止。
    /// </summary>
    public abstract class SliceAlgorithm : Algorithm
    {
        /// <summary>
        /// 获取或设置切片的数量。
        /// </summary>
        protected int SliceCount { get; set; }

        /// <summary>
        /// 获取或设置切片的索引位置。
        /// </summary>
        protected int SliceIndex { get; set; }

        /// <summary>
        /// 获取或设置AdjustOrder方法载入的下一切片的委托数量。
        /// </summary>
        protected int SliceToOrderAmount { get; set; }

        /// <summary>
        /// 计算切片的数量。
        /// </summary>
        private void CalculateSliceCount()
        {
            // If the parameter does not implement ISliceAlgorithmParameter, this throws
            // ArgumentException, which surfaces from Init.
            var parameter = Parameter as ISliceAlgorithmParameter;
            if (parameter != null)
            {
                int totalSeconds = AlgorithmHelper.GetSeconds(parameter.BeginTime, parameter.EndTime);
                // Decimal division keeps the fraction so a final partial slice still counts: 3650
                // seconds with a 600-second step gives 6.08, which rounds up to 7. A zero step
                // throws DivideByZeroException.
                SliceCount = (int)Math.Ceiling((decimal)totalSeconds / (decimal)parameter.SliceTimeStep);
                return;
            }
            throw new ArgumentException("算法参数非法。");
        }

        /// <summary>
        /// 计算切片的索引位置。
        /// </summary>
        /// <param name="time">当前时间。</param>
        private void CalculateSliceIndex(int time)
        {
            var parameter = Parameter as ISliceAlgorithmParameter;
            if (parameter != null)
            {
                int elapsedSeconds = AlgorithmHelper.GetSeconds(parameter.BeginTime, time);
                // Rounding down maps a time to the slice it falls in: 1250 seconds elapsed with a
                // 600-second step gives slice 2.
                SliceIndex = (int)Math.Floor((decimal)elapsedSeconds / (decimal)parameter.SliceTimeStep);
                return;
            }
            throw new ArgumentException("算法参数非法。");
        }

        /// <summary>
        /// 计算切片的委托数量。
        /// </summary>
        protected abstract void CalculateSliceOrderAmount();

        /// <summary>
        /// 使用算法参数初始化算法。
        /// </summary>
        public override void Init()
        {
            base.Init();
            // A value of -1 lies before the first slice, so the first OrderCore call that computes
            // a slice of 0 or more treats it as a new slice.
            SliceIndex = -1;
            SliceToOrderAmount = 0;
            CalculateSliceCount();
        }

        /// <summary>
        /// 更新委托数量。
        /// </summary>
        /// <param name="time">当前时间。</param>
        protected override void OrderCore(int time)
        {
            // Returning here leaves SliceIndex unchanged, so a slice change is still detected on
            // the next call that has a snapshot.
            if(Snapshot == null)
            {
                return;
            }

            var index = SliceIndex;
            CalculateSliceIndex(time);

            // On a slice change the order goes out at once, without waiting for NextOrderTime.
            if (index != SliceIndex)
            {
                CalculateSliceOrderAmount();
            }
            else
            {
                if (SliceToOrderAmount <= 0 || time < NextOrderTime)
                {
                    return;
                }
            }

            var entrustAmount = GetEntrustAmount();
            if (entrustAmount > 0)
            {
                OrderAmount += entrustAmount;
                RemainAmount -= entrustAmount;
                SliceToOrderAmount -= entrustAmount;
                NextOrderTime = AlgorithmHelper.AddSeconds(time, Parameter.EntrustInterval);

                var entrustPrice = GetEntrustPrice();

                var order = new AlgorithmOrder
                {
                    ExchangeType = ExchangeType,
                    StockCode = StockCode,
                    EntrustBS = EntrustBS,
                    EntrustAmount = entrustAmount,
                    EntrustPrice = entrustPrice,
                    EntrustType = '0'
                };

                Order(order);
            }
            else
            {
                // Clearing the slice amount makes later calls in the same slice return early until
                // the next slice reloads it.
                SliceToOrderAmount = 0;
            }
        }

        /// <summary>
        /// 获取委托数量。
        /// </summary>
        protected override int GetEntrustAmount()
        {
            //[整理说明]取得当前切片的数量与最大委托数量的较小者。
            var amount = SliceToOrderAmount <= Parameter.MaxEntrustAmount ? SliceToOrderAmount : Parameter.MaxEntrustAmount;

            //[整理说明]按最小变动数量调整数量。
            var step = TradeHelper.GetAmountStep(StockType, ExchangeType, NodeType, "", ' ');
            // The capped amount is rounded down by the amount step; for example, 1250 with a step
            // of 100 becomes 1200.
            amount = Utility.Round(amount, step, RoundType.Floor);

            //[整理说明]调整小于交易单位的数量。
            var min = TradeHelper.GetAmountMin(StockType, ExchangeType, NodeType);
            // When the amount exceeds what is left, a sell ('1') is reduced by the minimum unit
            // (1200 with a minimum of 100 gives 1100), and any other side becomes exactly
            // RemainAmount.
            if (amount > RemainAmount)
            {
                if (EntrustBS == '1')
                {
                    //[整理说明]如果剩余数量不足，且为卖出，则卖出尽可能少的数量。
                    amount = Math.Max(0, amount - min);
                }
                else
                {
                    //[整理说明]如果剩余数量不足，且为买入，则买入当前剩余的数量。
                    amount = RemainAmount;
                }
            }

            return amount;
        }
    }
}
