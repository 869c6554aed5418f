namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System.ComponentModel.Composition;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.TradeApi;

    /// <summary>
    /// 转托管查询: OTCFundDirectViewModel's list of the day's custody transfers, the direct orders that
    /// move shares to a fund of another company (the order panel's transfer in and out name its
    /// SwitchProdtaNo), with the withdraw, audit and execute of the direct order list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryOTCDirectTranViewModel", typeof(IPlugin))]
    public class QueryOTCDirectTranViewModel : QueryOTCDirectViewModel
    {
        protected override bool Lists(OTCDirectQryResponse info) => !string.IsNullOrEmpty(info.SwitchProdtaNo);
    }
}
