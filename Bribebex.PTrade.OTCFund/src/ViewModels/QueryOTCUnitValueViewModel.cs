namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System.ComponentModel.Composition;

    using Bribebex.PBOXFAST.Infrastructure;

    /// <summary>
    /// 产品单位净值: OTCFundDirectViewModel's unit value tab, each OTC fund's unit value (单位净值) and its
    /// date as the product query (QuerySecumProCode) gives them, read and searched as the product code
    /// list does; its view shows the values.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCUnitValueViewModel", typeof(IPlugin))]
    public class QueryOTCUnitValueViewModel : QueryOTCProdCodeViewModel
    {
    }
}
