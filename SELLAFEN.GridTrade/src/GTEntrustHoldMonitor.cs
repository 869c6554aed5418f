/*
 * Describes one row of the grid-trading entrust and holding monitor list. A row holds the entrust
 * number, account and security, the direction, the entrusted and dealt amount and price, the
 * status, the trigger type and a GridTradeOrderType describing the order. Most numeric and
 * direction fields are nullable, so a row can leave them empty instead of showing zero. DealAmount
 * here is an int?, whereas the deal row stores it as a double. Thirteen properties go through the
 * inherited GetValue/SetValue pair, while TriggerType and AccountID are plain auto-properties.
 * Clone copies all fifteen into a new instance.
 */
using System;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 列表-网格交易委托持仓监控实体
    /// </summary>
    public class GTEntrustHoldMonitor : Setting, ICloneable
    {
        /// <summary>  
        /// 委托日期  
        /// </summary>  
        public int? EntrustDate { get => GetValue(() => EntrustDate); set => SetValue(() => EntrustDate, value); }

        /// <summary>  
        /// 委托时间  
        /// </summary>  
        public int? EntrustTime { get => GetValue(() => EntrustTime); set => SetValue(() => EntrustTime, value); }

        /// <summary>  
        /// 代码  
        /// </summary>  
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }

        /// <summary>  
        /// 名称  
        /// </summary>  
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }

        /// <summary>  
        /// 买卖类型  
        /// </summary>  
        public EntrustBS? Direction { get => GetValue(() => Direction); set => SetValue(() => Direction, value); }

        /// <summary>  
        /// 委托数量  
        /// </summary>  
        public int? EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }

        /// <summary>  
        /// 委托价格  
        /// </summary>  
        public double? EntrustPrice { get => GetValue(() => EntrustPrice); set => SetValue(() => EntrustPrice, value); }

        /// <summary>  
        /// 委托编号  
        /// </summary>  
        public string EntrustNo { get => GetValue(() => EntrustNo); set => SetValue(() => EntrustNo, value); }

        /// <summary>  
        /// 成交数量  
        /// </summary>  
        public int? DealAmount { get => GetValue(() => DealAmount); set => SetValue(() => DealAmount, value); }

        /// <summary>  
        /// 成交价格  
        /// </summary>  
        public double? DealPrice { get => GetValue(() => DealPrice); set => SetValue(() => DealPrice, value); }

        /// <summary>  
        /// 委托状态  
        /// </summary>  
        public EntrustStatus Status { get => GetValue(() => Status); set => SetValue(() => Status, value); }

        /// <summary>
        /// 触发类型
        /// </summary>
        public UnderlyingTypeEnum TriggerType { get; set; }

        /// <summary>
        /// 委托说明-方式描述
        /// </summary>
        public GridTradeOrderType Describer { get => GetValue(() => Describer); set => SetValue(() => Describer, value); }

        /// <summary>
        /// 账户ID
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// 期货开平方向
        /// </summary>
        public FuturesDirection? FutureDirection { get => GetValue(() => FutureDirection); set => SetValue(() => FutureDirection, value); }

        /// <summary>
        /// 克隆并返回对象的副本
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The new instance is filled through public setters. Nullable values copy as they are,
            // so a null EntrustPrice in the source stays null in the copy rather than becoming 0.
            GTEntrustHoldMonitor c = new GTEntrustHoldMonitor();
            // TriggerType bypasses GetValue/SetValue on both sides because it is an ordinary
            // auto-property; it is still assigned so the clone keeps the same trigger type.
            c.TriggerType = TriggerType;
            c.EntrustDate = EntrustDate;
            c.EntrustTime = EntrustTime;
            c.StockCode = StockCode;
            c.StockName = StockName;
            c.Direction = Direction;
            c.EntrustAmount = EntrustAmount;
            c.EntrustPrice = EntrustPrice;
            c.DealAmount = DealAmount;
            c.DealPrice = DealPrice;
            c.EntrustNo = EntrustNo;
            // Status is not nullable, so the copy always carries a concrete EntrustStatus value,
            // even when its amount and price fields are null.
            c.Status = Status;
            c.Describer = Describer;
            // AccountID is the other plain auto-property, copied directly so the clone stays tied
            // to the same account.
            c.AccountID = AccountID;
            c.FutureDirection = FutureDirection;
            // Returned as object per ICloneable; callers cast it back to GTEntrustHoldMonitor
            // before use.
            return c;
        }
    }
}
