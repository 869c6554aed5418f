/*
 * Plain data holders for a smart-invest strategy: screening thresholds for a stock filter, paged
 * lists of filled transactions and of orders, and fund, result and statistic wrappers. No class
 * here has behaviour beyond storing properties. The only logic is the filter constructor, which
 * seeds every threshold from one shared AIRobotStatic value rather than leaving decimal zero.
 * Lists and nested objects are not created here, so they stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyStrategyDetailInfo
    {
        /// <summary>
        /// Sets all fourteen decimal properties to AIRobotStatic.default_value_decimal; a new
        /// threshold added to this class starts at zero unless it is also set here.
        /// </summary>
        public StrategyStrategyDetailInfo()
        {
            // Most thresholds come as high/low pairs bounding a range, but float_value has no pair
            // and circulation pairs only with circulation_low.
            pe_times_high = AIRobotStatic.default_value_decimal;
            pe_times_low = AIRobotStatic.default_value_decimal;
            pb_times_high = AIRobotStatic.default_value_decimal;
            pb_times_low = AIRobotStatic.default_value_decimal;
            dividend_ratio = AIRobotStatic.default_value_decimal;
            transfer_ratio = AIRobotStatic.default_value_decimal;
            growing_forecast = AIRobotStatic.default_value_decimal;
            total_value_high = AIRobotStatic.default_value_decimal;
            total_value_low = AIRobotStatic.default_value_decimal;
            float_value = AIRobotStatic.default_value_decimal;
            naps = AIRobotStatic.default_value_decimal;
            roe = AIRobotStatic.default_value_decimal;
            circulation = AIRobotStatic.default_value_decimal;
            circulation_low = AIRobotStatic.default_value_decimal;
        }

        /// <summary>
        /// 市盈率估值上限（PE_TTM）
        /// </summary>
        public decimal pe_times_high { get; set; }
        /// <summary>
        /// 市盈率估值下限（PE_TTM）
        /// </summary>
        public decimal pe_times_low { get; set; }
        /// <summary>
        /// 市净率估值上限（PB）
        /// </summary>
        public decimal pb_times_high { get; set; }
        /// <summary>
        /// 市净率估值下限（PB）
        /// </summary>
        public decimal pb_times_low { get; set; }
        /// <summary>
        /// 股息率
        /// </summary>
        public decimal dividend_ratio { get; set; }
        /// <summary>
        /// 转股比率
        /// </summary>
        public decimal transfer_ratio { get; set; }
        /// <summary>
        /// 净利润增速预测
        /// </summary>
        public decimal growing_forecast { get; set; }
        /// <summary>
        /// 总市值上限
        /// </summary>
        public decimal total_value_high { get; set; }
        /// <summary>
        /// 总市值下限
        /// </summary>
        public decimal total_value_low { get; set; }
        /// <summary>
        /// 流通市值
        /// </summary>
        public decimal float_value { get; set; }
        /// <summary>
        /// 每股净资产
        /// </summary>
        public decimal naps { get; set; }
        /// <summary>
        /// ROE_TTM
        /// </summary>
        public decimal roe { get; set; }
        /// <summary>
        /// 换手率
        /// </summary>
        public decimal circulation { get; set; }
        /// <summary>
        /// 换手率下限
        /// </summary>
        public decimal circulation_low { get; set; }
    }

    /// <summary>
    /// Holds one page of filled transactions. The properties total_business, offset and totalpage
    /// are stored as given and are never checked against the length of transactions.
    /// </summary>
    public class StrategyTradeBusinessListInfo
    {
        /// <summary>
        /// Null until assigned, so callers must check it before iterating.
        /// </summary>
        public List<StrategyTradeBusinessInfo> transactions { get; set; }

        public int total_business { get; set; }

        public int offset { get; set; }

        public int totalpage { get; set; }
    }

    public class StrategyTradeBusinessInfo
    {
        public string entrust_no { get; set; }

        public string business_id { get; set; }

        public DateTime business_time { get; set; }

        public string stock_code { get; set; }

        public string stock_name { get; set; }

        public string order_direction { get; set; }

        /// <summary>
        /// Nothing here ties business_balance to business_amount times business_price; each value
        /// is kept as supplied.
        /// </summary>
        public long business_amount { get; set; }

        public decimal business_price { get; set; }

        public decimal business_balance { get; set; }
    }

    /// <summary>
    /// Has the same paging shape as the transaction list, but holds orders instead of fills.
    /// </summary>
    public class StrategyTradeEntrustListInfo
    {
        public List<StrategyTradeEntrustInfo> orders { get; set; }

        public int total_business { get; set; }

        public int offset { get; set; }

        public int totalpage { get; set; }
    }

    public class StrategyTradeEntrustInfo
    {
        public string entrust_no { get; set; }

        public DateTime entrust_time { get; set; }

        public string stock_code { get; set; }

        public string stock_name { get; set; }

        public string order_direction { get; set; }

        public long order_amount { get; set; }

        public decimal order_price { get; set; }

        /// <summary>
        /// Holds the order status as a raw string, with no set of allowed values enforced here.
        /// </summary>
        public string order_status { get; set; }
    }

    /// <summary>
    /// Both figures are strings, so callers must parse them before doing arithmetic.
    /// </summary>
    public class StrategyTradeFund
    {
        public string totalValue { get; set; }

        public string cash { get; set; }
    }

    /// <summary>
    /// The count is stored separately from the wrapped result and is not derived from it.
    /// </summary>
    public class StrategyTradeResult
    {
        public StrategyTradeResultInfo result { get; set; }

        public int count { get; set; }
    }

    /// <summary>
    /// Like StrategyTradeResult, it pairs one statistic object with an independently stored count.
    /// </summary>
    public class StrategyTradeStat
    {
        public StrategyTradeStatInfo stat { get; set; }

        public int count { get; set; }
    }
}
