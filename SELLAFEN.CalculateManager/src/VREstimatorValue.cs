/*
 * Keeps a rolling sample variance of the last period values about the running average reported by
 * avgEstimator. Add feeds each value to both the average and valueList. The first full window is
 * summed directly, and later windows are updated incrementally, with each result appended to
 * results. Update replaces the newest value instead of adding one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// ボラティリティレシオ推定量 C-C estimator
    /// </summary>
    public class VREstimatorValue<T> : CalcValueBase<T> where T : struct
    {
        // 内部平均計算用
        private AvgstimatorValue<T> avgEstimator;

        // 期間Ｎ
        private int period;

        // 計算用値のリスト
        private List<T> valueList;

        // 計算結果のリスト
        private List<T> results;
        
        /// <summary>
        /// Sum of squared deviations divided by period - 1, carried between calls so each new
        /// window can be updated from the previous one.
        /// </summary>
        private dynamic totalEstimate;
        private dynamic vrEstimate;


        public VREstimatorValue(int Length)
        {
            this.period = 0;
            this.valueList = new List<T>();
            this.results = new List<T>();
            this.totalEstimate = 0;
            this.vrEstimate = 0;

            this.period = Length;
            this.avgEstimator = new AvgstimatorValue<T>(Length);
        }

        public override void Add(T value)
        {
            // 移動平均を更新
            dynamic beforeMa = avgEstimator.LastValue;
            avgEstimator.Add(value);
            dynamic afterMa = avgEstimator.LastValue;

            // 値リストに追加
            this.valueList.Add(value);

            // No result exists until the window holds period values.
            if (this.valueList.Count < this.period)
            {
                return;
            }

            // 初めて期間分たまったとき
            if (this.valueList.Count == this.period)
            {
                dynamic itg = 0;
                // With values 1, 2, 3 and an average of 2, itg is 1 + 0 + 1 = 2, and the estimate
                // is 2 / 2 = 1.
                this.valueList.ForEach(v => itg += (afterMa - v) * (afterMa - v));
                this.totalEstimate = itg / (period - 1);
                this.LastValue = this.totalEstimate;

                this.results.Add(this.LastValue);
            }
            else
            {
                // valueList now holds period + 1 items, so index 0 is the value leaving the
                // window.
                var item0 = this.valueList[0];

                var removedTerm = (afterMa - item0) * (afterMa - item0);
                var addedTerm = (afterMa - value) * (afterMa - value);
                // Re-centres the old sum on the new average by adding period times the squared
                // change in the average, then adds the new term and subtracts the leaving one.
                var shiftTerm = period * (afterMa - beforeMa) * (afterMa - beforeMa);
                var baseTerm = (period - 1) * this.totalEstimate;
                this.totalEstimate = (baseTerm + shiftTerm + addedTerm - removedTerm) / (period - 1);

                this.LastValue = this.totalEstimate;

                // Removing only after the update brings the window back to period values.
                this.valueList.RemoveAt(0);
                this.results.Add(this.LastValue);
            }
        }

        public override List<T> GetValueList()
        {
            return this.results;
        }

        public override void Add(List<T> list)
        {
            foreach (var v in list)
            {
                this.Add(v);
            }
        }

        public override void Update(T value)
        {
            var tmp = value;

            var beforeMa = avgEstimator.LastValue;
            avgEstimator.Update(value);

            // Before the window fills, only the stored value is swapped, because no result exists
            // yet to replace.
            if (this.valueList.Count < this.period)
            {
                this.valueList.RemoveAt(this.valueList.Count - 1);
                this.valueList.Add(tmp);
            }
            else
            {
                var tmp2 = this.valueList.Last();
                this.valueList.RemoveAt(this.valueList.Count - 1);
                this.valueList.Add(tmp);
                // The newest result is dropped and recomputed, treating the replaced value as the
                // leaving term.
                this.results.RemoveAt(this.results.Count - 1);

                dynamic afterMa = avgEstimator.LastValue;
                var item0 = tmp2;

                var removedTerm = (afterMa - item0) * (afterMa - item0);
                var addedTerm = (afterMa - tmp) * (afterMa - tmp);
                var shiftTerm = period * (afterMa - beforeMa) * (afterMa - beforeMa);
                var baseTerm = (period - 1) * this.totalEstimate;
                this.totalEstimate = (baseTerm + shiftTerm + addedTerm - removedTerm) / (period - 1);

                this.LastValue = this.totalEstimate;

                this.results.Add(this.LastValue);
            }
        }

        public override void ClearValueList()
        {
            this.avgEstimator.ClearValueList();

            this.results.Clear();
            // Results restart from the last estimate, while valueList and totalEstimate are kept.
            this.results.Add(LastValue);

        }
    }
}
