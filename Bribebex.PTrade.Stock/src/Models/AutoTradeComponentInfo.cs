/*
 * Holds the state of one component stock in an automatic trade as bindable properties: its codes
 * and market types, an offset and a trap price difference, the current buy order number and a list
 * of sell order numbers, order and filled quantities, a buy/sell flag, order price and property,
 * three status flags, and quote prices with a minimum price unit. The class has no logic of its
 * own. Every property is a get/set pair that hands a lambda naming that property to GetValue and
 * SetValue from the BindableBase base class, so no backing fields are declared here. Callers may
 * set and read the properties in any order, since nothing here requires one.
 */
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Models
{
    /// <summary>
    /// Any state this object carries lives behind the base class's GetValue and SetValue, not in
    /// fields of this class.
    /// </summary>
    public class AutoTradeComponentInfo : BindableBase
    {
        /// <summary>
        /// The constructor is empty and there are no field initializers, so an unset property
        /// returns whatever GetValue yields for a value never set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AutoTradeComponentInfo()
        {
        }

        /// <summary>
        /// StockCode follows the same accessor pattern as every property below, and the other
        /// properties repeat it without change.
        /// </summary>
        public string StockCode
        {
            // NoInlining tells the JIT never to inline this accessor into its callers, so each get
            // and set stays a separate method call; every accessor in the class carries it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The lambda is an expression tree naming this property; it must name the
                // enclosing property, because an accessor copied from elsewhere that still named
                // another property would pass that other property to GetValue.
                return this.GetValue(() => StockCode);
            }
            // The setter passes value to SetValue together with the same expression, and this
            // class makes no check on value first, so null or empty strings are handed on as they
            // are.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockCode, value); }
        }
        
        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => StockName);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 股票类型
        /// </summary>
        public string StockType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => StockType);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockType, value); }
        }

        /// <summary>
        /// 股票交易市场类型
        /// </summary>
        public string StockExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Market types are plain strings rather than an enum, so this class accepts any
                // text for them.
                return this.GetValue(() => StockExchangeType);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockExchangeType, value); }
        }

        /// <summary>
        /// 对象交易市场类型
        /// </summary>
        public string ObjectExchangeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => ObjectExchangeType);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ObjectExchangeType, value); }
        }


        /// <summary>
        /// 基础偏差
        /// </summary>
        public decimal BaseDiffer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The offset is a decimal, so sums and differences of prices built from it avoid
                // binary floating-point rounding.
                return this.GetValue(() => BaseDiffer);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BaseDiffer, value); }
        }


        /// <summary>
        /// 对象代码
        /// </summary>
        public string ObjectCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => ObjectCode);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ObjectCode, value); }
        }
        /// <summary>
        /// ETF升跌额
        /// </summary>
        public decimal ObjectUpDown
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => ObjectUpDown);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ObjectUpDown, value); }
        }
        

        /// <summary>
        /// 股票升跌停价陷阱
        /// </summary>
        public decimal PriceDifferTrap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => PriceDifferTrap);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => PriceDifferTrap, value); }
        }
        


        /// <summary>
        /// 当前买委托编号
        /// </summary>
        public string EntrustBuyNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only one buy order number is held at a time; assigning a new one replaces the
                // previous value.
                return this.GetValue(() => EntrustBuyNo);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustBuyNo, value); }
        }

        /// <summary>
        /// 当前卖委托编号集合
        /// </summary>
        public List<string> EntrustSellNoList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The getter returns a reference to the list, so Add or Remove on it change that
                // list without going through SetValue; only assigning a different list uses the
                // setter.
                return this.GetValue(() => EntrustSellNoList);
            }
            // Nothing in this class creates the list, so until some caller assigns one, reads get
            // whatever GetValue returns for an unset value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustSellNoList, value); }
        }


        /// <summary>
        /// 成份股委托数量
        /// </summary>
        public int EntrustAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // EntrustAmount and EntrustAllAmount are independent ints; no relation between
                // them, such as one not exceeding the other, is enforced here.
                return this.GetValue(() => EntrustAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成份股委托总数量
        /// </summary>
        public int EntrustAllAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => EntrustAllAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustAllAmount, value); }
        }

        /// <summary>
        /// 成交买委托量
        /// </summary>
        public int BusinessBuyAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Filled buy and sell quantities are separate ints, and neither setter checks for
                // negative values.
                return this.GetValue(() => BusinessBuyAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BusinessBuyAmount, value); }
        }


        /// <summary>
        /// 成交卖委托量
        /// </summary>
        public int BusinessSellAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => BusinessSellAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BusinessSellAmount, value); }
        }
        


        /// <summary>
        /// 买卖标识
        /// </summary>
        public char EntrustBS
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The buy/sell flag is a single char rather than a bool or enum, so any character
                // is accepted.
                return this.GetValue(() => EntrustBS);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustBS, value); }
        }


        /// <summary>
        /// 所属市场
        /// </summary>
        public string ComponentMarket
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => ComponentMarket);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ComponentMarket, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal EntrustPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => EntrustPrice);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The order property is free text, passed to SetValue without any check.
                return this.GetValue(() => EntrustProp);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// 下单中
        /// </summary>
        public bool IsDealing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reading and setting this flag are two separate calls, so a test of IsDealing
                // followed by a set is two steps, not one atomic operation.
                return this.GetValue(() => IsDealing);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsDealing, value); }
        }

        /// <summary>
        /// 买入撤单
        /// </summary>
        public bool IsBuyWithdraw
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // IsBuyWithdraw and IsSellWithdraw are independent flags; nothing here stops both
                // from being true at the same time.
                return this.GetValue(() => IsBuyWithdraw);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsBuyWithdraw, value); }
        }

        /// <summary>
        /// 卖出撤单
        /// </summary>
        public bool IsSellWithdraw
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => IsSellWithdraw);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsSellWithdraw, value); }
        }

        /// <summary>
        /// 买二价
        /// </summary>
        public decimal BuyTwo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => BuyTwo);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BuyTwo, value); }
        }

        /// <summary>
        /// 卖一价
        /// </summary>
        public decimal SellOne
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The quote prices share the decimal type of EntrustPrice, so they can be compared
                // or subtracted directly without conversion.
                return this.GetValue(() => SellOne);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SellOne, value); }
        }

        /// <summary>
        /// 卖二价
        /// </summary>
        public decimal SellTwo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetValue(() => SellTwo);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SellTwo, value); }
        }

        /// <summary>
        /// 价格最小单位
        /// </summary>
        public decimal PriceMinUnit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The minimum price unit has no range check in this class; zero or negative values
                // are handed to SetValue like any other.
                return this.GetValue(() => PriceMinUnit);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => PriceMinUnit, value); }
        }
    }
}
