/*
 * Describes one named parameter as text fields that YamlDotNet can read from or write to YAML, and
 * also serves as a bindable model through the inherited GetValue and SetValue. Each YamlMember
 * attribute sets the exact snake_case key. ApplyNamingConventions is turned off, so a naming
 * convention on the serializer cannot rename that key. A YAML entry must therefore use keys such
 * as param_type and param_value to fill these properties.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;
using YamlDotNet.Serialization;

namespace Bribebex.PTrade.Quantization.Models
{
    public class SCParamsData : BindableBase
    {
        public SCParamsData()
        {

        }

        [YamlMember(Alias = "param_type", ApplyNamingConventions = false)]
        public String ParamType
        {
            get { return GetValue<String>(() => ParamType); }
            set { SetValue(() => ParamType, value); }
        }

        [YamlMember(Alias = "param_name", ApplyNamingConventions = false)]
        public String ParamName
        {
            get { return GetValue<String>(() => ParamName); }
            set { SetValue(() => ParamName, value); }
        }

        /// <summary>
        /// The value stays text whatever ParamType holds, so loading the YAML performs no
        /// conversion here.
        /// </summary>
        [YamlMember(Alias = "param_value", ApplyNamingConventions = false)]
        public String ParamValue
        {
            get { return GetValue<String>(() => ParamValue); }
            set { SetValue(() => ParamValue, value); }
        }

        [YamlMember(Alias = "param_option", ApplyNamingConventions = false)]
        public String ParamOption
        {
            get { return GetValue<String>(() => ParamOption); }
            set { SetValue(() => ParamOption, value); }
        }

        [YamlMember(Alias = "param_unit", ApplyNamingConventions = false)]
        public String ParamUnit
        {
            get { return GetValue<String>(() => ParamUnit); }
            set { SetValue(() => ParamUnit, value); }
        }

        [YamlMember(Alias = "param_explain", ApplyNamingConventions = false)]
        public String ParamExplain
        {
            get { return GetValue<String>(() => ParamExplain); }
            set { SetValue(() => ParamExplain, value); }
        }
    }
}
