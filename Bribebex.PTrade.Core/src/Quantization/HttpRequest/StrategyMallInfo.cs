using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 智能选股参数类
    /// </summary>
    public class StrategyMallInfo
    {
        /// <summary>
        /// 智能选股参数
        /// </summary>
        public List<StrategyMallParam> sm_params_list { get; set; }

        /// <summary>
        /// 大盘符合比
        /// </summary>
        public List<StrategyMallCommon> sm_common_list { get; set; }

        /// <summary>
        /// 策略内容参数
        /// </summary>
        public List<StrategyMallNoteBook> sm_notebook_list { get; set; }
    }

    /// <summary>
    /// 智能选股参数
    /// </summary>
    public class StrategyMallParam
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string stock { get; set; }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string stock_name { get; set; }
    }

    /// <summary>
    /// 大盘符合比
    /// </summary>
    public class StrategyMallCommon
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time { get; set; }

        /// <summary>
        /// 头部市值占比
        /// </summary>
        public string net_size { get; set; }

        /// <summary>
        /// 尾部市值占比
        /// </summary>
        public string bottom_size { get; set; }

        /// <summary>
        /// 净值段档数
        /// </summary>
        public string net_num { get; set; }

        /// <summary>
        /// 保留股数量
        /// </summary>
        public string retain { get; set; }
    }

    /// <summary>
    /// 策略内容参数
    /// </summary>
    public class StrategyMallNoteBook
    {
        /// <summary>
        /// 参数标识
        /// </summary>
        public string param_name { get; set; }

        /// <summary>
        /// 参数描述
        /// </summary>
        public string param_explain { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public string param_value { get; set; }

        /// <summary>
        /// 参数值描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 参数值最小值
        /// </summary>
        public string low_value { get; set; }

        /// <summary>
        /// 参数值最大值
        /// </summary>
        public string top_value { get; set; }

        /// <summary>
        /// 参数值精度
        /// </summary>
        public string field_scale { get; set; }

        /// <summary>
        /// 参数名称
        /// </summary>
        public string param_type { get; set; }

        /// <summary>
        /// 参数值类型
        /// </summary>
        public string value_type { get; set; }

        /// <summary>
        /// 参数值单位
        /// </summary>
        public string param_unit { get; set; }

        /// <summary>
        /// 参数值条件（">=:1,<=:10"）
        /// </summary>
        public string value_limit { get; set; }
    }
}
