using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    #region 时序、横截面因子

    /// <summary>
    /// 因子节点
    /// </summary>
    internal class JsonGeneData
    {
        /// <summary>
        /// H 重点，提示，错误等，暂时没用到
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 1 有效
        ///9 无参 暂时如果出现持不支持的此标志，将跳过
        ///989 无参,持不支持 暂时如果出现持不支持的此标志，将跳过
        /// </summary>
        public string flag { get; set; }
        /// <summary>
        /// 因子编码
        /// </summary>
        public string factor_id { get; set; }
        /// <summary>
        /// 因子名称
        /// </summary>
        public string factor_name { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public List<JsonGeneData> item { get; set; }
        /// <summary>
        /// 父节点
        /// </summary>
        public string p_factor_id { get; set; }

        /// <summary>
        /// 节点操作，用于二元公式
        /// </summary>
        public string @operator { get; set; }

        /// <summary>
        /// 父指标ID，用于二元公式
        /// </summary>
        public string p_ind_id { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string param { get; set; }

        /// <summary>
        /// 时间单位
        /// （D，日；M，月；Q，季；Y，年；min，分钟）
        /// </summary>
        public string unit { get; set; }
    }

    /// <summary>
    /// 根节点
    /// </summary>
    internal class JsonRoot
    {
        public List<JsonGeneData> data { get; set; }
    }

    #endregion
}
