using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务协议签署返回结果
    /// </summary>
    public class AgreementInfoSignResponse : BindableBase, IResponse
    {
    }
}
