using Bribebex.PBOXFAST.Infrastructure.Extensions;
using System.Collections.ObjectModel;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 历史收益信息
    /// </summary>
    public class DayTradeStrategyIncomeInfo : BaseNotify
    {
        #region 收益合计金额
        /// <summary>
        /// 收益合计金额
        /// </summary>
        public double TotalIncomeBalance { get; set; }
        #endregion

        #region 初始化日期
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; }
        #endregion

        #region 组合代码收益信息
        /// <summary>
        /// 组合代码收益信息
        /// </summary>
        public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> SchemeCodeInfos { get; set; } = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>();
        #endregion
    }
}
