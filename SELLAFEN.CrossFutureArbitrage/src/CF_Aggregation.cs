/*
 * Builds a per-contract summary of arbitrage records for a dialog. Each record's leg A and leg B
 * futures are grouped by contract plus arbitrage direction. For each group the code counts legs,
 * adds dealt quantities into the open or close total, and keeps running averages of the
 * pre-entrust spread and the dealt spread. The constructor is the only place that fills the
 * bindable Info collection, which it does at the end from the grouped results.
 */
using SELLAFEN.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace  SELLAFEN.CrossFutureArbitrage
{
    public class CF_Aggregation : Setting,IDialogResult
    {
        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return GetValue(() => DialogResult);
            }
            set
            {
                SetValue(() => DialogResult, value);
            }
        }
        /// <summary>
        /// 汇总信息
        /// </summary>
        public ObservableCollection<AggregationInfo> Info
        {
            get
            {
                return GetValue(() => Info);
            }
            set
            {
                SetValue(() => Info, value);
            }
        }
        public CF_Aggregation(ObservableCollection<CF_ArbitrageData> datas)
        {
            // Keys join the contract code and the direction name with no separator, so contract
            // "ABC" when opening gives "ABCOpening". Legs from both sides on the same contract and
            // direction merge into one entry.
            Dictionary<string, AggregationInfo> dist = new Dictionary<string, AggregationInfo>();
            foreach (var data in datas)
            {
                foreach (var item in data.FutureTargetA.Values)
                {
                    if (!dist.ContainsKey($"{item.FutuContract}{data.ArbitrageDirection.ToString()}"))
                    {
                        // A new entry starts at Count 0, and its Direction comes from the record
                        // that creates it; later records with the same key do not change it.
                        dist[$"{item.FutuContract}{data.ArbitrageDirection.ToString()}"] = new AggregationInfo
                        {
                            FutuContract = item.FutuContract,
                            Count = 0,
                            Direction = data.Direction
                        };
                    }
                    var info = dist[$"{item.FutuContract}{data.ArbitrageDirection.ToString()}"];
                    info.Count += 1;
                    // Running mean: new = (old × (Count−1) + x) / Count. With spreads 2 then 4,
                    // the first pass gives (0×0+2)/1 = 2 and the second gives (2×1+4)/2 = 3. Each
                    // leg counts once whatever its dealt quantity, so the averages are per leg,
                    // not per lot.
                    info.AvgBeforeBasis = (info.AvgBeforeBasis * (info.Count - 1) + data.ArbitrageBeforeEntrustSpread) / info.Count;
                    // Because the key includes the direction, an entry only ever gets opening
                    // updates or only closing ones, so the other total and its average keep their
                    // initial values.
                    if (data.ArbitrageDirection == ArbitrageDirectionEnum.Opening)
                    {
                        info.OpenNum += item.DealAmount;
                        info.AvgOpenPortfolio = (info.AvgOpenPortfolio * (info.Count - 1) + data.ArbitrageDealSpread) / info.Count;
                    }
                    else
                    {
                        info.CloseNum += item.DealAmount;
                        info.AvgClosePortfolio = (info.AvgClosePortfolio * (info.Count - 1) + data.ArbitrageDealSpread) / info.Count;
                    }

                }
                // Leg B goes through the same steps as leg A, into the same dictionary and counts.
                foreach (var item in data.FutureTargetB.Values)
                {
                    if (!dist.ContainsKey($"{item.FutuContract}{data.ArbitrageDirection.ToString()}"))
                    {
                        dist[$"{item.FutuContract}{data.ArbitrageDirection.ToString()}"] = new AggregationInfo
                        {
                            FutuContract = item.FutuContract,
                            Count = 0,
                            Direction = data.Direction
                        };
                    }
                    var info = dist[$"{item.FutuContract}{data.ArbitrageDirection.ToString()}"];
                    info.Count += 1;
                    info.AvgBeforeBasis = (info.AvgBeforeBasis * (info.Count - 1) + data.ArbitrageBeforeEntrustSpread) / info.Count;
                    if (data.ArbitrageDirection == ArbitrageDirectionEnum.Opening)
                    {
                        info.OpenNum += item.DealAmount;
                        info.AvgOpenPortfolio = (info.AvgOpenPortfolio * (info.Count - 1) + data.ArbitrageDealSpread) / info.Count;
                    }
                    else
                    {
                        info.CloseNum += item.DealAmount;
                        info.AvgClosePortfolio = (info.AvgClosePortfolio * (info.Count - 1) + data.ArbitrageDealSpread) / info.Count;
                    }
                }
            }
            // Info is replaced with a fresh collection before it is filled, rather than being
            // added onto.
            Info = new ObservableCollection<AggregationInfo>();
            foreach (var item in dist.Values)
            {
                Info.Add(item);
            }
        }
    }

}
