using Newtonsoft.Json;
using System.Xml.Serialization;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 协议信息撤回
    /// </summary>
	public class AgreementInfoWithdrawResponse : BindableBase, IResponse
	{
	}
}
