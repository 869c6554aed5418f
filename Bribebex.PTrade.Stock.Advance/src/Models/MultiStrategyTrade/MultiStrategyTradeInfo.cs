/*
 * Holds one trade entry for multi-strategy trading as a bindable object: the identifying and order
 * fields, its strategies, and a flag per strategy key. The JsonIgnore properties (selection, sheet
 * status, fill figures and the trigger dictionary) are runtime state, so they are not restored
 * from JSON, and a deserialized instance starts with the empty dictionary made by the constructor.
 * AddStrategyTriggerDic builds that dictionary from StrategyList and copies each flag into the
 * matching strategy's status. InitTradeInfo clears the flags and the statuses. UpdateBusinessData
 * recomputes the fill figures from entrust query results.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class MultiStrategyTradeInfo : BindableBase
    {
        /// <summary>
        /// Both collections start empty so that the methods below can enumerate them without null
        /// checks.
        /// </summary>
        public MultiStrategyTradeInfo()
        {
            this.StrategyList = new List<IStrategy>();
            this.StrategyTriggerDic = new Dictionary<string, bool>();
        }

        [JsonIgnore]
        public bool IsChecked { get => this.GetValue(() => this.IsChecked); set => this.SetValue(() => this.IsChecked, value); }

        public string TradeNo { get => this.GetValue(() => this.TradeNo); set => this.SetValue(() => this.TradeNo, value); }

        public string StockCode { get => this.GetValue(() => this.StockCode); set => this.SetValue(() => this.StockCode, value); }

        public string MarketCode { get => this.GetValue(() => this.MarketCode); set => this.SetValue(() => this.MarketCode, value); }

        public string StockName { get => this.GetValue(() => this.StockName); set => this.SetValue(() => this.StockName, value); }

        public string ExchangeType { get => this.GetValue(() => this.ExchangeType); set => this.SetValue(() => this.ExchangeType, value); }

        [JsonIgnore]
        public ConditionSheetStatus ConditionSheetStatus { get => this.GetValue(() => this.ConditionSheetStatus); set => this.SetValue(() => this.ConditionSheetStatus, value); }

        public int? SellAmount { get => this.GetValue(() => this.SellAmount); set => this.SetValue(() => this.SellAmount, value); }

        public int? BuyBalance { get => this.GetValue(() => this.BuyBalance); set => this.SetValue(() => this.BuyBalance, value); }

        [JsonIgnore]
        public int BusinessAmount { get => this.GetValue(() => this.BusinessAmount); set => this.SetValue(() => this.BusinessAmount, value); }

        [JsonIgnore]
        public double BusinessPrice { get => this.GetValue(() => this.BusinessPrice); set => this.SetValue(() => this.BusinessPrice, value); }

        public string DeadLine { get => this.GetValue(() => this.DeadLine); set => this.SetValue(() => this.DeadLine, value); }

        public List<IStrategy> StrategyList { get => this.GetValue(() => this.StrategyList); set => this.SetValue(() => this.StrategyList, value); }
        /// <summary>
        /// 策略链
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, bool> StrategyTriggerDic { get => this.GetValue(() => this.StrategyTriggerDic); set => this.SetValue(() => this.StrategyTriggerDic, value); }

        /// <summary>
        /// 委托数量区间
        /// </summary>
        public int EntrustAmountInterval { get => this.GetValue(() => this.EntrustAmountInterval); set => this.SetValue(() => this.EntrustAmountInterval, value); }

        /// <summary>
        /// Filled amount is the sum over all entrust records. Fill price is the mean of each
        /// record's BusinessPrice weighted by its BusinessAmount, rounded to 3 decimals. For example,
        /// 100 at 10.1 and 300 at 10.2 give 10.175. No fills give amount 0 and price 0 instead of dividing by zero.
        /// </summary>
        public void UpdateBusinessData(List<EntrustQryResponse> entrustInfoList)
        {
            this.BusinessAmount = entrustInfoList.Sum(a => a.BusinessAmount);
            // Reads BusinessAmount back from the property assigned just above, so these two
            // statements must stay in this order.
            this.BusinessPrice = this.BusinessAmount == 0 ? 0 : System.Math.Round(entrustInfoList.Sum(a => a.BusinessPrice * a.BusinessAmount) / this.BusinessAmount, 3);
        }

        /// <summary>
        /// 初始化交易数据
        /// </summary>
        public void InitTradeInfo()
        {
            this.IsChecked = false;
            this.ConditionSheetStatus = ConditionSheetStatus.Stopped;
            this.BusinessAmount = 0;
            this.BusinessPrice = 0;
            // Loops over a copy of the keys because dictionary entries are written inside the
            // loop.
            foreach (var key in this.StrategyTriggerDic.Keys.ToArray())
            {
                this.StrategyTriggerDic[key] = false;
                // Keys are expected to hold at least one '_'. The second segment is parsed as a
                // StrategyType. If it does not parse, only the flag is reset. If it parses, only
                // the first strategy of that type is set back to NotTriggerd.
                if (EnumHelper.TryParse(key.Split('_')[1], out StrategyType strategyType))
                {
                    var strategy = this.StrategyList.FirstOrDefault(item => item.StrategyType == strategyType);
                    if (strategy == null)
                    {
                        continue;
                    }
                    strategy.StrategyStatus = StrategyStatus.NotTriggerd;
                }
            }
        }

        /// <summary>
        /// 添加策略链
        /// </summary>
        public void AddStrategyTriggerDic()
        {
            // A new StrategyKey is added as not triggered. An existing key keeps its flag, which
            // is copied into the strategy's status, so calling this again after flags change
            // resyncs every listed strategy. Keys for strategies no longer in StrategyList are not
            // removed. A duplicate key in the list reads the flag the first one added.
            foreach(var item in StrategyList)
            {
                if (!StrategyTriggerDic.ContainsKey(item.StrategyKey))
                {
                    StrategyTriggerDic.Add(item.StrategyKey, false);
                    item.StrategyStatus = StrategyStatus.NotTriggerd;
                }
                else
                {
                    item.StrategyStatus = StrategyTriggerDic[item.StrategyKey] ? StrategyStatus.Triggerd : StrategyStatus.NotTriggerd;
                }
            }
        }
    }
}
