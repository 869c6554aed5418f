/*
 * Holds one row of an ambush-buy order setup as bindable properties: the security identity, a
 * running status, a base price and fall percentage that together yield a trigger price, and how
 * the order price, quantity and offset are chosen. Every property except RequestId stores its
 * value through the inherited GetValue/SetValue pair. BasePrice and FallRatio pass a callback that
 * rewrites TriggerPrice, so the trigger follows whichever of the two inputs changes.
 */
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class BuryBuyEntrustInfo : BindableBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 状态 0停止 | 1运行 | 2异常
        /// </summary>
        public Char Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 基础价格，涨停或跌停
        /// </summary>
        public Double BasePrice
        {
            get { return GetValue(() => BasePrice); }
            // The callback derives TriggerPrice as BasePrice reduced by FallRatio percent, rounded
            // to two decimals. For example, BasePrice 10.00 with FallRatio 5 gives 10.00 × 0.95 =
            // 9.50. A FallRatio of 0 leaves the trigger equal to the base, and nothing here bounds
            // the ratio, so 100 yields 0.
            set { SetValue(() => BasePrice, value, () => {
                this.TriggerPrice = Math.Round((this.BasePrice * (1 - this.FallRatio / 100)), 2);
            }); }
        }

        /// <summary>
        /// 最新价格
        /// </summary>
        public Double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 触发价格
        /// </summary>
        public Double TriggerPrice
        {
            // Any value assigned directly here is replaced the next time BasePrice or FallRatio is
            // set.
            get { return GetValue(() => TriggerPrice); }
            set { SetValue(() => TriggerPrice, value); }
        }

        /// <summary>
        /// 跌幅（%）
        /// </summary>
        public Double FallRatio
        {
            get { return GetValue(() => FallRatio); }
            // Uses the same formula as BasePrice, so changing the percentage alone also moves the
            // trigger; Math.Round applies its default round-to-even rule at exact midpoints.
            set { SetValue(() => FallRatio, value, () => {
                this.TriggerPrice = Math.Round((this.BasePrice * (1 - this.FallRatio / 100)), 2);
            }); }
        }

        /// <summary>
        /// 价格属性
        /// </summary>
        public GearPriceType PriceProp
        {
            get { return GetValue(() => PriceProp); }
            set { SetValue(() => PriceProp, value); }
        }

        /// <summary>
        /// 偏移价格档位
        /// </summary>
        public Int32 PriceOffset
        {
            get { return GetValue(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public Double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托量
        /// </summary>
        public Int32? EntrustAmount
        {
            // Nullable, unlike the other numeric fields, so a quantity can be left unset.
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 是否勾选
        /// </summary>
        public Boolean IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public String InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }


        /// <summary>
        /// Kept in a plain field outside the GetValue/SetValue store that every other property in
        /// this class uses.
        /// </summary>
        private Int32 mRequestId;

        public Int32 RequestId
        {
            get { return mRequestId; }
            set { mRequestId = value; }
        }

    }
}
