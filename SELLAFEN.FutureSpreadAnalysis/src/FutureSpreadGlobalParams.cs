/*
 * Keeps shared state for the spread analysis screens as public static fields on GlobalParamsQT,
 * and declares three small data holders used alongside it. Every static collection is created by
 * its field initializer when the class is first touched, so readers find empty lists and
 * dictionaries, never null, unless a caller reassigns a field. Because the fields are static and
 * carry no locking, every caller reads and writes the very same instances, and a change made by
 * one view is seen by all others.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SELLAFEN.FutureSpreadAnalysis.Themes;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// Summary description for GlobalParamsQT.
    /// </summary>
    public class GlobalParamsQT
    {
        /// <summary>
        /// Starts at -1 and keeps that value until a caller stores a basket id, so a stored id of 0
        /// can be told apart from the starting value.
        /// </summary>
        public static int FirstSelectedBasketId = -1;
        public static int SecondSelectedBasketId = -1;
        /// <summary>
        /// One shared list instance: adding to it or clearing it keeps every holder of the
        /// reference in step, while assigning a new list leaves old holders on the old one.
        /// </summary>
        public static List<FutureSpreadMonitorItem> CurrentStrategyList = new List<FutureSpreadMonitorItem>();
        public static FutureSpreadGlobalSetting TradeParam = new FutureSpreadGlobalSetting();
        /// <summary>
        /// Keyed by string with the default ordinal, case-sensitive comparer, so keys differing
        /// only in case are distinct entries. The indexer throws KeyNotFoundException for a missing
        /// key, so lookups of keys not yet added need TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<string, List<TradeInfo>> TradeInfoList = new Dictionary<string, List<TradeInfo>>();
        public static Dictionary<string, List<TradeSection>> TradeSectionsDic = new Dictionary<string, List<TradeSection>>();
        //日K线全局列表
        public static List<SpreadsInfo> DayKlineInfoList = new List<SpreadsInfo>();
        /// <summary>
        /// 日K数据是否已经加载完成
        /// </summary>
        public static bool DayKlineChartLoaded = false;
        /// <summary>
        /// 分时数据是否已经加载完成
        /// </summary>
        public static bool TickLineChartLoaded = false;
        /// <summary>
        /// Both times are taken when the class is first initialized, not at application start. They
        /// are read in declaration order, so EndTime comes a moment after StartTime and the initial
        /// range is empty or a few ticks wide.
        /// </summary>
        public static DateTime StartTime = DateTime.Now;
        public static DateTime EndTime = DateTime.Now;
        /// <summary>
        /// Eight independent list instances, four plain and four with Minute in the name, each with
        /// an unsuffixed, 5, 10 and 15 variant; none shares storage with another.
        /// </summary>
        public static List<SpreadsInfo> volatilityPoints = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatility5Points = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatility10Points = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatility15Points = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatilityMinutePoints = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatilityMinute5Points = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatilityMinute10Points = new List<SpreadsInfo>();
        public static List<SpreadsInfo> volatilityMinute15Points = new List<SpreadsInfo>();
    }


    /// <summary>
    /// The nullable Status gives three states per curve: true, false, or null when never assigned.
    /// </summary>
    public class CureveStatus
    {
        /// <summary>
        /// 曲线类型
        /// </summary>
        public CurveType Curve
        {
            get; set;
        }

        /// <summary>
        /// 状态
        /// </summary>
        public bool? Status
        {
            get; set;
        }
    }

    /// <summary>
    /// Unset members default to 0 for the decimals and DateTime.MinValue for DateTime, since no
    /// constructor assigns them.
    /// </summary>
    public class HistoryKLineInfo
    {
        /// <summary>
        /// 最新价格
        /// </summary>
        public decimal LatestPrice { get; set; }
        /// <summary>
        /// 买价
        /// </summary>
        public decimal BuyPrice { get; set; }
        /// <summary>
        /// 卖价
        /// </summary>
        public decimal SellPrice { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// 智能程序的参数设置
    /// </summary>
    [Serializable()]
    public class Params
    {
        /// <summary>
        /// 智能程序公式
        /// </summary>
        public string Formula { get; set; }

        /// <summary>
        /// 是否买入提醒
        /// </summary>
        public bool IsBuyReminder { get; set; }
        /// <summary>
        /// 买入阈值符号
        /// </summary>
        public string BuyThresholdDirection { get; set; }
        /// <summary>
        /// 买入阈值
        /// </summary>
        public string BuyThresholdValue { get; set; }

        /// <summary>
        /// 卖出阈值符号
        /// </summary>
        public string SellThresholdDirection { get; set; }

        /// <summary>
        /// 是否卖出提醒
        /// </summary>
        public bool IsSellReminder { get; set; }

        /// <summary>
        /// 卖出阈值
        /// </summary>
        public string SellThresholdValue { get; set; }

        /// <summary>
        /// 第一腿系数
        /// </summary>
        public string FirstLegCoefficient { get; set; }

        /// <summary>
        /// 第二腿系数
        /// </summary>
        public string SecondLegCoefficient { get; set; }

        /// <summary>
        /// 两腿运算符
        /// </summary>
        public string TwoLegOperator { get; set; }

        /// <summary>
        /// 策略类型
        /// </summary>
        public string StrategyType { get; set; }

        /// <summary>
        /// 均值
        /// </summary>
        public string Average { get; set; }

        /// <summary>
        /// 波动性
        /// </summary>
        public string Volatility { get; set; }

        /// <summary>
        /// 波动率带宽
        /// </summary>
        public string VolatilityBandwidth { get; set; }
    }
}
