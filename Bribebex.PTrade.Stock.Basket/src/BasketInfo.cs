/*
 * Describes a stored basket (key, name, exchange type, ETF code and remark) as a bindable object
 * with selection and rename flags. It round-trips through JSON: ToString serializes it, and an
 * explicit cast from string deserializes it.
 */
using System;
using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    [Serializable]
    public class BasketInfo : BindableBase
    {
        /// <summary>
        /// Sets only the name, key and remark, so ExchangeType and ETFCode stay unset.
        /// </summary>
        public BasketInfo(string name, string key, string remark)
        {
            this.BasketName = name;
            this.BasketKey = key;
            this.ReMark = remark;
        }

       /// <summary>
       /// The explicit string cast relies on this parameterless constructor when deserializing,
       /// after which properties are filled through their setters.
       /// </summary>
       public BasketInfo()
       {}

        /// <summary>
        /// 篮子编号
        /// </summary>
        public string BasketKey
        {
            get { return GetValue(() => BasketKey); }
            set { SetValue(() => BasketKey, value); }
        }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// 篮子名
        /// </summary>
        public string BasketName
        {
            get { return GetValue(() => BasketName); }
            set { SetValue(() => BasketName, value); }
        }
        /// <summary>
        /// ETF代码
        /// </summary>
        public string ETFCode
        {
            get { return GetValue(() => ETFCode); }  
            set { SetValue(() => ETFCode, value); }
        }
        public string ReMark
        {
            get { return GetValue(() => ReMark); }
            set { SetValue(() => ReMark, value); }
        }

        /// <summary>
        /// 是否重命名
        /// </summary>
        private bool _isRename;
        /// <summary>
        /// Backed by a plain field rather than the GetValue/SetValue store, so assigning it
        /// bypasses SetValue.
        /// </summary>
        public bool IsRename
        {
            get { return _isRename; }
            set
            {
                _isRename = value;
            }
        }

        public bool IsSelect
        {
            get { return GetValue(() => IsSelect); }
            set { SetValue(() => IsSelect, value); }
        }

        public static explicit operator BasketInfo(string jsonString)
        {
            return JsonConvert.DeserializeObject<BasketInfo>(jsonString);
        }
        /// <summary>
        /// The output includes IsSelect and IsRename, so this UI state travels with the serialized
        /// basket.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
