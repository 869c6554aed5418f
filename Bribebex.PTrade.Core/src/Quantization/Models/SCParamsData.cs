/*
 * Describes one configurable strategy parameter as it appears in YAML, mapping each property to a
 * snake_case key such as param_type or param_explain. Because ApplyNamingConventions is false,
 * YamlDotNet uses each alias exactly as written even when the serializer has a naming convention
 * configured, and renaming a C# property does not change its YAML key. Deserialized values pass
 * through the property setters and so are stored by SetValue.
 */
using Bribebex.WPF.Core;
using YamlDotNet.Serialization;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class SCParamsData : BindableBase
    {
        /// <summary>
        /// 参数类型
        /// </summary>
        [YamlMember(Alias = "param_type", ApplyNamingConventions = false)]
        public string ParamType
        {
            get { return GetValue(() => ParamType); }
            set { SetValue(() => ParamType, value); }
        }

        /// <summary>
        /// 参数名称
        /// </summary>
        [YamlMember(Alias = "param_name", ApplyNamingConventions = false)]
        public string ParamName
        {
            get { return GetValue(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        [YamlMember(Alias = "param_value", ApplyNamingConventions = false)]
        public string ParamValue
        {
            // Kept as a string whatever param_type says, so turning it into a number or a flag is
            // left to the consumer.
            get { return GetValue(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }

        /// <summary>
        /// 参数可选值
        /// </summary>
        [YamlMember(Alias = "param_option", ApplyNamingConventions = false)]
        public string ParamOption
        {
            get { return GetValue(() => ParamOption); }
            set { SetValue(() => ParamOption, value); }
        }

        /// <summary>
        /// 参数作用对象
        /// </summary>
        [YamlMember(Alias = "param_unit", ApplyNamingConventions = false)]
        public string ParamUnit
        {
            get { return GetValue(() => ParamUnit); }
            set { SetValue(() => ParamUnit, value); }
        }

        /// <summary>
        /// 参数说明
        /// </summary>
        [YamlMember(Alias = "param_explain", ApplyNamingConventions = false)]
        public string ParamExplain
        {
            get { return GetValue(() => ParamExplain); }
            set { SetValue(() => ParamExplain, value); }
        }
    }
}
