/*
 * Holds a stock's code and name as two bindable text properties stored through the inherited
 * GetValue and SetValue; unlike SCParamsData, neither property sets a YAML key alias.
 */
using System;
using System.Linq.Expressions;
using Bribebex.WPF.Core;
using YamlDotNet.Serialization;

namespace Bribebex.PTrade.Quantization.Models
{
    public class UPStockData : BindableBase
    {
        public UPStockData()
        {

        }

        public String UPStockCode
        {
            get { return GetValue<String>(() => UPStockCode); }
            set { SetValue(() => UPStockCode, value); }
        }

        public String UPStockName
        {
            get { return GetValue<String>(() => UPStockName); }
            set { SetValue(() => UPStockName, value); }
        }
    }
}
