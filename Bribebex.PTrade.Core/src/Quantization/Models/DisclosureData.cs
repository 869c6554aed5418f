/*
 * Holds one stock's disclosed performance figures for display, each as a string. Most figures
 * appear as a current value followed by a Pre-prefixed prior-year value: basic earnings per share,
 * operating cash flow per share and ROE, plus operating revenue and net profit with their
 * year-on-year growth. Two extra "Last" growth fields and a free-text summary complete the record.
 * Every property is read and written through the inherited expression-keyed GetValue/SetValue
 * accessors. Because the values are text, sorting or arithmetic on them needs parsing first;
 * DisclosureBasicData offers double-typed counterparts under the same names.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class DisclosureData : BindableBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        ///// <summary>
        ///// 证券名称
        ///// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        ///// <summary>
        ///// 基本每股收益
        ///// </summary>
        public string CurrentNaps
        {
            // Kept as text like every figure here, so a blank or non-numeric entry can be stored
            // without error.
            get { return GetValue(() => CurrentNaps); }
            set { SetValue(() => CurrentNaps, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreNaps
        {
            get { return GetValue(() => PreNaps); }
            set { SetValue(() => PreNaps, value); }
        }
        ///// <summary>
        ///// 同比增减(%)
        ///// </summary>
        public string CurrentNapsGrow
        {
            // A year-on-year change in percent, per its comment, so "12.5" means a 12.5% rise over
            // PreNaps' period.
            get { return GetValue(() => CurrentNapsGrow); }
            set { SetValue(() => CurrentNapsGrow, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreNapsGrow
        {
            get { return GetValue(() => PreNapsGrow); }
            set { SetValue(() => PreNapsGrow, value); }
        }
        ///// <summary>
        ///// 每股经营现金流量
        ///// </summary>
        public string CashFlow
        {
            get { return GetValue(() => CashFlow); }
            set { SetValue(() => CashFlow, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreCashFlow
        {
            get { return GetValue(() => PreCashFlow); }
            set { SetValue(() => PreCashFlow, value); }
        }
        ///// <summary>
        ///// 净资产收益率（%)
        ///// </summary>
        public string ROE
        {
            get { return GetValue(() => ROE); }
            set { SetValue(() => ROE, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreROE
        {
            get { return GetValue(() => PreROE); }
            set { SetValue(() => PreROE, value); }
        }
        ///// <summary>
        ///// 营业总收入(万元)
        ///// </summary>
        public string OperatingRevenue
        {
            // The unit is ten-thousand yuan, per its comment, so a value of "12500" stands for
            // 125,000,000 yuan.
            get { return GetValue(() => OperatingRevenue); }
            set { SetValue(() => OperatingRevenue, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreOperatingRevenue
        {
            get { return GetValue(() => PreOperatingRevenue); }
            set { SetValue(() => PreOperatingRevenue, value); }
        }
        ///// <summary>
        ///// 同比增减(%)
        ///// </summary>
        public string OperatingRevenueGrow
        {
            // Growth fields hold percentages, not amounts, unlike OperatingRevenue just above.
            get { return GetValue(() => OperatingRevenueGrow); }
            set { SetValue(() => OperatingRevenueGrow, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreOperatingRevenueGrow
        {
            get { return GetValue(() => PreOperatingRevenueGrow); }
            set { SetValue(() => PreOperatingRevenueGrow, value); }
        }
        ///// <summary>
        ///// 净利润
        ///// </summary>
        public string NetProfit
        {
            get { return GetValue(() => NetProfit); }
            set { SetValue(() => NetProfit, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreNetProfit
        {
            get { return GetValue(() => PreNetProfit); }
            set { SetValue(() => PreNetProfit, value); }
        }
        ///// <summary>
        ///// 同比增减(%)
        ///// </summary>
        public string NetProfitGrow
        {
            get { return GetValue(() => NetProfitGrow); }
            set { SetValue(() => NetProfitGrow, value); }
        }
        ///// <summary>
        ///// 上年同期值
        ///// </summary>
        public string PreNetProfitGrow
        {
            get { return GetValue(() => PreNetProfitGrow); }
            set { SetValue(() => PreNetProfitGrow, value); }
        }
        ///// <summary>
        ///// 营业总收入去年同期
        ///// </summary>
        public string OperatingRevenueGrowLast
        {
            // A separate field from PreOperatingRevenueGrow; nothing in this class keeps the two
            // in step.
            get { return GetValue(() => OperatingRevenueGrowLast); }
            set { SetValue(() => OperatingRevenueGrowLast, value); }
        }
        ///// <summary>
        ///// 净利润去年同期
        ///// </summary>
        public string NetProfitGrowLast
        {
            // Like OperatingRevenueGrowLast, set independently of PreNetProfitGrow.
            get { return GetValue(() => NetProfitGrowLast); }
            set { SetValue(() => NetProfitGrowLast, value); }
        }
        ///// <summary>
        ///// 业绩简评
        ///// </summary>
        public string Summary
        {
            // Free-text performance comment, not derived from any of the figures above.
            get { return GetValue(() => Summary); }
            set { SetValue(() => Summary, value); }
        }
    }
}
