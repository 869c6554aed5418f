namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 风控
    /// </summary>
    public class WQuantRiskControlInfo
    {
        /// <summary>
        /// 风险启用
        /// </summary>
        public string risk_flag { get; set; }
    }
}
