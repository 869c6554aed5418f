/*
 * Plain data models for a stock trading client. GridTradeRecord is a flat daily record for one
 * security, and CsvHelper writes its price and money fields with two decimals. GridTradeRequest
 * pairs a grid identifier with an order. The other classes derive from BindableBase and keep every
 * property in that base class's store through GetValue and SetValue. HandicapSpreadTradeGroupInfo
 * is the only type with behaviour: its IsSelectedAll setter pushes the chosen value to the
 * IsChecked flag of each monitor entry in its collection.
 */
using CsvHelper.Configuration.Attributes;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Daily trade and holding snapshot for one security, with amounts as integers and prices, fees
    /// and profits as doubles. The Format("F2") attributes apply when CsvHelper turns those doubles
    /// into text, so a value of 3.14159 is written as "3.14" while the property itself keeps full
    /// precision.
    /// </summary>
    public class GridTradeRecord
    {
        #region 属性
        /// <summary>
        /// 记录编码
        /// </summary>
        public string TradeId { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 证券市场
        /// </summary>
        public string MarketCode { get; set; }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string TradeCode { get; set; }

        /// <summary>
        /// 初始过户日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 当日买入成交数量
        /// </summary>
        public int BuyBusinessAmount { get; set; }

        /// <summary>
        /// 当日卖出成交数量
        /// </summary>
        public int SellBusinessAmount { get; set; }

        /// <summary>
        /// 当日买入成交均价
        /// </summary>
        [Format("F2")]
        public double BuyBusinessBalance { get; set; }

        /// <summary>
        /// 当日卖出成交均价
        /// </summary>
        [Format("F2")]
        public double SellBusinessBalance { get; set; }

        /// <summary>
        /// 期初参考持仓仓位
        /// </summary>
        public int BeginHoldAmount { get; set; }


        /// <summary>
        /// 期末参考持仓仓位
        /// </summary>
        public int EndHoldAmount { get; set; }

        /// <summary>
        /// 当日期初持仓均价
        /// </summary>
        [Format("F2")]
        public double BeginHoldBalance { get; set; }

        /// <summary>
        /// 当日期末持仓均价
        /// </summary>
        [Format("F2")]
        public double EndHoldBalance { get; set; }
        /// <summary>
        /// 手续费
        /// </summary>
        [Format("F2")]
        public double Fare { get; set; }
        /// <summary>
        /// 当日浮动盈亏
        /// </summary>
        [Format("F2")]
        public double Profit { get; set; }

        /// <summary>
        /// 历史浮动盈亏
        /// </summary>
        [Format("F2")]
        public double HisProfit { get; set; }
        #endregion
    }

    /// <summary>
    /// Request envelope pairing the grid an order belongs to with the order itself; neither
    /// property is initialised, so both stay null until a caller sets them.
    /// </summary>
    public class GridTradeRequest
    {
        public GridId GridId { get; set; }

        public GridTradeOrder Order { get; set; }
    }

    /// <summary>
    /// Group of spread-trade monitor entries shown under one title and id, with a single flag that
    /// selects or clears every entry at once.
    /// </summary>
    public class HandicapSpreadTradeGroupInfo : BindableBase
    {
        public HandicapSpreadTradeGroupInfo()
        {
            // Creating the collection here means IsSelectedAll and any binding can iterate
            // MonitorInfos from the start without meeting null.
            MonitorInfos = new System.Collections.ObjectModel.ObservableCollection<HandicapSpreadTradeMonitorInfo>();
        }
        public string Title { get => GetValue(() => Title); set => SetValue(() => Title, value); }

        public int Id { get => GetValue(() => Id); set => SetValue(() => Id, value); }

        /// <summary>
        /// The third argument to SetValue is a callback that copies the new value to each entry's
        /// IsChecked, so setting the group flag to true ticks every entry then in MonitorInfos;
        /// entries added afterwards keep their own IsChecked value.
        /// </summary>
        public bool IsSelectedAll { get => GetValue(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value, () =>
        {

            foreach (var item in MonitorInfos)
            {
                item.IsChecked = value;
            }
        }); }

        /// <summary>
        /// Replacing the whole collection through this setter changes which entries a later
        /// IsSelectedAll change will update.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<HandicapSpreadTradeMonitorInfo> MonitorInfos { get => GetValue(() => MonitorInfos); set => SetValue(() => MonitorInfos, value); }
    }

    /// <summary>
    /// Pairs a buy/sell direction and an entrust type, each held as a single char, with text
    /// describing the combination.
    /// </summary>
    public class HandicapSweepType : BindableBase
    {
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        public char EntrustType { get => GetValue(() => EntrustType); set => SetValue(() => EntrustType, value); }

        public string Description { get => GetValue(() => Description); set => SetValue(() => Description, value); }
    }


    /// <summary>
    /// One row of a holding change plan, carrying a selection flag and the planned, ordered and
    /// filled amounts side by side so they can be compared.
    /// </summary>
    public class HoldingChangePlanInfo : BindableBase
    {
        public bool IsChecked { get => GetValue(() => IsChecked); set => SetValue(() => IsChecked, value); }

        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }

        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }

        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        /// <summary>
        /// 简称
        /// </summary>
        public string Acronymy { get => GetValue(() => Acronymy); set => SetValue(() => Acronymy, value); }

        /// <summary>
        /// Direction of the planned trade held as a single char, in the same form as
        /// HandicapSweepType.EntrustBS.
        /// </summary>
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        public int PlanAmount { get => GetValue(() => PlanAmount); set => SetValue(() => PlanAmount, value); }

        /// <summary>
        /// 计划比例
        /// </summary>
        public double PlanRate { get => GetValue(() => PlanRate); set => SetValue(() => PlanRate, value); }

        public int OrderAmount { get => GetValue(() => OrderAmount); set => SetValue(() => OrderAmount, value); }

        public int BusinessAmount { get => GetValue(() => BusinessAmount); set => SetValue(() => BusinessAmount, value); }

        /// <summary>
        /// 开始时间
        /// </summary>
        public int BeginDate { get => GetValue(() => BeginDate); set => SetValue(() => BeginDate, value); }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndDate { get => GetValue(() => EndDate); set => SetValue(() => EndDate, value); }

        /// <summary>
        /// Position kept as preformatted text rather than a number.
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }
    }

}
