/*
 * Response whose StrConfig property is backed by BindableBase.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class UserInfoQryResponse : BindableBase, IResponse
	{
        public string StrConfig
        {
            // Reads and writes go through the base class, passing an expression naming this
            // property.
            get { return GetValue(() => StrConfig); }
            set{SetValue(()=>StrConfig, value);}
        }
	}
}
