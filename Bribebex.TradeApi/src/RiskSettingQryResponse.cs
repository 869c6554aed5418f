using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// client8.0风控设置返回实体类
    /// </summary>
    public class RiskSettingQryResponse : BindableBase, IResponse
    {

        /// <summary>
        /// 风控设置模板Id
        /// </summary>
        public int RiskTemplateId { get { return GetValue(() => RiskTemplateId); } set { SetValue(() => RiskTemplateId, value); } }

        /// <summary>
        /// 投资细分
        /// </summary>
        public string RiskIndexDetailId { get { return GetValue(() => RiskIndexDetailId); } set { SetValue(() => RiskIndexDetailId, value); } }

        /// <summary>
        /// 1-投资方向 2-投资范围
        /// </summary>
        public char RiskIndexType { get { return GetValue(() => RiskIndexType); } set { SetValue(() => RiskIndexType, value); } }

        /// <summary>
        /// 风控设置指标Id(非常重要)
        /// </summary>
        public string RiskIndexId { get { return GetValue(() => RiskIndexId); } set { SetValue(() => RiskIndexId, value); } }

        /// <summary>
        /// 指标描述
        /// </summary>
        public string RiskIndexDescription { get { return GetValue(() => RiskIndexDescription); } set { SetValue(() => RiskIndexDescription, value); } }

        /// <summary>
        /// 参数A值
        /// </summary>
        public double RiskParameterA { get { return GetValue(() => RiskParameterA); } set { SetValue(() => RiskParameterA, value); } }

        /// <summary>
        /// 参数B值
        /// </summary>
        public double RiskParameterB { get { return GetValue(() => RiskParameterB); } set { SetValue(() => RiskParameterB, value); } }

        /// <summary>
        /// 参数C值
        /// </summary>
        public double RiskParameterC { get { return GetValue(() => RiskParameterC); } set { SetValue(() => RiskParameterC, value); } }

        /// <summary>
        /// 参数D值
        /// </summary>
        public double RiskParameterD { get { return GetValue(() => RiskParameterD); } set { SetValue(() => RiskParameterD, value); } }

        /// <summary>
        /// 是否启用
        /// </summary>
        public char EnableFlag { get { return GetValue(() => EnableFlag); } set { SetValue(() => EnableFlag, value); } }

        /// <summary>
        /// 触发提示方式
        /// </summary>
        public char RiskTriggerWarnModel { get { return GetValue(() => RiskTriggerWarnModel); } set { SetValue(() => RiskTriggerWarnModel, value); } }
    }
}
