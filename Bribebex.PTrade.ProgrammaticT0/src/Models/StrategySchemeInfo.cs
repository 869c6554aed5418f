/*
 * Extends a strategy scheme query response with the data gathered for that scheme. It holds three
 * things: the scheme's detail rows in an observable collection, detail records of the same type
 * indexed by a string key, and a series of total income points.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.ProgrammaticT0.Models
{
    public class StrategySchemeInfo : StrategySchemeInfoQryResponse
    {
        public ObservableCollection<StrategySchemeDetailQryResponse> StrategySchemeDetailInfos
        {
            get { return GetValue(() => StrategySchemeDetailInfos); }
            set { SetValue(() => StrategySchemeDetailInfos, value); }
        }

        public Dictionary<string, StrategySchemeDetailQryResponse> StrategySchemeDetailIncomeDic
        {
            get { return GetValue(() => StrategySchemeDetailIncomeDic); }
            set { SetValue(() => StrategySchemeDetailIncomeDic, value); }
        }

        public ObservableCollection<StrategySchemeTotalIncomeInfo> TotalIncomeData
        {
            get { return GetValue(() => TotalIncomeData); }
            set { SetValue(() => TotalIncomeData, value); }
        }

        /// <summary>
        /// Creates the dictionary and the income series up front so callers can add to them at
        /// once. StrategySchemeDetailInfos is not created here and is left for the caller to
        /// assign.
        /// </summary>
        public StrategySchemeInfo()
        {
            StrategySchemeDetailIncomeDic = new Dictionary<string, StrategySchemeDetailQryResponse>();
            TotalIncomeData = new ObservableCollection<StrategySchemeTotalIncomeInfo>();
        }
    }
}
