/*
 * Plain data shapes with public auto-properties and no logic: filter parameters made of status
 * flags, index and market entry lists and a filter flag string, plus the key/name/value/unit
 * entries used as combo box choices.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.Models {
    #region 过滤参数
    public class WQuantKvnInfo {
        public string key { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }
    public class WQuantStatusInfo {
        public string ST { get; set; }
        public string HALT { get; set; }
        public string DELISTING { get; set; }
    }
    public class WQuantFilterParamsInfo {
        public WQuantStatusInfo status { get; set; }
        /// <summary>
        /// These lists start as null; nothing here creates them.
        /// </summary>
        public List<WQuantKvnInfo> index { get; set; }
        public List<WQuantKvnInfo> market { get; set; }
        public string security_filter_flag { get; set; }
    }
    #endregion

    #region 默认Combobox值
    /// <summary>
    /// Same key, name and value as WQuantKvnInfo, plus unit; it is the item type of every option
    /// list in WQuantFactorData and WQuantFactorTree.
    /// </summary>
    public class WQuantKeyValueInfo {
        public string key { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public string unit { get; set; }
    }
    #endregion
}
