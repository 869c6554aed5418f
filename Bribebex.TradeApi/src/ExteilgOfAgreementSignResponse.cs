namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券协议签署申请查询回应
    /// </summary>
    public class ExteilgOfAgreementSignResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
    }
}
