using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Initial factor settings with the options offered for each choice. Unlike
    /// WQuantFactorSaveInfo, which stores algo_params, algo_type, algo_object and selection_type as
    /// single strings, this class holds each of them as a list of key/value pairs, and adds the
    /// display names name and factor_type_name.
    /// </summary>
    public class WQuantFactorInit
    {
        /// <summary>
        /// 因子表达式
        /// </summary>
        public string factor { get; set; }
        /// <summary>
        /// 因子名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 因子主名称
        /// </summary>
        public string factor_main { get; set; }
        /// <summary>
        /// 因子获取方式
        /// </summary>
        public string factor_type { get; set; }
        /// <summary>
        /// 因子获取方式名称
        /// </summary>
        public string factor_type_name { get; set; }
        /// <summary>
        /// 因子获取算法参数键值对集合
        /// </summary>
        public List<WQuantKeyValueInfo> algo_params { get; set; }
        /// <summary>
        /// 因子获取算法类型键值对集合
        /// </summary>
        public List<WQuantKeyValueInfo> algo_type { get; set; }
        /// <summary>
        /// 因子获取算法对象键值对集合
        /// </summary>
        public List<WQuantKeyValueInfo> algo_object { get; set; }
        /// <summary>
        /// 因子选择方式键值对集合
        /// </summary>
        public List<WQuantKeyValueInfo> selection_type { get; set; }
    }
}
