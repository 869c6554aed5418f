namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System.ComponentModel.Composition;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.TradeApi;

    /// <summary>
    /// 转托管历史查询: OTCFundDirectViewModel's custody transfers of the dates asked, the direct orders of
    /// the history that move shares to a fund of another company (SwitchProdtaNo named).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCHisTransferViewModel", typeof(IPlugin))]
    public class QueryOTCHisTransferViewModel : QueryOTCHisDirectViewModel
    {
        protected override bool Lists(OTCHisDirectQryResponse info) => !string.IsNullOrEmpty(info.SwitchProdtaNo);
    }
}
