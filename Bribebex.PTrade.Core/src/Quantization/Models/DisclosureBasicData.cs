/*
 * Holds numeric (double) versions of several figures that DisclosureData keeps as text: basic
 * earnings per share, operating cash flow, ROE, operating revenue and net profit, with growth
 * values for some of them. It drops the prior-year Pre* fields and the summary, and adds a Percent
 * value. Each property is read and written through the inherited expression-keyed
 * GetValue/SetValue accessors. Nothing here converts from DisclosureData, so any code that fills
 * this from the text form has to parse the strings itself.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class DisclosureBasicData : BindableBase
    {
        /// <summary>
        /// Has no matching property in DisclosureData, and nothing here limits its range or scale.
        /// </summary>
        public double Percent
        {
            get { return GetValue(() => Percent); }
            set { SetValue(() => Percent, value); }
        }
        /// <summary>
        /// Shares its name with the string property in DisclosureData; the same holds for every
        /// other figure in this class except Percent.
        /// </summary>
        public double CurrentNaps
        {
            get { return GetValue(() => CurrentNaps); }
            set { SetValue(() => CurrentNaps, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double CurrentNapsGrow
        {
            get { return GetValue(() => CurrentNapsGrow); }
            set { SetValue(() => CurrentNapsGrow, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double CashFlow
        {
            get { return GetValue(() => CashFlow); }
            set { SetValue(() => CashFlow, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double ROE
        {
            get { return GetValue(() => ROE); }
            set { SetValue(() => ROE, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double OperatingRevenue
        {
            get { return GetValue(() => OperatingRevenue); }
            set { SetValue(() => OperatingRevenue, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double OperatingRevenueGrow
        {
            get { return GetValue(() => OperatingRevenueGrow); }
            set { SetValue(() => OperatingRevenueGrow, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double NetProfit
        {
            get { return GetValue(() => NetProfit); }
            set { SetValue(() => NetProfit, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double NetProfitGrow
        {
            get { return GetValue(() => NetProfitGrow); }
            set { SetValue(() => NetProfitGrow, value); }
        }
        ///// <summary>
        ///// 通用值
        ///// </summary>
        public double NetProfitRatio
        {
            get { return GetValue(() => NetProfitRatio); }
            set { SetValue(() => NetProfitRatio, value); }
        }
    }
}
