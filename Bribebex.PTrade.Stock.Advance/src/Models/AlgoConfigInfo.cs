using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 算法交易的系统配置：日内策略、可用证券类别、白名单模式与授权资金比例
    /// </summary>
    public class AlgoConfigInfo
    {
        public Dictionary<int, StrategyInfo> DayTradeStrategyDic { get; set; } = new Dictionary<int, StrategyInfo>();
        public List<int> DayTradeStrategyList { get; set; } = new List<int>();
        public bool EnableExchangeType { get; set; }
        public bool EnableRecoverAndPause { get; set; }
        public string EnableStockType { get; set; } = string.Empty;
        public bool IsAlgoIntegration { get; set; }
        public string AlgoIntegrationURL { get; set; }
        public int AdviceStockEntrustAmount { get; set; }
        public bool IsExcludeST { get; set; }
        public int WhiteListMode { get; set; }
        public double AuthBalancePercent { get; set; }
        public int EnableAdviceSchemeAuthBalance { get; set; }
    }
}
