/*
 * Holds the settings and running state of one traded security: its identity, quote prices, base,
 * trigger and limit prices, order quantity, buy and sell modes, counters and the order numbers
 * placed for it. Most properties store their values through the GetValue and SetValue methods of
 * BindableBase. A few are plain auto-properties that never pass through that base. The three
 * order-number lists and the checked flag carry JsonIgnore, so Json.NET writes and reads the other
 * public properties but not these. The constructor creates the lists that ClearEntrustNos depends
 * on, and ClearEntrustNos and ClearAllPrices reset the state of a run.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SpecialGridInfo : BindableBase
    {
        /// <summary>
        /// The order-number lists are skipped by Json.NET. A deserialized instance therefore gets
        /// them from the public parameterless constructor, and they start empty rather than holding
        /// saved numbers. Their public setters let callers replace them, null included.
        /// </summary>
        [JsonIgnore]
        public List<string> SecuEntrusNos
        {
            get; set;
        }

        [JsonIgnore]
        public List<string> CrdtEntrusNos
        {
            get; set;
        }

        [JsonIgnore]
        public List<string> HkEntrusNos
        {
            get; set;
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <remarks>初始化各个属性的默认值</remarks>
        public SpecialGridInfo()
        {
            // The four enum properties get explicit defaults here, set through SetValue. Every
            // other property keeps its type default until assigned, so a new instance has
            // BasePrice 0, EntrustAmount 0, TradeCode null and IsAuctionEntrust false.
            TradeStatus = GridTradeStatus.Stopped;
            ChangeType = MonitorChangeType.PctChange;
            BuyMode = BuyModeType.Auto;
            SellMode = SellModeType.Auto;
            // The lists must exist before ClearEntrustNos is called. Creating them here means it
            // works on any instance built through this constructor.
            SecuEntrusNos = new List<string>();
            CrdtEntrusNos = new List<string>();
            HkEntrusNos = new List<string>();
        }

        /// <summary>
        /// 获取和设置基准价的有效日期
        /// </summary>
        public int BasePriceUpdateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string StockType
        {
            get;
            set;
        }

        /// <summary>
        /// 获取和设置交易标识
        /// </summary>
        public string TradeId
        {
            get;
            // The private setter limits assignment to code inside this class. Json.NET does not
            // call non-public setters by default, so deserialization leaves the value as the
            // constructor left it, which is null.
            private set;
        }

        /// <summary>
        /// 获取和设置交易账号
        /// </summary>
        public string FundAccount
        {
            get;
            set;
        }

        /// <summary>
        /// 获取和设置昨收价
        /// </summary>
        public decimal PreClosePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 获取和设置买入次数
        /// </summary>
        public int BuyTimes
        {
            // BuyTimes and SellTimes are plain auto-properties rather than values stored through
            // SetValue, so anything BindableBase attaches to SetValue does not apply to them.
            // ClearAllPrices sets both back to 0.
            get;
            set;
        }

        /// <summary>
        /// 获取和设置卖出次数
        /// </summary>
        public int SellTimes
        {
            get;
            set;
        }

        /// <summary>
        /// 此证券是否在界面上被选中
        /// </summary>
        [JsonIgnore]
        public bool IsChecked
        {
            // IsChecked is excluded from JSON. A selection made on screen is not saved, and a
            // reloaded instance starts with false.
            get { return this.GetValue(() => IsChecked); }
            set { this.SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的市场代码
        /// </summary>
        public string MarketCode
        {
            // The lambda passed to GetValue and SetValue identifies which property is read or
            // written. The value lives in storage kept by BindableBase, not in a field of this
            // class.
            get { return this.GetValue(() => MarketCode); }
            set { this.SetValue(() => MarketCode, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的交易类别
        /// </summary>
        public string ExchangeType
        {
            get { return this.GetValue(() => ExchangeType); }
            set { this.SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的交易代码
        /// </summary>
        public string TradeCode
        {
            get { return this.GetValue(() => TradeCode); }
            set { this.SetValue(() => TradeCode, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的名称 
        /// </summary>
        public string TradeName
        {
            get { return this.GetValue(() => TradeName); }
            set { this.SetValue(() => TradeName, value); }
        }

        /// <summary>
        /// 获取和设置交易证券所属的类别
        /// </summary>
        public StockClass TradeClass
        {
            get { return this.GetValue(() => TradeClass); }
            set { this.SetValue(() => TradeClass, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的状态
        /// </summary>
        public GridTradeStatus TradeStatus
        {
            get { return this.GetValue(() => TradeStatus); }
            set { this.SetValue(() => TradeStatus, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的价格
        /// </summary>
        public decimal LastPrice
        {
            get { return this.GetValue(() => LastPrice); }
            set { this.SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的价格精度
        /// </summary>
        public int Precision
        {
            get { return this.GetValue(() => Precision); }
            set { this.SetValue(() => Precision, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的最小交易数量
        /// </summary>
        public int MinAmount
        {
            // MinAmount is a plain auto-property, while AmountStep beside it goes through
            // SetValue. Changes to the two are handled differently by the base class.
            get;
            set;
        }

        /// <summary>
        /// 获取和设置交易证券的数量步长
        /// </summary>
        public int AmountStep
        {
            get { return this.GetValue(() => AmountStep); }
            set { this.SetValue(() => AmountStep, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的加价
        /// </summary>
        public double PriceStep
        {
            // PriceStep is a double, while the price properties are decimal. C# has no implicit
            // conversion between the two, so arithmetic combining PriceStep with a price needs an
            // explicit cast.
            get { return this.GetValue(() => PriceStep); }
            set { this.SetValue(() => PriceStep, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的涨跌额或涨跌幅
        /// </summary>
        public decimal ChangePriceOrPct
        {
            get { return this.GetValue(() => ChangePriceOrPct); }
            set { this.SetValue(() => ChangePriceOrPct, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的涨跌幅度（跌涨幅度）
        /// </summary>
        public decimal ChangePercent
        {
            // Like ChangePriceOrPct, this is stored through SetValue. The constructor sets
            // neither, so both start at 0.
            get { return this.GetValue(() => ChangePercent); }
            set { this.SetValue(() => ChangePercent, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的基准临界价格
        /// </summary>
        public decimal BasePrice
        {
            get { return this.GetValue(() => BasePrice); }
            set { this.SetValue(() => BasePrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的买入临界价格
        /// </summary>
        public decimal BuyTriggerPrice
        {
            get { return this.GetValue(() => BuyTriggerPrice); }
            set { this.SetValue(() => BuyTriggerPrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的卖出临界价格 
        /// </summary>
        public decimal SellTriggerPrice
        {
            get { return this.GetValue(() => SellTriggerPrice); }
            set { this.SetValue(() => SellTriggerPrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的买入委托价格
        /// </summary>
        public decimal BuyLimitPrice
        {
            get { return this.GetValue(() => BuyLimitPrice); }
            set { this.SetValue(() => BuyLimitPrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的卖出委托价格
        /// </summary>
        public decimal SellLimitPrice
        {
            get { return this.GetValue(() => SellLimitPrice); }
            set { this.SetValue(() => SellLimitPrice, value); }
        }

        /// <summary>
        /// 获取和设置交易证券的委托量
        /// </summary>
        public int EntrustAmount
        {
            get { return this.GetValue(() => EntrustAmount); }
            set { this.SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 获取和设置买入模式
        /// </summary>
        public BuyModeType BuyMode
        {
            get { return this.GetValue(() => BuyMode); }
            set { this.SetValue(() => BuyMode, value); }
        }

        /// <summary>
        /// 获取和设置卖出模式
        /// </summary>
        public SellModeType SellMode
        {
            get { return this.GetValue(() => SellMode); }
            set { this.SetValue(() => SellMode, value); }
        }

        /// <summary>
        /// 获取和设置涨跌变化类型
        /// </summary>
        public MonitorChangeType ChangeType
        {
            get { return this.GetValue(() => ChangeType); }
            set { this.SetValue(() => ChangeType, value); }
        }

        /// <summary>
        /// 是否停止自动撤单
        /// </summary>
        public bool IsStopAutoWithdraw
        {
            get { return this.GetValue(() => IsStopAutoWithdraw); }
            set { this.SetValue(() => IsStopAutoWithdraw, value); }
        }

        /// <summary>
        /// 是否自动更新基准价
        /// </summary>
        public bool IsAutoUpdateBasePrice
        {
            get { return this.GetValue(() => IsAutoUpdateBasePrice); }
            set { this.SetValue(() => IsAutoUpdateBasePrice, value); }
        }

        /// <summary>
        /// 是否集合竞价下单
        /// </summary>
        public bool IsAuctionEntrust
        {
            get { return this.GetValue(() => IsAuctionEntrust); }
            set { this.SetValue(() => IsAuctionEntrust, value); }
        }

        /// <summary>
        /// 是否只委托证券账户（信用账户）
        /// </summary>
        public bool IsOnlySecu
        {
            // IsOnlySecu is a plain auto-property that defaults to false. Unlike the flags above
            // it, it does not go through SetValue.
            get;
            set;
        }

        /// <summary>
        /// 清空委托编号
        /// </summary>
        public void ClearEntrustNos()
        {
            // The lists are cleared in this order. If a caller replaced one with null through its
            // public setter, Clear throws NullReferenceException, and any list after it in the
            // sequence is left uncleared.
            SecuEntrusNos.Clear();
            CrdtEntrusNos.Clear();
            HkEntrusNos.Clear();
        }

        /// <summary>
        /// Only the two trigger prices and the two counters return to 0. BasePrice, LastPrice, the
        /// limit prices, EntrustAmount and the order-number lists keep their values. For example,
        /// BasePrice 10.00 with BuyTriggerPrice 9.50 ends as BasePrice 10.00 and BuyTriggerPrice 0.
        /// The trigger prices change through SetValue, while the counters are written directly.
        /// </summary>
        public void ClearAllPrices()
        {
            BuyTriggerPrice = 0;
            BuyTimes = 0;
            SellTimes = 0;
            SellTriggerPrice = 0;
        }
    }
}
