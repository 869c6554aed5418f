/*
 * Holds one summary row for one futures contract and arbitrage direction. Only the Aggregation
 * constructor fills it, as the records for that group are folded in. Every value is stored and
 * read through the base class GetValue/SetValue pair, using the property expression as the key.
 */
using SELLAFEN.Common;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class AggregationInfo : Setting
    {
        /// <summary>
        /// 期货合约
        /// </summary>
        public string FutuContract
        {
            // Contract code; together with the arbitrage direction it forms the grouping key.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => FutuContract);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => FutuContract, value);
        }

        /// <summary>
        /// 方向
        /// </summary>
        public ArbitrageDirections Direction
        {
            // Copied from the Direction of the first record in the group; later records do not
            // change it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => Direction);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => Direction, value);
        }

        /// <summary>
        /// 平均套利前基差
        /// </summary>
        public double AvgBeforeBasis
        {
            // Running mean of ArbitrageBeforeEntrustBasis over all Count records in the group.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => AvgBeforeBasis);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => AvgBeforeBasis, value);
        }

        /// <summary>
        /// 平均建仓组合
        /// </summary>
        public double AvgOpenPortfolio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => AvgOpenPortfolio);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => AvgOpenPortfolio, value);
        }

        /// <summary>
        /// 平均了结组合
        /// </summary>
        public double AvgClosePortfolio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => AvgClosePortfolio);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => AvgClosePortfolio, value);
        }

        /// <summary>
        /// 建仓数量
        /// </summary>
        public int OpenNum
        {
            // Sum of FutureTarget.DealAmount over the group's open records.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => OpenNum);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => OpenNum, value);
        }

        /// <summary>
        /// 了结数量
        /// </summary>
        public int CloseNum
        {
            // Sum of FutureTarget.DealAmount over the group's close records.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => CloseNum);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => CloseNum, value);
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => Count);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => Count, value);
        }
    }
}
