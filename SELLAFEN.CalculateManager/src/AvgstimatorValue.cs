/*
 * Keeps a simple moving average over a window of the last Period_ values. Add collects values
 * until the window is full, then moves the window one step per call and appends each new average
 * to resultList. Update replaces the newest value and recomputes its average in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELLAFEN.CalculateManager
{
    public class AvgstimatorValue<T> : CalcValueBase<T> where T : struct
    {
        private int Period_;
        private dynamic dynSum;
        private dynamic dynValue1;

        private List<T> PriceList;

        private List<T> resultList;

        public AvgstimatorValue(int Length)
        {
            Period_ = 0;
            dynSum = 0;
            dynValue1 = 0;

            this.PriceList = new List<T>();
            this.resultList = new List<T>();


            Period_ = Length;
            // LastValue starts as zero converted to T through dynamic, so it reads zero until the
            // window first fills.
            this.LastValue = (T) (dynamic) (0);
        }


        public override void Add(T value)
        {
            T temp = value;

            PriceList.Add(temp);

            // This is the oldest value in the window; once the list holds Period_+1 items, it is
            // the value that leaves.
            dynValue1 = PriceList[0];
            if (PriceList.Count < Period_)
            {
            }
            else
                if (PriceList.Count == Period_)
                {
                    dynamic dynSum = default(T);
                    PriceList.ForEach(x => { dynSum += x; });
                    this.dynSum = dynSum/Period_;
                    this.LastValue = this.dynSum;
                    resultList.Add(LastValue);
                }
                else
                {
                    // Moves the mean without summing again: with Period_ 3 and values 1,2,3 (mean
                    // 2), adding 4 gives (3*2 - 1 + 4)/3 = 3.
                    this.dynSum = ((Period_*dynSum) - dynValue1 + temp)/Period_;
                    this.LastValue = this.dynSum;
                    resultList.Add(LastValue);
                    // Removing the oldest keeps PriceList at Period_ items, so every later Add
                    // takes this branch.
                    PriceList.RemoveAt(0);
                }
        }

        public override List<T> GetValueList()
        {
            return resultList;
        }

        public override void Add(List<T> list)
        {
            foreach (var l in list)
            {
                Add(l);
            }
        }

        public override void Update(T value)
        {
            T temp = value;
            // No average exists yet, so only the last stored value is replaced.
            if (PriceList.Count < Period_)
            {
                PriceList.RemoveAt(PriceList.Count - 1);
                PriceList.Add(temp);
            }
            else
            {
                T old = PriceList.Last<T>();
                PriceList.RemoveAt(PriceList.Count - 1);
                PriceList.Add(temp);

                resultList.RemoveAt(resultList.Count - 1);


                // Window 1,2,3 with mean 2, updating 3 to 6, gives (2*3 - 3 + 6)/3 = 3.
                this.dynSum = ((dynSum*Period_) - old + temp)/Period_;
                this.LastValue = this.dynSum;
                resultList.Add(LastValue);
            }
        }

        public override void ClearValueList()
        {
            resultList.Clear();
            // The list keeps the latest average as its only entry after clearing.
            resultList.Add(LastValue);
        }
    }
}
