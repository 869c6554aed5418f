/*
 * Holds one grid-trading deal row. It carries the entrust date and time, the security code and
 * name, the buy/sell and futures open/close direction, and the entrusted and dealt amount and
 * price, plus an import match value and a per-row trade switch. Every property reads and stores
 * its value through the GetValue/SetValue pair inherited from Setting, keyed by a lambda naming
 * that property. Clone builds an independent row by copying each of these properties into a new
 * instance.
 */
using System;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// 网格交易成交数据实体
    /// </summary>
    public class GTDealItem : Setting, ICloneable
    {
        /// <summary>
        /// 指示当前行数据是否允许交易
        /// </summary>
        public bool EnableTrade { get => GetValue(() => EnableTrade); set => SetValue(() => EnableTrade, value); }
        /// <summary>
        /// 数据匹配导入此行时，匹配依据的值，用于ToolTip显示
        /// </summary>
        public double ImportGridValue { get => GetValue(() => ImportGridValue); set => SetValue(() => ImportGridValue, value); }
        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate { get => GetValue(() => EntrustDate); set => SetValue(() => EntrustDate, value); }
        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime { get => GetValue(() => EntrustTime); set => SetValue(() => EntrustTime, value); }
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }
        /// <summary>
        /// 名称
        /// </summary>
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }
        /// <summary>
        /// 买卖方向
        /// </summary>
        public EntrustBS Direction { get => GetValue(() => Direction); set => SetValue(() => Direction, value); }
        /// <summary>
        /// 期货开平方向
        /// </summary>
        public FuturesDirection FutureDirection { get => GetValue(() => FutureDirection); set => SetValue(() => FutureDirection, value); }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get => GetValue(() => EntrustPrice); set => SetValue(() => EntrustPrice, value); }
        /// <summary>
        /// 成交数量
        /// </summary>
        public double DealAmount { get => GetValue(() => DealAmount); set => SetValue(() => DealAmount, value); }
        /// <summary>
        /// 成交价格
        /// </summary>
        public double DealPrice { get => GetValue(() => DealPrice); set => SetValue(() => DealPrice, value); }

        /// <summary>
        /// 克隆并返回对象的副本
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is created with the parameterless constructor and filled through the public
            // setters, so each assignment goes through SetValue on the new object.
            GTDealItem c = new GTDealItem();
            // All twelve properties declared in this class are copied, and no assignment depends
            // on another, so their order can change freely. StockCode and StockName share the same
            // string references, which strings' immutability makes harmless.
            c.EnableTrade = EnableTrade;
            c.ImportGridValue = ImportGridValue;
            c.EntrustDate = EntrustDate;
            c.EntrustTime = EntrustTime;
            c.FutureDirection = FutureDirection;
            c.StockCode = StockCode;
            c.StockName = StockName;
            c.Direction = Direction;
            c.EntrustAmount = EntrustAmount;
            c.EntrustPrice = EntrustPrice;
            c.DealAmount = DealAmount;
            c.DealPrice = DealPrice;
            // Returned as object to satisfy ICloneable, so callers cast it back to GTDealItem
            // before use.
            return c;
        }
    }
}
