/*
 * Three models for automatic ETF creation and redemption. ETFAutoArbitrageCodeInfo is a bindable
 * row for one constituent, with selection, codes, price, unit and balance figures.
 * ETFAutoArbitrageEntrustInfo pairs a process number with the EntrustRequest it belongs to.
 * ETFAutoArbitrageMonitorInfo groups a fund's code query result, its monitor info and its
 * constituents keyed by string. Only the monitor class sets up its members in a constructor; the
 * other two start with default values.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// ETF成份股
    /// </summary>
    public class ETFAutoArbitrageCodeInfo : BindableBase
    {
        /// <summary>
        /// 选择
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Every property in this class follows the same pattern: the getter and setter
                // pass a lambda naming the property to the base class's GetValue and SetValue.
                return this.GetValue(() => this.IsChecked);
            }
            set
            {
                this.SetValue(() => this.IsChecked, value);
            }
        }
        /// <summary>
        /// 基金代码
        /// </summary>
        public string FundCode
        {
            get
            {
                return this.GetValue(() => this.FundCode);
            }
            set
            {
                this.SetValue(() => this.FundCode, value);
            }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return this.GetValue(() => this.StockCode);
            }
            set
            {
                this.SetValue(() => this.StockCode, value);
            }
        }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get
            {
                return this.GetValue(() => this.ExchangeType);
            }
            set
            {
                this.SetValue(() => this.ExchangeType, value);
            }
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get
            {
                return this.GetValue(() => this.LastPrice);
            }
            set
            {
                this.SetValue(() => this.LastPrice, value);
            }
        }
        /// <summary>
        /// 申购赎回单位
        /// </summary>
        public double ReportUnit
        {
            get
            {
                return this.GetValue(() => this.ReportUnit);
            }
            set
            {
                this.SetValue(() => this.ReportUnit, value);
            }
        }
        /// <summary>
        /// 预估金额
        /// </summary>
        public double EstimateBalance
        {
            get
            {
                // Nothing in this class derives EstimateBalance or LastBalance from LastPrice and
                // ReportUnit; callers set both values directly.
                return this.GetValue(() => this.EstimateBalance);
            }
            set
            {
                this.SetValue(() => this.EstimateBalance, value);
            }
        }
        /// <summary>
        /// 最终金额
        /// </summary>
        public double LastBalance
        {
            get
            {
                return this.GetValue(() => this.LastBalance);
            }
            set
            {
                this.SetValue(() => this.LastBalance, value);
            }
        }
        /// <summary>
        /// ETF类型
        /// </summary>
        public char ETFCodeType
        {
            get
            {
                return this.GetValue(() => this.ETFCodeType);
            }
            set
            {
                this.SetValue(() => this.ETFCodeType, value);
            }
        }
    }
    public class ETFAutoArbitrageEntrustInfo
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public long ProcessNo { get; set; }
        /// <summary>
        /// No constructor creates this request, so it stays null until a caller assigns one.
        /// </summary>
        public EntrustRequest EntrustRequest { get; set; }
    }
    /// <summary>
    /// ETF自动申赎
    /// </summary>
    public class ETFAutoArbitrageMonitorInfo
    {
        /// <summary>
        /// All three members start empty rather than null, so a new instance can be filled in
        /// straight away. The setters are public, so callers can still replace them, including with
        /// null.
        /// </summary>
        public ETFAutoArbitrageMonitorInfo()
        {
            this.ETFCodeInfo = new ETFCodeQryResponse();
            this.ETFMonitorInfo = new Bribebex.PBOXFAST.Infrastructure.ETFMonitorInfo();
            // The dictionary uses the default ordinal string comparer, so keys are case-sensitive,
            // and each key holds one constituent entry.
            this.ComponentInfoDictionary = new System.Collections.Generic.Dictionary<string, Bribebex.PBOXFAST.Infrastructure.ETFComponentInfo>();
        }
        /// <summary>
        /// 基础信息
        /// </summary>
        public ETFCodeQryResponse ETFCodeInfo { get; set; }
        /// <summary>
        /// 申赎监控信息
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.ETFMonitorInfo ETFMonitorInfo { get; set; }
        /// <summary>
        /// 一揽子信息
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Bribebex.PBOXFAST.Infrastructure.ETFComponentInfo> ComponentInfoDictionary { get; set; }
    }
}
