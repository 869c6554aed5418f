/*
 * Defines the bindable view-model records for a quantitative-trading screen: stock-pool rows,
 * strategy and factor choices, market choices, back-test summaries with their daily figures,
 * orders and positions, parameter display items, and a recursive factor tree. Every class derives
 * from BindableBase. Except for BackTestData.PublishDate and ZALBELIXFactorTree.MySelf, every
 * property keeps its value through the base's GetValue/SetValue with a lambda naming that
 * property, so these classes declare no backing fields. Most classes carry an IsChecked flag for
 * selection. Constructors that take arguments only seed starting values, and no class calls
 * methods on another.
 */
using DevExpress.Xpf.Grid;
using System.Collections.Generic;
using Bribebex.PTrade.Core.Quantization.HttpRequest;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// One stock row. It holds identifiers and a name, price and percentage figures as decimal, and
    /// industry, concept, region, strategy-combination and BirthDay values as unparsed strings.
    /// </summary>
    public class StockPoolData:BindableBase
    {
        /// <summary>
        /// The empty constructor assigns nothing, so each value must be set by the caller after
        /// creation.
        /// </summary>
        public StockPoolData()
        {
        }

        public bool IsChecked
        {
            // Getter and setter must pass a lambda naming the same property; a copied property
            // whose lambdas still name the old one would read or write that other property's
            // value.
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        public string Code
        {
            get => GetValue(() => this.Code);
            set => SetValue(() => this.Code, value);
        }
        public string Mic
        {
            get => GetValue(() => this.Mic);
            set => SetValue(() => this.Mic, value);
        }
        public string StockCode
        {
            get => GetValue(() => this.StockCode);
            set => SetValue(() => this.StockCode, value);
        }
        public string StockName
        {
            get => GetValue(() => this.StockName);
            set => SetValue(() => this.StockName, value);
        }
        /// <summary>
        /// Percentage fields are plain decimals, and nothing here fixes their scale, so writers and
        /// readers must agree on what a value such as 2.5 means.
        /// </summary>
        public decimal ChangePct
        {
            get => GetValue(() => this.ChangePct);
            set => SetValue(() => this.ChangePct, value);
        }
        public decimal ChangePct5
        {
            get => GetValue(() => this.ChangePct5);
            set => SetValue(() => this.ChangePct5, value);
        }
        public decimal TurnoverRatio
        {
            get => GetValue(() => this.TurnoverRatio);
            set => SetValue(() => this.TurnoverRatio, value);
        }
        /// <summary>
        /// OpenPrice and LastPrice are decimal here but string in BackTestPositionData, so moving a
        /// price between the two needs an explicit conversion.
        /// </summary>
        public decimal OpenPrice
        {
            get => GetValue(() => this.OpenPrice);
            set => SetValue(() => this.OpenPrice, value);
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal LastPrice
        {
            get => GetValue(() => this.LastPrice);
            set => SetValue(() => this.LastPrice, value);
        }
        public string Industry
        {
            get => GetValue(() => this.Industry);
            set => SetValue(() => this.Industry, value);
        }
        public string Concept
        {
            get => GetValue(() => this.Concept);
            set => SetValue(() => this.Concept, value);
        }
        public string Region
        {
            get => GetValue(() => this.Region);
            set => SetValue(() => this.Region, value);
        }
        /// <summary>
        /// StrategyCombo is a single string, so any list of strategies inside it is packed and
        /// split by other code.
        /// </summary>
        public string StrategyCombo {
            get => GetValue(() => this.StrategyCombo);
            set => SetValue(() => this.StrategyCombo, value);
        }
        public string BirthDay
        {
            get => GetValue(() => this.BirthDay);
            set => SetValue(() => this.BirthDay, value);
        }
    }

    /// <summary>
    /// One selectable strategy, with ID, name, description text and an IsCustom flag that separates
    /// user-defined strategies from the others.
    /// </summary>
    public class StrategyPoolData : BindableBase {
        public StrategyPoolData()
        {
        }

        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        public string StrategyID
        {
            get => GetValue(() => this.StrategyID);
            set => SetValue(() => this.StrategyID, value);
        }
        public string StrategyName
        {
            get => GetValue(() => this.StrategyName);
            set => SetValue(() => this.StrategyName, value);
        }
        public string StrategyIntroduce
        {
            get => GetValue(() => this.StrategyIntroduce);
            set => SetValue(() => this.StrategyIntroduce, value);
        }
        /// <summary>
        /// IsCustom is a plain flag with no rule tying it to StrategyID; the code that creates the
        /// row decides it.
        /// </summary>
        public bool IsCustom
        {
            get => GetValue(() => this.IsCustom);
            set => SetValue(() => this.IsCustom, value);
        }
    }

    /// <summary>
    /// One screening factor with an optional numeric range and display unit, selected through
    /// IsChecked.
    /// </summary>
    public class StrategyFactorData : BindableBase
    {
        /// <summary>
        /// Every new factor starts unchecked with both bounds null. The unit defaults to null, so
        /// new StrategyFactorData("a", "b") has FactorUnit null, not an empty string.
        /// </summary>
        public StrategyFactorData(string id, string name,string unit = null)
        {
            this.IsChecked = false;
            this.FactorID = id;
            this.FactorName = name;
            this.HighValue = null;
            this.LowValue = null;
            this.FactorUnit = unit;
        }

        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        public string FactorID
        {
            get => GetValue(() => this.FactorID);
            set => SetValue(() => this.FactorID, value);
        }
        public string FactorName
        {
            get => GetValue(() => this.FactorName);
            set => SetValue(() => this.FactorName, value);
        }
        /// <summary>
        /// Null means no bound has been entered. This class does not enforce LowValue &lt;=
        /// HighValue, so any range check belongs to the code that reads the pair.
        /// </summary>
        public decimal? HighValue
        {
            get => GetValue(() => this.HighValue);
            set => SetValue(() => this.HighValue, value);
        }
        public decimal? LowValue
        {
            get => GetValue(() => this.LowValue);
            set => SetValue(() => this.LowValue, value);
        }
        public string FactorUnit {
            get => GetValue(() => this.FactorUnit);
            set => SetValue(() => this.FactorUnit, value);
        }
    }
    /// <summary>
    /// A simpler factor that carries only an ID, a name and a check flag, with no range or unit.
    /// </summary>
    public class ExchangeFactorData : BindableBase
    {
        /// <summary>
        /// Like StrategyFactorData, it always starts unchecked whatever the caller intends, so
        /// preselection needs a later IsChecked assignment.
        /// </summary>
        public ExchangeFactorData(string id, string name)
        {
            this.IsChecked = false;
            this.FactorID = id;
            this.FactorName = name;
        }
        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        public string FactorID
        {
            get => GetValue(() => this.FactorID);
            set => SetValue(() => this.FactorID, value);
        }
        public string FactorName
        {
            get => GetValue(() => this.FactorName);
            set => SetValue(() => this.FactorName, value);
        }
        
    }

    /// <summary>
    /// One market choice. Unlike the factor classes, it takes its starting check state from the
    /// caller.
    /// </summary>
    public class MarketData : BindableBase
    {
        /// <summary>
        /// The assignments run in the order given, so IsChecked is already set before MarketID and
        /// MarketName are.
        /// </summary>
        public MarketData(bool isChecked,string id, string name)
        {
            
            this.IsChecked = isChecked;
            this.MarketID = id;
            this.MarketName = name;
        }
        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        public string MarketID
        {
            get => GetValue(() => this.MarketID);
            set => SetValue(() => this.MarketID, value);
        }
        public string MarketName
        {
            get => GetValue(() => this.MarketName);
            set => SetValue(() => this.MarketName, value);
        }

    }

    /// <summary>
    /// Summary row of one back-test run. It declares no constructor, so only the default
    /// parameterless one exists and every value is set afterwards.
    /// </summary>
    public class BackTestRecordData : BindableBase {
        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }
        /// <summary>
        /// 回测Id
        /// </summary>
        public string BackTestId
        {
            get => GetValue(() => this.BackTestId);
            set => SetValue(() => this.BackTestId, value);
        }
        /// <summary>
        /// 回测名称
        /// </summary>
        public string BackTestName
        {
            get => GetValue(() => this.BackTestName);
            set => SetValue(() => this.BackTestName, value);
        }
        /// <summary>
        /// 回测收益率
        /// </summary>
        public decimal Profit
        {
            // Profit, Progress and MaxDrawdown are decimals with no scale fixed here, and Progress
            // is not clamped to any range.
            get => GetValue(() => this.Profit);
            set => SetValue(() => this.Profit, value);
        }
        /// <summary>
        /// 回测进度
        /// </summary>
        public decimal Progress
        {
            get => GetValue(() => this.Progress);
            set => SetValue(() => this.Progress, value);
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime
        {
            // Time, range and capital values are kept as display strings, so sorting or arithmetic
            // on them needs parsing by the caller.
            get => GetValue(() => this.CreateTime);
            set => SetValue(() => this.CreateTime, value);
        }
        /// <summary>
        /// 运行时间范围
        /// </summary>
        public string RangeTime
        {
            get => GetValue(() => this.RangeTime);
            set => SetValue(() => this.RangeTime, value);
        }
        /// <summary>
        /// Frequency is free text with no check against a set of allowed values.
        /// </summary>
        public string Frequency
        {
            get => GetValue(() => this.Frequency);
            set => SetValue(() => this.Frequency, value);
        }
        /// <summary>
        /// 基础资本
        /// </summary>
        public string BaseCapital
        {
            get => GetValue(() => this.BaseCapital);
            set => SetValue(() => this.BaseCapital, value);
        }
        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal MaxDrawdown
        {
            get => GetValue(() => this.MaxDrawdown);
            set => SetValue(() => this.MaxDrawdown, value);
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime
        {
            get => GetValue(() => this.StartTime);
            set => SetValue(() => this.StartTime, value);
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime
        {
            get => GetValue(() => this.EndTime);
            set => SetValue(() => this.EndTime, value);
        }
    }
    /// <summary>
    /// Wraps one parameter string for display. The value can only come through the constructor or
    /// the setter.
    /// </summary>
    public class ShowParamsData : BindableBase
    {
        public string SingleParam
        {
            get => GetValue(() => this.SingleParam);
            set => SetValue(() => this.SingleParam, value);
        }

        public ShowParamsData(string singleParam)
        {
            this.SingleParam = singleParam;
        }
    }

    /// <summary>
    /// Display item that either shows one parameter or a list of further ones, chosen by IsDetails.
    /// </summary>
    public class ShowParamsDataV2 : BindableBase
    {
        /// <summary>
        /// 是展示更多参数，还是单个参数
        /// </summary>
        public bool IsDetails
        {
            get => GetValue(() => this.IsDetails);
            set => SetValue(() => this.IsDetails, value);
        }

        /// <summary>
        /// 更多参数  x ,  x ,x
        /// </summary>
        public string DetailsParams
        {
            // DetailsParams is one comma-separated string, not a list, so callers split it
            // themselves.
            get => GetValue(() => this.DetailsParams);
            set => SetValue(() => this.DetailsParams, value);
        }
        public string SingleParam
        {
            get => GetValue(() => this.SingleParam);
            set => SetValue(() => this.SingleParam, value);
        }

        /// <summary>
        /// With only singleParam given, IsDetails is false and DetailsParams is an empty string
        /// rather than null, so new ShowParamsDataV2("x") shows the single parameter.
        /// </summary>
        public ShowParamsDataV2(string singleParam, bool isDetails = false, string detailsParams = "")
        {
            this.SingleParam = singleParam;
            this.IsDetails = isDetails;
            this.DetailsParams = detailsParams;
        }
    }

    /// <summary>
    /// 回测数据明细
    /// </summary>
    public class BackTestData : BindableBase
    {
        /// <summary>
        /// PublishDate is a plain auto-property outside GetValue/SetValue and has no Ignore
        /// attribute. It is therefore the only property of this class that CsvHelper maps. The int
        /// encoding of the date is whatever the producer chose.
        /// </summary>
        public int PublishDate { get; set; } // 日期

        /// <summary>
        /// 策略收益率
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public double StragegyReturn
        {
            // CsvHelper's Ignore attribute keeps this property out of CSV reading and writing, as
            // it does for every other figure below.
            get => GetValue(() => this.StragegyReturn);
            set => SetValue(() => this.StragegyReturn, value);
        }

        /// <summary>
        /// 基准收益率
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public double BenchmarkReturn
        {
            get => GetValue(() => this.BenchmarkReturn);
            set => SetValue(() => this.BenchmarkReturn, value);
        }
        /// <summary>
        /// 超额收益率
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public double ExcessReturn
        {
            get => GetValue(() => this.ExcessReturn);
            set => SetValue(() => this.ExcessReturn, value);
        }
        /// <summary>
        /// 买入额
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public long BuyAmount
        {
            // Buy and sell amounts are long, so they hold whole numbers only; fractional amounts
            // would be lost before they arrive here.
            get => GetValue(() => this.BuyAmount);
            set => SetValue(() => this.BuyAmount, value);
        }
        /// <summary>
        /// 卖出额
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public long SellAmount
        {
            get => GetValue(() => this.SellAmount);
            set => SetValue(() => this.SellAmount, value);
        }
        /// <summary>
        /// 当日实现盈亏
        /// </summary>
        [CsvHelper.Configuration.Attributes.IgnoreAttribute]
        public double DayIncome
        {
            // DayIncome is a double, like the return figures, while the traded amounts above are
            // integral.
            get => GetValue(() => this.DayIncome);
            set => SetValue(() => this.DayIncome, value);
        }

        public BackTestData()
        {
        }
    }

    /// <summary>
    /// One order record from a back-test. Dates, prices, amounts, balance and fee are all
    /// preformatted strings, so no arithmetic is done on them here.
    /// </summary>
    public class BackTestEntrustData : BindableBase
    {
        public BackTestEntrustData()
        {
        }

        public string EntrustDate
        {
            get => GetValue(() => this.EntrustDate);
            set => SetValue(() => this.EntrustDate, value);
        }
        public string EntrustTitle
        {
            get => GetValue(() => this.EntrustTitle);
            set => SetValue(() => this.EntrustTitle, value);
        }
        public string EntrustTime
        {
            get => GetValue(() => this.EntrustTime);
            set => SetValue(() => this.EntrustTime, value);
        }
        public string StockCode
        {
            get => GetValue(() => this.StockCode);
            set => SetValue(() => this.StockCode, value);
        }
        public string EntrustBS
        {
            get => GetValue(() => this.EntrustBS);
            set => SetValue(() => this.EntrustBS, value);
        }
        public string BusinessPrice
        {
            get => GetValue(() => this.BusinessPrice);
            set => SetValue(() => this.BusinessPrice, value);
        }
        public string BusinessAmount
        {
            get => GetValue(() => this.BusinessAmount);
            set => SetValue(() => this.BusinessAmount, value);
        }
        public string BusinessBalance
        {
            get => GetValue(() => this.BusinessBalance);
            set => SetValue(() => this.BusinessBalance, value);
        }
        public string EntrustFee
        {
            get => GetValue(() => this.EntrustFee);
            set => SetValue(() => this.EntrustFee, value);
        }
        /// <summary>
        /// Operation is the only non-string value in this row.
        /// </summary>
        public bool Operation
        {
            get => GetValue(() => this.Operation);
            set => SetValue(() => this.Operation, value);
        }

    }

    /// <summary>
    /// One held position in a back-test snapshot. Every value is a string, so comparing or
    /// totalling positions needs parsing first.
    /// </summary>
    public class BackTestPositionData : BindableBase
    {
        public BackTestPositionData()
        {
        }

        public string PositionTitle
        {
            get => GetValue(() => this.PositionTitle);
            set => SetValue(() => this.PositionTitle, value);
        }
        public string PositionTime
        {
            get => GetValue(() => this.PositionTime);
            set => SetValue(() => this.PositionTime, value);
        }
        public string StockCode
        {
            get => GetValue(() => this.StockCode);
            set => SetValue(() => this.StockCode, value);
        }
        public string LastPrice
        {
            get => GetValue(() => this.LastPrice);
            set => SetValue(() => this.LastPrice, value);
        }
        public string PositionAmount
        {
            get => GetValue(() => this.PositionAmount);
            set => SetValue(() => this.PositionAmount, value);
        }
        public string OpenAvgPrice
        {
            get => GetValue(() => this.OpenAvgPrice);
            set => SetValue(() => this.OpenAvgPrice, value);
        }
        public string MarketValue
        {
            get => GetValue(() => this.MarketValue);
            set => SetValue(() => this.MarketValue, value);
        }
        public string AccumulatedEarning
        {
            get => GetValue(() => this.AccumulatedEarning);
            set => SetValue(() => this.AccumulatedEarning, value);
        }
    }

    /// <summary>
    /// Node of a factor tree that nests through Children. Each node holds its own parameter, type
    /// and selection lists as key/value items.
    /// </summary>
    public class ZALBELIXFactorTree : BindableBase {
        public ZALBELIXFactorTree() {
            // Children starts as an empty list, so a new node can be walked or appended to without
            // a null check. Items added to the list in place do not go through SetValue; only
            // replacing the whole list does.
            this.Children = new List<ZALBELIXFactorTree>();
        }

        /// <summary>
        /// Returns the same instance, not a copy. It has no setter and is not stored through the
        /// base class.
        /// </summary>
        public ZALBELIXFactorTree MySelf {
            get { return this; }
        }
        public string FactorID
        {
            get => GetValue(() => this.FactorID);
            set => SetValue(() => this.FactorID, value);
        }
        public string FactorMain {
            get => GetValue(() => this.FactorMain);
            set => SetValue(() => this.FactorMain, value);
        }
        public string FactorType
        {
            get => GetValue(() => this.FactorType);
            set => SetValue(() => this.FactorType, value);
        }
        /// <summary>
        /// AlgoParams, AlgoType and SelectionType are not initialized in the constructor, unlike
        /// Children, so they hold whatever the base returns until a list is assigned.
        /// </summary>
        public IList<ZALBELIXKeyValueInfo> AlgoParams {
            get => GetValue(() => this.AlgoParams);
            set => SetValue(() => this.AlgoParams,value);
        }
        public IList<ZALBELIXKeyValueInfo> AlgoType {
            get => GetValue(() => this.AlgoType);
            set => SetValue(() => this.AlgoType, value);
        }
        public IList<ZALBELIXKeyValueInfo> SelectionType
        {
            get => GetValue(() => this.SelectionType);
            set => SetValue(() => this.SelectionType, value);
        }

        public string FactorName
        {
            get => GetValue(() => this.FactorName);
            set => SetValue(() => this.FactorName, value);
        }

        /// <summary>
        /// IsChecked is per node. Checking a parent does not change its Children, so any cascading
        /// is up to the caller.
        /// </summary>
        public bool IsChecked
        {
            get => GetValue(() => this.IsChecked);
            set => SetValue(() => this.IsChecked, value);
        }

        /// <summary>
        /// The setter accepts any list, including null, so assigning one replaces the empty list
        /// created in the constructor.
        /// </summary>
        public IList<ZALBELIXFactorTree> Children { 
            get => GetValue(() => this.Children);
            set => SetValue(() => this.Children, value);
        }
    }
}
