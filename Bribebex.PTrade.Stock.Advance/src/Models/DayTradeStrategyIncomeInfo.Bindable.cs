/*
 * A bindable model holding a position-building date, the total income, and a collection of
 * per-scheme float-income responses. Each property passes a lambda naming itself to the base
 * class's GetValue and SetValue instead of using a backing field.
 */
using System.Collections.ObjectModel;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 做T日内方案收益信息
    /// </summary>
    public class DayTradeStrategyIncomeInfo : BindableBase
    {
        /// <summary>
        /// 建仓日期
        /// </summary>
        public int InitDate
        {
            get
            {
                return this.GetValue(() => this.InitDate);
            }
            set
            {
                this.SetValue(() => this.InitDate, value);
            }
        }
        /// <summary>
        /// 总收益金额
        /// </summary>
        public double TotalIncomeBalance
        {
            get
            {
                return this.GetValue(() => this.TotalIncomeBalance);
            }
            set
            {
                this.SetValue(() => this.TotalIncomeBalance, value);
            }
        }
        /// <summary>
        /// Only replacing the whole collection goes through SetValue. Adding or removing items
        /// changes the ObservableCollection itself, which raises its own CollectionChanged events.
        /// </summary>
        public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> SchemeCodeInfos
        {
            get
            {
                return this.GetValue(() => this.SchemeCodeInfos);
            }
            set
            {
                this.SetValue(() => this.SchemeCodeInfos, value);
            }
        }
    }
}
