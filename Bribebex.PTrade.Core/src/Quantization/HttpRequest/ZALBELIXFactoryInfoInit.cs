/*
 * Defines three data shapes for setting up factors: a key, name, value and unit entry; a saved
 * factor holding one string per choice; and a wizard record offering lists of entries to choose
 * from.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXKeyValueInfo
    {
        public string key { set; get; }   //编码
        public string name { set; get; }   //名称
        public string value { set; get; }   //值
        public string unit { set; get; }   //单位
    }

    //已配置好数据
    public class ZALBELIXFactorSaveInfo
    {
        /// <summary>
        /// The last three properties share names with the lists in ZALBELIXWizardFactorInit, but
        /// each holds a single string instead of a list.
        /// </summary>
        public string factor { set; get; }   //因子编码
        public string factor_main { set; get; }   //因子名称
        public string factor_type { set; get; }   //因子大类
        public string algo_params { set; get; }   //因子参数
        public string algo_type { set; get; }   //算法类型
        public string selection_type { set; get; }   //选股方式
    }

    //向导因子初始化
    public class ZALBELIXWizardFactorInit
    {
        public string factor { set; get; }   //因子编码
        public string name { set; get; }   //因子名称
        public string factor_main { set; get; }   //因子大类编码
        public string factor_type { set; get; }    //因子大类名
        public string factor_type_name { set; get; }    //因子大类名
        public List<ZALBELIXKeyValueInfo> algo_params { set; get; }   //可选因子参数
        public List<ZALBELIXKeyValueInfo> algo_type { set; get; }   //可选算法类型
        public List<ZALBELIXKeyValueInfo> selection_type { set; get; }   //可选选股方式
    }
}
