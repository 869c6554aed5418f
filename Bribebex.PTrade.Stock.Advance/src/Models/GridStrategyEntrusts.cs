using System.Collections.Generic;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Models;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格策略委托池
    /// </summary>
    public class GridStrategyEntrusts
    {
        /// <summary>
        /// 构建委托列表 构建委托是为了确保优先价执行委托持续运行
        /// </summary>
        public List<string> BuildEntrusts { get; set; }

        /// <summary>
        /// 交易委托列表 交易委托是正常当前运行委托用来确保成交
        /// </summary>
        public List<string> TradeEntrusts { get; set; }

    }


}
