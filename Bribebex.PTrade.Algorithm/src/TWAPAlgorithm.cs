using System;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 时间加权平均价格算法：在开始与结束时间之间按时间切片均匀委托。
    /// </summary>
    public class TWAPAlgorithm : SliceAlgorithm
    {
        public TWAPAlgorithm()
        {
            AlgorithmType = AlgorithmType.TWAP;
        }

        /// <summary>
        /// 把尚未委托的数量平均分给剩下的切片(含当前切片)，不能整除时向上取整；
        /// 例如剩余 1000 股、还有 3 片，本片委托 334 股。
        /// </summary>
        protected override void CalculateSliceOrderAmount()
        {
            var slices = Math.Max(1, SliceCount - SliceIndex);
            SliceToOrderAmount = (int)Math.Ceiling((decimal)RemainAmount / slices);
        }
    }
}
