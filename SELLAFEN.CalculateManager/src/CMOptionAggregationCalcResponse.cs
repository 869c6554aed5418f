using QUABERIX.Common.Models;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 期权聚合计算
    /// </summary>
    public class CMOptionAggregationCalcResponse
    {
        /// <summary>
        /// 期权合约代码
        /// </summary>
        public string OptionCode { get; set; }

        /// <summary>
        /// 期权快照
        /// </summary>
        public QuoteSnapshot SnapShot { get; set; }

        /// <summary>
        /// 期权最新价
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// 期权买价
        /// </summary>
        public double BidPrice { get; set; }

        /// <summary>
        /// 期权卖价
        /// </summary>
        public double AskPrice { get; set; }

        /// <summary>
        /// 期权标的快照
        /// </summary>
        public QuoteSnapshot UnderlyingSnapshot { get; set; }

        /// <summary>
        /// 期权标的合约代码
        /// </summary>
        public string UnderlyingCode { get; set; }

        /// <summary>
        /// 内在价值
        /// </summary>
        public double IntrinsicValue { get; set; }

        /// <summary>
        /// 时间价值
        /// </summary>
        public double TimeValue { get; set; }

        /// <summary>
        /// 基准理论价值(最新IV计算得出)
        /// </summary>
        public double TheroeticalPrice { get; set; }

        /// <summary>
        /// 基准计算波动率(以市场最新价作为价格输入)
        /// </summary>
        public double TheroeticalIV { get; set; }

        /// <summary>
        /// 市场最新波动率
        /// </summary>
        public double LastIV { get; set; }

        /// <summary>
        /// (买价波动率+卖价波动率)/2
        /// </summary>
        public double MidIV { get; set; }

        /// <summary>
        /// （买价波动率+卖价波动率)/2
        /// </summary>
        public double NullableMidIV { get; set; }

        /// <summary>
        /// 卖价波动率
        /// </summary>
        public double AskIV { get; set; }

        /// <summary>
        /// 买价波动率
        /// </summary>
        public double BidIV { get; set; }

        /// <summary>
        /// 基于最新价格计算的理论损益
        /// </summary>
        public double LastPayoff { get; set; }

        /// <summary>
        /// 基于买价格计算的理论损益
        /// </summary>
        public double BidPayoff { get; set; }

        /// <summary>
        /// 基于卖价格计算的理论损益                      
        /// </summary>
        public double AskPayoff { get; set; }

        /// <summary>
        /// Delta
        /// </summary>
        public double Delta { get; set; }

        /// <summary>
        /// Gamma
        /// </summary>
        public double Gamma { get; set; }

        /// <summary>
        /// Vega
        /// </summary>
        public double Vega { get; set; }
        /// <summary>
        /// Theta
        /// </summary>
        public double Theta { get; set; }

        /// <summary>
        /// Rho
        /// </summary>
        public double Rho { get; set; }

        /// <summary>
        /// Vanna
        /// </summary>
        public double Vanna { get; set; }

        /// <summary>
        /// Vomma
        /// </summary>
        public double Vomma { get; set; }
        /// <summary>
        /// Psi
        /// </summary>
        public double Psi { get; set; }
    }
}
