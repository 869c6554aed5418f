/*
 * Builds a summary dialog model from arbitrage records. Records are grouped by futures contract
 * and arbitrage direction, and running averages and deal totals are kept for each group. The
 * groups are then exposed as Info rows.
 */
using SELLAFEN.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 汇总
    /// </summary>
    public class Aggregation : Setting, IDialogResult
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Aggregation(ObservableCollection<ArbitrageData> datas)
        {
            Dictionary<string, AggregationInfo> info = new Dictionary<string, AggregationInfo>();
            foreach (ArbitrageData data in datas)
            {
                // The key joins the contract code with ArbitrageDirection's name, so opens and
                // closes of one contract become separate rows.
                if (!info.ContainsKey(data.FutureTarget.FutuContract + data.ArbitrageDirection.ToString()))
                {
                    info[data.FutureTarget.FutuContract + data.ArbitrageDirection.ToString()] = new AggregationInfo
                    {
                        FutuContract = data.FutureTarget.FutuContract,
                        Count = 0,
                        Direction = data.Direction,
                    };
                }
                AggregationInfo item = info[data.FutureTarget.FutuContract + data.ArbitrageDirection.ToString()];
                item.Count++;
                // Incremental mean: new average = (old × (n−1) + x) / n. Example: an average of
                // 2.0 after one record plus a value of 4.0 gives (2×1+4)/2 = 3.0.
                item.AvgBeforeBasis = (item.AvgBeforeBasis * (item.Count - 1) + data.ArbitrageBeforeEntrustBasis) / item.Count;
                if (data.ArbitrageDirection == ArbitrageDirectionEnum.Open)
                {
                    // Deal amounts are summed, not averaged.
                    item.OpenNum += data.FutureTarget.DealAmount;
                    item.AvgOpenPortfolio = (item.AvgOpenPortfolio * (item.Count - 1) + data.ArbitrageReferenceBasis) / item.Count;
                }
                else
                {
                    item.CloseNum += data.FutureTarget.DealAmount;
                    item.AvgClosePortfolio = (item.AvgClosePortfolio * (item.Count - 1) + data.ArbitrageReferenceBasis) / item.Count;
                }



            }

            // A fresh collection is built from the grouped values; an empty input gives an empty
            // Info.
            Info = new ObservableCollection<AggregationInfo>();
            foreach (AggregationInfo i in info.Values)
            {
                Info.Add(i);
            }
        }

        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool? DialogResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => DialogResult);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => DialogResult, value);
        }

        /// <summary>
        /// 信息
        /// </summary>
        public ObservableCollection<AggregationInfo> Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetValue(() => Info);
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => SetValue(() => Info, value);
        }
    }
}
