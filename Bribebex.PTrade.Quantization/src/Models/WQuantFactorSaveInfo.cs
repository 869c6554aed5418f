namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 因子表达式保存信息
    /// </summary>
    public class WQuantFactorSaveInfo
    {
        /// <summary>
        /// 因子表达式
        /// </summary>
        public string factor { get; set; }
        /// <summary>
        /// 因子主名称
        /// </summary>
        public string factor_main { get; set; }
        /// <summary>
        /// 因子获取方式
        /// </summary>
        public string factor_type { get; set; }
        /// <summary>
        /// 因子获取算法参数
        /// </summary>
        public string algo_params { get; set; }
        /// <summary>
        /// 因子获取算法类型
        /// </summary>
        public string algo_type { get; set; }
        /// <summary>
        /// 因子获取算法对象
        /// </summary>
        public string algo_object { get; set; }
        /// <summary>
        /// 因子选择方式
        /// </summary>
        public string selection_type { get; set; }
    }
}
