/*
 * Describes one algorithm basket as a bindable object that also round-trips through JSON: ToString
 * writes the whole object as a JSON string, and the explicit string cast parses such a string back
 * into a new instance built with the parameterless constructor.
 */
using Newtonsoft.Json;
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    [Serializable]
    public class AlgoBasketInfo : BindableBase
    {
        public AlgoBasketInfo(string name, string key, string remark)
        {
            BasketName = name;
            BasketKey = key;
            ReMark = remark;
        }

        public AlgoBasketInfo()
        { }

        /// <summary>
        /// 篮子ID
        /// </summary>
        public string BasketKey
        {
            get { return GetValue(() => BasketKey); }
            set { SetValue(() => BasketKey, value); }
        }
        /// <summary>
        /// 篮子名称
        /// </summary>
        public string BasketName
        {
            get { return GetValue(() => BasketName); }
            set { SetValue(() => BasketName, value); }
        }

        public string ReMark
        {
            get { return GetValue(() => ReMark); }
            set { SetValue(() => ReMark, value); }
        }

        /// <summary>
        /// Plain auto-property, so unlike the other properties it is not stored through the base
        /// class GetValue/SetValue.
        /// </summary>
        public bool IsRename { get; set; } = false;

        public bool IsSelect
        {
            get { return GetValue(() => IsSelect); }
            set { SetValue(() => IsSelect, value); }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Inverse of ToString: (AlgoBasketInfo)text builds a fresh object, and text that is not
        /// valid JSON makes the deserializer throw.
        /// </summary>
        public static explicit operator AlgoBasketInfo(string jsonString)
        {
            return JsonConvert.DeserializeObject<AlgoBasketInfo>(jsonString);
        }

    }
}
